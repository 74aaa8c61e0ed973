// Stand-in for the game's localisation plugin (not the real library): reads KEY=Text strings per language from Resources/Language.txt beside the program and picks the language set by the game (kept in PlayerPrefs), else the system's.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public enum LanguageCode
{
	EN,
	ZH,
	ZH_CN
}

/// <summary>
/// Strings come from `Resources/Language.txt` in the program's folder: lines `KEY=Text`, `#` comments,
/// and section lines `[EN]`, `[ZH]`, `[ZH_CN]`; lines before any section are English. A key missing
/// from the current language falls back to English, and an unknown key returns the key itself.
/// </summary>
public static class Language
{
	/// <summary>Test hook: the language to use instead of the system's (null: the system's).</summary>
	public static LanguageCode? TestLanguage;

	static Dictionary<LanguageCode, Dictionary<string, string>> s_tables;

	static Language()
	{
		Engine.OnReset += () => TestLanguage = null;
	}

	const string PrefsKey = "Language";

	/// <summary>Sets the language and keeps it in PlayerPrefs, so the next start uses it too.</summary>
	public static void SwitchLanguage(LanguageCode code)
	{
		PlayerPrefs.SetString(PrefsKey, code.ToString());
		PlayerPrefs.Save();
	}

	/// <summary>The language set by SwitchLanguage, else the one chosen from the system's UI language:
	/// Simplified Chinese (zh-CN, zh-SG, zh-Hans) is ZH_CN, other Chinese ZH, anything else EN.</summary>
	public static LanguageCode CurrentLanguage()
	{
		if (TestLanguage.HasValue) return TestLanguage.Value;
		if (Enum.TryParse(PlayerPrefs.GetString(PrefsKey, ""), out LanguageCode chosen)) return chosen;
		string name = CultureInfo.CurrentUICulture.Name;
		if (name == "zh" || name.StartsWith("zh-", StringComparison.OrdinalIgnoreCase))
		{
			if (name.Equals("zh-CN", StringComparison.OrdinalIgnoreCase) || name.Equals("zh-SG", StringComparison.OrdinalIgnoreCase)
				|| name.StartsWith("zh-Hans", StringComparison.OrdinalIgnoreCase))
				return LanguageCode.ZH_CN;
			return LanguageCode.ZH;
		}
		return LanguageCode.EN;
	}

	/// <summary>The text of the key in the current language; with fixArabic the text is prepared for
	/// a left-to-right renderer by ArabicFixer (text without Arabic is unchanged).</summary>
	public static string Get(string key, bool fixArabic = false)
	{
		if (key == null) return null;
		Dictionary<LanguageCode, Dictionary<string, string>> tables = Tables();
		string text;
		if (!(tables.TryGetValue(CurrentLanguage(), out Dictionary<string, string> table) && table.TryGetValue(key, out text))
			&& !(tables.TryGetValue(LanguageCode.EN, out table) && table.TryGetValue(key, out text)))
			text = key;
		return fixArabic ? ArabicSupport.ArabicFixer.Fix(text, false, false) : text;
	}

	static Dictionary<LanguageCode, Dictionary<string, string>> Tables()
	{
		if (s_tables != null) return s_tables;
		var tables = new Dictionary<LanguageCode, Dictionary<string, string>>();
		string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Language.txt");
		if (!File.Exists(path))
		{
			Debug.LogError("Language: no strings file at " + path);
			return s_tables = tables;
		}
		LanguageCode section = LanguageCode.EN;
		foreach (string raw in File.ReadAllLines(path))
		{
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			if (line.StartsWith("[") && line.EndsWith("]"))
			{
				if (!Enum.TryParse(line.Substring(1, line.Length - 2), out section))
					throw new FormatException("Language.txt: unknown language section " + line);
				continue;
			}
			int eq = line.IndexOf('=');
			if (eq <= 0) throw new FormatException("Language.txt: not a KEY=Text line: " + line);
			if (!tables.TryGetValue(section, out Dictionary<string, string> table))
				tables[section] = table = new Dictionary<string, string>();
			table[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
		return s_tables = tables;
	}
}
