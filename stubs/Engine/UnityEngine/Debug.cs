// Stand-in for UnityEngine.Debug: writes to the console (messages to stdout, warnings and errors
// to stderr) and hands each message to Application.logMessageReceived, as the player does.
using System;

namespace UnityEngine {
    /// <summary>
    /// Unity's LogType also has Assert (1), which is absent here.
    /// </summary>
    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug {
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        /// <summary>
        /// The context is dropped; Unity ties the message to that object in the Editor console.
        /// </summary>
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { LogException(exception, null); }
        public static void LogException(Exception exception, Object context) {
            Emit(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", exception.ToString());
        }

        private static void Write(LogType type, object message) {
            string text = message == null ? "Null" : message.ToString();
            Emit(type, text, type == LogType.Log ? "" : Environment.StackTrace, text);
        }

        private static void Emit(LogType type, string text, string stackTrace, string console) {
            if (type == LogType.Log) Console.Out.WriteLine(console);
            else Console.Error.WriteLine((type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "" : type + ": ") + console);
            Application.RaiseLog(text, stackTrace, type);
        }
    }
}
