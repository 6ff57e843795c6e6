// Stand-in for the engine's ScrollRect: a drag moves the content by the pointer's delta; a moved content reports its normalized position.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public Vector2 velocity { get; set; }
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        Vector3 lastContentPosition;

        RectTransform viewRect { get { return viewport != null ? viewport : GetComponent<RectTransform>(); } }

        // 0 at the left or bottom end of the content, 1 at the right or top end.
        public Vector2 normalizedPosition
        {
            // Only a getter here; Unity's ScrollRect also lets normalizedPosition be set to move
            // the content.
            get
            {
                var view = viewRect;
                var viewRectValue = view.rect;
                var contentRect = content.rect;
                float viewX = view.position.x + viewRectValue.xMin, contentX = content.position.x + contentRect.xMin;
                float viewY = view.position.y + viewRectValue.yMin, contentY = content.position.y + contentRect.yMin;
                float rangeX = contentRect.width - viewRectValue.width, rangeY = contentRect.height - viewRectValue.height;
                return new Vector2(rangeX == 0 ? 0 : (viewX - contentX) / rangeX, rangeY == 0 ? 0 : (viewY - contentY) / rangeY);
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content == null || !IsActive())
                return;
            var delta = eventData.delta;
            if (!horizontal)
                delta.x = 0;
            if (!vertical)
                delta.y = 0;
            // The raw pointer delta moves the content with no bounds, elasticity or inertia here;
            // Unity converts the pointer into local space and applies its movement type.
            content.anchoredPosition += delta;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }

        protected virtual void LateUpdate()
        {
            if (content == null || content.localPosition == lastContentPosition)
                return;
            lastContentPosition = content.localPosition;
            m_OnValueChanged.Invoke(normalizedPosition);
        }
    }
}
