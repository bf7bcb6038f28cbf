/*
 * Base button driven by Unity pointer events. Awake runs the virtual SetProperties to find the
 * optional Background and Border children, and each pointer handler acts only while both the
 * enabled and click-enabled flags are set. Press and release recolor the children through the
 * virtual ButtonDown and ButtonUp, which subclasses extend, and then invoke the matching Action
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class CommonButton : GameBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
	#region Public Members

	public Action OnButtonDown;
	public Action OnButtonUp;
	public Action OnButtonClick;

	public bool isEnabled { get { return _isEnabled; } }
	public bool isSelected { get { return _isSelected; } }
	public bool isEnabledClick { get { return _isEnabledClick; } }

	public RectTransform rectTransform { get { return _rectTransform; } }
	public Image background { get { return _background; } }
	public Image border { get { return _border; } }

	/// <summary>
	/// When false, presses skip recoloring but the callbacks still fire.
	/// </summary>
	public bool updateColors { get { return _updateColors; } set { _updateColors = value; } }

	#endregion

	#region Protected Member

	protected bool _isEnabled;
	protected bool _isEnabledClick;
	protected bool _isSelected;
	protected bool _updateColors;

	public SoundClip buttonClickAudio;

	public Color32 colorBackgroundUp = ApplicationGlobals.COLOR_UI_BUTTON_UP;
	public Color32 colorBackgroundDown = ApplicationGlobals.COLOR_UI_BUTTON_DOWN;	
	public Color32 colorBorderUp = ApplicationGlobals.COLOR_UI_YELLOW_LIGHT;
	public Color32 colorBorderDown = ApplicationGlobals.COLOR_UI_YELLOW_BRIGHT;
	public Color32 colorButtonDisabled = ApplicationGlobals.COLOR_UI_GREY;

	protected RectTransform _rectTransform;
	protected Image _background;
	protected Image _border;

	#endregion

	#region MonoBehaviour

	void Awake()
	{
		SetProperties();
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Enable and Disable also set the click flag, so they override any earlier EnableClick or
	/// DisableClick; only the border is recolored here.
	/// </summary>
	public virtual void Enable()
	{
		_isEnabled = true;
		EnableClick();

		if(_border != null)
		{
			_border.SetColor(colorBorderUp);
		}
	}

	public virtual void Disable()
	{
		_isEnabled = false;
		DisableClick();

		if(_border != null)
		{
			_border.SetColor(colorButtonDisabled);
		}
	}

	/// <summary>
	/// Selection only changes border opacity, 1 when selected and 0.4 when not; it does not affect
	/// clicks.
	/// </summary>
	public virtual void Select()
	{
		_isSelected = true;

		if(_border != null)
		{
			_border.SetAlpha(1f);
		}
	}

	public virtual void Deselect()
	{
		_isSelected = false;

		if(_border != null)
		{
			_border.SetAlpha(0.4f);
		}
	}

	/// <summary>
	/// Unlike Disable, the click flag blocks input without changing any colors.
	/// </summary>
	public void EnableClick()
	{
		_isEnabledClick = true;
	}

	public void DisableClick()
	{
		_isEnabledClick = false;
	}

	public void Show()
	{
		_rectTransform.Show();
	}

	public void Hide()
	{
		_rectTransform.Hide();
	}

	public void SetVisible (bool visible)
	{
		_rectTransform.SetVisible(visible);
	}

	#endregion

	#region Protected Methods

	/// <summary>
	/// Virtual so subclasses can look up further children after the base setup; FindChild searches
	/// direct children by name, and a missing Background or Border leaves its field null.
	/// </summary>
	protected virtual void SetProperties()
	{
		_isEnabled = true;
		_isEnabledClick = true;
		_isSelected = false;
		_updateColors = true;

		_rectTransform = GetComponent<RectTransform>();

		if(transform.FindChild("Background") != null)
		{
			_background = transform.FindChild("Background").GetComponent<Image>();
		}

		if(transform.FindChild("Border") != null)
		{
			_border = transform.FindChild("Border").GetComponent<Image>();
		}
	}

	protected virtual void ButtonDown()
	{
		if(_background != null)
		{
			_background.SetColor(colorBackgroundDown);
		}

		if(_border != null)
		{
			_border.SetColor(colorBorderDown);
		}
	}

	protected virtual void ButtonUp()
	{
		if(_background != null)
		{
			_background.SetColor(colorBackgroundUp);
		}
		
		if(_border != null)
		{
			_border.SetColor(colorBorderUp);
		}
	}

	#endregion

	#region UI Events

	public void OnPointerDown(PointerEventData data)
	{
		// The sound plays before the recoloring and before the OnButtonDown callback.
		if(_isEnabled && _isEnabledClick)
		{
			if(buttonClickAudio != null)
			{
				buttonClickAudio.Play();
			}
			
			if(_updateColors)
			{
				ButtonDown();
			}

			if(OnButtonDown != null)
			{
				OnButtonDown();
			}
		}
	}

	public void OnPointerUp(PointerEventData data)
	{
		if(_isEnabled && _isEnabledClick)
		{
			if(_updateColors)
			{
				ButtonUp();
			}

			if(OnButtonUp != null)
			{
				OnButtonUp();
			}
		}
	}

	/// <summary>
	/// A click brings no sound or color change; Unity raises it after pointer up on the same
	/// object.
	/// </summary>
	public void OnPointerClick(PointerEventData data)
	{
		if(_isEnabled && _isEnabledClick)
		{
			if(OnButtonClick != null)
			{
				OnButtonClick();
			}
		}
	}

	#endregion
}
