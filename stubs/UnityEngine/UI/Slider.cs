// Stand-in for UnityEngine.UI.Slider: a value between minValue and maxValue, whole numbers if asked.
namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		[SerializeField]
		private float m_MinValue;
		[SerializeField]
		private float m_MaxValue = 1f;
		[SerializeField]
		private bool m_WholeNumbers;
		[SerializeField]
		private float m_Value;

		/// <summary>Changing a bound or wholeNumbers brings the value back within the rules.</summary>
		public float minValue
		{
			get { return m_MinValue; }
			set
			{
				m_MinValue = value;
				m_Value = ClampValue(m_Value);
			}
		}

		public float maxValue
		{
			get { return m_MaxValue; }
			set
			{
				m_MaxValue = value;
				m_Value = ClampValue(m_Value);
			}
		}

		public bool wholeNumbers
		{
			get { return m_WholeNumbers; }
			set
			{
				m_WholeNumbers = value;
				m_Value = ClampValue(m_Value);
			}
		}

		/// <summary>Kept within [minValue, maxValue] and rounded when wholeNumbers is on.</summary>
		public float value
		{
			get { return m_Value; }
			set { m_Value = ClampValue(value); }
		}

		private float ClampValue(float input)
		{
			float clamped = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			return m_WholeNumbers ? (float)System.Math.Round(clamped) : clamped;
		}
	}
}
