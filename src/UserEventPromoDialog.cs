/*
 * Fills the promotion screen for one scheduled user event with its banner, description, the
 * schedule's highlighted reward item and reward text. It also offers a button that closes the
 * dialog and switches the game into that event.
 */
using Alvedex;
using UnityEngine;
using UnityEngine.UI;

public class UserEventPromoDialog : BaseDialog {
    [SerializeField]
    private Image               promoBanner;

    [SerializeField]
    private Text                promoDescription;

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
        // scheduleConfig must be non-null, because templateName is read before the check. Nothing
        // is filled when no template config matches.
        eventTemplateConfig = MonoBehaviourSingleton<UserEventManager>.instance.GetTemplateConfig(scheduleConfig.templateName);

        if(eventScheduleConfig != null && eventTemplateConfig != null) {
            PopulatePromoPanel();
            PopulateRewardsPanel();
        }
    }

    private void PopulatePromoPanel() {
        if(promoBanner != null) {
            promoBanner.sprite = MonoBehaviourSingleton<SpriteManager>.instance.GetEventPromoBanner(eventTemplateConfig.name);
        }

        if(promoDescription != null) {
            // Keys are built from the template name: "event_promo_" for the description and
            // "event_rewards_" for the reward text.
            promoDescription.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("event_promo_" + eventTemplateConfig.name);
        }
    }

    private void PopulateRewardsPanel() {
        if(rewardsGridItemLayout != null && rewardsGridItemPrefab != null) {
            // Old reward items are cleared first, and then at most one item is added for
            // highlightItem.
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

    public void OnGoToEventClick() {
        OnCloseButtonClick();

        if(eventScheduleConfig != null) {
            AnalyticsHelper.TrackNavActionEvent(GetType().ToString(), "Go To Event", eventScheduleConfig.name, AnalyticsHelper.NAV_ACTION_CLICKED);
            // The switch runs as a coroutine on GameManager, so it does not depend on this dialog
            // staying active. The schedule name identifies the event both for analytics and for
            // the mode switch.
            MonoBehaviourSingleton<GameManager>.instance.StartCoroutine(MonoBehaviourSingleton<GameManager>.instance.SwitchModeToUserEvent(eventScheduleConfig.name));
        }
        else {
            Debug.LogWarning("Unable to go to event, no eligible event schedule found.");
        }
    }
}
