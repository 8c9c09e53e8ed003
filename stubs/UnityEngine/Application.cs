// Stand-in for the Unity engine (not Unity's code): Application, Time, Screen, Random, Input, Debug,
// SystemInfo and PlayerPrefs. What the host controls (folders, screen size, input) is set through
// EngineHost. Game time advances 1/60 s a frame; Time.realtimeSinceStartup is the real clock.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Gives game code fixed answers about the platform, a frame-stepped clock, a seeded random
    /// source, one-frame input built from what the host queued, logging to the host's writer, and
    /// string preferences kept in a text file. The engine calls Input.BeginFrame and
    /// Time.BeginFrame at the start of every frame, and each Reset puts its class back to its
    /// starting state.
    /// </summary>
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, Android = 11 }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }

    public sealed class Application
    {
        public static string dataPath { get; internal set; } = Directory.GetCurrentDirectory();
        public static string persistentDataPath { get; internal set; } = Path.Combine(Path.GetTempPath(), "unity-standin");
        /// <summary>
        /// Always reports Android, whatever machine runs it, while Unity reports the platform that
        /// is actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static string loadedLevelName { get; internal set; } = "";
        // Loads happen at the end of the current frame (or at the start of the next when asked between frames).
        public static void LoadLevel(string name) { Engine.QueueLoad(name, false); }
        public static AsyncOperation LoadLevelAsync(string name) { return Engine.QueueLoad(name, false); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Engine.QueueLoad(name, true); }
        /// <summary>
        /// Only writes the URL to the log, where Unity opens it in the system's browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
        public static void Quit() { Debug.Log("Application.Quit"); EngineHost.Quit(); }
    }

    public sealed class Time
    {
        internal const float FrameTime = 1f / 60f;
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double now, fixedNow, fixedAcc, unscaled;
        static float delta, scale = 1f, fixedDelta = 0.02f;
        static bool inFixed;
        public static float deltaTime { get { return inFixed ? fixedDelta : delta; } }
        public static float time { get { return (float)(inFixed ? fixedNow : now); } }
        public static float fixedDeltaTime { get { return fixedDelta; } set { fixedDelta = value; } }
        public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
        internal static float unscaledTime { get { return (float)unscaled; } }
        internal static void BeginFrame()
        {
            frameCount++;
            delta = FrameTime * scale;
            now += delta; unscaled += FrameTime; fixedAcc += delta;
        }
        internal static bool TakeFixedStep()
        {
            if (fixedDelta <= 0f || fixedAcc < fixedDelta - 1e-6) return false;
            fixedAcc -= fixedDelta; fixedNow += fixedDelta; inFixed = true;
            return true;
        }
        internal static void EndFixedStep() { inFixed = false; }
        internal static void Reset() { now = fixedNow = fixedAcc = unscaled = 0; delta = 0f; scale = 1f; fixedDelta = 0.02f; inFixed = false; frameCount = 0; }
    }

    public struct Resolution { public int width, height, refreshRate; }
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

    public sealed class Screen
    {
        public static int width { get; internal set; } = 960;
        public static int height { get; internal set; } = 640;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
    }

    public sealed class Random
    {
        /// <summary>
        /// Seeded with 0 at start and on Reset, so every run draws the same numbers, whereas Unity
        /// seeds its generator differently on each run.
        /// </summary>
        static System.Random rng = new System.Random(0);
        internal static void Reset() { rng = new System.Random(0); }
        public static float value { get { return (float)rng.NextDouble(); } }
        /// <summary>
        /// NextDouble stays below 1, so max itself is never returned, while Unity's float Range can
        /// return max.
        /// </summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }
        public static int Range(int min, int max) { return min < max ? rng.Next(min, max) : min; }
        public static Vector2 insideUnitCircle { get { float a = value * 2f * Mathf.PI, r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); } }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; internal set; }
        public Vector2 position { get; internal set; }
        public Vector2 deltaPosition { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    // Input as the host feeds it (EngineHost.Touch, PressKey, TypeText): each touch, key press and
    // typed text counts for the next frame only. Touches also move and press the mouse, as on a device.
    public sealed class Input
    {
        static readonly List<Touch> nextTouches = new List<Touch>();
        static Touch[] touchesNow = new Touch[0];
        static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
        static HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        static Vector2 lastTouch;
        static bool touchHeld, mouseNow, mouseBefore;
        static string nextText;
        internal static string typed;
        public static Touch[] touches { get { return (Touch[])touchesNow.Clone(); } }
        public static int touchCount { get { return touchesNow.Length; } }
        public static Touch GetTouch(int index) { return touchesNow[index]; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get; private set; }
        public static string inputString { get { return typed ?? ""; } }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseNow && !mouseBefore; }
        /// <summary>
        /// GetKey and GetKeyDown both read keysDown, which holds only the keys pressed for this
        /// frame, so GetKey is true for one frame; in Unity it stays true for as long as the key is
        /// held.
        /// </summary>
        public static bool GetKey(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

        internal static void AddTouch(TouchPhase phase, Vector2 position)
        {
            var d = phase == TouchPhase.Began ? Vector2.zero : position - lastTouch;
            lastTouch = position;
            // fingerId is never set, so every touch reports 0, unlike Unity, which gives each
            // finger its own id.
            nextTouches.Add(new Touch { phase = phase, position = position, deltaPosition = d });
        }
        internal static void PressKey(KeyCode key) { nextKeys.Add(key); }
        internal static void TypeText(string text) { nextText = text; }
        internal static void BeginFrame()
        {
            touchesNow = nextTouches.ToArray(); nextTouches.Clear();
            keysUp = keysDown; keysDown = new HashSet<KeyCode>(nextKeys); nextKeys.Clear();
            keysUp.ExceptWith(keysDown);
            typed = nextText; nextText = null;
            mouseBefore = mouseNow;
            mousePosition = Vector2.zero;
            if (touchesNow.Length > 0)
            {
                mousePosition = touchesNow[0].position;
                touchHeld = touchesNow[0].phase != TouchPhase.Ended && touchesNow[0].phase != TouchPhase.Canceled;
            }
            mouseNow = touchHeld;
        }
        internal static void EndFrame() { }
        internal static void Reset()
        {
            nextTouches.Clear(); touchesNow = new Touch[0]; nextKeys.Clear(); keysDown.Clear(); keysUp.Clear();
            lastTouch = Vector2.zero; touchHeld = mouseNow = mouseBefore = false; nextText = typed = null;
        }
    }

    public sealed class Debug
    {
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { EngineHost.Log.WriteLine(message); }
        public static void LogWarning(object message) { EngineHost.Log.WriteLine("Warning: " + message); }
        public static void LogError(object message) { EngineHost.Log.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { EngineHost.Log.WriteLine("Exception: " + e); }
        public static void Break() { Log("Debug.Break"); }
        /// <summary>
        /// Draws nothing, where Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public sealed class SystemInfo
    {
        public static string deviceModel { get { return "PC (" + Environment.MachineName + ")"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static string deviceUniqueIdentifier
        {
            get
            {
                using (var md5 = System.Security.Cryptography.MD5.Create())
                    return string.Concat(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName)).Select(b => b.ToString("x2")));
            }
        }
    }

    // Kept in "PlayerPrefs.txt" under Application.persistentDataPath, one "key=value" line each (both
    // URL-escaped; the value carries the type letter s), rewritten at every change.
    public sealed class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
        static Dictionary<string, string> Prefs
        {
            get
            {
                if (prefs != null) return prefs;
                prefs = new Dictionary<string, string>();
                if (System.IO.File.Exists(File))
                    foreach (var line in System.IO.File.ReadAllLines(File))
                    {
                        int i = line.IndexOf('=');
                        if (i > 0) prefs[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
                    }
                return prefs;
            }
        }
        static string Get(string key, char type) { string v; return Prefs.TryGetValue(key, out v) && v.Length > 0 && v[0] == type ? v.Substring(1) : null; }
        /// <summary>
        /// Rewrites the whole file on every Set, while Unity keeps changes in memory until Save or
        /// quitting.
        /// </summary>
        static void Set(string key, char type, string value) { Prefs[key] = type + value; Save(); }
        public static void SetString(string key, string value) { Set(key, 's', value); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }
        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllLines(File, Prefs.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value)));
        }
        internal static void Reset() { prefs = null; }
    }
}
