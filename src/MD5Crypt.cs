using System.Security.Cryptography;

/// <summary>
/// MD5 digest of a byte array, used to sign server requests.
/// </summary>
public class MD5Crypt
{
	/// <summary>
	/// The 16-byte MD5 digest of input.
	/// </summary>
	public byte[] Hash(byte[] input)
	{
		using (MD5 md5 = MD5.Create())
		{
			return md5.ComputeHash(input);
		}
	}
}
