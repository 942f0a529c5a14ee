/*
 * Static helpers for hashing and reversible string encryption built on the .NET MD5 and RC2
 * providers. MD5Encrypt returns a hex digest, RC2Encrypt and RC2Decrypt are inverses when given
 * the same key and IV strings, and hmac_md5 builds a keyed MD5 digest, using adding to join byte
 * arrays. No state is kept between calls.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace Dynamsoft.ITA.Framework
{
	public sealed class Cryption
	{
		public static string MD5Encrypt(string a_strText)
		{
			MD5CryptoServiceProvider objMd5Provider = new MD5CryptoServiceProvider();

			byte[] hashBytes = objMd5Provider.ComputeHash(Encoding.Default.GetBytes(a_strText));

			StringBuilder strBuilder = new StringBuilder("");
			// Each of the 16 hash bytes becomes two uppercase hex digits, so the result is always
			// 32 characters.
			foreach (byte por in hashBytes)
			{
				strBuilder.Append(por.ToString("X2"));
			}

			return strBuilder.ToString();
		}

		
	
			public static string RC2Encrypt(string a_strText, string a_strKey, string a_strIV)
			{
				string strEncrypted="";
				//Encode key and IV 
				MD5CryptoServiceProvider objMD5Provider = new MD5CryptoServiceProvider();
				// Hashing the key text gives a 16-byte key whatever the key string's length; the
				// IV bytes are used as given, two per character, so a 4-character IV yields 8
				// bytes, the RC2 block size.
				byte[] abyKey = objMD5Provider.ComputeHash(Encoding.Unicode.GetBytes(a_strKey));
				byte[] abyIV = Encoding.Unicode.GetBytes(a_strIV);


				//Create new RC2 Crypto Provider class
				SymmetricAlgorithm objRijaProvider= new RC2CryptoServiceProvider();

				//Convert string to encrypt to bytes
				byte[] Buffer = Encoding.Unicode.GetBytes(a_strText);

				//create mem stream to hold out of encryption proc to
				MemoryStream m=new MemoryStream();

				//finally our crypto stream
				CryptoStream objCryptoStream = new CryptoStream(m,
					objRijaProvider.CreateEncryptor(abyKey,abyIV),
					CryptoStreamMode.Write);

				try
				{
					objCryptoStream.Write(Buffer,0,Buffer.Length);
					//otherise last part isn't written (back padding stuff)
					objCryptoStream.FlushFinalBlock();

					byte[] encrypted = m.ToArray();
					// Ciphertext is binary, so it is returned as Base64, the form RC2Decrypt
					// expects.
					strEncrypted = Convert.ToBase64String(encrypted);//prettify it
				}
				finally
				{
					m.Close();
					objCryptoStream.Close();
				}

				return strEncrypted;

			}

			public static string RC2Decrypt(string a_strText, string a_strKey, string a_strIV)
			{
				string strDecrypted="";
				//Encode key and IV 
				MD5CryptoServiceProvider objMD5Provider = new MD5CryptoServiceProvider();
				byte[] abyKey = objMD5Provider.ComputeHash(Encoding.Unicode.GetBytes(a_strKey));
				byte[] abyIV = Encoding.Unicode.GetBytes(a_strIV);

				byte[] m_inputBytes =new byte[a_strText.Length];


				//Create new RC2 Crypto Provider class
				SymmetricAlgorithm objRijaProvider= new RC2CryptoServiceProvider();

				//Convert from base64 string to bytes
				m_inputBytes = Convert.FromBase64String(a_strText);

				//Create mem stream to hold out of decryption proc to
				MemoryStream m=new MemoryStream();

				//Finally our crypto stream
				CryptoStream objCryptoStream = new CryptoStream(m,
					objRijaProvider.CreateDecryptor(abyKey,abyIV),
					CryptoStreamMode.Write);

				try
				{
					objCryptoStream.Write(m_inputBytes,0,m_inputBytes.Length);
					objCryptoStream.FlushFinalBlock();
					Encoding enc = Encoding.Unicode;
					// Decoded as UTF-16 to match the encoding RC2Encrypt applied to the plain
					// text.
					strDecrypted = enc.GetString(m.ToArray());//prettify it
				}
				finally
				{
					m.Close();
					objCryptoStream.Close();
				}

				return strDecrypted;
			}

		public static byte[] hmac_md5(string timespan, string password)
		{
			if(password == null) 
				return null;

			byte[] pbk_buffer,timespan_buffer;
			byte[] block_buffer = new byte[512];
			byte[] ipad = new byte[64];
			byte[] opad = new byte[64];
			byte[] pbk_string = Encoding.Default.GetBytes(password);
			MD5 md5 = new MD5CryptoServiceProvider();

			
			for (int i = 0; i < 64; i++) 
			{
				ipad[i] = ((byte)(0x36));
				opad[i] = ((byte)(0x5c));
			}
				
			try 
			{
				// A key over 64 bytes is replaced by its 16-byte MD5 hash; a shorter key only
				// overwrites the first bytes of each pad, leaving the rest at 0x36 and 0x5c, which
				// equals XOR with a zero-padded key.
				if (pbk_string.Length > 64) 
				{
					md5 = new MD5CryptoServiceProvider();
					pbk_string = md5.ComputeHash(pbk_string);
				}
					
				for (int j = 0; j < pbk_string.Length; j++) 
				{			
					ipad[j] = ((byte) (pbk_string[j] ^ 0x36));
					opad[j] = ((byte) (pbk_string[j] ^ 0x5c));
				}

				timespan_buffer = Encoding.Default.GetBytes(timespan);
				// Inner hash is MD5 of ipad followed by the message; outer hash is MD5 of opad
				// followed by that 16-byte inner hash, and the 16-byte outer hash is returned.
				pbk_buffer = adding(ipad,timespan_buffer);
				md5 = new MD5CryptoServiceProvider();
				block_buffer = md5.ComputeHash(pbk_buffer);
				pbk_buffer = adding(opad,block_buffer);
				md5 = new MD5CryptoServiceProvider();
				block_buffer = md5.ComputeHash(pbk_buffer);
				return block_buffer;
			} 
			catch(Exception e) 
			{
				throw(e);
			}
		}

		public static byte[] adding(byte[] x,byte[] y)
		{
			// For example a 64-byte pad and a 5-byte message give a 69-byte array with the message
			// starting at index 64.
			byte[] ret=new byte[x.Length+y.Length];
			x.CopyTo(ret,0);
			y.CopyTo(ret,x.Length);

			return ret;
		}
	}
}
