/*
 * Keeps spell definitions by name and casts a spell by stamping the current server time into the
 * user's saved spell model. It mirrors each running spell as effects applied through
 * EffectManager. appliedEffects holds those effect lists per spell name so they can be removed
 * later. Once initialized, Update removes expired spells every frame and mutes the active-spell
 * audio when nothing is applied. Initialize re-applies effects for spells still running from saved
 * data, so Reset and PreSwitchMode clear all applied effects before it runs again.
 */
using Alvedex;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine;

public class SpellManager : MonoBehaviourSingleton<SpellManager>
{
    #region Public Properties
    public bool initialized { get; private set; }
    public Dictionary<string, SpellConfig>              spellConfigsByName  { get; private set; }
    /// <summary>
    /// Holds one entry per spell whose effects are applied; Dictionary.Add in ApplySpellEffects
    /// throws if the name is already present, so a spell's effects must be removed before it is
    /// applied again.
    /// </summary>
    public Dictionary<string, List<BaseEffect>>         appliedEffects      { get; private set; }
    #endregion

    #region Private Variables
    [SerializeField]
    private AudioSource m_spellActiveSource;
    #endregion

    #region Public Methods
    public SpellManager() : base()
    {
        spellConfigsByName = new Dictionary<string, SpellConfig>();
        appliedEffects = new Dictionary<string, List<BaseEffect>>();
    }

    public IEnumerator PreInitialize()
    {
        spellConfigsByName.Clear();

        var spellConfigs = ConfigManager.instance.GetConfig<List<SpellConfig>>("config", "spells");
		if (spellConfigs == null)
		{
            Debug.LogError("Unable to load spell config.");
            StopAllCoroutines();
            yield return null;
        }
        yield return null;

        // Spell names must be unique, since Dictionary.Add throws on a repeated name.
        foreach(var currConfig in spellConfigs)
        {
            spellConfigsByName.Add(currConfig.name, currConfig);
        }

        SetDirty();

        yield return null;
    }

    public IEnumerator Initialize()
    {
        // The flag keeps a second run from applying saved spells twice; Reset and PreSwitchMode
        // clear both the flag and the applied effects first.
        if (!initialized)
        {
            var spellModels = GetSpellModels();
            if (spellModels != null)
            {
                foreach (var spellName in spellModels.Keys)
                {
                    // Only spells with time left get their effects back, and their remaining time
                    // still counts from the saved castTime.
                    if (GetSpellTimeRemaining(spellName) > 0)
                    {
                        ApplySpellEffects(spellName);
                    }
                }
            }

            initialized = true;

            SetDirty();

            yield return null;
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is already initialized.");
        }
    }

    public IEnumerator Reset()
    {
        initialized = false;

        RemoveAllSpellEffects();

        yield return StartCoroutine(Initialize());
    }

    public IEnumerator PreSwitchMode()
    {
        initialized = false;

        RemoveAllSpellEffects();

        yield return null;
    }

    public IEnumerator SwitchMode()
    {
        yield return StartCoroutine(Initialize());
    }

    private void Update()
    {
        if (initialized && GameManager.IsReady())
        {
            RemoveExpiredSpells();

            if (m_spellActiveSource != null)
            {
                // Only the volume is set, never play or stop: 1 while any spell effects are
                // applied, 0 otherwise.
                m_spellActiveSource.volume = appliedEffects.Count > 0 ? 1.0f : 0.0f;
            }
        }
    }

    public List<SpellConfig> GetUnlockedSpellConfigs()
    {
        if (spellConfigsByName == null)
        {
            Debug.LogError("config map is null.");
            return null;
        }

        var retVal = new List<SpellConfig>();
        foreach(var currConfig in spellConfigsByName.Values)
        {
            if (PrerequisiteHelper.CheckPrerequisites(currConfig.prereqs))
            {
                retVal.Add(currConfig);
            }
        }
        return retVal;
    }

    public SpellConfig GetSpellConfig(string spellName)
    {
        if (spellConfigsByName == null)
        {
            Debug.LogError("config map is null.");
            return null;
        }

        if (!spellConfigsByName.ContainsKey(spellName))
        {
            Debug.LogError("config map does not contain " + spellName + ".");
            return null;
        }

        return spellConfigsByName[spellName];
    }

    public Dictionary<string, SpellModel> GetSpellModels()
    {
        Dictionary<string, SpellModel> retVal = null;
        var user = UserManager.instance.GetUser();
        if (user != null)
        {
            retVal = user.spells;
        }
        return retVal;
    }

    /// <summary>
    /// With createIfEmpty, a missing or null entry is replaced by a new SpellModel stored in the
    /// user's spells; without it those cases return null, as does having no user.
    /// </summary>
    public SpellModel GetSpellModel(string spellName, bool createIfEmpty = false)
    {
        SpellModel retVal = null;
        var spellModels = GetSpellModels();
        if (spellModels != null)
        {
            if (!spellModels.TryGetValue(spellName, out retVal) || retVal == null)
            {
                if (createIfEmpty)
                {
                    retVal = new SpellModel();
                    spellModels[spellName] = retVal;
                }
            }
        }

        return retVal;
    }

    public int GetSpellCastTime(string spellName)
    {
        int retVal = 0;

        var spellModel = GetSpellModel(spellName);
        if (spellModel != null)
        {
            retVal = spellModel.castTime;
        }

        return retVal;
    }

    public int GetSpellStartChargeTime(string spellName)
    {
        int retVal = 0;

        var spellModel = GetSpellModel(spellName);
        if (spellModel != null)
        {
            retVal = spellModel.startChargeTime;
        }

        return retVal;
    }

    /// <summary>
    /// Active means castTime is positive, even after the duration has passed, until RemoveSpell
    /// resets castTime to 0.
    /// </summary>
    public bool IsSpellActive(string spellName)
    {
        return GetSpellCastTime(spellName) > 0;
    }

    public int GetSpellDuration(string spellName)
    {
        var durationStat = StatUtil.GetSpellDurationStatName(spellName);
        var duration = GameplayStatManager.instance.GetGameplayStatValue(durationStat);
        return BigInteger.ToInt32(duration);
    }

    public int GetSpellCooldown(string spellName)
    {
        var cooldownStat = StatUtil.GetSpellCooldownStatName(spellName);
        var cooldown = GameplayStatManager.instance.GetGameplayStatValue(cooldownStat);
        return BigInteger.ToInt32(cooldown);
    }

    /// <summary>
    /// Cast at 1000 with duration 60, at server time 1030 this gives 30. Never-cast spells give 0,
    /// and the value goes negative after expiry.
    /// </summary>
    public int GetSpellTimeRemaining(string spellName)
    {
        int retVal = 0;

        var castTime = GetSpellCastTime(spellName);
        if (castTime > 0)
        {
            var duration = GetSpellDuration(spellName);
            retVal = (duration + castTime - TimeManager.instance.serverTime);
        }

        return retVal;
    }

    /// <summary>
    /// The cooldown starts when the duration ends: startChargeTime 1000, duration 60, cooldown 300
    /// and server time 1100 give 300 - (1100 - 1060) = 260. The result is 0 for a never-cast spell
    /// and negative once the cooldown is over.
    /// </summary>
    public int GetSpellCooldownLeft(string spellName)
    {
        int retVal = 0;

        var startChargeTime = GetSpellStartChargeTime(spellName);
        if (startChargeTime > 0)
        {
            var duration = GetSpellDuration(spellName);
            var cooldown = GetSpellCooldown(spellName);

            retVal = cooldown - (TimeManager.instance.serverTime - (duration + startChargeTime));
        }

        return retVal;
    }

    /// <summary>
    /// The IsSpellActive check keeps appliedEffects from getting a second entry for the same spell;
    /// effects are applied before the model is created or stamped.
    /// </summary>
    public void CastSpell(string spellName)
    {
        if(initialized)
        {
            if (!IsSpellActive(spellName))
            {
                ApplySpellEffects(spellName);
                int currTime = TimeManager.instance.serverTime;
                var spellModel = GetSpellModel(spellName, true);
                spellModel.castTime = currTime;
                spellModel.startChargeTime = currTime;

                //Track analytics
                UserManager.instance.ModifySavedStat("spell_cast_count_all", 1);
                UserManager.instance.ModifySavedStat("spell_cast_count_" + spellName, 1);
            }
            else
            {
                Debug.LogWarning(spellName + " is already active.");
            }
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is not initialized yet.");
        }
    }

    /// <summary>
    /// Resets castTime but leaves startChargeTime, so GetSpellCooldownLeft keeps counting after the
    /// spell ends.
    /// </summary>
    public void RemoveSpell(string spellName)
    {
        RemoveSpellEffects(spellName);

        var spellModel = GetSpellModel(spellName);
        if (spellModel != null)
        {
            spellModel.castTime = 0;
        }

        SetDirty();
    }

    /// <summary>
    /// Every saved spell with no time left goes through RemoveSpell each frame, including
    /// never-cast spells, whose remaining time is 0.
    /// </summary>
    private void RemoveExpiredSpells()
    {
        var spellModels = GetSpellModels();
        if (spellModels != null && spellModels.Count > 0)
        {
            var spellsToExpire = new List<string>();
            foreach(var currSpellName in spellModels.Keys)
            {
                if (GetSpellTimeRemaining(currSpellName) <= 0)
                {
                    spellsToExpire.Add(currSpellName);
                }
            }

            foreach (var currSpellName in spellsToExpire)
            {
                RemoveSpell(currSpellName);
            }
        }
    }

    /// <summary>
    /// Effects are tagged with the source "Spell-" plus the spell name, and the returned list is
    /// kept so RemoveSpellEffects removes exactly those effects. A null config, as GetSpellConfig
    /// returns for an unknown name, applies nothing.
    /// </summary>
    private void ApplySpellEffects(SpellConfig spellConfig)
    {
        if (spellConfig != null && spellConfig.effects != null)
        {
            var source = "Spell-" + spellConfig.name;
            var effects = EffectManager.instance.ApplyEffects(spellConfig.effects, source);
            appliedEffects.Add(spellConfig.name, effects);
        }
    }

    private void ApplySpellEffects(string spellName)
    {
        ApplySpellEffects(GetSpellConfig(spellName));
    }    

    private void RemoveSpellEffects(string spellName)
    {
        List<BaseEffect> appliedSpellEffects = null;
        if (appliedEffects.TryGetValue(spellName, out appliedSpellEffects))
        {
            EffectManager.instance.RemoveEffects(appliedSpellEffects);
            appliedEffects.Remove(spellName);
        }
    }

    /// <summary>
    /// The map is cleared after the loop, not entry by entry inside it, because removing entries
    /// while enumerating a Dictionary would throw.
    /// </summary>
    private void RemoveAllSpellEffects()
    {
        foreach(var currEffects in appliedEffects.Values)
        {
            EffectManager.instance.RemoveEffects(currEffects);
        }
        appliedEffects.Clear();
    }
    #endregion
}
