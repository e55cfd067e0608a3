// Engine stand-in (Unity is not rebuilt): Time, Input, Debug, Application, PlayerPrefs, Screen, Handheld.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class Time
    {
        static float s_DeltaTime;
        public static float deltaTime { get => Engine.s_InFixed ? fixedDeltaTime : s_DeltaTime; internal set => s_DeltaTime = value; }
        public static float time { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;
        public static int frameCount => Engine.FrameCount;
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Escape = 27,
        Space = 32,
        A = 97,
        D = 100,
        S = 115,
        W = 119,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
    }

    public static partial class Input
    {
        public static Vector3 mousePosition => Engine.MousePosition;
        public static bool GetKeyDown(KeyCode key) { lock (Engine.Sync) return Engine.s_KeysDown.Contains(key); }
        // Unity's default axes from the arrow and WASD keys down this frame: -1, 0 or 1.
        public static float GetAxis(string axisName)
        {
            // Unity's GetAxis reads keys that are held and smooths the value toward them. Here the
            // value comes only from keys pressed this frame, with no smoothing.
            switch (axisName)
            {
                case "Horizontal": return Axis(KeyCode.LeftArrow, KeyCode.A, KeyCode.RightArrow, KeyCode.D);
                case "Vertical": return Axis(KeyCode.DownArrow, KeyCode.S, KeyCode.UpArrow, KeyCode.W);
                default: return 0;
            }
        }
        static float Axis(KeyCode neg, KeyCode negAlt, KeyCode pos, KeyCode posAlt) =>
            (GetKeyDown(pos) || GetKeyDown(posAlt) ? 1 : 0) - (GetKeyDown(neg) || GetKeyDown(negAlt) ? 1 : 0);
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public static partial class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);

        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            // Only an exception passes text, its ToString, as the stack trace to listeners. Other
            // messages pass an empty one, where Unity would normally pass the logged stack.
            Application.Raise(text, type == LogType.Exception ? message.ToString() : "", type);
        }
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        German = 15,
        Spanish = 34,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
    }

    public enum RuntimePlatform
    {
        Android = 11,
    }

    public static partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            try { logMessageReceived?.Invoke(condition, stackTrace, type); } catch (Exception) { }
        }

        public static string persistentDataPath => Engine.PersistentDataPath;
        public static string dataPath => Engine.DataPath;
        public static string streamingAssetsPath => Engine.StreamingAssetsPath;
        // The device the game is written for; the device's calls go through AndroidJavaObject.
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static SystemLanguage systemLanguage => Engine.SystemLanguage;

        public static void Quit()
        {
            Debug.Log("[app] Quit");
            Engine.QuitRequested = true;
        }

        /// <summary>
        /// Unlike Unity, nothing is opened here; the address is only logged.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("[app] OpenURL " + url);
    }

    public static partial class Screen
    {
        /// <summary>
        /// The size is fixed here, unlike Unity, which reports the real screen or window size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static partial class Handheld
    {
        /// <summary>
        /// No vibration happens here, unlike Unity; the call is only logged.
        /// </summary>
        public static void Vibrate() => Debug.Log("[device] vibrate");
    }

    public static partial class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
        }

        static readonly object s_Lock = new object();
        static Store s_Store;
        static string s_File;

        // The store follows Application.persistentDataPath (reloaded when that folder changes).
        static Store Current
        {
            get
            {
                string file = Path.Combine(Engine.PersistentDataPath, "PlayerPrefs.json");
                if (file != s_File)
                {
                    s_File = file;
                    s_Store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) : new Store();
                }
                return s_Store;
            }
        }

        static T Get<T>(Func<Store, Dictionary<string, T>> pick, string key, T defaultValue)
        {
            lock (s_Lock) return pick(Current).TryGetValue(key, out T v) ? v : defaultValue;
        }

        static void Set<T>(Func<Store, Dictionary<string, T>> pick, string key, T value)
        {
            lock (s_Lock)
            {
                Store s = Current;
                s.strings.Remove(key); s.ints.Remove(key); s.floats.Remove(key);
                pick(s)[key] = value;
                // Every change is written to the file at once, unlike Unity, which saves
                // PlayerPrefs when Save is called or the application quits.
                Save();
            }
        }

        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Get(s => s.strings, key, defaultValue);
        public static void SetString(string key, string value) => Set(s => s.strings, key, value);
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(s => s.ints, key, defaultValue);
        public static void SetInt(string key, int value) => Set(s => s.ints, key, value);
        public static float GetFloat(string key) => GetFloat(key, 0);
        public static float GetFloat(string key, float defaultValue) => Get(s => s.floats, key, defaultValue);
        public static void SetFloat(string key, float value) => Set(s => s.floats, key, value);

        public static bool HasKey(string key)
        {
            lock (s_Lock) { Store s = Current; return s.strings.ContainsKey(key) || s.ints.ContainsKey(key) || s.floats.ContainsKey(key); }
        }

        public static void DeleteKey(string key)
        {
            lock (s_Lock) { Store s = Current; s.strings.Remove(key); s.ints.Remove(key); s.floats.Remove(key); Save(); }
        }

        public static void DeleteAll()
        {
            lock (s_Lock) { Store s = Current; s.strings.Clear(); s.ints.Clear(); s.floats.Clear(); Save(); }
        }

        public static void Save()
        {
            lock (s_Lock) { Store s = Current; File.WriteAllText(s_File, JsonSerializer.Serialize(s)); }
        }
    }
}
