/*
 * Static name-to-sprite registry that LibraryAssets components fill and empty. Initialize must run
 * before any other call, since it creates the dictionary the other methods use; later Initialize
 * calls do nothing.
 */
using UnityEngine;

using System.Collections.Generic;

using Calvano;

/* ############################################################################## */

public class LibraryManager
{
/* PROPERTIES */

	static bool _initialized;

	static Dictionary<string, Sprite> _sprites;

/* ############################################################################## */
/* GETTER/SETTER */
/* ############################################################################## */

	public static bool initialized
	{
		get { return _initialized; }
	}

/* ############################################################################## */

	public static void Initialize()
	{
		if (!_initialized)
		{
			SetProperties ();
		}
	}

/* ############################################################################## */
/* SPRITES */
/* ############################################################################## */

	public static void AddSprites(Sprite[] sprites)
	{
		foreach (Sprite sprite in sprites)
		{
			// Indexer assignment lets a later sprite with the same name replace the earlier one
			// instead of throwing.
			_sprites [sprite.name] = sprite;
		}
	}

	public static void RemoveSprites(Sprite[] sprites)
	{
		foreach (Sprite sprite in sprites)
		{
			// Dictionary.Remove returns false for a missing name, so removing an unregistered
			// sprite has no effect.
			_sprites.Remove (sprite.name);
		}
	}

	public static Sprite GetSprite(string id)
	{
		Sprite spr = null;

		if (_sprites.ContainsKey(id))
		{
			spr = _sprites [id];
		}
		else
		{
			// An unknown id is logged, and the method returns null.
			Debug.LogError ("The sprite " + id + " is not registered in the LibraryManager");
		}

		return spr;
	}

/* ############################################################################## */
/* SET PROPERTIES */
/* ############################################################################## */

	static void SetProperties()
	{
		_initialized = true;

		// DEFAULTS

		_sprites = new Dictionary<string, Sprite> ();
	}
}
