// Stand-in for the Unity engine: Time, Application, PlayerPrefs, Debug, Random, Input and Resources.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Time moves only when the engine calls BeginFrame. It reads a stopwatch started with the
    /// class, caps each frame's real delta at maximumDeltaTime and gives the first frame a delta of
    /// zero.
    /// </summary>
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static float frameDelta, lastReal;
        internal static bool inFixed;

        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : frameDelta; } }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
        public static int frameCount { get; private set; }

        internal static void BeginFrame()
        {
            float now = realtimeSinceStartup;
            unscaledDeltaTime = frameCount == 0 ? 0f : Math.Min(now - lastReal, maximumDeltaTime);
            lastReal = now;
            frameDelta = unscaledDeltaTime * timeScale;
            unscaledTime += unscaledDeltaTime;
            time += frameDelta;
            frameCount++;
        }
    }

    // The paths point at folders on this machine: STUDIO_DATA_PATH (default ~/.config/studio) holds the
    // persistent data, the cache and the PlayerPrefs file; dataPath is the program's own folder.
    public static class Application
    {
        static string Root
        {
            get
            {
                var root = Environment.GetEnvironmentVariable("STUDIO_DATA_PATH");
                if (string.IsNullOrEmpty(root))
                    root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "studio");
                return root;
            }
        }
        static string Folder(string path) { Directory.CreateDirectory(path); return path.Replace('\\', '/'); }

        public static string persistentDataPath { get { return Folder(Path.Combine(Root, "data")); } }
        public static string temporaryCachePath { get { return Folder(Path.Combine(Root, "cache")); } }
        internal static string prefsPath { get { return Path.Combine(Folder(Root), "PlayerPrefs.json"); } }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\').Replace('\\', '/'); } }
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        /// <summary>
        /// These are fixed values: isEditor is false even where Unity's would be true in the
        /// editor, and isPlaying is always true.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }

        public static event Action quitting;
        internal static void RaiseQuitting() { quitting?.Invoke(); }
        public static void Quit() { EngineLoop.Quit(); }
        /// <summary>
        /// This only logs the address, unlike Unity, which hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }

    // Kept in a JSON file (Application's folder), written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> prefs;
        static readonly object gate = new object();

        static Dictionary<string, JsonElement> Prefs
        {
            get
            {
                if (prefs == null)
                {
                    var path = Application.prefsPath;
                    prefs = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
                        : new Dictionary<string, JsonElement>();
                }
                return prefs;
            }
        }

        static void Set(string key, object value)
        {
            lock (gate) { Prefs[key] = JsonSerializer.SerializeToElement(value); Save(); }
        }
        static bool TryGet(string key, JsonValueKind kind, out JsonElement value)
        {
            lock (gate) return Prefs.TryGetValue(key, out value) && value.ValueKind == kind;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, (double)value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0)
        {
            return TryGet(key, JsonValueKind.Number, out var v) && v.TryGetInt32(out var i) ? i : defaultValue;
        }
        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return TryGet(key, JsonValueKind.Number, out var v) ? (float)v.GetDouble() : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "")
        {
            return TryGet(key, JsonValueKind.String, out var v) ? v.GetString() : defaultValue;
        }
        public static bool HasKey(string key) { lock (gate) return Prefs.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (gate) { Prefs.Remove(key); Save(); } }
        public static void DeleteAll() { lock (gate) { Prefs.Clear(); Save(); } }
        public static void Save()
        {
            lock (gate) if (prefs != null) File.WriteAllText(Application.prefsPath, JsonSerializer.Serialize(prefs));
        }
    }

    public static class Debug
    {
        static readonly object gate = new object();
        static void Write(string prefix, object message)
        {
            lock (gate) Console.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
        }
        public static void Log(object message) { Write("", message); }
        /// <summary>
        /// The context object is ignored; Unity uses it to link the message to the object in the
        /// editor, while here every message is just a prefixed line on standard output.
        /// </summary>
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning: ", string.Format(format, args)); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
        public static void LogException(Exception exception, Object context) { Write("Exception: ", exception); }
        // There is no scene view: lines are not drawn.
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static void InitState(int seed) { random = new System.Random(seed); }
        /// <summary>
        /// NextDouble never returns 1, so value lies in [0, 1), unlike Unity's, which can return 1.
        /// The float Range below likewise never reaches max, which Unity's includes.
        /// </summary>
        public static float value { get { return (float)random.NextDouble(); } }
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
        public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
        public static Vector3 onUnitSphere
        {
            get
            {
                Vector3 v;
                do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f || v.sqrMagnitude < 1e-6f);
                return v.normalized;
            }
        }
        public static Vector3 insideUnitSphere { get { return onUnitSphere * Mathf.Pow(value, 1f / 3f); } }
    }

    public static class Resources
    {
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var found = Object.Live(type);
            var typed = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) typed.SetValue(found[i], i);
            return (Object[])typed;
        }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Object.Live(typeof(T)).Cast<T>().ToArray(); }
        /// <summary>
        /// The operation completes at once and unloads nothing, unlike Unity's, which frees assets
        /// no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }
}
