// Stand-in for DOTween's tween settings and controls (TweenSettingsExtensions, TweenExtensions):
// the chained SetXxx/OnXxx calls, building Sequences, and Play, Pause, Kill, Complete, Rewind...
using System;
using UnityEngine;

namespace DG.Tweening {
    public static class TweenSettingsExtensions {
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { return t.SetLoops(loops, LoopType.Restart); }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween {
            if (t.started) return t;
            t.loops = loops < 0 ? -1 : Math.Max(1, loops);
            t.loopType = loopType;
            return t;
        }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween { t.ease = ease; t.overshoot = overshoot; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (!t.started) t.delay = Math.Max(0f, delay); return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.independentUpdate = isIndependentUpdate; return t; }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) { s.Insert(s.Duration, t, null); return s; }
        public static Sequence Join(this Sequence s, Tween t) { s.Insert(s.LastInsert, t, null); return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s.Insert(atPosition, t, null); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.Duration += Math.Max(0f, interval); return s; }
        public static Sequence PrependInterval(this Sequence s, float interval) { s.Shift(Math.Max(0f, interval)); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.Insert(s.Duration, null, callback); return s; }
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) { s.Insert(atPosition, null, callback); return s; }
    }

    public static class TweenExtensions {
        public static T Play<T>(this T t) where T : Tween { if (t != null && t.active && !t.complete) t.playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { if (t != null && t.active) t.playing = false; return t; }
        public static void Kill(this Tween t, bool complete = false) { if (t != null) t.Kill(complete); }
        public static void Complete(this Tween t) { if (t != null) t.Complete(false); }
        public static void Complete(this Tween t, bool withCallbacks) { if (t != null) t.Complete(withCallbacks); }
        public static void Rewind(this Tween t, bool includeDelay = true) { if (t != null) t.Rewind(includeDelay); }
        public static void Restart(this Tween t, bool includeDelay = true) {
            if (t == null || !t.active) return;
            t.Rewind(includeDelay);
            t.playing = true;
        }

        public static bool IsActive(this Tween t) { return t != null && t.active; }
        public static bool IsPlaying(this Tween t) { return t != null && t.active && t.playing && !t.complete; }
        public static bool IsComplete(this Tween t) { return t != null && t.active && t.complete; }

        // Waits (as a coroutine's yield) until the tween is complete or killed.
        public static CustomYieldInstruction WaitForCompletion(this Tween t) { return new WaitUntil(() => !t.IsActive() || t.complete); }
    }
}
