// Stand-in for UnityEngine.GameObject: name, active state, transform hierarchy and components.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        // A prefab asset (a template that is only instantiated): never active in the scene.
        internal bool isAsset;
        private readonly Transform trans;

        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components) {
            this.name = name;
            trans = (Transform)Attach(typeof(RectTransform));
            EngineLoop.Register(this);
            if (components != null)
                foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return trans; } }
        public GameObject gameObject { get { return this; } }
        // Camera.main looks for the tag "MainCamera" (SceneObject.Tag sets it).
        public string tag { get; set; } = "Untagged";

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy {
            get {
                for (Transform t = trans; t != null; t = t.parent)
                    if (!t.gameObject.active || t.gameObject.destroyed || t.gameObject.isAsset) return false;
                return true;
            }
        }

        public void SetActive(bool value) {
            if (active == value || destroyed) return;
            active = value;
            EngineLoop.SyncTree(this);
        }

        private Component Attach(Type type) {
            GameObject previous = Component.constructing;
            Component.constructing = this;
            try {
                Component c = (Component)Activator.CreateInstance(type, true);
                c.go = this;
                components.Add(c);
                return c;
            } finally { Component.constructing = previous; }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type) {
            if (typeof(Transform).IsAssignableFrom(type)) return trans;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && !components.Exists(c => t.IsInstanceOfType(c) && !c.destroyed)) AddComponent(t);
            return AddComponentRaw(type);
        }

        internal Component AddComponentRaw(Type type) {
            Component c = Attach(type);
            EngineLoop.Added(c);
            return c;
        }

        public T GetComponent<T>() {
            foreach (Component c in components) if (c is T && !c.destroyed) return (T)(object)c;
            return default(T);
        }

        public T[] GetComponents<T>() { List<T> list = new List<T>(); GetComponents(list); return list.ToArray(); }
        public void GetComponents<T>(List<T> results) {
            results.Clear();
            foreach (Component c in components) if (c is T && !c.destroyed) results.Add((T)(object)c);
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive) {
            List<T> list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> list) {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.components) if (c is T && !c.destroyed) list.Add((T)(object)c);
            foreach (Transform child in go.trans.children.ToArray()) Collect(child.gameObject, includeInactive, list);
        }

        // An active object by name, or by path from a root ("Root/Child").
        public static GameObject Find(string name) {
            foreach (GameObject go in EngineLoop.LiveObjects()) {
                if (!go.activeInHierarchy) continue;
                int slash = name.TrimStart('/').IndexOf('/');
                if (slash < 0) { if (go.name == name) return go; continue; }
                string path = name.TrimStart('/');
                if (go.trans.parent != null || go.name != path.Substring(0, slash)) continue;
                Transform found = go.trans.Find(path.Substring(slash + 1));
                if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
            }
            return null;
        }
    }
}
