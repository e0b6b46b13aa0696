/*
 * Shows one shared tooltip window beside a source UI object and keeps it inside the tooltip panel.
 * Awake instantiates the window under the panel and Start hides the panel. ShowToolTip runs a
 * coroutine that places and shows the window, and HideToolTip hides it and deactivates the panel
 * once the hide completes. On mobile UI any mouse or touch press hides the tooltip, and m_isHiding
 * stops that call from repeating until the next show.
 */
using System;
using System.Collections;
using UnityEngine;

using Alvedex;

public class ToolTipManager : MonoBehaviourSingleton<ToolTipManager>
{
    /// <summary>
    /// Gap in UI units between the tooltip and the source object or the panel edge.
    /// </summary>
    private const float PADDING = 25.0f;

    public GameObject toolTipPanel;
    public GameObject toolTipWindowPrefab;
    private ToolTipWindow m_toolTipWindow;
    private bool m_isHiding = false;
    /// <summary>
    /// The running placement coroutine, stopped when a new tooltip is requested so that two
    /// placements never run at once.
    /// </summary>
    private Coroutine m_showToolTipCoroutine;

    void Awake()
    {
        if (toolTipPanel == null)
        {
            Debug.LogError("tooltip panel is null.");
        }

        if (toolTipWindowPrefab == null)
        {
            Debug.LogError("tooltip window prefab is null.");
            return;
        }

        GameObject newToolTipWindowGO = Instantiate(toolTipWindowPrefab);
        m_toolTipWindow = newToolTipWindowGO.GetComponent<ToolTipWindow>();
        if (m_toolTipWindow == null)
        {
            Debug.LogError("tooltip window game object does not have a ToolTipWindow component.");
            return;
        }

        UIUtil.AttachChild(toolTipPanel, newToolTipWindowGO, false);
    }

    void Start()
    {
        if (toolTipPanel != null)
        {
            toolTipPanel.SetActive(false);
        }
    }

    void Update()
    {
        if (!m_isHiding && UIManager.instance.uiType == UIType.Mobile && Input.GetMouseButtonDown(0))
        {
            HideToolTip();
        }
    }

    public void ShowToolTip(GameObject sourceGO, string tooltip, ToolTipAlignment alignment)
    {
        if (m_showToolTipCoroutine != null)
        {
            StopCoroutine(m_showToolTipCoroutine);
        }
        m_showToolTipCoroutine = StartCoroutine(InternalShowToolTip(sourceGO, tooltip, alignment));
    }

    private IEnumerator InternalShowToolTip(GameObject sourceGO, string tooltip, ToolTipAlignment alignment)
    {
        if (sourceGO == null)
        {
            Debug.LogError("source GameObject is null.");
            yield break;
        }

        if (String.IsNullOrEmpty(tooltip))
        {
            Debug.LogError("tooltip is empty or null.");
            yield break;
        }
        
        if (m_toolTipWindow == null)
        {
            Debug.LogError("tooltip window is null.");
            yield break;
        }

        if (toolTipPanel != null)
        {
            toolTipPanel.SetActive(true);
        }

        m_toolTipWindow.Reset();
        m_toolTipWindow.SetToolTipText(tooltip);

        RectTransform tooltipRT = m_toolTipWindow.gameObject.GetComponent<RectTransform>();
        // Parenting to the source at local zero centres the tooltip on the source before the
        // offsets are applied.
        tooltipRT.SetParent(sourceGO.transform);
        tooltipRT.localPosition = Vector3.zero;

        // we need to wait one frame for the width/height to update properly
        yield return new WaitForEndOfFrame();

        float sourceWidth = 0.0f;
        float sourceHeight = 0.0f;
        RectTransform sourceRT = sourceGO.GetComponent<RectTransform>();
        if (sourceRT != null)
        {
            sourceWidth = sourceRT.rect.width;
            sourceHeight = sourceRT.rect.height;
        }

        float xOffset = 0.0f;
        if (alignment == ToolTipAlignment.Right)
        {
            // Right leaves PADDING between the tooltip and the source edge: a source width of 100
            // and tooltip width of 200 give (100 + 200) / 2 + 25 = 175.
            xOffset = (sourceWidth + tooltipRT.rect.width) / 2.0f + PADDING;
        }
        else if (alignment == ToolTipAlignment.Left)
        {
            xOffset = -(sourceWidth + tooltipRT.rect.width) / 2.0f - PADDING;
        }

        float yOffset = 0.0f;
        if (alignment == ToolTipAlignment.Top)
        {
            yOffset = (sourceHeight + tooltipRT.rect.height) / 2.0f + PADDING;
        }
        else if (alignment == ToolTipAlignment.Bottom)
        {
            yOffset = -(sourceHeight + tooltipRT.rect.height) / 2.0f - PADDING;
        }

        // Reparenting with worldPositionStays keeps the tooltip over the source, so the offsets
        // are added to its position in panel space.
        tooltipRT.SetParent(toolTipPanel.transform, true);
        Vector3 toolTipPosition = tooltipRT.anchoredPosition;
        toolTipPosition.y += yOffset;

        if (UIManager.instance.uiType == UIType.Mobile)
        {
            // On mobile the tooltip is centred horizontally and the x offset is ignored.
            toolTipPosition.x = 0.0f;
        }
        else
        {
            toolTipPosition.x += xOffset;
        }
        tooltipRT.anchoredPosition = toolTipPosition;

        // A rect of the tooltip's size, centred on its local position, is compared with the panel
        // rect to push the tooltip back inside.
        Rect toolTipRect = new Rect();
        toolTipRect.width = tooltipRT.rect.width;
        toolTipRect.height = tooltipRT.rect.height;
        toolTipRect.center = new Vector2(tooltipRT.localPosition.x, tooltipRT.localPosition.y);

        xOffset = 0.0f;
        yOffset = 0.0f;
        Rect panelRect = toolTipPanel.GetComponent<RectTransform>().rect;
        if (toolTipRect.xMin < panelRect.xMin)
        {
            // A panel xMin of -400 and a tooltip xMin of -450 give 50 + 25 = 75, moving the
            // tooltip right so it ends PADDING inside the edge.
            xOffset = (panelRect.xMin - toolTipRect.xMin) + PADDING;
        }
        else if (toolTipRect.xMax > panelRect.xMax)
        {
            xOffset = (panelRect.xMax - toolTipRect.xMax) - PADDING;
        }

        if (toolTipRect.yMin < panelRect.yMin)
        {
            yOffset = (panelRect.yMin - toolTipRect.yMin) + PADDING;
        }
        else if (toolTipRect.yMax > panelRect.yMax)
        {
            yOffset = (panelRect.yMax - toolTipRect.yMax) - PADDING;
        }

        toolTipPosition.x += xOffset;
        toolTipPosition.y += yOffset;
        tooltipRT.anchoredPosition = toolTipPosition;

        m_toolTipWindow.Show();
        m_isHiding = false;
    }

    public void HideToolTip()
    {
        if (m_toolTipWindow != null)
        {
            m_toolTipWindow.Hide(HideToolTipComplete);
            // Set as soon as the hide starts, so Update does not call Hide again on every later
            // press.
            m_isHiding = true;
        }
    }

    private void HideToolTipComplete()
    {
        if (toolTipPanel != null)
        {
            toolTipPanel.SetActive(false);
        }
    }
}
