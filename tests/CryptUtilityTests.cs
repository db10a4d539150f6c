using Xunit;

public class CryptUtilityTests
{
	// BattleEndPreTask sends the battle result values encrypted with 256-bit-block Rijndael.
	[Fact]
	public void BattleResultValueEncryptsAndDecryptsBack()
	{
		string enc = CryptUtility.GetEncryptString("12345");
		Assert.NotEqual("12345", enc);
		Assert.Equal(0, System.Convert.FromBase64String(enc).Length % 32);
		Assert.Equal("12345", CryptUtility.GetDecryptString(enc));
	}
}
