/*
 * Shows the player's endorsement points and one grid item per endorsement configured for the
 * candidate's current alignment. Start subscribes to the endorsement manager's skill-updated and
 * points-reclaimed callbacks and builds the view; OnDestroy removes the same two subscriptions.
 * Either callback refreshes the header and the existing grid items in place rather than rebuilding
 * them. A footer toggle tracks whether skills are expanded and pushes that state to every item.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EndorsementDialog : BaseDialog
{
    // Serialized Fields

    [SerializeField]
    private Text availablePoints;
    [SerializeField]
    private GameObject endorsementsContainer;
    [SerializeField]
    private GameObject endorsementGridItemPrefab;
    [SerializeField]
    private Image expandCollapseIcon;
    [SerializeField]
    private Sprite expandSprite;
    [SerializeField]
    private Sprite collapseSprite;

    // Fields

    private bool m_expandSkills = false;

    // Implementation

    protected override void Start()
    {
        base.Start();

        // Subscribing here and unsubscribing in OnDestroy keeps the singleton from holding and
        // invoking handlers of a destroyed dialog.
        MonoBehaviourSingleton<EndorsementManager>.instance.skillUpdatedCallbacks += OnSkillUpdated;
        MonoBehaviourSingleton<EndorsementManager>.instance.pointsReclaimedCallbacks += OnPointsReclaimed;

        Populate();
    }

    protected void OnDestroy()
    {
        MonoBehaviourSingleton<EndorsementManager>.instance.skillUpdatedCallbacks -= OnSkillUpdated;
        MonoBehaviourSingleton<EndorsementManager>.instance.pointsReclaimedCallbacks -= OnPointsReclaimed;
    }

    private void Populate()
    {
        RefreshHeaderPanel();
        PopulateScrollPanel();
        RefreshFooterPanel();
    }

    /// <summary>
    /// Unlike Populate, this neither rebuilds the grid nor touches the footer, so the set of items
    /// stays as built at Start.
    /// </summary>
    private void Refresh()
    {
        RefreshHeaderPanel();
        RefreshScrollPanel();
    }

    private void RefreshHeaderPanel()
    {
        if (availablePoints != null)
        {
            // The format groups thousands with commas: 1234567 becomes "1,234,567" and 0 becomes
            // "0". Both numbers fill the available and total placeholders of the localized string.
            Dictionary<string, string> args = new Dictionary<string, string>
            {
                {"available", MonoBehaviourSingleton<EndorsementManager>.instance.GetAvailablePoints().ToString("#,###,##0")},
                {"total", MonoBehaviourSingleton<EndorsementManager>.instance.totalPoints.ToString("#,###,##0")}
            };

            availablePoints.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("endorsements_available_and_total", args);
        }
    }

    private void PopulateScrollPanel()
    {
        if (endorsementGridItemPrefab != null && endorsementsContainer != null)
        {
            // Clearing first keeps repeated calls from stacking duplicate items.
            Alvedex.GameObjectUtil.DestroyChildren(endorsementsContainer);

            string alignment = MonoBehaviourSingleton<CandidateManager>.instance.GetAlignment();
            List<EndorsementItemConfig> endorsementItemConfigs = MonoBehaviourSingleton<EndorsementManager>.instance.GetEndorsementItemConfigsByAlignment(alignment);

            foreach (EndorsementItemConfig endorsementItemConfig in endorsementItemConfigs)
            {
                GameObject endorsementGridItemObj = Alvedex.UIUtil.AddChild(endorsementsContainer, endorsementGridItemPrefab);
                EndorsementGridItem endorsementGridItem = endorsementGridItemObj.GetComponent<EndorsementGridItem>();
                if (endorsementGridItem != null)
                {
                    endorsementGridItem.Populate(endorsementItemConfig);
                }
            }
        }
    }

    private void RefreshScrollPanel()
    {
        if (endorsementsContainer != null)
        {
            // GetComponentsInChildren without arguments skips inactive objects, so only active
            // items are refreshed.
            EndorsementGridItem[] endorsementGridItems = endorsementsContainer.GetComponentsInChildren<EndorsementGridItem>();
            foreach (EndorsementGridItem endorsementGridItem in endorsementGridItems)
            {
                endorsementGridItem.Refresh();
            }
        }
    }

    private void RefreshFooterPanel()
    {
        if (expandCollapseIcon != null)
        {
            // False shows collapseSprite and true shows expandSprite.
            expandCollapseIcon.sprite = m_expandSkills ? expandSprite : collapseSprite;
        }
    }

    // Events

    public void OnSkillUpdated(EndorsementSkillConfig skillConfig)
    {
        // The updated skill is ignored; the whole header and every item are refreshed.
        Refresh();
    }

    public void OnPointsReclaimed()
    {
        Refresh();
    }

    // Button Handlers

    public void OnReclaimClick()
    {
        // Points are reclaimed only if the player accepts. This dialog itself updates only through
        // its OnPointsReclaimed subscription, not here.
        DialogHelper.DisplayFancyConfirm(new ConfirmDialog.Options()
        {
            messageText = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ConfirmMessage_ReclaimEndorsementPoints"),
            acceptButtonCallback = () =>
            {
                MonoBehaviourSingleton<EndorsementManager>.instance.ReclaimPoints();
            }
        }, UncleSamState.Neutral_Idle);
    }

    public void OnExpandCollapseClick()
    {
        if (endorsementsContainer != null)
        {
            EndorsementGridItem[] endorsementGridItems = endorsementsContainer.GetComponentsInChildren<EndorsementGridItem>();
            foreach (EndorsementGridItem endorsementGridItem in endorsementGridItems)
            {
                // Items receive the flag's value from before the toggle. The first click sends
                // false, then the flag becomes true and the footer switches to expandSprite.
                endorsementGridItem.ToggleSkillsContainer(m_expandSkills);
            }
        }

        m_expandSkills = !m_expandSkills;
        RefreshFooterPanel();
    }
}
