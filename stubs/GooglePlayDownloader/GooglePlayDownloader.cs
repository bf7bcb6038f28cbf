// Stands in for the Google Play OBB downloader plug-in (GooglePlayDownloader): not running on Android, so there are no expansion files.
using UnityEngine;

public static class GooglePlayDownloader
{
	public static bool RunningOnAndroid()
	{
		return false;
	}

	public static string GetExpansionFilePath()
	{
		return null;
	}

	public static string GetMainOBBPath(string expansionFilePath)
	{
		return null;
	}

	public static string GetPatchOBBPath(string expansionFilePath)
	{
		return null;
	}

	public static void FetchOBB()
	{
		Debug.Log("[GooglePlayDownloader] No expansion file download off Android.");
	}
}
