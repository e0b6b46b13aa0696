using System;
using System.Globalization;

namespace Alvedex
{
	/// <summary>
	/// An arbitrary-size whole number held by reference, so a value can be null. Each operation
	/// gives a new instance and never changes its operands.
	/// </summary>
	public class BigInteger
	{
		private readonly System.Numerics.BigInteger m_value;

		public BigInteger()
		{
			m_value = System.Numerics.BigInteger.Zero;
		}

		public BigInteger(long value)
		{
			m_value = value;
		}

		/// <summary>
		/// Decimal digits with an optional leading sign, e.g. "-1500". Other text throws a
		/// FormatException, and null throws an ArgumentNullException.
		/// </summary>
		public BigInteger(string value)
		{
			m_value = System.Numerics.BigInteger.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
		}

		private BigInteger(System.Numerics.BigInteger value)
		{
			m_value = value;
		}

		public bool IsZero
		{
			get { return m_value.IsZero; }
		}

		public bool IsNegative
		{
			get { return m_value.Sign < 0; }
		}

		public BigInteger Clone()
		{
			return new BigInteger(m_value);
		}

		public static BigInteger Multiply(BigInteger left, BigInteger right)
		{
			return left * right;
		}

		/// <summary>
		/// The exact product truncated toward zero, e.g. 1000 * 1.15f gives 1149, because 1.15f is
		/// slightly below 1.15.
		/// </summary>
		public static BigInteger Multiply(BigInteger value, float factor)
		{
			if (float.IsNaN(factor) || float.IsInfinity(factor))
			{
				throw new ArgumentOutOfRangeException("factor", factor, "The factor must be a finite number.");
			}

			// Doubling a float's value is exact, so after shift doublings the factor is the whole
			// number scaled divided by 2^shift.
			double scaled = factor;
			int shift = 0;
			while (scaled != Math.Floor(scaled))
			{
				scaled *= 2;
				shift++;
			}

			return new BigInteger(value.m_value * new System.Numerics.BigInteger(scaled) / (System.Numerics.BigInteger.One << shift));
		}

		/// <summary>
		/// Throws an OverflowException when the value does not fit in an int.
		/// </summary>
		public static int ToInt32(BigInteger value)
		{
			return (int)value.m_value;
		}

		public string Abbreviate(int placesAfterDecimal = 3, bool trimTrailingZeros = true)
		{
			return BigIntegerUtil.Abbreviate(this, placesAfterDecimal, trimTrailingZeros);
		}

		public float CalculatePercent(BigInteger denominator, int decimalPlaces = 2)
		{
			return BigIntegerUtil.CalculatePercent(this, denominator, decimalPlaces);
		}

		/// <summary>
		/// Plain decimal digits with a leading '-' for negatives and no grouping, e.g. "-1234567".
		/// </summary>
		public override string ToString()
		{
			return m_value.ToString(CultureInfo.InvariantCulture);
		}

		public override bool Equals(object obj)
		{
			BigInteger other = obj as BigInteger;
			return (object)other != null && m_value == other.m_value;
		}

		public override int GetHashCode()
		{
			return m_value.GetHashCode();
		}

		public static implicit operator BigInteger(int value)
		{
			return new BigInteger(value);
		}

		public static implicit operator BigInteger(long value)
		{
			return new BigInteger(value);
		}

		public static BigInteger operator +(BigInteger left, BigInteger right)
		{
			return new BigInteger(left.m_value + right.m_value);
		}

		public static BigInteger operator -(BigInteger left, BigInteger right)
		{
			return new BigInteger(left.m_value - right.m_value);
		}

		public static BigInteger operator *(BigInteger left, BigInteger right)
		{
			return new BigInteger(left.m_value * right.m_value);
		}

		/// <summary>
		/// Truncates toward zero, e.g. -7 / 2 gives -3. Dividing by zero throws.
		/// </summary>
		public static BigInteger operator /(BigInteger left, BigInteger right)
		{
			return new BigInteger(left.m_value / right.m_value);
		}

		public static BigInteger operator -(BigInteger value)
		{
			return new BigInteger(-value.m_value);
		}

		public static BigInteger operator ++(BigInteger value)
		{
			return new BigInteger(value.m_value + 1);
		}

		/// <summary>
		/// Two nulls are equal, and null never equals a number.
		/// </summary>
		public static bool operator ==(BigInteger left, BigInteger right)
		{
			if ((object)left == null || (object)right == null)
			{
				return (object)left == (object)right;
			}
			return left.m_value == right.m_value;
		}

		public static bool operator !=(BigInteger left, BigInteger right)
		{
			return !(left == right);
		}

		public static bool operator <(BigInteger left, BigInteger right)
		{
			return left.m_value < right.m_value;
		}

		public static bool operator >(BigInteger left, BigInteger right)
		{
			return left.m_value > right.m_value;
		}

		public static bool operator <=(BigInteger left, BigInteger right)
		{
			return left.m_value <= right.m_value;
		}

		public static bool operator >=(BigInteger left, BigInteger right)
		{
			return left.m_value >= right.m_value;
		}
	}
}
