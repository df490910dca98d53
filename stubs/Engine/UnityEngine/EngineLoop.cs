// Stand-in for Unity's player loop: frames (Start, Update, coroutines, LateUpdate, end of frame,
// destruction), time, posted work from other threads, pause/quit messages and scene loading.
// The start program, the tests and the other stand-ins drive the game through it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine {
    public static class EngineLoop {
        private static readonly object gate = new object();
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Component> behaviours = new List<Component>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        private static readonly Stack<List<Component>> batches = new Stack<List<Component>>();
        internal static readonly Dictionary<Type, Component> sceneByType = new Dictionary<Type, Component>();
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static double timeShift, lastFrame;
        private static int loopThread = -1;

        public static int FramesPerSecond = 30;

        // True once the game called Application.Quit: Run returns.
        public static bool QuitRequested { get; internal set; }

        internal static bool IsLoopThread { get { return loopThread == -1 || loopThread == Thread.CurrentThread.ManagedThreadId; } }

        internal static float Now { get { return (float)(clock.Elapsed.TotalSeconds + timeShift); } }

        // One frame: posted work, Start, Update, coroutines, LateUpdate, end of frame, destruction.
        public static void Step() {
            loopThread = Thread.CurrentThread.ManagedThreadId;
            AdvanceClock();
            RunPosted();
            Component[] snapshot = behaviours.ToArray();
            foreach (Component c in snapshot)
                if (c.enabledState && !c.started && !c.destroyed) {
                    c.started = true;
                    object result = Lifecycle.Call(c, "Start");
                    if (result is System.Collections.IEnumerator) ((MonoBehaviour)c).StartCoroutine((System.Collections.IEnumerator)result);
                }
            // The frame has no FixedUpdate, physics or rendering step, unlike Unity's player loop.
            foreach (Component c in snapshot)
                if (c.enabledState && c.started && !c.destroyed) Lifecycle.Call(c, "Update");
            Coroutines.Tick();
            foreach (Component c in snapshot)
                if (c.enabledState && c.started && !c.destroyed) Lifecycle.Call(c, "LateUpdate");
            Coroutines.TickEndOfFrame();
            // Destruction comes after the end-of-frame coroutines; in Unity, objects destroyed
            // during a frame are gone before rendering, so before WaitForEndOfFrame resumes.
            ProcessDestroyQueue();
        }

        // Frames at about FramesPerSecond until cancelled or the game quits.
        public static void Run(CancellationToken token) {
            double frame = 1.0 / Math.Max(1, FramesPerSecond);
            while (!token.IsCancellationRequested && !QuitRequested) {
                double start = clock.Elapsed.TotalSeconds;
                Step();
                int wait = (int)((frame - (clock.Elapsed.TotalSeconds - start)) * 1000);
                if (wait > 0) token.WaitHandle.WaitOne(wait);
            }
        }

        // Runs the action on the loop at the start of the next frame; callable from any thread.
        public static void Post(Action action) { if (action != null) posted.Enqueue(action); }

        // Sends OnApplicationPause(paused) to every live behaviour, with OnApplicationFocus(!paused), as the
        // player does when the app goes to the background (focus lost, then pause) or comes back (the reverse).
        public static void Pause(bool paused) {
            if (paused) Broadcast("OnApplicationFocus", false);
            Broadcast("OnApplicationPause", paused);
            if (!paused) Broadcast("OnApplicationFocus", true);
        }

        // Sends OnApplicationQuit to every live behaviour and saves the PlayerPrefs.
        public static void Quit() {
            Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        // Destroys everything and clears all state (tests).
        public static void Reset() {
            foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            lock (gate) objects.Clear();
            behaviours.Clear();
            destroyQueue.Clear();
            Action ignored;
            while (posted.TryDequeue(out ignored)) { }
            batches.Clear();
            sceneByType.Clear();
            Coroutines.running.Clear();
            Coroutines.endOfFrame.Clear();
            QuitRequested = false;
            timeShift = 0;
            lastFrame = clock.Elapsed.TotalSeconds;
            Time.Reset();
            Inspector.Clear();
            Prefabs.Forget();
            PlayerPrefs.Unload();
            loopThread = -1;
        }

        // Moves the clock forward (tests): the next frame's deltaTime includes the shift.
        public static void AdvanceTime(float seconds) { timeShift += seconds; }

        // Loads a scene: creates the root objects with their components, fills their serialized fields
        // and inspector values, then calls Awake and OnEnable on all and, as the player does when the
        // app starts, OnApplicationPause(false) and OnApplicationFocus(true). Start follows on the first frame.
        public static GameObject[] LoadScene(params SceneObject[] roots) {
            List<GameObject> made = new List<GameObject>();
            BeginBatch();
            try {
                foreach (SceneObject so in roots) {
                    GameObject go = new GameObject(so.Name);
                    go.active = so.Active;
                    if (so.Tag != null) go.tag = so.Tag;
                    made.Add(go);
                    foreach (Type t in so.Components) {
                        Component c = go.AddComponent(t);
                        if (!sceneByType.ContainsKey(t)) sceneByType[t] = c;
                    }
                }
                foreach (GameObject go in made)
                    foreach (Component c in go.components.ToArray()) Filler.Prepare(c, 0);
            } finally { EndBatch(); }
            Pause(false);
            return made.ToArray();
        }

        // ---- internals used by the other engine classes ----

        internal static void BeginBatch() { batches.Push(new List<Component>()); }

        internal static void EndBatch() {
            List<Component> held = batches.Pop();
            foreach (Component c in held) c.held = false;
            foreach (Component c in held) if (!c.destroyed) Sync(c);
        }

        internal static void Register(GameObject go) { lock (gate) objects.Add(go); }

        internal static List<GameObject> LiveObjects() {
            lock (gate) return objects.FindAll(o => !o.destroyed);
        }

        internal static void Added(Component c) {
            if (c is MonoBehaviour) behaviours.Add(c);
            if (batches.Count > 0) { c.held = true; batches.Peek().Add(c); } else Sync(c);
        }

        // Brings a component's Awake/OnEnable/OnDisable up to date with its object's active state.
        internal static void Sync(Component c) {
            if (c.destroyed || c.held || c.go == null) return;
            bool active = c.go.activeInHierarchy;
            if (active && !c.awoken) {
                c.awoken = true;
                Lifecycle.Call(c, "Awake");
                if (c.destroyed) return;
                active = c.go.activeInHierarchy;
            }
            bool want = active && (!(c is Behaviour) || ((Behaviour)c).enabled);
            if (want == c.enabledState) return;
            c.enabledState = want;
            if (!active) Coroutines.StopOwner(c);
            Lifecycle.Call(c, want ? "OnEnable" : "OnDisable");
        }

        internal static void SyncTree(GameObject go) {
            foreach (Component c in go.components.ToArray()) Sync(c);
            foreach (Transform child in go.transform.children.ToArray()) SyncTree(child.gameObject);
        }

        private static void Broadcast(string message, object arg) {
            foreach (Component c in behaviours.ToArray())
                if (!c.destroyed && c.awoken && c.go.activeInHierarchy) Lifecycle.Call(c, message, arg);
        }

        internal static void QueueDestroy(Object obj) {
            if (obj.destroyQueued) return;
            obj.destroyQueued = true;
            destroyQueue.Add(obj);
        }

        private static void ProcessDestroyQueue() {
            for (int guard = 0; destroyQueue.Count > 0 && guard < 100; guard++) {
                Object[] due = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in due) DestroyNow(o);
            }
            behaviours.RemoveAll(c => c.destroyed);
            lock (gate) objects.RemoveAll(o => o.destroyed);
        }

        internal static void DestroyNow(Object obj) {
            if (!Object.Alive(obj)) return;
            GameObject go = obj as GameObject;
            if (go != null) {
                List<GameObject> tree = new List<GameObject>();
                Collect(go, tree);
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray())
                        if (c.enabledState) { c.enabledState = false; Lifecycle.Call(c, "OnDisable"); }
                foreach (GameObject g in tree) {
                    foreach (Component c in g.components.ToArray()) Teardown(c);
                    g.destroyed = true;
                }
                Transform parent = go.transform.parent;
                if (!ReferenceEquals(parent, null)) parent.RemoveChild(go.transform);
                return;
            }
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
            Component comp = obj as Component;
            if (comp != null) {
                if (comp.enabledState) { comp.enabledState = false; Lifecycle.Call(comp, "OnDisable"); }
                Teardown(comp);
                if (!ReferenceEquals(comp.go, null)) comp.go.components.RemoveAll(c => ReferenceEquals(c, comp));
                return;
            }
            obj.destroyed = true;
        }

        private static void Collect(GameObject go, List<GameObject> tree) {
            tree.Add(go);
            foreach (Transform child in go.transform.children.ToArray()) Collect(child.gameObject, tree);
        }

        private static void Teardown(Component c) {
            if (c.destroyed) return;
            Coroutines.StopOwner(c);
            if (c.awoken && c is MonoBehaviour) Lifecycle.Call(c, "OnDestroy");
            c.destroyed = true;
        }

        private static void AdvanceClock() {
            double now = clock.Elapsed.TotalSeconds;
            double real = Time.frameCount == 0 ? 1.0 / FramesPerSecond : Math.Min(now - lastFrame, Time.maximumDeltaTime);
            lastFrame = now;
            double shift = timeShift - Time.appliedShift;
            Time.appliedShift = timeShift;
            Time.NextFrame((float)(real + shift));
        }

        private static void RunPosted() {
            int count = posted.Count;
            Action action;
            for (int i = 0; i < count && posted.TryDequeue(out action); i++) {
                try { action(); } catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
