// Stand-in for UnityEngine.Debug and LogType (Unity engine): log lines go to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Send(LogType.Log, message);
        public static void Log(object message, Object context) => Send(LogType.Log, message);
        public static void LogWarning(object message) => Send(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Send(LogType.Warning, message);
        public static void LogError(object message) => Send(LogType.Error, message);
        public static void LogError(object message, Object context) => Send(LogType.Error, message);
        public static void LogException(Exception exception) => Application.Send(exception.ToString(), exception.StackTrace ?? "", LogType.Exception);
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void LogFormat(string format, params object[] args) => Send(LogType.Log, string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => Send(LogType.Warning, string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => Send(LogType.Error, string.Format(format, args));
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f) { }
        public static void Assert(bool condition, string message = null) { if (!condition) Send(LogType.Assert, message ?? "Assertion failed"); }
        public static bool isDebugBuild => true;

        private static void Send(LogType type, object message) => Application.Send(message?.ToString() ?? "Null", "", type);
    }
}
