// Stand-in for UnityEngine.Texture: an image's size (no pixels are kept: nothing is drawn).
namespace UnityEngine
{
	public class Texture : Object
	{
		private int m_Width;
		private int m_Height;

		protected Texture(int width, int height)
		{
			m_Width = width;
			m_Height = height;
		}

		public int width
		{
			get { return m_Width; }
		}

		public int height
		{
			get { return m_Height; }
		}
	}
}
