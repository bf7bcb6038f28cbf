namespace Malee.Hive.UI {
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Stores a list of sprites from which it can swap to any, keeping Image settings such as `preserveAspect` and `color`.
	/// Supports dynamic sprite replacement.
	/// </summary>
	[AddComponentMenu("UI/MixedImage", 10)]
	public class MixedImage : Image {
		/// <summary>
		/// Serialized so the list survives scene save and load; the dictionary is not serialized
		/// and is rebuilt lazily.
		/// </summary>
		[SerializeField]
		List<Sprite> sprites = new List<Sprite>();

		/// <summary>
		/// Indicates whether to set Image.SetNativeSize when setting the sprite.
		/// </summary>
		public bool nativeSize = true;

		/// <summary>
		/// A dictionary of all sprites by their name for fast lookup when accessed by name.
		/// </summary>
		Dictionary<string, Sprite> dictionary;

		/// <summary>
		/// Gets number of sprites in the component.
		/// </summary>
		public int Count {
			get { return sprites.Count; }
		}

		/// <summary>
		/// Resets sprites.
		/// </summary>
		/// <param name="sprites">New sprite list.</param>
		public void SetSprites(List<Sprite> sprites) {
			// The list is stored by reference, so later changes by the caller are not seen by name
			// lookup until SetSprites is called again.
			this.sprites = sprites;
			UpdateDictionary();
		}

		/// <summary>
		/// Gets a reference to a sprite.
		/// </summary>
		/// <param name="name">Sprite name.</param>
		/// <returns>Sprite or throw exception if name does not exist.</returns>
		public Sprite GetSprite(string name) {

			// The dictionary is built on first name lookup because it is not serialized and is
			// null after load.
			if (dictionary == null) {
				UpdateDictionary();
			}
			
			Sprite sprite;
			if (dictionary.TryGetValue(name, out sprite)) {
				return sprite;
			}
			
			// Unknown names throw rather than returning null, so callers must only pass names
			// present in the list.
			throw new ArgumentException("Sprite " + name + " does not exist in MixedImage");
		}

		/// <summary>
		/// Gets a reference to a sprite.
		/// </summary>
		/// <param name="index">Sprite index.</param>
		/// <returns>Sprite or exception if index is out of range.</returns>
		public Sprite GetSprite(int index) {
			// Out-of-range indices throw from the list indexer.
			return sprites[index];
		}
		
		/// <summary>
		/// Sets a specific sprite by its index.
		/// </summary>
		/// <param name="index">Sprite index.</param>
		public void SetSprite(int index) {
			SetSprite(index, nativeSize);
		}
		
		/// <summary>
		/// Sets a specific sprite by its index.
		/// </summary>
		/// <param name="index">Sprite index.</param>
		/// <param name="nativeSize">Indicates whether to call Image.SetNativeSize.</param>
		public void SetSprite(int index, bool nativeSize) {
			SetSprite(GetSprite(index), nativeSize);
		}
		
		/// <summary>
		/// Sets sprite by name and native size.
		/// </summary>
		/// <param name="name">Sprite name.</param>
		public void SetSprite(string name) {
			SetSprite(name, nativeSize);
		}

		/// <summary>
		/// Sets sprite by name.
		/// </summary>
		/// <param name="name">Sprite name.</param>
		/// <param name="nativeSize">Indicates whether to call SetNativeSize.</param>
		public void SetSprite(string name, bool nativeSize) {
			SetSprite(GetSprite(name), nativeSize);
		}
		
		/// <summary>
		/// Sets current sprite.
		/// </summary>
		/// <param name="sprite">Sprite.</param>
		/// <param name="nativeSize">Indicates wether to call SetNativeSize.</param>
		void SetSprite(Sprite sprite, bool nativeSize) {
			// Assigning through the Image sprite property keeps color, preserveAspect and other
			// Image settings.
			this.sprite = sprite;
			
			if (nativeSize) {
				SetNativeSize();
			}
		}

		/// <summary>
		/// Updates the dictionary.
		/// </summary>
		void UpdateDictionary() {

			dictionary = new Dictionary<string, Sprite>();

			for (int i = 0; i != sprites.Count; ++i) {
				if (sprites[i] != null) {
					// Add throws on two sprites sharing a name; null entries are skipped and
					// reachable only by index.
					dictionary.Add(sprites[i].name, sprites[i]);
				}
			}
		}
	}
}
