/*
 * Turns integers of any size into short display strings and computes percentages from them.
 * Abbreviate reads the player's notation setting and sends the number to one of two formatters.
 * AbbreviateScientificNotation builds a mantissa and a power of ten. AbbreviateStandardNotation
 * keeps the leading digit group and adds a suffix that GetAbbreviation picks by digit count. Both
 * formatters work on the number's decimal string rather than on arithmetic, and both print the
 * full number with grouping below seven characters. CalculatePercent is separate: it scales with
 * BigInteger arithmetic first and converts to float only at the end.
 */
using UnityEngine;

namespace Alvedex
{
    public class BigIntegerUtil
    {
        /// <summary>
        /// Character count of number.ToString(), minus sign included, from which scientific form is
        /// used; at 7, 999999 prints in full and 1000000 gets a mantissa ending in "e6".
        /// </summary>
        private static int SCIENTIFIC_NOTATION_REQUIRED_LENGTH = 7;
        /// <summary>
        /// The same threshold for standard notation; GetAbbreviation's first non-empty suffix
        /// starts at 7 digits, so lowering this below 7 would pair a shortened number with an empty
        /// suffix.
        /// </summary>
        private static int STANDARD_NOTATION_REQUIRED_LENGTH = 7;

        /// <summary>
        /// Formats a number for display using the player's notation setting. Standard notation
        /// receives one extra place because it counts all digits shown, including those before the
        /// point.
        /// </summary>
        public static string Abbreviate(BigInteger number, int placesAfterDecimal = 3, bool trimTrailingZeros = true)
        {
            // The setting is read on every call, so a change in notation shows on the next
            // formatted value with nothing cached here.
            if (MonoBehaviourSingleton<UserGameSettingsManager>.instance.scientificNotation)
            {
                return AbbreviateScientificNotation(number, placesAfterDecimal, trimTrailingZeros);
            }
            return AbbreviateStandardNotation(number, placesAfterDecimal + 1, trimTrailingZeros);
        }
        private static string AbbreviateScientificNotation(BigInteger number, int placesAfterDecimal, bool trimTrailingZeros)
        {
            // A null number prints as "0" instead of reaching ToString.
            if (number == null)
            {
                return "0";
            }
            string formatted = string.Empty;
            // All formatting works on this decimal string, so the digit count, not a numeric
            // comparison, decides which branch runs.
            string digits = number.ToString();
            // Numbers with fewer than seven digits are shown in full, grouped with commas, e.g.
            // 123456 gives "123,456".
            if (digits.Length >= SCIENTIFIC_NOTATION_REQUIRED_LENGTH)
            {
                // Mantissa is the first digit, then up to placesAfterDecimal following digits.
                // With 3 places, 12345678 gives "1.234e7".
                formatted += digits[0];
                string fraction = string.Empty;
                // Copies at most placesAfterDecimal digits after the first; the break below only
                // matters when the number has fewer digits than that.
                for (int i = 1; i < placesAfterDecimal + 1; i++)
                {
                    // Reached when places run past the last digit, e.g. a 7-digit number with 8
                    // places copies its six remaining digits and stops.
                    if (i >= digits.Length)
                    {
                        break;
                    }
                    char digit = digits[i];
                    fraction += digit;
                }
                // Empty when placesAfterDecimal is 0 or less, so no point is added and the first
                // digit alone forms the mantissa.
                if (!string.IsNullOrEmpty(fraction))
                {
                    formatted = formatted + "." + fraction;
                }
                if (trimTrailingZeros)
                {
                    // Zeros are trimmed before the exponent is appended, because the exponent
                    // itself may end in zero.
                    formatted = StringUtil.TrimTrailingZeroes(formatted);
                }
                // The first digit sits at ten to the power of the length minus one, so an 8-digit
                // number ends in "e7".
                formatted = formatted + "e" + (digits.Length - 1);
            }
            else
            {
                // Only reached for numbers of six digits or fewer, which always fit in an int. A
                // leading minus sign counts toward the length.
                int.TryParse(digits.ToString(), out int result);
                // The ',' in the pattern is the group separator of the current culture, which
                // string interpolation formats with.
                formatted = $"{result:#,##0}";
            }
            return formatted;
        }
        private static string AbbreviateStandardNotation(BigInteger number, int placesToShow, bool trimTrailingZeros)
        {
            if (number == null)
            {
                return "0";
            }
            string formatted = string.Empty;
            string digits = number.ToString();
            // Beyond 309 digits GetAbbreviation has no suffix, so scientific notation is used
            // regardless of the setting; placesToShow has the extra place taken off again.
            if (digits.Length > 309)
            {
                formatted = AbbreviateScientificNotation(number, placesToShow - 1, trimTrailingZeros);
            }
            else if (digits.Length >= STANDARD_NOTATION_REQUIRED_LENGTH)
            {
                // Digits in the leading group: the length mod 3, with 0 mapped to 3. 12345678 has
                // 8 digits, giving 2, and with 4 places shown the text becomes "12.34M".
                int leadingDigitCount = digits.Length % 3;
                leadingDigitCount = ((leadingDigitCount != 0) ? leadingDigitCount : 3);
                // The leading group is always shown whole, even when placesToShow is smaller.
                for (int i = 0; i < placesToShow || i < leadingDigitCount; i++)
                {
                    // Stops when placesToShow exceeds the digit count; 1234567 with 10 places
                    // copies all 7 digits, has its point inserted after 1, and shows "1.234567M".
                    if (i >= digits.Length)
                    {
                        break;
                    }
                    formatted += digits[i];
                }
                // With no digits past the leading group there is no point to insert.
                if (formatted.Length > leadingDigitCount)
                {
                    formatted = formatted.Insert(leadingDigitCount, ".");
                }
                if (trimTrailingZeros)
                {
                    // Runs before the suffix is appended, so only the digit part is trimmed.
                    formatted = StringUtil.TrimTrailingZeroes(formatted);
                }
                // With the threshold at 7, lengths reaching here run from 7 to 309, and
                // GetAbbreviation maps each of them to a non-empty suffix.
                formatted += GetAbbreviation(digits.Length);
            }
            else
            {
                int.TryParse(digits, out int result);
                formatted = $"{result:#,##0}";
            }
            return formatted;
        }
        /// <summary>
        /// Maps a digit count to a suffix in steps of three digits: 7 to 9 digits give "M", 10 to
        /// 12 give "B", and so on. More than 309 digits give null.
        /// </summary>
        private static string GetAbbreviation(int numberLength)
        {
            // Branch limits are multiples of three, so each suffix matches one leading group: a
            // 9-digit number shows a three-digit group before "M", and a 10-digit number starts
            // "B" with a one-digit group.
            string result = null;
            // Lengths of six or fewer get an empty suffix; with the threshold at 7,
            // AbbreviateStandardNotation never asks for them.
            if (numberLength <= 6)
            {
                result = string.Empty;
            }
            else if (numberLength <= 9)
            {
                result = "M";
            }
            else if (numberLength <= 12)
            {
                result = "B";
            }
            else if (numberLength <= 15)
            {
                result = "T";
            }
            else if (numberLength <= 18)
            {
                result = "Qa";
            }
            else if (numberLength <= 21)
            {
                result = "Qi";
            }
            else if (numberLength <= 24)
            {
                result = "Sx";
            }
            else if (numberLength <= 27)
            {
                result = "Sp";
            }
            else if (numberLength <= 30)
            {
                result = "Oc";
            }
            else if (numberLength <= 33)
            {
                result = "No";
            }
            else if (numberLength <= 36)
            {
                result = "Dc";
            }
            else if (numberLength <= 39)
            {
                result = "Ud";
            }
            else if (numberLength <= 42)
            {
                result = "Dd";
            }
            else if (numberLength <= 45)
            {
                result = "Td";
            }
            else if (numberLength <= 48)
            {
                result = "Qad";
            }
            else if (numberLength <= 51)
            {
                result = "Qid";
            }
            else if (numberLength <= 54)
            {
                result = "Sxd";
            }
            else if (numberLength <= 57)
            {
                result = "Spd";
            }
            else if (numberLength <= 60)
            {
                result = "Ocd";
            }
            else if (numberLength <= 63)
            {
                result = "Nod";
            }
            else if (numberLength <= 66)
            {
                // From 64 digits on, each base suffix is followed by nine prefixed forms, one for
                // every three more digits, before the next base begins; 64 to 93 digits run from
                // "Vg" to "Novg", and "Tg" starts at 94.
                result = "Vg";
            }
            else if (numberLength <= 69)
            {
                result = "Uvg";
            }
            else if (numberLength <= 72)
            {
                result = "Dvg";
            }
            else if (numberLength <= 75)
            {
                result = "Tvg";
            }
            else if (numberLength <= 78)
            {
                result = "Qavg";
            }
            else if (numberLength <= 81)
            {
                result = "Qivg";
            }
            else if (numberLength <= 84)
            {
                result = "Sxvg";
            }
            else if (numberLength <= 87)
            {
                result = "Spvg";
            }
            else if (numberLength <= 90)
            {
                result = "Ocvg";
            }
            else if (numberLength <= 93)
            {
                result = "Novg";
            }
            else if (numberLength <= 96)
            {
                result = "Tg";
            }
            else if (numberLength <= 99)
            {
                result = "Utg";
            }
            else if (numberLength <= 102)
            {
                result = "Dtg";
            }
            else if (numberLength <= 105)
            {
                result = "Ttg";
            }
            else if (numberLength <= 108)
            {
                result = "Qatg";
            }
            else if (numberLength <= 111)
            {
                result = "Qitg";
            }
            else if (numberLength <= 114)
            {
                result = "Sxtg";
            }
            else if (numberLength <= 117)
            {
                result = "Sptg";
            }
            else if (numberLength <= 120)
            {
                result = "Octg";
            }
            else if (numberLength <= 123)
            {
                result = "Notg";
            }
            else if (numberLength <= 126)
            {
                result = "Qag";
            }
            else if (numberLength <= 129)
            {
                result = "Uqag";
            }
            else if (numberLength <= 132)
            {
                result = "Dqag";
            }
            else if (numberLength <= 135)
            {
                result = "Tqag";
            }
            else if (numberLength <= 138)
            {
                result = "Qaqag";
            }
            else if (numberLength <= 141)
            {
                result = "Qiqag";
            }
            else if (numberLength <= 144)
            {
                result = "Sxqag";
            }
            else if (numberLength <= 147)
            {
                result = "Spqag";
            }
            else if (numberLength <= 150)
            {
                result = "Ocqag";
            }
            else if (numberLength <= 153)
            {
                result = "Noqag";
            }
            else if (numberLength <= 156)
            {
                result = "Qig";
            }
            else if (numberLength <= 159)
            {
                result = "Uqig";
            }
            else if (numberLength <= 162)
            {
                result = "Dqig";
            }
            else if (numberLength <= 165)
            {
                result = "Tqig";
            }
            else if (numberLength <= 168)
            {
                result = "Qaqig";
            }
            else if (numberLength <= 171)
            {
                result = "Qiqig";
            }
            else if (numberLength <= 174)
            {
                result = "Sxqig";
            }
            else if (numberLength <= 177)
            {
                result = "Spqig";
            }
            else if (numberLength <= 180)
            {
                result = "Ocqig";
            }
            else if (numberLength <= 183)
            {
                result = "Noqig";
            }
            else if (numberLength <= 186)
            {
                result = "Sxg";
            }
            else if (numberLength <= 189)
            {
                result = "Usxg";
            }
            else if (numberLength <= 192)
            {
                result = "Dsxg";
            }
            else if (numberLength <= 195)
            {
                result = "Tsxg";
            }
            else if (numberLength <= 198)
            {
                result = "Qasxg";
            }
            else if (numberLength <= 201)
            {
                result = "Qisxg";
            }
            else if (numberLength <= 204)
            {
                result = "Sxsxg";
            }
            else if (numberLength <= 207)
            {
                result = "Spsxg";
            }
            else if (numberLength <= 210)
            {
                result = "Ocsxg";
            }
            else if (numberLength <= 213)
            {
                result = "Nosxg";
            }
            else if (numberLength <= 216)
            {
                result = "Spg";
            }
            else if (numberLength <= 219)
            {
                result = "Uspg";
            }
            else if (numberLength <= 222)
            {
                result = "Dspg";
            }
            else if (numberLength <= 225)
            {
                result = "Tspg";
            }
            else if (numberLength <= 228)
            {
                result = "Qaspg";
            }
            else if (numberLength <= 231)
            {
                result = "Qispg";
            }
            else if (numberLength <= 234)
            {
                result = "Sxspg";
            }
            else if (numberLength <= 237)
            {
                result = "Spspg";
            }
            else if (numberLength <= 240)
            {
                result = "Ocspg";
            }
            else if (numberLength <= 243)
            {
                result = "Nospg";
            }
            else if (numberLength <= 246)
            {
                result = "Ocg";
            }
            else if (numberLength <= 249)
            {
                result = "Uocg";
            }
            else if (numberLength <= 252)
            {
                result = "Docg";
            }
            else if (numberLength <= 255)
            {
                result = "Tocg";
            }
            else if (numberLength <= 258)
            {
                result = "Qaocg";
            }
            else if (numberLength <= 261)
            {
                result = "Qiocg";
            }
            else if (numberLength <= 264)
            {
                result = "Sxocg";
            }
            else if (numberLength <= 267)
            {
                result = "Spocg";
            }
            else if (numberLength <= 270)
            {
                result = "Ococg";
            }
            else if (numberLength <= 273)
            {
                result = "Noocg";
            }
            else if (numberLength <= 276)
            {
                result = "Nog";
            }
            else if (numberLength <= 279)
            {
                result = "Unog";
            }
            else if (numberLength <= 282)
            {
                result = "Dnog";
            }
            else if (numberLength <= 285)
            {
                result = "Tnog";
            }
            else if (numberLength <= 288)
            {
                result = "Qanog";
            }
            else if (numberLength <= 291)
            {
                result = "Qinog";
            }
            else if (numberLength <= 294)
            {
                result = "Sxnog";
            }
            else if (numberLength <= 297)
            {
                result = "Spnog";
            }
            else if (numberLength <= 300)
            {
                result = "Ocnog";
            }
            else if (numberLength <= 303)
            {
                result = "Nonog";
            }
            else if (numberLength <= 306)
            {
                // After the last group of ten, 304 to 306 digits use "C" and 307 to 309 use "Uc";
                // entries added past 309 also need the 309 limit in AbbreviateStandardNotation
                // raised, or those lengths keep switching to scientific notation.
                result = "C";
            }
            else if (numberLength <= 309)
            {
                result = "Uc";
            }
            return result;
        }
        /// <summary>
        /// Returns numerator / denominator * 100 as a float rounded down to decimalPlaces. With 2
        /// places, 1/3 gives 3333 / 100 = 33.33.
        /// </summary>
        public static float CalculatePercent(BigInteger numerator, BigInteger denominator, int decimalPlaces = 2)
        {
            // Checked before dividing, so a zero denominator logs an error and gives 0 without
            // reaching the BigInteger division.
            if (denominator.IsZero)
            {
                Debug.LogError("dividing BigInteger by zero, not cool.");
                return 0f;
            }
            // The scale is 100 followed by decimalPlaces zeros, so integer division keeps the
            // decimals before converting to float.
            string scaleText = "100";
            // decimalScale holds the same power of ten as a float; a decimalPlaces of 0 or less
            // leaves it at 1 and the scale at 100, which gives whole percents.
            float decimalScale = 1f;
            for (int i = 0; i < decimalPlaces; i++)
            {
                scaleText += "0";
                decimalScale *= 10f;
            }
            BigInteger scale = new BigInteger(scaleText);
            // The multiplication comes before the division so the kept decimals survive; dividing
            // 1 by 3 first would leave nothing to scale.
            BigInteger scaledPercent = numerator * scale / denominator;
            // Values that cannot be parsed as a float fall back to float.MaxValue before scaling.
            if (!float.TryParse(scaledPercent.ToString(), out float result))
            {
                result = float.MaxValue;
            }
            // Float division turns the scaled value back into a percent; the result is the nearest
            // float, so 3333 / 100 gives a value close to 33.33 rather than exactly 33.33.
            return result / decimalScale;
        }
    }
}
