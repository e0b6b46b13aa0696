// Stand-in for UnityEngine.UI.ScrollRect: a scrolling view's content, settings and scroll position (nothing moves: no layout runs here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		[SerializeField]
		private RectTransform m_Content;
		[SerializeField]
		private bool m_Vertical = true;
		[SerializeField]
		private float m_ScrollSensitivity = 1f;

		private float m_HorizontalNormalizedPosition;

		/// <summary>The scrolled object, whose children are the view's items.</summary>
		public RectTransform content
		{
			get { return m_Content; }
			set { m_Content = value; }
		}

		public bool vertical
		{
			get { return m_Vertical; }
			set { m_Vertical = value; }
		}

		/// <summary>The horizontal scroll position, 0 at the left end and 1 at the right end.</summary>
		public float horizontalNormalizedPosition
		{
			get { return m_HorizontalNormalizedPosition; }
			set { m_HorizontalNormalizedPosition = value; }
		}

		public float scrollSensitivity
		{
			get { return m_ScrollSensitivity; }
			set { m_ScrollSensitivity = value; }
		}
	}
}
