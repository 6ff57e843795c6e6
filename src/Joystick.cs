/*
 * On-screen joystick. The handle moves by the pointer's offset from where the press began, in the
 * parent's space, and every change is reported as an axis in the unit circle.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[RequireComponent(typeof(RectTransform), typeof(CanvasGroup))]
public class Joystick : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IInitializePotentialDragHandler {

    [System.Serializable]
    public class AxisChangedEvent : UnityEvent<Vector2> {}

    public AxisChangedEvent onAxisChanged;

    private RectTransform rectTransform;
    private RectTransform parentRectTransform;
    /// <summary>
    /// Where the press landed, in the parent's local space; drags are measured from this point.
    /// </summary>
    private Vector2 origin;

    private void SetHandle(Vector2 value) {
        // Maps an axis in [-1, 1] to anchors in [0, 1]. For example, (1, 0) puts the handle at
        // anchor (1, 0.5), the middle of the right edge.
        rectTransform.anchorMin = rectTransform.anchorMax = (value + Vector2.one) * 0.5f;
    }

    protected override void Start() {
        rectTransform = GetComponent<RectTransform>();
        parentRectTransform = transform.parent.GetComponent<RectTransform>();
    }

    protected override void OnDisable() {
        base.OnDisable();
        // Centres the handle and reports zero, so listeners don't keep a stale axis while the
        // joystick is inactive.
        SetHandle(Vector2.zero);
        onAxisChanged.Invoke(Vector2.zero);
    }

    public void OnPointerDown(PointerEventData eventData) {
        
        RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRectTransform, eventData.position, eventData.pressEventCamera, out origin);
        
    }
    
    public void OnPointerUp (PointerEventData eventData) {
        
        SetHandle(Vector2.zero);
        onAxisChanged.Invoke(Vector2.zero);
    }

    public void OnDrag(PointerEventData eventData) {

        Vector2 current;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRectTransform, eventData.position, eventData.pressEventCamera, out current);
        current -= origin;
        // Divides by half the parent's size, so a drag of half the width is 1. After clamping, any
        // diagonal stays within length 1.
        current.x /= parentRectTransform.rect.width * 0.5f;
        current.y /= parentRectTransform.rect.height * 0.5f;
        current = Vector2.ClampMagnitude(current, 1);
        SetHandle(current);
        onAxisChanged.Invoke(current);
    }

    public void OnInitializePotentialDrag(PointerEventData eventData) {
        // Turns off the drag threshold, so the handle follows the pointer from the first pixel.
        eventData.useDragThreshold = false;
    }

}
