/*
 * Invokes onTap when a pointer is released without dragging. Pointer-down is implemented so this
 * object receives the matching pointer-up.
 */
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine;

public class TapTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public UnityEvent onTap;

	public void OnPointerDown(PointerEventData eventData)
	{
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (!eventData.dragging)
			onTap.Invoke();
	}
}
