/*
 * Fills the information screen for one scheduled user event from its schedule and template
 * configs: a banner, a description, event resource progress and the schedule's highlighted reward
 * item. Its buttons stack TrophiesDialog for event achievements, or close the dialog and switch
 * the game back to the default mode.
 */
using Alvedex;
using UnityEngine;
using UnityEngine.UI;

public class UserEventInfoDialog : BaseDialog {
    [SerializeField]
    private Image               infoBanner;

    [SerializeField]
    private Text                infoDescription;
    
    [SerializeField]
    private Image               progressIcon;

    [SerializeField]
    private ProgressBarBehaviour progressBar;

    [SerializeField]
    private LayoutGroup         rewardsGridItemLayout;

    [SerializeField]
    private GameObject          rewardsGridItemPrefab;

    [SerializeField]
    private Text                rewardsDescription;

    public UserEventScheduleConfig          eventScheduleConfig { get; private set; }
    public UserEventTemplateConfig          eventTemplateConfig { get; private set; }

    public void Populate(UserEventScheduleConfig scheduleConfig) {
        eventScheduleConfig = scheduleConfig;
        // scheduleConfig must not be null, because its templateName is read before the null check.
        // The panels are filled only when a template config is found.
        eventTemplateConfig = MonoBehaviourSingleton<UserEventManager>.instance.GetTemplateConfig(scheduleConfig.templateName);

        if(eventScheduleConfig != null && eventTemplateConfig != null) {
            PopulateInfoPanel();
            PopulateRewardsPanel();
        }
    }

    private void PopulateInfoPanel() {
        if(infoBanner != null) {
            infoBanner.sprite = MonoBehaviourSingleton<SpriteManager>.instance.GetEventInfoBanner(eventTemplateConfig.name);
        }

        if(infoDescription != null) {
            // Text keys are built from the template name, so each event template needs its own
            // "event_info_" and "event_rewards_" entries.
            infoDescription.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("event_info_" + eventTemplateConfig.name);
        }

        if(progressIcon != null) {
            progressIcon.sprite = MonoBehaviourSingleton<SpriteManager>.instance.GetResourceIcon("Event");

            if(MonoBehaviourSingleton<ResourceManager>.instance.HasUnseenEventResources()) {
                UIUtil.SetNotificationDotVisibility(progressIcon.gameObject, true, Color.red);

                // Resources are marked seen as soon as the dot is shown. A later opening shows no
                // dot unless HasUnseenEventResources reports unseen resources again.
                MonoBehaviourSingleton<ResourceManager>.instance.MarkEventResourcesAsSeen();
            }
        }

        if(progressBar != null) {
            BigInteger currEventResource = MonoBehaviourSingleton<ResourceManager>.instance.GetResource("Event");
            BigInteger maxEventResource = MonoBehaviourSingleton<CandidateManager>.instance.totalElectionEventResources;
            // The delegate captures the two amounts read here, so the bar's text does not change
            // until Populate runs again.
            ProgressBarBehaviour.TextFormatDelegate formatMethod = delegate (ProgressBarBehaviour pb)
            {
                string currAmountText = BigIntegerUtil.Abbreviate(currEventResource, 3);
                string maxAmountText = BigIntegerUtil.Abbreviate(maxEventResource, 3);
                return currAmountText + " / " + maxAmountText;
            };

            progressBar.textFormatter = formatMethod;
            // The bar is scaled from 0 to 100, so its value is the percentage that
            // CalculatePercent derives from the current and total amounts.
            progressBar.maxValue = 100.0f;
            progressBar.currentValue = BigIntegerUtil.CalculatePercent(currEventResource, maxEventResource);
        }
    }

    private void PopulateRewardsPanel() {
        if(rewardsGridItemLayout != null && rewardsGridItemPrefab != null) {
            // At most one reward item is shown, for the schedule's highlightItem. If no item
            // config is found, the layout stays empty.
            GameObjectUtil.DestroyChildren(rewardsGridItemLayout.gameObject);

            ItemConfig itemConfig = MonoBehaviourSingleton<ItemManager>.instance.GetItemConfig(eventScheduleConfig.highlightItem);
            if(itemConfig != null) {
                GameObject itemGO = UIUtil.AddChild(rewardsGridItemLayout.gameObject, rewardsGridItemPrefab);
                InventoryGridItem itemGridItem = itemGO.GetComponent<InventoryGridItem>();
                if(itemGridItem != null) {
                    itemGridItem.Populate(itemConfig);
                }
            }
        }

        if(rewardsDescription != null) {
            rewardsDescription.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("event_rewards_" + eventTemplateConfig.name);
        }
    }

    public void OnEventAchievementsClick() {
        TrophiesDialog activeDialog = MonoBehaviourSingleton<DialogManager>.instance.StackDialog<TrophiesDialog>(true);
        activeDialog.Populate();
    }

    public void OnBackToMainGameClick() {
        OnCloseButtonClick();

        string uniqueName = (eventScheduleConfig != null) ? eventScheduleConfig.name : null;
        AnalyticsHelper.TrackNavActionEvent(GetType().ToString(), "Back To Main Game", uniqueName, AnalyticsHelper.NAV_ACTION_CLICKED);
        // Running the coroutine on GameManager keeps it independent of this dialog's lifetime,
        // since Unity stops a coroutine when its host is deactivated or destroyed.
        MonoBehaviourSingleton<GameManager>.instance.StartCoroutine(MonoBehaviourSingleton<GameManager>.instance.SwitchModeToDefault());
    }
}
