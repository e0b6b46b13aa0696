using UnityEngine;
using UnityEngine.UI;

namespace Alvedex
{
	public static class UIUtil
	{
		/// <summary>
		/// Instantiates the prefab under the parent and returns it; its name keeps "(Clone)". With
		/// worldPositionStays false the copy keeps its local position, rotation and scale.
		/// </summary>
		public static GameObject AddChild(GameObject parent, GameObject prefab, bool worldPositionStays = true)
		{
			GameObject child = Object.Instantiate(prefab);
			AttachChild(parent, child, worldPositionStays);
			return child;
		}

		/// <summary>
		/// Moves the child, as the last sibling, under the parent.
		/// </summary>
		public static void AttachChild(GameObject parent, GameObject child, bool worldPositionStays)
		{
			child.transform.SetParent(parent.transform, worldPositionStays);
		}

		public static Camera GetMainCamera()
		{
			return Camera.main;
		}

		/// <summary>
		/// Shows or hides the object's notification dot in the given colour. A missing dot is
		/// created as a child named "UINotificationDot" when it is to be shown.
		/// </summary>
		public static void SetNotificationDotVisibility(GameObject go, bool visible, Color color)
		{
			UINotificationDot dot = go.GetComponentInChildren<UINotificationDot>(true);
			if (dot == null && visible)
			{
				GameObject dotObject = new GameObject(typeof(UINotificationDot).Name);
				AttachChild(go, dotObject, false);
				dot = dotObject.AddComponent<UINotificationDot>();
			}

			if (dot != null)
			{
				dot.gameObject.GetOrCreateComponent<Image>().color = color;
				dot.gameObject.SetActive(visible);
			}
		}
	}
}
