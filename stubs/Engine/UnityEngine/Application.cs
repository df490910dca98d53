// Stand-in for UnityEngine.Application: the app's data folders live under a data root that the
// environment variable DRIFTWOOD_DATA can move (tests point it at a temporary folder); the rest are
// plain values of a mobile player. Quit asks EngineLoop.Run to return; OpenURL only logs.
using System;
using System.IO;

namespace UnityEngine {
    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

    public static partial class Application {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        // Raised on the frame loop (a message logged on another thread arrives on the next frame).
        public static event LogCallback logMessageReceived;

        public static string DataRoot {
            get {
                string root = Environment.GetEnvironmentVariable("DRIFTWOOD_DATA");
                if (string.IsNullOrEmpty(root))
                    root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DriftwoodIsland");
                return root;
            }
        }

        public static string persistentDataPath { get { return Folder("persistent"); } }

        public static string temporaryCachePath { get { return Folder("cache"); } }

        private static string Folder(string name) {
            string path = Path.Combine(DataRoot, name);
            Directory.CreateDirectory(path);
            return path;
        }

        public static string version { get; } = "1.0";
        public static string bundleIdentifier { get; } = "com.driftwood.island";
        public static NetworkReachability internetReachability { get; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        public static void Quit() {
            Debug.Log("Application.Quit");
            EngineLoop.QuitRequested = true;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type) {
            LogCallback handler = logMessageReceived;
            if (handler == null) return;
            if (EngineLoop.IsLoopThread) {
                try { handler(condition, stackTrace, type); } catch (Exception e) { Console.Error.WriteLine(e); }
            } else EngineLoop.Post(() => handler(condition, stackTrace, type));
        }
    }
}
