/*
 * Downloads every asset bundle listed in the manifest through AssetBundleManager and reports the
 * outcome through three static callbacks. InitializeAndLoadAllBundles starts
 * HandleInitializeAndLoad, which runs HandleInitialize to fetch the manifest, checking the
 * _hasInitialized and _failedToInitialize flags every 0.1 seconds. It then runs
 * LoadAllBundlesAsync and checks HasLoadedAllBundles until loading ends. HandleLoadAllBundlesAsync
 * limits how many downloads run at once, and OnAssetBundleDownloaded unloads each finished bundle
 * straight away to free memory. The progress getters read the same manifest and return 0 until it
 * has loaded.
 */
using System;
using System.Collections;
using AssetBundles;
using UnityEngine;
using Object = UnityEngine.Object;

public class AssetBundleUtility : Singleton<AssetBundleUtility> {
	private const string ASSET_BUNDLE_URL = "https://s3.amazonaws.com/dev.bundles.example/AssetBundles/";
	/// <summary>
	/// Limits the attempts in both phases of HandleInitializeAndLoad; the manifest loop uses &lt;
	/// and the bundle loop uses &lt;=, so the bundle phase can make one more pass.
	/// </summary>
	private const int MAXIMUM_RETRIES = 10;

	private bool _hasInitialized = false;
	private bool _failedToInitialize = false;

	private bool _failedToLoadAllBundles = false;
	private bool _allBundlesLoaded = false;

	/// <summary>
	/// HandleLoadAllBundlesAsync waits while AssetBundleManager reports this many or more active
	/// downloads.
	/// </summary>
	private const int MAX_SIMULTANEOUS_DOWNLOADS = 3;

	public delegate void _assetBundleServiceCallback();
	public static _assetBundleServiceCallback OnInitializedAndLoadedCallback;
	public static _assetBundleServiceCallback OnFailedToInitializeCallback;
	public static _assetBundleServiceCallback OnFailedToLoadAllBundlesCallback;

	private string FILE_ASSET_BUNDLE_URL {
		get { 
			var baseURLString = Application.dataPath;
			baseURLString = baseURLString.Replace("/Assets/", "/");
			baseURLString = "file:///" + baseURLString;

			baseURLString += "AssetBundles/";

			return baseURLString;
		}
	}

	#region Initializing

	/// <summary>
	/// Results arrive only through the static callbacks, so subscribe to them before calling this.
	/// </summary>
	public void InitializeAndLoadAllBundles() {
		StartCoroutine(HandleInitializeAndLoad());
	}


	#region Statistics

	private int _cacheDownloadProgress = 0;
	private int _lastProgressCheckFrame = 0;
	public int GetTotalAssetBundlesCount() {
		if (AssetBundleManager.AssetBundleManifestObject != null) {
			return AssetBundleManager.AssetBundleManifestObject.GetAllAssetBundles().Length;
		}

		return 0;
	}

	public int GetDownloadedAssetBundlesCount() {
		// A second call in the frame recorded in _lastProgressCheckFrame returns the cached count
		// instead of scanning again.
		if (Time.frameCount == _lastProgressCheckFrame) {
			_lastProgressCheckFrame = Time.frameCount;
			return _cacheDownloadProgress;
		}

		// Gives 0 until the manifest has loaded.
		if (AssetBundleManager.AssetBundleManifestObject == null) {
			return 0;
		}
		var bundlesArray = AssetBundleManager.AssetBundleManifestObject.GetAllAssetBundles();

		int count = 0;
		// Each HasLoadedBundle call also logs a warning for any bundle that reports an error.
		for (int i = 0; i < bundlesArray.Length; i++) {
			if (HasLoadedBundle(bundlesArray[i])) {
				++count;
			}
		}

		_cacheDownloadProgress = count;
		return _cacheDownloadProgress;
	}

	public float GetBundleDownloadProgress() {
		float downloaded = GetDownloadedAssetBundlesCount();
		float total = GetTotalAssetBundlesCount();
		if (total <= 0) {
			return 0;
		}

		// For example, 3 of 12 bundles loaded gives 0.25, and the clamp keeps the result between 0
		// and 1.
		float progress = downloaded / total;
		progress = Mathf.Clamp(progress, 0, 1);

		return progress;
	}

	public float GetDownloadProgress() {
		// If either failure flag is set, progress reads 0 instead of the partial fraction.
		if (_failedToLoadAllBundles || _failedToInitialize) {
			return 0;
		}

		return GetBundleDownloadProgress();
	}

	#endregion


	public string GetErrorMessage() {
		return AssetBundleManager.GetAllErrors();
	}

	public IEnumerator HandleInitializeAndLoad() {
		DateTime start = DateTime.Now;

		var wait = new WaitForSeconds(.1f);

		int initFailCount = 0;
		// Each pass starts a new manifest request and waits until it sets one of the two flags;
		// the loop stops on success or after MAXIMUM_RETRIES passes.
		while (initFailCount < MAXIMUM_RETRIES && !HasInitialized()) {
			InitializeAssetBundles();

			while (!HasInitialized() && !InitializationFailed()) {
				yield return wait;
			}

			++initFailCount;
		}

		if (InitializationFailed()) {
			if (OnFailedToInitializeCallback != null) {
					OnFailedToInitializeCallback();
			}

			yield break;
		}

		int loadFailCount = 0;
		// Subscribing before the load loop lets OnAssetBundleDownloaded unload each bundle as it
		// finishes, so memory does not grow with the number of bundles.
		AssetBundleManager.SubscribeToAssetBundleLoad(OnAssetBundleDownloaded);
		// Another pass starts while loading is incomplete or a failure was recorded;
		// LoadAllBundlesAsync clears the failure flag and skips bundles that are already loaded.
		while (loadFailCount <= MAXIMUM_RETRIES && (!HasLoadedAllBundles() || _failedToLoadAllBundles)) {
			Debug.Log("Bundle load attempt: " + loadFailCount);
			LoadAllBundlesAsync();

			// HasLoadedAllBundles returns true when every bundle is loaded and also when it
			// records an error with no downloads running, so this wait ends in either case.
			while (!HasLoadedAllBundles()) {
				yield return wait;
			}

			++loadFailCount;
		}
		AssetBundleManager.UnsubscribeFromAssetBundleLoad(OnAssetBundleDownloaded);

		if (_failedToLoadAllBundles) {
			if (OnFailedToLoadAllBundlesCallback != null) {
					OnFailedToLoadAllBundlesCallback();
			}

			yield break;
		}

		if (OnInitializedAndLoadedCallback != null) {
				OnInitializedAndLoadedCallback();
		}

		DateTime end = DateTime.Now;
	}

	/// <summary>
	/// Frees unused assets through ResourceManager when an instance exists, otherwise through
	/// Resources directly.
	/// </summary>
	private void OnAssetBundleDownloaded(string name) {
		Debug.Log ("Successfully loaded: " + name + " - clearing memory");
		AssetBundleManager.UnloadAssetBundle(name);

		if (ResourceManager.instance != null) {
			ResourceManager.instance.UnloadUnusedAssets();
		}
		else {
			Resources.UnloadUnusedAssets();
		}
	}

	public void InitializeAssetBundles() {
		AssetBundleManager.logMode = AssetBundleManager.LogMode.JustErrors;
		AssetBundleManager.SetSourceAssetBundleURL(ASSET_BUNDLE_URL);

		StartCoroutine(HandleInitialize());
	}

	/// <summary>
	/// Both flags are reset first so the polling loop in HandleInitializeAndLoad sees this
	/// attempt's result, not the previous one.
	/// </summary>
	protected IEnumerator HandleInitialize() {
		_hasInitialized = false;
		_failedToInitialize = false;

		AssetBundleManager.SetSourceAssetBundleURL(ASSET_BUNDLE_URL);

		AssetBundleLoadManifestOperation request = AssetBundleManager.Initialize();
		if (request != null) {
			// Yielding the started coroutine pauses here until the manifest operation finishes.
			yield return StartCoroutine(request);
		}
		else {
			Debug.LogError("Request was null! Failed to initialize... ");
			_failedToInitialize = true;
			yield break;
		}

		if (request.WasSuccessful()) {
			_hasInitialized = true;
			_failedToInitialize = false;
		}
		else {
			Debug.LogError("Asset bundles failed to initialize with error: " + request.m_DownloadingError);
			_hasInitialized = false;
			_failedToInitialize = true;
		}
	}

	public bool HasInitialized() {
		return _hasInitialized;
	}

	public bool InitializationFailed() {
		return _failedToInitialize;
	}

	public bool AllBundlesLoaded() {
		return _allBundlesLoaded;
	}

	public bool FailedToLoadAllBundles() {
		return _failedToLoadAllBundles;
	}

	public void LoadAllBundlesAsync() {
		if (AssetBundleManager.AssetBundleManifestObject == null) {
			Debug.LogWarning("Cannot load all bundles - asset manifest has not been loaded. You must initialize successfully, first.");
			return;
		}

		// Stopping the previous enumerator keeps two loader coroutines from requesting the same
		// list.
		if (_loadFunction != null) {
			StopCoroutine(_loadFunction);
			_loadFunction = null;
		}

		_failedToLoadAllBundles = false;

		var bundleNames = AssetBundleManager.AssetBundleManifestObject.GetAllAssetBundles();
		_loadFunction = HandleLoadAllBundlesAsync(bundleNames);
		StartCoroutine(_loadFunction);
	}

	private IEnumerator _loadFunction = null;
	/// <summary>
	/// Goes through the manifest names in order and skips loaded ones; before each request it
	/// checks once a second until fewer than MAX_SIMULTANEOUS_DOWNLOADS are active, then waits one
	/// more second after the request.
	/// </summary>
	private IEnumerator HandleLoadAllBundlesAsync(string[] bundleNames) {
		for (int i = 0; i < bundleNames.Length; i++) {
			if (HasLoadedBundle(bundleNames[i])) {
				continue;
			}

			var wait = new WaitForSeconds(1);
			while (AssetBundleManager.DownloadsInProgress >= MAX_SIMULTANEOUS_DOWNLOADS) {
				yield return wait;
			}

			LoadAssetBundle(bundleNames[i]);
			yield return wait;
		}
	}

	public void LoadAssetBundle(string bundleName) {
		Debug.Log("Loading bundle: " + bundleName + " Downloads in progress: " + AssetBundleManager.DownloadsInProgress);
		AssetBundleManager.LoadAssetBundle(bundleName, false);
	}

	public bool HasLoadedBundle(string bundleName) {
		string error = string.Empty;
		// Any error text is only logged; the return value comes from the loaded flag alone.
		bool hasLoaded = AssetBundleManager.HasLoadedAssetBundle(bundleName, out error);

		if (!string.IsNullOrEmpty(error)) {
			Debug.LogWarning("Asset bundle has not been loaded: " + bundleName + "\n" + error);
		}

		return hasLoaded;
	}

	public bool HasLoadedAllBundles() {
		// The manifest must already be loaded, because it is used here without a null check.
		var bundleNames = AssetBundleManager.AssetBundleManifestObject.GetAllAssetBundles();

		bool errors = false;
		for (int i = 0; i < bundleNames.Length; i++) {
			string error = AssetBundleManager.GetErrorForBundle(bundleNames[i]);
			// An error counts as a failure only once no downloads are running; the first such
			// bundle sets _failedToLoadAllBundles and stops the scan, and true is returned without
			// setting _allBundlesLoaded.
			if (!string.IsNullOrEmpty(error) && AssetBundleManager.DownloadsInProgress == 0) {
				Debug.LogError("Failed to load asset bundle: " + bundleNames[i] + " error: " + error);

				_failedToLoadAllBundles = true;
				errors = true;
				break;
			}

			if (!HasLoadedBundle(bundleNames[i])) {
				return false;
			}
		}

		if (!errors) {
			_allBundlesLoaded = true;
		}

		return true;
	}

	#endregion

	#region Requests

	/// <summary>
	/// The arguments go to AssetBundleManager in the opposite order, bundle name first.
	/// </summary>
	public AssetBundleLoadAssetOperation GetAssetRequest(string assetName, string assetBundleName, Type t) {
		return AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, t);
	}

	#endregion


	public static void DeleteAllAssetBundles() {
		// Clears Unity's download cache, so later loads must fetch the bundles again.
		Caching.CleanCache();
	}

	public static void UnloadAllAssetBundles() {
	}
}
