/*
 * Component that fills a Text on the same object, on Awake, with the localized string for key. It
 * then applies the font and size of the named style for the current language, optionally
 * right-aligning Arabic text.
 */
using UnityEngine;
using UnityEngine.UI;

public class LingoText : MonoBehaviour {

	public string key;

	[HideInInspector]
	public string style;

	public bool 	arabicAlignToRight;
	public int		arabicMaxCharacters = -1;	/// To wrap arabic text on unity text, set -1 to disable(char is 25px).

	private Text 	_text;
	

	/// <summary>
	/// SetProperties runs first because it assigns _text, which SetStyle writes to.
	/// </summary>
	void Awake()
	{
		SetProperties();
		SetStyle();
	}
	
	void SetProperties()
	{

		_text = GetComponent<Text>();

		if (_text == null)
		{
			Debug.LogError("Missing Text component in "+name);
			return;
		}

		// Passing arabicMaxCharacters through lets the localization wrap Arabic text before it is
		// displayed.
		_text.text = Lingo.localization.Get(key, arabicMaxCharacters);

		if (arabicAlignToRight && Lingo.localization.IsArabic())
		{
			// Lower and middle left anchors become their right-hand counterparts; every other
			// anchor, including centered and already right ones, becomes UpperRight.
			if(_text.alignment == TextAnchor.LowerLeft)
			{
				_text.alignment = TextAnchor.LowerRight;
			}
			else if(_text.alignment == TextAnchor.MiddleLeft)
			{
				_text.alignment = TextAnchor.MiddleRight;
			}
			else
			{
				_text.alignment = TextAnchor.UpperRight;
			}
		}

	}
	
	void SetStyle()
	{
		// style is a name looked up in the shared LingoStyles asset.
		LingoStyle lingoStyle = Lingo.styles.GetStyle(style);

		if (lingoStyle == null)
		{
			Debug.LogError("Error finding style "+style+" in "+name);
			return;
		}
		
		LingoStyleLanguage languageStyle = lingoStyle.GetLanguageStyle();

		// The font and size come from the current language's entry, or from the style's Default
		// entry.
		_text.font 		= languageStyle.font;
		_text.fontSize 	= languageStyle.fontSize;
	}

}
