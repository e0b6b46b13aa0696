// Stand-in for UnityEngine.EventSystems.IPointerClickHandler: a component told of pointer click on its object.
namespace UnityEngine.EventSystems
{
	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}
}
