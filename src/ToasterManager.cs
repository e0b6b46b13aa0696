/*
 * Creates one toaster window under toasterPanel at start and routes toaster requests to it,
 * playing a sound and notifying subscribers each time a toaster is shown.
 */
using System;
using UnityEngine;

using Alvedex;

public class ToasterManager : MonoBehaviourSingleton<ToasterManager>
{
	public GameObject toasterPanel;
	public GameObject toasterWindowPrefab;

	private ToasterWindow m_toasterWindow;

	public event Action onShowToasterCallbacks;

	/// <summary>
	/// Every early return leaves m_toasterWindow null, so later ShowToaster calls only log a
	/// warning.
	/// </summary>
	void Start()
	{
		if (toasterPanel == null)
		{
			Debug.LogWarning("toaster panel is null.");
			return;
		}

		if (toasterWindowPrefab == null)
		{
			Debug.LogWarning("toaster window prefab is null.");
			return;
		}

		GameObject newToasterWindowGO = Instantiate(toasterWindowPrefab);
		m_toasterWindow = newToasterWindowGO.GetComponent<ToasterWindow>();
		if (m_toasterWindow == null)
		{
			Debug.LogWarning("toaster window game object does not have a ToasterWindow component.");
			return;
		}

		UIUtil.AttachChild(toasterPanel, newToasterWindowGO, false);
		// The window stays hidden until the first toaster is shown.
		m_toasterWindow.InstantHide();
	}

	public void ShowToaster(ToasterType type, string title, string description)
	{
		if (m_toasterWindow == null)
		{
			Debug.LogWarning("toaster window is null.");
			return;
		}

		m_toasterWindow.ShowToaster(type, title, description);

		MonoBehaviourSingleton<AudioManager>.instance.Play("toaster", false);

		if (onShowToasterCallbacks != null)
		{
			onShowToasterCallbacks();
		}
	}
}
