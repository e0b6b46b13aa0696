using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Alvedex;

/// <summary>
/// A MonoBehaviour singleton managing upgrade configurations.
/// </summary>
public class UpgradeManager : MonoBehaviourSingleton<UpgradeManager>
{
    /// <summary>
    /// Not set anywhere here; when true, purchasable upgrades skip their prerequisite checks.
    /// </summary>
    private bool m_adminUnlockAllUpgrades;

    /// <summary>
    /// A delegate that is triggered when an upgrade is purchased.
    /// </summary>
    /// <param name="config">Can be used to specify the purchased upgrade's config.</param>
    public delegate void UpgradeItemConfigDelegate(UpgradeItemConfig config);
    /// <summary>
    /// Raised after every purchase attempt that passes the checks, even when applying the upgrade
    /// failed.
    /// </summary>
    public event UpgradeItemConfigDelegate upgradePurchasedCallbacks;

    /// <summary>
    /// Indicates whether the UpgradeManager is initialized or not.
    /// </summary>
    public bool initialized { get; private set; }

    /// <summary>
    /// The game's upgrades config.
    /// </summary>
    public UpgradesConfig config { get; private set; }

    /// <summary>
    /// A list of configs for each upgrade.
    /// </summary>
    public List<UpgradeItemConfig> upgradeItemConfigs { get; private set; } = new List<UpgradeItemConfig>();

    /// <summary>
    /// A dictionary of configs keyed by the upgrade's scriptable name value.
    /// </summary>
    public Dictionary<string, UpgradeItemConfig> upgradeItemConfigsByName { get; private set; } = new Dictionary<string, UpgradeItemConfig>();

    /// <summary>
    /// An array of strings of all upgrades that have been added thus far.
    /// </summary>
    public List<string> appliedUpgrades { get; private set; } = new List<string>();

    /// <summary>
    /// A collection of effect objects created from upgrades.
    /// </summary>
    public Dictionary<string, BaseEffect> appliedEffects { get; private set; } = new Dictionary<string, BaseEffect>();

    /// <summary>
    /// Starts pre-initializing the UpgradeManager.
    /// </summary>
    /// <returns>An object that can be used to control the IEnumerator.</returns>
    public IEnumerator PreInitialize()
    {
        // Initialize upgrade configs.
        config = null;
        // The lists are cleared before loading, so a failed load leaves them empty rather than
        // stale.
        upgradeItemConfigs.Clear();
        upgradeItemConfigsByName.Clear();

        if (GameManager.instance.gameMode == GameMode.Default)
        {
            // Default mode reads the shared upgrades config; event mode takes it from the
            // activated event template.
            config = ConfigManager.instance.GetConfig<UpgradesConfig>("config", "upgrades");
        }
        else if (GameManager.instance.gameMode == GameMode.UserEvent && MonoBehaviourSingleton<UserEventManager>.instance.HasActivatedEvent())
        {
            config = MonoBehaviourSingleton<UserEventManager>.instance.activatedTemplate.GetUpgradesConfig();
        }
        else
        {
            Debug.LogWarning("Unable to load config, unsupported game mode: " + GameManager.instance.gameMode, gameObject);
        }

        if (config == null)
        {
            Debug.LogError("Unable to load upgrade config.");
            // Stops the manager's other coroutines, and this one ends here too, so a null config
            // never reaches the loop below.
            StopAllCoroutines();
            yield break;
        }

        // Delay 1 frame.
        yield return null;

        // Initialize individual upgrade configs.
        foreach (string configFileName in config.upgrades)
        {
            // Each name in config.upgrades names a file holding a list of upgrade items; a missing
            // file is logged and skipped.
            List<UpgradeItemConfig> configItems = ConfigManager.instance.GetConfig<List<UpgradeItemConfig>>("config/upgrades", configFileName);
            if (configItems == null)
            {
                Debug.LogError("unable to load upgrade config file " + configFileName + ".");
                continue;
            }
            foreach (UpgradeItemConfig configItem in configItems)
            {
                upgradeItemConfigs.Add(configItem);
                // Upgrade names must be unique across every file, or Add throws.
                upgradeItemConfigsByName.Add(configItem.name, configItem);
            }
        }

        SetDirty();
        yield return null;
    }

    /// <summary>
    /// Starts initializing the UpgradeManager.
    /// </summary>
    /// <returns>An object that can be used to control the IEnumerator.</returns>
    public IEnumerator Initialize()
    {
        // Check whether initialized is already initialized.
        if (!initialized)
        {
            // Add fast-forward upgrades.
            Dictionary<string, int> upgrades = GetUpgrades();
            // The saved value is the purchase time, so only values above zero are applied again on
            // load.
            if (upgrades != null)
            {
                foreach (KeyValuePair<string, int> upgrade in upgrades)
                {
                    if (upgrade.Value > 0)
                    {
                        // Goes through ApplyUpgrade directly, so no cost is charged and no
                        // purchase stat is counted.
                        ApplyUpgrade(upgrade.Key);
                    }
                }
            }

            initialized = true;
            SetDirty();

            // Delay 1 frame.
            yield return null;
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is already initialized.");
        }
    }

    /// <summary>
    /// Starts resetting the UpgradeManager.
    /// </summary>
    /// <returns>An object that can be used to control the IEnumerator.</returns>
    public IEnumerator Reset()
    {
        initialized = false;
        // Effects are removed before Initialize applies the saved upgrades again, so nothing is
        // applied twice.
        ResetAppliedUpgrades();

        yield return StartCoroutine(Initialize());
    }

    /// <summary>
    /// Pre-switch game mode to the specified value.
    /// </summary>
    public IEnumerator PreSwitchMode()
    {
        initialized = false;
        // Effects are removed before the configs for the new mode are loaded.
        ResetAppliedUpgrades();

        yield return StartCoroutine(PreInitialize());
    }

    /// <summary>
    /// Switch game mode to the specified value.
    /// </summary>
    public IEnumerator SwitchMode()
    {
        yield return StartCoroutine(Initialize());
    }

    /// <summary>
    /// Gets the upgrade config for the specified upgrade.
    /// </summary>
    /// <returns>The upgrade config for the specified upgrade.</returns>
    public UpgradeItemConfig GetUpgradeItemConfig(string upgradeName)
    {
        if (upgradeItemConfigsByName == null)
        {
            Debug.LogError("config map is null.");
            return null;
        }

        if (!upgradeItemConfigsByName.ContainsKey(upgradeName))
        {
            Debug.LogWarning("config map does not contain " + upgradeName + ".");
            return null;
        }

        return upgradeItemConfigsByName[upgradeName];
    }

    /// <summary>
    /// Gets the upgrades dictionary from the user model.
    /// </summary>
    /// <returns>The upgrades dictionary from the user model.</returns>
    public Dictionary<string, int> GetUpgrades()
    {
        Dictionary<string, int> upgrades = null;

        UserModel user = UserManager.instance.GetUser();
        if (user != null)
        {
            if (user.upgrades == null)
            {
                // A missing upgrades map is created on the user model itself, so later writes
                // persist in it.
                user.upgrades = new Dictionary<string, int>();
            }
            upgrades = user.upgrades;
        }

        return upgrades;
    }

    /// <summary>
    /// Indicates whether upgrades may all be purchased at once.
    /// </summary>
    public bool AllowBuyAllUpgrades()
    {
        bool allow = false;
        if (config != null)
        {
            BigInteger candidateAllMax = UserManager.instance.GetSavedStatAllMaxValue("candidate_elected");
            // Buying all upgrades unlocks once the best saved candidate_elected value reaches
            // buyAllUnlockLevel.
            if (candidateAllMax >= config.buyAllUnlockLevel)
            {
                allow = true;
            }
        }
        return allow;
    }

    /// <summary>
    /// Gets the current count of upgrades from the user model.
    /// </summary>
    /// <returns>The current count of upgrades from the user model.</returns>
    public int GetCurrentUpgradesCount()
    {
        int count = 0;
        Dictionary<string, int> upgrades = GetUpgrades();
        if (upgrades != null)
        {
            // Counts every saved entry, including those whose time is zero.
            count = upgrades.Count;
        }
        return count;
    }

    /// <summary>
    /// Gets the time when the specified upgrade was created.
    /// </summary>
    /// <returns>The time when the specified upgrade was created.</returns>
    public int GetUpgradeCreatedAt(string upgradeName)
    {
        int createdAt = 0;
        Dictionary<string, int> upgrades = GetUpgrades();
        if (upgrades != null)
        {
            // An unknown upgrade leaves createdAt at 0, which counts as not purchased.
            upgrades.TryGetValue(upgradeName, out createdAt);
        }
        return createdAt;
    }

    /// <summary>
    /// Sets the time when the specified upgrade was created.
    /// </summary>
    public void SetUpgradeCreatedAt(string upgradeName, int createdAt)
    {
        Dictionary<string, int> upgrades = GetUpgrades();
        if (upgrades != null)
        {
            upgrades[upgradeName] = createdAt;
            SetDirty();
        }
    }

    /// <summary>
    /// Checks whether the specified upgrade has been purchased.
    /// </summary>
    /// <returns>True if the specified upgrade has been purchased, false otherwise.</returns>
    public bool HasCompletedUpgrade(string upgradeName)
    {
        return GetUpgradeCreatedAt(upgradeName) > 0;
    }

    /// <summary>
    /// Gets a list of upgrade configs available to be purchased.
    /// </summary>
    /// <returns>A list of upgrade configs available to be purchased.</returns>
    public List<UpgradeItemConfig> GetPurchasableUpgradeItemConfigs()
    {
        if (upgradeItemConfigs == null)
        {
            Debug.LogError("UpgradeManager GetPurchasableUpgradeItemConfigs config is null.");
            return null;
        }

        List <UpgradeItemConfig> purchasableConfigs = new List<UpgradeItemConfig>();
        foreach (UpgradeItemConfig config in upgradeItemConfigs)
        {
            // Items without an effect type or cost never show as purchasable, and neither do
            // completed ones.
            if (config.effectType != null && config.cost != null && !HasCompletedUpgrade(config.name))
            {
                if (!m_adminUnlockAllUpgrades && !PrerequisiteHelper.CheckPrerequisites(config.prereqs))
                {
                    continue;
                }
                purchasableConfigs.Add(config);
            }
        }
        return purchasableConfigs;
    }

    /// <summary>
    /// Purchases the specified upgrade.
    /// </summary>
    /// <returns>True if the purchase succeeds, false otherwise.</returns>
    public bool PurchaseUpgrade(string upgradeName)
    {
        // get user model
        UserModel user = UserManager.instance.GetUser();
        if (user == null)
        {
            Debug.LogError("user model is null.");
            return false;
        }

        // check if upgrade is already applied
        if (appliedUpgrades.Contains(upgradeName))
        {
            Debug.LogError("upgrade " + upgradeName + " already purchased.");
            return false;
        }

        // find upgrade config
        UpgradeItemConfig upgradeConfig = GetUpgradeItemConfig(upgradeName);
        if (upgradeConfig == null)
        {
            Debug.LogError("upgrade config for " + upgradeName + " is null.");
            return false;
        }

        // check resource amounts
        if (!ResourceManager.instance.HasResourceAmounts(upgradeConfig.cost))
        {
            Debug.LogError("not enough resources for " + upgradeName + ".");
            return false;
        }

        // deduct resources
        bool purchaseSuccess = ApplyUpgrade(upgradeConfig);

        if (purchaseSuccess)
        {
            UserManager.instance.ModifySavedStat("upgrades_purchased", 1);
            // Cost is deducted only after the effect applies.
            ResourceManager.instance.ModifyResources(upgradeConfig.cost, null, true);
            // The server time becomes the creation time, which marks the upgrade as completed.
            SetUpgradeCreatedAt(upgradeName, TimeManager.instance.serverTime);
        }

        // trigger callbacks
        if (upgradePurchasedCallbacks != null)
        {
            upgradePurchasedCallbacks(upgradeConfig);
        }

        // save user model
        SessionManager.instance.SaveUser();
        // Saving happens before the achievement check, and the check receives the number of saved
        // upgrades.
        AchievementManager.instance.NotifyUpgradePurchased(GetCurrentUpgradesCount());

        // set dirty
        SetDirty();

        // Returns true even when ApplyUpgrade failed, once the earlier checks have passed.
        return true;
    }

    /// <summary>
    /// Adds an upgrade.
    /// </summary>
    /// <returns>True if the upgrade is added, false otherwise.</returns>
    private bool ApplyUpgrade(string upgradeName)
    {
        UpgradeItemConfig config = GetUpgradeItemConfig(upgradeName);
        if (config == null)
        {
            Debug.LogError("upgrade config for " + upgradeName + " is null.");
            return false;
        }

        return ApplyUpgrade(config);
    }

    /// <summary>
    /// Adds an upgrade.
    /// </summary>
    /// <returns>True if the upgrade is added, false otherwise.</returns>
    private bool ApplyUpgrade(UpgradeItemConfig upgradeConfig)
    {
        bool success = false;
        if (upgradeConfig != null)
        {
            appliedUpgrades.Add(upgradeConfig.name);
            // Example: upgrade "A" with effect type "B" gets the key "Upgrade-A-B".
            string effectKey = "Upgrade-" + upgradeConfig.name + "-" + upgradeConfig.effectType;
            BaseEffect appliedEffect = EffectManager.instance.ApplyEffect(upgradeConfig.effectType, upgradeConfig.effectOptions, effectKey);
            if (appliedEffect != null)
            {
                // Adding the same upgrade name twice throws here, so appliedUpgrades must be
                // cleared first.
                appliedEffects.Add(upgradeConfig.name, appliedEffect);
            }
            // Counts as success even when no effect object was created.
            success = true;
        }
        else
        {
            Debug.LogError("upgrade config is null.");
        }
        return success;
    }

    /// <summary>
    /// Removes purchased upgrades effects, triggered when the game switches back to default mode.
    /// </summary>
    private void ResetAppliedUpgrades()
    {
        // clear applied upgrades
        appliedUpgrades.Clear();

        // remove applied upgrade effects
        foreach (KeyValuePair<string, BaseEffect> appliedEffect in appliedEffects)
        {
            if (appliedEffect.Value != null)
            {
                // Effects are removed one by one before the map is cleared; null entries are
                // skipped.
                EffectManager.instance.RemoveEffect(appliedEffect.Value);
            }
        }
        appliedEffects.Clear();

        // kill all existing notification coroutines
        if (UpgradeNotificationProcess.instance)
        {
            // Stops pending upgrade notifications so they don't refer to upgrades that have been
            // removed.
            UpgradeNotificationProcess.instance.Reset();
        }
    }
}
