// Stand-in for UnityEngine.GUIStyle: the settings of an immediate-mode GUI label.
namespace UnityEngine
{
	public class GUIStyle
	{
		public GUIStyle()
		{
			normal = new GUIStyleState();
		}

		public GUIStyleState normal { get; set; }

		public int fontSize { get; set; }

		public TextAnchor alignment { get; set; }
	}
}
