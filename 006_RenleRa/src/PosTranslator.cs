/*
 * The texts of the interface in each language, from the tab-separated table Translations/Strings
 * in Resources: a header row "Key" followed by the language names, then one row a key. A text
 * missing in the current language comes from the first language; a key with no entry gives the
 * fallback. Pictures with words on them lie in Translations/<language>.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PosTranslator
{
	public const string DefaultLanguage = "English";

	private static List<string> languages;
	private static Dictionary<string, string[]> table;

	private static void Load()
	{
		if (table != null)
			return;
		table = new Dictionary<string, string[]>();
		languages = new List<string>();
		TextAsset asset = Resources.Load<TextAsset>("Translations/Strings");
		if (asset == null)
			return;
		string[] lines = asset.text.Split(new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < lines.Length; i++)
		{
			string[] cells = lines[i].Split('\t');
			for (int c = 1; c < cells.Length; c++)
				cells[c] = cells[c].Replace("\\n", "\n");
			if (i == 0)
				languages.AddRange(cells);
			else
				table[cells[0]] = cells;
		}
		languages.RemoveAt(0);
	}

	public static List<string> GetLanguageKeys()
	{
		Load();
		return new List<string>(languages);
	}

	public static string GetValue(string key)
	{
		return GetValue(key, key);
	}

	public static string GetValue(string key, string fallback)
	{
		Load();
		string[] row;
		if (key == null || !table.TryGetValue(key, out row))
			return fallback;
		int column = languages.IndexOf(PosPrefsManager.GetGameplayLanguage()) + 1;
		if (column > 0 && column < row.Length && row[column].Length > 0)
			return row[column];
		return row.Length > 1 ? row[1] : fallback;
	}

	public static Texture2D GetTexture2D(string key)
	{
		return Resources.Load<Texture2D>("Translations/" + PosPrefsManager.GetGameplayLanguage() + "/" + key)
			?? Resources.Load<Texture2D>("Translations/" + DefaultLanguage + "/" + key);
	}
}
