// Stand-in for Unity's Debug and Application: Debug.Log* raise Application.logMessageReceived,
// which BepInEx's UnityLogSource writes to the log.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static void Log(object? message) => Application.Raise(message?.ToString() ?? "Null", LogType.Log);
        public static void Log(object? message, Object? context) => Log(message);
        public static void LogWarning(object? message) => Application.Raise(message?.ToString() ?? "Null", LogType.Warning);
        public static void LogWarning(object? message, Object? context) => LogWarning(message);
        public static void LogError(object? message) => Application.Raise(message?.ToString() ?? "Null", LogType.Error);
        public static void LogError(object? message, Object? context) => LogError(message);
        public static void LogException(Exception exception) => Application.Raise(exception.ToString(), LogType.Exception);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void DrawLine(Vector3 a, Vector3 b, Color c, float t = 0) { }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback? logMessageReceived;
        public static string version => "0.0.0";
        public static string productName => "game";
        public static bool isBatchMode => true;
        public static bool isEditor => false;
        public static bool isFocused => true;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath => System.IO.Path.GetTempPath();
        public static void Quit() { }

        internal static void Raise(string message, LogType type)
        {
            if (logMessageReceived == null) Console.WriteLine(message);
            else logMessageReceived(message, "", type);
        }
    }

    public enum RuntimePlatform { WindowsPlayer = 2, LinuxPlayer = 13 }
}
