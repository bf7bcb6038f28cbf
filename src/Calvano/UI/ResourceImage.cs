/*
 * Loads a texture from Resources asynchronously into the RawImage on the same object and shows it
 * only once the load has finished. LoadImage clears any previous texture and hides the image with
 * zero alpha. It then starts the static coroutine, which waits out any asset unloading in
 * ResourceManager before calling Resources.LoadAsync. ApplyTexture assigns the result, sets full
 * alpha, marks the image active and raises OnImageLoaded.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/* ############################################################################## */

namespace Calvano.UI
{
	public class ResourceImage : UIBehaviour
	{
	/* PROPERTIES */

		string _path;

		/// <summary>
		/// True only between a finished load and the next UnloadImage or LoadImage.
		/// </summary>
		bool _isActive;

		RawImage _content;

		Texture2D _texture;

	/* CALLBACKS */

		public event Action OnImageLoaded;

	/* GETTER/SETTER */

		public bool isActive
		{
			get { return _isActive; }
		}

		public RawImage content
		{
			get { return _content; }
		}

	/* ############################################################################## */
	/* MONO */
	/* ############################################################################## */

		protected override void Awake()
		{	
			_content = GetComponent<RawImage> ();
			_content.SetAlpha (0.0f);	
		}

	/* ############################################################################## */
	/* IMAGE FUNCTIONS */
	/* ############################################################################## */

		public void LoadImage(string path, MonoBehaviour target = null)
		{
			_path = path;

			UnloadImage ();
			SetProperties ();

			_content.SetAlpha (0.0f);

			if (target == null)
			{
				StartCoroutine(LoadImage (_path, ApplyTexture));
			}
			else
			{
				// The coroutine runs on the given component, so it depends on that component
				// staying active rather than this one.
				target.StartCoroutine(LoadImage (_path, ApplyTexture));
			}
		}

		public void UnloadImage()
		{
			if (_isActive)
			{
				_isActive = false;

				_content.texture = null;
				_content.SetAlpha (0.0f);
				_texture = null;
			}		
		}

	/* ############################################################################## */
		
		public static IEnumerator LoadImage(string path, Action<Texture2D> onComplete)
		{
			if (ResourceManager.instance != null)
			{
				while (ResourceManager.instance.IsUnloadingAssets)
				{
					// Yields about one frame per check, retrying until the unload is over.
					yield return new WaitForSeconds (0);
				}
			}

			ResourceRequest request = Resources.LoadAsync (path);
			yield return request;

			// A missing asset and an asset that is not a Texture2D both give null here, and the
			// callback then receives null.
			Texture2D texture = request.asset as Texture2D;

			if (texture == null)
			{
				onComplete (null);
				yield break;
			}
			else
			{
				onComplete (texture);
			}
		}

	/* ############################################################################## */
	/* SET PROPERTIES */
	/* ############################################################################## */

		void SetProperties()
		{
			_isActive = false;

			// CONTENT

			if (_content == null)
			{
				// Covers a LoadImage call made before Awake has cached the RawImage.
				_content = GetComponent<RawImage> ();
				_content.SetAlpha (0.0f);
			}
		}

	/* ############################################################################## */
	/* APPLY */
	/* ############################################################################## */

		void ApplyTexture(Texture2D texture)
		{			
			_texture = texture;

			_content.texture = _texture;

			_content.SetAlpha (1.0f);

			_isActive = true;

			if (OnImageLoaded != null)
			{
				OnImageLoaded();
			}
		}
	}
}
