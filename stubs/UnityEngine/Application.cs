// Stand-in for UnityEngine's Application (platform, version, data path, OpenURL/Quit reported through Debug.Log) and Debug.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor
    }

    public enum NetworkReachability
    {
        NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork
    }

    public enum LogType
    {
        Error, Log
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static string version { get; set; } = "1.0.0";
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "UnityPersistentData");
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// Both only log here; Unity's OpenURL opens the address with the system's handler, and
        /// Quit shuts the player down.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
        public static void Quit() => Debug.Log("Application.Quit");

        /// <summary>
        /// The stack trace is always empty here; Unity passes the logged call's stack trace.
        /// </summary>
        internal static void Report(string message, LogType type) => logMessageReceived?.Invoke(message, "", type);
    }

    public static class Debug
    {
        // Non-Unity switch: tests turn console output off; logMessageReceived still fires.
        public static bool WriteToConsole = true;

        public static void Log(object message) => Write(message, LogType.Log, "");
        public static void LogError(object message) => Write(message, LogType.Error, "Error: ");

        static void Write(object message, LogType type, string prefix)
        {
            string text = message?.ToString() ?? "Null";
            if (WriteToConsole) Console.Out.WriteLine(prefix + text);
            Application.Report(text, type);
        }
    }
}
