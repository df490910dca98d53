// Stand-in for UnityEngine.EventSystems.EventSystem: there is no input to route, so it only keeps
// the selected object; the pointer is never over a UI object.
namespace UnityEngine.EventSystems {
    public class EventSystem : UIBehaviour {
        private static EventSystem active;
        private GameObject selected;

        public static EventSystem current {
            get { return active; }
            set { active = value; }
        }

        public GameObject currentSelectedGameObject { get { return selected; } }
        public bool sendNavigationEvents { get; set; } = true;
        public int pixelDragThreshold { get; set; } = 10;

        protected override void OnEnable() { if (active == null) active = this; }
        protected override void OnDisable() { if (active == this) active = null; }

        public void SetSelectedGameObject(GameObject go) { selected = go; }
        public bool IsPointerOverGameObject() { return false; }
        public bool IsPointerOverGameObject(int pointerId) { return false; }
    }
}
