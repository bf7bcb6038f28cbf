/*
 * Keeps a list of BaseScreen components and decides which one is the current full screen, with
 * overlays shown alongside it. Awake activates every listed screen without callbacks, and Start
 * calls each screen's Initialize and then hides it the same way, so every screen has its manager
 * reference before any callback-driven Show or Hide. Show and Hide swap the current screen, while
 * ShowOverlay and HideOverlay leave it alone. Screens shown or hidden with callbacks join or leave
 * the active list, which BaseUI's EnableUI and DisableUI use to hide and restore everything at
 * once.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

/* ############################################################################## */

public class ScreenManager : MonoBehaviour
{
/* COMPONENTS */

	public List<BaseScreen> screens;

/* PROPERTIES */

	BaseScreen _actualScreen;

	/// <summary>
	/// Holds screens that were shown with callbacks and not yet hidden with them, without
	/// duplicates.
	/// </summary>
	List<BaseScreen> _activeScreens;

/* GETTER/SETTER */

	public BaseScreen actualScreen
	{
		get { return _actualScreen; }
	}

	public List<BaseScreen> activeScreens
	{
		get { return _activeScreens; }
	}

/* ############################################################################## */
/* MONO */
/* ############################################################################## */

	void Awake()
	{		
		SetProperties ();
	}

	void Start()
	{
		InitializeScreens ();
	}

/* ############################################################################## */
/* SHOW/HIDE */
/* ############################################################################## */

	public T Show<T>() where T : BaseScreen
	{
		return Show<T> (typeof(T));
	}

	public BaseScreen Show(Type type)
	{
		return Show<BaseScreen> (type);
	}

	public T Show<T>(Type type) where T : BaseScreen
	{		
		BaseScreen screen = GetScreenFromType(type);

		// Asking for the current screen again returns it without hiding or re-showing it.
		if (_actualScreen == screen)
		{
			return _actualScreen as T;
		}

		if (_actualScreen != null)
		{
			_actualScreen.Hide ();
		}

		// Set even when no screen matched, so an unregistered type leaves no current screen once
		// the previous one is hidden.
		_actualScreen = screen;

		if (_actualScreen == null)
		{
			Debug.LogError("The screen " + type + " is not registered. Add the screen to the ScreenManager.");
		}
		else
		{
			_actualScreen.Show ();
		}

		return _actualScreen as T;
	}

	/* ############################################################################## */

	public T Hide<T>() where T : BaseScreen
	{
		return Hide<T> (typeof(T));
	} 
	
	public BaseScreen Hide(Type type)
	{
		return Hide<BaseScreen> (type);
	}

	/* ############################################################################## */

	public T Hide<T>(Type type) where T : BaseScreen
	{		
		BaseScreen screen = GetScreenFromType(type);

		// Only the current screen is hidden here, and only while its component is active and
		// enabled; overlays are left to HideOverlay.
		if (screen != null && _actualScreen == screen && screen.IsActive())
		{
			screen.Hide ();
			_actualScreen = null;
		}

		return screen as T;
	}

	/* ############################################################################## */
	/* OVERLAY */
	/* ############################################################################## */

	public T ShowOverlay<T>() where T : BaseScreen
	{
		T screen = GetScreen<T>();

		if (screen == null)
		{
			Debug.LogError("The screen " + typeof(T) + " is not registered. Add the screen to the ScreenManager.");
		}
		else
		{
			screen.Show ();
		}

		return screen;
	}

	public void HideOverlay<T>() where T : BaseScreen
	{
		T screen = GetScreen<T>();

		if (screen == null)
		{
			Debug.LogError("The screen " + typeof(T) + " is not registered. Add the screen to the ScreenManager.");
		}
		else
		{
			screen.Hide ();
		}
	}

/* ############################################################################## */
/* GET SCREEN */
/* ############################################################################## */

	public T GetScreen<T>() where T : BaseScreen
	{
		T screen = null;
		foreach (BaseScreen item in screens)
		{
			// Matching uses the exact runtime type, so a subclass of T is not found, and the first
			// match in the list wins.
			if (item.GetType () == typeof(T))
			{
				screen = item as T;
				break;
			}
		}

		return screen;
	}

	public BaseScreen GetScreenFromType(Type type)
	{
		BaseScreen screen = null;
		foreach (BaseScreen item in screens)
		{
			if (item.GetType () == type)
			{
				screen = item;
				break;
			}
		}

		return screen;
	}

/* ############################################################################## */
/* VIRTUAL FUNCTIONS */
/* ############################################################################## */

	public bool HasScreen<T>() where T : BaseScreen
	{
		return GetScreen<T> () == null ? false : true;
	}

	public void SetScreenVisible(bool visible)
	{
		if (_actualScreen != null)
		{
			if (visible)
			{
				_actualScreen.Show ();
			}
			else
			{
				_actualScreen.Hide ();
			}			
		}
	}

	public void UnloadScreens()
	{
		if (_actualScreen != null)
		{
			_actualScreen.Hide ();
			_actualScreen = null;
		}

		foreach (BaseScreen screen in screens)
		{
			// Screens still enabled, such as overlays, are hidden with callbacks, which also takes
			// them off the active list.
			if (screen.isEnabled)
			{
				screen.Hide ();
			}
		}

		// Clears screens that were hidden without callbacks and so stayed listed.
		_activeScreens.Clear ();
	}

/* ############################################################################## */

	public void AddActiveScreen(BaseScreen screen)
	{
		if (_activeScreens.IndexOf (screen) == -1)
		{
			_activeScreens.Add (screen);
		}		
	}

	public void RemoveActiveScreen(BaseScreen screen)
	{
		if (_activeScreens.IndexOf (screen) != -1)
		{
			_activeScreens.Remove (screen);
		}						
	}

	public void ShowActiveScreens()
	{
		foreach (BaseScreen screen in _activeScreens)
		{
			// The ignoreCallback form leaves _activeScreens unchanged; the callback form would
			// change the list during this foreach, which List enumeration does not allow.
			screen.Show (true);
		}
	}

	public void HideActiveScreens()
	{
		foreach (BaseScreen screen in _activeScreens)
		{
			screen.Hide (true);
		}
	}

	// DEBUG

	public void DebugActiveScreens()
	{
		Debug.Log ("Active screens: " + _activeScreens.Count);

		string str = string.Empty;
		foreach (BaseScreen screen in _activeScreens)
		{
			str += screen + ", ";
		}
		if (str.Length >= 2)
		{
			// Drops the trailing comma and space left by the loop.
			str = str.Substring(0, str.Length - 2);
		}

		Debug.Log (str);
	}

/* ############################################################################## */
/* SET PROPERTIES */
/* ############################################################################## */

	void SetProperties()
	{
		_activeScreens = new List<BaseScreen> ();

		foreach (BaseScreen item in screens)
		{
			// Runs in Awake, before screens have a manager reference, which the no-callback form
			// does not need.
			item.Show (true);
		}
	}

/* ############################################################################## */
/* INITIALIZE */
/* ############################################################################## */

	void InitializeScreens()
	{		
		foreach (BaseScreen item in screens)
		{
			item.Initialize ();
			item.Hide (true);
		}
	}
}
