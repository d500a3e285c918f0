// NGUI stand-in (Localization): Get(key) gives the key's text in the current language when a table
// is found in Resources ("Localization" CSV: KEY,English,Korean,...; or "<language>" lines key = text),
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
		if (csv != null)
		{
			LoadCsv(csv.text);
			return;
		}
		TextAsset lines = Resources.Load(mLanguage, typeof(TextAsset)) as TextAsset;
		if (lines == null) return;
		foreach (string line in lines.text.Split('\n'))
		{
			int eq = line.IndexOf('=');
			if (eq <= 0 || line.StartsWith("//")) continue;
			mTable[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
	}

	// First row names the languages; the current language's column (or English's when empty) is used.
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
			mTable[row[0]] = val;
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
