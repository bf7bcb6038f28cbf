/*
 * Base for localization back ends. It holds the current LingoLanguage and provides Arabic
 * right-to-left conversion, which subclasses apply to the strings they return.
 */
using UnityEngine;

public abstract class LingoLocalization {
	
	protected LingoLanguage _currentLanguage;

	

	public abstract string Get(string key, int arabicMaxCharacters = -1);

	public virtual LingoLanguage GetCurrentLanguage()
	{
		return _currentLanguage;
	}

	public virtual void SetCurrentLanguage(SystemLanguage language)
	{
		// Enum.Parse matches by name and throws ArgumentException for a system language with no
		// LingoLanguage member of the same name.
		_currentLanguage = (LingoLanguage)System.Enum.Parse (typeof(LingoLanguage), language.ToString());
	}



	public virtual bool IsArabic()
	{
		return _currentLanguage == LingoLanguage.Arabic;
	}

	/// <summary>
	/// Non-Arabic text is returned unchanged. For Arabic, -1 converts without wrapping, and any
	/// other value wraps lines at that many characters.
	/// </summary>
	public virtual string ProcessArabic(string text, int arabicMaxCharacters = -1)
	{
		string processedText = text;

		if(IsArabic())
		{
			/// Converts text to arabic.
			if(arabicMaxCharacters == -1)
			{
				processedText = RTLService.RTL.Convert(processedText, RTLService.RTL.NumberFormat.Visual, false);
			}
			/// Converts text to arabic and places line breaks at common characters.
			else
			{
				processedText = RTLService.RTL.ConvertCharacterWordWrapping(processedText, arabicMaxCharacters, RTLService.RTL.NumberFormat.Visual, false);
			}
		}

		return processedText;
	}
}
