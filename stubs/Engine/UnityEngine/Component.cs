// Stand-in for UnityEngine.Component and UnityEngine.Behaviour: the parts of a GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public class Component : Object {
        [ThreadStatic] internal static GameObject constructing;
        internal GameObject go;
        internal bool awoken, enabledState, started, held;

        /// <summary>
        /// Unity does not allow creating a component with new and logs a warning; here the new
        /// component just takes whatever object constructing holds, possibly none.
        /// </summary>
        public Component() { go = constructing; }

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go != null ? go.transform : null; } }
        public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { go.GetComponents(results); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component {
        private bool isEnabled = true;

        public bool enabled {
            get { return isEnabled; }
            set {
                if (isEnabled == value) return;
                isEnabled = value;
                if (go != null) EngineLoop.Sync(this);
            }
        }

        public bool isActiveAndEnabled { get { return isEnabled && go != null && go.activeInHierarchy; } }
    }
}
