// Stands in for Unity's Debug, Application, PlayerPrefs, Screen, Random and the attributes the scripts carry.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    // Each message is one line on standard output; warnings, errors and exceptions carry a prefix.
    public static partial class Debug
    {
        static readonly object gate = new object();
        static void Write(LogType type, string prefix, object message)
        {
            string text = message is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : message?.ToString() ?? "Null";
            lock (gate) Console.WriteLine(prefix + text.Replace("\r", "").Replace("\n", " "));
            // The stack trace handed to log listeners is always empty here, unlike Unity, which
            // can pass the call stack.
            Application.RaiseLog(text, "", type);
        }
        public static void Log(object message) => Write(LogType.Log, "", message);
        /// <summary>
        /// The context object is ignored here; Unity links the message to it in the Console.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, "[Warning] ", message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Write(LogType.Error, "[Error] ", message);
        public static void LogError(object message, Object context) => LogError(message);
        /// <summary>
        /// Only the first line of the exception's stack trace is written, whereas Unity logs the
        /// whole trace.
        /// </summary>
        public static void LogException(Exception exception) => Write(LogType.Exception, "[Exception] ", exception == null ? "null" : exception.GetType().FullName + ": " + exception.Message + " " + FirstFrame(exception));
        public static void LogException(Exception exception, Object context) => LogException(exception);
        static string FirstFrame(Exception e) { var s = e.StackTrace; if (s == null) return ""; int i = s.IndexOf('\n'); return (i < 0 ? s : s.Substring(0, i)).Trim(); }
        public static void LogAssertion(object message) => Write(LogType.Assert, "[Error] ", "Assertion failed: " + message);
        public static void Assert(bool condition) { if (!condition) LogAssertion(""); }
        public static void Assert(bool condition, object message) { if (!condition) LogAssertion(message); }
        public static void Assert(bool condition, string message) { if (!condition) LogAssertion(message); }
        public static void Assert(bool condition, object message, Object context) { if (!condition) LogAssertion(message); }
        /// <summary>
        /// Draws nothing here, unlike Unity, which shows the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
        /// <summary>
        /// Does nothing, whereas Unity pauses the Editor.
        /// </summary>
        public static void Break() { }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16,
        WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20, PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32, Lumin = 33
    }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static partial class Application
    {
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsEditor;
        public static bool isPlaying { get; set; } = true;
        public static bool isFocused { get; set; } = true;
        public static string version { get; set; } = "1.0.0";
        public static string identifier { get; set; } = "com.example.client";
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        static string persistent, temporary;
        public static string persistentDataPath
        {
            // A fresh temporary folder is made on first read, so each process gets its own, unlike
            // Unity's fixed per-application folder that keeps data between runs.
            get { if (persistent == null) persistent = Directory.CreateTempSubdirectory("unity-persistent-").FullName; return persistent; }
            set => persistent = value;
        }
        /// <summary>
        /// Same folder as dataPath here, whereas in the Unity Editor streaming assets sit in a
        /// StreamingAssets folder inside it.
        /// </summary>
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Assets");
        public static string dataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Assets");

        // Quit and OpenURL are recorded for the running program and tests to look at.
        public static bool quitRequested { get; private set; }
        public static int quitExitCode { get; private set; }
        public static readonly List<string> openedURLs = new List<string>();
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;
        public static void Quit() => Quit(0);
        /// <summary>
        /// Only records the request and runs the quit callbacks; the process keeps running, unlike
        /// a Unity player, which exits.
        /// </summary>
        public static void Quit(int exitCode)
        {
            if (wantsToQuit != null) foreach (Func<bool> f in wantsToQuit.GetInvocationList()) if (!f()) return;
            quitRequested = true; quitExitCode = exitCode;
            foreach (var b in PlayerLoop.live.ToArray()) if (b is MonoBehaviour && !b.destroyed) Messages.Call(b, "OnApplicationQuit");
            quitting?.Invoke();
        }
        /// <summary>
        /// Only adds the URL to openedURLs; nothing is opened, unlike Unity, which hands it to the
        /// system.
        /// </summary>
        public static void OpenURL(string url) { lock (openedURLs) openedURLs.Add(url); }
        internal static void ResetRecords() { quitRequested = false; quitExitCode = 0; lock (openedURLs) openedURLs.Clear(); }

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived, logMessageReceivedThreaded;
        internal static void RaiseLog(string m, string st, LogType t) { logMessageReceived?.Invoke(m, st, t); logMessageReceivedThreaded?.Invoke(m, st, t); }
    }

    // Kept in memory for the running process; PlayerLoop.Reset clears it.
    public static partial class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static void SetInt(string key, int value) { lock (values) values[key] = value; }
        public static void SetFloat(string key, float value) { lock (values) values[key] = value; }
        public static void SetString(string key, string value) { lock (values) values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { lock (values) return values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { lock (values) return values.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { lock (values) return values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { lock (values) return values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (values) values.Remove(key); }
        public static void DeleteAll() { lock (values) values.Clear(); }
        /// <summary>
        /// Writes nothing, since values live only in memory, unlike Unity, which saves them to
        /// disk.
        /// </summary>
        public static void Save() { }
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public static partial class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static bool fullScreen { get; set; }
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
        public static float brightness { get; set; } = 1f;
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        public static void SetResolution(int w, int h, FullScreenMode mode) { width = w; height = h; fullScreenMode = mode; }
        /// <summary>
        /// The refresh rate is ignored here.
        /// </summary>
        public static void SetResolution(int w, int h, bool full, int preferredRefreshRate) => SetResolution(w, h, full);
    }

    // Seeded by InitState; PlayerLoop.Reset seeds it with 0 so runs repeat.
    public static partial class Random
    {
        static System.Random rng = new System.Random(0);
        static int seedValue;
        public static void InitState(int seed) { seedValue = seed; rng = new System.Random(seed); }
        public static int seed { get => seedValue; set => InitState(value); }
        /// <summary>
        /// Never returns exactly 1 here, since NextDouble stays below 1, unlike Unity, whose value
        /// and float Range include the upper bound.
        /// </summary>
        public static float value => (float)rng.NextDouble();
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        public static Vector3 onUnitSphere { get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1 || v.sqrMagnitude < 1e-6f); return v.normalized; } }
        public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Pow(value, 1 / 3.0);
        public static Vector2 insideUnitCircle { get { float a = value * 2 * Mathf.PI, r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); } }
        public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));
        public static Color ColorHSV() => ColorHSV(0, 1, 0, 1, 0, 1);
        public static Color ColorHSV(float hMin, float hMax, float sMin = 0, float sMax = 1, float vMin = 0, float vMax = 1) => Color.HSVToRGB(Range(hMin, hMax), Range(sMin, sMax), Range(vMin, vMax));
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeReference : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }
    public abstract class PropertyAttribute : Attribute { public int order { get; set; } }
    public sealed class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    public sealed class MinAttribute : PropertyAttribute { public readonly float min; public MinAttribute(float min) { this.min = min; } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : PropertyAttribute { public readonly float height; public SpaceAttribute() { height = 8; } public SpaceAttribute(float height) { this.height = height; } }
    public sealed class TextAreaAttribute : PropertyAttribute { public readonly int minLines, maxLines; public TextAreaAttribute() { minLines = 3; maxLines = 3; } public TextAreaAttribute(int minLines, int maxLines) { this.minLines = minLines; this.maxLines = maxLines; } }
    public sealed class MultilineAttribute : PropertyAttribute { public readonly int lines; public MultilineAttribute() { lines = 3; } public MultilineAttribute(int lines) { this.lines = lines; } }
    public sealed class ColorUsageAttribute : PropertyAttribute { public ColorUsageAttribute(bool showAlpha) { } public ColorUsageAttribute(bool showAlpha, bool hdr) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class ContextMenuItemAttribute : PropertyAttribute { public ContextMenuItemAttribute(string name, string function) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DefaultExecutionOrder : Attribute { public int order { get; } public DefaultExecutionOrder(int order) { this.order = order; } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class HelpURLAttribute : Attribute { public HelpURLAttribute(string url) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } public ContextMenu(string itemName, bool isValidateFunction) { } }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad, AfterAssembliesLoaded, BeforeSplashScreen, SubsystemRegistration }
    [AttributeUsage(AttributeTargets.Method)] public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { public RuntimeInitializeOnLoadMethodAttribute() { } public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { } }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class FormerlySerializedAsAttribute : Attribute { public string oldName { get; } public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; } }
}
