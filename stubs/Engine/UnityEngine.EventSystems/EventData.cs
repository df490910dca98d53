// Stand-in for UnityEngine.EventSystems' event data (BaseEventData, PointerEventData): plain values
// that whoever raises an event fills in and the handlers read.
using System.Collections.Generic;

namespace UnityEngine.EventSystems {
    public abstract class AbstractEventData {
        protected bool m_Used;
        public virtual bool used { get { return m_Used; } }
        public virtual void Use() { m_Used = true; }
        public virtual void Reset() { m_Used = false; }
    }

    public class BaseEventData : AbstractEventData {
        private readonly EventSystem system;
        public BaseEventData(EventSystem eventSystem) { system = eventSystem; }
        public GameObject selectedObject {
            get { return system != null ? system.currentSelectedGameObject : null; }
            set { if (system != null) system.SetSelectedGameObject(value); }
        }
    }

    public class PointerEventData : BaseEventData {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 scrollDelta { get; set; }
        public InputButton button { get; set; }
        public int clickCount { get; set; }
        public float clickTime { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
        public bool useDragThreshold { get; set; } = true;
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public GameObject lastPress { get; set; }
        public List<GameObject> hovered = new List<GameObject>();
        public Camera enterEventCamera { get; set; }
        public Camera pressEventCamera { get; set; }

        public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
    }
}
