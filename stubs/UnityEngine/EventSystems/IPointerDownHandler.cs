// Stand-in for UnityEngine.EventSystems.IPointerDownHandler: a component told of pointer down on its object.
namespace UnityEngine.EventSystems
{
	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}
}
