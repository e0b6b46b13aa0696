// Stand-in for UnityEngine.GUI: immediate-mode drawing, which the console device has no screen for.
namespace UnityEngine
{
	public static class GUI
	{
		/// <summary>Labels are drawn on screen only; the console device has none, so nothing is shown.</summary>
		public static void Label(Rect position, string text, GUIStyle style)
		{
		}
	}
}
