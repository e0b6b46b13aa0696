/*
 * Fades a scrollbar out after it stops moving and shows it again when its value changes. Each
 * Update compares the scrollbar value with the previous frame's value. A real change sets the
 * CanvasGroup alpha to 1 and restarts a countdown in unscaled time, and once the countdown reaches
 * the delay a LeanTween fade takes alpha to 0. The m_hiding flag stops the countdown after the
 * fade starts, so the fade is launched once per idle period.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Scrollbar))]
[RequireComponent(typeof(CanvasGroup))]
public class HideScrollbarWhenInactive : MonoBehaviour
{
	// ----------------------------------------
	// CONSTANTS
	// ----------------------------------------

	const float TWEEN_TIME = 0.5f;
	const float HIDE_SCROLLBAR_DELAY = 0.75f;
	/// <summary>
	/// Per-frame value changes of 0.01 or less are not treated as movement.
	/// </summary>
	const float EPSILON = 0.01f;

	// ----------------------------------------
	// VARIABLES
	// ----------------------------------------
	Scrollbar m_scrollbar;
	CanvasGroup m_canvasGroup;
	float m_prevValue = 0f;
	float m_hideTimer = 0f;
	bool m_hiding = false;

	// ----------------------------------------
	// MONOBEHAVIOUR METHODS
	// ----------------------------------------
	void Start()
	{
		m_scrollbar = gameObject.GetComponent<Scrollbar>();
		if (m_scrollbar == null)
		{
			Debug.LogError(gameObject.name + " does not have a Scrollbar.", gameObject);
		}
		else
		{
			m_prevValue = m_scrollbar.value;
		}

		m_canvasGroup = gameObject.GetComponent<CanvasGroup>();
		if (m_canvasGroup == null)
		{
			Debug.LogError(gameObject.name + " does not have a CanvasGroup.", gameObject);
		}

		// initially hidden
		SetCanvasGroupAlpha(0f);
		m_hideTimer = HIDE_SCROLLBAR_DELAY;
		m_hiding = true;
	}

	void Update()
	{
		if (m_scrollbar == null)
		{
			return;
		}

		// show/hide scrollbar based on whether it moved or not
		float diff = Mathf.Abs(m_scrollbar.value - m_prevValue);
		// A change across the full 0 to 1 range, such as a jump from one end straight to the
		// other, is ignored just like tiny changes, so only partial movement shows the scrollbar.
		if (diff > EPSILON && diff < 1f)
		{
			// has moved
			ShowScrollbar();
		}

		m_prevValue = m_scrollbar.value;

		if (!m_hiding)
		{
			// count up timer
			m_hideTimer += Time.unscaledDeltaTime;
			if (m_hideTimer >= HIDE_SCROLLBAR_DELAY)
			{
				// has not moved for a while, hide it
				HideScrollbar();
				m_hiding = true;
			}
		}
	}

	// ----------------------------------------
	// METHODS
	// ----------------------------------------
	void SetCanvasGroupAlpha(float alpha)
	{
		if (m_canvasGroup != null)
		{
			m_canvasGroup.alpha = alpha;
		}
	}

	void ShowScrollbar()
	{
		LeanTween.cancel(gameObject);
		SetCanvasGroupAlpha(1f);
		m_hideTimer = 0f;
		m_hiding = false;
	}

	void HideScrollbar()
	{
		LeanTween.cancel(gameObject);
		LeanTween.value(gameObject, SetCanvasGroupAlpha, 1f, 0f, TWEEN_TIME).setUseEstimatedTime(true);
	}
}
