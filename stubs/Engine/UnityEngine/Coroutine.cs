// Stand-in for UnityEngine's coroutine machinery: Coroutine, YieldInstruction and the waits
// (WaitForSeconds, WaitUntil, WaitForEndOfFrame,
// CustomYieldInstruction, AsyncOperation). EngineLoop steps them each frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal float resumeAt;
        internal int yieldFrame;
        internal bool done;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// Resumes after LateUpdate of the same frame, in EngineLoop.Step; nothing is rendered here,
    /// whereas Unity resumes it after the frame is drawn.
    /// </summary>
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    /// <summary>
    /// Has no progress, priority or allowSceneActivation; it counts as done only after Complete is
    /// called.
    /// </summary>
    public class AsyncOperation : YieldInstruction {
        private volatile bool finished;
        private Action<AsyncOperation> onCompleted;
        public bool isDone { get { return finished; } }
        public event Action<AsyncOperation> completed {
            add { if (finished) value(this); else onCompleted += value; }
            remove { onCompleted -= value; }
        }
        internal void Complete() {
            finished = true;
            Action<AsyncOperation> handler = onCompleted;
            onCompleted = null;
            if (handler != null) handler(this);
        }
    }

    // Runs coroutine steps: the first step on start, then per the yielded value.
    internal static class Coroutines {
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        internal static readonly List<Coroutine> endOfFrame = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine) {
            Coroutine co = new Coroutine { owner = owner, root = routine };
            if (routine == null) { co.done = true; return co; }
            if (!Object.Alive(owner) || !owner.gameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            co.stack.Push(routine);
            running.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match) {
            foreach (Coroutine co in running)
                if (co.owner == (object)owner && !co.done && match(co)) co.done = true;
        }

        private static bool Ready(Coroutine co) {
            object w = co.waitingFor;
            if (w == null) return true;
            if (w is WaitForSeconds) return Time.time >= co.resumeAt;
            if (w is Coroutine) return ((Coroutine)w).done;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            return true;
        }

        // Runs the coroutine until it yields something to wait for or ends.
        internal static void Advance(Coroutine co) {
            for (int steps = 0; !co.done; steps++) {
                if (steps > 100000) { Debug.LogError("Coroutine of " + co.owner.name + " yields nothing to wait for; resuming it next frame."); co.waitingFor = null; return; }
                if (!Object.Alive(co.owner) || !co.owner.gameObject.activeInHierarchy) { co.done = true; return; }
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); } catch (Exception e) { Debug.LogException(e, co.owner); co.done = true; return; }
                if (co.done) return;
                if (!more) {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; return; }
                    continue;
                }
                object value = top.Current;
                co.waitingFor = value;
                co.yieldFrame = Time.frameCount;
                if (value is IEnumerator) { co.waitingFor = null; co.stack.Push((IEnumerator)value); continue; }
                if (value is WaitForSeconds) co.resumeAt = Time.time + ((WaitForSeconds)value).seconds;
                else if (value is WaitForEndOfFrame) endOfFrame.Add(co);
                else if (value is AsyncOperation && ((AsyncOperation)value).isDone) { co.waitingFor = new object(); }
                return;
            }
        }

        // Once per frame, after Update: resumes every coroutine whose wait is over.
        internal static void Tick() {
            foreach (Coroutine co in running.ToArray()) {
                if (co.done || co.waitingFor is WaitForEndOfFrame || co.yieldFrame == Time.frameCount) continue;
                if (Ready(co)) { co.waitingFor = null; Advance(co); }
            }
            running.RemoveAll(co => co.done);
        }

        internal static void TickEndOfFrame() {
            Coroutine[] due = endOfFrame.ToArray();
            endOfFrame.Clear();
            foreach (Coroutine co in due)
                if (!co.done) { co.waitingFor = null; Advance(co); }
            running.RemoveAll(co => co.done);
        }

        internal static void StopOwner(Component owner) {
            foreach (Coroutine co in running) if (co.owner == (object)owner) co.done = true;
        }
    }
}
