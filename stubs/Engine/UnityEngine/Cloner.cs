// Stand-in for Object.Instantiate: clones a game object with its children and components, copying
// serialized field values and pointing references into the original's hierarchy at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    internal static class Cloner {
        private static readonly object Skip = new object();

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays) {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is Component ? ((Component)original).gameObject : original as GameObject;
            if (source == null) return original.CloneAsset();
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<Component> pairs = new List<Component>();
            GameObject copy;
            EngineLoop.BeginBatch();
            try {
                copy = CloneTree(source, map, pairs);
                copy.name = source.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
                foreach (Component c in pairs) {
                    Component to = (Component)map[c];
                    CopyFields(c, to, map, 0);
                    if (c is Behaviour) ((Behaviour)to).enabled = ((Behaviour)c).enabled;
                }
                foreach (Component c in pairs) Filler.Prepare((Component)map[c], 0);
            } finally { EngineLoop.EndBatch(); }
            return original is Component ? (Object)map[original] : copy;
        }

        private static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<Component> pairs) {
            GameObject copy = new GameObject(src.name);
            copy.active = src.active;
            copy.tag = src.tag;
            map[src] = copy;
            map[src.transform] = copy.transform;
            copy.transform.CopyFrom(src.transform);
            foreach (Component c in src.components) {
                if (c is Transform || c.destroyed) continue;
                map[c] = copy.AddComponentRaw(c.GetType());
                pairs.Add(c);
            }
            foreach (Transform child in src.transform.children) {
                GameObject childCopy = CloneTree(child.gameObject, map, pairs);
                childCopy.transform.SetParentRaw(copy.transform);
            }
            return copy;
        }

        // Game classes: their serialized fields. Engine classes (UI widgets...): all their fields.
        private static void CopyFields(object from, object to, Dictionary<object, object> map, int depth) {
            for (Type t = from.GetType(); t != null && t != typeof(object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType) {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsLiteral || f.IsInitOnly || !engineType && !Filler.IsSerialized(f)) continue;
                    object value = Copy(f.GetValue(from), map, depth);
                    if (value != Skip) f.SetValue(to, value);
                }
            }
        }

        private static object Copy(object value, Dictionary<object, object> map, int depth) {
            if (value == null) return null;
            object mapped;
            if (value is Object) return map.TryGetValue(value, out mapped) ? mapped : value;
            Type t = value.GetType();
            // Structs come back whole, so their non-serialized fields are copied too, and any
            // Object reference inside one still points into the original hierarchy. Unity's clone
            // copies only serialized struct fields and remaps such references.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return value;
            // Every UnityEvent comes out as a new empty instance, so listeners given in serialized
            // data are lost; Unity's Instantiate keeps those persistent listeners and drops only
            // the ones added at run time.
            if (value is Events.UnityEventBase) return Activator.CreateInstance(t, true);
            // A value reached at depth 8 or more is skipped and keeps the copy's default, whereas
            // Unity's serializer stops only past a depth of 10.
            if (depth > 7) return Skip;
            if (t.IsArray && t.GetArrayRank() == 1) {
                Array src = (Array)value;
                Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) {
                    object item = Copy(src.GetValue(i), map, depth + 1);
                    if (item != Skip) dst.SetValue(item, i);
                }
                return dst;
            }
            if (Filler.IsList(t)) {
                IList dst = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) {
                    object c = Copy(item, map, depth + 1);
                    dst.Add(c == Skip ? null : c);
                }
                return dst;
            }
            if (Filler.IsSerializableClass(t)) {
                object dst = Activator.CreateInstance(t, true);
                CopyFields(value, dst, map, depth + 1);
                return dst;
            }
            return Skip;
        }
    }
}
