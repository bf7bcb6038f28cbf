using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Jalvivo.Crypto
{
	/// <summary>
	/// A Data Encryption Standard (DES) provider for encrypting and decrypting strings.
	/// </summary>
/// <remarks>
    /// The DES provider generates a random Initialization Vector (IV)
    /// every time a value is encrypted. This IV is required in order to later decrypt
    /// the value, so it is written as the first 8 bytes of the encrypted result.
    /// 
    /// The general format of the DES encrypted value is:
    /// 
    /// <pre>
    /// [ 8 bytes IV ] [ n bytes encrypted value ]
    /// </pre>
    /// </remarks>
	public class DES : Cryptographer
	{
		// Number of key derivation iterations
		private const int iterations = 1000;

		// DES requires a 64-bit key
		//  64 bits / 8 = 8 bytes
		//    8 bytes * 8 bits/byte = 64 bits
		private const int saltSize = 8;

		private string password;
		private DESCryptoServiceProvider des;
		/// <summary>
		/// Holds the last IV made by Encrypt or by the IV getter; Decrypt never sets it.
		/// </summary>
		private byte[] iv;
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="password">the password for the DES encryptor (remember the same password is needed for decryption)</param>
		public DES( string password )
		{
			this.password = password;
			des = new DESCryptoServiceProvider();
		}

		public string Password { get { return password; } }

		public byte[] IV
		{
			get
			{
				// Made on first read; later reads return the same IV until Encrypt replaces it.
				if (iv == null)
				{
					des.GenerateIV();
					iv = des.IV;
				}
				return iv;
			}
		}

		//----- IMPLEMENT CRYPTOGRAPHER INTERFACE ---------

		public override string Encrypt(string value)
		{
			// A new IV is made on every call and also serves as the key-derivation salt, so the
			// same text and password give a different key and output each time.
			des.GenerateIV();
			iv = des.IV;
			byte[] rgbKey = GetKeyBytes(iv);

			using (MemoryStream ms = new MemoryStream())
			{
				using (CryptoStream encStream = new CryptoStream(ms, des.CreateEncryptor(rgbKey, des.IV), CryptoStreamMode.Write))
				{
                    // Written to the memory stream directly, before any encrypted bytes, so the IV
                    // is stored in clear as the 8-byte header that Decrypt reads back.
                    ms.Write(des.IV, 0, des.IV.Length);

					byte[] toEncrypt = UTF8Encoding.UTF8.GetBytes(value);
					encStream.Write(toEncrypt, 0, toEncrypt.Length);
					encStream.FlushFinalBlock();	// don't forget this or exception thrown
					
					// Read only after FlushFinalBlock, so the padded last block is included.
					byte[] encryptedBytes = ms.ToArray();
					string asBase64 = Convert.ToBase64String(encryptedBytes);
					return asBase64;
				}
			}
		}

		public override string Decrypt(string value)
		{
			byte[] rgbInput = System.Convert.FromBase64String(value);
			
			using (MemoryStream ms = new MemoryStream(rgbInput))
			{
				// Output is 8 header bytes plus the ciphertext. These first 8 bytes act as both
				// salt and IV, as in Encrypt.
				byte[] first8bytes = new byte[8];
				ms.Read(first8bytes, 0, first8bytes.Length);
				
				// Password, salt and the 1000 iterations must match GetKeyBytes, or the derived
				// key differs.
				Rfc2898DeriveBytes rfc = new Rfc2898DeriveBytes(this.password, first8bytes, iterations);
				byte[] rgbKey = rfc.GetBytes(8);

				// The stream is already past the header, so the decryptor sees only ciphertext.
				using (CryptoStream decStream = new CryptoStream(ms, des.CreateDecryptor(rgbKey, first8bytes), CryptoStreamMode.Read))
				{
					// StreamReader defaults to UTF-8, which matches the bytes Encrypt wrote.
					using (StreamReader sr = new StreamReader(decStream))
					{
						return sr.ReadToEnd();
					}
				}
			}
		}

		/// <summary>
		/// Derives the 8-byte DES key from the password, using the IV as salt.
		/// </summary>
		public byte[] GetKeyBytes(byte[] iv)
		{
			Rfc2898DeriveBytes rfc = new Rfc2898DeriveBytes(password, iv, iterations);
			return rfc.GetBytes(saltSize);
		}

	}


}
