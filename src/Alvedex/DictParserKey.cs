/*
 * String constants for a type key and for the value kinds bool, string, int, bigInt, date, list,
 * stat type, stat name and investment.
 */
namespace Alvedex {

    public class DictParserKey {
        public const string TYPE        = "type";
        public const string BOOL        = "bool";
        public const string STRING      = "string";
        public const string INT         = "int";
        public const string BIG_INT     = "bigInt";
        public const string DATE        = "date";
        public const string LIST        = "list";
        public const string STAT_TYPE   = "statType";
        public const string STAT_NAME   = "statName";
        public const string INVESTMENT  = "investment";
    }
}
