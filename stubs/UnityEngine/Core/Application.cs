// Stand-in for the Unity engine: Application, the log event and opening addresses (no browser here).
using System;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Unity opens the address in the system's default handler; this stub only logs it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

        internal static void Report(string condition, string stackTrace, LogType type)
        {
            if (type != LogType.Log)
            {
                Console.Error.WriteLine(type + ": " + condition);
            }
            try
            {
                logMessageReceived?.Invoke(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Exception in a log handler: " + e);
            }
        }

        internal static void Reset() => logMessageReceived = null;
    }
}
