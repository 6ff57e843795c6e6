/*
 * Forwards begin, drag and end events from this object to target. When target is unset, they go to
 * the object of the nearest parent ScrollRect, so a drag that starts here also moves that
 * receiver.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PassDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public GameObject target;
    
    ScrollRect scrollRect_;
    ScrollRect scrollRect
    {
        get
        {
            // The parent lookup runs only when target is null, and its result is then cached.
            if (scrollRect_ == null) scrollRect_ = GetComponentInParent<ScrollRect>();
            return scrollRect_;
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        (target == null ? scrollRect.gameObject : target).SendMessage("OnBeginDrag", eventData, SendMessageOptions.DontRequireReceiver);
    }

    public void OnDrag(PointerEventData eventData)
    {
        (target == null ? scrollRect.gameObject : target).SendMessage("OnDrag", eventData, SendMessageOptions.DontRequireReceiver);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        (target == null ? scrollRect.gameObject : target).SendMessage("OnEndDrag", eventData, SendMessageOptions.DontRequireReceiver);
    }
}
