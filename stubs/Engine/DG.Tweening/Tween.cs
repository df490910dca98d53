// Stand-in for DOTween's tweens: Tween (timing, loops, callbacks), Tweener (one value from its
// start to an end value) and Sequence (tweens and callbacks placed on one timeline).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
    /// <summary>
    /// The real Tween also has an id, set with SetId, that Kill and Complete can match; this stub
    /// keeps only the target.
    /// </summary>
    public abstract class Tween {
        public object target;
        public float timeScale = 1f;

        internal float delay, duration, delayElapsed, position;
        internal int loops = 1, completedLoops;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease;
        internal float overshoot = DOTween.defaultEaseOvershootOrAmplitude;
        internal bool autoKill = DOTween.defaultAutoKill;
        internal bool active = true, playing = true, started, complete, nested;
        internal TweenCallback onStart, onUpdate, onComplete;

        internal Tween(Ease ease) { this.ease = ease; }

        // Takes the start values (a Tweener reads its property) the first time the tween runs.
        internal virtual void Startup() { }

        // Puts the targets in their state at `time` (0..duration) within one loop.
        internal abstract void Apply(float time, bool callbacks);

        // A Sequence puts its children back at their start for the next loop.
        internal virtual void RestartLoop() { }

        internal virtual void Rewound() { position = 0f; completedLoops = 0; complete = false; }

        internal int LoopCount { get { return nested && loops < 0 ? 1 : loops; } }

        internal float Span { get { return delay + duration * Math.Max(1, LoopCount); } }

        private float LoopTime(float p) { return loopType == LoopType.Yoyo && completedLoops % 2 == 1 ? duration - p : p; }

        // A frame of a running tween: the delay first, then the timeline.
        internal void Update(float dt) {
            if (!active || !playing || complete) return;
            dt *= timeScale;
            if (delayElapsed < delay) {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
                delayElapsed = delay;
            }
            MoveBy(dt, true);
        }

        // Moves the timeline forward by dt, ending loops and the tween as it passes them.
        internal void MoveBy(float dt, bool callbacks) {
            if (!started) { started = true; Startup(); Fire(onStart); }
            position += dt;
            while (!complete && position >= duration - 1e-5f) {
                Apply(LoopTime(duration), callbacks);
                completedLoops++;
                if (LoopCount >= 0 && completedLoops >= LoopCount) { complete = true; position = duration; }
                else {
                    position -= duration;
                    if (loopType != LoopType.Yoyo) RestartLoop();
                    if (duration <= 0f) break;
                }
            }
            if (!complete) Apply(LoopTime(position), callbacks);
            Fire(onUpdate);
            if (complete) {
                Fire(onComplete);
                if (autoKill && !nested) Kill(false);
            }
        }

        // A child of a sequence is moved to `local` seconds after its insertion point.
        internal void MoveNested(float local, bool callbacks) {
            if (!active || complete) return;
            local -= delay;
            if (local < 0f) return;
            float target = Math.Min(local, duration * Math.Max(1, LoopCount));
            float current = completedLoops * duration + position;
            if (target > current || !started) MoveBy(Math.Max(0f, target - current), callbacks);
        }

        internal void Complete(bool withCallbacks) {
            if (!active || complete || LoopCount < 0) return;
            if (!started) { started = true; Startup(); Fire(onStart); }
            delayElapsed = delay;
            Apply(loopType == LoopType.Yoyo && LoopCount % 2 == 0 ? 0f : duration, withCallbacks);
            completedLoops = LoopCount;
            position = duration;
            complete = true;
            Fire(onComplete);
            if (autoKill && !nested) Kill(false);
        }

        internal void Kill(bool completeFirst) {
            if (!active) return;
            if (completeFirst) Complete(true);
            if (!active) return;
            active = false;
            playing = false;
            DOTween.Remove(this);
        }

        internal void Rewind(bool includeDelay) {
            if (!active) return;
            playing = false;
            Rewound();
            if (includeDelay) delayElapsed = 0f;
        }

        internal static void Fire(TweenCallback callback) { if (callback != null) callback(); }
    }

    public abstract class Tweener : Tween {
        internal Tweener() : base(Ease.Unset) { }

        // A new end value (and duration unless negative); the tweener goes back to its start and plays on.
        public abstract Tweener ChangeEndValue(object newEndValue, float newDuration = -1f, bool snapStartValue = false);
    }

    public sealed class TweenerCore<T> : Tweener {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private T endValue, startValue;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp) {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = Math.Max(0f, duration);
            this.lerp = lerp;
        }

        internal override void Startup() { startValue = getter(); }

        public override Tweener ChangeEndValue(object newEndValue, float newDuration = -1f, bool snapStartValue = false) {
            endValue = (T)newEndValue;
            if (newDuration > 0f) duration = newDuration;
            if (snapStartValue && started) startValue = getter();
            position = 0f;
            completedLoops = 0;
            complete = false;
            return this;
        }

        internal override void Apply(float time, bool callbacks) {
            float t = duration <= 0f ? 1f : time / duration;
            setter(lerp(startValue, endValue, EaseCurve.Evaluate(ease, t, overshoot)));
        }

        internal override void Rewound() {
            if (started) Apply(0f, false);
            base.Rewound();
        }
    }

    public sealed class Sequence : Tween {
        private sealed class Item {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        private readonly List<Item> items = new List<Item>();

        internal Sequence() : base(Ease.Linear) { }

        internal void Insert(float at, Tween tween, TweenCallback callback) {
            if (tween != null) {
                if (tween.nested || !tween.active) return;
                tween.nested = true;
                DOTween.Remove(tween);
            }
            items.Add(new Item { at = at, tween = tween, callback = callback });
            duration = Math.Max(duration, at + (tween != null ? tween.Span : 0f));
        }

        internal float Duration { get { return duration; } set { duration = value; } }

        internal override void Apply(float time, bool callbacks) {
            float t = duration <= 0f || ease == Ease.Linear || time >= duration ? time : EaseCurve.Evaluate(ease, time / duration, overshoot) * duration;
            foreach (Item item in items) {
                if (item.tween != null) item.tween.MoveNested(t - item.at, callbacks);
                else if (!item.fired && t >= item.at) {
                    item.fired = true;
                    if (callbacks) Fire(item.callback);
                }
            }
        }

        internal override void RestartLoop() {
            for (int i = items.Count - 1; i >= 0; i--) {
                items[i].fired = false;
                if (items[i].tween != null) items[i].tween.Rewound();
            }
        }

        internal override void Rewound() {
            RestartLoop();
            base.Rewound();
        }
    }
}
