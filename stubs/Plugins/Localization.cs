// Stand-in for NGUI's Localization: the texts of an NGUI localization CSV (first row "KEY,English,…", then one row
// a key with its text in each language), looked up by key in the first language.
using System.Collections.Generic;
using UnityEngine;

public static class Localization
{
	private static readonly Dictionary<string, string[]> s_texts = new Dictionary<string, string[]>();

	// Reads the CSV; merge keeps the texts already loaded and lets this file's rows replace theirs.
	public static bool LoadCSV(TextAsset asset, bool merge = false)
	{
		ByteReader reader = new ByteReader(asset);
		BetterList<string> header = reader.ReadCSV();
		if (header == null || header.size < 2 || header[0] != "KEY")
		{
			Debug.LogError("Localization CSV must start with a KEY,<language>,… row");
			return false;
		}
		if (!merge)
		{
			s_texts.Clear();
		}
		for (BetterList<string> row = reader.ReadCSV(); row != null; row = reader.ReadCSV())
		{
			if (row.size < 1 || string.IsNullOrEmpty(row[0]))
			{
				continue;
			}
			string[] texts = new string[header.size - 1];
			for (int i = 1; i < header.size && i < row.size; i++)
			{
				texts[i - 1] = row[i];
			}
			s_texts[row[0]] = texts;
		}
		return true;
	}

	// The text of the key, or the key itself when it is missing.
	public static string Get(string key)
	{
		string[] texts;
		if (key != null && s_texts.TryGetValue(key, out texts))
		{
			return texts[0] ?? string.Empty;
		}
		return key;
	}

	public static bool Exists(string key)
	{
		return key != null && s_texts.ContainsKey(key);
	}
}
