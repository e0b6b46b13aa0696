using UnityEngine;
using Alvedex;

/// <summary>
/// GameObject shorthands for UIUtil and GameObjectUtil, and small component helpers.
/// </summary>
public static class GameObjectExtensions
{
	public static GameObject AddChild(this GameObject parent, GameObject prefab, bool worldPositionStays = true)
	{
		return UIUtil.AddChild(parent, prefab, worldPositionStays);
	}

	public static void DestroyChildren(this GameObject go)
	{
		GameObjectUtil.DestroyChildren(go);
	}

	public static T GetOrCreateComponent<T>(this GameObject go) where T : Component
	{
		T component = go.GetComponent<T>();
		if (component == null)
		{
			component = go.AddComponent<T>();
		}
		return component;
	}

	/// <summary>
	/// "Dialog(Clone)" becomes "Dialog".
	/// </summary>
	public static void StripCloneFromGameObjectName(this GameObject go)
	{
		go.name = go.name.Replace("(Clone)", string.Empty);
	}

	/// <summary>
	/// The first T on the object or, failing that, on its children, including inactive ones when
	/// includeInactive is set. Null when there is none.
	/// </summary>
	public static T GetComponent<T>(this GameObject go, bool includeInactive) where T : Component
	{
		return go.GetComponentInChildren<T>(includeInactive);
	}
}
