// Stand-in for BepInEx's logging: log sources write "[Level:Source] message" lines to the
// console, and UnityLogSource carries Unity's Debug.Log output into the same log.
using System;
using UnityEngine;

namespace BepInEx.Logging
{
    public enum LogLevel
    {
        None = 0, Fatal = 1, Error = 2, Warning = 4, Message = 8, Info = 16, Debug = 32, All = 63
    }

    public static class Logger
    {
        /// <summary>Raised for every line written to the log, after it is printed.</summary>
        public static event Action<string>? LineWritten;

        public static ManualLogSource CreateLogSource(string sourceName) => new ManualLogSource(sourceName);

        internal static void Write(LogLevel level, string source, object? data)
        {
            string line = $"[{level,-7}:{source,10}] {data}";
            Console.WriteLine(line);
            LineWritten?.Invoke(line);
        }
    }

    public class ManualLogSource
    {
        public string SourceName { get; }
        public ManualLogSource(string sourceName) => SourceName = sourceName;

        public void Log(LogLevel level, object? data) => Logger.Write(level, SourceName, data);
        public void LogError(object? data) => Log(LogLevel.Error, data);
        public void LogWarning(object? data) => Log(LogLevel.Warning, data);
    }

    /// <summary>Writes Unity's log messages to the BepInEx log.</summary>
    public class UnityLogSource
    {
        static UnityLogSource()
        {
            Application.logMessageReceived += OnUnityLogMessageReceived;
        }

        public static void Attach() { }

        private static void OnUnityLogMessageReceived(string message, string stackTrace, LogType type)
        {
            LogLevel level = type switch
            {
                LogType.Error or LogType.Assert or LogType.Exception => LogLevel.Error,
                LogType.Warning => LogLevel.Warning,
                _ => LogLevel.Info
            };
            Logger.Write(level, "Unity Log", message);
        }
    }
}
