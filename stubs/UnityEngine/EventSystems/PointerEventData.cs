// Stand-in for UnityEngine.EventSystems.PointerEventData: the data of a pointer (tap) event.
namespace UnityEngine.EventSystems
{
	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}
	}
}
