/// <summary>
/// Body of /migration/set/: the password that guards the migration id.
/// </summary>
public class MigrationPasswordReq
{
	public string password;

	public MigrationPasswordReq(string password)
	{
		this.password = password;
	}
}
