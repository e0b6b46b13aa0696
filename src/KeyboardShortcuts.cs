/*
 * Reacts to key releases each frame and turns Escape into a context-dependent back action: it
 * closes open dialogs, snaps the dialog grid to index 2 when the candidate dialog is not selected,
 * or asks to quit. The m_exitGameDialog field remembers the exit confirm, which changes how Escape
 * behaves during a tutorial.
 */
using UnityEngine;
using System;
using Alvedex;
using UnityEngine.UI;
using UnityEngine.Events;

public class KeyboardShortcuts : MonoBehaviour {
	/// <summary>
	/// Set when the exit confirm is shown and cleared by CloseAllDialogs.
	/// </summary>
	private ConfirmDialog m_exitGameDialog;

	void Update() {
		try {
			if (Input.GetKeyUp(KeyCode.Escape)) {
				OnEscapeKeyUp();
			}
			if (Input.GetKeyUp(KeyCode.Menu)) {
				OnMenuKeyUp();
			}
		} catch(Exception e) {
			// Exceptions from either handler are logged and swallowed, so Update keeps running on
			// later frames.
			Debug.LogWarning("Exception with KeyboardShortcuts. Usually not a big deal: " + e);
		}
	}

	private void OnEscapeKeyUp() {
		if (GameManager.IsReady()) {
			// During a tutorial, Escape alternates: one press opens the exit confirm, and the next
			// closes every dialog, including that confirm.
			if (FTUEManager.instance.IsAnyFTUEActive()) {
				if (m_exitGameDialog != null) {
					CloseAllDialogs();
				} else {
					ShowExitGameDialog();
				}
			}
			else if (DialogManager.instance.HasActiveDialog()) {
				CloseAllDialogs();
			}
			else if (DialogGrid.instance && DialogGrid.instance.scrollRectSnap && CandidateDialog.instance && DialogGrid.instance.scrollRectSnap.selectedDialog != CandidateDialog.instance) {
				// Snaps the grid to index 2 with the true flag.
				DialogGrid.instance.scrollRectSnap.ShowIndex(2, true);
			}
			else {
				ShowExitGameDialog();
			}
		}
	}

	private void CloseAllDialogs() {
		// Cleared first so that the next tutorial-time Escape opens the confirm again.
		m_exitGameDialog = null;

		DialogManager.instance.CloseAllActiveDialogs();
	}

	private void ShowExitGameDialog() {
		m_exitGameDialog = DialogHelper.DisplayConfirm(new ConfirmDialog.Options {
				titleText = LocalizationManager.instance.GetPrefixedText("ExitGame", "ConfirmTitle_"),
				messageText = LocalizationManager.instance.GetPrefixedText("ExitGame", "ConfirmMessage_"),
				acceptButtonCallback = OnAcceptExitGame,
			});
	}

	private void OnAcceptExitGame() {
		Application.Quit();
	}

	private void OnMenuKeyUp() {
		if (GameManager.IsReady()) {
		}
	}

	private void ToggleFPSCounter() {
		FPSCounter fpsCounter = GetComponent<FPSCounter>();
		if (fpsCounter == null)
		{
			base.gameObject.AddComponent<FPSCounter>();
			// The choice is persisted so it can be read back from local storage.
			LocalStorage.Set(LocalStorageConstants.FPS_COUNTER, true);
		}
		else
		{
			GameObject.Destroy(fpsCounter);
			LocalStorage.Set(LocalStorageConstants.FPS_COUNTER, false);
		}
	}
}
