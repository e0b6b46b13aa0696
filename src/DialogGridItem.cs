/*
 * Places one instance of a dialog prefab under contentFrame and waits for its IEnumeratorPopulate
 * coroutine, if present. It does nothing when contentFrame is unset.
 */
using System.Collections;
using UnityEngine;

public class DialogGridItem : MonoBehaviour {

	public GameObject contentFrame;

	public IEnumerator Populate(BaseDialog dialogToAdd) {
		if(contentFrame != null) {
			GameObject dialogGO = Alvedex.UIUtil.AddChild(contentFrame, dialogToAdd.gameObject);
			IEnumeratorPopulate dialog = dialogGO.GetComponent<IEnumeratorPopulate>();
			if(dialog != null) {
				yield return StartCoroutine(dialog.Populate());
			}
		}
	}
}
