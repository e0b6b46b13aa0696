/*
 * Loads the shop configuration for the current game mode, indexes its items by name, and answers
 * whether each item is shown, affordable or within its reward item limits. PreInitialize must run
 * before Initialize, and PreSwitchMode then SwitchMode repeat that pair when the mode changes.
 * Purchases branch on purchase type. IAP items go through IAPManager using the bundle the item
 * names. Resource items open a confirmation dialog whose accept button deducts the cost and grants
 * the rewards. Offer wall items are handed to AdManager.
 */
using System.Collections;
using System.Collections.Generic;
using Alvedex;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine;

public class ShopManager : MonoBehaviourSingleton<ShopManager>
{
    #region Public Properties
    /// <summary>
    /// Set true only by Initialize and back to false by PreSwitchMode, so it stays false for the
    /// whole reload during a mode switch.
    /// </summary>
    public bool						initialized				{ get; private set; }
	/// <summary>
	/// Reset to null at the start of every PreInitialize run and stays null if no config is found
	/// for the mode; GetShopItemConfigs returns null while it is null.
	/// </summary>
	public ShopConfig				config					{ get; private set; }
	/// <summary>
	/// Keys are item names taken from config.items, so two items with the same name make
	/// Dictionary.Add throw during PreInitialize.
	/// </summary>
	public Dictionary<string, ShopItemConfig> shopItemConfigsByName { get; private set; }
	#endregion

	#region Public Methods
	public ShopManager() : base()
	{
		shopItemConfigsByName = new Dictionary<string, ShopItemConfig>();
	}
	
	public IEnumerator PreInitialize()
	{
		// Both are reset first so a rerun from PreSwitchMode never keeps items from the previous
		// mode, even when the new mode yields no config.
		config = null;
		shopItemConfigsByName.Clear();

		// Only the Default mode and a UserEvent mode with an activated event supply a config; a
		// UserEvent mode without one falls to the warning branch and leaves config null.
		if (GameManager.instance.gameMode == GameMode.Default) 
		{
			config = ConfigManager.instance.GetConfig<ShopConfig>("config", "shop");
        }
        else if (GameManager.instance.gameMode == GameMode.UserEvent && UserEventManager.instance.HasActivatedEvent()) 
		{
            config = UserEventManager.instance.activatedTemplate.GetShopConfig();
		}
		else
		{
            Debug.LogWarning("Unable to load config, unsupported game mode: " + GameManager.instance.gameMode.ToString(), gameObject);
		}

		// StopAllCoroutines only stops coroutines started on this component, so the preload also
		// ends here for a caller that wraps this in its own StartCoroutine.
		if (config == null)
		{
            Debug.LogError("Unable to load shop config.");
			StopAllCoroutines();
			yield break;
        }
        // Each yield return null spreads the load across frames: the name index is built one frame
        // after the config is read, and the coroutine ends one frame after SetDirty.
        yield return null;

		foreach (var itemConfig in config.items)
		{
			shopItemConfigsByName.Add(itemConfig.name, itemConfig);
		}

        SetDirty();

        yield return null;
	}
	
	public IEnumerator Initialize()
	{
		initialized = true;

        SetDirty();
		
		yield return null;
	}
	
    public IEnumerator PreSwitchMode()
    {
        initialized = false;

        // Yielding on the nested coroutine makes the caller wait until the whole reload, frame
        // delays included, has finished.
        yield return StartCoroutine(PreInitialize());
    }

    public IEnumerator SwitchMode()
    {
        yield return StartCoroutine(Initialize());
    }
    #endregion

	#region Public Methods
    public List<ShopItemConfig> GetShopItemConfigs()
    {
        // Returns the config's own list, not a copy, so a caller that changes it changes the
        // loaded config.
        List<ShopItemConfig> itemConfigs = null;

        if (config != null)
        {
            itemConfigs = config.items;
        }

        return itemConfigs;
    }

    public ShopItemConfig GetShopItemConfig(string shopItemName)
	{
		ShopItemConfig shopItemConfig = null;

		if (shopItemConfigsByName != null)
		{
			// An unknown name logs an error and returns null; the name itself must not be null,
			// because Dictionary lookups throw on a null key.
			if (!shopItemConfigsByName.TryGetValue(shopItemName, out shopItemConfig))
			{
				Debug.LogError("Cannot find shop item config for " + shopItemName + ".");
			}
		}
		else
		{
			Debug.LogError("Shop item configs are null.");
		}

		return shopItemConfig;
	}

	/// <summary>
	/// Among active items with a positive featureOrder, picks the lowest order, so zero or negative
	/// means never featured. The strict less-than keeps the earlier item on a tie: orders 3, 0, 1,
	/// 1 in list order give the third item. Returns null when nothing qualifies or no config is
	/// loaded.
	/// </summary>
	public ShopItemConfig GetFeaturedShopItemConfig()
	{
		ShopItemConfig shopItemConfig = null;

		var itemConfigs = GetShopItemConfigs();
		if (itemConfigs != null)
		{
			foreach (var itemConfig in itemConfigs)
			{
				// Only featured if active
				if (itemConfig.featureOrder > 0 && IsShopItemActive(itemConfig))
				{
					// Lowest feature order is the most featured
					if (shopItemConfig == null || itemConfig.featureOrder < shopItemConfig.featureOrder)
					{
						shopItemConfig = itemConfig;
					}
				}
			}
		}

		return shopItemConfig;
	}

    #region ShopItemStatus
    /// <summary>
    /// Only Resource items have a cost to check; IAP and offer wall items count as affordable,
    /// while a null config counts as not affordable.
    /// </summary>
    public bool CheckShopItemResourceCost(ShopItemConfig shopItemConfig)
	{
		var canAfford = false;

        if (shopItemConfig != null)
        {
            if (shopItemConfig.purchaseType == ShopItemPurchaseType.Resource)
            {
                canAfford = ResourceManager.instance.HasResourceAmount(shopItemConfig.resourceType, shopItemConfig.resourceCost);
            }
            else
            {
                canAfford = true;
            }
        }
        else
        {
            Debug.LogWarning("Shop item config is null.");
        }

        return canAfford;
    }

	/// <summary>
	/// Rewards come from the IAP bundle for IAP items and from the item otherwise; a missing bundle
	/// or a null config leaves the result true. Only item rewards whose item has a positive limit
	/// are checked, and the first one over its limit ends the scan with false.
	/// </summary>
	public bool CheckShopItemRewardLimits(ShopItemConfig shopItemConfig)
	{
		var withinLimits = true;

        if (shopItemConfig != null)
        {
            List<RewardConfig> rewardConfigs = null;

            if (shopItemConfig.purchaseType == ShopItemPurchaseType.IAP)
            {
                var iapBundleConfig = IAPManager.instance.GetBundleConfig (shopItemConfig.iapBundleName);
                if (iapBundleConfig != null)
                {
                    rewardConfigs = iapBundleConfig.rewards;
                }
            }
            else
            {
                rewardConfigs = shopItemConfig.rewards;
            }

            if (rewardConfigs != null) 
			{
				foreach (var rewardConfig in rewardConfigs) 
				{
                    if (rewardConfig != null && rewardConfig.type == RewardType.Item) 
					{
                        var itemName = RewardHelper.GetItemRewardName(rewardConfig);
						if (!string.IsNullOrEmpty(itemName)) 
						{
							var itemLimit = ItemManager.instance.GetItemLimit (itemName);
							if (itemLimit > 0) 
							{
								var itemCount = ItemManager.instance.GetItemCount (itemName);
                                var rewardCount = RewardHelper.GetItemRewardCount(rewardConfig);
                                var newCount = itemCount + rewardCount;
								// Example: limit 5, owned 4, reward 2 gives 6 > 5, so false. The
								// first test also catches a reward of 0 when the item is already
								// at its limit, such as owned 5 with limit 5.
								if (itemCount >= itemLimit || newCount > itemLimit) 
								{
									withinLimits = false;
                                    break;
								}
							}
						}
					}
				}
			}
		}
		else 
		{
            Debug.LogWarning("Shop item config is null.");
		}

		return withinLimits;
	}

    /// <summary>
    /// Chooses between bundle and item the same way CheckShopItemRewardLimits does; returns null
    /// for a null config or an IAP item whose bundle is not found.
    /// </summary>
    public List<Dictionary<string, object>> GetShopItemPrereqs(ShopItemConfig shopItemConfig)
    {
        List<Dictionary<string, object>> prereqs = null;

        if (shopItemConfig != null)
        {
            if (shopItemConfig.purchaseType == ShopItemPurchaseType.IAP)
            {
                var iapBundleConfig = IAPManager.instance.GetBundleConfig(shopItemConfig.iapBundleName);
                if (iapBundleConfig != null)
                {
                    prereqs = iapBundleConfig.prereqs;
                }
            }
            else
            {
                prereqs = shopItemConfig.prereqs;
            }
        }
        else
        {
            Debug.LogWarning("Shop item config is null.");
        }

        return prereqs;
    }

    /// <summary>
    /// IAP items are judged by IAPManager's bundle state, not by the item's own prereqs, and a
    /// missing bundle means inactive. Other items need their prerequisites met, and offer wall
    /// items also need the offer wall available. An item that passes is still inactive if any item
    /// reward would go over its limit.
    /// </summary>
    public bool IsShopItemActive(ShopItemConfig shopItemConfig)
	{
		var active = false;

        if (shopItemConfig != null)
        {
            if (shopItemConfig.purchaseType == ShopItemPurchaseType.IAP)
            {
                var iapBundleConfig = IAPManager.instance.GetBundleConfig(shopItemConfig.iapBundleName);
                if (iapBundleConfig != null)
                {
                    active = IAPManager.instance.IsBundleActive(iapBundleConfig);
                }
            }
            else
            {
                active = PrerequisiteHelper.CheckPrerequisites(shopItemConfig.prereqs);
                if (active && shopItemConfig.purchaseType == ShopItemPurchaseType.OfferWall)
                {
                    active = AdManager.instance.IsOfferWallAvailable();
                }
            }

            if (active)
            {
                active = CheckShopItemRewardLimits(shopItemConfig);
            }
        }
        else
        {
            Debug.LogWarning("Shop item config is null.");
        }

        return active;
	}

	/// <summary>
	/// Returns a new list in config order, skipping null entries and items IsShopItemActive
	/// rejects.
	/// </summary>
	public List<ShopItemConfig> GetActiveShopItemConfigs()
	{
		List<ShopItemConfig> activeShopItemConfigs = new List<ShopItemConfig>();

		var shopItemConfigs = GetShopItemConfigs();
		foreach (var shopItemConfig in shopItemConfigs)
		{
			if (shopItemConfig != null && IsShopItemActive(shopItemConfig))
			{
					activeShopItemConfigs.Add(shopItemConfig);
			}
		}

		return activeShopItemConfigs;
	}

	public bool CanPurchaseShopItem(ShopItemConfig shopItemConfig)
	{
		return CheckShopItemResourceCost(shopItemConfig) && CheckShopItemRewardLimits(shopItemConfig);
	}
	#endregion

	/// <summary>
	/// The callback reaches only the IAP and Resource paths; the offer wall path is not given it,
	/// and an unhandled type or null config only logs a warning.
	/// </summary>
	public void PurchaseShopItem(ShopItemConfig shopItemConfig, UnityAction<ShopItemConfig> callback = null)
	{
		if (shopItemConfig != null)
		{
			switch (shopItemConfig.purchaseType)
			{
				case ShopItemPurchaseType.IAP:
					PurchaseIAP(shopItemConfig, callback);
					break;
				case ShopItemPurchaseType.Resource:
					PurchaseWithResource(shopItemConfig, callback);
					break;
				case ShopItemPurchaseType.OfferWall:
					AdManager.instance.DisplayOfferWall(shopItemConfig);
					break;
			default:
				Debug.LogWarning("Unhandled type " + shopItemConfig.purchaseType);
					break;
			}
		}
		else
		{
			Debug.LogWarning("Invalid item");
		}
	}

	public int GetShopItemCountdownTimer(string key)
	{
        return UserManager.instance.GetTimer(key);
    }

	public void SetShopItemCountdownTimer(string key, int value)
	{
		UserManager.instance.SetTimer(key, value);
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Repeats the cost and limit checks of CanPurchaseShopItem before asking IAPManager for the
    /// bundle. The delegate captures shopItemConfig and callback, so the caller's callback runs,
    /// after OnPurchaseIAPComplete, only when IAPManager invokes it.
    /// </summary>
    private void PurchaseIAP(ShopItemConfig shopItemConfig, UnityAction<ShopItemConfig> callback = null)
	{
		if (shopItemConfig != null && shopItemConfig.purchaseType == ShopItemPurchaseType.IAP)
		{
			if (CanPurchaseShopItem(shopItemConfig))
			{
                IAPManager.IAPPurchaseDelegate onPurchaseCompleteCallback = delegate (IAPPurchase purchase)
				{
					OnPurchaseIAPComplete(purchase);
					if (callback != null) 
					{
						callback(shopItemConfig);
					}
				};

				IAPManager.instance.Purchase(shopItemConfig.iapBundleName, "Shop", onPurchaseCompleteCallback);
			}		
			else
			{
				Debug.LogWarning("Cannot purchase item");
			}
		}
		else
		{
			Debug.LogWarning("Invalid item");
		}
	}

	private void OnPurchaseIAPComplete(IAPPurchase purchase)
	{
		//No-op
	}

	/// <summary>
	/// Spends nothing itself and does not check affordability before showing the dialog; resources
	/// change only in OnPurchaseWithResourceConfirm when accept is pressed.
	/// </summary>
	private void PurchaseWithResource(ShopItemConfig shopItemConfig, UnityAction<ShopItemConfig> callback = null)
	{
		if (shopItemConfig != null && shopItemConfig.purchaseType == ShopItemPurchaseType.Resource)
		{
            List<string> detailsStrings = new List<string>();

            // Only BankedPrestige and TimeWarp rewards add a detail line; other reward types add
            // nothing.
            foreach (var rewardConfig in shopItemConfig.rewards)
            {
                switch (rewardConfig.type)
                {
                    case RewardType.BankedPrestige:
                        {
                            detailsStrings.Add(MonoBehaviourSingleton<LocalizationManager>.instance.GetPrefixedText("PurchaseWithResource_Details_BankedPrestige", "ConfirmMessage_", new Dictionary<string, string>()
                            {
                                { "prestige", BigIntegerUtil.Abbreviate(RetirementManager.instance.prestigeInBank, 3, true) },
                            }));
                        }
                        break;
                    case RewardType.TimeWarp:
                        {
                            var timeWarpPeriod = RewardHelper.GetTimeWarpRewardPeriod(rewardConfig);
                            var timeWarpPoints = IdleManager.instance.CalculateTimeWarpPoints(timeWarpPeriod);

                            detailsStrings.Add(MonoBehaviourSingleton<LocalizationManager>.instance.GetPrefixedText("PurchaseWithResource_Details_TimeWarp", "ConfirmMessage_", new Dictionary<string, string>()
                            {
                                { "points", BigIntegerUtil.Abbreviate(timeWarpPoints, 3, true) },
                            }));
                        }
                        break;
                }
            }

            // The details value gets one leading space and single spaces between entries, so
            // details A and B give " A B", and no details give an empty string.
            Dictionary<string,string> variables = new Dictionary<string,string>()
            {
                { "shopItemName", MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ShopItemName_" + shopItemConfig.name) },
                { "resourceType", MonoBehaviourSingleton<LocalizationManager>.instance.GetResourceName(shopItemConfig.resourceType) },
				{ "resourceCost", "" + shopItemConfig.resourceCost },
                { "details", detailsStrings.Count > 0 ? " " + string.Join(" ", detailsStrings.ToArray()) : string.Empty },
            };

            var parameters = new ConfirmDialog.Options()
			{
                messageText = MonoBehaviourSingleton<LocalizationManager>.instance.GetPrefixedText("PurchaseWithResource", "ConfirmMessage_", variables),
				acceptButtonCallback = delegate() 
				{
					OnPurchaseWithResourceConfirm(shopItemConfig, callback);
				},
				acceptButtonBackgroundSprite = SpriteManager.instance.GetSprite("ButtonOrange01"),
				acceptButtonText = "" + shopItemConfig.resourceCost,
				acceptButtonIconSprite = SpriteManager.instance.GetResourceIcon(shopItemConfig.resourceType)
            };

            DialogHelper.DisplayFancyConfirm(parameters, UncleSamState.Neutral_Idle);
		}
		else
		{
			Debug.LogWarning("Invalid item");
		}
	}

	private void OnPurchaseWithResourceConfirm(ShopItemConfig shopItemConfig, UnityAction<ShopItemConfig> callback = null)
	{
		// The balance is read when the player accepts, not when the dialog opened; if it is short,
		// the not-enough message is shown and the callback is not called.
		bool canAfford = ResourceManager.instance.HasResourceAmount(shopItemConfig.resourceType, shopItemConfig.resourceCost);
        if (canAfford)
		{
			// Built from the configured rewards before they are applied, but sent only after the
			// deduction, the reward grant and the immediate save.
			var economyEvent = new EconomyAnalyticsEvent()
			{
				type = "ShopItem",
				summary = RewardHelper.SummarizeRewards(shopItemConfig.rewards),
				context = "ShopDialog"
			};
			
			ResourceManager.instance.ModifyResource(shopItemConfig.resourceType, -shopItemConfig.resourceCost);
				
			RewardHelper.ApplyRewards(shopItemConfig.rewards);
			
			//Save user
			SessionManager.instance.SaveUserImmediately();
			
			AnalyticsHelper.TrackEvent(economyEvent);
            if (callback != null)
            {
				callback(shopItemConfig);
            }
		}
		else 
		{
			DisplayNotEnoughResources(shopItemConfig, null);
		}
	}

    /// <summary>
    /// When the dialog grid's selected dialog is a ShopDialog, a plain alert is shown; otherwise a
    /// confirm dialog appears whose accept button snaps the grid to index 0.
    /// </summary>
    private void DisplayNotEnoughResources(ShopItemConfig shopItemConfig, UnityAction<ShopItemConfig> callback = null)
	{
		if (shopItemConfig != null && shopItemConfig.purchaseType == ShopItemPurchaseType.Resource)
		{
			Dictionary<string,string> messageVariables = new Dictionary<string,string>()
			{
				{ "shopItemName", MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ShopItemName_" + shopItemConfig.name) },
				{ "resourceType", MonoBehaviourSingleton<LocalizationManager>.instance.GetResourceName(shopItemConfig.resourceType) },
				{ "resourceCost", "" + shopItemConfig.resourceCost },
			};

            var selectedDialog = DialogGrid.instance.scrollRectSnap.selectedDialog;
            if (selectedDialog is ShopDialog)
			{
                DialogHelper.DisplayFancyAlert(UncleSamState.Neutral_Idle, MonoBehaviourSingleton<LocalizationManager>.instance.GetPrefixedText("NotEnoughResource", "AlertMessage_", messageVariables));
			}
			else 
			{
                var parameters = new ConfirmDialog.Options()
				{
                    messageText = MonoBehaviourSingleton<LocalizationManager>.instance.GetPrefixedText("NotEnoughResource", "ConfirmMessage_", messageVariables),
					acceptButtonCallback = delegate()
					{
						DialogGrid.instance.scrollRectSnap.ShowIndex(0, true);
					}
				};
                DialogHelper.DisplayFancyConfirm(parameters, UncleSamState.Neutral_Idle);
			}
		}
		else
		{
			Debug.LogWarning("Invalid item");
		}
	}
    #endregion
}
