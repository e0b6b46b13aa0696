/*
 * Reads typed values out of loosely typed string-keyed dictionaries, each public method looking up
 * one fixed key ("bool", "int", "list" and so on) and passing it to ParseDictionaryValue with the
 * conversion to apply. That private method logs an error and returns null for a null dictionary, a
 * missing key, a null value or a failed parse, and callers turn that null into null, false or 0.
 * Dates are turned into Unix timestamps through TimeUtil.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Alvedex
{
    public static class DictParserUtil
    {
        /// <summary>
        /// Chooses which conversion ParseDictionaryValue applies to the raw value.
        /// </summary>
        private enum ValueType
        {
            OBJECT = 0,
            BOOL = 1,
            INT = 2,
            STRING = 3,
            DATE = 4
        }

        public static string ParseType(Dictionary<string, object> dict)
        {
            // Like the other string readers, this returns null when its entry is missing or null.
            return (string)ParseDictionaryValue(dict, "type", ValueType.STRING);
        }
        public static bool ParseBool(Dictionary<string, object> dict)
        {
            // A missing or unparsable value makes ParseDictionaryValue log it and return null,
            // which reads as false here and as 0 for ints and dates.
            return (bool)(ParseDictionaryValue(dict, "bool", ValueType.BOOL) ?? false);
        }
        public static int ParseInt(Dictionary<string, object> dict)
        {
            return (int)(ParseDictionaryValue(dict, "int", ValueType.INT) ?? 0);
        }
        /// <summary>
        /// The number is stored as a string under "bigInt" and read with the STRING conversion
        /// before the BigInteger is built from it.
        /// </summary>
        public static BigInteger ParseBigInt(Dictionary<string, object> dict)
        {
            string digits = (string)ParseDictionaryValue(dict, "bigInt", ValueType.STRING);
            return new BigInteger(digits);
        }
        public static string ParseString(Dictionary<string, object> dict)
        {
            return (string)ParseDictionaryValue(dict, "string", ValueType.STRING);
        }
        public static string ParseStatType(Dictionary<string, object> dict)
        {
            return (string)ParseDictionaryValue(dict, "statType", ValueType.STRING);
        }
        public static string ParseStatName(Dictionary<string, object> dict)
        {
            return (string)ParseDictionaryValue(dict, "statName", ValueType.STRING);
        }
        public static string ParseInvestment(Dictionary<string, object> dict)
        {
            return (string)ParseDictionaryValue(dict, "investment", ValueType.STRING);
        }
        public static int ParseDate(Dictionary<string, object> dict)
        {
            return (int)(ParseDictionaryValue(dict, "date", ValueType.DATE) ?? 0);
        }
        /// <summary>
        /// Returns null when the "list" entry is missing or null; otherwise the raw object,
        /// whatever collection type it was stored as, is serialized back to JSON and deserialized
        /// as List&lt;T&gt;, which converts each element to T.
        /// </summary>
        public static List<T> ParseList<T>(Dictionary<string, object> dict)
        {
            List<T> result = null;
            object rawList = ParseDictionaryValue(dict, "list", ValueType.OBJECT);
            if (rawList != null)
            {
                result = JsonConvert.DeserializeObject<List<T>>(JsonConvert.SerializeObject(rawList));
            }
            return result;
        }
        /// <summary>
        /// The shared lookup behind every public parser, where each failure path logs and returns
        /// null so the fallback value is left to the caller.
        /// </summary>
        private static object ParseDictionaryValue(Dictionary<string, object> dict, string key, ValueType type)
        {
            object result = null;

            if (dict == null)
            {
                Debug.LogError("Dictionary is empty.");
                return result;
            }

            object value = null;
            if (!dict.TryGetValue(key, out value))
            {
                Debug.LogError("Dictionary value is missing: " + key);
                return result;
            }

            if (value == null)
            {
                Debug.LogError("Dictionary value is NULL: " + key);
                return result;
            }

            switch (type)
            {
                case ValueType.OBJECT:
                    result = value;
                    break;
                case ValueType.BOOL:
                    // Going through ToString lets both a stored bool and a string such as "True"
                    // parse.
                    string boolText = value.ToString().ToLower();
                    if (bool.TryParse(boolText, out bool boolValue))
                    {
                        result = boolValue;
                    }
                    else
                    {
                        Debug.LogError("Unable to parse bool value: " + boolText);
                    }
                    break;
                case ValueType.INT:
                    // ToString accepts numeric values of any width as well as digit strings; a
                    // value outside int range, such as 3000000000, fails TryParse and is logged.
                    string intText = value.ToString();
                    if (int.TryParse(intText, out int intValue))
                    {
                        result = intValue;
                    }
                    else
                    {
                        Debug.LogError("Unable to parse int value: " + intText);
                    }
                    break;
                case ValueType.STRING:
                    // A direct cast, so a value that is not a string throws InvalidCastException
                    // instead of being logged; the DATE case casts the same way.
                    result = (string)value;
                    break;
                case ValueType.DATE:
                    string dateText = (string)value;
                    // Parsed with the invariant culture, so every device locale reads the same date.
                    if (DateTime.TryParse(dateText, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                    {
                        result = TimeUtil.ToUnixTimestamp(date);
                    }
                    else
                    {
                        Debug.LogError("Unable to parse date value: " + dateText);
                    }
                    break;
                default:
                    Debug.LogError("Unsupported value type: " + type);
                    break;
            }

            return result;
        }
    }
}
