/*
 * String identifiers for prerequisite kinds, grouped as start and end markers, disabled, platform
 * and game mode conditions, counters, flags and timers, stat values, and user event checks on
 * upgrades, alignments, investments, staffers, prestige, candidates, trophies and endorsements.
 */
namespace Alvedex {

    public class PrerequisiteType {
        public const string START = "start";
        public const string END = "end";

        public const string DISABLED    = "disabled";
        public const string PLATFORM    = "platform";
        public const string GAME_MODE   = "gameMode";

        public const string COUNTER     = "counter";
        public const string FLAG        = "flag";
        public const string TIMER       = "timer";

        /// <summary>
        /// Shares its string value with ObjectiveType.STAT_VALUE.
        /// </summary>
        public const string STAT_VALUE  = "statValue";

        // User event-related
        public const string HAS_UPGRADE                     = "hasUpgrade";
        public const string HAS_ALIGNMENT                   = "hasAlignment";

        public const string INVESTMENT_AMOUNT               = "investmentAmount";
        /// <summary>
        /// Uses the same amount check as INVESTMENT_AMOUNT, with an alignment qualifier added.
        /// </summary>
        public const string ALIGNMENT_INVESTMENT_AMOUNT     = "alignmentInvestmentAmount";

        public const string STAFFER_AMOUNT                  = "stafferAmount";

        public const string PRESTIGE_AMOUNT                 = "prestigeAmount";

        public const string CANDIDATE_LEVEL                 = "candidateLevel";
        public const string CANDIDATE_GENDER                = "candidateGender";

        public const string TROPHY_AMOUNT                   = "trophyAmount";

        public const string ENDORSEMENT_AMOUNT              = "endorsementAmount";
    }
}
