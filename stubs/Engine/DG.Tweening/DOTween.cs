// Stand-in for DOTween (DG.Tweening): the static entry (DOTween), DOVirtual, the enums and
// callback types, and the tween manager that a hidden runner object ticks once per frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// The real LoopType also has Incremental, which this stub lacks.
    /// </summary>
    public enum LoopType { Restart, Yoyo }
    /// <summary>
    /// The real LogBehaviour also has Default and ErrorsOnly.
    /// </summary>
    public enum LogBehaviour { Verbose }

    public static class DOTween {
        public static float defaultEaseOvershootOrAmplitude = 1.70158f;
        public static Ease defaultEaseType = Ease.OutQuad;
        public static bool defaultAutoKill = true;

        private static readonly List<Tween> tweens = new List<Tween>();
        private static TweenRunner runner;

        /// <summary>
        /// This Init ignores its arguments and does nothing, whereas the real DOTween.Init sets up
        /// its settings and instance.
        /// </summary>
        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) { }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) {
            return Add(new TweenerCore<float>(getter, setter, endValue, duration, (a, b, e) => a + (b - a) * e));
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) {
            return Add(new TweenerCore<Vector2>(getter, setter, endValue, duration, (a, b, e) => a + (b - a) * e));
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) {
            return Add(new TweenerCore<Vector3>(getter, setter, endValue, duration, (a, b, e) => a + (b - a) * e));
        }

        public static Tweener To(DOGetter<RectOffset> getter, DOSetter<RectOffset> setter, RectOffset endValue, float duration) {
            Func<int, int, float, int> lerp = (a, b, e) => (int)Math.Round(a + (b - a) * e);
            return Add(new TweenerCore<RectOffset>(getter, setter, endValue, duration,
                (a, b, e) => new RectOffset(lerp(a.left, b.left, e), lerp(a.right, b.right, e), lerp(a.top, b.top, e), lerp(a.bottom, b.bottom, e))));
        }

        public static Sequence Sequence() { return Add(new Sequence()); }

        // Kills the running tweens whose target is the given object; returns how many.
        public static int Kill(object targetOrId, bool complete = false) {
            return ForEach(targetOrId, t => t.Kill(complete));
        }

        public static int Complete(object targetOrId, bool withCallbacks = false) {
            return ForEach(targetOrId, t => t.Complete(withCallbacks));
        }

        private static bool Matches(Tween t, object targetOrId) {
            // Only the target is matched here, whereas the real Kill and Complete also match
            // tweens by the id given with SetId.
            return ReferenceEquals(t.target, targetOrId);
        }

        private static int ForEach(object targetOrId, Action<Tween> action) {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
                if (t.active && Matches(t, targetOrId)) { action(t); count++; }
            return count;
        }

        internal static T Add<T>(T tween) where T : Tween {
            if (ReferenceEquals(runner, null) || !runner) {
                // The runner is gone when the world was reset: its tweens went with it.
                if (!ReferenceEquals(runner, null)) tweens.Clear();
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<TweenRunner>();
            }
            tweens.Add(tween);
            return tween;
        }

        internal static void Remove(Tween tween) { tweens.Remove(tween); }

        // One frame: every playing tween moves on by the frame's time. As in safe mode, a tween whose
        // target was destroyed, or that throws, is killed and the others go on.
        internal static void Tick() {
            foreach (Tween t in tweens.ToArray()) {
                if (!t.active) continue;
                UnityEngine.Object o = t.target as UnityEngine.Object;
                if (!ReferenceEquals(o, null) && !o) { t.active = false; continue; }
                try {
                    t.Update(Time.deltaTime);
                } catch (Exception e) {
                    Debug.LogException(e);
                    t.active = false;
                }
            }
            tweens.RemoveAll(t => !t.active);
        }
    }

    internal sealed class TweenRunner : MonoBehaviour {
        private void Update() { DOTween.Tick(); }
    }

    public static class DOVirtual {
        public static float EasedValue(float from, float to, float lifetimePercentage, Ease easeType) {
            return from + (to - from) * EaseCurve.Evaluate(easeType, lifetimePercentage, DOTween.defaultEaseOvershootOrAmplitude);
        }
    }
}
