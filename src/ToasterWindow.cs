using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The toaster notification: shows a title, a description and the icon of its type for a few
/// seconds of real time, then hides.
/// </summary>
public class ToasterWindow : MonoBehaviour
{
    private const float DISPLAY_TIME = 3f;

    [SerializeField] private Text titleText;
    [SerializeField] private Text descriptionText;
    [SerializeField] private Image icon;
    [SerializeField] private Sprite investmentBonusSprite;
    [SerializeField] private Sprite trophyUnlockedSprite;

    private Coroutine m_hideCoroutine;

    public void InstantHide()
    {
        if (m_hideCoroutine != null)
        {
            StopCoroutine(m_hideCoroutine);
            m_hideCoroutine = null;
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// A new toaster replaces the one showing and restarts the display time.
    /// </summary>
    public void ShowToaster(ToasterType type, string title, string description)
    {
        InstantHide();

        if (titleText != null)
        {
            titleText.text = title;
        }
        if (descriptionText != null)
        {
            descriptionText.text = description;
        }
        if (icon != null)
        {
            icon.sprite = (type == ToasterType.TrophyUnlocked) ? trophyUnlockedSprite : investmentBonusSprite;
        }

        gameObject.SetActive(true);
        if (gameObject.activeInHierarchy)
        {
            m_hideCoroutine = StartCoroutine(HideAfterDisplayTime());
        }
    }

    /// <summary>
    /// Counts real time, so a paused game still hides the toaster.
    /// </summary>
    private IEnumerator HideAfterDisplayTime()
    {
        float elapsed = 0f;
        while (elapsed < DISPLAY_TIME)
        {
            elapsed += Time.unscaledDeltaTime;
            yield return null;
        }
        m_hideCoroutine = null;
        gameObject.SetActive(false);
    }
}
