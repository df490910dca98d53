// Stand-in for DOTween's tween settings and controls (TweenSettingsExtensions, TweenExtensions):
// the chained SetXxx/OnXxx calls, building Sequences, and Play, Pause, Kill, Rewind...
using System;

namespace DG.Tweening {
    /// <summary>
    /// These setters lack DOTween's guard: a null tween throws here, where DOTween returns it
    /// unchanged; DOTween also ignores setters on a killed tween, while here they still write to
    /// it.
    /// </summary>
    public static class TweenSettingsExtensions {
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { return t.SetLoops(loops, LoopType.Restart); }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween {
            if (t.started) return t;
            t.loops = loops < 0 ? -1 : Math.Max(1, loops);
            t.loopType = loopType;
            return t;
        }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (!t.started) t.delay = Math.Max(0f, delay); return t; }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) { s.Insert(s.Duration, t, null); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.Duration += Math.Max(0f, interval); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.Insert(s.Duration, null, callback); return s; }
    }

    public static class TweenExtensions {
        public static T Play<T>(this T t) where T : Tween { if (t != null && t.active && !t.complete) t.playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { if (t != null && t.active) t.playing = false; return t; }
        public static void Kill(this Tween t, bool complete = false) { if (t != null) t.Kill(complete); }
        public static void Rewind(this Tween t, bool includeDelay = true) { if (t != null) t.Rewind(includeDelay); }

        public static bool IsPlaying(this Tween t) { return t != null && t.active && t.playing && !t.complete; }
    }
}
