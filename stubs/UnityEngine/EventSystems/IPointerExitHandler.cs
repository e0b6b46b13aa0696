// Stand-in for UnityEngine.EventSystems.IPointerExitHandler: a component told of pointer exit on its object.
namespace UnityEngine.EventSystems
{
	public interface IPointerExitHandler : IEventSystemHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}
}
