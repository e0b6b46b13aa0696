/*
 * Turns reward configs into game effects and display text. Each RewardConfig has a type that picks
 * a branch, and a parameters dictionary of loosely typed values that the Get methods read by fixed
 * key, falling back to null, 1 or 0. The Apply methods call those getters, check the values, and
 * hand them to the item, resource, idle and retirement singletons. ApplyRewards runs ApplyReward
 * over a list in order. Summaries and icons reuse the same getters, so changing a parameter key or
 * a fallback changes applying, display and icons together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alvedex
{
    /// <summary>
    /// Reads reward parameters and applies rewards to the player. Each getter logs a warning and
    /// returns its fallback when the reward type does not match.
    /// </summary>
    public class RewardHelper
    {
        /// <summary>
        /// Returns null when the reward is not an Item, has no parameters, lacks "name", or stores
        /// a non-string under it. Only a type mismatch or a null reward logs a warning.
        /// </summary>
        public static string GetItemRewardName(RewardConfig reward)
        {
            string result = null;
            // A null reward and a wrong type share this else branch, so both log the same "Invalid
            // reward" text.
            if (reward != null && reward.type == RewardType.Item)
            {
                if (reward.parameters != null)
                {
                    object value = null;
                    if (reward.parameters.TryGetValue("name", out value))
                    {
                        result = (value as string);
                    }
                }
            }
            else
            {
                Debug.LogWarning("Invalid reward");
            }
            return result;
        }

        /// <summary>
        /// When no count is given the default is 1. Convert.ToInt32 throws if the stored value
        /// cannot be converted.
        /// </summary>
        public static int GetItemRewardCount(RewardConfig reward)
        {
            int result = 1;
            if (reward != null && reward.type == RewardType.Item)
            {
                if (reward.parameters != null)
                {
                    object value = null;
                    if (reward.parameters.TryGetValue("count", out value))
                    {
                        // A stored 5 or "5" gives 5. A stored zero or negative number is returned
                        // as is, and ApplyItemReward rejects it.
                        result = Convert.ToInt32(value);
                    }
                }
            }
            else
            {
                Debug.LogWarning("Invalid reward");
            }
            return result;
        }

        /// <summary>
        /// Reads the name first and reads the count only when the name is non-empty. A non-Item
        /// reward logs twice, once inside GetItemRewardName and once here as an invalid name.
        /// Nothing is added unless the name is non-empty and the count is above 0.
        /// </summary>
        public static void ApplyItemReward(RewardConfig reward)
        {
            string itemRewardName = RewardHelper.GetItemRewardName(reward);
            if (!string.IsNullOrEmpty(itemRewardName))
            {
                int itemRewardCount = RewardHelper.GetItemRewardCount(reward);
                if (itemRewardCount > 0)
                {
                    MonoBehaviourSingleton<ItemManager>.instance.AddItem(itemRewardName, itemRewardCount);
                }
                else
                {
                    Debug.LogWarning("Invalid Item count " + itemRewardCount);
                }
            }
            else
            {
                Debug.LogWarning("Invalid Item name " + itemRewardName);
            }
        }

        /// <summary>
        /// No parameters are read from the reward. RetirementManager.ApplyBankedPrestige decides
        /// what is applied.
        /// </summary>
        public static void ApplyBankedPrestigeReward(RewardConfig reward)
        {
            if (reward != null && reward.type == RewardType.BankedPrestige)
            {
                MonoBehaviourSingleton<RetirementManager>.instance.ApplyBankedPrestige();
            }
            else
            {
                Debug.LogWarning("Invalid reward");
            }
        }

        /// <summary>
        /// Returns null unless the reward is a Resource whose "resourceType" parameter is a string.
        /// </summary>
        public static string GetResourceRewardType(RewardConfig reward)
        {
            string result = null;
            if (reward != null && reward.type == RewardType.Resource)
            {
                if (reward.parameters != null)
                {
                    object value = null;
                    if (reward.parameters.TryGetValue("resourceType", out value))
                    {
                        result = (value as string);
                    }
                }
            }
            else
            {
                Debug.LogWarning("Invalid reward");
            }
            return result;
        }

        /// <summary>
        /// Returns null, not zero, for a non-Resource reward, missing parameters or a missing
        /// "resourceAmount", so callers null-check before comparing.
        /// </summary>
        public static BigInteger GetResourceRewardAmount(RewardConfig reward)
        {
            BigInteger result = null;
            if (reward != null && reward.type == RewardType.Resource)
            {
                if (reward.parameters != null)
                {
                    object value = null;
                    if (reward.parameters.TryGetValue("resourceAmount", out value))
                    {
                        // The amount is expected as a string. A non-string value turns into null
                        // before it reaches the BigInteger constructor.
                        result = new BigInteger(value as string);
                    }
                }
            }
            else
            {
                Debug.LogWarning("Invalid reward");
            }
            return result;
        }

        /// <summary>
        /// Applies only when the type string is non-empty and the amount is non-null and strictly
        /// above zero. An amount of "0" or a negative one logs a warning and changes nothing. When
        /// the amount is null, the warning text ends right after its label because string
        /// concatenation treats null as empty.
        /// </summary>
        public static void ApplyResourceReward(RewardConfig reward)
        {
            string resourceRewardType = RewardHelper.GetResourceRewardType(reward);
            if (!string.IsNullOrEmpty(resourceRewardType))
            {
                BigInteger resourceRewardAmount = RewardHelper.GetResourceRewardAmount(reward);
                if (resourceRewardAmount != null && resourceRewardAmount > new BigInteger(0L))
                {
                    MonoBehaviourSingleton<ResourceManager>.instance.ModifyResource(resourceRewardType, resourceRewardAmount, null);
                }
                else
                {
                    Debug.LogWarning("Invalid Resource amount " + resourceRewardAmount);
                }
            }
            else
            {
                Debug.LogWarning("Invalid Resource type " + resourceRewardType);
            }
        }

        /// <summary>
        /// Entries must not be null, since reward.type is read without a check. A resource type
        /// that appears twice makes Dictionary.Add throw, and zero or negative amounts are left
        /// out.
        /// </summary>
        public static Dictionary<string, BigInteger> GetAllResourceRewardAmounts(IList<RewardConfig> rewards)
        {
            Dictionary<string, BigInteger> amounts = new Dictionary<string, BigInteger>();
            if (rewards != null)
            {
                foreach (RewardConfig reward in rewards)
                {
                    if (reward.type == RewardType.Resource)
                    {
                        string resourceRewardType = RewardHelper.GetResourceRewardType(reward);
                        if (!string.IsNullOrEmpty(resourceRewardType))
                        {
                            // Uses the same non-empty type and positive amount rules as
                            // ApplyResourceReward, so the map lists the resource rewards that
                            // would change a balance.
                            BigInteger resourceRewardAmount = RewardHelper.GetResourceRewardAmount(reward);
                            if (resourceRewardAmount != null && resourceRewardAmount > new BigInteger(0L))
                            {
                                // A duplicate type only throws when both entries have positive
                                // amounts. A duplicate whose amount is zero or less is filtered
                                // out before reaching this line.
                                amounts.Add(resourceRewardType, resourceRewardAmount);
                            }
                        }
                    }
                }
            }
            return amounts;
        }

        /// <summary>
        /// Missing parameters or a missing "period" give 0, which ApplyTimeWarpReward treats as
        /// invalid. Values go through Convert.ToInt32, so a stored "3600" gives 3600 and a
        /// non-numeric string throws.
        /// </summary>
        public static int GetTimeWarpRewardPeriod(RewardConfig reward)
        {
            int result = 0;
            if (reward != null && reward.type == RewardType.TimeWarp)
            {
                if (reward.parameters != null)
                {
                    object value = null;
                    if (reward.parameters.TryGetValue("period", out value))
                    {
                        result = Convert.ToInt32(value);
                    }
                }
            }
            else
            {
                Debug.LogWarning("Invalid reward");
            }
            return result;
        }

        /// <summary>
        /// Only a period above zero reaches IdleManager.ProcessTimeWarp. For a non-TimeWarp reward,
        /// both the getter and this method log a warning.
        /// </summary>
        public static void ApplyTimeWarpReward(RewardConfig reward)
        {
            int timeWarpRewardPeriod = RewardHelper.GetTimeWarpRewardPeriod(reward);
            if (timeWarpRewardPeriod > 0)
            {
                MonoBehaviourSingleton<IdleManager>.instance.ProcessTimeWarp(timeWarpRewardPeriod);
            }
            else
            {
                Debug.LogWarning("Invalid TimeWarp period " + timeWarpRewardPeriod.ToString());
            }
        }

        /// <summary>
        /// The dialog text key is checked after the reward is applied, whatever the type. An
        /// unhandled type, or a reward that failed to apply, can still show its text.
        /// </summary>
        public static void ApplyReward(RewardConfig reward)
        {
            // A null reward logs and skips both the effect and the dialog.
            if (reward != null)
            {
                // Each branch delegates to a matching Apply method, which re-reads and validates
                // its own parameters.
                switch (reward.type)
                {
                    case RewardType.BankedPrestige:
                        RewardHelper.ApplyBankedPrestigeReward(reward);
                        break;
                    case RewardType.Item:
                        RewardHelper.ApplyItemReward(reward);
                        break;
                    case RewardType.Resource:
                        RewardHelper.ApplyResourceReward(reward);
                        break;
                    case RewardType.TimeWarp:
                        RewardHelper.ApplyTimeWarpReward(reward);
                        break;
                    default:
                        Debug.LogWarning("Unhandled reward type " + reward.type);
                        break;
                }
                // One alert is shown for each reward that has a "rewardTextKey", so ApplyRewards
                // over several such rewards shows several alerts, each right after its reward is
                // applied.
                string rewardDialogTextKey = RewardHelper.GetRewardDialogTextKey(reward);
                if (rewardDialogTextKey != null)
                {
                    // The text is fetched with no replacement values, so the key's text is shown
                    // as stored.
                    string message = MonoBehaviourSingleton<LocalizationManager>.instance.GetText(rewardDialogTextKey, null);
                    DialogHelper.DisplayFancyAlert(UncleSamState.Neutral_Hatsoff, message, null);
                }
            }
            else
            {
                Debug.LogWarning("Invalid reward");
            }
        }

        /// <summary>
        /// Rewards are applied in list order. A null list does nothing, and a null entry only logs
        /// inside ApplyReward, unlike in GetAllResourceRewardAmounts.
        /// </summary>
        public static void ApplyRewards(IList<RewardConfig> rewards)
        {
            if (rewards != null)
            {
                foreach (RewardConfig reward in rewards)
                {
                    RewardHelper.ApplyReward(reward);
                }
            }
        }

        /// <summary>
        /// Only Item and Resource rewards map to icons. BankedPrestige, TimeWarp and any other type
        /// log a warning and return null, as does a null reward.
        /// </summary>
        public static Sprite GetRewardIcon(RewardConfig reward)
        {
            Sprite result = null;
            if (reward != null)
            {
                switch (reward.type)
                {
                    case RewardType.Item:
                        // The name can be null when the parameter is missing, and it is passed to
                        // SpriteManager without a check.
                        result = MonoBehaviourSingleton<SpriteManager>.instance.GetItemIcon(RewardHelper.GetItemRewardName(reward));
                        break;
                    case RewardType.Resource:
                        result = MonoBehaviourSingleton<SpriteManager>.instance.GetResourceIcon(RewardHelper.GetResourceRewardType(reward));
                        break;
                    default:
                        Debug.LogWarning("Unhandled reward type " + reward.type);
                        break;
                }
            }
            else
            {
                Debug.LogWarning("Invalid reward");
            }
            return result;
        }

        /// <summary>
        /// These are plain, unlocalized strings. An Item reward with count 3 gives "+3 name", and
        /// a count of 0 or less shows no digits.
        /// </summary>
        public static string SummarizeReward(RewardConfig reward)
        {
            string result = null;
            if (reward != null)
            {
                switch (reward.type)
                {
                    case RewardType.BankedPrestige:
                        {
                            // The figure comes from the bank's current total at the moment of
                            // summarizing, not from the reward's parameters.
                            BigInteger prestigeInBank = MonoBehaviourSingleton<RetirementManager>.instance.prestigeInBank;
                            result = "BankedPrestige " + prestigeInBank.ToString();
                            break;
                        }
                    case RewardType.Item:
                        {
                            string itemRewardName = RewardHelper.GetItemRewardName(reward);
                            int itemRewardCount = RewardHelper.GetItemRewardCount(reward);
                            string countText = (itemRewardCount <= 0) ? string.Empty : itemRewardCount.ToString();
                            result = "+" + countText + " " + itemRewardName;
                            break;
                        }
                    case RewardType.Resource:
                        {
                            string resourceRewardType = RewardHelper.GetResourceRewardType(reward);
                            BigInteger resourceRewardAmount = RewardHelper.GetResourceRewardAmount(reward);
                            // A Resource reward with no amount leaves the amount null, which shows
                            // as no digits.
                            result = "+" + resourceRewardAmount + " " + resourceRewardType;
                            break;
                        }
                    case RewardType.TimeWarp:
                        {
                            // The int period, 0 when absent, is widened to a BigInteger before
                            // printing.
                            BigInteger period = RewardHelper.GetTimeWarpRewardPeriod(reward);
                            result = "TimeWarp " + period.ToString();
                            break;
                        }
                    default:
                        Debug.LogWarning("Unhandled reward type " + reward.type);
                        break;
                }
            }
            else
            {
                Debug.LogWarning("Invalid reward");
            }
            return result;
        }

        /// <summary>
        /// Null summaries, for example from unhandled types, are skipped before joining. A null
        /// list gives an empty string.
        /// </summary>
        public static string SummarizeRewards(IList<RewardConfig> rewards)
        {
            string result = string.Empty;
            if (rewards != null)
            {
                List<string> summaries = new List<string>();
                foreach (RewardConfig reward in rewards)
                {
                    string summary = RewardHelper.SummarizeReward(reward);
                    if (!string.IsNullOrEmpty(summary))
                    {
                        summaries.Add(summary);
                    }
                }
                // Two Item rewards, one with count 3 named a and one with no count named b, join
                // to "+3 a, +1 b".
                result = string.Join(", ", summaries.ToArray());
            }
            return result;
        }

        /// <summary>
        /// Works for any reward type. It returns null when the key is absent or the stored value is
        /// not a string.
        /// </summary>
        public static string GetRewardDialogTextKey(RewardConfig reward)
        {
            if (reward != null && reward.parameters != null)
            {
                object value = null;
                if (reward.parameters.TryGetValue("rewardTextKey", out value))
                {
                    return value as string;
                }
            }
            return null;
        }
    }
}
