using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;

namespace IBM.SysMgmt.SC.SysUpdates.UI.Common.Utility
{
	/// <summary>
	/// Key and IV are held in static fields, so AESDecrypt can only decrypt output from the most
	/// recent AESEncrypt call in this process.
	/// </summary>
	public class CryptoUtilities
	{
	
		private static String strKey;
		private static String strIV;


		/// <summary>
		/// Creates a new random key and IV on every call and overwrites the stored pair, so earlier
		/// ciphertexts can no longer be decrypted. Text is encoded as UTF-16 before encryption.
		/// </summary>
		public static String AESEncrypt(String originalstr)
		{
			// Generate AES key
			SymmetricAlgorithm mCSP = new RijndaelManaged();
			// Keep Key values in strings for saving
			byte[] pwd = mCSP.Key;
			byte[] iv = mCSP.IV;
			ICryptoTransform ct = mCSP.CreateEncryptor(pwd, iv);

			strKey = Convert.ToBase64String(pwd);
			strIV = Convert.ToBase64String(iv);

			byte [] src = Encoding.Unicode.GetBytes(originalstr);

			// create Crypto Stream that transforms a stream using the encryption

			MemoryStream ms = new MemoryStream();
			CryptoStream cs = new CryptoStream(ms, ct, CryptoStreamMode.Write);

			// Write out encrypted content into MemoryStream
			cs.Write(src,0,src.Length);
			cs.FlushFinalBlock();
			cs.Close();

			// Get encrypted array of bytes
			return Convert.ToBase64String(ms.ToArray());
		}

		/// <summary>
		/// Throws if called before any AESEncrypt, because the stored key and IV strings are then
		/// null.
		/// </summary>
		public static String AESDecrypt(String originalstr)
		{
			// Generate AES key

			SymmetricAlgorithm mCSP = new RijndaelManaged(); 

			mCSP.Key = Convert.FromBase64String(strKey);
			mCSP.IV  = Convert.FromBase64String(strIV);

			ICryptoTransform ct = mCSP.CreateDecryptor(mCSP.Key,mCSP.IV);
			byte [] src = Convert.FromBase64String(originalstr);
			// create Crypto Stream that transforms a stream using decryption

			MemoryStream ms = new MemoryStream();
			CryptoStream cs = new CryptoStream(ms, ct, CryptoStreamMode.Write);

			// Write out decrypted content into MemoryStream
			cs.Write(src,0,src.Length);
			cs.FlushFinalBlock();
			cs.Close();

			// Decodes as UTF-16 to match the encoding used in AESEncrypt.
			return Encoding.Unicode.GetString(ms.ToArray());

               
		}

        
	}
}
