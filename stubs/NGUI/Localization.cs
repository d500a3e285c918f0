// NGUI stand-in (Localization): Get(key) gives the key's text in the current language when the
// table is found (Resources "Localization", CSV as NGUI's: KEY,English,Korean,... then key,text,...),
// else the key itself.
using System.Collections.Generic;
using UnityEngine;

public static class Localization
{
	static string mLanguage = "English";
	static bool mLoaded = false;
	static Dictionary<string, string> mTable = new Dictionary<string, string>();

	public static string language
	{
		get { return mLanguage; }
		set
		{
			if (mLanguage == value && mLoaded) return;
			mLanguage = value;
			Load();
			foreach (UILocalize loc in Object.FindObjectsOfType<UILocalize>())
				loc.SendMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
		}
	}

	public static string Get(string key)
	{
		if (!mLoaded) Load();
		string val;
		if (key != null && mTable.TryGetValue(key, out val)) return val;
		return key;
	}

	public static bool Exists(string key)
	{
		if (!mLoaded) Load();
		return key != null && mTable.ContainsKey(key);
	}

	static void Load()
	{
		mLoaded = true;
		mTable.Clear();
		TextAsset csv = Resources.Load("Localization", typeof(TextAsset)) as TextAsset;
		if (csv != null) LoadCsv(csv.text);
	}

	// First row names the languages ("KEY,English,Korean,..."); the current language's column (or the
	// first language's when missing or empty) is used; "\n" in a text is a line break.
	static void LoadCsv(string text)
	{
		List<List<string>> rows = ParseCsv(text);
		if (rows.Count == 0) return;
		int col = rows[0].IndexOf(mLanguage);
		for (int r = 1; r < rows.Count; ++r)
		{
			List<string> row = rows[r];
			if (row.Count < 2 || string.IsNullOrEmpty(row[0])) continue;
			string val = col > 0 && col < row.Count ? row[col] : "";
			if (string.IsNullOrEmpty(val)) val = row[1];
			mTable[row[0]] = val.Replace("\\n", "\n");
		}
	}

	static List<List<string>> ParseCsv(string text)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		System.Text.StringBuilder cell = new System.Text.StringBuilder();
		bool quoted = false;
		for (int i = 0; i < text.Length; ++i)
		{
			char c = text[i];
			if (quoted)
			{
				if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); ++i; }
				else if (c == '"') quoted = false;
				else cell.Append(c);
			}
			else if (c == '"') quoted = true;
			else if (c == ',') { row.Add(cell.ToString()); cell.Length = 0; }
			else if (c == '\n')
			{
				row.Add(cell.ToString().TrimEnd('\r'));
				cell.Length = 0;
				rows.Add(row);
				row = new List<string>();
			}
			else cell.Append(c);
		}
		if (cell.Length > 0 || row.Count > 0)
		{
			row.Add(cell.ToString().TrimEnd('\r'));
			rows.Add(row);
		}
		return rows;
	}
}
