// Stand-in for Unity's Time (fixed frames of 0.02 s), Debug (the console, with
// Application.logMessageReceived), Application (persistentDataPath: a per-user folder, or the
// folder named by the environment variable UNITY_PERSISTENT_DATA_PATH; the desktop player) and
// the engine attributes the game's code carries. Written for this project.
using System;
using System.IO;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Player")]

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Fixed here, so each BeginFrame adds exactly 0.02 to time; in Unity deltaTime is the
        /// measured length of the previous frame.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time { get; private set; }
        internal static void Reset() { time = 0; }
        internal static void BeginFrame() { time += deltaTime; }
    }

    public enum LogType { Error, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Write(message?.ToString() ?? "Null", "", LogType.Log);
        public static void LogError(object message) => Write(message?.ToString() ?? "Null", "", LogType.Error);
        public static void LogException(Exception e) => Write(e.GetType().Name + ": " + e.Message, e.StackTrace ?? "", LogType.Exception);

        static void Write(string message, string stackTrace, LogType type)
        {
            Console.WriteLine(type == LogType.Log ? message : $"[{type}] {message}" + (stackTrace.Length > 0 ? "\n" + stackTrace : ""));
            Application.Report(message, stackTrace, type);
        }
    }

    public enum RuntimePlatform { WindowsEditor = 7, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        internal static void Report(string message, string stackTrace, LogType type) => logMessageReceived?.Invoke(message, stackTrace, type);

        /// <summary>
        /// Fixed whatever the machine runs on, unlike Unity, where platform reports the real
        /// runtime, such as WindowsEditor inside the editor.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Alchemy");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeReference : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// Header, Tooltip and Range discard their arguments here; Unity's versions keep them in public
    /// readonly fields (header, tooltip, min and max).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string menuName { get; set; } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
}
