/*
 * Generic helpers for enums: listing every value of an enum type and turning a name into a member.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alvedex
{
    public class EnumUtil
    {
        /// <summary>
        /// The array cast only works when T is an enum type.
        /// </summary>
        public static IEnumerable<T> GetValues<T>() // ie var oddOrEvens = EnumUtil.GetValues<OddOrEven>();
        {
            return (T[])Enum.GetValues(typeof(T));
        }
        public static T Parse<T>(string value)
        {
            T result = default(T);
            // A null or empty string returns default(T) with no warning; an unknown name logs a
            // warning and also returns default(T).
            if (!string.IsNullOrEmpty(value))
            {
                try
                {
                    result = (T)Enum.Parse(typeof(T), value);
                }
                catch (ArgumentException)
                {
                    Debug.LogWarning(value + " is not a member of the " + typeof(T).ToString() + " enumerator.");
                }
            }
            return result;
        }
    }
}
