using System.Collections;
using UnityEngine;

/// <summary>
/// Finds prefabs by name through AssetBundleManager: a downloaded bundle's prefab first, else
/// the prefab of that name under Resources.
/// </summary>
public class PrefabManager : MonoBehaviourSingleton<PrefabManager>
{
	/// <summary>
	/// Prefabs are loaded when first asked for, so there is nothing to prepare.
	/// </summary>
	public IEnumerator Initialize()
	{
		yield break;
	}

	/// <summary>
	/// Null when there is no prefab of that name. A miss is logged unless quiet is set, for
	/// lookups that expect to miss, such as a screen-specific dialog variant.
	/// </summary>
	public GameObject GetPrefab(string prefabName, bool quiet = false)
	{
		GameObject prefab = null;
		if (!string.IsNullOrEmpty(prefabName))
		{
			prefab = AssetBundleManager.Load(prefabName, typeof(GameObject)) as GameObject;
		}

		if (prefab == null && !quiet)
		{
			Debug.LogWarning("Missing prefab " + prefabName);
		}

		return prefab;
	}
}
