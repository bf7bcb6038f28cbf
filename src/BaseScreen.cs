/*
 * Base class for a UI screen that a ScreenManager on it or one of its parents switches on and off.
 * Initialize must run before the callback forms of Show and Hide, because it caches the
 * RectTransform and ScreenManager those forms use. Show(false) and Hide(false) add or remove the
 * screen in the manager's active list and call the OnShow and OnHide hooks that subclasses
 * override. Passing true only changes the enabled flag and the GameObject's active state.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/* ############################################################################## */

public class BaseScreen : UIBehaviour
{	

/* PROPERTIES */

	[HideInInspector]
	public string id;

	protected bool _isEnabled;

	protected RectTransform _rectTransform;
	protected ScreenManager _screenManager;

	public bool isEnabled
	{
		get { return _isEnabled; }
	}		

	/* ############################################################################## */
	/* INITIALIZE */
	/* ############################################################################## */

	public virtual void Initialize()
	{

		_rectTransform = GetComponent<RectTransform> ();
		_screenManager = transform.GetComponentInParent<ScreenManager> ();

		OnInitialize ();
	}

	/* ############################################################################## */
	/* SHOW */
	/* ############################################################################## */

	public virtual void Show()
	{
		Show (false);
	}

	/// <summary>
	/// With ignoreCallback true the manager is never touched, so this form works before Initialize
	/// has set _screenManager.
	/// </summary>
	public void Show(bool ignoreCallback)
	{
		_isEnabled = true;
		gameObject.SetActive (true);

		if (!ignoreCallback)
		{
			_screenManager.AddActiveScreen (this);

			OnShow ();
		}
	}

	/* ############################################################################## */
	/* HIDE */
	/* ############################################################################## */

	public virtual void Hide()
	{
		Hide (false);
	}

	public void Hide(bool ignoreCallback)
	{
		_isEnabled = false;

		// The manager update and OnHide run before deactivation, so OnHide still sees an active
		// GameObject.
		if (!ignoreCallback)
		{
			_screenManager.RemoveActiveScreen (this);

			OnHide ();
		}

		gameObject.SetActive (false);
	}

	/* ############################################################################## */
	/* SHOW/HIDE CONTENT */
	/* ############################################################################## */

	public void ShowContent()
	{
		// Only direct children are toggled; the screen object itself keeps its state.
		int childCount = _rectTransform.childCount;
		for (int i = 0; i < childCount; i++)
		{
			_rectTransform.GetChild(i).gameObject.SetActive(true);
		}
	}

	public void HideContent()
	{
		int childCount = _rectTransform.childCount;
		for (int i = 0; i < childCount; i++)
		{
			_rectTransform.GetChild(i).gameObject.SetActive(false);
		}
	}

	/* ############################################################################## */
	/* VIRTUAL FUNCTIONS */
	/* ############################################################################## */

	protected virtual void OnInitialize()
	{

	}

	protected virtual void OnShow()
	{
		
	}

	protected virtual void OnHide()
	{
		
	}
}
