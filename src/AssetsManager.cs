/*
 * Starts a one-time load of all asset bundles through the AssetBundleUtility singleton and records
 * the outcome in static flags that callers poll. Initialize subscribes three static callbacks and
 * then starts the load. Whichever callback fires marks loading finished, records whether assets
 * loaded, copies the error message on failure and unsubscribes all three. Because _initialized is
 * never reset, later Initialize calls do nothing.
 */
using UnityEngine;

public class AssetsManager
{
	private static bool _initialized = false;
	private static bool _loadingFinished = false;
	private static bool _assetsLoaded = false;
	private static string _errorMessage;

	/// <summary>
	/// Becomes true after success or after either failure, so read assetsLoaded to tell which
	/// outcome occurred.
	/// </summary>
	public static bool loadingFinished	{ get { return _loadingFinished; } }
	public static bool assetsLoaded		{ get { return _assetsLoaded; } }
	public static string errorMessage	{ get { return _errorMessage; } }

	#region Public Methods ********************************************************************************************

	public static void Initialize()
	{
		if (!_initialized)
		{
			_initialized = true;
			_loadingFinished = false;
			_assetsLoaded = false;
			// Handlers are attached before the load starts so that a callback raised during
			// InitializeAndLoadAllBundles still reaches this class.
			AssetBundleUtility.OnInitializedAndLoadedCallback += OnAssetBundlesLoaded;
			AssetBundleUtility.OnFailedToInitializeCallback += OnAssetBundlesFailedToInitialize;
			AssetBundleUtility.OnFailedToLoadAllBundlesCallback += OnAssetBundlesFailedToLoad;
			// Reset to empty so errorMessage is not null before a failure; it stays empty on
			// success.
			_errorMessage = string.Empty;
			
			Singleton<AssetBundleUtility>.instance.InitializeAndLoadAllBundles();
		}
	}
  
	public static float GetDownloadProgress()
	{
		return Singleton<AssetBundleUtility>.instance.GetDownloadProgress();
	}

	public static void ClearReferences()
	{
		AssetBundleUtility.UnloadAllAssetBundles();
	}

	private static void DeleteAllAssets()
	{
		Debug.LogError("[Development Only] Clearing Asset Bundles Cache");
		AssetBundleUtility.DeleteAllAssetBundles();
	}
	#endregion

	#region Private Methods *******************************************************************************************
	
	/// <summary>
	/// Called from every outcome handler so that a later event from AssetBundleUtility cannot
	/// change the recorded result.
	/// </summary>
	private static void RemoveListeners()
	{
		AssetBundleUtility.OnInitializedAndLoadedCallback -= OnAssetBundlesLoaded;
		AssetBundleUtility.OnFailedToInitializeCallback -= OnAssetBundlesFailedToInitialize;
		AssetBundleUtility.OnFailedToLoadAllBundlesCallback -= OnAssetBundlesFailedToLoad;
	}


	private static void OnAssetBundlesLoaded()
	{
		_loadingFinished = true;
		_assetsLoaded = true;
		RemoveListeners();
		// After a successful load, all asset bundles are unloaded through AssetBundleUtility.
		ClearReferences();
	}

	/// <summary>
	/// Failure handler: loading counts as finished while assetsLoaded stays false, and the
	/// utility's error text is copied for callers to show.
	/// </summary>
	private static void OnAssetBundlesFailedToLoad()
	{
		_loadingFinished = true;
		_assetsLoaded = false;
		_errorMessage = Singleton<AssetBundleUtility>.instance.GetErrorMessage();
		RemoveListeners();
	}

	private static void OnAssetBundlesFailedToInitialize()
	{
		Debug.LogError("ASSET BUNDLES FAILED TO INITIALIZE!");
		Debug.LogError("You can handle this here if you want to progress without assets.");
		_loadingFinished = true;
		_assetsLoaded = false;
		_errorMessage = Singleton<AssetBundleUtility>.instance.GetErrorMessage();
		RemoveListeners();
	}
	#endregion
	
}
