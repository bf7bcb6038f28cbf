/*
 * Static entry point for localization and styles. Both are created lazily on first access: the
 * shared styles asset is loaded from Resources, and the localization is built from the device's
 * country code and system language. region stays null until localization is first read.
 */
using UnityEngine;

public static class Lingo {

	static private string 				_region;
	static private LingoStyles 			_styles;
	static private LingoLocalization 	_localization;

	static public LingoStyles styles
	{
		get
		{
			// If loading fails, _styles stays null and the load is retried on every access.
			if(_styles == null)
			{
				LoadStyles();
			}
			return _styles;
		}
	}

	static public LingoLocalization localization
	{
		get
		{
			if(_localization == null)
			{
				SetupLocalization();
			}
			return _localization;
		}
	}

	static public string region
	{
		get
		{
			return _region;
		}
	}


	//===== LOCALIZATION ==============================

	static public T GetLocalization<T>() where T : LingoLocalization
	{
		return localization as T;
	}


	//===== STYLES ====================================
	
	static private void LoadStyles()
	{
		// Loads every LingoStyles asset under the Resources path "Lingo"; when there are several,
		// the first one returned is used.
		LingoStyles[] storedStyles = Resources.LoadAll<LingoStyles>("Lingo");

		if(storedStyles.Length == 0)
		{
			Debug.LogError("LingoStyles object not found in Resources.");
			return;
		}
		if(storedStyles.Length >= 2)
		{
			Debug.LogError("More than one LingoStyles objects found in Resources. Using the first one: "+storedStyles[0]);
		}
		
		_styles = storedStyles[0];
	}



	//===== LOCALIZATION ==============================

	static private void SetupLocalization()
	{
		// region must be set before SetCurrentLanguage, because the Portuguese branch reads
		// Lingo.region to choose between pt and PT_BR.
		_region 		= NativeToolkit.GetCountryCode().ToLower();
		_localization 	= new LingoM2HLocalization();
		_localization.SetCurrentLanguage(Application.systemLanguage);
	}
}
