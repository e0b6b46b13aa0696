// Stand-in for UnityEngine.RectTransform: a UI transform placed by anchors in its parent's rectangle (no layout runs).
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		[SerializeField]
		private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		[SerializeField]
		private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		[SerializeField]
		private Vector2 m_SizeDelta = new Vector2(100f, 100f);
		[SerializeField]
		private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		public Vector2 anchorMin
		{
			get { return m_AnchorMin; }
			set { m_AnchorMin = value; }
		}

		public Vector2 anchorMax
		{
			get { return m_AnchorMax; }
			set { m_AnchorMax = value; }
		}

		/// <summary>The size beyond the distance between the anchors.</summary>
		public Vector2 sizeDelta
		{
			get { return m_SizeDelta; }
			set { m_SizeDelta = value; }
		}

		public Vector2 pivot
		{
			get { return m_Pivot; }
			set { m_Pivot = value; }
		}

		/// <summary>
		/// The rectangle in local space, with the pivot at the origin. A root canvas covers the
		/// screen; anything else spans its anchors' share of the parent's rectangle (the screen's
		/// when the parent has none) plus sizeDelta.
		/// </summary>
		public Rect rect
		{
			get
			{
				Vector2 size;
				if (!(parent is RectTransform) && GetComponent<Canvas>() != null)
				{
					size = new Vector2(Screen.width, Screen.height);
				}
				else
				{
					Rect parentRect = ParentRect();
					size = new Vector2(parentRect.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x, parentRect.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
				}
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}

		/// <summary>
		/// The pivot's position from the anchors' reference point (the anchors blended by the
		/// pivot) in the parent's rectangle; it is localPosition seen from that point.
		/// </summary>
		public Vector2 anchoredPosition
		{
			get
			{
				Vector3 position = localPosition;
				return new Vector2(position.x, position.y) - AnchorReference();
			}
			set
			{
				Vector2 reference = AnchorReference();
				localPosition = new Vector3(reference.x + value.x, reference.y + value.y, localPosition.z);
			}
		}

		private Vector2 AnchorReference()
		{
			Rect parentRect = ParentRect();
			float x = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
			float y = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
			return new Vector2(parentRect.x + parentRect.width * x, parentRect.y + parentRect.height * y);
		}

		private Rect ParentRect()
		{
			RectTransform parentRT = parent as RectTransform;
			if (parentRT != null)
			{
				return parentRT.rect;
			}
			return new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height);
		}
	}
}
