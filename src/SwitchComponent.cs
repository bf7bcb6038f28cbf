/*
 * On/off toggle: a click while enabled flips the state through SetActive and then reports it
 * through OnChanged. SetActive recolors the border, middle and label and slides the middle knob
 * left or right; calling it from code does not raise OnChanged.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using System;

public class SwitchComponent : GameBehaviour, IPointerClickHandler
{
	#region Public Members

	public Action<bool> OnChanged;

	public bool isEnabled { get { return _isEnabled; } }
	public bool isActive { get { return _isActive; } }
	
	public RectTransform rectTransform { get { return _rectTransform; } }
	public Image background { get { return _background; } }
	public Image border { get { return _border; } }
	public Image middle { get { return _middle; } }
	public Text label { get { return _label; } }

	/// <summary>
	/// Arbitrary caller value, stored by SetData and returned unchanged.
	/// </summary>
	public object data { get { return _data; } }
	
	#endregion

	#region Protected Member

	protected bool _isEnabled;
	protected bool _isActive;

	protected RectTransform _rectTransform;
	protected Image _background;
	protected Image _border;
	protected Image _middle;
	protected Text _label;

	protected object _data;

	#endregion

	#region MonoBehaviour

	void Awake()
	{
		SetProperties();
	}

	#endregion

	#region Public Methods

	public virtual void Enable()
	{
		_isEnabled = true;
	}

	public virtual void Disable()
	{
		// Only blocks clicks; SetActive still works and colors are not changed.
		_isEnabled = false;
	}

	public void Show()
	{
		_rectTransform.Show();
	}

	public void Hide()
	{
		_rectTransform.Hide();
	}

	public void SetActive(bool active, float duration = 0.25f)
	{
		_isActive = active;

		Color32 color = _isActive ? ApplicationGlobals.COLOR_UI_YELLOW_BRIGHT : ApplicationGlobals.COLOR_UI_BROWN_DARK;
		// Active slides the middle to anchored x 34 in bright yellow, inactive to x -34 in dark
		// brown, over duration seconds (0.25 by default).
		Vector2 amount = new Vector2(_isActive ? 34 : -34, 0);

		// Needs the Border, Middle and Label children found in SetProperties.
		_border.SetColor(color);
		_middle.SetColor(color);
		_label.SetColor(color);

		_middle.rectTransform.DOAnchorPos(amount, duration).SetEase(Ease.OutQuad);
	}

	public void SetLabel(string s)
	{
		_label.text = s;
	}

	public void SetData(object data)
	{
		_data = data;
	}

	#endregion

	#region Protected Methods

	protected virtual void SetProperties()
	{
		_isEnabled = true;
		// Starts inactive, but the visuals are not updated until the first SetActive call.
		_isActive = false;

		_rectTransform = GetComponent<RectTransform>();

		if(transform.FindChild("Background") != null)
		{
			_background = transform.FindChild("Background").GetComponent<Image>();
		}
		
		if(transform.FindChild("Border") != null)
		{
			_border = transform.FindChild("Border").GetComponent<Image>();
		}

		if(transform.FindChild("Middle") != null)
		{
			_middle = transform.FindChild("Middle").GetComponent<Image>();
		}

		if(transform.FindChild("Label") != null)
		{
			_label = transform.FindChild("Label").GetComponent<Text>();
		}
	}

	#endregion

	#region UI Events

	public void OnPointerClick(PointerEventData data)
	{
		if(_isEnabled)
		{
			// Clicks use the default 0.25 s slide.
			SetActive(!_isActive);

			if(OnChanged != null)
			{
				OnChanged(_isActive);
			}
		}
	}

	#endregion
}
