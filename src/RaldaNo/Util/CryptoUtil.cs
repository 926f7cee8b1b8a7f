using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace RaldaNo.Util
{
	/// <summary>
	/// Encrypts text with AES. The password is RSA-decrypted from the bundled constant on every
	/// call, and the salt is a Base64 constant.
	/// </summary>
	public static class CryptoUtil
	{
		#region [Privates]
		private const string _xml = "RSA_PRIVATE_KEY_XML_PLACEHOLDER";
		private const string _sweet = "ENCRYPTED_PASSWORD_BASE64_PLACEHOLDER";
		private const string _salt = "SALT_BASE64_PLACEHOLDER";
		/// <summary>
		/// A null xml means the bundled key is used.
		/// </summary>
		private static RSACryptoServiceProvider GetRSA(string xml = null)
		{
			RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
			if(xml == null) {
				rsa.FromXmlString (_xml);
			} else {
				rsa.FromXmlString (xml);
			}
			return rsa;
		}
		#endregion
		#region [Public Methods]
		public static string EncryptToBase64(string plain)
		{
			// Output is Base64 of AES ciphertext over the UTF-16 text, so DecryptFromBase64
			// reverses it.
			return EncodeBase64(CipherUtility.Encrypt<AesManaged>(plain, GetSweet(), GetSalt()));
		}

		public static string DecryptFromBase64(string encryptedBase64)
		{
			return CipherUtility.Decrypt<AesManaged>(DecodeBase64ToBt(encryptedBase64), GetSweet(), GetSalt());
		}
		
		private static string GetSweet() 
		{
			// false selects PKCS#1 v1.5 padding rather than OAEP. The decrypted bytes are read as
			// ASCII.
			byte[] decodekey = GetRSA().Decrypt(DecodeBase64ToBt(_sweet), false);
			string sweet = Encoding.ASCII.GetString (decodekey);
			return sweet;
		}
		private static string GetSalt() 
		{
			// Decoded as ASCII here and re-encoded as UTF-16 in CipherUtility. Encrypt and decrypt
			// must take this same path.
			return DecodeBase64 (_salt);
		}

		public static string EncodeBase64(string plain) 
		{
			// Characters outside ASCII become '?', so only ASCII text round-trips.
			byte[] bt = System.Text.Encoding.ASCII.GetBytes(plain);
			return Convert.ToBase64String (bt);
		}
		public static string EncodeBase64(byte[] bt)
		{
			return Convert.ToBase64String (bt);
		}
		public static string DecodeBase64(string encoded)
		{
			byte[] decoded = Convert.FromBase64String (encoded);
			return Encoding.ASCII.GetString (decoded);
		}
		public static byte[] DecodeBase64ToBt(string encoded)
		{
			return Convert.FromBase64String (encoded);
		}
		#endregion
		/// <summary>
		/// The key bytes are read first and the IV bytes next from one derivation, so both methods
		/// must keep that order. With AesManaged defaults that is 256 &gt;&gt; 3 = 32 key bytes,
		/// then 128 &gt;&gt; 3 = 16 IV bytes.
		/// </summary>
		private static class CipherUtility  
		{
			//Encrypt
			public static byte[] Encrypt<T>(string value, string password, string salt)
				where T : SymmetricAlgorithm, new()
			{
				DeriveBytes rgb = new Rfc2898DeriveBytes(password, Encoding.Unicode.GetBytes(salt));
				
				SymmetricAlgorithm algorithm = new T();
				
				byte[] rgbKey = rgb.GetBytes(algorithm.KeySize >> 3);
				byte[] rgbIV = rgb.GetBytes(algorithm.BlockSize >> 3);
				
				ICryptoTransform transform = algorithm.CreateEncryptor(rgbKey, rgbIV);
				
				using (MemoryStream buffer = new MemoryStream())
				{
					using (CryptoStream stream = new CryptoStream(buffer, transform, CryptoStreamMode.Write))
					{
						// Must stay UTF-16 to match the reader in Decrypt.
						using (StreamWriter writer = new StreamWriter(stream, Encoding.Unicode))
						{
							writer.Write(value);
						}
					}
					
					// This is read only after the CryptoStream is disposed, so the final padded
					// block is already written.
					return buffer.ToArray();
				}
			}
			
			//Decrypt
			public static string Decrypt<T>(byte[] data, string password, string salt)
				where T : SymmetricAlgorithm, new()
			{
				DeriveBytes rgb = new Rfc2898DeriveBytes(password, Encoding.Unicode.GetBytes(salt));
				
				SymmetricAlgorithm algorithm = new T();
				
				byte[] rgbKey = rgb.GetBytes(algorithm.KeySize >> 3);
				byte[] rgbIV = rgb.GetBytes(algorithm.BlockSize >> 3);
				
				ICryptoTransform transform = algorithm.CreateDecryptor(rgbKey, rgbIV);
				
				using (MemoryStream buffer = new MemoryStream(data))
				{
					using (CryptoStream stream = new CryptoStream(buffer, transform, CryptoStreamMode.Read))
					{
						using (StreamReader reader = new StreamReader(stream, Encoding.Unicode))
						{
							return reader.ReadToEnd();
						}
					}
				}
			}
		}
	}
}
