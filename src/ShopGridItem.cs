/*
 * Presents one shop offer from a ShopItemConfig. Populate fills the background, animated icon
 * prefab, title, description, info button, price text and price icon, then RefreshState sets the
 * countdown timer and whether the button can be pressed. A click forwards the purchase to
 * ShopManager, raising purchaseStartCallbacks before it and purchaseCompleteCallbacks once it
 * completes. The cost fields feed the PurchasableGridItem overrides that CanPurchase reads, and
 * while the game is ready Update fires the icon animator's trigger at random intervals.
 */
using Alvedex;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// General class for shop grid items.
/// </summary>
public class ShopGridItem : PurchasableGridItem
{
	private const string SPRITE_ICON_TRIGGER = "Fidget";
	/// <summary>
	/// Random.Range with these float bounds picks each new wait, so the trigger repeats every 8 to
	/// 24 seconds.
	/// </summary>
	private const float SPRITE_ICON_DELAY_MIN = 8; // Minimum time between playing spriteIconAnimator animation.
	private const float SPRITE_ICON_DELAY_MAX = 24; // Maximum time between playing spriteIconAnimator animation.

    public delegate void ShopGridItemDelegate(ShopGridItem gridItem);
    public event ShopGridItemDelegate purchaseStartCallbacks;
    public event ShopGridItemDelegate purchaseCompleteCallbacks;

    [SerializeField]
	private Image backgroundImage;
	[SerializeField]
	private Text titleLabel;
	[SerializeField]
	private Text descriptionLabel;
	[SerializeField]
	private RectTransform timerPanel;
	[SerializeField]
	private Text timerText;
	[SerializeField]
	private Text buyCostLabel;
	[SerializeField]
	private Image buyCostIcon;
	[SerializeField]
	private Button button;
	[SerializeField]
	private Button infoButton;
	[SerializeField]
	private RectTransform spriteIconWrapper;

	private Animator m_spriteIconAnimator;
	/// <summary>
	/// Starts at zero and keeps counting down while no animator exists, so the first trigger fires
	/// on the first ready frame after one is found.
	/// </summary>
	private float m_spriteIconDelay;

	public string costType { get; private set; }
	public BigInteger costAmount { get; private set; }
	public ShopItemConfig shopItemConfig { get; private set; }
    private bool m_isFeaturedItem;

    private void Update()
	{
		if (GameManager.IsReady())
		{
			m_spriteIconDelay -= Time.deltaTime;
			if (m_spriteIconDelay <= 0 && m_spriteIconAnimator != null)
			{
				m_spriteIconAnimator.SetTrigger(SPRITE_ICON_TRIGGER);
				RandomizeSpriteIconDelay();
			}
		}
	}

	/// <summary>
	/// Populates the fields.
	/// </summary>
	public void Populate(ShopItemConfig shopItemConfig, bool startTimer = false, bool isFeaturedItem = false)
	{
		this.shopItemConfig = shopItemConfig;
        m_isFeaturedItem = isFeaturedItem;

        // The cost fields are set only for resource purchases; for IAP and offer-wall items they
        // keep their previous values.
        if (shopItemConfig.purchaseType == ShopItemPurchaseType.Resource)
        {
            costType = shopItemConfig.resourceType;
            costAmount = shopItemConfig.resourceCost;
        }

        if (backgroundImage)
		{
            string spriteName = MonoBehaviourSingleton<SpriteManager>.instance.GetSpriteName("shop_background_" + shopItemConfig.name);
            if (!string.IsNullOrEmpty(spriteName))
			{
				// A sprite name of "null", in any case, clears the background; a name that
				// resolves to the missing-sprite placeholder leaves the current sprite in place.
				if (spriteName.ToLower() == "null")
				{
					backgroundImage.sprite = null;
				}
				else
				{
                    Sprite sprite = MonoBehaviourSingleton<SpriteManager>.instance.GetSprite(spriteName);
                    if (sprite != MonoBehaviourSingleton<SpriteManager>.instance.missingSprite)
					{
						backgroundImage.sprite = sprite;
					}
				}
			}
		}

		if (spriteIconWrapper)
		{
			GameObject prefab = MonoBehaviourSingleton<SpriteManager>.instance.GetShopItemPrefab(shopItemConfig.name);
			if (prefab)
			{
				GameObject spriteIconGO = UIUtil.AddChild(spriteIconWrapper.gameObject, prefab, false);
				if (spriteIconGO)
				{
					m_spriteIconAnimator = spriteIconGO.GetComponent<Animator>();
				}
			}
		}

		if (titleLabel)
		{
			titleLabel.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ShopItemName_" + shopItemConfig.name);
		}

		if (descriptionLabel)
		{
			descriptionLabel.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ShopItemDescription_" + shopItemConfig.name);
		}

		if (infoButton)
		{
			// The info button appears only when a ShopItemInfo_ text exists, and OnInfoClick is
			// what shows that text.
			infoButton.gameObject.SetActive(MonoBehaviourSingleton<LocalizationManager>.instance.HasText("ShopItemInfo_" + shopItemConfig.name));
		}

        if (buyCostLabel != null)
        {
            string costString = string.Empty;

            if (shopItemConfig.purchaseType == ShopItemPurchaseType.IAP)
            {
                // If either the bundle lookup or the product lookup fails, the label ends up
                // empty.
                IAPBundleConfig bundleConfig = MonoBehaviourSingleton<IAPManager>.instance.GetBundleConfig(shopItemConfig.iapBundleName);
                if (bundleConfig != null)
                {
                    IAPProduct product = MonoBehaviourSingleton<IAPManager>.instance.GetProduct(bundleConfig.productId);
                    if (product != null)
                    {
                        costString = FormatPrice(product.currencyCode, product.price);
                    }
                }
            }
            else if (shopItemConfig.purchaseType == ShopItemPurchaseType.OfferWall)
            {
                costString = "Free";
            }
            else if (shopItemConfig.purchaseType == ShopItemPurchaseType.Resource)
            {
                // Points costs get a dollar prefix before the abbreviated amount.
                string costPrefix = (costType == "Points") ? "$" : string.Empty;
                costString = costPrefix + BigIntegerUtil.Abbreviate(costAmount, 3, true);
            }

            buyCostLabel.text = costString;
        }

        if (buyCostIcon != null)
        {
            if (shopItemConfig.purchaseType == ShopItemPurchaseType.Resource)
            {
                buyCostIcon.sprite = MonoBehaviourSingleton<SpriteManager>.instance.GetResourceIcon(costType);
                buyCostIcon.gameObject.SetActive(true);
            }
            else if (shopItemConfig.purchaseType == ShopItemPurchaseType.IAP && PlatformUtil.isWeb)
            {
                // On web, IAP prices show a fixed currency sprite; IAP items on other platforms
                // and offer-wall items hide the icon.
                buyCostIcon.sprite = MonoBehaviourSingleton<SpriteManager>.instance.GetSprite("kred_single");
                buyCostIcon.gameObject.SetActive(true);
            }
            else
            {
                buyCostIcon.gameObject.SetActive(false);
            }
		}

        RefreshState(startTimer);
    }

	public void RefreshState(bool startTimer = false)
	{
		RefreshTimer(startTimer);

		if (button != null)
		{
			// The button is enabled only while ShopManager reports the item as within its reward
			// limits.
			button.interactable = MonoBehaviourSingleton<ShopManager>.instance.CheckShopItemRewardLimits(shopItemConfig);
		}
    }

    /// <summary>
    /// Refreshes the timer.
    /// </summary>
    public void RefreshTimer(bool startTimer = false)
	{
		if (timerPanel)
		{
			List<Dictionary<string, object>> shopItemConfigPrereqs = MonoBehaviourSingleton<ShopManager>.instance.GetShopItemPrereqs(shopItemConfig);
			// Only prerequisites of type timer matter here; the first one whose parsed flag is
			// false decides the panel, and any later ones are ignored.
			List<Dictionary<string, object>> timerPrereqs = PrerequisiteHelper.GetPrerequisites(shopItemConfigPrereqs, "timer");
			if (timerPrereqs != null)
			{
				bool timerIsSet = false;
				foreach (var timerPrereq in timerPrereqs)
				{
					bool hasAllRequisites = DictParserUtil.ParseBool(timerPrereq);
					if (!hasAllRequisites)
					{
						string timerName = DictParserUtil.ParseString(timerPrereq);
						int duration = DictParserUtil.ParseInt(timerPrereq);

						int startTime = MonoBehaviourSingleton<ShopManager>.instance.GetShopItemCountdownTimer(timerName);
						// A stored start time of zero means the countdown has not begun; with
						// startTimer set, it is stamped with the server time and the user is saved
						// at once.
						if (startTime == 0 && startTimer)
						{
							startTime = MonoBehaviourSingleton<TimeManager>.instance.serverTime;
							MonoBehaviourSingleton<ShopManager>.instance.SetShopItemCountdownTimer(timerName, startTime);
							MonoBehaviourSingleton<SessionManager>.instance.SaveUser();
						}
						// With a start of 1000 and a duration of 3600, the event falls at 4600 and
						// the text shows the time left until then; with no start, the panel still
						// shows but the text is empty.
						int eventTime = (startTime + duration);
						if (timerText)
						{
							timerText.text = startTime > 0 ? TimeUtil.FormatTime(TimeHelper.GetTimeRemainingUntilEvent(eventTime)) : string.Empty;
						}
						timerIsSet = true;
						break;
					}
				}

				// The panel is hidden when every timer prerequisite is met or when none exist.
				timerPanel.gameObject.SetActive(timerIsSet);
			}
			else
			{
				timerPanel.gameObject.SetActive(false);
			}
		}
	}

	public void OnClick()
	{
		// Start listeners run before the purchase request, and OnPurchaseComplete is passed as its
		// completion callback.
		if (purchaseStartCallbacks != null) { purchaseStartCallbacks(this); }
		MonoBehaviourSingleton<ShopManager>.instance.PurchaseShopItem(shopItemConfig, OnPurchaseComplete);

        if (m_isFeaturedItem)
        {
            AnalyticsHelper.TrackNavActionEvent(GetType().ToString(), "Featured Shop Item", shopItemConfig.name, AnalyticsHelper.NAV_ACTION_CLICKED);
        }
	}

    public void OnImpression()
    {
        AnalyticsHelper.TrackNavActionEvent(GetType().ToString(), "AdHoc Ad Button", null, AnalyticsHelper.NAV_ACTION_IMPRESSION);
    }

    private void OnPurchaseComplete(ShopItemConfig itemConfig)
    {
        if (purchaseCompleteCallbacks != null) { purchaseCompleteCallbacks(this); }
        // Complete listeners run before the player event records the purchased config.
        MonoBehaviourSingleton<PlayFabManager>.instance.WritePlayerEvent("player_purchased_shop_item", new Dictionary<string, object>() 
		{ 
			{ "shopItemConfig", itemConfig } 
		});
    }

	private string FormatPrice(string code, string price)
	{
		string priceStr = string.Empty;
		switch (code)
		{
			case "USD":
				// USD gets a dollar sign only if the store price lacks one: 0.99 becomes $0.99,
				// while $0.99 stays unchanged; other currency codes pass through as given.
				priceStr = price.IndexOf("$") < 0 ? "$" + price : price;
				break;
			default:
				priceStr = price;
				break;
		}
		return priceStr;
	}

	private void RandomizeSpriteIconDelay()
	{
		m_spriteIconDelay = Random.Range(SPRITE_ICON_DELAY_MIN, SPRITE_ICON_DELAY_MAX);
	}

	public void OnInfoClick()
	{
		DialogHelper.DisplayAlert(MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ShopItemName_" + shopItemConfig.name),
			MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ShopItemInfo_" + shopItemConfig.name));
	}

	public override BigInteger GetCostAmount()
	{
		return costAmount;
	}

	public override string GetCostType()
	{
		return costType;
	}

	public override string GetUniqueName()
	{
		return "ShopGridItem_" + shopItemConfig.name;
	}
}
