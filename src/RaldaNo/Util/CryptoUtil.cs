/*
 * Encrypts and decrypts strings with AES. The password and salt are rebuilt on every call: an RSA
 * key parsed from embedded XML decrypts a stored ciphertext into the password, and the salt comes
 * from base64 text. CipherUtility turns both into the AES key and IV, and the base64 methods wrap
 * the cipher bytes. Nothing is cached, and the key and IV depend only on these constants, so the
 * same text always encrypts to the same output.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace RaldaNo.Util
{
	public static class CryptoUtil
	{
		#region [Privates]
		/// <summary>
		/// RSA key pair in XML form, including the private parameters that GetSweet needs to
		/// decrypt _sweet.
		/// </summary>
		private const string _xml = "<RSAKeyValue><Modulus>1juA4dKRXu9zpfLNd13mvPp+eoeExUVKv/Jr5VyScq1PXbawQi1l4ZbZfvVJxLz3apvstHG9+F3sUNXNdLTKLTuUvQDm8X0clr95QDrBAB9xiuZbADtOwGS8REC7AhpjT2zggY+MQNDG2tvXm885iFtvIUHAGvfR+AtAB7CtAPb3EW5NboU8NsWGc84T2myoPXoKZOlC/77nZ5dFRqTSfw3FIVfdGre1OCENCrnPhfnp0/1TTqWaNkxR0tAlNm5mjnGWrGQ3O0JhLft0C1+KbnPuIRndrYTNJVM/n1noRPmj44WvahQVcGUo/Jp3PhmGkE+a7dHlr4Dbe57+pPfZ8Q==</Modulus><Exponent>AQAB</Exponent><P>7Ji8zAuLO9lSdRk6UZYBLTwUlFxSKSGHUd/O7rto8Vco/g+KwCSwR6Eo/wax9SQdBj3s9L94y+BJWIQiiOS7BGZWqUsDFq2J+3ehcKVWqtFv0DFpTyZJz6+g4v/BAu6jzuR2WA8WLv7pN9mtjrhxNMbvvHyFcJLtz4+U8YBilPM=</P><Q>58080rCZalNGwdS5bA80tjHSOW85pyB4cBkMAPqVFVT8rOTtG7X4iNw+KL4AbQiCDJQktAcYzVSzBib2euQR8h3W9u37jaFE8jgiG8WzALWR7e8aqTgmN1/dG/+1r8d8VGpiq2UkPFLofL4x+J4ZK1EIZlJWIBkFFfa9TFcxnos=</Q><DP>Ps8VX724yryYrUlzN/FwgoeuluwjS5QBDnUxxCKwa1FOKpQJq5SRz5IzBfDLEV7y7ZNG8npaIRV7oyoA2QKPu01HuE2Xlk+fj8hkbTkXVuWen1BeuopZke738QsgPB0KE4SG/j2TEArP8umwr3C7bN1bC1irPAVlaHKfgbUpdo0=</DP><DQ>cd2GkDSB2BH6QwK85tD9YrZMfzwcxPUVVHNpSx3MmAL8b+2wb5lO8ePGgPr8eJLiV016ThjiXRLLMi13jFx2WEnCK+AxXpwmoxlh3+SYjrOicI+wuAlF9JOZqMROun8ymsD7oRf42c0cORKwt2DqGjYe+yxc9D12GxjuWg7G6As=</DQ><InverseQ>XnUV587bYnwEKPz2OmMsMo1J96z9oA351nsxks4SlERUlsuSsyR+TF90hpTBiGReuIYkudbbzkrs4wy7n7kq1Ah1Uxd98jzIkJzGgR65YPYAsZhDE7GTkXQHZUVYPdYfaIBYm03nS8tuhRaVic860wjQpHxG9+E29e2ZlzzOmvc=</InverseQ><D>O1nz3FxWautC6nRIiSvqK2vok3CtD2whh+kVDE+nwP6T0N42mbbzFVsR+ZLiM4+4qf/1xY4Hd+IpgMGi8JTPuFVb4Tr5QGkNfRQh9vHwG2Uas0UbbAaCTFn8MJqQVMZTwiLjVfGbhS9yEBs88g0onsbaFGgfXTlQIfyX6il/3JaNWtvyNDf/CWV6SJaTMJ3yS6G6dbDGg5wLtlCWEgOrz0v/SHRs1D7sDnFG/C49lLZOf9k2/wkvuBnavyOErtc9b5KhmhnHaRuZIRxC3xA7N3rSoq7kfxK9yDmy9Djh0ygd79Kgt3VspJjsc6W4pjnqCggNnuJW7iuruyBe/+f+Kw==</D></RSAKeyValue>";
		/// <summary>
		/// Base64 of RSA-encrypted bytes, which GetSweet decrypts into the password text.
		/// </summary>
		private const string _sweet = "Laixk2RRfIG/20MyRV1BuABsABbStQVu0o9JkpZs84VPTG3Nkg2jo1+2oKlYe7qRUk0C+5jd7VLRyMHcmr6SUFzeFjXu4ZEKRuEUgi2OhobYFbWdRUvVedzr8in5IF96aqaChl1MHVdkYiSDu4xkNjQRJHrwFNWk+6cnHL6vmmI757qqGBz+k3Hh+VccJgsbxaK+Fmrvpi2KqViILvV+0N1qaIbKsgMD8rKzuDhqe78i1vgqAH7ZuD+8DGx68rmXxHKg6oZN866nVH9nTsGjUkoIQQb+jUJ4I1T2ad7xuogd+Ur7cB6tzw4hkN0IKpD48RksfwkBOY7qD6BV8qMdqg==";
		/// <summary>
		/// Base64 text whose ASCII decoding is the salt; CipherUtility re-encodes it as UTF-16
		/// before use.
		/// </summary>
		private const string _salt = "Z3JjQmFJYUFOZEN3dE1aRQ==";
		/// <summary>
		/// Builds a new provider on every call. Null selects the embedded key; any other value must
		/// be valid RSA key XML or FromXmlString throws.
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
			return EncodeBase64(CipherUtility.Encrypt<AesManaged>(plain, GetSweet(), GetSalt()));
		}

		public static string DecryptFromBase64(string encryptedBase64)
		{
			return CipherUtility.Decrypt<AesManaged>(DecodeBase64ToBt(encryptedBase64), GetSweet(), GetSalt());
		}
		
		private static string GetSweet() 
		{
			// The false flag selects PKCS#1 v1.5 padding rather than OAEP. It must match how
			// _sweet was encrypted, or Decrypt throws CryptographicException.
			byte[] decodekey = GetRSA().Decrypt(DecodeBase64ToBt(_sweet), false);
			string sweet = Encoding.ASCII.GetString (decodekey);
			return sweet;
		}
		private static string GetSalt() 
		{
			return DecodeBase64 (_salt);
		}

		public static string EncodeBase64(string plain) 
		{
			// ASCII turns every character above 127 into '?', so DecodeBase64 does not give such
			// text back unchanged.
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
		/// Key and IV come from one PBKDF2 stream: the first KeySize/8 bytes form the key and the
		/// next BlockSize/8 bytes the IV. With AesManaged's defaults of 256 and 128 bits, that is
		/// 32 bytes and then 16. Encrypt and Decrypt must derive them identically.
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
					// The nested usings close the writer and then the CryptoStream, which writes
					// the final padded block. Reading buffer before that would miss the last
					// block.
					using (CryptoStream stream = new CryptoStream(buffer, transform, CryptoStreamMode.Write))
					{
						using (StreamWriter writer = new StreamWriter(stream, Encoding.Unicode))
						{
							writer.Write(value);
						}
					}
					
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
					// Bytes are decrypted as the reader pulls them. A wrong key or altered data
					// typically shows up as a CryptographicException when the final padding is
					// checked.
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
