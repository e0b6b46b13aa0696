// Stand-in for UnityEngine.EventSystems.IPointerUpHandler: a component told of pointer up on its object.
namespace UnityEngine.EventSystems
{
	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}
}
