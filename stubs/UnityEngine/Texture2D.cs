// Stand-in for UnityEngine.Texture2D: a 2D image; the parameterless one is the blank placeholder for missing art.
namespace UnityEngine
{
	public sealed class Texture2D : Texture
	{
		public Texture2D() : base(0, 0)
		{
		}

		public Texture2D(int width, int height) : base(width, height)
		{
		}
	}
}
