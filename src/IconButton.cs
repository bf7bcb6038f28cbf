/*
 * Button that adds a required Icon child and tints it with the border's up, down and disabled
 * colors alongside the base behavior.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconButton : CommonButton
{
	#region Public Members

	public Image icon { get { return _icon; } }

	#endregion

	#region Private Member

	Image _icon;

	#endregion

	#region Public Methods

	public override void Enable ()
	{
		base.Enable ();

		if(_icon != null)
		{
			_icon.SetColor(colorBorderUp);
		}
	}

	public override void Disable ()
	{
		base.Disable ();

		if(_icon != null)
		{
			icon.SetColor(colorButtonDisabled);
		}
	}

	#endregion

	#region Protected Methods

	protected override void SetProperties ()
	{
		base.SetProperties ();

		// Icon must exist as a direct child, since press and release recolor it directly.
		_icon = transform.FindChild("Icon").GetComponent<Image>();
	}

	protected override void ButtonDown ()
	{
		base.ButtonDown ();

		_icon.SetColor(colorBorderDown);
	}

	protected override void ButtonUp ()
	{
		base.ButtonUp ();

		_icon.SetColor(colorBorderUp);
	}

	#endregion
}
