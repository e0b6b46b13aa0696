/*
 * Registry of the singletons created by MonoBehaviourSingleton, whose GameObjects can be destroyed
 * in one pass.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonoBehaviourSingletons
{
	public static IList<MonoBehaviour> instances = new List<MonoBehaviour>();
	public static bool destroyAll = false;
	
	public static void DestroyAllInstances(bool immediate = false, List<MonoBehaviour> exceptions = null)
	{
		foreach (MonoBehaviour monoBehaviour in instances)
		{
			if (monoBehaviour != null)
			{
				// Listed exceptions survive unless destroyAll is set, yet the whole registry is
				// cleared afterwards, so the survivors are no longer tracked.
				if (exceptions == null || !exceptions.Contains(monoBehaviour)
					|| (exceptions.Contains(monoBehaviour) && destroyAll))
				{
					if (immediate)
					{
						Object.DestroyImmediate(monoBehaviour.gameObject);
					}
					else
					{
						Object.Destroy(monoBehaviour.gameObject);
					}
				}
			}
		}
		instances.Clear();
	}
}
