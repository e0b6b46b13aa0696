using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alvedex
{
    /// <summary>
    /// Static helpers that evaluate and describe unlock conditions. Each prerequisite is a
    /// dictionary whose type, read by DictParserUtil.ParseType, picks the check to run.
    /// </summary>
    public class PrerequisiteHelper
    {
        /// <summary>
        /// True only when at least one entry of the given type exists. Null or empty input gives
        /// false.
        /// </summary>
        public static bool HasPrerequisite(List<Dictionary<string, object>> prereqs, string type)
        {
            List<Dictionary<string, object>> prerequisites = PrerequisiteHelper.GetPrerequisites(prereqs, type);
            return prerequisites != null && prerequisites.Count > 0;
        }

        /// <summary>
        /// Returns null rather than an empty list when nothing matches or the input is null, so
        /// callers must null-check the result.
        /// </summary>
        public static List<Dictionary<string, object>> GetPrerequisites(List<Dictionary<string, object>> prereqs, string type)
        {
            List<Dictionary<string, object>> list = null;
            if (prereqs != null)
            {
                foreach (Dictionary<string, object> dictionary in prereqs)
                {
                    string text = DictParserUtil.ParseType(dictionary);
                    if (text == type)
                    {
                        if (list == null)
                        {
                            list = new List<Dictionary<string, object>>();
                        }
                        list.Add(dictionary);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// All conditions must pass. A null or empty list passes, null entries are skipped, and the
        /// loop stops at the first failure.
        /// </summary>
        public static bool CheckPrerequisites(List<Dictionary<string, object>> prereqs)
        {
            bool flag = true;
            if (prereqs != null)
            {
                foreach (Dictionary<string, object> prereq in prereqs)
                {
                    if (prereq != null && !PrerequisiteHelper.CheckPrerequisite(prereq))
                    {
                        flag = false;
                        break;
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// A null prerequisite or an unknown type yields false, so an unrecognised type in data
        /// locks the content instead of unlocking it.
        /// </summary>
        public static bool CheckPrerequisite(Dictionary<string, object> prereq)
        {
            bool flag = false;
            if (prereq != null)
            {
                string text = DictParserUtil.ParseType(prereq);
                switch (text)
                {
                    case "start":
                        flag = PrerequisiteHelper.CheckStart(prereq);
                        break;
                    case "end":
                        flag = PrerequisiteHelper.CheckEnd(prereq);
                        break;
                    case "disabled":
                        flag = PrerequisiteHelper.CheckDisabled(prereq);
                        break;
                    case "platform":
                        flag = PrerequisiteHelper.CheckPlatform(prereq);
                        break;
                    case "gameMode":
                        flag = PrerequisiteHelper.CheckGameMode(prereq);
                        break;
                    case "counter":
                        flag = PrerequisiteHelper.CheckCounter(prereq);
                        break;
                    case "flag":
                        flag = PrerequisiteHelper.CheckFlag(prereq);
                        break;
                    case "timer":
                        flag = PrerequisiteHelper.CheckTimer(prereq);
                        break;
                    case "statValue":
                        flag = PrerequisiteHelper.CheckStatValue(prereq);
                        break;
                    case "hasUpgrade":
                        flag = PrerequisiteHelper.CheckHasUpgrade(prereq);
                        break;
                    case "hasAlignment":
                        flag = PrerequisiteHelper.CheckHasAlignment(prereq);
                        break;
                    case "investmentAmount":
                        flag = PrerequisiteHelper.CheckInvestmentAmount(prereq);
                        break;
                    case "alignmentInvestmentAmount":
                        flag = PrerequisiteHelper.CheckAlignmentInvestmentAmount(prereq);
                        break;
                    case "stafferAmount":
                        flag = PrerequisiteHelper.CheckStafferAmount(prereq);
                        break;
                    case "prestigeAmount":
                        flag = PrerequisiteHelper.CheckPrestigeAmount(prereq);
                        break;
                    case "candidateLevel":
                        flag = PrerequisiteHelper.CheckCandidateLevel(prereq);
                        break;
                    case "candidateGender":
                        flag = PrerequisiteHelper.CheckCandidateGender(prereq);
                        break;
                    case "trophyAmount":
                        flag = PrerequisiteHelper.CheckTrophyAmount(prereq);
                        break;
                    case "endorsementAmount":
                        flag = PrerequisiteHelper.CheckEndorsementAmount(prereq);
                        break;
                    default:
                        Debug.LogError("Unknown prerequisite type " + text);
                        break;
                }
            }
            return flag;
        }

        /// <summary>
        /// Passes once the server time has reached the parsed date. The bound is inclusive, so it
        /// passes on the exact second.
        /// </summary>
        private static bool CheckStart(Dictionary<string, object> prereq)
        {
            bool result = false;
            int num = DictParserUtil.ParseDate(prereq);
            if (num <= MonoBehaviourSingleton<TimeManager>.instance.serverTime)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Passes while the server time has not yet passed the parsed date. The end second itself
        /// still counts as open.
        /// </summary>
        private static bool CheckEnd(Dictionary<string, object> prereq)
        {
            bool result = false;
            int num = DictParserUtil.ParseDate(prereq);
            if (num >= MonoBehaviourSingleton<TimeManager>.instance.serverTime)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// A parsed value of true means the content is switched off, so the check returns its
        /// negation.
        /// </summary>
        private static bool CheckDisabled(Dictionary<string, object> prereq)
        {
            bool flag = DictParserUtil.ParseBool(prereq);
            return !flag;
        }

        /// <summary>
        /// Only Android, iPhone and WebGL players can pass. Any other runtime platform fails even
        /// if its name is listed, and a missing list also fails.
        /// </summary>
        private static bool CheckPlatform(Dictionary<string, object> prereq)
        {
            bool result = false;
            RuntimePlatform platform = SystemInfoHelper.platform;
            List<string> list = DictParserUtil.ParseList<string>(prereq);
            if (list != null)
            {
                if ((platform == RuntimePlatform.Android && list.Contains("Android")) || (platform == RuntimePlatform.IPhonePlayer && list.Contains("IPhonePlayer")) || (platform == RuntimePlatform.WebGLPlayer && list.Contains("WebGLPlayer")))
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// A game mode name that Enum.Parse cannot match throws. The exception is caught, logged
        /// and treated as a failed check.
        /// </summary>
        private static bool CheckGameMode(Dictionary<string, object> prereq)
        {
            bool result = false;
            try
            {
                string meta = DictParserUtil.ParseString(prereq);
                GameMode gameMode = (GameMode)Enum.Parse(typeof(GameMode), meta);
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
        /// The bool picks the direction. True requires counter &gt;= amount, and false requires
        /// counter &lt; amount. For example, with an amount of 3, a counter of 3 passes when the
        /// bool is true and fails when it is false.
        /// </summary>
        private static bool CheckCounter(Dictionary<string, object> prereq)
        {
            bool result = false;
            string key = DictParserUtil.ParseString(prereq);
            int num = DictParserUtil.ParseInt(prereq);
            bool flag = DictParserUtil.ParseBool(prereq);
            int counter = MonoBehaviourSingleton<UserManager>.instance.GetCounter(key, true);
            result = ((!flag) ? (counter < num) : (counter >= num));
            return result;
        }

        /// <summary>
        /// Passes when the stored flag equals the expected value, so an expected value of false
        /// passes for a flag that is unset or false.
        /// </summary>
        private static bool CheckFlag(Dictionary<string, object> prereq)
        {
            bool result = false;
            string key = DictParserUtil.ParseString(prereq);
            bool flag = DictParserUtil.ParseBool(prereq);
            bool flag2 = MonoBehaviourSingleton<UserManager>.instance.GetFlag(key, true);
            result = (flag == flag2);
            return result;
        }

        /// <summary>
        /// A stored timer of 0 is treated as never started. With the bool true, the check needs a
        /// started timer whose start plus duration has been reached: start 1000 and duration 60
        /// pass from server time 1060. With the bool false, the check needs a timer that is
        /// unstarted or still running.
        /// </summary>
        private static bool CheckTimer(Dictionary<string, object> prereq)
        {
            bool result = false;
            string key = DictParserUtil.ParseString(prereq);
            int num = DictParserUtil.ParseInt(prereq);
            bool flag = DictParserUtil.ParseBool(prereq);
            int timer = MonoBehaviourSingleton<UserManager>.instance.GetTimer(key, true, 0);
            // Plain int addition, so a very large start plus duration can overflow and wrap
            // negative.
            int num2 = timer + num;
            int serverTime = MonoBehaviourSingleton<TimeManager>.instance.serverTime;
            result = ((!flag) ? (timer == 0 || num2 > serverTime) : (timer > 0 && num2 <= serverTime));
            return result;
        }

        /// <summary>
        /// A stat type of "gameplay" reads the live gameplay stat. Any other stat type reads the
        /// value saved on the user. A null stat value fails the check.
        /// </summary>
        private static bool CheckStatValue(Dictionary<string, object> prereq)
        {
            bool result = false;
            BigInteger b = DictParserUtil.ParseBigInt(prereq);
            string statType = DictParserUtil.ParseStatType(prereq);
            string statName = DictParserUtil.ParseStatName(prereq);
            BigInteger statValue = null;
            if (statType == "gameplay")
            {
                statValue = MonoBehaviourSingleton<GameplayStatManager>.instance.GetGameplayStatValue(statName);
            }
            else
            {
                statValue = MonoBehaviourSingleton<UserManager>.instance.GetSavedStatValue(statType, statName);
            }
            if (statValue != null && statValue >= b)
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

        /// <summary>
        /// The literal "any" means any alignment at all. Every other value names one alignment.
        /// </summary>
        private static bool CheckHasAlignment(Dictionary<string, object> prereq)
        {
            string text = DictParserUtil.ParseString(prereq);
            if (text == "any")
            {
                return MonoBehaviourSingleton<CandidateManager>.instance.HasAnyAlignment();
            }
            return MonoBehaviourSingleton<CandidateManager>.instance.HasAlignment(text);
        }

        private static bool CheckInvestmentAmount(Dictionary<string, object> prereq)
        {
            string type = DictParserUtil.ParseInvestment(prereq);
            int investmentAmount = MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentAmount(type);
            int b = DictParserUtil.ParseInt(prereq);
            return investmentAmount >= b;
        }

        /// <summary>
        /// "all" sums across every investment. Otherwise only the investments configured for the
        /// named alignment are summed, and if no configs come back the total stays 0.
        /// </summary>
        private static bool CheckAlignmentInvestmentAmount(Dictionary<string, object> prereq)
        {
            string value = DictParserUtil.ParseString(prereq);
            int b = DictParserUtil.ParseInt(prereq);
            int num = 0;
            if (value == "all")
            {
                num = MonoBehaviourSingleton<InvestmentManager>.instance.GetAllInvestmentsAmount();
            }
            else
            {
                List<InvestmentItemConfig> investmentConfigsByAlignment = MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentConfigsByAlignment(new List<string>
                {
                    value
                });
                if (investmentConfigsByAlignment != null)
                {
                    foreach (InvestmentItemConfig investmentItemConfig in investmentConfigsByAlignment)
                    {
                        num += MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentAmount(investmentItemConfig.name);
                    }
                }
            }
            return num >= b;
        }

        private static bool CheckStafferAmount(Dictionary<string, object> prereq)
        {
            BigInteger b = DictParserUtil.ParseBigInt(prereq);
            return MonoBehaviourSingleton<GameplayStatManager>.instance.GetGameplayStatValue("staffers") >= b;
        }

        private static bool CheckPrestigeAmount(Dictionary<string, object> prereq)
        {
            BigInteger amount = DictParserUtil.ParseBigInt(prereq);
            return MonoBehaviourSingleton<ResourceManager>.instance.HasResourceAmount("Prestige", amount);
        }

        private static bool CheckCandidateLevel(Dictionary<string, object> prereq)
        {
            int b = DictParserUtil.ParseInt(prereq);
            return MonoBehaviourSingleton<CandidateManager>.instance.GetCandidateLevel() >= b;
        }

        private static bool CheckCandidateGender(Dictionary<string, object> prereq)
        {
            string b = DictParserUtil.ParseString(prereq);
            return MonoBehaviourSingleton<CandidateManager>.instance.GetGender() == b;
        }

        private static bool CheckTrophyAmount(Dictionary<string, object> prereq)
        {
            int b = DictParserUtil.ParseInt(prereq);
            return MonoBehaviourSingleton<TrophyManager>.instance.currTrophies >= b;
        }

        private static bool CheckEndorsementAmount(Dictionary<string, object> prereq)
        {
            string name = DictParserUtil.ParseString(prereq);
            int b = DictParserUtil.ParseInt(prereq);
            return MonoBehaviourSingleton<EndorsementManager>.instance.GetEndorsementAmount(name) >= b;
        }

        /// <summary>
        /// Builds the localization key "prereq_" + type and fills named placeholders for the text
        /// lookup. Null input gives an empty string.
        /// </summary>
        public static string LocalizePrerequisite(Dictionary<string, object> prereq)
        {
            string result = string.Empty;
            if (prereq != null)
            {
                string text = DictParserUtil.ParseType(prereq);
                string text2 = "prereq_" + text;
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                switch (text)
                {
                    // These types add no placeholders. Their text comes from the base key alone,
                    // and it still goes through the lookup after the switch.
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
                            dictionary.Add("upgrade", MonoBehaviourSingleton<LocalizationManager>.instance.GetText("upgrade_title_" + key, null));
                            break;
                        }
                    case "hasAlignment":
                        {
                            string text3 = DictParserUtil.ParseString(prereq);
                            dictionary.Add("alignment", AlignmentUtil.GetLocalizedAlignmentName(text3));
                            break;
                        }
                    case "investmentAmount":
                        {
                            string key = DictParserUtil.ParseInvestment(prereq);
                            int num = DictParserUtil.ParseInt(prereq);
                            dictionary.Add("investment", MonoBehaviourSingleton<InvestmentManager>.instance.GetLocalizedName(key));
                            // The "#,###,###" format yields an empty string for 0, so a zero
                            // amount leaves the placeholder blank.
                            dictionary.Add("amount", num.ToString("#,###,###"));
                            break;
                        }
                    case "alignmentInvestmentAmount":
                        {
                            string value = DictParserUtil.ParseString(prereq);
                            int num2 = DictParserUtil.ParseInt(prereq);
                            if (value == "all")
                            {
                                // The key switches to the "_all" variant, and no alignment
                                // placeholder is added because no single alignment applies.
                                text2 += "_all";
                            }
                            else
                            {
                                dictionary.Add("alignment", AlignmentUtil.GetLocalizedAlignmentName(value));
                            }
                            dictionary.Add("amount", num2.ToString("#,###,###"));
                            break;
                        }
                    case "stafferAmount":
                        {
                            BigInteger bigInteger = DictParserUtil.ParseBigInt(prereq);
                            dictionary.Add("amount", BigIntegerUtil.Abbreviate(bigInteger, 3, true));
                            break;
                        }
                    case "prestigeAmount":
                        {
                            BigInteger bigInteger2 = DictParserUtil.ParseBigInt(prereq);
                            dictionary.Add("amount", BigIntegerUtil.Abbreviate(bigInteger2, 3, true));
                            break;
                        }
                    case "candidateLevel":
                        {
                            int num3 = DictParserUtil.ParseInt(prereq);
                            dictionary.Add("seatName", MonoBehaviourSingleton<CandidateManager>.instance.GetSeatNameLocalized(num3));
                            dictionary.Add("seatNumber", num3.ToString());
                            break;
                        }
                    case "candidateGender":
                        {
                            string text4 = DictParserUtil.ParseString(prereq);
                            dictionary.Add("gender", MonoBehaviourSingleton<LocalizationManager>.instance.GetText("gender_name_" + text4, null));
                            break;
                        }
                    case "trophyAmount":
                        {
                            int num4 = DictParserUtil.ParseInt(prereq);
                            dictionary.Add("amount", num4.ToString("#,###,###"));
                            break;
                        }
                    case "endorsementAmount":
                        {
                            string key = DictParserUtil.ParseString(prereq);
                            int num5 = DictParserUtil.ParseInt(prereq);
                            // Only an amount of exactly 1 uses the "_singular" key. Zero and
                            // negative amounts take "_plural", for example
                            // "prereq_endorsementAmount_plural".
                            text2 += ((num5 != 1) ? "_plural" : "_singular");
                            dictionary.Add("endorsement", MonoBehaviourSingleton<LocalizationManager>.instance.GetText("endorsement_name_" + key, null));
                            dictionary.Add("amount", num5.ToString("#,###,###"));
                            break;
                        }
                    default:
                        // The lookup still runs after an unknown type, using the base key with no
                        // placeholders.
                        Debug.LogError("Unknown prerequisite type " + text);
                        break;
                }
                result = MonoBehaviourSingleton<LocalizationManager>.instance.GetText(text2, dictionary);
            }
            return result;
        }
    }
}
