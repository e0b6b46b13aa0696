using System.Collections.Generic;
using UnityEngine;

namespace Alvedex
{
	public static class GameObjectUtil
	{
		/// <summary>
		/// Destroys every child at the end of the frame, as Object.Destroy does; until then they
		/// are still found under the parent.
		/// </summary>
		public static void DestroyChildren(GameObject parent)
		{
			List<GameObject> children = new List<GameObject>();
			foreach (Transform child in parent.transform)
			{
				children.Add(child.gameObject);
			}

			foreach (GameObject child in children)
			{
				Object.Destroy(child);
			}
		}
	}
}
