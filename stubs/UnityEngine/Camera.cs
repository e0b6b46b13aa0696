// Stand-in for UnityEngine.Camera: maps world points to the screen, one world unit a pixel, its position at the screen's centre.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		/// <summary>The first camera on an active object in the world, or null.</summary>
		public static Camera main
		{
			get { return FindObjectOfType<Camera>(); }
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 offset = position - transform.position;
			return new Vector3(offset.x + Screen.width / 2f, offset.y + Screen.height / 2f, offset.z);
		}

		/// <summary>Nothing is drawn on the console device, so rendering a frame has no output.</summary>
		public void Render()
		{
		}
	}
}
