/*
 * Drives one investment card. Populate binds an InvestmentItemConfig, spawns its animated sprite
 * and sets the rank, amount and background, which are otherwise redrawn only after a purchase
 * through OnBuyInvestmentClick. From then on, each Update runs RefreshEveryFrame once GameManager
 * is ready. That pass works out the purchase quantity, its cost and whether it is affordable, then
 * updates the sprite animator, production bar and labels, cost label, buy button,
 * ftueInvestmentClick object and ad highlight. Every refresh reads investmentConfig, so Populate
 * must run before the first ready Update.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Globalization;
using Alvedex;

public class InvestmentGridItem : MonoBehaviour
{
	// ----------------------------------------
	// CONSTANTS
	// ----------------------------------------
	const float PRODUCTION_LABEL_INTERVAL = 0.5f;
	const float COST_LABEL_INTERVAL = 0.25f;
	const float IDLE_FIDGET_INTERVAL = 2.0f;
	/// <summary>
	/// Gives a 20% chance of an idle fidget at each two-second check; the same 0.2 value is also
	/// the production interval below which the card switches to a per-second display.
	/// </summary>
	const float IDLE_FIDGET_ROLL = 0.2f;
	const float AD_EFFECT_INTERVAL = 1f;

	// ----------------------------------------
	// VARIABLES
	// ----------------------------------------
	[SerializeField]
	Color backgroundColorEnabled;
	[SerializeField]
	Color backgroundColorDisabled;
	[SerializeField]
	UnityEngine.UI.Image investmentBackgroundImage;
	[SerializeField]
	GameObject investmentSpriteContainer;
	[SerializeField]
	UnityEngine.UI.Text investmentNameLabel;
	[SerializeField]
	ProgressBarBehaviour productionProgressBar;
	[SerializeField]
	UnityEngine.UI.Text productionProgressBarLabel;
	[SerializeField]
	UnityEngine.UI.Image progressBarFillImage;
	[SerializeField]
	Animator progressBarAnimator;
	[SerializeField]
	UnityEngine.UI.Text investmentTimerLabel;
	[SerializeField]
	ProgressBarBehaviour rankProgressBar;
	[SerializeField]
	UnityEngine.UI.Text rankProgressBarLabel;
	[SerializeField]
	UnityEngine.UI.Text investmentAmountLabel;
	[SerializeField]
	UnityEngine.UI.Button buyButton;
	[SerializeField]
	UnityEngine.UI.Text investmentCostLabel;
	[SerializeField]
	GameObject pfxHolder;
	[SerializeField]
	GameObject ftueInvestmentClick;

	Animator m_spriteAnimator;
	/// <summary>
	/// Holds the buy amount from ResourceManager, where -1 means buy as many as possible.
	/// </summary>
	int m_purchaseQuantity;
	float m_productionLabelTimer;
	float m_costLabelTimer;
	float m_idleFidgetTimer;
	float m_adEffectTimer;
	/// <summary>
	/// These replacement tables are reused across label redraws, overwriting the same keys each
	/// time instead of building new dictionaries.
	/// </summary>
	Dictionary<string, string> m_cachedProductionReplacements = new Dictionary<string, string>();
	Dictionary<string, string> m_cachedBuyCostReplacements = new Dictionary<string, string>();

	/// <summary>
	/// Parameter hashes are computed once for the whole class so per-frame SetBool calls skip
	/// string hashing; the trigger helpers further down still pass names.
	/// </summary>
	static int ANIMATOR_PARAM_PURCHASABLE = Animator.StringToHash("Purchasable");
	static int ANIMATOR_PARAM_SHOW_PER_SEC = Animator.StringToHash("ShowPerSecond");

	public InvestmentItemConfig investmentConfig { get; private set; }
	public bool showFTUEInvestmentClick { get; set; }
	public bool isFTUEPurchaseLocked { get; set; }
	public bool forceShowPerSec { get; set; }
	/// <summary>
	/// Records whether the yellow ad highlight is currently applied, so RefreshAdEffect changes
	/// colors only when the lobby state flips.
	/// </summary>
	public bool adEffectActive { get; private set; }

	// ----------------------------------------
	// MONOBEHAVIOUR METHODS
	// ----------------------------------------
	void Awake()
	{
		// Handlers are added here and removed in OnDestroy so the singletons do not keep calling a
		// destroyed card.
		MonoBehaviourSingleton<ResourceManager>.instance.buyAmountUpdatedCallbacks += BuyAmountUpdated;
		MonoBehaviourSingleton<GameplayStatManager>.instance.statChangedCallbacks += OnGameplayStatChanged;
	}

	void OnDestroy()
	{
		MonoBehaviourSingleton<ResourceManager>.instance.buyAmountUpdatedCallbacks -= BuyAmountUpdated;
		MonoBehaviourSingleton<GameplayStatManager>.instance.statChangedCallbacks -= OnGameplayStatChanged;
	}

	void Update()
	{
		if (GameManager.IsReady())
		{
			RefreshEveryFrame();
		}
	}

	// ----------------------------------------
	// METHODS
	// ----------------------------------------
	public void Populate(InvestmentItemConfig investmentConfig)
	{
		this.investmentConfig = investmentConfig;
		// Takes the current buy amount, which BuyAmountUpdated then keeps in step.
		m_purchaseQuantity = MonoBehaviourSingleton<ResourceManager>.instance.buyAmount;

		// populate name label
		if (investmentNameLabel != null)
		{
			investmentNameLabel.text = MonoBehaviourSingleton<InvestmentManager>.instance.GetLocalizedName(investmentConfig.name).ToUpper();
		}

		if (investmentBackgroundImage != null)
		{
			var backgroundSprite = MonoBehaviourSingleton<SpriteManager>.instance.GetSprite(investmentConfig.name + "_bg", "investment_default_1_bg");
			investmentBackgroundImage.sprite = backgroundSprite;
		}

		if (investmentSpriteContainer != null)
		{
			// clear out the sprite container
			GameObjectUtil.DestroyChildren(investmentSpriteContainer);

			// instantiate sprite
			GameObject spritePrefab = MonoBehaviourSingleton<PrefabManager>.instance.GetPrefab(investmentConfig.name + "_sprite", false);
			if (spritePrefab != null)
			{
				GameObject spriteObject = UIUtil.AddChild(investmentSpriteContainer, spritePrefab, false);
				if (spriteObject != null)
				{
					// store animator to control it
					m_spriteAnimator = spriteObject.GetComponent<Animator>();

					// update its parameters
					AnimatorUpdateQuantity();
				}
			}
		}

		RefreshInvestmentBackground();
		RefreshInvestmentRank();
		RefreshInvestmentAmount();

		// Pushing both timers to their thresholds and then running a refresh pass fills the
		// production and cost labels straight away rather than after the first interval.
		MarkProductionLabelForRefresh();
		MarkCostLabelForRefresh();

		RefreshEveryFrame();
	}

	void RefreshEveryFrame()
	{
		int quantity = GetPurchaseQuantity();
		int amount = MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentAmount(investmentConfig.name);
		BigInteger cost = MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentPurchaseCost(investmentConfig.name, quantity);
		BigInteger cash = MonoBehaviourSingleton<ResourceManager>.instance.GetResource("Points");
		// Buying needs the FTUE lock off, enough "Points" for the whole quantity and the owned
		// amount below the cap; the result gates the buy button, the FTUE prompt and the
		// Purchasable animator flag.
		bool canPurchase = (!isFTUEPurchaseLocked && cash >= cost && amount < MonoBehaviourSingleton<InvestmentManager>.instance.maxInvestmentAmount);

		// All four timers advance before the refresh calls below compare them with their
		// intervals.
		m_productionLabelTimer += Time.deltaTime;
		m_costLabelTimer += Time.deltaTime;
		m_idleFidgetTimer += Time.deltaTime;
		m_adEffectTimer += Time.deltaTime;

		RefreshInvestmentSprite(canPurchase);
		RefreshInvestmentProduction();
		RefreshInvestmentCost(cost, quantity);
		RefreshBuyButton(canPurchase);
		RefreshFTUEInvestmentClick(canPurchase);
		RefreshAdEffect();
	}

	void RefreshInvestmentBackground()
	{
		if (investmentBackgroundImage != null)
		{
			int amount = MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentAmount(investmentConfig.name);
			Color color = (amount > 0) ? backgroundColorEnabled : backgroundColorDisabled;
			investmentBackgroundImage.color = color;
		}
	}

	void RefreshInvestmentSprite(bool canPurchase)
	{
		AnimatorUpdatePurchasable(canPurchase);

		// The timer resets whether or not the roll succeeds, so a fidget is tried once per
		// interval.
		if (m_idleFidgetTimer >= IDLE_FIDGET_INTERVAL)
		{
			// roll the dice for a fidget
			if (UnityEngine.Random.Range(0f, 1f) <= IDLE_FIDGET_ROLL)
			{
				AnimatorIdleTrigger();
			}

			m_idleFidgetTimer = 0f;
		}
	}

	void RefreshInvestmentProduction()
	{
		string bonusStatName = StatUtil.GetInvestmentBonusStatName(investmentConfig.name);
		var gameplayStat = MonoBehaviourSingleton<GameplayStatManager>.instance.GetGameplayStat(bonusStatName);
		var bonusStat = gameplayStat as InvestmentBonusStat;

		int investmentAmount = MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentAmount(investmentConfig.name);
		float currentProductionTime = MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentProductionTime(investmentConfig.name);
		float productionInterval = MonoBehaviourSingleton<InvestmentManager>.instance.GetProductionInterval(investmentConfig);
		// An interval under 0.2 s, for example 0.1 s, switches the bar to a full 1 of 1, the label
		// to per-second text only and the timer label to empty.
		bool canShowPerSec = (productionInterval < IDLE_FIDGET_ROLL);

		// update progress bar
		if (productionProgressBar != null)
		{
			if (canShowPerSec)
			{
				productionProgressBar.maxValue = 1;
				productionProgressBar.currentValue = 1;
			}
			else
			{
				// progress bar uses msec and this component uses sec, so need to convert
				productionProgressBar.maxValue = productionInterval * 1000;
				// With a 3 s interval and 1.2 s elapsed, the bar gets a max of 3000 and a current
				// value of 1200.
				productionProgressBar.currentValue = currentProductionTime * 1000;
			}
		}

		// update animator
		if (progressBarAnimator != null)
		{
			progressBarAnimator.SetBool(ANIMATOR_PARAM_SHOW_PER_SEC, canShowPerSec);
		}

		// update production label
		if (productionProgressBarLabel != null && m_productionLabelTimer >= PRODUCTION_LABEL_INTERVAL)
		{
			// Without a stat of type InvestmentBonusStat under the bonus stat name the label is
			// blanked; with none owned it shows the config's base bonus instead of the stat.
			if (bonusStat == null)
			{
				productionProgressBarLabel.text = string.Empty;
			}
			else if (investmentAmount == 0)
			{
				productionProgressBarLabel.text = "$" + investmentConfig.bonus.Abbreviate(3);
			}
			else
			{
				// The per-second text is built when the property forces it, when the interval is
				// short, or when an InvestmentDisplayPerSecondEffect is active.
				bool showPerSec = forceShowPerSec || canShowPerSec || MonoBehaviourSingleton<EffectManager>.instance.HasEffectByType("InvestmentDisplayPerSecondEffect");
				string perSecLabel = string.Empty;

				if (showPerSec)
				{
					m_cachedProductionReplacements["production"] = bonusStat.perSecStatValue.Abbreviate(3);
					perSecLabel = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("investment_production", m_cachedProductionReplacements);
				}

				if (canShowPerSec)
				{
					productionProgressBarLabel.text = perSecLabel;
				}
				else
				{
					productionProgressBarLabel.text = "$" + bonusStat.statValue.Abbreviate(3);

					// also show per sec if forced
					if (showPerSec)
					{
						// Here the per-second text is appended in a smaller rich-text size after
						// the per-cycle amount.
						productionProgressBarLabel.text += " <size=25>(" + perSecLabel + ")</size>";
					}
				}
			}

			m_productionLabelTimer = 0f;
		}

		// update timer
		if (investmentTimerLabel != null)
		{
			if (canShowPerSec)
			{
				investmentTimerLabel.text = string.Empty;
			}
			else
			{
				// Remaining time in the cycle: above 10 s it is truncated to whole seconds for
				// TimeUtil.FormatTime, otherwise 4.37 s shows as "4.4s" with a period as separator
				// in every locale.
				float diff = productionInterval - currentProductionTime;
				if (diff > 10)
				{
					// show in mm:ss format
					investmentTimerLabel.text = TimeUtil.FormatTime((int)diff);
				}
				else
				{
					// show with decimal point
					investmentTimerLabel.text = diff.ToString("0.0", CultureInfo.InvariantCulture) + "s";
				}
			}
		}
	}

	void RefreshInvestmentRank()
	{
		// update investment rank
		int currentRank = MonoBehaviourSingleton<InvestmentManager>.instance.GetCurrentRank(investmentConfig);

		// update rank progress bar
		if (rankProgressBar != null)
		{
			int investmentAmount = MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentAmount(investmentConfig.name);
			// Thresholds of the current and next rank bound the band the bar measures progress
			// within.
			int currentRankRequiredAmount = MonoBehaviourSingleton<InvestmentManager>.instance.GetRequiredAmountForRank(investmentConfig, currentRank);
			int nextRankRequiredAmount = MonoBehaviourSingleton<InvestmentManager>.instance.GetRequiredAmountForRank(investmentConfig, currentRank + 1);

			rankProgressBar.gameObject.SetActive(investmentAmount > 0);

			if (currentRank >= MonoBehaviourSingleton<InvestmentManager>.instance.GetMaxRank(investmentConfig))
			{
				// at max already so fix bar to 100%
				rankProgressBar.maxValue = currentRankRequiredAmount;
				rankProgressBar.currentValue = investmentAmount;
			}
			else
			{
				// With thresholds of 25 and 50 and 30 owned, the bar reads 5 of 25.
				rankProgressBar.maxValue = (nextRankRequiredAmount - currentRankRequiredAmount);
				rankProgressBar.currentValue = (investmentAmount - currentRankRequiredAmount);
			}
		}

		// update rank label
		if (rankProgressBarLabel != null)
		{
			rankProgressBarLabel.text = "RANK " + currentRank;
		}
	}

	void RefreshInvestmentAmount()
	{
		if (investmentAmountLabel != null)
		{
			investmentAmountLabel.text = MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentAmount(investmentConfig.name).ToString();
		}
	}

	void PulseInvestmentAmount()
	{
		Vector3 bigScale = new Vector3(1.2f, 1.2f, 1.2f);

		// make sure previous anims on this label are cancelled
		LeanTween.cancel(investmentAmountLabel.gameObject);

		// reset back to normal scale
		RectTransform rectTransform = (RectTransform)investmentAmountLabel.gameObject.transform;
		rectTransform.localScale = Vector2.one;

		// pulse it
		LeanTween.scale(investmentAmountLabel.gameObject, bigScale, 0.1f).setLoopType(LeanTweenType.linear).setLoopPingPong().setRepeat(2);
	}

	void RefreshInvestmentCost(BigInteger cost, int quantity)
	{
		// Cost comes in from RefreshEveryFrame, so the label uses the same quantity and price that
		// decided affordability.
		if (investmentCostLabel != null && m_costLabelTimer >= COST_LABEL_INTERVAL)
		{
			int amount = MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentAmount(investmentConfig.name);

			// The FTUE lock message wins over the cap message, and the cost text appears only when
			// neither applies.
			if (isFTUEPurchaseLocked)
			{
				investmentCostLabel.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("investment_locked");
			}
			else if (amount >= MonoBehaviourSingleton<InvestmentManager>.instance.maxInvestmentAmount)
			{
				investmentCostLabel.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("investment_max");
			}
			else
			{
				m_cachedBuyCostReplacements["cost"] = cost.Abbreviate(3);
				m_cachedBuyCostReplacements["amount"] = quantity.ToString();
				investmentCostLabel.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("investment_cost", m_cachedBuyCostReplacements);
			}

			m_costLabelTimer = 0f;
		}
	}

	void RefreshBuyButton(bool canPurchase)
	{
		if (buyButton != null)
		{
			// The button follows affordability every pass, which is also what
			// IsBuyButtonInteractable reports.
			buyButton.interactable = canPurchase;
		}
	}

	void RefreshFTUEInvestmentClick(bool canPurchase)
	{
		if (ftueInvestmentClick != null)
		{
			if (canPurchase && showFTUEInvestmentClick)
			{
				ftueInvestmentClick.SetActive(true);
			}
			else
			{
				ftueInvestmentClick.SetActive(false);
			}
		}
	}

	void RefreshAdEffect()
	{
		// The ad check runs at most once a second, and colors change only on transitions between
		// adEffectActive and the AdManager state.
		if (m_adEffectTimer >= AD_EFFECT_INTERVAL)
		{
			bool isLobbyActive = MonoBehaviourSingleton<AdManager>.instance.IsActiveSuperLobby(investmentConfig.name);

			if (!adEffectActive && isLobbyActive)
			{
				// turn on effect
				if (investmentNameLabel != null)
				{
					investmentNameLabel.color = Color.yellow;
				}

				if (progressBarFillImage != null)
				{
					progressBarFillImage.color = Color.yellow;
				}

				adEffectActive = true;
			}
			else if (adEffectActive && !isLobbyActive)
			{
				// turn off effect
				if (investmentNameLabel != null)
				{
					investmentNameLabel.color = Color.white;
				}

				if (progressBarFillImage != null)
				{
					// make sure it also uses current theme color
					var themeComponent = progressBarFillImage.gameObject.GetComponent<UITheme>();
					if (themeComponent != null)
					{
						themeComponent.UpdateTheme();
					}
				}

				adEffectActive = false;
			}

			m_adEffectTimer = 0f;
		}
	}

	/// <summary>
	/// Because the refresh compares with &gt;=, setting the timer to exactly the interval makes the
	/// very next RefreshEveryFrame redraw the label.
	/// </summary>
	void MarkProductionLabelForRefresh()
	{
		// set the timer high to ensure it is correctly updated in the next production interval
		m_productionLabelTimer = PRODUCTION_LABEL_INTERVAL;
	}

	/// <summary>
	/// Called after purchases, buy-amount changes and cost stat changes.
	/// </summary>
	void MarkCostLabelForRefresh()
	{
		// set the timer high to ensure it is correctly updated in the next production interval
		m_costLabelTimer = COST_LABEL_INTERVAL;
	}

	public bool IsBuyButtonInteractable()
	{
		// Returns false when no buy button is assigned; otherwise it reflects canPurchase from the
		// last refresh pass.
		bool interactable = false;

		if (buyButton != null)
		{
			interactable = buyButton.interactable;
		}

		return interactable;
	}

	int GetPurchaseQuantity()
	{
		int amount = MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentAmount(investmentConfig.name);

		// For buy-all, the quantity is whatever GetMaxPurchasableInvestmentAmount returns, or 1
		// when that is 0 or less, so the cost label still shows a single unit's price.
		if (m_purchaseQuantity == -1)
		{
			// buy all
			int maxPurchasable = MonoBehaviourSingleton<InvestmentManager>.instance.GetMaxPurchasableInvestmentAmount(investmentConfig.name);

			return (maxPurchasable > 0) ? maxPurchasable : 1;
		}
		else if (amount + m_purchaseQuantity > MonoBehaviourSingleton<InvestmentManager>.instance.maxInvestmentAmount)
		{
			// to reach max, some buys will be limited
			return MonoBehaviourSingleton<InvestmentManager>.instance.maxInvestmentAmount - amount;
		}

		return m_purchaseQuantity;
	}

	// ----------------------------------------
	// CALLBACK METHODS
	// ----------------------------------------
	public void OnBuyInvestmentClick()
	{
		// First-buy and rank are read before PurchaseInvestment changes the amount, so they can be
		// compared afterwards.
		bool firstBuy = (MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentAmount(investmentConfig.name) <= 0);
		int oldRank = MonoBehaviourSingleton<InvestmentManager>.instance.GetCurrentRank(investmentConfig);

		bool success = MonoBehaviourSingleton<InvestmentManager>.instance.PurchaseInvestment(investmentConfig.name, GetPurchaseQuantity());

		// A failed purchase leaves the card untouched.
		if (success)
		{
			int newRank = MonoBehaviourSingleton<InvestmentManager>.instance.GetCurrentRank(investmentConfig);
			bool hasRankedUp = (newRank > oldRank);

			// animate sprite to new quantity level
			AnimatorUpdateQuantity();

			// play purchase animation
			AnimatorPurchaseTrigger();

			// On a first buy the milestone trigger also clears the Purchase trigger just set, and
			// the background switches to the enabled color.
			if (firstBuy)
			{
				// One-time initial purchase also triggers milestone animation
				AnimatorMilestoneTrigger();

				RefreshInvestmentBackground();
			}

			// need to update these because we know the values have changed
			RefreshInvestmentRank();
			RefreshInvestmentAmount();
			PulseInvestmentAmount();

			// also need to refresh production values to show effect of extra investment
			MarkProductionLabelForRefresh();

			// buy cost will increase
			MarkCostLabelForRefresh();

			// only animate it when have ranked up
			if (hasRankedUp)
			{
				PlayRankUpAnimation();
			}

			MonoBehaviourSingleton<AudioManager>.instance.Play("buy_lobbyist");
		}
	}

	void PlayRankUpAnimation()
	{
		// display toast
		string title = MonoBehaviourSingleton<InvestmentManager>.instance.GetLocalizedRankUpTitle(investmentConfig);
		string desc = MonoBehaviourSingleton<InvestmentManager>.instance.GetLocalizedRankUpDescription(investmentConfig);
		MonoBehaviourSingleton<ToasterManager>.instance.ShowToaster(ToasterType.InvestmentBonus, title, desc);

		// play some PFX
		if (pfxHolder != null)
		{
			MonoBehaviourSingleton<PFXManager>.instance.Play("cash_fountain", pfxHolder);
		}

		// play sound
		MonoBehaviourSingleton<AudioManager>.instance.Play("purchase_upgrade");

		// trigger milestone animation
		AnimatorMilestoneTrigger();
	}

	void AnimatorPurchaseTrigger()
	{
		if (m_spriteAnimator != null)
		{
			m_spriteAnimator.SetTrigger("Purchase");
		}
	}

	void AnimatorIdleTrigger()
	{
		if (m_spriteAnimator != null)
		{
			m_spriteAnimator.SetTrigger("Idle");
		}
	}

	void AnimatorMilestoneTrigger()
	{
		if (m_spriteAnimator != null)
		{
			m_spriteAnimator.SetTrigger("Milestone");
			// Clearing Purchase keeps a Purchase trigger set in the same click from firing after
			// the milestone animation.
			m_spriteAnimator.ResetTrigger("Purchase");
		}
	}

	void AnimatorUpdateQuantity()
	{
		if (m_spriteAnimator != null)
		{
			int amount = MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentAmount(investmentConfig.name);
			// Quantity is the total owned, not the amount just bought.
			m_spriteAnimator.SetInteger("Quantity", amount);
		}
	}

	void AnimatorUpdatePurchasable(bool canPurchase)
	{
		if (m_spriteAnimator != null)
		{
			m_spriteAnimator.SetBool(ANIMATOR_PARAM_PURCHASABLE, canPurchase);
		}
	}

	void BuyAmountUpdated(int amount)
	{
		// The amount may be -1 for buy-all, which GetPurchaseQuantity handles.
		m_purchaseQuantity = amount;
		MarkCostLabelForRefresh();
	}

	void OnGameplayStatChanged(string statName)
	{
		// Only this investment's cost stat refreshes the label; an empty config name skips the
		// comparison.
		if (!string.IsNullOrEmpty(investmentConfig.name) && statName == StatUtil.GetInvestmentCostStatName(investmentConfig.name))
		{
			// cost changed so need to update our cost label
			MarkCostLabelForRefresh();
		}
	}
}
