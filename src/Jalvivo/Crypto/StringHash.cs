/*
 * Hashes text with a chosen algorithm and renders the digest as upper-case hex or Base64. An
 * instance fixes the algorithm and format for repeated key hashing, while the static overloads do
 * the work. Checksum derives a stable MD5 hex name from a reversed string.
 */
using System;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Jalvivo.Crypto
{
	public class StringHash
	{
		public HashType algorithm;
		public bool toHex;

		public StringHash( HashType algorithm, bool toHex )
		{
			this.algorithm = algorithm;
			this.toHex = toHex;
		}

		public string Hash( string text )
		{
			return Hash(text, algorithm, toHex);
		}

		/// <summary>
		/// Each case creates a new HashAlgorithm per call.
		/// </summary>
		public static string Hash(string text, HashType hash, bool toHex)
		{
			switch (hash)
			{
				case HashType.None:
					return text;
				case HashType.MD5:
					return Hash(text, MD5.Create(), toHex);
				case HashType.SHA1:
					return Hash(text, SHA1.Create(), toHex);
				case HashType.SHA256:
					return Hash(text, SHA256.Create(), toHex);
				case HashType.SHA384:
					return Hash(text, SHA384.Create(), toHex);
				case HashType.SHA512:
					return Hash(text, SHA512.Create(), toHex);
				case HashType.RIPEMD160:
					return Hash(text, RIPEMD160.Create(), toHex);
			}
			// Enum values not listed above fall through and return the text unchanged, as
			// HashType.None does.
			return text;
		}
		public static string Hash( string text, HashAlgorithm hash, bool toHex )
		{
			// The UTF-8 bytes are hashed, so the same characters always give the same digest.
			byte[] contentAsBytes = UTF8Encoding.UTF8.GetBytes(text);

			byte[] hashBytes = hash.ComputeHash(contentAsBytes);

			if (toHex)
			{
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < hashBytes.Length; i++)
				{
					// X2 writes two upper-case hex digits per byte, so MD5's 16 bytes become 32
					// characters.
					sb.Append(hashBytes[i].ToString("X2"));
				}
				return sb.ToString();
			}
			else
				return System.Convert.ToBase64String(hashBytes);

		}
		public static string Checksum( string key )
		{
			// Reversing the key first makes the result differ from a plain MD5 hex hash of the
			// same key.
			char[] reversed = key.ToCharArray();
			Array.Reverse(reversed);
			return Hash(new string(reversed), HashType.MD5, true);
		}
		/// <summary>
		/// Lets callers write if (stringHash) as a null test.
		/// </summary>
		public static implicit operator bool(StringHash stringHash)
		{
			return stringHash != null;
		}
	}
}
