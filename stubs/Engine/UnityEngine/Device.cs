// Stand-ins for UnityEngine.Screen, Input (no keys, no touches) and SystemInfo: plain values of a
// phone-sized player. SystemInfo.deviceUniqueIdentifier is made once and kept in a file under the
// app's data folder.
using System;
using System.IO;

namespace UnityEngine {
    public enum TouchPhase { Began = 0, Moved = 1, Ended = 3 }
    public enum KeyCode { Escape = 27 }

    public static class SleepTimeout {
        public const int SystemSetting = -2;
    }

    public static class Screen {
        /// <summary>
        /// Fixed phone size; Unity reports the real screen.
        /// </summary>
        public static int width { get; } = 1080;
        public static int height { get; } = 1920;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public struct Touch {
        public Vector2 position { get; }
        public TouchPhase phase { get; }
    }

    public static class Input {
        public static bool multiTouchEnabled { get; set; } = true;
        /// <summary>
        /// No input is ever read: no touches and no key presses.
        /// </summary>
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static bool GetKeyDown(KeyCode key) { return false; }
    }

    public static class SystemInfo {
        private static string deviceId;

        /// <summary>
        /// A random id saved in a file, not derived from the device as in Unity.
        /// </summary>
        public static string deviceUniqueIdentifier {
            get {
                if (deviceId != null) return deviceId;
                string path = Path.Combine(Application.persistentDataPath, "device-id");
                if (File.Exists(path)) deviceId = File.ReadAllText(path).Trim();
                if (string.IsNullOrEmpty(deviceId)) {
                    deviceId = Guid.NewGuid().ToString("N");
                    File.WriteAllText(path, deviceId);
                }
                return deviceId;
            }
        }
        public static string deviceModel { get { return "DotNet Player"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        internal static void Forget() { deviceId = null; }
    }
}
