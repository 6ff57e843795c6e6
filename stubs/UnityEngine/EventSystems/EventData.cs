// Stand-in for the engine's event data: plain values a host fills in before it delivers a pointer event.
namespace UnityEngine.EventSystems
{
    public abstract class AbstractEventData
    {
        protected bool m_Used;

        public virtual void Reset()
        {
            m_Used = false;
        }
    }

    public class BaseEventData : AbstractEventData
    {
        /// <summary>
        /// The eventSystem argument is dropped here; Unity keeps it to serve the event's
        /// currentInputModule and selectedObject.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public Vector2 screenPosition;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0 }

        public Vector2 position;
        public Vector2 delta;
        public Vector2 pressPosition;
        public int pointerId;
        public InputButton button;
        public bool dragging;
        public bool useDragThreshold = true;
        public Camera pressEventCamera;
        public Camera enterEventCamera;
        public RaycastResult pointerCurrentRaycast;
        public RaycastResult pointerPressRaycast;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }
}
