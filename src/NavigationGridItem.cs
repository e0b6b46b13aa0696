/*
 * Drives one tab of a snapping navigation bar. Each frame the item compares its own sibling
 * position with the index the UIScrollRectSnap currently shows, and switches between a selected
 * look (highlight colour, visible label, raised icon) and an unselected one. A click asks the snap
 * to show this item's index. ToggleInteractibility hides the button and red dot and blacklists the
 * index in the snap, or shows them and unblacklists it.
 */
using UnityEngine;
using UnityEngine.UI;

public class NavigationGridItem : MonoBehaviour
{
    private const string HEX_SELECT_COLOR = "FFEC54";
    private const string HEX_UNSELECT_COLOR = "FFFFFF";

    private const float TWEEN_OFFSET_Y_WEB = 25f;
    private const float TWEEN_OFFSET_Y_MOBILE = 15f;
    private const float TWEEN_TIME = 0.3f;

    [SerializeField]
    private Image icon;
    [SerializeField]
    private Text label;
    [SerializeField]
    private GameObject button;
    [SerializeField]
    private GameObject redDot;
    [SerializeField]
    private UIScrollRectSnap scrollRectSnap;

    /// <summary>
    /// Resting icon position, recorded in Start; Select offsets from it and Unselect returns to it,
    /// so repeated selections never drift the icon.
    /// </summary>
    private Vector2 m_iconOriginalLocalPosition;
    /// <summary>
    /// Tracks the current look so Update calls Select or Unselect only when the snap index changes,
    /// instead of restarting the tween every frame.
    /// </summary>
    private bool m_isSelected = false;

    /// <summary>
    /// Position among siblings, so reordering the items under their parent changes which snap index
    /// each one answers to.
    /// </summary>
    public int index
    {
        get { return transform.GetSiblingIndex(); }
    }

    private void Start()
    {
        if (icon != null)
        {
            m_iconOriginalLocalPosition = icon.transform.localPosition;
        }
        if (label != null)
        {
            label.enabled = false;
        }
    }

    private void Update()
    {
        if (scrollRectSnap != null)
        {
            if (m_isSelected && scrollRectSnap.index != index)
            {
                Unselect();
            }
            else if (!m_isSelected && scrollRectSnap.index == index)
            {
                Select();
            }
        }
    }

    private void Select()
    {
        if (icon != null)
        {
            icon.color = ColorUtil.HexToColor(HEX_SELECT_COLOR);

            // Cancelling first stops a running Unselect tween from fighting this one; the icon
            // rises 25 units on desktop and 15 on other UI types.
            LeanTween.cancel(icon.gameObject);
            float offsetY = (UIManager.instance.uiType == UIType.Desktop) ? TWEEN_OFFSET_Y_WEB : TWEEN_OFFSET_Y_MOBILE;
            LeanTween.moveLocalY(icon.gameObject, m_iconOriginalLocalPosition.y + offsetY, TWEEN_TIME).setEase(LeanTweenType.easeOutExpo).setUseEstimatedTime(true);
        }
        if (label != null)
        {
            label.enabled = true;
            label.color = ColorUtil.HexToColor(HEX_SELECT_COLOR);
        }
        m_isSelected = true;
    }

    private void Unselect()
    {
        if (icon != null)
        {
            icon.color = ColorUtil.HexToColor(HEX_UNSELECT_COLOR);

            LeanTween.cancel(icon.gameObject);
            LeanTween.moveLocalY(icon.gameObject, m_iconOriginalLocalPosition.y, TWEEN_TIME).setEase(LeanTweenType.easeOutExpo).setUseEstimatedTime(true);
        }
        if (label != null)
        {
            label.enabled = false;
            label.color = ColorUtil.HexToColor(HEX_UNSELECT_COLOR);
        }
        m_isSelected = false;
    }

    public void ToggleInteractibility(bool interactable)
    {
        if (button && redDot && scrollRectSnap)
        {
            button.SetActive(interactable);
            redDot.SetActive(interactable);

            if (interactable)
            {
                scrollRectSnap.UnblacklistIndex(index);
            }
            else
            {
                scrollRectSnap.BlacklistIndex(index);
            }
        }
    }

    public void OnClick()
    {
        if (scrollRectSnap != null)
        {
            // Desktop jumps straight to the page; other UI types scroll there with animation.
            bool animate = (UIManager.instance.uiType == UIType.Desktop ? false : true);
            scrollRectSnap.ShowIndex(index, animate);
        }
    }
}
