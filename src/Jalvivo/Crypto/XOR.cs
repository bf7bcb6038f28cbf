/*
 * XORs each character with the repeating characters of a key. Encrypt and Decrypt are therefore
 * the same operation, and applying it twice restores the text.
 */
using System.Text;

namespace Jalvivo.Crypto
{
	public class XOR : Cryptographer
	{
		private string hashKey;

		public XOR( string hashKey )
		{
			this.hashKey = hashKey;
		}
		public string HashKey { get { return hashKey; } }

		/// <summary>
		/// Encrypt/Decrypt the string using a Symmetric XoR encrypter & decryptor.
		/// </summary>
		public override string Encrypt(string value)
		{
			return EncryptOrDecrypt(value, hashKey);
		}

		public override string Decrypt(string value)
		{
			return EncryptOrDecrypt(value, hashKey);
		}

		//---- HELPER METHODS --------------------

		private static string EncryptOrDecrypt(string text, string key)
		{
			var result = new StringBuilder();

			// Key characters cycle by index modulo the key length: with a 3-character key, text
			// index 4 uses key[1]. An empty key throws on the modulo.
			for (int c = 0; c < text.Length; c++)
				result.Append((char)(
					(uint)text[c] ^ (uint)key[c % key.Length]));

			return result.ToString();
		}
	}
}
