using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AssetBundles
{
	/// <summary>
	/// Downloads asset bundles with their dependencies, counts their references, records each bundle's download
	/// error and tells subscribers when a bundle has arrived. Its Update drives the downloads and the operations.
	/// </summary>
	public class AssetBundleManager : MonoBehaviour
	{
		public enum LogMode { All, JustErrors };

		private static LogMode s_LogMode = LogMode.All;
		private static string s_BaseDownloadingURL = "";
		private static AssetBundleManifest s_AssetBundleManifest;
		private static AssetBundleManager s_Driver;

		private static Dictionary<string, LoadedAssetBundle> s_LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
		private static Dictionary<string, WWW> s_DownloadingWWWs = new Dictionary<string, WWW>();
		private static Dictionary<string, string> s_DownloadingErrors = new Dictionary<string, string>();
		private static Dictionary<string, string[]> s_Dependencies = new Dictionary<string, string[]>();
		private static HashSet<string> s_DownloadedBundles = new HashSet<string>();
		private static List<AssetBundleLoadOperation> s_InProgressOperations = new List<AssetBundleLoadOperation>();
		private static Action<string> s_OnAssetBundleLoad;

		public static LogMode logMode { get { return s_LogMode; } set { s_LogMode = value; } }

		public static AssetBundleManifest AssetBundleManifestObject
		{
			get { return s_AssetBundleManifest; }
			set { s_AssetBundleManifest = value; }
		}

		public static int DownloadsInProgress { get { return s_DownloadingWWWs.Count; } }

		/// <summary>
		/// Bundles are fetched from the given folder's sub-folder named after the platform, e.g. ".../AssetBundles/Android/".
		/// </summary>
		public static void SetSourceAssetBundleURL(string absolutePath)
		{
			s_BaseDownloadingURL = absolutePath + GetPlatformName() + "/";
		}

		/// <summary>
		/// Downloads the platform's manifest bundle; the returned operation sets AssetBundleManifestObject when done.
		/// </summary>
		public static AssetBundleLoadManifestOperation Initialize()
		{
			if (s_Driver == null)
			{
				GameObject go = new GameObject("AssetBundleManager");
				s_Driver = go.AddComponent<AssetBundleManager>();
				DontDestroyOnLoad(go);
			}

			string manifestName = GetPlatformName();
			LoadAssetBundle(manifestName, true);

			AssetBundleLoadManifestOperation operation = new AssetBundleLoadManifestOperation(manifestName, "AssetBundleManifest", typeof(AssetBundleManifest));
			s_InProgressOperations.Add(operation);
			return operation;
		}

		public static void LoadAssetBundle(string assetBundleName, bool isLoadingAssetBundleManifest)
		{
			Log(LogMode.All, "Loading asset bundle " + assetBundleName);

			if (!isLoadingAssetBundleManifest)
			{
				if (s_AssetBundleManifest == null)
				{
					Log(LogMode.JustErrors, "Please initialize AssetBundleManifest by calling AssetBundleManager.Initialize()");
					return;
				}

				string[] dependencies = s_AssetBundleManifest.GetAllDependencies(assetBundleName);
				s_Dependencies[assetBundleName] = dependencies;
				foreach (string dependency in dependencies)
				{
					LoadAssetBundleInternal(dependency, false);
				}
			}

			LoadAssetBundleInternal(assetBundleName, isLoadingAssetBundleManifest);
		}

		/// <summary>
		/// Drops one reference of the bundle and of each dependency; a bundle with no reference left is unloaded.
		/// </summary>
		public static void UnloadAssetBundle(string assetBundleName)
		{
			string[] dependencies;
			if (s_Dependencies.TryGetValue(assetBundleName, out dependencies))
			{
				s_Dependencies.Remove(assetBundleName);
				foreach (string dependency in dependencies)
				{
					UnloadAssetBundleInternal(dependency);
				}
			}

			UnloadAssetBundleInternal(assetBundleName);
		}

		public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
		{
			LoadAssetBundle(assetBundleName, false);

			AssetBundleLoadAssetOperation operation = new AssetBundleLoadAssetOperationFull(assetBundleName, assetName, type);
			s_InProgressOperations.Add(operation);
			return operation;
		}

		/// <summary>
		/// The loaded bundle once it and all its dependencies are loaded; null (with the error, if any) otherwise.
		/// </summary>
		public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
		{
			if (s_DownloadingErrors.TryGetValue(assetBundleName, out error)) return null;

			LoadedAssetBundle bundle;
			if (!s_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle)) return null;

			string[] dependencies;
			if (s_Dependencies.TryGetValue(assetBundleName, out dependencies))
			{
				foreach (string dependency in dependencies)
				{
					if (s_DownloadingErrors.TryGetValue(dependency, out error)) return null;
					if (!s_LoadedAssetBundles.ContainsKey(dependency)) return null;
				}
			}

			return bundle;
		}

		/// <summary>
		/// True once the bundle has been downloaded (into the cache), even if it was unloaded since.
		/// </summary>
		public static bool HasLoadedAssetBundle(string assetBundleName, out string error)
		{
			error = GetErrorForBundle(assetBundleName);
			return s_DownloadedBundles.Contains(assetBundleName) || s_LoadedAssetBundles.ContainsKey(assetBundleName);
		}

		public static string GetErrorForBundle(string assetBundleName)
		{
			string error;
			return s_DownloadingErrors.TryGetValue(assetBundleName, out error) ? error : null;
		}

		public static string GetAllErrors()
		{
			return string.Join("\n", s_DownloadingErrors.Select(pair => pair.Key + ": " + pair.Value).ToArray());
		}

		public static void SubscribeToAssetBundleLoad(Action<string> callback)
		{
			s_OnAssetBundleLoad += callback;
		}

		public static void UnsubscribeFromAssetBundleLoad(Action<string> callback)
		{
			s_OnAssetBundleLoad -= callback;
		}

		private void Update()
		{
			// Finished downloads are collected first, because subscribers may unload bundles while they are told.
			List<string> finished = new List<string>();
			foreach (KeyValuePair<string, WWW> pair in s_DownloadingWWWs)
			{
				if (pair.Value.isDone) finished.Add(pair.Key);
			}

			foreach (string name in finished)
			{
				WWW download = s_DownloadingWWWs[name];
				s_DownloadingWWWs.Remove(name);

				AssetBundle bundle = download.error == null ? download.assetBundle : null;
				if (download.error != null)
				{
					s_DownloadingErrors[name] = "Failed downloading bundle " + name + " from " + download.url + ": " + download.error;
				}
				else if (bundle == null)
				{
					s_DownloadingErrors[name] = name + " is not a valid asset bundle.";
				}
				else
				{
					s_LoadedAssetBundles[name] = new LoadedAssetBundle(bundle);
					s_DownloadedBundles.Add(name);
				}
				download.Dispose();

				if (s_DownloadingErrors.ContainsKey(name))
				{
					Log(LogMode.JustErrors, s_DownloadingErrors[name]);
				}
				else if (s_OnAssetBundleLoad != null)
				{
					s_OnAssetBundleLoad(name);
				}
			}

			// An operation that needs no more updates leaves the list.
			for (int i = 0; i < s_InProgressOperations.Count;)
			{
				if (!s_InProgressOperations[i].Update())
				{
					s_InProgressOperations.RemoveAt(i);
				}
				else
				{
					i++;
				}
			}
		}

		/// <summary>
		/// A loaded bundle gains a reference; a bundle that failed before is downloaded again.
		/// </summary>
		private static void LoadAssetBundleInternal(string assetBundleName, bool isLoadingAssetBundleManifest)
		{
			LoadedAssetBundle bundle;
			if (s_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle))
			{
				bundle.m_ReferencedCount++;
				return;
			}

			if (s_DownloadingWWWs.ContainsKey(assetBundleName)) return;

			s_DownloadingErrors.Remove(assetBundleName);

			string url = s_BaseDownloadingURL + assetBundleName;
			s_DownloadingWWWs[assetBundleName] = isLoadingAssetBundleManifest ? new WWW(url) : WWW.LoadFromCacheOrDownload(url, 0);
		}

		private static void UnloadAssetBundleInternal(string assetBundleName)
		{
			LoadedAssetBundle bundle;
			if (!s_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle)) return;

			if (--bundle.m_ReferencedCount == 0)
			{
				bundle.m_AssetBundle.Unload(false);
				s_LoadedAssetBundles.Remove(assetBundleName);
				Log(LogMode.All, assetBundleName + " has been unloaded successfully");
			}
		}

		private static string GetPlatformName()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.Android: return "Android";
				case RuntimePlatform.IPhonePlayer: return "iOS";
				case RuntimePlatform.WebGLPlayer: return "WebGL";
				case RuntimePlatform.WindowsPlayer: case RuntimePlatform.WindowsEditor: return "Windows";
				case RuntimePlatform.OSXPlayer: case RuntimePlatform.OSXEditor: return "OSX";
				default: return Application.platform.ToString();
			}
		}

		/// <summary>
		/// Errors are always logged; other messages only in LogMode.All.
		/// </summary>
		private static void Log(LogMode mode, string text)
		{
			if (mode == LogMode.JustErrors)
			{
				Debug.LogError("[AssetBundleManager] " + text);
			}
			else if (s_LogMode == LogMode.All)
			{
				Debug.Log("[AssetBundleManager] " + text);
			}
		}
	}
}
