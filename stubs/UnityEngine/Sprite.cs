// Stand-in for UnityEngine.Sprite: a part of a texture shown by an Image; a parameterless one is a blank placeholder.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }

		public Rect rect { get; private set; }

		/// <summary>The pivot in pixels from the rect's corner.</summary>
		public Vector2 pivot { get; private set; }

		/// <summary>A sprite over the given rect of the texture; pivot is normalized, e.g. (0.5, 0.5) for the centre.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			Sprite sprite = new Sprite();
			sprite.texture = texture;
			sprite.rect = rect;
			sprite.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			return sprite;
		}
	}
}
