// Stand-in for UnityEngine.Rect: a mutable rectangle given by its position and size.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Rect
	{
		private float m_XMin;
		private float m_YMin;
		private float m_Width;
		private float m_Height;

		public Rect(float x, float y, float width, float height)
		{
			m_XMin = x;
			m_YMin = y;
			m_Width = width;
			m_Height = height;
		}

		public float x
		{
			get { return m_XMin; }
			set { m_XMin = value; }
		}

		public float y
		{
			get { return m_YMin; }
			set { m_YMin = value; }
		}

		public float width
		{
			get { return m_Width; }
			set { m_Width = value; }
		}

		public float height
		{
			get { return m_Height; }
			set { m_Height = value; }
		}

		/// <summary>Setting the centre moves the rectangle and keeps its size.</summary>
		public Vector2 center
		{
			get { return new Vector2(m_XMin + m_Width / 2f, m_YMin + m_Height / 2f); }
			set
			{
				m_XMin = value.x - m_Width / 2f;
				m_YMin = value.y - m_Height / 2f;
			}
		}

		/// <summary>
		/// Unity's xMin and xMax are x and x + width even when width is negative; here they are
		/// sorted, so x 10 with width -4 gives 6 and 10, not 10 and 6.
		/// </summary>
		public float xMin
		{
			get { return Math.Min(m_XMin, m_XMin + m_Width); }
		}

		public float xMax
		{
			get { return Math.Max(m_XMin, m_XMin + m_Width); }
		}

		public float yMin
		{
			get { return Math.Min(m_YMin, m_YMin + m_Height); }
		}

		public float yMax
		{
			get { return Math.Max(m_YMin, m_YMin + m_Height); }
		}

		public override string ToString()
		{
			return String.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
		}
	}
}
