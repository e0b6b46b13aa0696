// Stand-in for UnityEngine.PlayerPrefs: small saved values, kept in PlayerPrefs.json in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// A key holds one int, float or string; asking for another kind gives the default. Every
	/// change is written to the file at once, so nothing is lost if the player is killed.
	/// </summary>
	public static class PlayerPrefs
	{
		private class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		private static Store s_Store;
		private static string s_LoadedFrom;

		private static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		private static Store Prefs
		{
			get
			{
				if (s_Store == null || s_LoadedFrom != FilePath)
				{
					s_LoadedFrom = FilePath;
					s_Store = File.Exists(s_LoadedFrom) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(s_LoadedFrom)) : new Store();
				}
				return s_Store;
			}
		}

		public static bool HasKey(string key)
		{
			return Prefs.ints.ContainsKey(key) || Prefs.floats.ContainsKey(key) || Prefs.strings.ContainsKey(key);
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			int value;
			return Prefs.ints.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			float value;
			return Prefs.floats.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			string value;
			return Prefs.strings.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Remove(key);
			Prefs.ints[key] = value;
			Save();
		}

		public static void SetFloat(string key, float value)
		{
			Remove(key);
			Prefs.floats[key] = value;
			Save();
		}

		public static void SetString(string key, string value)
		{
			Remove(key);
			Prefs.strings[key] = value;
			Save();
		}

		public static void DeleteKey(string key)
		{
			Remove(key);
			Save();
		}

		public static void DeleteAll()
		{
			s_Store = new Store();
			s_LoadedFrom = FilePath;
			Save();
		}

		public static void Save()
		{
			// Before anything is read or set after Reset there is no store, so Save writes
			// nothing; the Set and Delete methods already call it, unlike Unity, which writes
			// prefs to disk only on quit or an explicit Save.
			if (s_Store == null)
			{
				return;
			}
			Directory.CreateDirectory(Path.GetDirectoryName(s_LoadedFrom));
			File.WriteAllText(s_LoadedFrom, JsonSerializer.Serialize(s_Store, new JsonSerializerOptions { WriteIndented = true }));
		}

		private static void Remove(string key)
		{
			Prefs.ints.Remove(key);
			Prefs.floats.Remove(key);
			Prefs.strings.Remove(key);
		}

		/// <summary>Forgets what was read, so the next use reads the file again.</summary>
		internal static void Reset()
		{
			s_Store = null;
			s_LoadedFrom = null;
		}
	}
}
