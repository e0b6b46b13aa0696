/*
 * Loads investment definitions and cost-coefficient tables for the current game mode, then answers
 * questions about the player's investments: owned amounts, ranks, production intervals and
 * purchase costs. PreInitialize must run before anything else. It fills the name-keyed config
 * lookup and gives each investment an empty time-modifier list, and later lookups depend on both;
 * Initialize only sets the ready flag. Owned amounts and production times are stored in the user
 * model returned by UserManager, not in this class. A purchase checks the max and the price,
 * spends points, stores the new amount, records stats, then notifies listeners, saves and reports
 * to achievements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alvedex;

public class InvestmentManager : MonoBehaviourSingleton<InvestmentManager>
{
	#region Members

	/// <summary>
	/// Signature of purchase listeners. PurchaseInvestment raises the event once per successful
	/// purchase, after points are spent and the new amount is stored, passing the investment's
	/// config and the number bought.
	/// </summary>
	public delegate void InvestmentPurchasedDelegate(InvestmentItemConfig entry, int amount);
	public event InvestmentPurchasedDelegate investmentPurchasedCallbacks;

	#endregion // Members

	#region Properties

	public bool initialized { get; private set; }
	public InvestmentsConfig config { get; private set; }

	/// <summary>
	/// Filled by PreInitialize from config.investments and keyed by investment name. Names must be
	/// unique because Dictionary.Add throws on a repeat. It is cleared at the start of every
	/// PreInitialize.
	/// </summary>
	public Dictionary<string, InvestmentItemConfig> investmentConfigsByName { get; private set; }

	/// <summary>
	/// Per-investment lists of extra time modifiers, keyed like the config lookup. An entry exists
	/// only for investments loaded in PreInitialize, and AddInvestmentTimeModifier refuses any
	/// other name.
	/// </summary>
	public Dictionary<string, List<InvestmentTimeModifier>> investmentTimeModifiers { get; private set; }

	/// <summary>
	/// Base file name the current costCoefficients came from. PreInitialize compares it with the
	/// config to decide whether the table must be reloaded.
	/// </summary>
	public string costCoefficientsBaseFileName { get; private set; }
	/// <summary>
	/// Indexed by cost tier. Slots may be null where a batch failed to load or GetCostCoefficient
	/// padded the list, and they are computed on demand. PreInitialize does not clear this list, so
	/// it carries over between mode switches while the file name stays the same.
	/// </summary>
	public List<BigInteger> costCoefficients { get; private set; }

	/// <summary>
	/// Base that GetCostCoefficient raises to the tier's power when a coefficient has to be
	/// computed.
	/// </summary>
	public float investmentCostMultiplier { get; private set; }
	/// <summary>
	/// Upper bound on how many of one investment the player can own. Purchases are refused above
	/// it, and the cost and affordable-amount queries clamp to it.
	/// </summary>
	public int maxInvestmentAmount { get; private set; }

	#endregion // Properties

	#region Classes

	/// <summary>
	/// One temporary change to an investment's production interval. timePercent is applied as a
	/// percentage of the interval, and id lets RemoveInvestmentTimeModifier drop every entry that
	/// shares it.
	/// </summary>
	public class InvestmentTimeModifier
	{
		public string id;
		public float timePercent;
	}

	#endregion // Classes

	public InvestmentManager()
	{
		investmentConfigsByName = new Dictionary<string, InvestmentItemConfig>();
		investmentTimeModifiers = new Dictionary<string, List<InvestmentTimeModifier>>();
	}

	/// <summary>
	/// Rebuilds all config state. Default mode reads the "investments" config, user-event mode
	/// takes the active event template's config, and any other mode gets no config, so the
	/// coroutine stops. The yields spread the work across frames.
	/// </summary>
	public IEnumerator PreInitialize()
	{
		config = null;
		investmentConfigsByName.Clear();
		investmentTimeModifiers.Clear();
		investmentCostMultiplier = 0;
		maxInvestmentAmount = 0;

		GameManager gameManager = MonoBehaviourSingleton<GameManager>.instance;
		if (gameManager.gameMode == GameMode.Default)
		{
			ConfigManager configManager = MonoBehaviourSingleton<ConfigManager>.instance;
			config = configManager.GetConfig<InvestmentsConfig>("config", "investments", false);
		}
		else if (gameManager.gameMode == GameMode.UserEvent &&
				 MonoBehaviourSingleton<UserEventManager>.instance.HasActivatedEvent())
		{
			config = MonoBehaviourSingleton<UserEventManager>.instance.activatedTemplate.GetInvestmentsConfig();
		}
		else
		{
			Debug.LogWarning("Unable to load config, unsupported game mode: " + gameManager.gameMode, gameObject);
		}

		// When no config was loaded, this logs and ends, so the loop over config.investments
		// never sees null.
		if (config == null)
		{
			Debug.LogError("Unable to load investment config.");
			StopAllCoroutines();
			yield break;
		}
		yield return null;

		foreach (InvestmentItemConfig investmentConfig in config.investments)
		{
			investmentConfigsByName.Add(investmentConfig.name, investmentConfig);
			investmentTimeModifiers.Add(investmentConfig.name, new List<InvestmentTimeModifier>());

			if (investmentConfig.ranks == null)
			{
				Debug.LogError("No ranks defined for " + investmentConfig.name + ".");
			}
			else
			{
				// Starts at 0, so the first rank must also require more than 0 to pass. A failed
				// check is only logged and loading continues.
				int prevRequiredAmount = 0;
				foreach (InvestmentRankConfig rankConfig in investmentConfig.ranks)
				{
					if (rankConfig == null)
					{
						Debug.LogError(investmentConfig.name + " has an empty rank.");
					}
					else
					{
						// Required amounts must strictly increase, e.g. 10, 25, 50. GetCurrentRank
						// counts ranks in order and stops at the first unmet one, so an
						// out-of-order list gives the wrong rank.
						if (prevRequiredAmount >= rankConfig.requiredAmount)
						{
							Debug.LogError(investmentConfig.name + " has a previous required amount (" + prevRequiredAmount + ") larger the the current required amount (" + rankConfig.requiredAmount + ").");
						}
						prevRequiredAmount = rankConfig.requiredAmount;
					}
				}
			}
		}
		yield return null;

		// Coefficients are reloaded only when none are loaded yet or the configured file name has
		// changed. A mode switch that keeps the same file therefore keeps the cached list,
		// including any values computed since.
		if (costCoefficients == null ||
			costCoefficientsBaseFileName == null ||
			costCoefficientsBaseFileName != config.investmentCostCoefficientsFileName)
		{
            ConfigManager configManager = MonoBehaviourSingleton<ConfigManager>.instance;
            costCoefficientsBaseFileName = config.investmentCostCoefficientsFileName;

			// File count is the coefficient total divided by the per-file count, rounded up. For
			// example, 1000 coefficients at 250 per file gives 4 files, base_01 to base_04; a
			// single file is read straight from "config".
			int numFiles = Mathf.CeilToInt((float)config.investmentCostCoefficientsMax / config.investmentCostCoefficientsPerFile);
			if (numFiles > 1)
			{
				costCoefficients = new List<BigInteger>();
				for (int i = 1; i <= numFiles; ++i)
				{
                    // "D2" pads to two digits, so file 3 becomes "03".
                    string fileNumber = i.ToString("D2");
					String fileName = costCoefficientsBaseFileName + "_" + fileNumber;

					// Multi-file batches are read from a subfolder named after the base file. A
					// missing batch is logged and its entries are left null, so later coefficients
					// keep their index and the missing ones are calculated when asked for.
					List<BigInteger> batch = configManager.GetConfig<List<BigInteger>>("config/" + costCoefficientsBaseFileName, fileName, false);
					if (batch != null)
					{
						costCoefficients.AddRange(batch);
					}
					else
					{
						Debug.LogError("unable to load cost coefficient config file " + fileName);
						costCoefficients.AddRange(new BigInteger[config.investmentCostCoefficientsPerFile]);
					}

					yield return null;
				}
			}
			else
			{
				costCoefficients = configManager.GetConfig<List<BigInteger>>("config", costCoefficientsBaseFileName, false);
			}

			// Only the single-file path can leave this null, because the multi-file path always
			// builds a list. With no list, GetCostCoefficient returns 1 for every tier.
			if (costCoefficients == null)
			{
				Debug.LogError("unable to load cost coefficients.");
			}
		}

		investmentCostMultiplier = config.investmentCostMultiplier;
		maxInvestmentAmount = config.maxInvestmentAmount;

		SetDirty();
		yield return null;
	}

	/// <summary>
	/// Only marks the manager ready; all data comes from PreInitialize, which must have run first.
	/// A second call without Reset just logs a warning.
	/// </summary>
	public IEnumerator Initialize()
	{
		if (!initialized)
		{
			initialized = true;

			SetDirty();
			yield return null;
		}
		else
		{
			Debug.LogWarning("already initialized");
		}
	}

	/// <summary>
	/// Clears the flag and reruns Initialize without reloading anything, so the configs and
	/// coefficients stay as they are.
	/// </summary>
	public IEnumerator Reset()
	{
		initialized = false;
		yield return StartCoroutine(Initialize());
	}

	/// <summary>
	/// First half of a mode switch: this reloads config for the new mode, and SwitchMode afterwards
	/// sets the ready flag again.
	/// </summary>
	public IEnumerator PreSwitchMode()
	{
		initialized = false;
		yield return StartCoroutine(PreInitialize());
	}

	public IEnumerator SwitchMode()
	{
		yield return StartCoroutine(Initialize());
	}

	/// <summary>
	/// Returns null and logs an error when the name is unknown or the lookup is missing.
	/// </summary>
	public InvestmentItemConfig GetInvestmentConfig(string investmentName)
	{
		InvestmentItemConfig investmentConfig = null;
		if (investmentConfigsByName != null)
		{
			if (!investmentConfigsByName.TryGetValue(investmentName, out investmentConfig))
			{
				Debug.LogError("Cannot find investment config for " + investmentName + ".");
			}
		}
		else
		{
			Debug.LogError("InvestmentManager configs are null.");
		}
		
		return investmentConfig;
	}

	/// <summary>
	/// Creates the user's investment dictionary if it is missing, so callers can write into it.
	/// Returns null when there is no user model.
	/// </summary>
	public Dictionary<string, InvestmentModel> GetInvestments()
	{
		Dictionary<string, InvestmentModel> investments = null;

		UserModel userModel = MonoBehaviourSingleton<UserManager>.instance.GetUser(false);
		if (userModel != null)
		{
			if (userModel.investments == null)
			{
				userModel.investments = new Dictionary<string, InvestmentModel>();
			}
			investments = userModel.investments;
		}
		
		return investments;
	}

	/// <summary>
	/// A stored null value counts as missing, and with createIfEmpty a new model replaces it.
	/// Otherwise null is returned, which the getters below treat as 0.
	/// </summary>
	public InvestmentModel GetInvestment(string investmentName, bool createIfEmpty = false)
	{
		InvestmentModel investment = null;

		Dictionary<string, InvestmentModel> investments = GetInvestments();
		if (investments != null)
		{
			if (!investments.TryGetValue(investmentName, out investment) || investment == null)
			{
				if (createIfEmpty)
				{
					investment = new InvestmentModel();
					investments[investmentName] = investment;
				}
			}
		}

		return investment;
	}

	public int GetInvestmentAmount(string investmentName)
	{
		int investmentAmount = 0;

        InvestmentModel investment = GetInvestment(investmentName);
		if (investment != null)
		{
			investmentAmount = investment.amount;
		}

		return investmentAmount;
	}

	/// <summary>
	/// An entry is created only for a positive amount, so setting 0 on an investment the player
	/// never had leaves the dictionary untouched. An existing entry is overwritten with any value,
	/// including 0.
	/// </summary>
	public void SetInvestmentAmount(string investmentName, int amount)
	{
        InvestmentModel investment = GetInvestment(investmentName, amount > 0);
        if (investment != null)
		{
            investment.amount = amount;
		}
	}

    /// <summary>
    /// Always creates a missing entry, so the result is the new total; e.g. a delta of 3 on a
    /// missing investment returns 3.
    /// </summary>
    public int ModifyInvestmentAmount(string investmentName, int delta)
    {
        int investmentAmount = 0;

        InvestmentModel investment = GetInvestment(investmentName, true);
        if (investment != null)
        {
            investment.amount += delta;
            investmentAmount = investment.amount;
        }

        return investmentAmount;
    }

	public float GetInvestmentProductionTime(string investmentName)
	{
		float investmentProductionTime = 0;

		InvestmentModel investment = GetInvestment(investmentName);
		if (investment != null)
		{
			investmentProductionTime = investment.productionTime;
		}

		return investmentProductionTime;
	}

	/// <summary>
	/// Unlike ModifyInvestmentAmount, this never creates an entry. An investment without one is
	/// left alone and 0 is returned.
	/// </summary>
	public float ModifyInvestmentProductionTime(string investmentName, float delta)
	{
		float investmentProductionTime = 0.0f;

		InvestmentModel investment = MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestment(investmentName);
		if (investment != null)
		{
			investment.productionTime += delta;
			investmentProductionTime = investment.productionTime;
		}

		return investmentProductionTime;
	}

	/// <summary>
	/// Adds up the amount of every stored entry, including those at 0. After each purchase this
	/// total is sent to achievements.
	/// </summary>
	public int GetAllInvestmentsAmount()
	{
		int investmentAmount = 0;

		Dictionary<string, InvestmentModel> investments = GetInvestments();
		if (investments != null)
		{
			foreach (InvestmentModel investment in investments.Values)
			{
				investmentAmount += investment.amount;
			}
		}

		return investmentAmount;
	}

	/// <summary>
	/// Takes the count the cost stat says the player can afford, then clamps it so the owned total
	/// stays within maxInvestmentAmount. For example, max 100, owned 95 and affordable 10 gives 5.
	/// With no cost stat the affordable count is 0.
	/// </summary>
	public int GetMaxPurchasableInvestmentAmount(string investmentName)
	{
		int amount = 0;
		string statName = StatUtil.GetInvestmentCostStatName(investmentName);

		InvestmentCostStat costStat = MonoBehaviourSingleton<GameplayStatManager>.instance.GetGameplayStat(statName) as InvestmentCostStat;
		if (costStat != null)
		{
			amount = costStat.GetMaxPurchasableAmount();
		}
		int investmentAmount = GetInvestmentAmount(investmentName);
		if (investmentAmount + amount > maxInvestmentAmount)
		{
			amount = maxInvestmentAmount - investmentAmount;
		}

		return amount;
	}

	/// <summary>
	/// The requested amount is clamped to the room left under the max before it is priced. With no
	/// cost stat the cost is 0.
	/// </summary>
	public BigInteger GetInvestmentPurchaseCost(string investmentName, int amountToPurchase)
	{
		BigInteger cost = null;

		int investmentAmount = GetInvestmentAmount(investmentName);
		if (investmentAmount + amountToPurchase > maxInvestmentAmount)
		{
			amountToPurchase = maxInvestmentAmount - investmentAmount;
		}

		string statName = StatUtil.GetInvestmentCostStatName(investmentName);
		InvestmentCostStat costStat = MonoBehaviourSingleton<GameplayStatManager>.instance.GetGameplayStat(statName) as InvestmentCostStat;
		if (costStat != null)
		{
			cost = costStat.GetPurchaseCost(amountToPurchase);
		}
		else
		{
			cost = new BigInteger(0L);
		}

		return cost;
	}

	/// <summary>
	/// Every check returns false before any state changes. Only once the points are confirmed does
	/// it spend them, add the amount, record stats, tell the cost stat, notify listeners, save and
	/// report to achievements, in that order.
	/// </summary>
	public bool PurchaseInvestment(string investmentName, int amount)
	{
		UserModel userModel = MonoBehaviourSingleton<UserManager>.instance.GetUser(false);
		if (userModel == null)
		{
			Debug.LogError("user model is null.");
			return false;
		}

		InvestmentItemConfig investmentConfig = GetInvestmentConfig(investmentName);
		if (investmentConfig == null)
		{
			Debug.LogError("investment config for " + investmentName + " is null.");
			return false;
		}

		int investmentAmount = GetInvestmentAmount(investmentName);
		// This check runs before pricing, so the clamp inside GetInvestmentPurchaseCost never
		// shrinks the amount that is actually bought and charged.
		if (investmentAmount + amount > maxInvestmentAmount)
		{
			Debug.LogError("Buying " + amount + " " + investmentName + " will break the max of " + maxInvestmentAmount + ".");
			return false;
		}

		BigInteger cost = GetInvestmentPurchaseCost(investmentName, amount);
		if (!MonoBehaviourSingleton<ResourceManager>.instance.HasResourceAmount("Points", cost))
		{
			Debug.LogWarning("not enough points to purchase " + investmentName + ".");
			return false;
		}

		MonoBehaviourSingleton<ResourceManager>.instance.ModifyResource("Points", -cost, null);
		ModifyInvestmentAmount(investmentName, amount);

		MonoBehaviourSingleton<UserManager>.instance.ModifySavedStat("investment_count_all", amount);
		MonoBehaviourSingleton<UserManager>.instance.ModifySavedStat("investment_count_" + investmentName, amount);

		string costStatName = StatUtil.GetInvestmentCostStatName(investmentName);
		InvestmentCostStat costStat = MonoBehaviourSingleton<GameplayStatManager>.instance.GetGameplayStat(costStatName) as InvestmentCostStat;
		costStat.OnInvestmentPurchased();

		if (investmentPurchasedCallbacks != null)
		{
			investmentPurchasedCallbacks(investmentConfig, amount);
		}

		// The user is saved only after all changes from this purchase are applied.
		MonoBehaviourSingleton<SessionManager>.instance.SaveUser();
		MonoBehaviourSingleton<AchievementManager>.instance.NotifyInvestmentPurchased(GetAllInvestmentsAmount());

		SetDirty();
		return true;
	}

	/// <summary>
	/// Every loaded investment, owned or not.
	/// </summary>
	public List<string> GetAllInvestmentNames()
	{
		List<string> investmentNames = new List<string>(investmentConfigsByName.Keys);

		return investmentNames;
	}

	/// <summary>
	/// Only investments with a positive owned amount.
	/// </summary>
	public List<string> GetActiveInvestmentNames()
	{
		List<string> investmentNames = new List<string>();

		Dictionary<string, InvestmentModel> investments = GetInvestments();
		if (investments != null)
		{
			foreach (KeyValuePair<string, InvestmentModel> investmentPair in investments)
			{
				if (investmentPair.Value.amount > 0)
				{
					investmentNames.Add(investmentPair.Key);
				}
			}
		}

		return investmentNames;
	}

	/// <summary>
	/// Checks each loaded investment's prerequisites at call time, so the result grows as the
	/// player progresses.
	/// </summary>
	public List<InvestmentItemConfig> GetUnlockedInvestmentConfigs()
	{
		List<InvestmentItemConfig> unlockedConfigs = new List<InvestmentItemConfig>();
		foreach (InvestmentItemConfig investmentConfig in investmentConfigsByName.Values)
		{
			if (PrerequisiteHelper.CheckPrerequisites(investmentConfig.prereqs))
			{
				unlockedConfigs.Add(investmentConfig);
			}
		}

		return unlockedConfigs;
	}

	/// <summary>
	/// Keeps configs whose alignment is in the given list, so an empty list returns nothing.
	/// </summary>
	public List<InvestmentItemConfig> GetInvestmentConfigsByAlignment(List<string> alignmentNames)
	{
		List<InvestmentItemConfig> unlockedConfigs = new List<InvestmentItemConfig>();
		foreach (InvestmentItemConfig investmentConfig in investmentConfigsByName.Values)
		{
			if (alignmentNames.Contains(investmentConfig.alignment))
			{
				unlockedConfigs.Add(investmentConfig);
			}
		}

		return unlockedConfigs;
	}

	/// <summary>
	/// Returns a tier's coefficient. When the slot is missing or null it computes multiplier^tier
	/// and stores it for next time. For example, with 5 entries and tier 7, slots 5 and 6 are
	/// padded with null and the value goes in slot 7. A negative tier or missing data gives 1.
	/// </summary>
	public BigInteger GetCostCoefficient(int costTier)
    {
        BigInteger costCoefficient = null;
        if (costTier >= 0)
        {
            if (costCoefficients != null)
            {
                int numCoefficients = costCoefficients.Count;
                if (costTier < numCoefficients)
                {
                    costCoefficient = costCoefficients[costTier];
                }
                if (costCoefficient == null)
                {
                    Debug.LogWarning("cost tier " + costTier + " not found, manually calculating... (this is super inefficient).");
                    costCoefficient = Alvedex.MathBigInteger.Pow(investmentCostMultiplier, costTier);
                    if (costTier >= numCoefficients)
                    {
                        for (int i = numCoefficients; i < costTier; ++i)
                        {
                            costCoefficients.Add(null);
                        }
                        costCoefficients.Add(costCoefficient);
                    }
                    else
                    {
                        costCoefficients[costTier] = costCoefficient;
                    }
                }
            }
            else
            {
                Debug.LogError("cost coefficient data is null.");
                costCoefficient = new BigInteger(1L);
            }
        }
        else
        {
            Debug.LogError("costTier was negative");
            costCoefficient = new BigInteger(1L);
        }

        return costCoefficient;
    }

	/// <summary>
	/// Modifiers are appended, never replaced, so adding the same id twice applies it twice until
	/// it is removed.
	/// </summary>
	public void AddInvestmentTimeModifier(string investmentName, string id, float timePercent)
	{
		if (!investmentTimeModifiers.ContainsKey(investmentName))
		{
			Debug.LogError("Unable to modify investment speed, " + investmentName + " is not a valid investment.");
			return;
		}

		if (investmentTimeModifiers[investmentName] == null)
		{
			investmentTimeModifiers[investmentName] = new List<InvestmentTimeModifier>();
		}

		InvestmentTimeModifier investmentTimeModifier = new InvestmentTimeModifier();
		investmentTimeModifier.id = id;
		investmentTimeModifier.timePercent = timePercent;

		investmentTimeModifiers[investmentName].Add(investmentTimeModifier);

		SetDirty();
	}

	/// <summary>
	/// Removes every modifier with the given id. Unknown investment names are ignored.
	/// </summary>
	public void RemoveInvestmentTimeModifier(string investmentName, string id)
	{
		if (!investmentTimeModifiers.ContainsKey(investmentName) || investmentTimeModifiers[investmentName] == null)
		{
			return;
		}

		investmentTimeModifiers[investmentName].RemoveAll((InvestmentTimeModifier timeMod)=>{ return timeMod.id == id; });
		
		SetDirty();
	}

	/// <summary>
	/// Starts from the config's base time and compounds each percentage in turn: first every rank
	/// whose required amount is owned, then every time modifier. For example, base 10 with a
	/// reached rank of -20 gives 8, and a -50 modifier then gives 4. Each rank is checked on its
	/// own; the loop does not stop at the first unmet one.
	/// </summary>
	public float GetProductionInterval(InvestmentItemConfig investmentConfig)
	{
		float interval = investmentConfig.time;
		if (investmentConfig.ranks != null)
		{
			int investmentAmount = MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentAmount(investmentConfig.name);
			for (int rank = 0; rank < investmentConfig.ranks.Count; ++rank)
			{
				InvestmentRankConfig rankConfig = investmentConfig.ranks[rank];
				if (investmentAmount >= rankConfig.requiredAmount)
				{
					if (!Mathf.Approximately(0.0f, rankConfig.timePercent))
					{
						interval += interval * (rankConfig.timePercent / 100.0f);
					}
				}
			}
		}

		if (investmentTimeModifiers.ContainsKey(investmentConfig.name))
		{
			List<InvestmentTimeModifier> timeModifiers = investmentTimeModifiers[investmentConfig.name];
			if (timeModifiers != null)
			{
				foreach (InvestmentTimeModifier timeModifier in timeModifiers)
				{
					interval += interval * (timeModifier.timePercent / 100.0f);
				}
			}
		}
		
		return interval;
	}

	/// <summary>
	/// Counts ranks in order until the first whose required amount is not owned; e.g. required 10,
	/// 25, 50 with 30 owned gives 2. An investment with no ranks returns 0.
	/// </summary>
	public int GetCurrentRank(InvestmentItemConfig investmentConfig)
	{
		int rank = 0;

		if (investmentConfig.ranks != null)
		{
			int investmentAmount = MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentAmount(investmentConfig.name);

			for (int i = 0; i < investmentConfig.ranks.Count; ++i)
			{
				InvestmentRankConfig rankConfig = investmentConfig.ranks[i];
				if (investmentAmount < rankConfig.requiredAmount)
				{
					break;
				}
				rank++;
			}
		}

		return rank;
	}

	public int GetCurrentRank(string investmentName)
	{
		return GetCurrentRank(GetInvestmentConfig(investmentName));
	}

	/// <summary>
	/// Equal to the rank count, which is the highest value GetCurrentRank can return.
	/// </summary>
	public int GetMaxRank(InvestmentItemConfig investmentConfig)
	{
		int maxRank = 0;

		if (investmentConfig.ranks != null)
		{
			maxRank = investmentConfig.ranks.Count;
		}

		return maxRank;
	}

	/// <summary>
	/// Rank numbers start at 1 and map to ranks[rank - 1]. A rank above the count clamps to the
	/// last one, and 0 or below returns 0. The bonus and time lookups below use the same mapping.
	/// </summary>
	public int GetRequiredAmountForRank(InvestmentItemConfig investmentConfig, int investmentRank)
	{
		int requiredAmount = 0;
		if (investmentRank > 0 && investmentConfig.ranks != null)
		{
			investmentRank = Mathf.Min(investmentRank, investmentConfig.ranks.Count);
			requiredAmount = investmentConfig.ranks[investmentRank - 1].requiredAmount;
		}

		return requiredAmount;
	}

	public float GetBonusPercentForRank(InvestmentItemConfig investmentConfig, int investmentRank)
	{
		float bonusPercent = 0.0f;
		if (investmentRank > 0 && investmentConfig.ranks != null)
		{
			investmentRank = Mathf.Min(investmentRank, investmentConfig.ranks.Count);
			bonusPercent = investmentConfig.ranks[investmentRank - 1].bonusPercent;
		}

		return bonusPercent;
	}

	public float GetTimePercentForRank(InvestmentItemConfig investmentConfig, int investmentRank)
	{
		float timePercent = 0.0f;
		if (investmentRank > 0 && investmentConfig.ranks != null)
		{
			investmentRank = Mathf.Min(investmentRank, investmentConfig.ranks.Count);
			timePercent = investmentConfig.ranks[investmentRank - 1].timePercent;
		}

		return timePercent;
	}

	public string GetLocalizedName(string investmentName)
	{
		return MonoBehaviourSingleton<LocalizationManager>.instance.GetText(investmentName + "_name", null);
	}

	/// <summary>
	/// The config argument is not used; every investment shares one title.
	/// </summary>
	public string GetLocalizedRankUpTitle(InvestmentItemConfig investmentConfig)
	{
		string rankUpTitle = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("toaster_title_lobby_rank_up", null);

		return rankUpTitle;
	}

	/// <summary>
	/// Describes the current rank's reward. It uses the bonus-percent message when the bonus is
	/// positive and the speed message otherwise.
	/// </summary>
	public string GetLocalizedRankUpDescription(InvestmentItemConfig investmentConfig)
	{
		int investmentRank = GetCurrentRank(investmentConfig);
		float bonusPercent = GetBonusPercentForRank(investmentConfig, investmentRank);
		float timePercent = GetTimePercentForRank(investmentConfig, investmentRank);

		String localizationTag = String.Empty;
		Dictionary<String, String> tokens = new Dictionary<String, String>();
		tokens.Add("investmentName", GetLocalizedName(investmentConfig.name));

		if (bonusPercent > 0.0f)
		{
			localizationTag = "investment_rank_up_bonus_percent";
			tokens.Add("bonusPercent", bonusPercent.ToString("#,##0.##"));
		}
		else
		{
			// Turns a time change into a speed factor: a timePercent of -50 halves the interval,
			// so speed is 100 / 50 = 2. It is shown with at most two decimals.
			float speed = 100.0f / (100.0f + timePercent);
			localizationTag = "investment_rank_up_speed";
			tokens.Add("speed", speed.ToString("#,##0.##"));
		}

		string rankUpDesc = MonoBehaviourSingleton<LocalizationManager>.instance.GetText(localizationTag, tokens);

		return rankUpDesc;
	}
}
