/*
 * Registers its inspector-assigned sprites with LibraryManager when it wakes and unregisters them
 * by name when destroyed, in both cases only if LibraryManager has been initialized.
 */
using UnityEngine;

/* ############################################################################## */

public class LibraryAssets : MonoBehaviour
{
/* PROPERTIES */

	public Sprite[] spritesReference;

/* ############################################################################## */
/* MONO */
/* ############################################################################## */

	void Awake()
	{
		if (LibraryManager.initialized)
		{
			SetProperties ();
		}
	}

	void OnDestroy()
	{
		if (LibraryManager.initialized)
		{
			// Removal is by name, so it also drops a different asset registered under the same
			// name.
			LibraryManager.RemoveSprites (spritesReference);
		}
	}

/* ############################################################################## */
/* SET PROPERTIES */
/* ############################################################################## */

	void SetProperties()
	{
		LibraryManager.AddSprites (spritesReference);
	}
}
