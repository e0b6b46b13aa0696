// Stand-in for UnityEngine.UI.Scrollbar: a scroll position from 0 to 1.
namespace UnityEngine.UI
{
	public class Scrollbar : Selectable
	{
		[SerializeField]
		private float m_Value;

		/// <summary>Kept within [0, 1].</summary>
		public float value
		{
			get { return m_Value; }
			set { m_Value = Mathf.Clamp(value, 0f, 1f); }
		}
	}
}
