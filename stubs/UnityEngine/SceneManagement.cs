// Stand-in for Unity's UnityEngine.SceneManagement (engine not available here): scenes are builders the host registers in build order; loads happen at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A loaded scene: its root objects in order. SceneData.Asset holds prefab assets (no lifecycle).</summary>
    internal sealed class SceneData
    {
        internal static readonly SceneData Asset = new SceneData(null, null, -1) { isAsset = true };
        internal readonly string name, path;
        internal readonly int buildIndex;
        internal readonly List<GameObject> roots = new List<GameObject>();
        internal bool loaded = true, building, isAsset;

        internal SceneData(string name, string path, int buildIndex) { this.name = name; this.path = path; this.buildIndex = buildIndex; }
        internal void AddRoot(GameObject go) { if (!isAsset) roots.Add(go); }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal SceneData data;
        public string name => data?.name;
        public string path => data?.path;
        public int buildIndex => data?.buildIndex ?? -1;
        public bool isLoaded => data != null && data.loaded;
    }

    public class SceneManager
    {
        internal static readonly List<(string path, Action build)> registered = new List<(string path, Action build)>();

        internal sealed class Op
        {
            internal int index = -1;
            internal LoadSceneMode mode;
            internal SceneData unload;
            internal AsyncOperation operation;
        }

        internal static readonly List<Op> ops = new List<Op>();

        public static Scene GetActiveScene() => new Scene { data = Runtime.ActiveScene };

        public static int sceneCount => Runtime.loaded.Count;

        public static Scene GetSceneAt(int index) => new Scene { data = Runtime.loaded[index] };

        public static Scene GetSceneByName(string name) => new Scene { data = Runtime.loaded.Find(s => s.name == name || s.path == name) };

        public static void LoadScene(string sceneName) => Request(Index(sceneName), LoadSceneMode.Single, null);

        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex >= 0 && sceneBuildIndex < registered.Count) Request(sceneBuildIndex, LoadSceneMode.Single, null);
            else Runtime.Log("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings");
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        /// <summary>Progress goes to 0.9 at the next frame end and holds there while allowSceneActivation is false; then the scene loads.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            int index = Index(sceneName);
            if (index < 0) return null;
            var op = new AsyncOperation { isDone = false, progress = 0 };
            Request(index, mode, op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            SceneData s = GetSceneByName(sceneName).data;
            if (s == null) { Runtime.Log("Scene to unload is invalid"); return null; }
            // Nothing here stops the last loaded scene from being unloaded, whereas Unity refuses
            // that and logs an error; once it goes, no scene is active.
            var op = new AsyncOperation { isDone = false, progress = 0 };
            ops.Add(new Op { unload = s, operation = op });
            return op;
        }

        static int Index(string name)
        {
            int i = registered.FindIndex(s => s.path == name || ShortName(s.path) == name);
            if (i < 0) Runtime.Log("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            return i;
        }

        static string ShortName(string path) => path.Substring(path.LastIndexOf('/') + 1);

        static void Request(int index, LoadSceneMode mode, AsyncOperation op)
        {
            if (index >= 0) ops.Add(new Op { index = index, mode = mode, operation = op });
        }

        /// <summary>Runs the requested loads and unloads in order (at frame start and end); a held async load holds the async ones after it.</summary>
        internal static void ProcessOps()
        {
            bool held = false;
            foreach (Op o in ops.ToArray())
            {
                if (o.operation != null)
                {
                    if (o.operation.progress < 0.9f) o.operation.progress = 0.9f;
                    if (held || !o.operation.allowSceneActivation) { held = true; continue; }
                }
                ops.Remove(o);
                if (o.unload != null) Unload(o.unload);
                else Load(o.index, o.mode);
                if (o.operation != null) { o.operation.progress = 1; o.operation.isDone = true; }
            }
        }

        /// <summary>Single: every loaded scene but DontDestroyOnLoad goes first. The new scene is built, then its objects wake.</summary>
        static void Load(int index, LoadSceneMode mode)
        {
            (string path, Action build) = registered[index];
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in Runtime.loaded.ToArray()) Unload(old);
                Runtime.levelLoadClock = Runtime.clock;
            }
            var s = new SceneData(ShortName(path), path, index) { building = true };
            Runtime.loaded.Add(s);
            if (mode == LoadSceneMode.Single || Runtime.active == null) Runtime.active = s;
            SceneData prev = Runtime.target;
            Runtime.target = s;
            try { build(); }
            finally { Runtime.target = prev; s.building = false; }
            foreach (GameObject go in s.roots.ToArray()) Runtime.Activate(go);
        }

        internal static void Unload(SceneData s)
        {
            Runtime.loaded.Remove(s);
            s.loaded = false;
            foreach (GameObject go in s.roots.ToArray()) Runtime.DestroyNow(go);
            if (Runtime.active == s) Runtime.active = Runtime.loaded.Count > 0 ? Runtime.loaded[0] : null;
        }
    }
}
