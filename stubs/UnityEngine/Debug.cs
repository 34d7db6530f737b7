// Stand-in for Unity's Debug and Application: Debug.Log* raise Application.logMessageReceived,
// which BepInEx's UnityLogSource writes to the log.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static void Log(object? message) => Application.Raise(message?.ToString() ?? "Null", LogType.Log);
        public static void LogWarning(object? message) => Application.Raise(message?.ToString() ?? "Null", LogType.Warning);
        public static void LogError(object? message) => Application.Raise(message?.ToString() ?? "Null", LogType.Error);
        public static void LogException(Exception exception) => Application.Raise(exception.ToString(), LogType.Exception);
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback? logMessageReceived;

        /// <summary>
        /// The stack trace is always empty in this stub; Unity passes one with errors and
        /// exceptions.
        /// </summary>
        internal static void Raise(string message, LogType type)
        {
            if (logMessageReceived == null) Console.WriteLine(message);
            else logMessageReceived(message, "", type);
        }
    }
}
