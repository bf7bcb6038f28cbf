// Stands in for the M2H Localization package (Language, LanguageCode, LocalizationSettings): text tables per language from Resources/Languages/<CODE>.json.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

public enum LanguageCode
{
	N, AF, AR, BE, BG, CA, CS, DA, DE, EL, EN, ES, ET, EU, FI, FO, FR, HE, HU, ID, IS, IT, JA, KO, LT, LV, NL, NO, PL, PT, PT_BR, RO, RU, SH, SK, SL, SV, TH, TR, UK, VI, ZH
}

public class LocalizationSettings
{
	public string defaultLangCode = "EN";
}

public static class Language
{
	static readonly Dictionary<string, string> _systemNames = new Dictionary<string, string>
	{
		{ "Afrikaans", "AF" }, { "Arabic", "AR" }, { "Basque", "EU" }, { "Belarusian", "BE" }, { "Bulgarian", "BG" },
		{ "Catalan", "CA" }, { "Chinese", "ZH" }, { "ChineseSimplified", "ZH" }, { "ChineseTraditional", "ZH" },
		{ "Czech", "CS" }, { "Danish", "DA" }, { "Dutch", "NL" }, { "English", "EN" }, { "Estonian", "ET" },
		{ "Faroese", "FO" }, { "Finnish", "FI" }, { "French", "FR" }, { "German", "DE" }, { "Greek", "EL" },
		{ "Hebrew", "HE" }, { "Hungarian", "HU" }, { "Icelandic", "IS" }, { "Indonesian", "ID" }, { "Italian", "IT" },
		{ "Japanese", "JA" }, { "Korean", "KO" }, { "Latvian", "LV" }, { "Lithuanian", "LT" }, { "Norwegian", "NO" },
		{ "Polish", "PL" }, { "Portuguese", "PT" }, { "Romanian", "RO" }, { "Russian", "RU" }, { "SerboCroatian", "SH" },
		{ "Slovak", "SK" }, { "Slovenian", "SL" }, { "Spanish", "ES" }, { "Swedish", "SV" }, { "Thai", "TH" },
		{ "Turkish", "TR" }, { "Ukrainian", "UK" }, { "Vietnamese", "VI" }
	};

	static readonly Dictionary<LanguageCode, Dictionary<string, string>> _tables = new Dictionary<LanguageCode, Dictionary<string, string>>();
	static LanguageCode _current = LanguageCode.N;

	public static readonly LocalizationSettings settings = new LocalizationSettings();

	static LanguageCode DefaultCode { get { return ToCode(settings.defaultLangCode); } }

	public static LanguageCode LanguageNameToCode(SystemLanguage name)
	{
		string code;
		return _systemNames.TryGetValue(name.ToString(), out code) ? ToCode(code) : LanguageCode.N;
	}

	public static LanguageCode CurrentLanguage()
	{
		return _current == LanguageCode.N ? DefaultCode : _current;
	}

	public static void SwitchLanguage(string code)
	{
		SwitchLanguage(ToCode(code));
	}

	public static void SwitchLanguage(LanguageCode code)
	{
		_current = code;
	}

	// The text of the current language, else of the default language, else the key itself.
	public static string Get(string key)
	{
		string text;
		if (Table(CurrentLanguage()).TryGetValue(key, out text)) return text;
		if (Table(DefaultCode).TryGetValue(key, out text)) return text;
		return key;
	}

	static LanguageCode ToCode(string code)
	{
		LanguageCode result;
		return Enum.TryParse(code, true, out result) ? result : LanguageCode.N;
	}

	static Dictionary<string, string> Table(LanguageCode code)
	{
		Dictionary<string, string> table;
		if (_tables.TryGetValue(code, out table)) return table;
		table = new Dictionary<string, string>();
		TextAsset asset = code == LanguageCode.N ? null : Resources.Load<TextAsset>("Languages/" + code);
		if (asset != null && !string.IsNullOrEmpty(asset.text))
		{
			using (JsonDocument doc = JsonDocument.Parse(asset.text))
			{
				foreach (JsonProperty entry in doc.RootElement.EnumerateObject())
				{
					table[entry.Name] = entry.Value.ValueKind == JsonValueKind.String ? entry.Value.GetString() : entry.Value.ToString();
				}
			}
		}
		return _tables[code] = table;
	}
}
