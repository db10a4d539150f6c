/*
 * Encrypts and decrypts strings with Rijndael in CBC mode, using one key and one IV held in static
 * fields, and returns or accepts Base64 text. The public Get methods pass those fields to the
 * private EncryptString and DecryptString. Each of those builds a fresh algorithm object, so calls
 * share no state beyond the two strings. Text from GetEncryptString round-trips through
 * GetDecryptString because both sides use the same settings.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

/// <summary>配信データ用の簡易暗号化・復号化</summary>
public static class CryptUtility
{
	/// <summary>
	/// Its UTF-8 bytes become the key, so with KeySize 256 it must encode to exactly 32 bytes or
	/// CreateEncryptor and CreateDecryptor throw outside the try blocks.
	/// </summary>
	private static string CryptKey = "CRYPT_KEY_PLACEHOLDER_0000000000";
	/// <summary>
	/// Its UTF-8 bytes become the IV, which with BlockSize 256 must also be exactly 32 bytes.
	/// </summary>
	private static string CryptIv = "CRYPT_IV_PLACEHOLDER_00000000000";

	/// <summary>AES暗号化/復号化用のKey取得</summary>
	public static string GetCryptKey ()
	{
		return CryptUtility.CryptKey;
	}

	/// <summary>AES暗号化/復号化用のIv取得</summary>
	public static string GetCryptIv ()
	{
		return CryptUtility.CryptIv;
	}

	/// <summary>データをAES暗号化して返す</summary>
	public static string GetEncryptString (string message)
	{
		return CryptUtility.EncryptString (message, CryptUtility.CryptKey, CryptUtility.CryptIv);
	}

	/// <summary>データをAES復号化して返す</summary>
	public static string GetDecryptString (string message)
	{
		return CryptUtility.DecryptString (message, CryptUtility.CryptKey, CryptUtility.CryptIv);
	}

	/// <summary>
	/// Encryptes a string
	/// </summary>
	/// <param name="message">The string to encrypt</param>
	/// <param name="KeyString">The key to be used for encryption</param>
	/// <param name="IVString">The initialization vector to be used for encryption</param>
	/// <returns>An encrypted string</returns>
	private static string EncryptString (string message, string KeyString, string IVString)
	{
		// 暗号化結果格納用
		string Result = string.Empty;

		// リンダールアルゴリズム用生成
		System.Security.Cryptography.RijndaelManaged encryptObject = new System.Security.Cryptography.RijndaelManaged();
		// デフォルト値を代入
		encryptObject.Padding = System.Security.Cryptography.PaddingMode.Zeros;
		encryptObject.Mode = System.Security.Cryptography.CipherMode.CBC;
		encryptObject.KeySize = 256;
		// A 256-bit block is wider than the 128-bit block of standard AES, so only a Rijndael
		// decryptor with this block size can read the output; zero padding fills the last block,
		// so a 5-byte message becomes 32 bytes, or 44 Base64 characters.
		encryptObject.BlockSize = 256;

		// 暗号化ユーティリティ
		ICryptoTransform CryptoTransform = encryptObject.CreateEncryptor (Encoding.UTF8.GetBytes (KeyString), Encoding.UTF8.GetBytes (IVString));

		try {
			// メモリーストリーム生成
			using (MemoryStream memStreamObject = new MemoryStream()) {
				// 暗号ストリーム生成
				using (CryptoStream cryptStreamObject = new CryptoStream(memStreamObject, CryptoTransform, System.Security.Cryptography.CryptoStreamMode.Write)) {
					// ストリームライター生成
					using (StreamWriter streamObject = new StreamWriter(cryptStreamObject)) {
						// 暗号化実行
						streamObject.Write (message);
						// Closing the writer flushes it and closes the CryptoStream under it,
						// which writes the final padded block; reading the MemoryStream before
						// this would miss that block.
						streamObject.Close ();
					}
					cryptStreamObject.Close ();
				}

				// 暗号化結果取得する
				byte[] encrypted = memStreamObject.ToArray ();
				// ToArray still works after the chain above has closed the MemoryStream, which is
				// why the bytes are read only after the using blocks end.
				Result = Convert.ToBase64String (encrypted);
				memStreamObject.Close ();
			}
		} catch (Exception e) {
			// On any failure inside the try, the error only goes to the console and the method
			// returns an empty string.
			Console.WriteLine (@"An error occurred: {0}", e.Message);
		} finally {
			encryptObject.Clear ();
		}

		return Result;
	}

	/// <summary>
	/// Decryptes a string
	/// </summary>
	/// <param name="message">The string to decrypt</param>
	/// <param name="KeyString">The key to be used for decryption</param>
	/// <param name="IVString">The initialization vector to be used for decryption</param>
	/// <returns>A decrypted string</returns>
	private static string DecryptString (string message, string KeyString, string IVString)
	{
		// 復号化結果格納用
		string Result = string.Empty;

		// リンダールアルゴリズム用生成
		System.Security.Cryptography.RijndaelManaged decryptObject = new System.Security.Cryptography.RijndaelManaged ();
		// デフォルト値を代入
		decryptObject.Padding = System.Security.Cryptography.PaddingMode.Zeros;
		decryptObject.Mode = System.Security.Cryptography.CipherMode.CBC;
		decryptObject.KeySize = 256;
		// These settings must match EncryptString exactly, or the output is garbage or a
		// CryptographicException that lands in the catch below.
		decryptObject.BlockSize = 256;

		// 復号化ユーティリティ
		ICryptoTransform CryptoTransform = decryptObject.CreateDecryptor (Encoding.UTF8.GetBytes (KeyString), Encoding.UTF8.GetBytes (IVString));

		// 復号化するデータを指定&生成
		byte[] xBuff = Convert.FromBase64String (message);

		// FromBase64String above runs outside this try, so input that is not valid Base64 throws
		// to the caller; inside, trailing '\0' characters are trimmed because zero padding leaves
		// zero bytes after the message, e.g. a 5-byte message would otherwise read back as 5
		// characters plus 27 NULs.
		try {
			// メモリーストリーム生成
			using (MemoryStream memStreamObject = new MemoryStream(xBuff)) {
				// 暗号ストリーム生成
				using (CryptoStream cryptStreamObject = new CryptoStream(memStreamObject, CryptoTransform, System.Security.Cryptography.CryptoStreamMode.Read)) {
					// ストリームリーダ
					using (StreamReader streamObject = new StreamReader(cryptStreamObject)) {
						// 復号実行
						Result = streamObject.ReadToEnd ().TrimEnd ('\0');
						streamObject.Close ();
					}
					cryptStreamObject.Close ();
				}
				memStreamObject.Close ();
			}
		} catch (Exception e) {
			// As in EncryptString, a wrong key or corrupt ciphertext ends here and an empty string
			// is returned.
			Console.WriteLine (@"An error occurred: {0}", e.Message);
		} finally {
			decryptObject.Clear ();
		}

		return Result;
	}
}
