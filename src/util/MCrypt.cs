/*
 * Encrypts text with AES using key and IV strings held by a lazily created singleton. Encrypt pads
 * the input with spaces to a 16-character boundary, writes it through a CryptoStream with PKCS7
 * padding and returns the ciphertext bytes.
 */
using System.IO;
using System.Security.Cryptography;

namespace util{
	public class MCrypt  
	{

		private MCrypt()
		{
			
		}
		private string iv = "IV_PLACEHOLDER__";
		private string key = "KEY_PLACEHOLDER!";
		private static MCrypt instance  = null;

		public static MCrypt getInstance()
		{
			if (instance == null)
			{
				instance = new MCrypt();
			}
			return instance;


		}

		//Encrypts a string
		public byte[] Encrypt(string input)
		{
			//AES encryption
			using (AesManaged aes = new AesManaged())
			{
				aes.Padding = PaddingMode.PKCS7;

				aes.Key = StringToAscii(key);
				aes.IV = StringToAscii(iv);

				ICryptoTransform encrypt = aes.CreateEncryptor(aes.Key, aes.IV);

				//Encryption will be done in a memory stream through a CryptoStream object
				using (MemoryStream ms = new MemoryStream())
				using (CryptoStream cs = new CryptoStream(ms, encrypt, CryptoStreamMode.Write))
				{
					using (StreamWriter sw = new StreamWriter(cs))
						sw.Write(PadString(input));
					// Disposing the writer first flushes the final block into ms before ToArray
					// reads it.
					return ms.ToArray();
				}
			}
		}



		public static byte[] StringToAscii(string s)
		{
			byte[] retval = new byte[s.Length];
			for (int ix = 0; ix < s.Length; ++ix)
			{
				char ch = s[ix];
				// Characters above 0x7F become '?', so the byte count always equals the string
				// length.
				if (ch <= 0x7f) retval[ix] = (byte)ch;
				else retval[ix] = (byte)'?';
			}
			return retval;
		}

		//A function to pad with space the string passed by argument
		private string PadString(string source)
		{
			char pad = ' ';
			int blocksize = 16;
			int x = source.Length % blocksize;
			// A length that is already a multiple of 16 still gets a full 16 spaces: 5 characters
			// get 11, and 16 get 16.
			int padLength = blocksize - x;
			for (int i = 0; i < padLength; i++)
			{
				source += pad;
			}
			return source;
		}
	}
}
