using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssetBundles
{
	/// <summary>
	/// Implements IEnumerator so a coroutine can yield the operation and resume once it is done.
	/// </summary>
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public abstract bool Update ();

		public abstract bool IsDone ();

		#region Coroutine
		/// <summary>
		/// Returning null makes the coroutine wait one frame between checks.
		/// </summary>
		public object Current
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// MoveNext keeps the coroutine waiting while IsDone is false.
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

		/// <summary>
		/// Returns null when the object is not a T.
		/// </summary>
		public override T GetAsset<T> ()
		{
			return m_SimulatedObject as T;
		}

		public override bool Update ()
		{
			return false;
		}

		public override bool IsDone ()
		{
			return true;
		}
	}

	public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
	{
		public AssetBundleLoadManifestOperation (string bundleName, string assetName, System.Type type)
			: base(bundleName, assetName, type)
		{
		}

		/// <summary>
		/// Returns true while still loading. Once the request finishes, it stores the manifest and
		/// returns false.
		/// </summary>
		public override bool Update ()
		{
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
