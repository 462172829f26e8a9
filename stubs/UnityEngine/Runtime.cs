// Stand-in for the Unity player (engine not available here): the host-facing Runtime (settings, scenes, prefabs, frames, input, log) and the player loop with lifecycle messages and coroutines on a simulated clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Runtime
    {
        static RuntimePlatform m_Platform = RuntimePlatform.Android;

        /// <summary>Application.platform; editor platforms are refused (they would pick the editor's receipt checker).</summary>
        public static RuntimePlatform platform
        {
            get => m_Platform;
            set
            {
                if (value == RuntimePlatform.OSXEditor || value == RuntimePlatform.WindowsEditor || value == RuntimePlatform.LinuxEditor)
                    throw new ArgumentException("The stand-in player never runs as an editor platform.");
                m_Platform = value;
            }
        }

        public static string version = "1.0.0";
        public static float frameTime = 1f / 30;
        public static TextWriter output = Console.Out;
        public static readonly List<string> logLines = new List<string>();
        internal static string persistentDataPath = Path.Combine(Path.GetTempPath(), "engine-standin", "data");
        internal static string streamingAssetsPath = Path.GetFullPath("StreamingAssets");

        internal static double clock, levelLoadClock;
        internal static int frameCount;

        internal static readonly List<SceneData> loaded = new List<SceneData>();
        internal static SceneData dontDestroy = new SceneData("DontDestroyOnLoad", "DontDestroyOnLoad", -1);
        internal static SceneData active, target;
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, Func<Object>> resources = new Dictionary<string, Func<Object>>();
        static readonly Dictionary<string, Object> resourceCache = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static void Configure(string persistentDataPath, string streamingAssetsPath)
        {
            Runtime.persistentDataPath = Path.GetFullPath(persistentDataPath);
            Runtime.streamingAssetsPath = Path.GetFullPath(streamingAssetsPath);
            Directory.CreateDirectory(Runtime.persistentDataPath);
            PlayerPrefs.Reload();
        }

        /// <summary>Adds a scene to the build list (or replaces the builder of a path already there).</summary>
        public static void RegisterScene(string path, Action build)
        {
            int i = SceneManager.registered.FindIndex(s => s.path == path);
            if (i >= 0) SceneManager.registered[i] = (path, build);
            else SceneManager.registered.Add((path, build));
        }

        /// <summary>Builds a prefab asset: outside every scene, no lifecycle, not found by GameObject.Find.</summary>
        public static GameObject Prefab(Func<GameObject> build) => InAssets(build);

        public static void RegisterResource(string path, Func<Object> build)
        {
            resources[path] = build;
            resourceCache.Remove(path);
        }

        /// <summary>The registered resource, built once (as an asset).</summary>
        internal static Object LoadResource(string path)
        {
            if (resourceCache.TryGetValue(path, out Object o) && o != null) return o;
            if (!resources.TryGetValue(path, out Func<Object> build)) return null;
            return resourceCache[path] = InAssets(build);
        }

        static T InAssets<T>(Func<T> build)
        {
            SceneData prev = target;
            target = SceneData.Asset;
            try { return build(); }
            finally { target = prev; }
        }

        /// <summary>Where new objects go: the scene being built, the prefab being built, or the active scene.</summary>
        internal static SceneData Target => target ?? ActiveScene;

        internal static SceneData ActiveScene
        {
            get
            {
                if (active == null) loaded.Add(active = new SceneData("", "", -1));
                return active;
            }
        }

        public static GameObject[] GetRootGameObjects()
        {
            var list = new List<GameObject>();
            foreach (SceneData s in loaded) list.AddRange(s.roots);
            list.AddRange(dontDestroy.roots);
            return list.ToArray();
        }

        public static void Log(string line)
        {
            output.WriteLine(line);
            logLines.Add(line);
        }

        internal static void LogException(Exception e) => Log(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);

        // ---- input for the next frame: Step() takes it for its frame and clears it ----
        public static readonly List<Touch> touches = new List<Touch>();
        public static bool mouseDown, mouseUp;
        public static Vector3 mousePosition;
        static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        internal static Touch[] frameTouches = new Touch[0];
        internal static readonly HashSet<KeyCode> frameKeys = new HashSet<KeyCode>();
        internal static bool frameMouseDown, frameMouseUp, mouseHeld;

        public static void PressKey(KeyCode key) => pendingKeys.Add(key);

        static void BeginInput()
        {
            frameTouches = touches.ToArray();
            touches.Clear();
            frameKeys.Clear();
            frameKeys.UnionWith(pendingKeys);
            pendingKeys.Clear();
            frameMouseDown = mouseDown;
            frameMouseUp = mouseUp;
            mouseDown = mouseUp = false;
            if (frameMouseDown) mouseHeld = true;
            if (frameMouseUp) mouseHeld = false;
        }

        // ---- the player loop ----

        /// <summary>
        /// One frame: pending scene loads, input, Start of new behaviours, Update (hierarchy order),
        /// coroutines, OnGUI, then end of frame (WaitForEndOfFrame, deferred destroys, scene loads) and the clock.
        /// </summary>
        public static void Step()
        {
            frameCount++;
            try
            {
                SceneManager.ProcessOps();
                BeginInput();
                for (int pass = 0; pass < 10 && RunStarts(); pass++) { }
                foreach (MonoBehaviour mb in Behaviours())
                    if (mb.started && Running(mb)) Send(mb, "Update");
                foreach (Coroutine c in coroutines.ToArray())
                    if (!c.done && !(c.wait is WaitForEndOfFrame) && Ready(c)) Advance(c);
                foreach (MonoBehaviour mb in Behaviours())
                    if (mb.started && Running(mb)) Send(mb, "OnGUI");
                foreach (Coroutine c in coroutines.ToArray())
                    if (!c.done && c.wait is WaitForEndOfFrame) Advance(c);
                while (pendingDestroy.Count > 0)
                {
                    Object[] list = pendingDestroy.ToArray();
                    pendingDestroy.Clear();
                    foreach (Object o in list) DestroyNow(o);
                }
                SceneManager.ProcessOps();
            }
            finally
            {
                clock += frameTime;
            }
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / frameTime - 1e-4);
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>Destroys every object and scene (OnDestroy runs), resets time, input and caches; PlayerPrefs are read again.</summary>
        public static void Reset()
        {
            foreach (SceneData s in loaded.ToArray()) SceneManager.Unload(s);
            SceneManager.Unload(dontDestroy);
            loaded.Clear();
            dontDestroy = new SceneData("DontDestroyOnLoad", "DontDestroyOnLoad", -1);
            active = target = null;
            pendingDestroy.Clear();
            coroutines.Clear();
            SceneManager.ops.Clear();
            clock = levelLoadClock = 0;
            frameCount = 0;
            touches.Clear();
            pendingKeys.Clear();
            frameKeys.Clear();
            frameTouches = new Touch[0];
            mouseDown = mouseUp = frameMouseDown = frameMouseUp = mouseHeld = false;
            mousePosition = Vector3.zero;
            Input.multiTouchEnabled = true;
            resourceCache.Clear();
            Camera.ResetMain();
            logLines.Clear();
            PlayerPrefs.Reload();
            ResetAssets();
        }

        /// <summary>Hook for the asset parts (bundles, caches) to forget their state on Reset.</summary>
        static partial void ResetAssets();

        static bool Running(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject.live;

        static bool RunStarts()
        {
            bool any = false;
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.started || !mb.awoken || !Running(mb)) continue;
                mb.started = any = true;
                Send(mb, "Start");
            }
            return any;
        }

        /// <summary>Active objects of the loaded scenes (DontDestroyOnLoad last), depth first.</summary>
        internal static List<GameObject> ActiveTree()
        {
            var list = new List<GameObject>();
            foreach (SceneData s in loaded) foreach (GameObject root in s.roots) AddActive(root, list);
            foreach (GameObject root in dontDestroy.roots) AddActive(root, list);
            return list;
        }

        static void AddActive(GameObject go, List<GameObject> list)
        {
            if (!go.m_Active || go.destroyed) return;
            list.Add(go);
            foreach (Transform t in go.m_Transform.children) AddActive(t.gameObject, list);
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in ActiveTree())
                if (!go.root.scene.building)
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour mb) list.Add(mb);
            return list;
        }

        static void Subtree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform t in go.m_Transform.children) Subtree(t.gameObject, list);
        }

        // ---- lifecycle ----

        /// <summary>The most derived parameterless method of that name (any visibility) below MonoBehaviour.</summary>
        static MethodInfo Message(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
            return messages[(type, name)] = m;
        }

        /// <summary>Sends a message; as in Unity, an exception is logged and the loop goes on. An IEnumerator result starts a coroutine.</summary>
        internal static void Send(MonoBehaviour mb, string message)
        {
            MethodInfo m = Message(mb.GetType(), message);
            if (m != null && Invoke(mb, m, null) is IEnumerator e && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException); return null; }
        }

        /// <summary>Awake (once) and OnEnable for a behaviour of a live object.</summary>
        internal static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed || !mb.gameObject.live) return;
            if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
            if (mb.enabled && !mb.onEnableCalled && !mb.destroyed && mb.gameObject.live) { mb.onEnableCalled = true; Send(mb, "OnEnable"); }
        }

        internal static void Activate(GameObject go)
        {
            if (!go.live) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb) Wake(mb);
            foreach (Transform t in go.m_Transform.children.ToArray()) Activate(t.gameObject);
        }

        /// <summary>OnDisable for enabled behaviours below go; their coroutines stop.</summary>
        static void Deactivate(GameObject go)
        {
            var all = new List<GameObject>();
            Subtree(go, all);
            foreach (GameObject g in all)
                foreach (Component c in g.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb)) continue;
                    if (mb.onEnableCalled) { mb.onEnableCalled = false; Send(mb, "OnDisable"); }
                    StopCoroutines(mb);
                }
        }

        internal static void LiveChanged(GameObject go, bool was)
        {
            bool now = go.live;
            if (now && !was) Activate(go);
            else if (was && !now) Deactivate(go);
        }

        internal static void SetEnabledState(MonoBehaviour mb, bool on)
        {
            if (on && !mb.onEnableCalled) { mb.onEnableCalled = true; Send(mb, "OnEnable"); }
            else if (!on && mb.onEnableCalled) { mb.onEnableCalled = false; Send(mb, "OnDisable"); }
        }

        /// <summary>Destroys now: OnDisable, coroutines stopped, OnDestroy for behaviours that woke; then fake null.</summary>
        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            if (o is GameObject go)
            {
                var all = new List<GameObject>();
                Subtree(go, all);
                Deactivate(go);
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy");
                if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.children.Remove(go.m_Transform);
                else go.scene?.roots.Remove(go);
                foreach (GameObject g in all)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) c.destroyed = true;
                }
            }
            else if (o is Component comp)
            {
                if (comp is MonoBehaviour mb)
                {
                    if (mb.onEnableCalled) { mb.onEnableCalled = false; Send(mb, "OnDisable"); }
                    StopCoroutines(mb);
                    if (mb.awoken) Send(mb, "OnDestroy");
                }
                comp.m_GameObject.components.Remove(comp);
                comp.destroyed = true;
            }
            else o.destroyed = true;
        }

        // ---- coroutines ----

        static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.owner == mb) { c.done = true; coroutines.Remove(c); }
        }

        static bool Ready(Coroutine c)
        {
            if (frameCount <= c.waitFrame) return false;
            switch (c.wait)
            {
                case WaitForSeconds w: return clock + 1e-5 >= c.until;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction y: return !y.keepWaiting;
                default: return true;
            }
        }

        /// <summary>Runs a coroutine up to its next wait; a yielded IEnumerator runs nested, its parent goes on at once when it ends.</summary>
        internal static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator e = c.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { LogException(ex); c.stack.Clear(); c.stack.Push(e); more = false; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count > 0) continue;
                    c.done = true;
                    coroutines.Remove(c);
                    return;
                }
                object y = e.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { c.stack.Push(nested); continue; }
                c.wait = y;
                c.waitFrame = frameCount;
                if (y is WaitForSeconds w) c.until = clock + w.seconds;
                return;
            }
        }

        internal static bool Between(float v, float a, float b) => v >= Math.Min(a, b) && v <= Math.Max(a, b);

        /// <summary>UI types live on a RectTransform (base chain named Graphic, Selectable or UIBehaviour).</summary>
        internal static bool NeedsRect(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
                if (t.Name == "Graphic" || t.Name == "Selectable" || t.Name == "UIBehaviour") return true;
            return false;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>A running coroutine: a stack of enumerators (nested ones on top) and what it waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal double until;
        internal bool done;
    }

    /// <summary>Waits while keepWaiting is true, checked from the next frame on (as a real download would take at least a frame).</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    /// <summary>Done at once unless the scene manager made it (the asset stand-ins complete synchronously).</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; } = true;
        public float progress { get; internal set; } = 1;
        /// <summary>While false, a scene load holds at progress 0.9 (and later scene loads wait behind it).</summary>
        public bool allowSceneActivation { get; set; } = true;
    }
}
