// Stand-in for the engine's event data: plain values a host fills in before it delivers a pointer event.
namespace UnityEngine.EventSystems
{
    public abstract class AbstractEventData
    {
        protected bool m_Used;

        public virtual bool used { get { return m_Used; } }

        public virtual void Use()
        {
            m_Used = true;
        }

        public virtual void Reset()
        {
            m_Used = false;
        }
    }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public Vector2 screenPosition;

        public bool isValid { get { return gameObject != null; } }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public Vector2 position;
        public Vector2 delta;
        public Vector2 pressPosition;
        public int pointerId;
        public InputButton button;
        public int clickCount;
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
