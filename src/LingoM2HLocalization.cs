/*
 * Maps the system language to both a LingoLanguage and a code for the Language class, then serves
 * Language strings with their placeholders rewritten and Arabic processing applied.
 */
using UnityEngine;

public class LingoM2HLocalization : LingoLocalization {

    public override void SetCurrentLanguage(SystemLanguage language)
    {
        // Portuguese is split by region, because one system language covers both variants.
        if (language == SystemLanguage.Portuguese)
        {
            // PT
            if(Lingo.region == "pt")
            {
                // Only a region of exactly "pt" selects this branch; any other region, including
                // null, gets PT_BR.
                _currentLanguage = LingoLanguage.Portuguese;
                Language.SwitchLanguage(Language.LanguageNameToCode(language));
            }

            // PT_BR
            else
            {
                _currentLanguage = LingoLanguage.PortugueseBrazil;
                Language.SwitchLanguage("PT_BR");
            }
        }
        
        else if (language == SystemLanguage.Chinese || language == SystemLanguage.ChineseSimplified || language == SystemLanguage.ChineseTraditional)
        {
            // All three Chinese system languages share one LingoLanguage and the ZH code.
            _currentLanguage = LingoLanguage.Chinese;
            Language.SwitchLanguage("ZH");
        }

        else
        {
            // Other languages parse by name, as in the base class, and take their code from
            // LanguageNameToCode.
            _currentLanguage = (LingoLanguage)System.Enum.Parse (typeof(LingoLanguage), language.ToString());
            Language.SwitchLanguage(Language.LanguageNameToCode(language));
        }

        Debug.Log("[LingoLocalization] System Language: "+language+" | Region: "+Lingo.region+" | Language Code: "+Language.CurrentLanguage());
    }



	public override string Get (string key, int arabicMaxCharacters = -1)
	{
		// [linebreak] becomes a newline and [link] is removed before Arabic processing, so
		// wrapping sees the final text.
		string text = Language.Get (key).Replace ("[linebreak]", "\n").Replace ("[link]", string.Empty);

		text = ProcessArabic(text, arabicMaxCharacters);

		return text;
	}

}
