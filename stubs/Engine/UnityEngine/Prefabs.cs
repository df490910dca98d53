// Stand-in for the game's prefabs: a prefab is named after the component type it carries (or
// inspector.json's "Prefabs" maps its name to that type), so
// Prefabs.Create(name) makes a new object carrying that component, filled as a loaded prefab is.
// Resources.Load<GameObject> and PathologicalGames' PoolManager spawn through it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public static class Prefabs {
        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        // A new active object named after the path's last segment, carrying the component type of that
        // name (if any), its fields filled and inspector values applied, then awoken.
        public static GameObject Create(string name, Transform parent = null) { return Create(name, parent, false); }

        // As a prefab asset (template): Resources.Load gives these, and the game instantiates them.
        internal static GameObject Create(string name, Transform parent, bool template) {
            string last = name.Substring(name.LastIndexOf('/') + 1);
            Type type = FindType(Inspector.PrefabType(last));
            if (type == null) Debug.LogWarning("Prefab " + name + ": no component type of that name; a blank object stands in.");
            GameObject go;
            EngineLoop.BeginBatch();
            try {
                go = new GameObject(last);
                go.isAsset = template;
                if (parent != null) go.transform.SetParent(parent, false);
                if (type != null) Filler.Prepare(go.AddComponent(type), 0);
            } finally { EngineLoop.EndBatch(); }
            return go;
        }

        // The component type whose simple or full name is the given one, in any loaded assembly (the
        // game's before the engine's own); misses are remembered too, until EngineLoop.Reset.
        public static Type FindType(string name) {
            Type found;
            lock (types) if (types.TryGetValue(name, out found)) return found;
            List<Assembly> assemblies = new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            assemblies.RemoveAll(a => a.IsDynamic || a == typeof(Object).Assembly || a.FullName.StartsWith("System") || a.FullName.StartsWith("Microsoft"));
            assemblies.Add(typeof(Object).Assembly);
            foreach (Assembly a in assemblies) {
                Type[] all;
                try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types; }
                foreach (Type t in all)
                    if (t != null && (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) { found = t; break; }
                if (found != null) break;
            }
            lock (types) types[name] = found;
            return found;
        }

        internal static void Forget() { lock (types) types.Clear(); }
    }
}
