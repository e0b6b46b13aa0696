// Stand-in for UnityEngine.Canvas: the root of a UI; a root canvas covers the screen (see RectTransform.rect).
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		[SerializeField]
		private Camera m_Camera;

		public Camera worldCamera
		{
			get { return m_Camera; }
			set { m_Camera = value; }
		}
	}
}
