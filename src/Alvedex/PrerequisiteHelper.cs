/*
 * Evaluates and describes unlock conditions that arrive as string-keyed dictionaries, each
 * carrying a type read by DictParserUtil.ParseType. CheckPrerequisite sends each entry to a
 * private checker for its type. The checker reads its values from the dictionary and compares them
 * with the live state of singleton managers such as TimeManager, UserManager, CandidateManager and
 * InvestmentManager. CheckPrerequisites combines a list with AND, and LocalizePrerequisite builds
 * display text from the same type strings. The class keeps no state of its own, so every result
 * reflects the managers' values at the moment of the call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alvedex
{
    public class PrerequisiteHelper
    {
        /// <summary>
        /// Returns true only when at least one entry has the given type; a null list or no match
        /// gives false because GetPrerequisites returns null in both cases.
        /// </summary>
        public static bool HasPrerequisite(List<Dictionary<string, object>> prereqs, string type)
        {
            List<Dictionary<string, object>> prerequisites = PrerequisiteHelper.GetPrerequisites(prereqs, type);
            return prerequisites != null && prerequisites.Count > 0;
        }

        /// <summary>
        /// Keeps input order and adds the same dictionary instances it was given; the result is
        /// null, never an empty list, when prereqs is null or nothing matches, so callers must
        /// null-check it.
        /// </summary>
        public static List<Dictionary<string, object>> GetPrerequisites(List<Dictionary<string, object>> prereqs, string type)
        {
            List<Dictionary<string, object>> matches = null;
            if (prereqs != null)
            {
                foreach (Dictionary<string, object> prereq in prereqs)
                {
                    if (DictParserUtil.ParseType(prereq) == type)
                    {
                        if (matches == null)
                        {
                            // The list is created only on the first match, which is why an input
                            // with no match yields null.
                            matches = new List<Dictionary<string, object>>();
                        }
                        matches.Add(prereq);
                    }
                }
            }
            return matches;
        }

        /// <summary>
        /// A null or empty list passes, and null entries are skipped rather than counted as
        /// failures. The loop stops at the first failing entry, so later checks are never
        /// evaluated; an entry of unknown type fails and therefore fails the whole list.
        /// </summary>
        public static bool CheckPrerequisites(List<Dictionary<string, object>> prereqs)
        {
            bool allPassed = true;
            if (prereqs != null)
            {
                foreach (Dictionary<string, object> prereq in prereqs)
                {
                    if (prereq != null && !PrerequisiteHelper.CheckPrerequisite(prereq))
                    {
                        allPassed = false;
                        break;
                    }
                }
            }
            return allPassed;
        }

        /// <summary>
        /// A null dictionary or an unrecognised type returns false; the unknown case also logs an
        /// error. Each type string must match a case label exactly, including case.
        /// </summary>
        public static bool CheckPrerequisite(Dictionary<string, object> prereq)
        {
            bool passed = false;
            if (prereq != null)
            {
                string prereqType = DictParserUtil.ParseType(prereq);
                switch (prereqType)
                {
                    case "start":
                        passed = PrerequisiteHelper.CheckStart(prereq);
                        break;
                    case "end":
                        passed = PrerequisiteHelper.CheckEnd(prereq);
                        break;
                    case "disabled":
                        passed = PrerequisiteHelper.CheckDisabled(prereq);
                        break;
                    case "platform":
                        passed = PrerequisiteHelper.CheckPlatform(prereq);
                        break;
                    case "gameMode":
                        passed = PrerequisiteHelper.CheckGameMode(prereq);
                        break;
                    case "counter":
                        passed = PrerequisiteHelper.CheckCounter(prereq);
                        break;
                    case "flag":
                        passed = PrerequisiteHelper.CheckFlag(prereq);
                        break;
                    case "timer":
                        passed = PrerequisiteHelper.CheckTimer(prereq);
                        break;
                    case "statValue":
                        passed = PrerequisiteHelper.CheckStatValue(prereq);
                        break;
                    case "hasUpgrade":
                        passed = PrerequisiteHelper.CheckHasUpgrade(prereq);
                        break;
                    case "hasAlignment":
                        passed = PrerequisiteHelper.CheckHasAlignment(prereq);
                        break;
                    case "investmentAmount":
                        passed = PrerequisiteHelper.CheckInvestmentAmount(prereq);
                        break;
                    case "alignmentInvestmentAmount":
                        passed = PrerequisiteHelper.CheckAlignmentInvestmentAmount(prereq);
                        break;
                    case "stafferAmount":
                        passed = PrerequisiteHelper.CheckStafferAmount(prereq);
                        break;
                    case "prestigeAmount":
                        passed = PrerequisiteHelper.CheckPrestigeAmount(prereq);
                        break;
                    case "candidateLevel":
                        passed = PrerequisiteHelper.CheckCandidateLevel(prereq);
                        break;
                    case "candidateGender":
                        passed = PrerequisiteHelper.CheckCandidateGender(prereq);
                        break;
                    case "trophyAmount":
                        passed = PrerequisiteHelper.CheckTrophyAmount(prereq);
                        break;
                    case "endorsementAmount":
                        passed = PrerequisiteHelper.CheckEndorsementAmount(prereq);
                        break;
                    default:
                        // Falls through with passed still false, so an unknown type blocks
                        // whatever it guards.
                        Debug.LogError("Unknown prerequisite type " + prereqType);
                        break;
                }
            }
            return passed;
        }

        /// <summary>
        /// Inclusive lower bound: with a start of 1000 and a serverTime of 1000 the check passes,
        /// and at 999 it fails.
        /// </summary>
        private static bool CheckStart(Dictionary<string, object> prereq)
        {
            bool result = false;
            int startTime = DictParserUtil.ParseDate(prereq);
            if (startTime <= MonoBehaviourSingleton<TimeManager>.instance.serverTime)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Inclusive upper bound: the check passes while serverTime is at or before the parsed date
        /// and fails from one second later.
        /// </summary>
        private static bool CheckEnd(Dictionary<string, object> prereq)
        {
            bool result = false;
            int endTime = DictParserUtil.ParseDate(prereq);
            if (endTime >= MonoBehaviourSingleton<TimeManager>.instance.serverTime)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Inverts the flag, so an entry whose parsed value is true always fails and one with false
        /// always passes.
        /// </summary>
        private static bool CheckDisabled(Dictionary<string, object> prereq)
        {
            bool disabled = DictParserUtil.ParseBool(prereq);
            return !disabled;
        }

        /// <summary>
        /// Only Android, iPhone and WebGL players can pass, and only if the list holds the exact
        /// enum name for the running platform. A null list, or any other runtime platform, fails
        /// even when that platform's name is listed.
        /// </summary>
        private static bool CheckPlatform(Dictionary<string, object> prereq)
        {
            bool result = false;
            RuntimePlatform platform = SystemInfoHelper.platform;
            List<string> platforms = DictParserUtil.ParseList<string>(prereq);
            if (platforms != null)
            {
                if ((platform == RuntimePlatform.Android && platforms.Contains("Android")) || (platform == RuntimePlatform.IPhonePlayer && platforms.Contains("IPhonePlayer")) || (platform == RuntimePlatform.WebGLPlayer && platforms.Contains("WebGLPlayer")))
                {
                    result = true;
                }
            }
            return result;
        }

        private static bool CheckGameMode(Dictionary<string, object> prereq)
        {
            bool result = false;
            try
            {
                string gameModeName = DictParserUtil.ParseString(prereq);
                // Enum.Parse is case-sensitive here and throws on a null or unknown name; the
                // catch below turns any such failure into a logged error and a false result.
                GameMode gameMode = (GameMode)Enum.Parse(typeof(GameMode), gameModeName);
                if (MonoBehaviourSingleton<GameManager>.instance.gameMode == gameMode)
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Caught exception in CheckGameMode: " + ex.Message);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// The parsed bool picks the direction: true requires counter &gt;= amount, false requires
        /// counter &lt; amount. With a counter of 3 and an amount of 5, the first form fails and
        /// the second passes.
        /// </summary>
        private static bool CheckCounter(Dictionary<string, object> prereq)
        {
            bool result = false;
            string key = DictParserUtil.ParseString(prereq);
            int amount = DictParserUtil.ParseInt(prereq);
            bool atLeast = DictParserUtil.ParseBool(prereq);
            int counter = MonoBehaviourSingleton<UserManager>.instance.GetCounter(key, true);
            result = ((!atLeast) ? (counter < amount) : (counter >= amount));
            return result;
        }

        private static bool CheckFlag(Dictionary<string, object> prereq)
        {
            bool result = false;
            string key = DictParserUtil.ParseString(prereq);
            bool expectedValue = DictParserUtil.ParseBool(prereq);
            bool storedValue = MonoBehaviourSingleton<UserManager>.instance.GetFlag(key, true);
            // Passes on equality, so an entry expecting false passes whenever the stored flag is
            // false.
            result = (expectedValue == storedValue);
            return result;
        }

        /// <summary>
        /// A stored timer value of 0 is treated as never started. In elapsed mode an unstarted
        /// timer always fails; in not-elapsed mode it always passes. Example: timer 1000, duration
        /// 60, serverTime 1050 gives an endTime of 1060, so "elapsed" fails and "not elapsed"
        /// passes; at serverTime 1060 the results swap.
        /// </summary>
        private static bool CheckTimer(Dictionary<string, object> prereq)
        {
            bool result = false;
            string key = DictParserUtil.ParseString(prereq);
            int duration = DictParserUtil.ParseInt(prereq);
            bool expectElapsed = DictParserUtil.ParseBool(prereq);
            int timer = MonoBehaviourSingleton<UserManager>.instance.GetTimer(key, true, 0);
            int endTime = timer + duration;
            int serverTime = MonoBehaviourSingleton<TimeManager>.instance.serverTime;
            result = ((!expectElapsed) ? (timer == 0 || endTime > serverTime) : (timer > 0 && endTime <= serverTime));
            return result;
        }

        private static bool CheckStatValue(Dictionary<string, object> prereq)
        {
            bool result = false;
            BigInteger requiredAmount = DictParserUtil.ParseBigInt(prereq);
            string statType = DictParserUtil.ParseStatType(prereq);
            string statName = DictParserUtil.ParseStatName(prereq);
            // This BigInteger type accepts null, and null is kept as the marker for "stat not
            // found".
            BigInteger statValue = null;
            // Only the stat type "gameplay" reads live gameplay stats; every other type is looked
            // up in UserManager's saved stats by type and name.
            if (statType == "gameplay")
            {
                statValue = MonoBehaviourSingleton<GameplayStatManager>.instance.GetGameplayStatValue(statName);
            }
            else
            {
                statValue = MonoBehaviourSingleton<UserManager>.instance.GetSavedStatValue(statType, statName);
            }
            // A missing stat fails regardless of the required amount; otherwise the comparison is
            // inclusive.
            if (statValue != null && statValue >= requiredAmount)
            {
                result = true;
            }
            return result;
        }

        private static bool CheckHasUpgrade(Dictionary<string, object> prereq)
        {
            string name = DictParserUtil.ParseString(prereq);
            return MonoBehaviourSingleton<UpgradeManager>.instance.HasCompletedUpgrade(name);
        }

        private static bool CheckHasAlignment(Dictionary<string, object> prereq)
        {
            string alignment = DictParserUtil.ParseString(prereq);
            // The special value "any" passes when the candidate has any alignment at all, instead
            // of a specific one.
            if (alignment == "any")
            {
                return MonoBehaviourSingleton<CandidateManager>.instance.HasAnyAlignment();
            }
            return MonoBehaviourSingleton<CandidateManager>.instance.HasAlignment(alignment);
        }

        private static bool CheckInvestmentAmount(Dictionary<string, object> prereq)
        {
            string investmentName = DictParserUtil.ParseInvestment(prereq);
            int investmentAmount = MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentAmount(investmentName);
            int requiredAmount = DictParserUtil.ParseInt(prereq);
            // Inclusive comparison: holding exactly the required amount passes.
            return investmentAmount >= requiredAmount;
        }

        private static bool CheckAlignmentInvestmentAmount(Dictionary<string, object> prereq)
        {
            string alignment = DictParserUtil.ParseString(prereq);
            int requiredAmount = DictParserUtil.ParseInt(prereq);
            int totalAmount = 0;
            // The value "all" sums every investment. Any other value sums only the investments
            // configured for that single alignment.
            if (alignment == "all")
            {
                totalAmount = MonoBehaviourSingleton<InvestmentManager>.instance.GetAllInvestmentsAmount();
            }
            else
            {
                List<InvestmentItemConfig> investmentConfigsByAlignment = MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentConfigsByAlignment(new List<string>
                {
                    alignment
                });
                // When no configs come back, the total stays 0, so the check passes only if the
                // required amount is 0 or less.
                if (investmentConfigsByAlignment != null)
                {
                    foreach (InvestmentItemConfig investmentItemConfig in investmentConfigsByAlignment)
                    {
                        totalAmount += MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentAmount(investmentItemConfig.name);
                    }
                }
            }
            return totalAmount >= requiredAmount;
        }

        private static bool CheckStafferAmount(Dictionary<string, object> prereq)
        {
            BigInteger requiredAmount = DictParserUtil.ParseBigInt(prereq);
            // Staffer count is read as the gameplay stat named "staffers" and compared
            // inclusively.
            return MonoBehaviourSingleton<GameplayStatManager>.instance.GetGameplayStatValue("staffers") >= requiredAmount;
        }

        private static bool CheckPrestigeAmount(Dictionary<string, object> prereq)
        {
            BigInteger amount = DictParserUtil.ParseBigInt(prereq);
            // Defers the comparison entirely to ResourceManager's own amount check for the
            // "Prestige" resource.
            return MonoBehaviourSingleton<ResourceManager>.instance.HasResourceAmount("Prestige", amount);
        }

        private static bool CheckCandidateLevel(Dictionary<string, object> prereq)
        {
            int requiredLevel = DictParserUtil.ParseInt(prereq);
            return MonoBehaviourSingleton<CandidateManager>.instance.GetCandidateLevel() >= requiredLevel;
        }

        private static bool CheckCandidateGender(Dictionary<string, object> prereq)
        {
            string gender = DictParserUtil.ParseString(prereq);
            // Uses plain string equality, so case and spelling must match what CandidateManager
            // returns.
            return MonoBehaviourSingleton<CandidateManager>.instance.GetGender() == gender;
        }

        private static bool CheckTrophyAmount(Dictionary<string, object> prereq)
        {
            int requiredAmount = DictParserUtil.ParseInt(prereq);
            return MonoBehaviourSingleton<TrophyManager>.instance.currTrophies >= requiredAmount;
        }

        private static bool CheckEndorsementAmount(Dictionary<string, object> prereq)
        {
            string name = DictParserUtil.ParseString(prereq);
            int requiredAmount = DictParserUtil.ParseInt(prereq);
            return MonoBehaviourSingleton<EndorsementManager>.instance.GetEndorsementAmount(name) >= requiredAmount;
        }

        /// <summary>
        /// Builds the text key "prereq_" plus the type and fills named placeholders for the types
        /// that need values. A null prereq returns an empty string. An unknown type still looks up
        /// "prereq_&lt;type&gt;" with no replacements after logging an error.
        /// </summary>
        public static string LocalizePrerequisite(Dictionary<string, object> prereq)
        {
            string result = string.Empty;
            if (prereq != null)
            {
                string prereqType = DictParserUtil.ParseType(prereq);
                string localizationKey = "prereq_" + prereqType;
                Dictionary<string, string> replacements = new Dictionary<string, string>();
                switch (prereqType)
                {
                    // These types add no replacements, so their text is the key's plain localized
                    // string.
                    case "start":
                        break;
                    case "end":
                        break;
                    case "disabled":
                        break;
                    case "platform":
                        break;
                    case "gameMode":
                        break;
                    case "counter":
                        break;
                    case "flag":
                        break;
                    case "timer":
                        break;
                    case "statValue":
                        break;
                    case "hasUpgrade":
                        {
                            string key = DictParserUtil.ParseString(prereq);
                            // The upgrade's display title comes from the key "upgrade_title_" plus
                            // the upgrade name.
                            replacements.Add("upgrade", MonoBehaviourSingleton<LocalizationManager>.instance.GetText("upgrade_title_" + key, null));
                            break;
                        }
                    case "hasAlignment":
                        {
                            string alignment = DictParserUtil.ParseString(prereq);
                            replacements.Add("alignment", AlignmentUtil.GetLocalizedAlignmentName(alignment));
                            break;
                        }
                    case "investmentAmount":
                        {
                            string key = DictParserUtil.ParseInvestment(prereq);
                            int amount = DictParserUtil.ParseInt(prereq);
                            replacements.Add("investment", MonoBehaviourSingleton<InvestmentManager>.instance.GetLocalizedName(key));
                            // The "#,###,###" format groups digits using the current culture, e.g.
                            // 1234567 becomes "1,234,567"; an amount of 0 renders as an empty
                            // string because the format has no required digit.
                            replacements.Add("amount", amount.ToString("#,###,###"));
                            break;
                        }
                    case "alignmentInvestmentAmount":
                        {
                            string alignment = DictParserUtil.ParseString(prereq);
                            int amount = DictParserUtil.ParseInt(prereq);
                            if (alignment == "all")
                            {
                                // "all" switches to the key
                                // "prereq_alignmentInvestmentAmount_all", which gets no alignment
                                // placeholder, only the amount.
                                localizationKey += "_all";
                            }
                            else
                            {
                                replacements.Add("alignment", AlignmentUtil.GetLocalizedAlignmentName(alignment));
                            }
                            replacements.Add("amount", amount.ToString("#,###,###"));
                            break;
                        }
                    case "stafferAmount":
                        {
                            BigInteger amount = DictParserUtil.ParseBigInt(prereq);
                            // BigInteger amounts are shown abbreviated rather than digit-grouped
                            // like the int amounts.
                            replacements.Add("amount", BigIntegerUtil.Abbreviate(amount, 3, true));
                            break;
                        }
                    case "prestigeAmount":
                        {
                            BigInteger amount = DictParserUtil.ParseBigInt(prereq);
                            replacements.Add("amount", BigIntegerUtil.Abbreviate(amount, 3, true));
                            break;
                        }
                    case "candidateLevel":
                        {
                            int level = DictParserUtil.ParseInt(prereq);
                            // Both the seat's localized name and its bare number are supplied so
                            // the text can use either.
                            replacements.Add("seatName", MonoBehaviourSingleton<CandidateManager>.instance.GetSeatNameLocalized(level));
                            replacements.Add("seatNumber", level.ToString());
                            break;
                        }
                    case "candidateGender":
                        {
                            string gender = DictParserUtil.ParseString(prereq);
                            replacements.Add("gender", MonoBehaviourSingleton<LocalizationManager>.instance.GetText("gender_name_" + gender, null));
                            break;
                        }
                    case "trophyAmount":
                        {
                            int amount = DictParserUtil.ParseInt(prereq);
                            replacements.Add("amount", amount.ToString("#,###,###"));
                            break;
                        }
                    case "endorsementAmount":
                        {
                            string key = DictParserUtil.ParseString(prereq);
                            int amount = DictParserUtil.ParseInt(prereq);
                            // Only an amount of exactly 1 selects "_singular"; 0 and every other
                            // value give "_plural", e.g. "prereq_endorsementAmount_plural".
                            localizationKey += ((amount != 1) ? "_plural" : "_singular");
                            replacements.Add("endorsement", MonoBehaviourSingleton<LocalizationManager>.instance.GetText("endorsement_name_" + key, null));
                            replacements.Add("amount", amount.ToString("#,###,###"));
                            break;
                        }
                    default:
                        Debug.LogError("Unknown prerequisite type " + prereqType);
                        break;
                }
                // A single lookup after the switch uses whatever key suffix and replacements the
                // case set up.
                result = MonoBehaviourSingleton<LocalizationManager>.instance.GetText(localizationKey, replacements);
            }
            return result;
        }
    }
}
