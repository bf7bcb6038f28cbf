/*
 * Stores PlayerPrefs values as strings, optionally under hashed key names, optionally encrypted,
 * and optionally with a checksum entry. The three static fields configure this: stringHash hashes
 * key names, cryptographer encrypts the stored value, and checksum encrypts a second copy stored
 * under a separate key. Every setter funnels into SetValue. Every typed getter reads through
 * GetValue, which decrypts and compares against the checksum copy, returning null on mismatch.
 * Entries are readable only with the same settings used when they were written.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Jalvivo.Crypto
{
	/// <summary>
	/// SecurePrefs is an API for storing PlayerPrefs data securely.
	/// * If needed, it will encrypt and decrypt the values using Cryptology.
	/// * Use a checksum to ensure the locally stored value has not been tampered with.
	/// </summary>
	public static class SecurePrefs
	{
		public static StringHash stringHash;
		public static Cryptographer checksum;
		public static Cryptographer cryptographer;

		/// <summary>
		/// Chooses between LogException and LogWarning in Log; nothing is rethrown either way.
		/// </summary>
		public static bool stopOnExceptions = false; // debugging


		public static T GetChecksum<T>()
			where T : Cryptographer
		{
			return checksum as T;
		}

		public static T GetCryptographer<T>()
			where T : Cryptographer
		{
			return cryptographer as T;
		}
		
		////---- PlayerPrefs METHOD OVERLOADS -------------
		public static string GetString(string key, string defaultValue = "")
		{
			// When the key exists but decryption or the checksum fails, GetValue's null is
			// returned instead of defaultValue.
			if (HasKey(key))
				return GetValue(key);
			return defaultValue;
		}
		public static void SetString(string key, string value)
		{
			SetValue(key, value);
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			if (HasKey(key))
			{
				int right;
				string value = GetValue(key);
				// A value that fails to parse, including null after a checksum mismatch, falls
				// back to defaultValue: "12" gives 12, "abc" gives defaultValue.
				if (int.TryParse(value, out right))
				{
					return right;
				}
			}
			return defaultValue;
		}
		public static void SetInt(string key, int value)
		{
			SetValue(key, value.ToString());
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			if (HasKey(key))
			{
				float right;
				string value = GetValue(key);
				if (float.TryParse(value, out right))
				{
					return right;
				}
			}
			return defaultValue;
		}
		public static void SetFloat(string key, float value)
		{
			SetValue(key, value.ToString());
		}


		public static bool HasKey(string key)
		{
			// A null or empty key reports false without touching PlayerPrefs; otherwise the
			// possibly hashed key is checked.
			return !string.IsNullOrEmpty(key) ? PlayerPrefs.HasKey(GetKey(key)) : false;
		}
		public static void Save()
		{
			PlayerPrefs.Save();
		}
		public static void DeleteAll()
		{
			PlayerPrefs.DeleteAll();
		}
		public static void DeleteKey(string key)
		{
			PlayerPrefs.DeleteKey(GetKey(key));
		}

		//---- HELPER PRIVATE METHODS ------------------
		private static string GetKey(string key)
		{
			// StringHash converts to bool as a null test, so without stringHash the raw key is
			// used.
			return stringHash ? stringHash.Hash(key) : key;
		}
		private static string GetChecksumKey(string key)
		{
			// The checksum entry's name is the MD5 hex of the reversed raw key, regardless of
			// stringHash; key "ab" is stored under the hash of "ba".
			return StringHash.Checksum(key);
		}

		private static void SetValue(string key, string value)
		{
			if (checksum)
			{
				// Stores the plain value encrypted by the checksum cryptographer; GetValue
				// decrypts it and compares it with the main value.
				PlayerPrefs.SetString(GetChecksumKey(key), checksum.Encrypt(value));
			}
			if (cryptographer)
			{
				PlayerPrefs.SetString(GetKey(key), cryptographer.Encrypt(value));
			}
			else
				PlayerPrefs.SetString(GetKey(key), value);
		}

		private static string GetValue(string key)
		{
			string value;
			if (cryptographer)
				value = DecryptValue(PlayerPrefs.GetString(GetKey(key)), cryptographer);
			else
				value = PlayerPrefs.GetString(GetKey(key));

			// Null or empty values skip the comparison, so a failed decryption returns null
			// without a checksum warning.
			if (checksum && !string.IsNullOrEmpty(value))
			{
				var valuechecksum  = DecryptValue(PlayerPrefs.GetString(GetChecksumKey(key)), checksum);
				// Both sides are decrypted plain text, so the two cryptographers may produce
				// different ciphertext for the same value.
				if (valuechecksum != value)
				{
					Log(new ArgumentException("Checksum does not match " + key));
					return null;
				}
			}
			return value;
		}

		private static string DecryptValue(string value, Cryptographer decryptor)
		{
			// A missing PlayerPrefs entry reads back as an empty string, which becomes null here
			// instead of being decrypted.
			if (string.IsNullOrEmpty(value))
				return null;

			string result;
			try
			{
				result = decryptor.Decrypt(value);
			}
			catch (Exception e)
			{
				Debug.LogWarning("Unable to Decrypt value, it may have been tampered with");
				Log(e);
				result = null;
			}
			return result;
		}

		private static void Log(Exception e)
		{
			if (stopOnExceptions)
			{
				Debug.LogException(e);
			}
			else
			{
				Debug.LogWarning(e);
			}

		}
	}


}
