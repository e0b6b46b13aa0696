/*
 * Thin static wrapper over Unity PlayerPrefs. Each setter writes its value and, unless
 * saveImmediately is false, flushes to disk at once. Bools are stored as the ints 1 and 0, and
 * getters return the supplied default when the key is absent.
 */
using UnityEngine;
using Alvedex;

public class LocalStorage {
	public static void Set(string key, float value, bool saveImmediately = true) {
		PlayerPrefs.SetFloat(key, value);
		AttemptSave(saveImmediately);
	}

	public static void SetInt(string key, int value, bool saveImmediately = true) {
		PlayerPrefs.SetInt(key, value);
		AttemptSave(saveImmediately);
	}

	public static void Set(string key, string value, bool saveImmediately = true) {
		PlayerPrefs.SetString(key, value);
		AttemptSave(saveImmediately);
	}

	public static void Set(string key, bool value, bool saveImmediately = true) {
		// For example, true is stored as 1.
		SetInt(key, value ? 1 : 0, saveImmediately);
	}

	public static void Save() {
		PlayerPrefs.Save();
	}

	/// <summary>
	/// No save happens here, so the removal persists only after a later Save.
	/// </summary>
	public static void Delete(string key) {
		Debug.LogWarning("Deleting key [" + key + "]");
		PlayerPrefs.DeleteKey(key);
	}

	public static void DeleteAll() {
		Debug.LogWarning("Deleting all local storage!");
		PlayerPrefs.DeleteAll();
		Save();
	}

	public static string Get(string key, string defaultValue) {
		return PlayerPrefs.GetString(key, defaultValue);
	}

	/// <summary>
	/// Any nonzero stored int reads as true; a missing key yields defaultValue.
	/// </summary>
	public static bool Get(string key, bool defaultValue) {
		if(PlayerPrefs.HasKey(key)) {
			return PlayerPrefs.GetInt(key) != 0;
		}
		return defaultValue;
	}

	public static float Get(string key, float defaultValue) {
		return PlayerPrefs.GetFloat(key, defaultValue);
	}

	public static int Get(string key, int defaultValue) {
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	private static void AttemptSave(bool saveImmediately) {
		if(saveImmediately) {
			Save();
		}
	}

	public static string GetHasSeenKey(string name) {
		// For example, "Intro" becomes "HasSeen_Intro".
		return "HasSeen_" + name;
	}

	public static string GetLastSeenKey(string name) {
		return "LastSeen_" + name;
	}
}
