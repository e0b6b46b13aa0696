// Stand-in for UnityEngine.UI.LayoutElement: the size a layout should give an element; -1 means unset.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class LayoutElement : UIBehaviour
	{
		[SerializeField]
		private float m_PreferredWidth = -1f;
		[SerializeField]
		private float m_PreferredHeight = -1f;

		public float preferredWidth
		{
			get { return m_PreferredWidth; }
			set { m_PreferredWidth = value; }
		}

		public float preferredHeight
		{
			get { return m_PreferredHeight; }
			set { m_PreferredHeight = value; }
		}
	}
}
