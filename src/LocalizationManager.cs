/*
 * Loads a localization CSV into Localization and serves lookups, either plain or with a key
 * prefix, replacing {{name}} placeholders with given values. Initialize loads the serialized asset
 * once. LoadCSV reloads from another asset at any time and raises the static OnLocalizationUpdated
 * event so listeners can refresh their text.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LocalizationManager : MonoBehaviourSingleton<LocalizationManager>
{
	// Fields
	[SerializeField]
	private TextAsset m_localizationCSV;

	// Events
	public static event Action OnLocalizationUpdated;

	#region Public Properties

	public bool initialized
	{
		get;
		private set;
	}

	#endregion

	#region Public API

	public IEnumerator Initialize()
	{
		if (!initialized)
		{
			if (m_localizationCSV != null)
			{
				Localization.LoadCSV(m_localizationCSV, false);
			}
			else
			{
				Debug.LogError("Localization CSV is not set.", gameObject);
			}

			// Set even when no CSV is assigned, so lookups run but find nothing.
			initialized = true;

			yield return null;
		}
		else
		{
			Debug.LogWarning(GetType().Name + " is already initialized.");
		}
	}

	public void LoadCSV(TextAsset txt)
	{
		Localization.LoadCSV(txt, false);

		if (OnLocalizationUpdated != null)
		{
			OnLocalizationUpdated();
		}
	}

	/// <summary>
	/// Does not check initialized. A missing key returns the key in angle brackets, for example
	/// "&lt;Title&gt;". For a found key, a replacement pair ("count", "3") turns "{{count}} left"
	/// into "3 left".
	/// </summary>
	public string GetText(string key, Dictionary<string, string> replacements = null)
	{
		string txt = string.Empty;

		txt = Localization.Get(key);

		bool found = Localization.Exists(key);
		if (found)
		{
			if (!string.IsNullOrEmpty(txt) && replacements != null)
			{
				foreach (KeyValuePair<string, string> kvp in replacements)
				{
					string reKey = "{{" + kvp.Key + "}}";
					txt = txt.Replace(reKey, kvp.Value);
				}
			}
		}
		else
		{
			txt = "<" + key + ">";
		}

		return txt;
	}

	public bool HasText(string key)
	{
		bool found = false;
		if (initialized)
		{
			found = Localization.Exists(key);
		}
		else
		{
			Debug.LogWarning(GetType().Name + " is not initialized yet.");
		}
		return found;
	}

	public bool HasPrefixedText(string key, string prefix)
	{
		return HasText(prefix + key);
	}

	public string GetPrefixedText(string key, string prefix, Dictionary<string, string> replacements = null)
	{
		return GetText(prefix + key, replacements);
	}

	/// <summary>
	/// "Event" resolves to the active event's template name when one is active. The key then gets
	/// the "ResourceName_" prefix; for example, "Gold" becomes "ResourceName_Gold".
	/// </summary>
	public string GetResourceName(string resourceType)
	{
		string key = resourceType;

		if (resourceType == "Event" && MonoBehaviourSingleton<UserEventManager>.instance.HasActivatedEvent())
		{
			key = MonoBehaviourSingleton<UserEventManager>.instance.GetActivatedTemplateName();
		}

		return GetPrefixedText(key, "ResourceName_");
	}

	#endregion
}
