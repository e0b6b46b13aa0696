/*
 * Replaces its children with one instance of a dialog prefab. It waits a frame after clearing,
 * then waits for the instance's IEnumeratorPopulate coroutine, if it has one.
 */
using System.Collections;
using UnityEngine;

public class DialogContainer : MonoBehaviour {

	[SerializeField] private BaseDialog dialogToLoad;

	public IEnumerator Populate() {
		UnPopulate();
		yield return null;
		if(dialogToLoad) {
			GameObject dialogGO = Alvedex.UIUtil.AddChild(gameObject, dialogToLoad.gameObject);
			IEnumeratorPopulate dialog = dialogGO.GetComponent<IEnumeratorPopulate>();
			if(dialog != null) {
				yield return StartCoroutine(dialog.Populate());
			}
		}
		yield return null;
	}

	public void UnPopulate() {
		Alvedex.GameObjectUtil.DestroyChildren(gameObject);
	}
}
