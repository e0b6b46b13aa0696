// Stand-in for UnityEngine.UI.Image: a UI picture, its sprite and how the sprite is laid in.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public enum Type
		{
			Simple,
			Sliced,
			Tiled,
			Filled
		}

		[SerializeField]
		private Sprite m_Sprite;
		[SerializeField]
		private Type m_Type;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public Type type
		{
			get { return m_Type; }
			set { m_Type = value; }
		}
	}
}
