/*
 * Button with required Icon and Label children: the label follows the border colors on press and
 * release, while the icon stays bright yellow when enabled and grey when disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconLabelButton : CommonButton
{
	#region Public Members

	public Image icon { get { return _icon; } }
	public Text label { get { return _label; } }

	#endregion

	#region Private Member

	Image _icon;
	Text _label;
	/// <summary>
	/// Icon tint while enabled; pressing does not change the icon.
	/// </summary>
	Color _iconColorEnabled = ApplicationGlobals.COLOR_UI_YELLOW_BRIGHT;

	#endregion

	#region Public Methods

	public override void Enable ()
	{
		base.Enable ();

		if(_icon != null)
		{
			_icon.SetColor(_iconColorEnabled);
		}

		if(_label != null)
		{
			_label.SetColor(colorBorderUp);
		}
	}

	public override void Disable ()
	{
		base.Disable ();

		if(_icon != null)
		{
			icon.SetColor(colorButtonDisabled);
		}

		if(_label != null)
		{
			label.SetColor(colorButtonDisabled);
		}
	}

	#endregion

	#region Protected Methods

	protected override void SetProperties ()
	{
		base.SetProperties ();

		// Both children must exist directly under this button; the icon gets its enabled tint here
		// at setup.
		_icon = transform.FindChild("Icon").GetComponent<Image>();
		_label = transform.FindChild("Label").GetComponent<Text>();

		if(_icon != null)
		{
			_icon.SetColor(_iconColorEnabled);
		}
	}

	protected override void ButtonDown ()
	{
		base.ButtonDown ();

		_label.SetColor(colorBorderDown);
	}

	protected override void ButtonUp ()
	{
		base.ButtonUp ();

		_label.SetColor(colorBorderUp);
	}

	#endregion
}
