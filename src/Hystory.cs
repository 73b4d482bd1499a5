/*
 * Turns strings into Base64 ciphertext and back using Rijndael in CBC mode, with a 256-bit key
 * derived from the fixed password and salt and a fixed IV. Both methods derive the same key and
 * IV, so Decrypt reads Encrypt's output only while those three fields stay unchanged.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

public class Hystory
{
	private static readonly string PasswordHash = "YOUR_PASSWORD";
	private static readonly string SaltKey = "YOUR_SALT";
	private static readonly string VIKey = "YOUR_IV_16_CHARS";

	/// <summary>
	/// Encrypt the specified plainText.
	/// </summary>
	public static string Encrypt(string plainText)
	{
		var plainTextBytes = Encoding.UTF8.GetBytes(plainText);

		var keyBytes = new Rfc2898DeriveBytes(PasswordHash, Encoding.ASCII.GetBytes(SaltKey)).GetBytes(256 / 8);
		// Zero padding fills the last block with zero bytes; Decrypt strips trailing NUL
		// characters, so plaintext that itself ends in NULs loses them.
		var symmetricKey = new RijndaelManaged() { Mode = CipherMode.CBC, Padding = PaddingMode.Zeros };
		var encryptor = symmetricKey.CreateEncryptor(keyBytes, Encoding.ASCII.GetBytes(VIKey));

		byte[] cipherTextBytes;

		using (var memoryStream = new MemoryStream())
		{
			using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
			{
				cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
				cryptoStream.FlushFinalBlock();
				// The array is taken after FlushFinalBlock so that the last padded block is
				// included.
				cipherTextBytes = memoryStream.ToArray();
				cryptoStream.Close();
			}
			memoryStream.Close();
		}
		return Convert.ToBase64String(cipherTextBytes);
	}

	/// <summary>
	/// Decrypt the specified encryptedText.
	/// </summary>
	public static string Decrypt(string encryptedText)
	{
		// Throws FormatException when the input is not valid Base64.
		var cipherTextBytes = Convert.FromBase64String(encryptedText);
		var keyBytes = new Rfc2898DeriveBytes(PasswordHash, Encoding.ASCII.GetBytes(SaltKey)).GetBytes(256 / 8);
		var symmetricKey = new RijndaelManaged() { Mode = CipherMode.CBC, Padding = PaddingMode.None };
		var decryptor = symmetricKey.CreateDecryptor(keyBytes, Encoding.ASCII.GetBytes(VIKey));
		var memoryStream = new MemoryStream(cipherTextBytes);
		var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
		var plainTextBytes = new byte[cipherTextBytes.Length];

		int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
		memoryStream.Close();
		cryptoStream.Close();
		return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount).TrimEnd("\0".ToCharArray());
	}
}
