// Stand-in for UnityEngine.Hash128: a 128-bit hash, as asset bundle versions are given.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Hash128 : IEquatable<Hash128>
	{
		private uint m_u32_0;
		private uint m_u32_1;
		private uint m_u32_2;
		private uint m_u32_3;

		public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3)
		{
			m_u32_0 = u32_0;
			m_u32_1 = u32_1;
			m_u32_2 = u32_2;
			m_u32_3 = u32_3;
		}

		/// <summary>Reads the 32 hex digits that ToString writes; missing digits count as zero.</summary>
		public static Hash128 Parse(string hashString)
		{
			string hex = (hashString ?? "").PadRight(32, '0');
			return new Hash128(Word(hex, 0), Word(hex, 8), Word(hex, 16), Word(hex, 24));
		}

		private static uint Word(string hex, int start)
		{
			return uint.Parse(hex.Substring(start, 8), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
		}

		public bool Equals(Hash128 other)
		{
			return m_u32_0 == other.m_u32_0 && m_u32_1 == other.m_u32_1 && m_u32_2 == other.m_u32_2 && m_u32_3 == other.m_u32_3;
		}

		public override bool Equals(object obj)
		{
			return obj is Hash128 && Equals((Hash128)obj);
		}

		public override int GetHashCode()
		{
			return (int)(m_u32_0 ^ m_u32_1 ^ m_u32_2 ^ m_u32_3);
		}

		public static bool operator ==(Hash128 a, Hash128 b)
		{
			return a.Equals(b);
		}

		public static bool operator !=(Hash128 a, Hash128 b)
		{
			return !a.Equals(b);
		}

		public override string ToString()
		{
			return String.Format("{0:x8}{1:x8}{2:x8}{3:x8}", m_u32_0, m_u32_1, m_u32_2, m_u32_3);
		}
	}
}
