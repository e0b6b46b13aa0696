/*
 * Turns accumulated Prestige into endorsement points and lets the player spend them on leveled
 * skills whose effects are applied to the game. PreInitialize loads the endorsement config and the
 * per-item configs and builds lookups by item name and by skill name. Initialize then computes
 * total points from Prestige and re-applies the levels stored in the user model for the
 * candidate's current alignment. Applied levels and live effects are kept in appliedSkills and
 * appliedEffects, while the persisted levels live in the user model's endorsements dictionary.
 * Reset, PreSwitchMode and ReclaimPoints tear down the applied state, and Update periodically
 * refreshes the count of points the next retirement would add.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Alvedex;

public class EndorsementManager : MonoBehaviourSingleton<EndorsementManager>
{
    /// <summary>
    /// Set by Initialize and cleared by Reset and PreSwitchMode; both IsReady and Initialize's
    /// repeat guard depend on it.
    /// </summary>
    public bool initialized { get; private set; }

    public EndorsementConfig config { get; private set; }

    /// <summary>
    /// Item configs in the order listed by config.endorsements; an item whose file failed to load
    /// is absent.
    /// </summary>
    public List<EndorsementItemConfig> endorsementItemConfigs { get; private set; }
    public Dictionary<string, EndorsementItemConfig> endorsementItemConfigByName { get; private set; }
    /// <summary>
    /// Maps every skill name to the item that owns it, so a skill name alone resolves to its item
    /// and that item's alignment.
    /// </summary>
    public Dictionary<string, EndorsementItemConfig> endorsementItemConfigBySkillName { get; private set; }

    /// <summary>
    /// Skill levels applied in this session, keyed by skill name; only the current alignment's
    /// skills enter here, while the user model may hold more.
    /// </summary>
    public Dictionary<string, int> appliedSkills { get; private set; }
    /// <summary>
    /// Live effect per skill name; each one is removed before being replaced or cleared so its
    /// influence on the game is undone.
    /// </summary>
    public Dictionary<string, EndorsementEffect> appliedEffects { get; private set; }

    /// <summary>
    /// totalPoints is earned from current Prestige; spentPoints is the summed cost of applied skill
    /// levels; potentialPoints counts the extra points that current plus banked Prestige would
    /// reach beyond totalPoints.
    /// </summary>
    public int totalPoints { get; private set; }
    public int spentPoints { get; private set; }
    public int potentialPoints { get; private set; }

    public delegate void EndorsementSkillConfigDelegate(EndorsementSkillConfig config);
    /// <summary>
    /// Raised after every skill-up attempt that passes validation, whether or not the new level was
    /// saved.
    /// </summary>
    public event EndorsementSkillConfigDelegate skillUpdatedCallbacks;

    public event UnityEngine.Events.UnityAction pointsReclaimedCallbacks;

    /// <summary>
    /// The cumulative Prestige needed for the next point and the size of the current tier step;
    /// ComputeTotalPoints rebuilds both, and ComputePotentialPoints keeps advancing them from where
    /// they stopped.
    /// </summary>
    private BigInteger m_cachedRequiredPrestige;
    private BigInteger m_cachedPrestigeRequiredForTier;

    private const float UPDATE_INTERVAL = 1.0f;
    /// <summary>
    /// Starts at the interval so the first ready Update recomputes at once rather than after a
    /// second.
    /// </summary>
    private float m_intervalTimer = UPDATE_INTERVAL;

    public EndorsementManager()
    {
        endorsementItemConfigs = new List<EndorsementItemConfig>();
        endorsementItemConfigByName = new Dictionary<string, EndorsementItemConfig>();
        endorsementItemConfigBySkillName = new Dictionary<string, EndorsementItemConfig>();
        appliedSkills = new Dictionary<string, int>();
        appliedEffects = new Dictionary<string, EndorsementEffect>();
    }

    private void Update()
    {
        // IsReady needs at least one earned point and a chosen alignment, so potential points are
        // not refreshed before then.
        if (IsReady() && GameManager.IsReady())
        {
            m_intervalTimer += Time.deltaTime;
            if (m_intervalTimer >= UPDATE_INTERVAL)
            {
                ComputePotentialPoints();
                m_intervalTimer = 0.0f;
            }
        }
    }

    /// <summary>
    /// Rebuilds the config lookups from scratch; it has to finish before Initialize, since point
    /// computation and skill application read config and these tables.
    /// </summary>
    public IEnumerator PreInitialize()
    {
        config = null;
        endorsementItemConfigs.Clear();
        endorsementItemConfigByName.Clear();
        endorsementItemConfigBySkillName.Clear();

        config = ConfigManager.instance.GetConfig<EndorsementConfig>("config", "endorsements");
        if (config == null)
        {
            Debug.LogError("Unable to load endorsements config.");
            StopAllCoroutines();
            yield return null;
        }

        yield return null;

        // Each entry names a file under config/endorsements; a file that fails to load is logged
        // and skipped so the rest still load.
        foreach (string configFileName in config.endorsements)
        {
            EndorsementItemConfig itemConfig = ConfigManager.instance.GetConfig<EndorsementItemConfig>("config/endorsements", configFileName);
            if (itemConfig == null)
            {
                Debug.LogError("unable to load endorsement item config file " + configFileName + ".");
                continue;
            }

            endorsementItemConfigs.Add(itemConfig);

            // Dictionary.Add throws on a duplicate key, so item names, and below skill names
            // across all items, have to be unique.
            endorsementItemConfigByName.Add(itemConfig.name, itemConfig);

            if (itemConfig.skills != null)
            {
                foreach (EndorsementSkillConfig skillConfig in itemConfig.skills)
                {
                    endorsementItemConfigBySkillName.Add(skillConfig.name, itemConfig);
                }
            }
        }

        SetDirty();

        yield return null;
    }

    /// <summary>
    /// Computes totalPoints before applying saved skills; calling it again without Reset or
    /// PreSwitchMode in between only logs a warning.
    /// </summary>
    public IEnumerator Initialize()
    {
        if (!initialized)
        {
            ComputeTotalPoints();

            ApplyEndorsementSkillsFromUserModel();

            initialized = true;

            SetDirty();

            yield return null;
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is already initialized.");
        }
    }

    /// <summary>
    /// Clears applied skills and effects without touching the saved levels, then re-applies those
    /// levels from the user model through Initialize.
    /// </summary>
    public IEnumerator Reset()
    {
        initialized = false;

        ResetAppliedEndorsementSkills(resetUserModel: false);

        yield return StartCoroutine(Initialize());
    }

    /// <summary>
    /// Tears down the applied state for the current mode; SwitchMode then initializes again,
    /// re-applying saved levels if the new mode is enabled.
    /// </summary>
    public IEnumerator PreSwitchMode()
    {
        initialized = false;

        ResetAppliedEndorsementSkills(resetUserModel: false);

        yield return null;
    }

    public IEnumerator SwitchMode()
    {
        yield return StartCoroutine(Initialize());
    }

    public bool IsEnabled()
    {
        return GameManager.instance.gameMode == GameMode.Default;
    }

    /// <summary>
    /// All four conditions must hold before Update starts refreshing potential points.
    /// </summary>
    public bool IsReady()
    {
        return IsEnabled() && initialized && totalPoints > 0 && CandidateManager.instance.HasAnyAlignment();
    }

    public void OnPrestigeCurrencyChanged()
    {
        if (!IsEnabled())
        {
            return;
        }

        // ComputeTotalPoints resets potentialPoints and the cached thresholds, so
        // ComputePotentialPoints has to follow it to recount from the new threshold.
        MonoBehaviourSingleton<EndorsementManager>.instance.ComputeTotalPoints();
        MonoBehaviourSingleton<EndorsementManager>.instance.ComputePotentialPoints();

        if (UpgradesDialog.instance)
        {
            UpgradesDialog.instance.OnPrestigeCurrencyChanged();
        }
    }

    public void OnRetire()
    {
        // count the points we will earn today temporarily so that it will be tallied up for the stats
        EconomyAnalyticsEvent analyticsEvent = new EconomyAnalyticsEvent();
        analyticsEvent.type = "Endorsement";
        analyticsEvent.summary = "prestige";
        analyticsEvent.context = "MoreDialog_Retire";

        totalPoints += potentialPoints;
        AnalyticsHelper.TrackEvent(analyticsEvent);
        // The temporary addition is undone right after the event so totalPoints still reflects
        // only current Prestige.
        totalPoints -= potentialPoints;
    }

    public int GetAvailablePoints()
    {
        // Points earned minus points spent on applied levels; for example 10 earned and 7 spent
        // leaves 3.
        return totalPoints - spentPoints;
    }

    public bool ArePointsMaxedOut()
    {
        // Returns false while config is not loaded.
        if (config != null && totalPoints >= config.pointsMax)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Removes only the currently applied skills from the saved levels, so saved skills of other
    /// alignments survive; spentPoints returns to zero and listeners are notified afterwards.
    /// </summary>
    public void ReclaimPoints()
    {
        EconomyAnalyticsEvent analyticsEvent = new EconomyAnalyticsEvent();
        analyticsEvent.type = "Endorsement";
        analyticsEvent.summary = "reclaim";
        analyticsEvent.context = "EndorsementDialog";

        ResetAppliedEndorsementSkills(resetUserModel: true);

        UserManager.instance.ModifySavedStat("endorsement_reclaims", 1);

        AnalyticsHelper.TrackEvent(analyticsEvent);

        if (pointsReclaimedCallbacks != null)
        {
            pointsReclaimedCallbacks();
        }
    }

    /// <summary>
    /// Returns the user model's own dictionary, creating it on first access, so writes through it
    /// change the saved record; returns null when there is no user.
    /// </summary>
    private Dictionary<string, int> GetEndorsementSkills()
    {
        Dictionary<string, int> skills = null;
        UserModel user = UserManager.instance.GetUser();
        if (user != null)
        {
            if (user.endorsements == null)
            {
                user.endorsements = new Dictionary<string, int>();
            }

            skills = user.endorsements;
        }

        return skills;
    }

    /// <summary>
    /// Sums the user's saved level of each of the item's skills, so levels 2 and 1 give 3; an
    /// unknown item name yields 0.
    /// </summary>
    public int GetEndorsementAmount(string endorsementName) // note: this count any possible endorsement point in it
    {
        EndorsementItemConfig endorsementConfig = GetEndorsementItemConfig(endorsementName);
        return GetEndorsementAmount(endorsementConfig);
    }

    public int GetEndorsementAmount(EndorsementItemConfig endorsementConfig)
    {
        int amount = 0;

        if (endorsementConfig != null)
        {
            if (endorsementConfig.skills != null)
            {
                foreach (EndorsementSkillConfig skillConfig in endorsementConfig.skills)
                {
                    amount += GetEndorsementSkillLevel(skillConfig.name);
                }
            }
        }

        return amount;
    }

    /// <summary>
    /// Only items of the candidate's current alignment count; with no alignment the result is 0.
    /// </summary>
    public int GetAllEndorsementAmounts()
    {
        int amount = 0;
        if (CandidateManager.instance.HasAnyAlignment())
        {
            string alignment = CandidateManager.instance.GetAlignment();
            List<EndorsementItemConfig> endorsementConfigs = GetEndorsementItemConfigsByAlignment(alignment);
            if (endorsementConfigs != null)
            {
                foreach (EndorsementItemConfig endorsementConfig in endorsementConfigs)
                {
                    amount += GetEndorsementAmount(endorsementConfig);
                }
            }
        }

        return amount;
    }

    public int GetMaxEndorsementAmount(string endorsementName)
    {
        EndorsementItemConfig endorsementConfig = GetEndorsementItemConfig(endorsementName);
        return GetMaxEndorsementAmount(endorsementConfig);
    }

    /// <summary>
    /// A skill's maximum level is its number of level entries, so skills with 3 and 2 entries give
    /// a maximum of 5.
    /// </summary>
    public int GetMaxEndorsementAmount(EndorsementItemConfig endorsementConfig)
    {
        int amount = 0;

        if (endorsementConfig != null)
        {
            if (endorsementConfig.skills != null)
            {
                foreach (EndorsementSkillConfig skillConfig in endorsementConfig.skills)
                {
                    if (skillConfig != null && skillConfig.levels != null)
                    {
                        amount += skillConfig.levels.Count;
                    }
                }
            }
        }

        return amount;
    }

    public int GetEndorsementSkillLevel(string skillName)
    {
        int skillLevel = 0;
        Dictionary<string, int> userSkills = GetEndorsementSkills();
        if (userSkills != null && userSkills.ContainsKey(skillName))
        {
            skillLevel = userSkills[skillName];
        }
        return skillLevel;
    }

    /// <summary>
    /// levels[i] is the cost of going from level i to i+1, so at level 1 the next cost is
    /// levels[1]; a skill already at its last level returns false.
    /// </summary>
    public bool CanSkillUpEndorsementSkill(EndorsementSkillConfig skillConfig)
    {
        if (skillConfig != null)
        {
            if (skillConfig.prereqs == null || PrerequisiteHelper.CheckPrerequisites(skillConfig.prereqs))
            {
                int currentSkillLevel = GetEndorsementSkillLevel(skillConfig.name);
                if (currentSkillLevel < skillConfig.levels.Count)
                {
                    int availablePoints = GetAvailablePoints();
                    int nextLevelCost = skillConfig.levels[currentSkillLevel];
                    return availablePoints >= nextLevelCost;
                }
            }
        }

        return false;
    }

    public bool CanSkillUpEndorsement(EndorsementItemConfig endorsementConfig)
    {
        if (endorsementConfig != null)
        {
            if (endorsementConfig.skills != null)
            {
                foreach (EndorsementSkillConfig skillConfig in endorsementConfig.skills)
                {
                    if (CanSkillUpEndorsementSkill(skillConfig))
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// True as soon as any unlocked skill of any item in the current alignment is affordable.
    /// </summary>
    public bool CanSkillUpAnyEndorsement()
    {
        if (CandidateManager.instance.HasAnyAlignment())
        {
            string targetAlignment = CandidateManager.instance.GetAlignment();
            List<EndorsementItemConfig> endorsementConfigs = GetEndorsementItemConfigsByAlignment(targetAlignment);
            if (endorsementConfigs != null)
            {
                foreach (EndorsementItemConfig endorsementConfig in endorsementConfigs)
                {
                    if (CanSkillUpEndorsement(endorsementConfig))
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// resetUserModel false keeps saved levels for later re-application; true erases them, as
    /// ReclaimPoints needs.
    /// </summary>
    private void ResetAppliedEndorsementSkills(bool resetUserModel)
    {
        if (resetUserModel)
        {
            Dictionary<string, int> skills = GetEndorsementSkills();
            if (skills != null)
            {
                // Deletes each applied skill from the saved levels and saves the user.
                foreach (KeyValuePair<string, int> appliedSkill in appliedSkills)
                {
                    skills.Remove(appliedSkill.Key);

                    SessionManager.instance.SaveUser();
                }
            }
        }

        appliedSkills.Clear();
        // Each live effect is removed before the tables are cleared so nothing keeps acting on the
        // game.
        foreach (KeyValuePair<string, EndorsementEffect> appliedEffect in appliedEffects)
        {
            if (appliedEffect.Value != null)
            {
                appliedEffect.Value.Remove();
            }
        }
        appliedEffects.Clear();

        spentPoints = 0;

        SetDirty();
    }

    /// <summary>
    /// Needs an empty applied state, otherwise the level costs would be added to spentPoints a
    /// second time; callers clear it first through ResetAppliedEndorsementSkills.
    /// </summary>
    public void ApplyEndorsementSkillsFromUserModel()
    {
        if (appliedSkills.Count > 0 || appliedEffects.Count > 0)
        {
            Debug.LogError("Unable to apply endorsement skills from user model, applied endorsements is not empty.");
            return;
        }

        if (!IsEnabled() || !CandidateManager.instance.HasAnyAlignment())
        {
            return;
        }

        Dictionary<string, int> userSkills = GetEndorsementSkills();
        if (userSkills != null)
        {
            string targetAlignment = CandidateManager.instance.GetAlignment();
            // Saved skills whose name is no longer configured, that belong to another alignment,
            // or that are missing from their item are skipped but stay in the user model.
            foreach (KeyValuePair<string, int> kvp in userSkills)
            {
                string skillName = kvp.Key;
                int skillLevel = kvp.Value;

                EndorsementItemConfig endorsementConfig = GetEndorsementItemConfigBySkill(skillName);
                if (endorsementConfig == null)
                {
                    continue;
                }

                if (endorsementConfig.alignment != targetAlignment)
                {
                    continue;
                }

                EndorsementSkillConfig skillConfig = endorsementConfig.GetSkillConfig(skillName);
                if (skillConfig == null)
                {
                    continue;
                }

                ApplyEndorsementSkill(endorsementConfig, skillConfig, skillLevel);
            }
        }
    }

    /// <summary>
    /// Validates mode, prerequisites, level cap and cost, then applies the next level and saves it;
    /// returns true only when the level was both applied and persisted.
    /// </summary>
    public bool SkillUpEndorsementSkill(EndorsementSkillConfig skillConfig)
    {
        if (!IsEnabled())
        {
            return false;
        }

        if (skillConfig == null)
        {
            Debug.LogError("skill config is null.");
            return false;
        }

        if (!PrerequisiteHelper.CheckPrerequisites(skillConfig.prereqs))
        {
            Debug.LogError("skill prereqs for " + skillConfig.name + " are not met.");
            return false;
        }

        int maxSkillLevel = skillConfig.levels.Count;

        int currentSkillLevel = GetEndorsementSkillLevel(skillConfig.name);

        int desiredSkillLevel = currentSkillLevel + 1;

        if (desiredSkillLevel > maxSkillLevel)
        {
            Debug.LogError("desired skill level " + desiredSkillLevel + " is higher than max skill level " + maxSkillLevel + ".");
            return false;
        }

        // Cost of the next level; with levels [1, 2, 4] and current level 1, reaching level 2
        // costs 2 points.
        int nextLevelCost = skillConfig.levels[currentSkillLevel];

        int availablePoints = GetAvailablePoints();

        if (availablePoints < nextLevelCost)
        {
            Debug.LogError("skill requires " + nextLevelCost + " points, but only " + availablePoints + " points are available.");
            return false;
        }

        EndorsementItemConfig endorsementConfig = GetEndorsementItemConfigBySkill(skillConfig.name);
        if (endorsementConfig == null)
        {
            Debug.LogError("endorsement config is null.");
            return false;
        }

        bool pointsSpent = false;

        // track endorsement purchase
        EconomyAnalyticsEvent analyticsEvent = new EconomyAnalyticsEvent();
        analyticsEvent.type = "Endorsement";
        analyticsEvent.summary = "spend-" + endorsementConfig.name + "-" + skillConfig.name + "-" + desiredSkillLevel + "-" + maxSkillLevel;
        analyticsEvent.context = "EndorsementDialog";

        // ApplyEndorsementSkill adds the cost to spentPoints itself, so no points are deducted
        // here.
        if (ApplyEndorsementSkill(endorsementConfig, skillConfig, desiredSkillLevel))
        {
            Dictionary<string, int> skills = GetEndorsementSkills();
            if (skills != null)
            {
                skills[skillConfig.name] = desiredSkillLevel;
                SessionManager.instance.SaveUser();
                pointsSpent = true;
            }

            AnalyticsHelper.TrackEvent(analyticsEvent);
        }

        // Listeners are notified even when applying failed, so they should re-read state rather
        // than assume success.
        if (skillUpdatedCallbacks != null)
        {
            skillUpdatedCallbacks(skillConfig);
        }

        SetDirty();

        return pointsSpent;
    }

    /// <summary>
    /// Brings a skill from its applied level to skillLevel clamped to 1..levels.Count, adds the
    /// cost of each newly gained level to spentPoints, and replaces its effect with one built for
    /// the new level.
    /// </summary>
    private bool ApplyEndorsementSkill(EndorsementItemConfig endorsementConfig, EndorsementSkillConfig skillConfig, int skillLevel)
    {
        if (endorsementConfig == null)
        {
            Debug.LogError("endorsement config is null.");
            return false;
        }

        if (skillConfig == null)
        {
            Debug.LogError("skill config is null.");
            return false;
        }

        if (!endorsementConfig.skills.Contains(skillConfig))
        {
            Debug.LogError("endorsement config " + endorsementConfig.name + " does not contain skill " + skillConfig.name + ".");
            return false;
        }

        if (string.IsNullOrEmpty(skillConfig.effectType))
        {
            Debug.LogError("skill " + skillConfig.name + " does not have an effect.");
            return false;
        }

        if (skillLevel <= 0)
        {
            return false;
        }

        int maxSkillLevel = skillConfig.levels.Count;

        int currentSkillLevel = 0;
        if (appliedSkills.ContainsKey(skillConfig.name))
        {
            currentSkillLevel = appliedSkills[skillConfig.name];
        }

        int clampedSkillLevel = Mathf.Clamp(skillLevel, 1, maxSkillLevel);

        // With levels [1, 2, 4], applied level 1 and target 3, this adds levels[1] + levels[2] =
        // 6; a target not above the applied level adds nothing.
        for (int i = currentSkillLevel; i < clampedSkillLevel; ++i)
        {
            spentPoints += skillConfig.levels[i];
        }

        // The old effect is removed first so the new level's effect does not stack on top of it.
        if (appliedEffects.ContainsKey(skillConfig.name))
        {
            EndorsementEffect previousAppliedEffect = appliedEffects[skillConfig.name];
            previousAppliedEffect.Remove();
            appliedEffects.Remove(skillConfig.name);
        }

        string id = "Endorse-" + skillConfig.name;

        EndorsementEffect appliedEffect = EndorsementEffect.CreateEffect(skillConfig.effectType, skillConfig.effectOptions, id, clampedSkillLevel, maxSkillLevel);
        appliedEffect.Apply();
        appliedEffects[skillConfig.name] = appliedEffect;

        appliedSkills[skillConfig.name] = clampedSkillLevel;

        return true;
    }

    /// <summary>
    /// Walks cumulative thresholds: the first point needs pointsBase Prestige, and each later step
    /// is the previous step times pointsGrowth over the game-stat denominator. With base 100 and a
    /// 1.5 multiplier the thresholds are 100, 250 and 475, so 300 Prestige yields 2 points.
    /// Counting stops at pointsMax.
    /// </summary>
    private void ComputeTotalPoints()
    {
        totalPoints = 0;
        potentialPoints = 0;

        if (!IsEnabled())
        {
            return;
        }

        if (config == null)
        {
            Debug.LogError("Unable to compute total points, config is null.");
            return;
        }

        m_cachedRequiredPrestige = config.pointsBase.Clone();
        m_cachedPrestigeRequiredForTier = config.pointsBase.Clone();

        BigInteger totalPrestige = ResourceManager.instance.GetResource("Prestige");
        while (totalPrestige >= m_cachedRequiredPrestige)
        {
            totalPoints++;

            // Checked before advancing, so at the cap the cached threshold stays at the last point
            // reached.
            if (totalPoints >= config.pointsMax)
            {
                break;
            }

            m_cachedPrestigeRequiredForTier = m_cachedPrestigeRequiredForTier * config.pointsGrowth / GameManager.GetDefaultGameStatDenominator();
            m_cachedRequiredPrestige += m_cachedPrestigeRequiredForTier;
        }
    }

    /// <summary>
    /// Continues from the cached thresholds ComputeTotalPoints left, counting further points
    /// reachable with current plus banked Prestige; since the thresholds advance as points are
    /// counted, repeated calls add only newly reached points, and potentialPoints resets only in
    /// ComputeTotalPoints.
    /// </summary>
    private void ComputePotentialPoints()
    {
        if (!IsEnabled())
        {
            return;
        }

        if (config == null)
        {
            Debug.LogError("Unable to compute potential points, config is null.");
            return;
        }

        if (m_cachedRequiredPrestige == null || m_cachedPrestigeRequiredForTier == null)
        {
            return;
        }

        if (totalPoints >= config.pointsMax)
        {
            return;
        }

        BigInteger availablePrestige = ResourceManager.instance.GetResource("Prestige");
        BigInteger prestigeBank = RetirementManager.instance.GetPrestigeInBank();
        BigInteger checkPrestige = availablePrestige + prestigeBank;
        while (checkPrestige >= m_cachedRequiredPrestige)
        {
            potentialPoints++;

            // Compared together with totalPoints so earned plus potential points never pass
            // pointsMax.
            if (totalPoints + potentialPoints >= config.pointsMax)
            {
                break;
            }

            m_cachedPrestigeRequiredForTier = m_cachedPrestigeRequiredForTier * config.pointsGrowth / GameManager.GetDefaultGameStatDenominator();
            m_cachedRequiredPrestige += m_cachedPrestigeRequiredForTier;
        }
    }

    /// <summary>
    /// Returns null, with a warning, for an unknown name.
    /// </summary>
    public EndorsementItemConfig GetEndorsementItemConfig(string endorsementName)
    {
        if (endorsementItemConfigByName == null)
        {
            Debug.LogError("config by name is null.");
            return null;
        }

        if (!endorsementItemConfigByName.ContainsKey(endorsementName))
        {
            Debug.LogWarning("config by name does not contain " + endorsementName + ".");
            return null;
        }

        return endorsementItemConfigByName[endorsementName];
    }

    public EndorsementItemConfig GetEndorsementItemConfigBySkill(string skillName)
    {
        if (endorsementItemConfigBySkillName == null)
        {
            Debug.LogError("config by skill name is null.");
            return null;
        }

        if (!endorsementItemConfigBySkillName.ContainsKey(skillName))
        {
            Debug.LogWarning("config by skill does not contain " + skillName + ".");
            return null;
        }

        return endorsementItemConfigBySkillName[skillName];
    }

    /// <summary>
    /// Builds a new list on each call, in load order; empty when no item matches.
    /// </summary>
    public List<EndorsementItemConfig> GetEndorsementItemConfigsByAlignment(string targetAlignment)
    {
        List<EndorsementItemConfig> matchingConfigs = new List<EndorsementItemConfig>();
        foreach (EndorsementItemConfig endorsementConfig in endorsementItemConfigs)
        {
            if (endorsementConfig.alignment == targetAlignment)
            {
                matchingConfigs.Add(endorsementConfig);
            }
        }

        return matchingConfigs;
    }
}
