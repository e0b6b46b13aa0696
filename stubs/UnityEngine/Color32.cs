// Stand-in for UnityEngine.Color32: an RGBA colour of bytes.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte r, byte g, byte b, byte a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		/// <summary>Blends each channel from a to b by t clamped to [0, 1], truncating to bytes.</summary>
		public static Color32 Lerp(Color32 a, Color32 b, float t)
		{
			t = Mathf.Clamp(t, 0f, 1f);
			return new Color32((byte)(a.r + (b.r - a.r) * t), (byte)(a.g + (b.g - a.g) * t), (byte)(a.b + (b.b - a.b) * t), (byte)(a.a + (b.a - a.a) * t));
		}

		/// <summary>Each channel is clamped to [0, 1] and rounded to the nearest of 256 steps.</summary>
		public static implicit operator Color32(Color c)
		{
			return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
		}

		private static byte ToByte(float f)
		{
			return (byte)Math.Round(Mathf.Clamp(f, 0f, 1f) * 255f, MidpointRounding.ToEven);
		}

		public override string ToString()
		{
			return String.Format("RGBA({0}, {1}, {2}, {3})", r, g, b, a);
		}
	}
}
