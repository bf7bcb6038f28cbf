/*
 * Tracks asynchronous asset-bundle loads as objects that a Unity coroutine can yield on. MoveNext
 * returns the inverse of IsDone, so the coroutine resumes only once IsDone turns true. Update is
 * polled separately and returns true while the operation still needs polling. The simulated
 * variant wraps an object that is already available. The full variant waits for AssetBundleManager
 * to report the bundle loaded, then starts an async asset load from it. The manifest variant
 * stores its loaded result in AssetBundleManager.AssetBundleManifestObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssetBundles
{
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public abstract bool Update ();

		public abstract bool IsDone ();

		#region Coroutine
		public object Current
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Unity calls this once per frame while the operation is yielded, and returning true keeps
		/// the coroutine suspended.
		/// </summary>
		public bool MoveNext()
		{
			return !IsDone();
		}

		public void Reset()
		{
		}
		#endregion Coroutine
	}

	public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		public abstract T GetAsset<T>() where T : UnityEngine.Object;
	}

	public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
	{
		UnityEngine.Object m_SimulatedObject;

		public AssetBundleLoadAssetOperationSimulation (UnityEngine.Object simulatedObject)
		{
			m_SimulatedObject = simulatedObject;
		}

		public override T GetAsset<T> ()
		{
			return m_SimulatedObject as T;
		}

		/// <summary>
		/// Nothing is pending, so there is nothing left to poll.
		/// </summary>
		public override bool Update ()
		{
			return false;
		}

		public override bool IsDone ()
		{
			return true;
		}
	}

	/// <summary>
	/// Waits for the bundle to be loaded, then loads the asset from it. m_DownloadingError is public because
	/// AssetBundleUtility reports it.
	/// </summary>
	public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
	{
		protected string m_AssetBundleName;
		protected string m_AssetName;
		public string m_DownloadingError;
		protected System.Type m_Type;
		protected AssetBundleRequest m_Request = null;

		public AssetBundleLoadAssetOperationFull (string bundleName, string assetName, System.Type type)
		{
			m_AssetBundleName = bundleName;
			m_AssetName = assetName;
			m_Type = type;
		}

		/// <summary>
		/// Returns null until the asset is loaded, and when it is not a T.
		/// </summary>
		public override T GetAsset<T> ()
		{
			return m_Request != null && m_Request.isDone ? m_Request.asset as T : null;
		}

		/// <summary>
		/// Returns true while the bundle is still awaited; a download error ends the wait.
		/// </summary>
		public override bool Update ()
		{
			// Once the asset request exists, its progress is tracked by IsDone rather than by
			// polling.
			if (m_Request != null)
				return false;

			LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle (m_AssetBundleName, out m_DownloadingError);
			if (bundle != null) {
				m_Request = bundle.m_AssetBundle.LoadAssetAsync (m_AssetName, m_Type);
				return false;
			}

			// With neither a bundle nor an error the download is still running, so this returns
			// true to keep polling.
			return m_DownloadingError == null;
		}

		public override bool IsDone ()
		{
			// A failed download never creates a request, so it has to count as done or a coroutine
			// yielding on this operation would wait forever.
			if (m_Request == null && m_DownloadingError != null)
				return true;

			return m_Request != null && m_Request.isDone;
		}

		public bool WasSuccessful ()
		{
			return IsDone () && string.IsNullOrEmpty (m_DownloadingError) && GetAsset<UnityEngine.Object> () != null;
		}
	}

	public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
	{
		public AssetBundleLoadManifestOperation (string bundleName, string assetName, System.Type type)
			: base(bundleName, assetName, type)
		{
		}

		public override bool Update ()
		{
			// The base result is ignored. Completion here depends only on the asset request
			// finishing, and at that point the manifest is published to the manager.
			base.Update();

			if (m_Request != null && m_Request.isDone) {
				AssetBundleManager.AssetBundleManifestObject = GetAsset<AssetBundleManifest> ();
				return false;
			} else {
				return true;
			}
		}
	}
}
