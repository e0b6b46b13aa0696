// Stand-in for UnityEngine.EventSystems.BaseEventData: the data handed to a UI event handler.
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		/// <summary>An event coming through the given event system; the handlers here read nothing from it.</summary>
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}
}
