// Stand-in for Unity's deserialisation of a scene or prefab: serialized fields (public or
// [SerializeField]) that the scene would have set are filled. A null reference to a component gets
// the scene's object of that exact type, else a new blank child carrying that component (filled the
// same way, to a bounded depth); a GameObject/Transform field a blank child; a field named as a
// prefab (...Prefab) a prefab asset instead (a template that only Instantiate brings to life); an
// asset a blank asset;
// a null [Serializable] class, list or array a default/empty one, as Unity's serializer leaves it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    internal static class Filler {
        internal const int MaxDepth = 3;

        // Inspector values first (they may name components to create), then blanks for what is left null.
        internal static void Prepare(Component c, int depth) {
            Inspector.Apply(c, depth);
            FillObject(c, c.transform, depth, 0);
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type) {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) yield return f;
        }

        internal static bool IsSerialized(FieldInfo f) {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        // A [Serializable] class of the game or the engine (not a .NET one such as Dictionary), not a delegate.
        internal static bool IsSerializableClass(Type t) {
            return t.IsClass && !t.IsAbstract && t != typeof(string) && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t)
                && t.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null;
        }

        internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        private static void FillObject(object target, Transform owner, int depth, int nesting) {
            if (nesting > 7) return;
            foreach (FieldInfo f in SerializedFields(target.GetType())) {
                Type ft = f.FieldType;
                object value = f.GetValue(target);
                if (typeof(Object).IsAssignableFrom(ft)) {
                    if (!Object.Alive((Object)value)) f.SetValue(target, Make(ft, owner, f.Name, depth));
                } else if (ft.IsArray) {
                    if (value == null && ft.GetArrayRank() == 1) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                } else if (IsList(ft)) {
                    if (value == null) f.SetValue(target, Activator.CreateInstance(ft));
                } else if (IsSerializableClass(ft)) {
                    if (value == null) f.SetValue(target, value = Activator.CreateInstance(ft, true));
                    FillObject(value, owner, depth, nesting + 1);
                }
            }
        }

        // A value for a null reference field of type t on the owner's object.
        internal static Object Make(Type t, Transform owner, string fieldName, int depth) {
            bool prefab = fieldName.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
            if (prefab && (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !typeof(Transform).IsAssignableFrom(t))) {
                if (t == typeof(GameObject)) return Template(fieldName).gameObject;
                return MakeComponent(t, owner, fieldName, depth + 1, true);
            }
            if (t == typeof(GameObject)) return Child(owner, fieldName).gameObject;
            if (typeof(Transform).IsAssignableFrom(t)) return Child(owner, fieldName);
            if (typeof(Component).IsAssignableFrom(t)) {
                Component found;
                if (EngineLoop.sceneByType.TryGetValue(t, out found) && Object.Alive(found)) return found;
                if (t.IsAbstract || t.IsInterface) {
                    foreach (KeyValuePair<Type, Component> pair in EngineLoop.sceneByType)
                        if (t.IsAssignableFrom(pair.Key) && Object.Alive(pair.Value)) return pair.Value;
                    return null;
                }
                return MakeComponent(t, owner, fieldName, depth + 1);
            }
            if (t.IsAbstract || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            Object asset = (Object)Activator.CreateInstance(t, true);
            asset.name = fieldName;
            if (asset is ScriptableObject) FillObject(asset, owner, depth + 1, 0);
            return asset;
        }

        // A new child of owner carrying a component of type t, prepared unless too deep
        // (called inside a batch: its Awake comes with the others').
        internal static Component MakeComponent(Type t, Transform owner, string name, int depth, bool template = false) {
            Component c = (template ? Template(name) : Child(owner, name)).gameObject.AddComponent(t);
            if (depth <= MaxDepth) Prepare(c, depth);
            return c;
        }

        // A prefab asset: a root object that stays out of the scene.
        internal static Transform Template(string name) {
            GameObject go = new GameObject(name);
            go.isAsset = true;
            return go.transform;
        }

        private static Transform Child(Transform owner, string name) {
            GameObject go = new GameObject(name);
            if (owner != null) go.transform.SetParent(owner, false);
            return go.transform;
        }
    }
}
