using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Paged horizontal carousel over a ScrollRect: each child of the ScrollRect's content is one page,
/// so the pages keep the order in which DialogGrid adds its dialogs. A blacklisted page cannot be
/// navigated to.
/// </summary>
public class UIScrollRectSnap : MonoBehaviour
{
    private const float SCROLL_TIME = 0.25f;

    [SerializeField] private ScrollRect scrollRect;

    private List<int> m_blacklistedIndexes = new List<int>();
    private Coroutine m_scrollCoroutine;

    /// <summary>
    /// The shown page, or -1 before the first ShowIndex.
    /// </summary>
    public int index { get; private set; } = -1;

    /// <summary>
    /// The dialog on the shown page, or null when no page is shown.
    /// </summary>
    public BaseDialog selectedDialog
    {
        get
        {
            BaseDialog dialog = null;
            Transform page = GetPage(index);
            if (page != null)
            {
                BaseDialog[] dialogs = page.gameObject.GetComponentsInChildren<BaseDialog>(true);
                if (dialogs.Length > 0)
                {
                    dialog = dialogs[0];
                }
            }
            return dialog;
        }
    }

    /// <summary>
    /// Called with the new index whenever the shown page changes.
    /// </summary>
    public event Action<int> onIndexChangedCallbacks;

    /// <summary>
    /// Scrolls to the page, at once or over SCROLL_TIME. An index out of range or blacklisted is
    /// refused with a warning.
    /// </summary>
    public void ShowIndex(int index, bool animate)
    {
        if (GetPage(index) == null)
        {
            Debug.LogWarning("No page at index " + index + ".");
            return;
        }

        if (m_blacklistedIndexes.Contains(index))
        {
            Debug.LogWarning("Page " + index + " is blacklisted.");
            return;
        }

        int pageCount = scrollRect.content.childCount;
        float position = (pageCount > 1) ? (float)index / (pageCount - 1) : 0f;

        if (m_scrollCoroutine != null)
        {
            StopCoroutine(m_scrollCoroutine);
            m_scrollCoroutine = null;
        }

        if (animate && gameObject.activeInHierarchy)
        {
            m_scrollCoroutine = StartCoroutine(ScrollTo(position));
        }
        else
        {
            scrollRect.horizontalNormalizedPosition = position;
        }

        if (this.index != index)
        {
            this.index = index;
            if (onIndexChangedCallbacks != null)
            {
                onIndexChangedCallbacks(index);
            }
        }
    }

    public void BlacklistIndex(int index)
    {
        if (!m_blacklistedIndexes.Contains(index))
        {
            m_blacklistedIndexes.Add(index);
        }
    }

    public void UnblacklistIndex(int index)
    {
        m_blacklistedIndexes.Remove(index);
    }

    private Transform GetPage(int index)
    {
        Transform page = null;
        if (scrollRect != null && scrollRect.content != null && index >= 0 && index < scrollRect.content.childCount)
        {
            page = scrollRect.content.GetChild(index);
        }
        return page;
    }

    private IEnumerator ScrollTo(float position)
    {
        float start = scrollRect.horizontalNormalizedPosition;
        float elapsed = 0f;
        while (elapsed < SCROLL_TIME)
        {
            elapsed += Time.unscaledDeltaTime;
            float t = (elapsed < SCROLL_TIME) ? elapsed / SCROLL_TIME : 1f;
            scrollRect.horizontalNormalizedPosition = start + (position - start) * t;
            yield return null;
        }
        m_scrollCoroutine = null;
    }
}
