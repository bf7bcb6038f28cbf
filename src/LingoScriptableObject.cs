/*
 * LingoStyle is an asset that lists per-language font settings. It picks the entry for the current
 * localization language, falling back to the entry marked Default. LingoStyleLanguage is the
 * serialized entry holding a language, font and size.
 */
using UnityEngine;
using System.Collections.Generic;

public class LingoStyle : ScriptableObject {

	[SerializeField]
	private List<LingoStyleLanguage> _languages;


	
	public List<LingoStyleLanguage> languages
	{
		get { return _languages; }
	}

	/// <summary>
	/// Reading Lingo.localization sets up localization if needed. The result is null when neither
	/// the current language nor Default has an entry.
	/// </summary>
	public LingoStyleLanguage GetLanguageStyle()
	{
		LingoStyleLanguage languageStyle = GetLanguageStyle(Lingo.localization.GetCurrentLanguage());

		if(languageStyle == null)
		{
			languageStyle = GetDefaultStyle();
		}

		return languageStyle;
	}
	
	private LingoStyleLanguage GetLanguageStyle(LingoLanguage language)
	{
		LingoStyleLanguage languageStyle = null;
		
		// The first matching entry wins, so a later duplicate language is ignored.
		foreach(LingoStyleLanguage curLanguageStyle in _languages)
		{
			if(curLanguageStyle.language == language)
			{
				languageStyle = curLanguageStyle;
				break;
			}
		}
		
		return languageStyle;
	}
	
	private LingoStyleLanguage GetDefaultStyle()
	{
		LingoStyleLanguage languageStyle = null;
		
		foreach(LingoStyleLanguage curLanguageStyle in _languages)
		{
			if(curLanguageStyle.language == LingoLanguage.Default)
			{
				languageStyle = curLanguageStyle;
				break;
			}
		}
		
		return languageStyle;
	}
}


/// <summary>
/// Serializable so the list inside a LingoStyle asset is saved with it.
/// </summary>
[System.Serializable]
public class LingoStyleLanguage {
	
	[SerializeField]
	public int 			fontSize;
	
	[SerializeField]
	public LingoLanguage			language;
	
	[SerializeField]
	public Font			font;
}
