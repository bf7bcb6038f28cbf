using System.Collections;
using UnityEngine;

/// <summary>
/// Runs Resources.UnloadUnusedAssets one at a time; IsUnloadingAssets stays true until the last requested unload
/// is done, so loaders can wait for it.
/// </summary>
public class ResourceManager : GameBehaviour
{
	private static ResourceManager _instance;

	private bool _isUnloadingAssets;
	private int _pendingUnloads;

	public static ResourceManager instance { get { return _instance; } }
	public bool IsUnloadingAssets { get { return _isUnloadingAssets; } }

	private void Awake()
	{
		_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// A request made during an unload runs one more unload once the current one is done.
	/// </summary>
	public void UnloadUnusedAssets()
	{
		_pendingUnloads++;

		if (!_isUnloadingAssets)
		{
			StartCoroutine(UnloadUnusedAssetsInternal());
		}
	}

	private IEnumerator UnloadUnusedAssetsInternal()
	{
		_isUnloadingAssets = true;

		while (_pendingUnloads > 0)
		{
			_pendingUnloads = 0;
			yield return Resources.UnloadUnusedAssets();
		}

		_isUnloadingAssets = false;
	}
}
