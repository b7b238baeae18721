// Stand-in for the Unity engine: Debug logging, delivered through Application.logMessageReceived.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        public static void Log(object message) => Send(message, LogType.Log);
        public static void LogWarning(object message) => Send(message, LogType.Warning);
        public static void LogError(object message) => Send(message, LogType.Error);

        public static void LogException(Exception exception)
        {
            // The trace ends where the stand-in called the script: its reflection frames differ between
            // a method's first call and later ones, so a repeated error would read differently.
            string[] lines = (exception.StackTrace ?? "").Split('\n');
            int end = Array.FindIndex(lines, l => l.Contains(" System.Reflection.") || l.Contains(" InvokeStub_") || l.Contains(" UnityEngine.Engine.Step("));
            Application.Report(exception.GetType().Name + ": " + exception.Message, string.Join("\n", end < 0 ? lines : lines[..end]), LogType.Exception);
        }

        static void Send(object message, LogType type)
        {
            Application.Report(message?.ToString() ?? "Null", new StackTrace(2, false).ToString(), type);
        }
    }
}
