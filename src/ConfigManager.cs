using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// Reads JSON configs by folder and name through AssetBundleManager, so a downloaded bundle's copy
/// wins over the one in Resources.
/// </summary>
public class ConfigManager : MonoBehaviourSingleton<ConfigManager>
{
	// Dates stay strings: DictParserUtil parses "date" values itself and casts them to string.
	private static readonly JsonSerializerSettings m_settings = new JsonSerializerSettings
	{
		Converters = new List<JsonConverter>(JsonUtil.converters),
		DateParseHandling = DateParseHandling.None
	};

	/// <summary>
	/// Loads "folder/name", e.g. ("config", "game") reads config/game.json. A missing or unreadable
	/// config gives default(T), null for classes and lists. A missing optional config is not
	/// logged.
	/// </summary>
	public T GetConfig<T>(string folder, string name, bool optional = false)
	{
		T config = default(T);
		string path = folder + "/" + name;

		TextAsset textAsset = AssetBundleManager.LoadConfig(path);
		if (textAsset != null)
		{
			try
			{
				config = JsonConvert.DeserializeObject<T>(textAsset.text, m_settings);
			}
			catch (JsonException e)
			{
				Debug.LogError("Unable to read config " + path + ": " + e.Message);
			}
		}
		else if (!optional)
		{
			Debug.LogError("Config " + path + " not found.");
		}

		return config;
	}
}
