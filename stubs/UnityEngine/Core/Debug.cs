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
            Application.Report(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }

        static void Send(object message, LogType type)
        {
            Application.Report(message?.ToString() ?? "Null", new StackTrace(2, false).ToString(), type);
        }
    }
}
