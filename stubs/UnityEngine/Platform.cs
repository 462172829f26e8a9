// Stand-in for Unity's Application, Debug, Time, Screen, Input and PlayerPrefs (engine not available here): values come from Runtime; PlayerPrefs live in a JSON file under persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
        Android = 11, LinuxPlayer = 13, LinuxEditor = 16,
    }

    public class Application
    {
        public static string persistentDataPath => Runtime.persistentDataPath;
        public static string streamingAssetsPath => Runtime.streamingAssetsPath;
        public static RuntimePlatform platform => Runtime.platform;
        public static string version => Runtime.version;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Always false here, unlike Unity, which gives true while the code runs inside the Editor.
        /// </summary>
        public static bool isEditor => false;
        /// <summary>
        /// Only logs the URL here; Unity passes it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => Runtime.Log("OpenURL: " + url);
        /// <summary>
        /// Only logs here, where a Unity player would shut down.
        /// </summary>
        public static void Quit() => Runtime.Log("Quit");
    }

    public static class Debug
    {
        /// <summary>
        /// Fixed false here, unlike Unity, which gives true in the Editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild => false;
        public static void Log(object message) => Runtime.Log(message == null ? "Null" : message.ToString());
    }

    /// <summary>The simulated clock: every frame lasts Runtime.frameTime.</summary>
    public class Time
    {
        public static float time => (float)Runtime.clock;
        public static float deltaTime => Runtime.frameTime;
        public static float unscaledDeltaTime => Runtime.frameTime;
        public static float timeSinceLevelLoad => (float)(Runtime.clock - Runtime.levelLoadClock);
        public static int frameCount => Runtime.frameCount;
    }

    public sealed class Screen
    {
        /// <summary>
        /// The size is fixed at 1024 by 768 here, whereas Unity reports the actual window or
        /// display size.
        /// </summary>
        public static int width => 1024;
        public static int height => 768;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32 }

    /// <summary>What the host fed through Runtime for the current frame.</summary>
    public class Input
    {
        public static bool multiTouchEnabled { get; set; } = true;
        /// <summary>One touch at most while multiTouchEnabled is false, as on a device.</summary>
        public static int touchCount => multiTouchEnabled ? Runtime.frameTouches.Length : System.Math.Min(1, Runtime.frameTouches.Length);
        public static Touch GetTouch(int index) => Runtime.frameTouches[index];
        public static bool GetKeyDown(KeyCode key) => Runtime.frameKeys.Contains(key);
        /// <summary>
        /// Only button 0 is ever reported here; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && Runtime.frameMouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && Runtime.frameMouseUp;
        public static bool GetMouseButton(int button) => button == 0 && Runtime.mouseHeld;
        public static Vector3 mousePosition => Runtime.mousePosition;
    }

    /// <summary>Kept in persistentDataPath/PlayerPrefs.json, written on every change and on Save.</summary>
    public class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;
        static string FilePath => Path.Combine(Runtime.persistentDataPath, "PlayerPrefs.json");

        static Store S
        {
            get
            {
                if (store == null) store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
                return store;
            }
        }

        internal static void Reload() { store = null; }

        public static int GetInt(string key, int defaultValue = 0) => S.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => S.floats.TryGetValue(key, out float v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => S.strings.TryGetValue(key, out string v) ? v : defaultValue;
        public static bool HasKey(string key) => S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key);

        public static void SetInt(string key, int value) { Remove(key); S.ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Remove(key); S.floats[key] = value; Save(); }
        public static void SetString(string key, string value) { Remove(key); S.strings[key] = value; Save(); }

        public static void DeleteKey(string key) { Remove(key); Save(); }

        static void Remove(string key)
        {
            S.ints.Remove(key);
            S.floats.Remove(key);
            S.strings.Remove(key);
        }

        public static void DeleteAll()
        {
            store = new Store();
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Runtime.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(S));
        }
    }
}
