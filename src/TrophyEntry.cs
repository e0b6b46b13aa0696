/*
 * Holds one trophy's config, with objectives and rewards indexed by tier, and derives its live
 * state from the persisted trophy model kept by TrophyManager. The model's currTier counts tiers
 * finished and claimedTier counts tiers already paid, so tiers from claimedTier up to currTier are
 * unclaimed. UpdateProgress evaluates the current tier's objective and bumps currTier when it is
 * met. ClaimRewards pays every unclaimed tier and moves claimedTier up. progress and required
 * cache the last evaluation for display.
 */
using System;
using System.Collections.Generic;
using Alvedex;

public class TrophyEntry
{
    public string name { get; private set; }
    public string type { get; private set; }
    /// <summary>
    /// Index i of objectives and of rewards belongs to tier i. The constructor only warns when the
    /// two counts differ.
    /// </summary>
    public List<Dictionary<string, object>> objectives { get; private set; }
    public List<RewardConfig> rewards { get; private set; }

    /// <summary>
    /// Cached from the last objective evaluation. They start at 0 and 1, so an entry that was never
    /// evaluated reads 0 of 1.
    /// </summary>
    public BigInteger progress { get; private set; }
    public BigInteger required { get; private set; }
    public bool hasNewAchievement { get; private set; }

    public TrophyEntry(TrophyItemConfig config)
    {
        // sanity checks
        if (config == null)
        {
            // Returning here leaves every property null, including progress and required, so later
            // tier methods see no objectives.
            UnityEngine.Debug.LogError("TrophyEntry: config is null or empty.");
            return;
        }

        name = config.name;
        type = config.type;

        // objectives can be null
        objectives = config.objectives;
        if (objectives == null)
        {
            UnityEngine.Debug.LogWarning("TrophyEntry: no objectives for " + name + ".");
        }
        else
        {
            // make sure each objective is valid
            foreach (Dictionary<string, object> objective in objectives)
            {
                if (objective == null)
                {
                    // A null objective is only logged and stays in the list, so tier indexes still
                    // line up with rewards.
                    UnityEngine.Debug.LogWarning("TrophyEntry: " + name + " has an empty objective.");
                }
            }
        }

        rewards = config.rewards;
        if (rewards == null)
        {
            UnityEngine.Debug.LogWarning("TrophyEntry: no rewards for " + name + ".");
        }

        if (objectives != null && rewards != null && objectives.Count != rewards.Count)
        {
            UnityEngine.Debug.LogWarning("TrophyEntry: objective and reward mismatch in " + name + ". " + objectives.Count + " objectives vs. " + rewards.Count + " rewards.");
        }

        progress = new BigInteger(0);
        required = new BigInteger(1);
    }

    public void Initialize()
    {
        if (objectives != null)
        {
            // Fills progress and required at load from the current tier's objective.
            int index = GetCurrentTier();

            // can't go beyond the last tier
            if (index >= objectives.Count)
            {
                // A completed trophy is clamped to its last tier: with 3 objectives and currTier
                // 3, index 2 is evaluated.
                index = objectives.Count - 1;
            }

            Dictionary<string, object> objective = objectives[index];
            ObjectiveResult result = ObjectiveHelper.EvaluateObjective(objective);

            if (result != null)
            {
                progress = result.haveAmount;
                required = result.requiredAmount;
            }
        }
    }

    // returns true if the tier has been advanced
    public bool UpdateProgress()
    {
        bool doneTierUp = false;

        if (IsCompleted())
        {
            // already maxed out
            return doneTierUp;
        }

        int tierIndex = GetCurrentTier();
        Dictionary<string, object> objective = GetObjective(tierIndex);

        if (objective != null)
        {
            ObjectiveResult result = ObjectiveHelper.EvaluateObjective(objective);

            if (result != null)
            {
                progress = result.haveAmount;
                required = result.requiredAmount;

                // Meeting the requirement raises currTier by one on the model fetched with true.
                // Only one tier advances per call, so an amount that clears several tiers needs
                // further calls.
                if (progress >= required)
                {
                    // get the trophy model so that we can update tier
                    TrophyModel trophyModel = MonoBehaviourSingleton<TrophyManager>.instance.GetTrophy(name, true);

                    if (trophyModel != null)
                    {
                        trophyModel.currTier++;
                        doneTierUp = true;
                    }
                }
            }
        }

        return doneTierUp;
    }

    // returns true if it can actually claim rewards
    public bool ClaimRewards()
    {
        bool success = false;
        TrophyModel model = MonoBehaviourSingleton<TrophyManager>.instance.GetTrophy(name, false);
        int tier = GetCurrentTier();
        int claimedTier = GetClaimedTier();

        // Pays tiers from claimedTier up to but not including currTier: claimedTier 1 and currTier
        // 3 pay rewards 1 and 2. Tiers with no reward entry are skipped but still counted as
        // claimed, because claimedTier jumps straight to currTier.
        if (model != null && claimedTier < tier)
        {
            for (int t = claimedTier; t < tier; t++)
            {
                RewardConfig reward = GetReward(t);

                if (reward != null)
                {
                    // A player event is written for each reward before the reward is applied.
                    MonoBehaviourSingleton<PlayFabManager>.instance.WritePlayerEvent("player_claimed_trophy_reward",
                                                                                    new Dictionary<string, object>() { { "TrophyName", name }, { "TrophyReward", reward } });

                    RewardHelper.ApplyReward(reward);
                }
            }


            model.claimedTier = tier;
            success = true;
        }


        return success;
    }

    public bool IsCompleted()
    {
        bool done = false;

        if (objectives != null)
        {
            int tier = GetCurrentTier();

            // Complete once currTier reaches the objective count. With no objectives, a trophy
            // never counts as complete.
            done = tier >= objectives.Count;
        }

        return done;
    }

    public bool HasUnclaimedRewards()
    {
        return (GetCurrentTier() > GetClaimedTier());
    }

    public int GetCurrentTier()
    {
        int tier = 0;
        TrophyModel model = MonoBehaviourSingleton<TrophyManager>.instance.GetTrophy(this.name, false);

        if (model != null)
        {
            // When there is no model, the tier reads as 0.
            tier = model.currTier;
        }

        return tier;
    }

    public int GetClaimedTier()
    {
        int tier = 0;
        TrophyModel model = MonoBehaviourSingleton<TrophyManager>.instance.GetTrophy(this.name, false);

        if (model != null)
        {
            tier = model.claimedTier;
        }

        return tier;
    }

    public int GetMaxTier()
    {
        int tier = 0;

        if (objectives != null)
        {
            tier = objectives.Count;
        }

        return tier;
    }

    private Dictionary<string, object> GetObjective(int tier)
    {
        Dictionary<string, object> objective = null;

        // sanity checks
        if (objectives != null)
        {
            // An out-of-range tier gives null, which callers treat as nothing to evaluate or pay.
            if (tier < objectives.Count)
            {
                objective = objectives[tier];
            }
        }

        return objective;
    }

    private RewardConfig GetReward(int tier)
    {
        RewardConfig reward = null;

        // sanity checks
        if (rewards != null)
        {
            if (tier < rewards.Count)
            {
                reward = rewards[tier];
            }
        }

        return reward;
    }

    public BigInteger GetUnclaimedRewardAmount()
    {
        BigInteger amount = new BigInteger(0);
        int tier = GetCurrentTier();
        int claimedTier = GetClaimedTier();

        // Covers the same unclaimed range that ClaimRewards pays, summing only resource amounts.
        for (int t = claimedTier; t < tier; t++)
        {
            RewardConfig reward = GetReward(t);

            if (reward != null)
            {
                amount = amount + RewardHelper.GetResourceRewardAmount(reward);
            }
        }

        return amount;
    }

    public BigInteger GetCurrentTierRewardAmount()
    {
        // Stays null when the current tier has no reward, for example once every tier is finished.
        BigInteger amount = null;
        int tier = GetCurrentTier();
        RewardConfig reward = GetReward(tier);

        if (reward != null)
        {
            amount = RewardHelper.GetResourceRewardAmount(reward);
        }

        return amount;
    }

    public string GetLocalizedTitle()
    {
        // Titles are numbered from 1: currTier 0 asks for title 1, and a finished trophy with 3
        // tiers would ask for 4, which is clamped to 3.
        int tier = GetCurrentTier() + 1; // current tier can't be zero
        int maxTier = GetMaxTier();

        if (tier > maxTier)
        {
            // clamp
            tier = maxTier;
        }

        return MonoBehaviourSingleton<LocalizationManager>.instance.GetText("trophy_title_" + name + "_" + tier);
    }

    public string GetLocalizedDescription()
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        // Uses the cached required amount, so the text matches whichever tier was last evaluated.
        parameters.Add("count", BigIntegerUtil.Abbreviate(required, 3, true));

        return MonoBehaviourSingleton<LocalizationManager>.instance.GetText("trophy_desc_" + name, parameters);
    }

    public void MarkAchievementAsNew()
    {
        // Only user-event achievements carry the new flag; other trophy types ignore both marking
        // calls.
        if (type == "UserEventAchievement")
        {
            hasNewAchievement = true;
        }
    }

    public void MarkAchievementAsOld()
    {
        if (type == "UserEventAchievement")
        {
            hasNewAchievement = false;
        }
    }
}
