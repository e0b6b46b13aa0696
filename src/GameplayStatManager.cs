/*
 * Keeps the game's named gameplay stats in one dictionary, fills it from the game, investment and
 * spell configs, ticks every stat each frame and tells listeners when a stat changes. Initialize
 * registers fixed stats, plus one cost and one bonus stat per investment config and one duration
 * and one cooldown stat per spell config. A config that is null is skipped with a warning. Reset
 * and SwitchMode clear the dictionary and the initialized flag before rerunning Initialize,
 * because Initialize does nothing once it has run. Each mutation looks the stat up by name,
 * changes it, then raises statChangedCallbacks with that name.
 */
using System.Collections;
using System.Collections.Generic;
using Alvedex;
using UnityEngine;

public class GameplayStatManager : MonoBehaviourSingleton<GameplayStatManager>
{
    /// <summary>
    /// Listeners get only the name of the changed stat and read the new value back through
    /// GetGameplayStatValue or GetGameplayStat.
    /// </summary>
    public delegate void StatNameDelegeate(string statName);
    public event StatNameDelegeate statChangedCallbacks;
    
    /// <summary>
    /// Becomes true only at the end of Initialize, so Update and LateUpdate tick nothing until
    /// every stat has been added.
    /// </summary>
    public bool initialized { get; private set;  }
    /// <summary>
    /// Keyed by each stat's statName, so names must be unique across all registered stats.
    /// </summary>
    public Dictionary<string, GameplayStat> gameplayStats { get; private set; }

    public GameplayStatManager()
    {
        // Created here rather than in Initialize, so lookups before initialization return null or
        // zero instead of throwing.
        gameplayStats = new Dictionary<string, GameplayStat>();
    }

    public IEnumerator PreInitialize()
    {
        yield return null;
    }

    public IEnumerator Initialize()
    {
        if (!initialized)
        {
            // The game config supplies the base click bonus, while staffers and staffer_bonus
            // always start at zero.
            GameConfig gameConfig = GameManager.GetConfig();
            if (gameConfig != null)
            {
                AddGameplayStat(new ClickBonusStat("click_bonus", gameConfig.baseClickBonus));
                AddGameplayStat(new GameplayStat("staffers", new BigInteger(0)));
                AddGameplayStat(new StafferBonusStat("staffer_bonus", new BigInteger(0)));
            }
            else
            {
                Debug.LogWarning("Game config is not set.");
            }

            // Depends on InvestmentManager and SpellManager having their configs loaded already;
            // if they are null, those stats are simply not registered.
            InvestmentsConfig investmentsConfig = MonoBehaviourSingleton<InvestmentManager>.instance.config;
            if (investmentsConfig != null)
            {
                MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStat(new GameplayStat("investment_bonus_from_prestige_percent", investmentsConfig.baseInvestmentBonusFromPrestigePercent));
            }
            else
            {
                Debug.LogWarning("Investments config not found.");
            }
            
            Dictionary<string, InvestmentItemConfig> investmentConfigs = MonoBehaviourSingleton<InvestmentManager>.instance.investmentConfigsByName;
            if (investmentConfigs != null)
            {
                // Each investment yields two stats, so three investment configs add six entries,
                // named through StatUtil.
                foreach (InvestmentItemConfig investmentConfig in investmentConfigs.Values)
                {
                    string costStatName = StatUtil.GetInvestmentCostStatName(investmentConfig.name);
                    // AddGameplayStat uses Dictionary.Add, which throws ArgumentException on a
                    // duplicate key, so two configs mapping to the same stat name would stop
                    // Initialize partway with the flag still false.
                    MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStat(new InvestmentCostStat(investmentConfig, costStatName, investmentConfig.cost));
                
                    string bonusStatName = StatUtil.GetInvestmentBonusStatName(investmentConfig.name);
                    MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStat(new InvestmentBonusStat(investmentConfig, bonusStatName, investmentConfig.bonus));
                }
            }
            else
            {
                Debug.LogWarning("Investment configs not found.");
            }

            Dictionary<string, SpellConfig> spellConfigs = MonoBehaviourSingleton<SpellManager>.instance.spellConfigsByName;
            if (spellConfigs != null)
            {
                foreach (SpellConfig currConfig in spellConfigs.Values)
                {
                    string durationStatName = StatUtil.GetSpellDurationStatName(currConfig.name);
                    // Spell duration and cooldown are wrapped in BigInteger so they use the same
                    // stat arithmetic as every other stat.
                    MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStat(new SpellDurationStat(currConfig.name, durationStatName, new BigInteger(currConfig.duration)));
                    
                    string cooldownStatName = StatUtil.GetSpellCooldownStatName(currConfig.name);
                    MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStat(new SpellCooldownStat(currConfig.name, cooldownStatName, new BigInteger(currConfig.cooldown)));
                }
            }
            else
            {
                Debug.LogWarning("Spell configs not found.");
            }

            // The election stats are registered whether or not any config was found.
            MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStat(new ElectionFundsStat("election_funds"));
            MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStat(new ElectionGoalStat("election_goal"));

            initialized = true;

            yield return null;
        }
        else
        {
            // A repeat call only warns and leaves the stats untouched; use Reset or SwitchMode to
            // rebuild.
            Debug.LogWarning(GetType().Name + " is already initialized.");
        }
    }
    
    public IEnumerator Reset()
    {
        // Clearing the flag first is what lets Initialize run again; every modifier added to the
        // old stats is dropped with them, and listeners get one change event per re-added stat.
        initialized = false;
        gameplayStats.Clear();
        yield return StartCoroutine(Initialize());
    }
    
    public IEnumerator SwitchMode()
    {
        initialized = false;
        gameplayStats.Clear();
        yield return StartCoroutine(Initialize());
    }

    void Update()
    {
        // Stats tick only while GameManager reports ready, which also pauses them during loading.
        if (initialized && GameManager.IsReady())
        {
            foreach (GameplayStat stat in gameplayStats.Values)
            {
                stat.Update();
            }
        }
    }

    void LateUpdate()
    {
        if (initialized && GameManager.IsReady())
        {
            foreach (GameplayStat stat in gameplayStats.Values)
            {
                stat.LateUpdate();
            }
        }
    }
    
    void BroadcastGameplayStatChange(string statName)
    {
        // With no subscribers the event is null, so broadcasting is then a no-op.
        if (statChangedCallbacks != null)
        {
            statChangedCallbacks(statName);
        }
    }

    /*
     * Utility
     */
    public GameplayStat GetGameplayStat(string statName)
    {
        // An unknown name gives null, so callers must check the result or call HasGameplayStat
        // first.
        return gameplayStats.ContainsKey(statName) ? gameplayStats[statName] : null;
    }
    
    public BigInteger GetGameplayStatValue(string statName)
    {
        // An unknown name gives zero, which cannot be told apart from a stat whose value is zero.
        return gameplayStats.ContainsKey(statName) ? gameplayStats[statName].statValue : new BigInteger(0);
    }

    public bool HasGameplayStat(string statName)
    {
        return gameplayStats.ContainsKey(statName);
    }
    
    public void AddGameplayStat(GameplayStat stat)
    {
        // A null stat is logged and dropped without any broadcast.
        if (stat == null)
        {
            Debug.LogError("gameplay stat is null.");
            return;
        }
        
        gameplayStats.Add(stat.statName, stat);
        BroadcastGameplayStatChange(stat.statName);
    }

    public void ModifyGameplayStatBase(string statName, BigInteger delta)
    {
        // An unregistered name only logs a warning; no change is made and nothing is broadcast.
        if (!gameplayStats.ContainsKey(statName))
        {
            Debug.LogWarning(statName + " is not a registered gameplay stat.");
            return;
        }
        
        // The delta is added to the stat's base, and listeners hear of it only afterwards, so they
        // see the new value.
        gameplayStats[statName].ModifyBase(delta);
        BroadcastGameplayStatChange(statName);
    }
    
    public void AddGameplayStatMultiplier(string statName, GameplayStatModifier mod)
    {
        if (!gameplayStats.ContainsKey(statName))
        {
            Debug.LogWarning(statName + " is not a registered gameplay stat.");
            return;
        }
        
        gameplayStats[statName].AddMultiplier(mod);
        BroadcastGameplayStatChange(statName);
    }
    
    public void RemoveGameplayStatMultipliersWithId(string statName, string id)
    {
        if (!gameplayStats.ContainsKey(statName))
        {
            Debug.LogWarning(statName + " is not a registered gameplay stat.");
            return;
        }
        
        // Every multiplier carrying this id is removed, not just the first one.
        gameplayStats[statName].RemoveMultipliersWithId(id);
        BroadcastGameplayStatChange(statName);
    }
    
    public void AddGameplayStatAdditive(string statName, GameplayStatModifier mod)
    {
        if (!gameplayStats.ContainsKey(statName))
        {
            Debug.LogWarning(statName + " is not a registered gameplay stat.");
            return;
        }
        
        gameplayStats[statName].AddAdditive(mod);
        BroadcastGameplayStatChange(statName);
    }
    
    public void RemoveGameplayStatAdditiveWithId(string statName, string id)
    {
        if (!gameplayStats.ContainsKey(statName))
        {
            Debug.LogWarning(statName + " is not a registered gameplay stat.");
            return;
        }
        
        gameplayStats[statName].RemoveAdditivesWithId(id);
        BroadcastGameplayStatChange(statName);
    }
    
    /*
     * Convenience
     */
    public BigInteger GetClickBonus()
    {
        // Before Initialize, or after a failed one, this gives zero.
        return GetGameplayStatValue("click_bonus");
    }
    
    public BigInteger GetStafferBonus()
    {
        return GetGameplayStatValue("staffer_bonus");
    }
}
