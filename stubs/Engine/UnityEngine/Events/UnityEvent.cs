// Stand-in for UnityEngine.Events: UnityAction and UnityEvent with 0 to 4 arguments. A listener
// that throws is logged and the others still run; a destroyed object's listener is skipped.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase {
        private readonly List<Delegate> listeners = new List<Delegate>();

        protected void Add(Delegate d) { if (d != null) listeners.Add(d); }
        /// <summary>
        /// Removes only the last matching registration; Unity's RemoveListener removes every
        /// registration with the same target and method.
        /// </summary>
        protected void Remove(Delegate d) { int i = listeners.LastIndexOf(d); if (i >= 0) listeners.RemoveAt(i); }
        public void RemoveAllListeners() { listeners.Clear(); }

        protected void Fire(Action<Delegate> call) {
            foreach (Delegate d in listeners.ToArray()) {
                // as Unity does, a destroyed object's listener is not called
                if (d.Target is Object o && !Object.Alive(o)) continue;
                // Catches and logs; Unity's Invoke lets the exception out and skips the listeners
                // after it.
                try { call(d); } catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { Fire(d => ((UnityAction)d)()); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { Fire(d => ((UnityAction<T0>)d)(arg0)); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { Fire(d => ((UnityAction<T0, T1>)d)(arg0, arg1)); }
    }

    /// <summary>
    /// Unlike Unity, the three- and four-argument events here have no RemoveListener.
    /// </summary>
    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase {
        public void AddListener(UnityAction<T0, T1, T2> call) { Add(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { Fire(d => ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2)); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) { Add(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) { Fire(d => ((UnityAction<T0, T1, T2, T3>)d)(arg0, arg1, arg2, arg3)); }
    }
}
