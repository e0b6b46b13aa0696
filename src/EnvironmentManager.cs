using System;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// The build's environment settings (service keys and switches), read once from the "environment"
/// JSON resource. Downloaded bundles cannot change them.
/// </summary>
public class EnvironmentManager : MonoBehaviourSingleton<EnvironmentManager>
{
	private const string ENVIRONMENT_RESOURCE = "environment";

	private JSONNode m_environment;

	public bool initialized { get; private set; }

	/// <summary>
	/// The environment's "developmentMode" flag; it shows the debug buttons.
	/// </summary>
	public bool developmentMode { get; private set; }

	/// <summary>
	/// Stays uninitialized when the resource is missing or is not valid JSON, which stops the game
	/// from booting.
	/// </summary>
	public void Initialize()
	{
		if (!initialized)
		{
			TextAsset textAsset = Resources.Load(ENVIRONMENT_RESOURCE, typeof(TextAsset)) as TextAsset;
			if (textAsset != null)
			{
				try
				{
					m_environment = JSONNode.Parse(textAsset.text);
					developmentMode = m_environment["developmentMode"].AsBool;
					initialized = true;
				}
				catch (Exception e)
				{
					Debug.LogError("Unable to read the environment: " + e.Message);
				}
			}
			else
			{
				Debug.LogError("Environment resource \"" + ENVIRONMENT_RESOURCE + "\" not found.");
			}
		}
	}

	/// <summary>
	/// The node under a top-level key. As in SimpleJSON, a missing key gives a node that equals
	/// null and reads as false, 0 or a null string. Before Initialize this returns null.
	/// </summary>
	public JSONNode GetConfigValue(string key)
	{
		JSONNode value = null;
		if (initialized)
		{
			value = m_environment[key];
		}
		return value;
	}
}
