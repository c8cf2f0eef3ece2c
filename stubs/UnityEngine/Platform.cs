// Stand-in for Unity's Application, Time, Screen, Input, SystemInfo and Debug, and the small platform
// types around them. The data paths lie under the folder that the UNITY_DATA_DIR environment variable
// names (a temporary folder when it is unset).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32 }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    public static class Application
    {
        static string root;
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        static string Root
        {
            get
            {
                if (root == null)
                {
                    var dir = Environment.GetEnvironmentVariable("UNITY_DATA_DIR");
                    root = string.IsNullOrEmpty(dir) ? Path.Combine(Path.GetTempPath(), "unity-standin-data") : Path.GetFullPath(dir);
                }
                return root;
            }
        }
        internal static void ResetPaths() => root = null;
        static string Dir(string name) { var d = Path.Combine(Root, name); Directory.CreateDirectory(d); return d; }

        public static string persistentDataPath => Dir("persistent");
        public static string temporaryCachePath => Dir("temp");
        public static string streamingAssetsPath => Dir("streaming");
        public static string dataPath => Dir("data");
        /// <summary>
        /// These are fixed answers whatever the host is: never the editor, always playing, never
        /// mobile, always a Linux player. Unity reports the real platform.
        /// </summary>
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => false;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string bundleIdentifier => "com.example.cardgame";
        public static string identifier => bundleIdentifier;
        public static string version => "1.0.0";
        public static string unityVersion => "5.6.0f3";
        /// <summary>
        /// This always reads as reachable over a local network, with no check made. Unity reports
        /// the device's actual connection.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        // There is no browser or store here: the URL is only written to the console.
        public static void OpenURL(string url) => Console.Error.WriteLine("OpenURL: " + url);

        public static void Quit()
        {
            Engine.SendToAll("OnApplicationQuit");
            Engine.QuitRequested = true;
        }

        internal static void Notify(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
    }

    public static class Time
    {
        public static float time => Engine.time;
        public static float deltaTime => Engine.deltaTime;
        public static float unscaledTime => Engine.unscaledTime;
        public static float unscaledDeltaTime => Engine.unscaledDeltaTime;
        public static float timeScale { get => Engine.timeScale; set => Engine.timeScale = value < 0 ? 0 : value; }
        public static float realtimeSinceStartup => Engine.RealTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount => Engine.FrameCount;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is a fixed portrait 1080 by 1920 at 320 dpi, whatever the host's display.
        /// Unity reports the real screen or window.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
        public static float dpi => 320f;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    // The pointer is one finger or mouse, moved by the host through Engine.SetPointer.
    public static class Input
    {
        static Vector2 position, lastPosition;
        static bool pressed;
        static int downFrame = -1, upFrame = -1;

        internal static void SetPointer(Vector2 at, bool down)
        {
            lastPosition = position;
            position = at;
            if (down && !pressed) downFrame = Engine.FrameCount + 1;
            if (!down && pressed) upFrame = Engine.FrameCount + 1;
            pressed = down;
        }

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition => position;
        /// <summary>
        /// Only button 0, the one pointer, is ever down, so buttons 1 and 2 always read false.
        /// Unity reads the right and middle mouse buttons as well.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && downFrame == Engine.FrameCount;
        public static bool GetMouseButtonUp(int button) => button == 0 && upFrame == Engine.FrameCount;
        public static bool GetMouseButton(int button) => button == 0 && pressed;
        public static int touchCount => pressed || upFrame == Engine.FrameCount ? 1 : 0;
        public static Touch GetTouch(int index)
        {
            if (index != 0 || touchCount == 0) throw new ArgumentException("Index out of bounds.");
            var phase = downFrame == Engine.FrameCount ? TouchPhase.Began : upFrame == Engine.FrameCount ? TouchPhase.Ended
                : position != lastPosition ? TouchPhase.Moved : TouchPhase.Stationary;
            return new Touch { position = position, deltaPosition = position - lastPosition, phase = phase, tapCount = 1 };
        }
        /// <summary>
        /// No keyboard is read: every key reads as up on every frame, unlike Unity.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) => false;
        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetKey(KeyCode key) => false;
    }

    public static class SystemInfo
    {
        static string id;
        // Stable for this machine, as a device's id is.
        public static string deviceUniqueIdentifier => id ??= Convert.ToHexString(
            System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
        public static string deviceModel => "PC";
        public static string deviceName => Environment.MachineName;
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
    }

    public static class Handheld
    {
        /// <summary>
        /// No movie is played: this returns false at once. Unity plays the file full screen on a
        /// handheld device.
        /// </summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) => false;
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
        void Log(LogType type, object message);
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public LogType filterLogType { get; set; } = LogType.Log;
        // UNITY_LOG picks what reaches the console: error (the default), warning or all.
        static readonly LogType shown = (Environment.GetEnvironmentVariable("UNITY_LOG") ?? "error").ToLowerInvariant() switch
        {
            "all" => LogType.Log, "warning" => LogType.Warning, "none" => (LogType)(-1), _ => LogType.Exception,
        };

        public void Log(LogType type, object message)
        {
            if (!logEnabled) return;
            string text = message?.ToString() ?? "Null";
            // filterLogType is stored but never checked, so only UNITY_LOG decides what is
            // printed. Unity's Logger drops messages of a type its filter excludes.
            if (Rank(type) <= Rank(shown)) Console.Error.WriteLine($"[{type}] {text}");
            // Listeners get every message while logging is enabled, even one that UNITY_LOG keeps
            // off the console. The stack trace is always empty, whereas Unity fills it in for
            // errors and exceptions.
            Application.Notify(text, "", type);
        }

        static int Rank(LogType t) => t switch { LogType.Exception => 0, LogType.Error => 1, LogType.Assert => 1, LogType.Warning => 2, LogType.Log => 3, _ => -1 };
    }

    public static class Debug
    {
        public static ILogger logger { get; } = new Logger();
        public static ILogger unityLogger => logger;
        public static bool isDebugBuild => false;
        public static void Log(object message) => logger.Log(LogType.Log, message);
        public static void Log(object message, Object context) => logger.Log(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => logger.Log(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => logger.Log(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => logger.Log(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => logger.Log(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => logger.Log(LogType.Error, message);
        public static void LogError(object message, Object context) => logger.Log(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => logger.Log(LogType.Error, string.Format(format, args));
        public static void LogException(Exception exception) => logger.Log(LogType.Exception, exception);
        public static void LogException(Exception exception, Object context) => logger.Log(LogType.Exception, exception);
        public static void Assert(bool condition) { if (!condition) logger.Log(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) logger.Log(LogType.Assert, message); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void Break() { }
    }

    // Android's Java bridge: named by the code's types only; nothing Java runs here.
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface) { }
    }
}
