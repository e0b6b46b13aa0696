/*
 * Integer power and square-root helpers on BigInteger values. The integer Pow multiplies the base
 * into itself. The float Pow turns its base into a fixed-point integer scaled by 100 and then uses
 * the integer path or mirrors it. Sqrt runs Newton's iteration in whole numbers.
 */
using System.Globalization;
using UnityEngine;
using Alvedex;

namespace Alvedex
{
public class MathBigInteger
{
	/// <summary>
	/// Multiplies the base into itself exponent minus one times, so 3 to the 4 is 3·3·3·3 = 81
	/// after three loop passes.
	/// </summary>
	public static BigInteger Pow(BigInteger baseValue, BigInteger exponent)
	{
		if (exponent == 0)
		{
			return 1;
		}
		if (exponent == 1)
		{
			return baseValue;
		}

		BigInteger product = baseValue;
		for (BigInteger counter = 0; counter < exponent - 1; ++counter)
		{
			product = BigInteger.Multiply(product, baseValue);
		}

		return product;
	}

	public static BigInteger Pow(float baseValue, BigInteger exponent)
	{
		if (exponent == 0)
		{
			return 1;
		}

		// Only the first two decimal digits of the invariant text are kept, so the base becomes an
		// integer worth base times 100: 1.5 becomes 150 and 2.345 becomes 234. Each further factor
		// adds another 100 to the divisor, and the final division truncates, so 1.5 squared gives
		// 22500 / 10000 = 2.
		string[] baseParts = baseValue.ToString(CultureInfo.InvariantCulture).Split('.');

		if (baseParts.Length == 1) // normal int
		{
			return MathBigInteger.Pow(new BigInteger(baseParts[0]), exponent);
		}
		else if (baseParts.Length == 2) // float
		{
			string denominatorString = "0";
			if (baseParts[1].Length == 1)
			{ 
				denominatorString = baseParts[1][0] + "0";
			}
			else if (baseParts[1].Length >= 2)
			{
				denominatorString = baseParts[1][0].ToString() + baseParts[1][1].ToString();
			}

			// For a negative base the sign factor is applied once per factor, the first one
			// included.
			int positiveCorrection = (baseParts[0][0] == '-') ? -1 : 1;
			string numeratorString = baseParts[0].Replace("-", string.Empty);
			denominatorString = numeratorString + denominatorString;

			BigInteger product = new BigInteger(denominatorString) * positiveCorrection;
			BigInteger denominator = 100;
			for (BigInteger counter = 0; counter < exponent - 1; ++counter)
			{
				product = product * positiveCorrection * new BigInteger(denominatorString);
				denominator = denominator * 100;
			}

			return product / denominator;
		}
		else  // error
		{
			throw new UnityException("Big int power float in incorrect format");
		}
	}

	public static BigInteger Sqrt(BigInteger value)
	{
		if (value == 0)
		{
			return 0;
		}

		// Newton's method starts from value/2 + 1 and stops once the next guess no longer drops,
		// which leaves the floor of the root; for 10 the guesses run 6, then 3, and it returns 3.
		BigInteger xn = value / 2 + 1;

		for (BigInteger xnPlusOne = (xn + value / xn) / 2; xnPlusOne < xn; xn = xnPlusOne, xnPlusOne = (xn + value / xn) / 2)
		{
		}

		return xn;
	}
}
}
