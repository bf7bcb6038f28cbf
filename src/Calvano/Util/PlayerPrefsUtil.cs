using UnityEngine;

namespace Calvano.Util
{
	/// <summary>
	/// Stores bools in PlayerPrefs as the ints 1 and 0.
	/// </summary>
	public static class PlayerPrefsUtil
	{
		public static void SaveBoolFromInt(string key, bool value)
		{
			PlayerPrefs.SetInt(key, value ? 1 : 0);
		}

		public static bool GetBoolFromInt(string key, bool defaultValue)
		{
			return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
		}
	}
}
