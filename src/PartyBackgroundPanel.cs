/*
 * Shows the alignment icon as a background image only while the candidate manager reports an
 * alignment, and clears and hides it otherwise. The image stays hidden from Start until
 * GameManager has initialized and is then set once. After that it is refreshed through the
 * alignment callback, which is subscribed in Awake and removed in OnDestroy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Displays a background image depending on selected political alignment.
/// </summary>
public class PartyBackgroundPanel : MonoBehaviour
{
    public Image backgroundPartyIcon;

    private void Awake()
    {
        MonoBehaviourSingleton<CandidateManager>.instance.onAlignmentUpdatedCallbacks += UpdateBackground;
    }

    private void Start()
    {
        StartCoroutine(Populate());
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
        MonoBehaviourSingleton<CandidateManager>.instance.onAlignmentUpdatedCallbacks -= UpdateBackground;
    }

    private IEnumerator Populate()
    {
        if (backgroundPartyIcon)
        {
            backgroundPartyIcon.enabled = false;
        }

        // Polls once per frame; the alignment callback can still run UpdateBackground while this
        // wait is going on.
        while (!MonoBehaviourSingleton<GameManager>.instance.initialized)
        {
            yield return null;
        }

        UpdateBackground();
    }

    private void UpdateBackground()
    {
        if (backgroundPartyIcon)
        {
            if (MonoBehaviourSingleton<CandidateManager>.instance.HasAnyAlignment())
            {
                backgroundPartyIcon.sprite = MonoBehaviourSingleton<SpriteManager>.instance.GetAlignmentIcon();
                backgroundPartyIcon.enabled = true;
            }
            else
            {
                backgroundPartyIcon.sprite = null;
                backgroundPartyIcon.enabled = false;
            }
        }
    }
}
