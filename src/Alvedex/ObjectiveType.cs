/*
 * Names the objective kinds, which are a stat value, a total investment amount and an event
 * resource amount.
 */
namespace Alvedex {

    public class ObjectiveType {
        public const string STAT_VALUE                  = "statValue";

        public const string ALL_INVESTMENT_AMOUNT       = "allInvestmentAmount";

        public const string EVENT_RESOURCE_AMOUNT       = "eventResourceAmount";
    }
}
