// Stand-in for CielaSpike's Thread Ninja: StartCoroutineAsync runs a coroutine that can move to a
// worker thread (yield Ninja.JumpBack) and back to the frame loop (yield Ninja.JumpToUnity).
// The Task is itself the coroutine the frame loop steps: while the worker runs, it waits frames.
using System;
using System.Collections;
using System.Threading;
using UnityEngine;

namespace CielaSpike {
    public enum TaskState { Init, Running, Done, Error }

    public static class Ninja {
        public static readonly object JumpBack = new object();
        public static readonly object JumpToUnity = new object();
    }

    public class Task : IEnumerator {
        private readonly IEnumerator routine;
        private volatile bool onWorker;
        private volatile TaskState state = TaskState.Init;
        private object current;

        public Task(IEnumerator routine) { this.routine = routine; }

        public object Current { get { return current; } }

        // Waits (as a coroutine) until the task has ended.
        public IEnumerator Wait() {
            while (state == TaskState.Init || state == TaskState.Running) yield return null;
        }

        // One step on the frame loop: runs the routine until it yields something for the loop to wait
        // on, moves to a worker, or ends.
        public bool MoveNext() {
            if (state == TaskState.Init) state = TaskState.Running;
            current = null;
            while (state == TaskState.Running) {
                if (onWorker) return true;
                if (!Step()) return false;
                object value = routine.Current;
                if (value == Ninja.JumpBack) {
                    onWorker = true;
                    ThreadPool.QueueUserWorkItem(_ => RunOnWorker());
                    return true;
                }
                if (value == Ninja.JumpToUnity) continue;
                current = value;
                return true;
            }
            return false;
        }

        private void RunOnWorker() {
            while (state == TaskState.Running) {
                if (!Step()) break;
                if (routine.Current == Ninja.JumpToUnity) break;
            }
            onWorker = false;
        }

        // Steps the routine once; false when it ended or failed.
        private bool Step() {
            try {
                if (routine.MoveNext()) return state == TaskState.Running;
                if (state == TaskState.Running) state = TaskState.Done;
            } catch (Exception e) {
                state = TaskState.Error;
                Debug.LogException(e);
            }
            return false;
        }

        public void Reset() { throw new NotSupportedException(); }
    }

    public static class TaskExtension {
        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine, out Task task) {
            task = new Task(routine);
            return behaviour.StartCoroutine(task);
        }
    }
}
