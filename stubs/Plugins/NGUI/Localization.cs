// Stand-in for the NGUI library: Localization, key -> text tables per language; a host fills them with Set(language, entries) or LoadCSV(text of NGUI's "KEY,English,..." file).
using System.Collections.Generic;
using System.Text;

public static class Localization
{
	private static Dictionary<string, Dictionary<string, string>> mLanguages = new Dictionary<string, Dictionary<string, string>>();
	private static string mLanguage = "English";

	public static string language
	{
		get { return mLanguage; }
		set { mLanguage = value; }
	}

	public static void Set(string languageName, Dictionary<string, string> entries)
	{
		mLanguages[languageName] = new Dictionary<string, string>(entries);
	}

	public static bool LoadCSV(string text)
	{
		List<List<string>> rows = ReadCSV(text);
		if (rows.Count == 0 || rows[0].Count < 2 || rows[0][0] != "KEY")
		{
			return false;
		}
		List<string> header = rows[0];
		for (int col = 1; col < header.Count; ++col)
		{
			Dictionary<string, string> table;
			if (!mLanguages.TryGetValue(header[col], out table))
			{
				table = new Dictionary<string, string>();
				mLanguages[header[col]] = table;
			}
			for (int r = 1; r < rows.Count; ++r)
			{
				if (rows[r].Count > col && rows[r][0].Length > 0)
				{
					table[rows[r][0]] = rows[r][col].Replace("\\n", "\n");
				}
			}
		}
		return true;
	}

	public static string Get(string key)
	{
		if (key == null)
		{
			return "";
		}
		Dictionary<string, string> table;
		string val;
		if (mLanguage != null && mLanguages.TryGetValue(mLanguage, out table) && table.TryGetValue(key, out val))
		{
			return val;
		}
		return key;
	}

	public static bool Exists(string key)
	{
		Dictionary<string, string> table;
		return key != null && mLanguage != null && mLanguages.TryGetValue(mLanguage, out table) && table.ContainsKey(key);
	}

	private static List<List<string>> ReadCSV(string text)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		text = (text ?? "").Replace("\r\n", "\n");
		for (int i = 0; i < text.Length; ++i)
		{
			char c = text[i];
			if (quoted)
			{
				if (c != '"')
				{
					field.Append(c);
				}
				else if (i + 1 < text.Length && text[i + 1] == '"')
				{
					field.Append('"');
					++i;
				}
				else
				{
					quoted = false;
				}
			}
			else if (c == '"')
			{
				quoted = true;
			}
			else if (c == ',')
			{
				row.Add(field.ToString());
				field.Length = 0;
			}
			else if (c == '\n')
			{
				row.Add(field.ToString());
				field.Length = 0;
				rows.Add(row);
				row = new List<string>();
			}
			else
			{
				field.Append(c);
			}
		}
		if (field.Length > 0 || row.Count > 0)
		{
			row.Add(field.ToString());
			rows.Add(row);
		}
		return rows;
	}
}
