/*
 * Encrypts strings with RSA using a single key pair generated at construction. Public-only and
 * private providers are built lazily from that pair, used for Encrypt and Decrypt respectively.
 * Plaintext is UTF-16 and ciphertext is Base64. The false argument selects PKCS#1 v1.5 padding,
 * which limits one call to the key size in bytes minus 11: with 2048 bits that is 245 bytes, or
 * 122 UTF-16 characters.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Text;

namespace Jalvivo.Crypto
{
	/// <summary>
	/// RSA encrypter and decrypter
	/// NOTE: RSA cannot decrypt all strings, so be careful and test.
	/// </summary>
	public class RSA : Cryptographer
	{
		/// <summary>
		/// Each field is created once, on first use, by its property below.
		/// </summary>
		private RSACryptoServiceProvider pubCSP;
		private RSACryptoServiceProvider privCSP;
		private RSACryptoServiceProvider defaultCsp;

		/// <summary>
		/// dwKeySize is in bits; the generated pair is the source for both lazy providers.
		/// </summary>
		public RSA( int dwKeySize = 2048 )
		{
			defaultCsp = new RSACryptoServiceProvider( dwKeySize );
		}

		/// <summary>
		/// The imported parameters carry the key size, so the new provider matches defaultCsp.
		/// </summary>
		public RSACryptoServiceProvider PublicCSP
		{
			get
			{
				if (pubCSP == null)
				{
					pubCSP = new RSACryptoServiceProvider();
					pubCSP.ImportParameters(GetKey(false, defaultCsp));
				}
				return pubCSP;
			}
		}
		public RSACryptoServiceProvider PrivateCSP
		{
			get
			{
				if (privCSP == null)
				{
					privCSP = new RSACryptoServiceProvider();
					privCSP.ImportParameters(GetKey(true, defaultCsp));
				}
				return privCSP;
			}
		}

		//===== OVERRIDE METHODS ====================

		public override string Encrypt(string value)
		{
			byte[] data = UnicodeEncoding.Unicode.GetBytes(value);
			// Only public parameters are needed here, so PublicCSP is used.
			byte[] encryptedData = this.PublicCSP.Encrypt(data, false);
			return System.Convert.ToBase64String(encryptedData);
		}

		public override string Decrypt(string value)
		{
			byte[] data = System.Convert.FromBase64String(value);
			byte[] decryptedData = this.PrivateCSP.Decrypt(data, false);
			return UnicodeEncoding.Unicode.GetString(decryptedData);
		}


		//===== RSA SPECIFIC METHODS ==================

		/** Can get stored as public/private parameters **/
		private RSAParameters GetKey(bool priv, RSACryptoServiceProvider csp)
		{
			// Exports the key, including private parts only when priv is true, then round-trips it
			// through XmlSerializer text and returns the deserialized copy.
			RSAParameters key = csp.ExportParameters(priv);
			StringWriter sw = new StringWriter();
			XmlSerializer xs = new XmlSerializer(typeof(RSAParameters));
			xs.Serialize(sw, key);
			StringReader sr = new StringReader(sw.ToString());
			return (RSAParameters)xs.Deserialize(sr);
		}

	}



}
