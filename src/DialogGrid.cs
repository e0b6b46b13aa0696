/*
 * Builds a paged grid with one item per configured dialog and reacts when the snapping scroll view
 * changes page. Awake records the first instance as the static instance and subscribes to the
 * snap's index callback, which OnDestroy removes. Populate clears the grid, sizes the cells, adds
 * and populates items one at a time, and then jumps to a start index. Each page change plays a
 * slide sound and switches music depending on whether that dialog is a CandidateDialog. On web it
 * also turns off the graphics of off-screen items.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogGrid : MonoBehaviour {

	public static DialogGrid instance { get; private set; }

	[SerializeField] private List<BaseDialog> dialogs;
	[SerializeField] private RectTransform sizeToTake;
	[SerializeField] private GridLayoutGroup gridLayoutGroup;
	[SerializeField] private DialogGridItem gridItemPrefab;

	[SerializeField] public UIScrollRectSnap scrollRectSnap;
	[SerializeField] private int defaultIndex;

	private int m_currentIndex;

	void Awake() {
		// A later instance only logs a warning; instance keeps pointing at the first one.
		if(instance == null) {
			instance = this;
		} else {
			Debug.LogWarning("Multiple DialogGrid detected.");
		}
		if(scrollRectSnap) {
			scrollRectSnap.onIndexChangedCallbacks += OnScrollRectSnapIndexChanged;
		}
	}

	void OnDestroy() {
		if(scrollRectSnap) {
			scrollRectSnap.onIndexChangedCallbacks -= OnScrollRectSnapIndexChanged;
		}
	}

	public IEnumerator Populate() {
		if(gridLayoutGroup) {
			UnPopulate();
			yield return null;
			// Each cell takes the full width and height of sizeToTake, so one grid item fills that
			// whole area.
			gridLayoutGroup.cellSize = new Vector2(sizeToTake.rect.width, sizeToTake.rect.height);
			yield return null;
			if(gridItemPrefab) {
				foreach(BaseDialog dialog in dialogs) {
					if(dialog) {
						GameObject gridItem = Alvedex.UIUtil.AddChild(gridLayoutGroup.gameObject, gridItemPrefab.gameObject);
						DialogGridItem dialogGridItem = gridItem.GetComponent<DialogGridItem>();
						// Items are built strictly in sequence: the next item is not created until
						// this one's Populate coroutine has finished.
						yield return StartCoroutine(dialogGridItem.Populate(dialog));
					} else {
						Debug.LogWarning("Empty slot in dialogs list.");
					}
				}
			} else {
				Debug.LogError("gridItemPrefab is null.");
			}
		} else {
			Debug.LogError("gridLayoutGroup is null.");
		}
		if(scrollRectSnap) {
			int indexToShow = defaultIndex;
			// For a user event on mobile before the election has started, the grid opens at index
			// 2 instead of defaultIndex.
			if(
				MonoBehaviourSingleton<GameManager>.instance.gameMode == GameMode.UserEvent &&
				MonoBehaviourSingleton<CandidateManager>.instance.candidateState == CandidateState.ElectionNotStarted &&
				UIManager.instance.uiType == UIType.Mobile
			) {
				indexToShow = 2;
			}
			scrollRectSnap.ShowIndex(indexToShow, false);
		} else {
			Debug.LogError("scrollRectSnap is null, unable to force default index.");
		}
	}

	public void UnPopulate() {
		Alvedex.GameObjectUtil.DestroyChildren(gridLayoutGroup.gameObject);
	}

	public GameObject GetGridItemPrefab() {
		return gridItemPrefab != null ? gridItemPrefab.gameObject : null;
	}

	public UIScrollRectSnap GetScrollRectSnap() {
		return scrollRectSnap;
	}

	/// <summary>
	/// m_currentIndex stays 0 until the first callback, so an earlier RefreshMusic picks music from
	/// the first dialog.
	/// </summary>
	public void OnScrollRectSnapIndexChanged(int index) {
		m_currentIndex = index;
		MonoBehaviourSingleton<AudioManager>.instance.Play("screen_slide");
		if(Alvedex.PlatformUtil.isWeb) {
			DisableOffScreenDialogs(index);
		}
		RefreshMusic();
	}

	public void RefreshMusic() {
		// When the index falls outside the dialogs list, or the list is missing, the current music
		// is left playing.
		if(dialogs != null && m_currentIndex >= 0 && m_currentIndex < dialogs.Count) {
			BaseDialog dialog = dialogs[m_currentIndex];
			if(dialog is CandidateDialog) {
				MonoBehaviourSingleton<AudioManager>.instance.PlayTapMusic();
			} else {
				MonoBehaviourSingleton<AudioManager>.instance.PlayIdleMusic();
			}
		}
	}

	public void DisableOffScreenDialogs(int index) {
		// Passing true includes inactive items, so gridIndex counts every DialogGridItem in
		// hierarchy order. Only the item at index keeps its graphics enabled.
		DialogGridItem[] gridItems = gridLayoutGroup.gameObject.GetComponentsInChildren<DialogGridItem>(true);
		int gridIndex = 0;
		foreach(DialogGridItem gridItem in gridItems) {
			bool isShown = false;
			if(index == gridIndex++) {
				isShown = true;
			}
			Graphic[] graphicChildren = gridItem.GetComponentsInChildren<Graphic>();
			foreach(Graphic graphic in graphicChildren) {
				graphic.enabled = isShown;
			}
		}
	}

	public void EnableOffScreenDialogs() {
		DialogGridItem[] gridItems = gridLayoutGroup.gameObject.GetComponentsInChildren<DialogGridItem>(true);
		foreach(DialogGridItem gridItem in gridItems) {
			// An item that is inactive in the hierarchy is reactivated before its graphics are
			// turned back on.
			if(!gridItem.gameObject.activeInHierarchy) gridItem.gameObject.SetActive(true);
			// Undoes DisableOffScreenDialogs too.
			foreach(Graphic graphic in gridItem.GetComponentsInChildren<Graphic>()) {
				graphic.enabled = true;
			}
		}
	}
}
