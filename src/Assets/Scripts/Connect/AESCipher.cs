using System;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// AES (256bit key, CBC, PKCS7) for the server protocol.
/// Key and IV are derived from the given strings with PBKDF2 (SHA1, 1000 rounds, salt);
/// Encrypt answers Base64, Decrypt takes Base64.
/// </summary>
public class AESCipher
{
	#region Constants
	private const int ITERATIONS = 1000;
	#endregion

	#region Variables
	private Aes m_aes;
	#endregion

	// parameterless constructor: the body cipher, its key, IV seed and salt from the settings that the server shares
	public AESCipher() : this(Environment.GetEnvironmentVariable("ALLSTARS_KEY"), Environment.GetEnvironmentVariable("ALLSTARS_IV"), Environment.GetEnvironmentVariable("ALLSTARS_SALT"))
	{
	}

	public AESCipher(string sKey, string sIV, string sSalt)
	{
		byte[] arrSalt = Encoding.UTF8.GetBytes(sSalt);

		m_aes = Aes.Create();
		m_aes.Mode = CipherMode.CBC;
		m_aes.Padding = PaddingMode.PKCS7;
		m_aes.Key = Rfc2898DeriveBytes.Pbkdf2(sKey, arrSalt, ITERATIONS, HashAlgorithmName.SHA1, 32);
		m_aes.IV = Rfc2898DeriveBytes.Pbkdf2(sIV, arrSalt, ITERATIONS, HashAlgorithmName.SHA1, 16);
	}

	#region Methods
	/// <summary>
	/// UTF8 text -> Base64 cipher text
	/// </summary>
	public string Encrypt(string sPlain)
	{
		byte[] arrPlain = Encoding.UTF8.GetBytes(sPlain ?? string.Empty);

		using (ICryptoTransform enc = m_aes.CreateEncryptor())
		{
			return Convert.ToBase64String(enc.TransformFinalBlock(arrPlain, 0, arrPlain.Length));
		}
	}

	/// <summary>
	/// Base64 cipher text -> UTF8 text
	/// </summary>
	public string Decrypt(string sCipher)
	{
		byte[] arrCipher = Convert.FromBase64String((sCipher ?? string.Empty).Trim());

		using (ICryptoTransform dec = m_aes.CreateDecryptor())
		{
			return Encoding.UTF8.GetString(dec.TransformFinalBlock(arrCipher, 0, arrCipher.Length));
		}
	}

	/// <summary>
	/// Release the key material
	/// </summary>
	public void Clear()
	{
		if (m_aes != null)
		{
			m_aes.Clear();
			m_aes = null;
		}
	}
	#endregion
}
