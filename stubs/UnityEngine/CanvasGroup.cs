// Stand-in for UnityEngine.CanvasGroup: the opacity of a UI subtree.
namespace UnityEngine
{
	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField]
		private float m_Alpha = 1f;

		/// <summary>Kept within [0, 1].</summary>
		public float alpha
		{
			get { return m_Alpha; }
			set { m_Alpha = Mathf.Clamp(value, 0f, 1f); }
		}
	}
}
