// Stand-in for UnityEngine.Object: the base of every engine object. `if (obj)` and `obj == null`
// are false/true once the object is destroyed (at the end of the frame it was destroyed in).
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine {
    public class Object {
        private static int lastId;
        private readonly int id = Interlocked.Increment(ref lastId);
        private string objectName = "";
        internal bool destroyed, destroyQueued;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public int GetInstanceID() { return id; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public override bool Equals(object other) {
            Object o = other as Object;
            if (o == null && other != null) return false;
            return this == o;
        }

        public override int GetHashCode() { return id; }

        internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static implicit operator bool(Object o) { return Alive(o); }

        public static bool operator ==(Object a, Object b) {
            bool aa = Alive(a), ba = Alive(b);
            if (!aa || !ba) return aa == ba;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        // A copy of an asset (Material, Sprite...); game objects and components are cloned by Cloner.
        internal virtual Object CloneAsset() { Object copy = (Object)MemberwiseClone(); copy.destroyed = false; copy.destroyQueued = false; return copy; }

        public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, false); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null, false); }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj) { if (Alive(obj)) EngineLoop.QueueDestroy(obj); }
        public static void DestroyImmediate(Object obj) { EngineLoop.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target) { }

        // The first active, enabled object of that type (tests find the scene's managers with it).
        public static T FindObjectOfType<T>() where T : Object { T[] all = FindObjectsOfType<T>(); return all.Length > 0 ? all[0] : null; }
        public static T[] FindObjectsOfType<T>() where T : Object {
            List<T> found = new List<T>();
            foreach (GameObject go in EngineLoop.LiveObjects()) {
                if (!go.activeInHierarchy) continue;
                if (go is T) found.Add((T)(Object)go);
                foreach (Component c in go.components)
                    if (c is T && !c.destroyed && (!(c is Behaviour) || ((Behaviour)c).enabled)) found.Add((T)(Object)c);
            }
            return found.ToArray();
        }
    }
}
