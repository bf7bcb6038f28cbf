/*
 * Encrypts strings symmetrically with a key and IV derived from a password using
 * Rfc2898DeriveBytes over a salt. The constructor chain defaults to Rijndael and a built-in salt.
 * As a result, the same password and salt always produce the same key and IV, and so the same
 * ciphertext for the same text. Encrypt and Decrypt encode text as UTF-16, run it through a fresh
 * transform, and store the result as Base64.
 */
using System;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Jalvivo.Crypto
{
	/// <summary>
	/// A salted cryptology provider
	/// Requires a SymmetricAlgorithm
	/// </summary>
	public class Salt : Cryptographer
	{
		private SymmetricAlgorithm algorithm;
		/// <summary>
		/// Kept after construction and exposed through PasswordBytes; it has already produced 48
		/// bytes by then.
		/// </summary>
		private Rfc2898DeriveBytes pdb;

		public Salt( string password )
			: this(password, false)
		{
		}

		public Salt( string password, bool useDeviceIdentifier )
			: this(password, useDeviceIdentifier, Rijndael.Create())
		{
		}
		/// <summary>
		/// Supplies the built-in salt; a caller passing its own salt must reuse it to decrypt.
		/// </summary>
		public Salt( string password, bool useDeviceIdentifier, SymmetricAlgorithm algorithm )
			: this(password, useDeviceIdentifier, algorithm, new byte[] { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c })
		{
		}
		public Salt( string password, bool useDeviceIdentifier, SymmetricAlgorithm algorithm, byte[] rgbSalt )
		{
			string saltyPassword = password;

			pdb = new Rfc2898DeriveBytes(saltyPassword, rgbSalt);
			this.algorithm = algorithm;

			// The IV is taken before the key from the same derived stream: the first 16 bytes,
			// then the next 32. Swapping these lines would change both values and stop existing
			// ciphertext from decrypting. A 32-byte key means 256-bit Rijndael.
			this.algorithm.IV = pdb.GetBytes(16);
			this.algorithm.Key = pdb.GetBytes(32);
		}

		public SymmetricAlgorithm Algorithm
		{
			get { return algorithm; }
		}

		public Rfc2898DeriveBytes PasswordBytes
		{
			get { return pdb; }
		}

		//---- OVRRIDE METHODS --------------
		public override string Encrypt(string value)
		{
			byte[] valueBytes = UnicodeEncoding.Unicode.GetBytes(value);
			// A new encryptor is made per call, so no transform state carries over between calls.
			byte[] encryptedBytes = Transform(valueBytes, algorithm.CreateEncryptor());
			string encrypedString = System.Convert.ToBase64String(encryptedBytes);
			return encrypedString;
		}

		public override string Decrypt(string value)
		{
			byte[] valueBytes = System.Convert.FromBase64String(value);
			byte[] decryptedBytes = Transform(valueBytes, algorithm.CreateDecryptor());
			string decryptedString = UnicodeEncoding.Unicode.GetString(decryptedBytes);
			return decryptedString;
		}


		//--- SALT SPECIFIC METHODS -------

		private static byte[] Transform(byte[] data, ICryptoTransform transform)
		{
			MemoryStream ms = new MemoryStream();
			CryptoStream cryptoStream = new CryptoStream(ms, transform, CryptoStreamMode.Write);
			cryptoStream.Write(data, 0, data.Length);
			// Close flushes the final padded block into ms, and ToArray still works on the closed
			// MemoryStream.
			cryptoStream.Close();
			return ms.ToArray();
		}
		
	}



}
