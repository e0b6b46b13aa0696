/*
 * Holds the game's configuration sections as plain field classes that are populated from config
 * data. A few classes add small helpers over their own fields: AdHocBonusConfig checks whether a
 * bonus has timed effects or instant rewards, EndorsementItemConfig finds a skill by name, and
 * IAPBundleConfig builds a store product id for the running platform. UserEventScheduleConfig
 * pulls start and end dates out of its prerequisite list once, caches them, and turns them into
 * remaining times through TimeHelper. UserEventTemplateConfig holds filenames and loads each
 * per-event section through ConfigManager only when one of its getters is called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Alvedex;
using PlayFab;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

[Serializable]
public class AdHocBonusConfig {
    public string name;
    public int duration;
    public List<EffectConfig> effects;
    public List<RewardConfig> rewards;

    /// <summary>
    /// True when the bonus has effects that last for a positive duration.
    /// </summary>
    public bool HaveDurationEffects() {
        // The null check comes first so that Count is never read on a null list. Two effects with
        // a duration of 0 still give false.
        return effects != null && effects.Count > 0 && duration > 0;
    }

    /// <summary>
    /// Unlike the effects check, duration plays no part here. Any non-empty reward list counts,
    /// even when duration is 0.
    /// </summary>
    public bool HaveInstantRewards() {
        return rewards != null && rewards.Count > 0;
    }
}

public class AdsConfig {
    public int rewardVideoCooldown;
    public int maxStackableAds;
    public int stackableAdsGracePeriod;
    public List<string> effectsToApply;
    public List<EffectConfig> effects;
    public List<AdHocBonusConfig> adHocAdBonuses;
    public int adHocMinimumLevel;
    public int adHocAdsCooldown;
    public int electionAdDivisor;
    public int electionAdMinimumLevel;
    public int offerWallPollingInterval;
    public int maxFailedAlerts;
}

[Serializable]
public class AudioClipConfig {
    public string name;
    public string clip;
    public AudioType type;
    public float volume;
}

public class AudioConfig {
    public List<AudioClipConfig> clips;
}

[Serializable]
public class CandidateItemConfig {
    public string name;
    public string alignment;
    public string gender;
}

[Serializable]
public class CandidateMilestoneConfig {
    public int level;
    public string background;
    public string prefabSuffix;
    public string ftue;
    public string itemName;
    public int itemCount;
}

public class CandidatesConfig {
    public List<CandidateItemConfig> candidates;
    /// <summary>
    /// Sorted by ascending level.
    /// </summary>
    public List<CandidateMilestoneConfig> milestones;
    public List<BigInteger> electionEventResources;
    public string electionSeatPrefix;
    public BigInteger electionGoalBase;
    public float electionGoalGrowth;
}

/// <summary>
/// effectType and effectOptions have the same shape as the type name and option map that
/// BaseEffect.CreateEffect takes.
/// </summary>
[Serializable]
public class EffectConfig {
    public string effectType;
    public Dictionary<string, object> effectOptions;
}

public class EndorsementConfig {
    public List<string> endorsements;
    public BigInteger pointsBase;
    public BigInteger pointsGrowth;
    public int pointsMax;
}

public class EndorsementItemConfig {
    public string name;
    public string alignment;
    public List<EndorsementSkillConfig> skills;

    /// <summary>
    /// Null when no skill of this endorsement has the name.
    /// </summary>
    public EndorsementSkillConfig GetSkillConfig(string skillName) {
        EndorsementSkillConfig result = null;
        // A null skills list is treated the same as a list with no matching skill, so the result
        // stays null.
        if (skills != null) {
            // A linear scan that stops at the first match. If two skills share a name, the one
            // listed earlier is returned and the later one is never reached.
            foreach (EndorsementSkillConfig skill in skills) {
                if (skill.name == skillName) {
                    result = skill;
                    break;
                }
            }
        }
        return result;
    }
}

[Serializable]
public class EndorsementSkillConfig {
    public string name;
    public string type;
    /// <summary>
    /// This is the same type-name and option-map pair that EffectConfig carries, kept here on each
    /// skill.
    /// </summary>
    public string effectType;
    public Dictionary<string, object> effectOptions;
    public List<int> levels;
    public List<Dictionary<string, object>> prereqs;
}

public class GameConfig {
    public BigInteger defaultGameStatDenominator;
    public BigInteger baseClickBonus;
    public int offlineDialogCooldown;
    public int offlineAdBonusMinDuration;
    public BigInteger offlineAdBonusPercent;
}

public class IAPConfig {
    public bool disabled;
    public List<IAPBundleConfig> bundles;
}

[Serializable]
public class IAPBundleConfig {
    public string name;
    public IAPType type;
    public string analyticsType;
    public bool isSuggested;
    public string bundleGroup;

    /// <summary>
    /// Store product id for the running platform. Android and iOS join the app bundle identifier, a
    /// dot and the per-store id, e.g. "app.id" and "gems1" give "app.id.gems1". Web uses
    /// webProductId unchanged. Any other platform gets null, so callers must handle a missing id.
    /// </summary>
    public string productId {
        get {
            string id = null;
            // The flags are tested in the order Android, iOS, web, so if more than one were set,
            // the first match would decide the id.
            if (PlatformUtil.isAndroid) {
                id = SystemInfoHelper.bundleIdentifier + "." + androidProductId;
            } else if (PlatformUtil.isIPhone) {
                // This follows the same join as the Android branch, so only the per-store suffix
                // differs between the two platforms.
                id = SystemInfoHelper.bundleIdentifier + "." + iOSProductId;
            } else if (PlatformUtil.isWeb) {
                // Unlike the mobile branches, no bundle identifier prefix is added here. The web
                // id must already be complete in the data.
                id = webProductId;
            }
            return id;
        }
    }

    public string androidProductId;
    public string iOSProductId;
    public string webProductId;

    public int realMoneyValue;
    public float discount;

    public List<Dictionary<string, object>> prereqs;
    public List<RewardConfig> rewards;

    public int expirationTimer;
    public int requiredTimeSincePurchaseOrPackActivation;
    public int requiredTimeSincePurchaseOrPackActivationRandomizedBuffer;

    public int hudIconPriority;
    public int idleActionPriority;

    public bool flashOffer;

    public string welcomeScreen;

    public int welcomeScreenCooldown;
}

[Serializable]
public class GameHelpConfig {
    public List<string> pages;
}

[Serializable]
public class GameNewsConfig {
    public List<string> articles;
}

public class InvestmentItemConfig {
    public string name;
    public List<Dictionary<string, object>> prereqs;
    public string alignment;
    public BigInteger bonus;
    public BigInteger cost;
    public float time;
    public List<InvestmentRankConfig> ranks;
}

public class InvestmentRankConfig {
    public int requiredAmount;
    public float bonusPercent;
    public float timePercent;
}

public class InvestmentsConfig {
    public BigInteger baseInvestmentBonusFromPrestigePercent;
    public float investmentCostMultiplier;
    public int maxInvestmentAmount;

    public int investmentCostCoefficientsMax;
    public int investmentCostCoefficientsPerFile;
    public string investmentCostCoefficientsFileName;

    public List<InvestmentItemConfig> investments;
}

[Serializable]
public class ItemConfig {
    public string name;
    public int limit;
    public int applicationLimit;
    public bool alwaysVisible;
    public bool forceDefaultUserModel;
    public List<Dictionary<string, object>> prereqs;
    public List<EffectConfig> effects;
    public string onCountChangedAction;
}

public class ItemsConfig {
    public List<ItemConfig> items;
}

public class KongregateConfig {
    public string loginBonusItemName;
    public int loginBonusRedDotPostCreatedAtPeriod;
}

[Serializable]
public class NotificationsConfig {
    public bool testMode;
    public int quietPeriod;
    public int queueInterval;
    /// <summary>
    /// Keys in the data must convert to LocalNotificationType values.
    /// </summary>
    public Dictionary<LocalNotificationType, bool> enabledInitially;
    /// <summary>
    /// This map is keyed the same way as enabledInitially, so the same conversion rule applies to
    /// its keys.
    /// </summary>
    public Dictionary<LocalNotificationType, bool> canBeDisabled;
}

[Serializable]
public class PFXConfig {
    public List<PFXItemConfig> pfxItems;

    public Dictionary<string, string> selectCandidatePfx;
}

[Serializable]
public class PFXItemConfig {
    public string name;
    public string prefab;
    public bool seedOnPlay;
}

public class PlatformConfig {
    public List<PlatformAchievement> achievements;
}

public class PlatformAchievement {
    public string name;
    public Dictionary<string, string> achievementIds;
}

public class PlayFabConfig {
    public int maxAttempts;
    public List<float> retryAttemptWaitPeriods;
    public List<PlayFabErrorCode> retryableErrorCodes;
}

namespace Alvedex {
    public class QualitySettingsConfig {
        public int AndroidMinSystemMemoryDefault;
        public int AndroidMinVideoMemoryDefault;
        public int AndroidMinSystemMemoryMedium;
        public int AndroidMinVideoMemoryMedium;

        /// <summary>
        /// Initialized here so that a platform key missing from the data leaves an empty map rather
        /// than null.
        /// </summary>
        public Dictionary<string, DeviceQuality> Android = new Dictionary<string, DeviceQuality>();
        public DeviceQuality AndroidDefault;
        /// <summary>
        /// This gets the same empty-map default as Android. The two *Default fields have no
        /// initializer, so they keep their type's default value when the data omits them.
        /// </summary>
        public Dictionary<string, DeviceQuality> IPhonePlayer = new Dictionary<string, DeviceQuality>();
        public DeviceQuality IPhonePlayerDefault;
    }
}

public class RatingConfig {
    public List<Dictionary<string, object>> prereqs;
    public int cooldown;
    public int frequencyCap;
    public string positiveUrlAndroid;
    public string positiveUrlIOS;
    public string positiveUrlWeb;
    public string negativeUrlAndroid;
    public string negativeUrlIOS;
    public string negativeUrlWeb;
}

public class RetirementConfig {
    public BigInteger prestigeGainRate;
    public BigInteger prestigeRedDotMinimum;
    public BigInteger prestigeRedDotMultiplier;
}

[Serializable]
public class RewardConfig {
    public RewardType type;
    public Dictionary<string, object> parameters;
}

public class SessionConfig {
    public float autoSavePeriod;
    public float autoSavePeriodWeb;
    public float queueSavePeriod;
    public float pollTitleDataPeriod;
}

public class ShopConfig {
    public List<ShopItemConfig> items;
}

[Serializable]
public class ShopItemConfig {
    public string name;
    public ShopItemPurchaseType purchaseType;
    public List<Dictionary<string, object>> prereqs;
    public string resourceType;
    public BigInteger resourceCost;
    public string iapBundleName;
    public List<RewardConfig> rewards;
    public int featureOrder;
}

public class SpellConfig {
    public string name;
    public List<Dictionary<string, object>> prereqs;
    public List<EffectConfig> effects;
    public int duration;
    public int cooldown;
}

[Serializable]
public class TrophiesConfig {
    public List<TrophyItemConfig> trophyItems;
}

[Serializable]
public class TrophyItemConfig {
    public string name;
    public string type;
    public List<Dictionary<string, object>> objectives;
    public List<RewardConfig> rewards;
}

public class UpgradeItemConfig {
    public string name;
    public Dictionary<string, BigInteger> cost;
    public List<Dictionary<string, object>> prereqs;

    public string effectType;
    public Dictionary<string, object> effectOptions;
}

public class UpgradesConfig {
    public int buyAllUnlockLevel;
    public List<string> upgrades;
}

[Serializable]
public class UserEventScheduleConfig {
    public string name;
    public string templateName;
    public string highlightItem;
    /// <summary>
    /// These prerequisites are the only source for the schedule's dates: the "start" and "end"
    /// entries are looked up below.
    /// </summary>
    public List<Dictionary<string, object>> prereqs;

    /// <summary>
    /// -1 marks a timestamp that has not been read yet. After the first read it holds the parsed
    /// date, or 0 when there is no usable prerequisite. The cache is never reset, so later edits to
    /// prereqs are not picked up.
    /// </summary>
    private int m_startTimestamp = -1;
    /// <summary>
    /// This uses the same -1 sentinel as m_startTimestamp but is tracked separately, so reading one
    /// date never parses the other.
    /// </summary>
    private int m_endTimestamp = -1;

    public int GetTimeLeftToStart() {
        // When the schedule has no usable start prerequisite, the cached value is 0, and 0 is what
        // gets passed on here.
        return TimeHelper.GetTimeRemainingUntilEvent(GetStartTimestamp());
    }

    /// <summary>
    /// Only the first "start" prerequisite counts, and any others are ignored. The literal must
    /// stay equal to PrerequisiteType.START.
    /// </summary>
    private int GetStartTimestamp() {
        // The cache counts as filled for any value of 0 or more. Only the initial -1 triggers the
        // prerequisite lookup.
        if (m_startTimestamp < 0) {
            // Set before parsing so that a missing prerequisite leaves 0 and the lookup is not
            // repeated.
            m_startTimestamp = 0;

            // This filters the prerequisite list by the "start" type. The result may be null or
            // empty, and both cases keep the 0 set above.
            List<Dictionary<string, object>> prereqsStart = PrerequisiteHelper.GetPrerequisites(prereqs, "start");
            if (prereqsStart != null && prereqsStart.Count > 0) {
                Dictionary<string, object> prereqStart = prereqsStart[0];
                if (prereqStart != null) {
                    // ParseDate receives the whole prerequisite dictionary rather than a single
                    // field, and its result replaces the 0 placeholder.
                    m_startTimestamp = DictParserUtil.ParseDate(prereqStart);
                }
            }
        }
        return m_startTimestamp;
    }

    public int GetTimeLeftToEnd() {
        // This behaves the same as GetTimeLeftToStart but is measured against the end date, which
        // is 0 when no "end" prerequisite exists.
        return TimeHelper.GetTimeRemainingUntilEvent(GetEndTimestamp());
    }

    /// <summary>
    /// Mirrors GetStartTimestamp but uses the first "end" prerequisite, with the same caching and
    /// the same 0 fallback.
    /// </summary>
    private int GetEndTimestamp() {
        if (m_endTimestamp < 0) {
            // The value is set to 0 before the lookup for the same reason as in GetStartTimestamp:
            // a missing "end" entry is remembered instead of being looked up again.
            m_endTimestamp = 0;

            // Only the type literal differs from the start lookup. This string must stay equal to
            // the end prerequisite type the data uses.
            List<Dictionary<string, object>> prereqsEnd = PrerequisiteHelper.GetPrerequisites(prereqs, "end");
            if (prereqsEnd != null && prereqsEnd.Count > 0) {
                Dictionary<string, object> prereqEnd = prereqsEnd[0];
                if (prereqEnd != null) {
                    m_endTimestamp = DictParserUtil.ParseDate(prereqEnd);
                }
            }
        }
        return m_endTimestamp;
    }
}

/// <summary>
/// Names the per-event config files. Each getter asks ConfigManager for its file under
/// "config/user_events".
/// </summary>
[Serializable]
public class UserEventTemplateConfig {
    public string name;
    /// <summary>
    /// Each of these strings is a filename inside config/user_events, not inline data. An empty
    /// value makes the matching getter return null.
    /// </summary>
    public string investments;
    public string upgrades;
    public string candidates;
    public string shop;
    public string trophies;

    /// <summary>
    /// Nothing is cached at this level, so every call goes back to ConfigManager with the same
    /// filename.
    /// </summary>
    public InvestmentsConfig GetInvestmentsConfig() {
        return GetConfig<InvestmentsConfig>(investments);
    }

    public UpgradesConfig GetUpgradesConfig() {
        return GetConfig<UpgradesConfig>(upgrades);
    }

    public CandidatesConfig GetCandidatesConfig() {
        return GetConfig<CandidatesConfig>(candidates);
    }

    public ShopConfig GetShopConfig() {
        return GetConfig<ShopConfig>(shop);
    }

    public TrophiesConfig GetTrophiesConfig() {
        return GetConfig<TrophiesConfig>(trophies);
    }

    /// <summary>
    /// Returns default(T), which is null for these class types, when the filename is empty or the
    /// load fails. A warning tagged with the template name is logged, and callers must check for
    /// null.
    /// </summary>
    private T GetConfig<T>(string configFilename) {
        T config;
        config = default(T);

        // IsNullOrEmpty covers both null and the empty string, so ConfigManager is never asked for
        // a nameless file.
        if (string.IsNullOrEmpty(configFilename)) {
            Debug.LogWarning(name + ": filename is null or empty");
        } else {
            // The false argument is passed through to ConfigManager unchanged. Both the folder and
            // this flag are fixed for every user event section.
            config = MonoBehaviourSingleton<ConfigManager>.instance.GetConfig<T>("config/user_events", configFilename, false);
            // For the class types used here, this tests whether the load produced an object. On
            // failure the warning is prefixed with the template name, giving "name: unable to load
            // file x" for a template called name and a file called x.
            if (config == null) {
                Debug.LogWarning(name + ": unable to load file " + configFilename);
            }
        }

        // The result is either the loaded section or default(T). No exception is raised for a
        // missing filename or a failed load, so both cases only show up in the log.
        return config;
    }
}

[Serializable]
public class UserEventsConfig {
    public List<Dictionary<string, object>> prereqs;
    /// <summary>
    /// The templates supply the filenames through their getters, while the schedules supply names,
    /// template names and dates.
    /// </summary>
    public List<UserEventTemplateConfig> templates;
    public List<UserEventScheduleConfig> schedules;
}
