// Stand-in for Unity's message dispatch: lifecycle methods (Awake, Start, Update...) are found by
// name on the component's class, whatever their access, cached per type, and called safely.
using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace UnityEngine {
    internal static class Lifecycle {
        private static readonly ConcurrentDictionary<(Type, string), MethodInfo> cache = new ConcurrentDictionary<(Type, string), MethodInfo>();

        // The instance method of that name (no or one parameter), looked up from the type to its bases.
        private static MethodInfo Find(Type type, string name) {
            return cache.GetOrAdd((type, name), key => {
                for (Type t = type; t != null && t != typeof(Component); t = t.BaseType) {
                    MethodInfo found = null;
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        if (m.Name != name || m.IsAbstract || m.ContainsGenericParameters || m.GetParameters().Length > 1) continue;
                        if (found == null || m.GetParameters().Length < found.GetParameters().Length) found = m;
                    }
                    if (found != null) return found;
                }
                return null;
            });
        }

        // Calls a lifecycle method by name if the component has one; an exception is logged.
        internal static object Call(Component c, string name, object arg = null) {
            MethodInfo m = Find(c.GetType(), name);
            if (m == null) return null;
            try {
                return m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null);
            } catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException ?? e, c);
            } catch (Exception e) {
                Debug.LogException(e, c);
            }
            return null;
        }
    }
}
