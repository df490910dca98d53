// Stand-in for UnityEngine.EventSystems' event data (PointerEventData): plain values that whoever
// raises an event fills in and the handlers read.
namespace UnityEngine.EventSystems {
    public class PointerEventData {
        public PointerEventData(EventSystem eventSystem) { }

        public int pointerId { get; } = -1;
        public Vector2 position { get; set; }
        public Camera pressEventCamera { get; }
    }
}
