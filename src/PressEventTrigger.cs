using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

// Combines multiple trigger event functions into simple button callbacks ButtonDown and ButtonUp
public class PressEventTrigger : UIBehaviour, IPointerUpHandler, IPointerDownHandler, IPointerExitHandler
{
	/// <summary>
	/// Created inline so the null checks below only matter if a field is set to null later.
	/// </summary>
	public UnityEvent onButtonPress = new UnityEvent();
	public UnityEvent onButtonRelease = new UnityEvent();
	
	public void OnPointerDown (PointerEventData eventData)
	{
		// Callback Invoke.
		if(onButtonPress != null) { onButtonPress.Invoke(); }
	}
	
	public void OnPointerUp(PointerEventData eventData)
	{
		// Callback Invoke.
		if(onButtonRelease != null) { onButtonRelease.Invoke(); }
	}
	
	/// <summary>
	/// Leaving the element also fires onButtonRelease, so a drag off the button ends the press even
	/// without pointer-up; listeners may see release twice.
	/// </summary>
	public void OnPointerExit (PointerEventData eventData)
	{
		// Button Released
		if(onButtonRelease != null) { onButtonRelease.Invoke(); }
	}
}
