// Stand-in for UnityEngine.GUIStyleState: the look of an immediate-mode GUI style in one state.
namespace UnityEngine
{
	public class GUIStyleState
	{
		public Color textColor { get; set; }
	}
}
