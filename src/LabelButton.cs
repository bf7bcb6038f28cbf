/*
 * Button with a required Label child whose color tracks the border and whose opacity tracks
 * selection, with an option to freeze its press colors.
 */
using UnityEngine;
using UnityEngine.UI;

public class LabelButton : CommonButton
{
	#region Public Members

	public Text label { get { return _label; } }

	#endregion

	#region Private Member

	Text _label;
	/// <summary>
	/// When set, press and release leave the label color alone; Enable and Disable still recolor
	/// it.
	/// </summary>
	bool _ignoreLabelColor;

	#endregion

	#region Public Methods

	public override void Enable ()
	{
		base.Enable ();

		if(_label != null)
		{
			_label.SetColor(colorBorderUp);
		}
	}

	public override void Disable ()
	{
		base.Disable ();

		if(_label != null)
		{
			label.SetColor(colorButtonDisabled);
		}
	}

	public override void Select ()
	{
		base.Select ();

		// Uses the same alpha values as the border, 1 and 0.4.
		_label.SetAlpha(1f);
	}

	public override void Deselect ()
	{
		base.Deselect ();

		_label.SetAlpha(0.4f);
	}

	/// <summary>
	/// Needs the Label child found in SetProperties, which runs in Awake.
	/// </summary>
	public void SetLabel(string s)
	{
		_label.text = s;
	}

	public void IgnoreLabelColorOn()
	{
		_ignoreLabelColor = true;
	}

	public void IgnoreLabelColorOff()
	{
		_ignoreLabelColor = false;
	}

	#endregion

	#region Protected Methods

	protected override void SetProperties ()
	{
		base.SetProperties ();

		_label = transform.FindChild("Label").GetComponent<Text>();
	}

	protected override void ButtonDown ()
	{
		base.ButtonDown ();

		if(!_ignoreLabelColor)
		{
			_label.SetColor(colorBorderDown);
		}
	}

	protected override void ButtonUp ()
	{
		base.ButtonUp ();

		if(!_ignoreLabelColor)
		{
			_label.SetColor(colorBorderUp);
		}
	}

	#endregion
}
