/*
 * Grid entry for one upgrade. Populate takes an UpgradeItemConfig, picks which currency to
 * display, fills icons and localized texts, and draws the cost. Once GameManager is ready, Update
 * re-checks every frame whether the full cost is held and sets the buy button's interactable
 * state. A click buys through UpgradeManager and removes the entry on success. The overrides
 * expose cost and a unique name to PurchasableGridItem.
 */
using UnityEngine;

using UnityEngine.UI;
using Alvedex;

public class UpgradeGridItem : PurchasableGridItem
{
    // Variables
    // -------------------------------------------
    [SerializeField] private Image subIcon;
    [SerializeField] private Text titleLabel;
    [SerializeField] private Text descriptionLabel;
    [SerializeField] private Text buyCostLabel;
    [SerializeField] private Button buyButton;

    // Getters/Setters
    // -------------------------------------------
    public string costType { get; private set; }

    public BigInteger costAmount { get; private set; }

    public UpgradeItemConfig upgradeConfig { get; private set; }

    // Functions
    // -------------------------------------------
    private void Update()
    {
        // Skipped until GameManager.IsReady() returns true.
        if (GameManager.IsReady())
        {
            this.RefreshState();
        }
    }

    public void OnScientificNotationChanged()
    {
        // Only the cost label is redrawn; other texts are left as they are.
        this.RefreshCost();
    }

    // Populate
    public void Populate(UpgradeItemConfig upgradeConfig)
    {
        this.upgradeConfig = upgradeConfig;

        // Determine cost
        this.costType = "Points";
        // The displayed cost is the first entry with a positive amount, in the order Keys yields
        // them. For cost { Points: 0, X: 500 }, the type becomes X and the amount 500. If no
        // amount is positive, the type stays Points and the amount is the last value examined; an
        // empty cost leaves costAmount unchanged.
        foreach (string key in upgradeConfig.cost.Keys)
        {
            this.costAmount = upgradeConfig.cost[key];
            if (this.costAmount > 0)
            {
                this.costType = key;
                break;
            }
        }

        // Update visuals
        if (subIcon != null)
        {
            // The sub-icon is hidden when SpriteManager returns no sprite for this upgrade name.
            Sprite iconSprite = MonoBehaviourSingleton<SpriteManager>.instance.GetUpgradeSubIcon(upgradeConfig.name);
            if (iconSprite != null)
            {
                subIcon.sprite = iconSprite;
                subIcon.gameObject.SetActive(true);
            }
            else
            {
                subIcon.gameObject.SetActive(false);
            }
        }

        if (icon != null)
        {
            icon.sprite = MonoBehaviourSingleton<SpriteManager>.instance.GetUpgradeIcon(upgradeConfig.name);
        }

        if (titleLabel != null)
        {
            this.titleLabel.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("upgrade_title_" + upgradeConfig.name).ToUpper();
        }

        if (descriptionLabel != null)
        {
            this.descriptionLabel.text = this.GetDescriptionText();
        }

        this.RefreshCost();
        this.RefreshState();
    }

    private void RefreshCost()
    { 
        if (this.buyCostLabel != null)
        {
            // Only Points costs get a "$" prefix; other currencies show the bare abbreviated
            // amount.
            string prefix = this.costType == "Points" ? "$" : string.Empty;
            this.buyCostLabel.text = prefix + BigIntegerUtil.Abbreviate(this.costAmount, 3, true);
        }
    }

    // Refresh contents state
    private void RefreshState()
    {
        ResourceManager resourceManager = MonoBehaviourSingleton<ResourceManager>.instance;
        // Affordability checks every entry of the cost dictionary, not just the displayed one.
        bool hasResourceCost = resourceManager.HasResourceAmounts(this.upgradeConfig.cost);

        if (this.buyButton != null)
        {
            this.buyButton.interactable = hasResourceCost;
        }
    }

    // Events
    public void OnClick()
    {
        // The entry destroys itself only when the purchase reports success; otherwise it stays in
        // place.
        if (MonoBehaviourSingleton<UpgradeManager>.instance.PurchaseUpgrade(upgradeConfig.name))
        {
            Destroy(this.gameObject);
        }
    }

    // Helpers
    private string GetDescriptionText()
    {
        // Builds an effect from the upgrade's type and options only to read its localized
        // description.
        BaseEffect baseEffect = BaseEffect.CreateEffect(this.upgradeConfig.effectType, this.upgradeConfig.effectOptions, string.Empty);
        return baseEffect.GetLocalizedDescription();
    }

    // Overrides
    public override BigInteger GetCostAmount()
    {
        return this.costAmount;
    }

    public override string GetCostType()
    {
        return this.costType;
    }

    public override string GetUniqueName()
    {
        // Unique per upgrade name, e.g. an upgrade named foo gives UpgradeGridItem_foo.
        return "UpgradeGridItem_" + this.upgradeConfig.name;
    }
}
