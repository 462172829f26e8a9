// Stand-in for Unity's AssetBundle, AssetBundleManifest, WWW and Caching (engine not available here): bundles are plain text files (format in the team brief), WWW reads files and http:// synchronously.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        /// <summary>One named asset; built on first use and then kept, so a load gives the same object each time.</summary>
        class Entry
        {
            public string name;
            public bool sheet;
            public Func<Object[]> make;
            Object[] made;
            public Object[] Get() => made ??= make();
            public Object[] Made => made;
        }

        static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        readonly List<Entry> entries = new List<Entry>();

        /// <summary>Parses a bundle file; null when the text is not one (no "bundle NAME" first line).</summary>
        internal static AssetBundle Parse(byte[] data, string source)
        {
            string[] lines = Encoding.UTF8.GetString(data).TrimStart('\uFEFF').Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
            int i = 0;
            while (i < lines.Length && lines[i].Trim().Length == 0) i++;
            if (i == lines.Length || !lines[i].StartsWith("bundle ")) return null;
            var bundle = new AssetBundle { name = lines[i].Substring(7).Trim() };
            if (loaded.Exists(b => b.name == bundle.name))
            {
                Debug.Log("The AssetBundle '" + source + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            Dictionary<string, Hash128> hashes = null;
            for (i++; i < lines.Length; i++)
            {
                string[] p = lines[i].Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (p.Length == 0) continue;
                string n = p.Length > 1 ? p[1] : throw Bad(source, i, lines[i]);
                switch (p[0])
                {
                    case "text":
                        var body = new List<string>();
                        for (i++; i < lines.Length && lines[i] != "end"; i++) body.Add(lines[i]);
                        if (i == lines.Length) throw Bad(source, i, "text " + n + " has no end line");
                        byte[] bytes = Encoding.UTF8.GetBytes(string.Join("\n", body));
                        bundle.Add(n, false, () => new[] { new TextAsset(bytes) { name = n } });
                        break;
                    case "sprite":
                        if (p.Length != 4) throw Bad(source, i, lines[i]);
                        float w = Num(p[2]), h = Num(p[3]);
                        bundle.Add(n, false, () => new Object[] { Runtime.BlankSprite(n, w, h) });
                        break;
                    case "sheet":
                        if (p.Length != 5) throw Bad(source, i, lines[i]);
                        float sw = Num(p[2]), sh = Num(p[3]);
                        int count = (int)Num(p[4]);
                        bundle.Add(n, true, () => Enumerable.Range(0, count).Select(k => (Object)Runtime.BlankSprite(count == 1 ? n : n + "_" + k, sw, sh)).ToArray());
                        break;
                    case "manifest":
                        if (p.Length != 3) throw Bad(source, i, lines[i]);
                        if (hashes == null)
                        {
                            var h2 = hashes = new Dictionary<string, Hash128>();
                            bundle.Add("AssetBundleManifest", false, () => new Object[] { new AssetBundleManifest(h2) { name = "AssetBundleManifest" } });
                        }
                        hashes[n] = Hash128.Parse(p[2]);
                        break;
                    case "prefab":
                        if (p.Length < 3) throw Bad(source, i, lines[i]);
                        string kind = p[2];
                        string[] args = p.Skip(3).ToArray();
                        bundle.Add(n, false, () =>
                        {
                            if (!Runtime.bundlePrefabs.TryGetValue(kind, out var build))
                                throw new InvalidOperationException("no bundle prefab builder registered for kind '" + kind + "' (" + source + ")");
                            return new Object[] { build(n, args) };
                        });
                        break;
                    default:
                        throw Bad(source, i, lines[i]);
                }
            }
            loaded.Add(bundle);
            return bundle;
        }

        static float Num(string s) => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
        static Exception Bad(string source, int line, string what) => new InvalidDataException(source + ":" + (line + 1) + ": bad bundle line: " + what);

        void Add(string n, bool sheet, Func<Object[]> make) { entries.Add(new Entry { name = n, sheet = sheet, make = make }); }

        /// <summary>Asset names match ignoring case, with or without the file extension.</summary>
        static bool Match(string entry, string wanted) =>
            string.Equals(entry, wanted, StringComparison.OrdinalIgnoreCase)
            || string.Equals(Path.GetFileNameWithoutExtension(entry), Path.GetFileNameWithoutExtension(wanted), StringComparison.OrdinalIgnoreCase)
               && (!Path.HasExtension(entry) || !Path.HasExtension(wanted));

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.Log("Unable to open archive file: " + path); return null; }
            return Parse(File.ReadAllBytes(path), path);
        }

        /// <summary>
        /// The bundle is read synchronously, so the request is already done when it is returned,
        /// unlike Unity, where the load finishes in the background over later frames.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest(LoadFromFile(path));

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));

        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));

        public Object LoadAsset(string name, Type type)
        {
            foreach (Entry e in entries)
            {
                if (!Match(e.name, name)) continue;
                Object[] objs = e.Get();
                if (objs.Length > 0 && type.IsInstanceOfType(objs[0])) return objs[0];
            }
            return null;
        }

        /// <summary>
        /// The request is also finished at once because the asset is looked up before it is
        /// created, whereas Unity's request may complete on a later frame.
        /// </summary>
        public AssetBundleRequest LoadAssetAsync(string name) => new AssetBundleRequest(LoadAsset(name));

        /// <summary>The sprites of a sheet; an empty array when no sheet has that name.</summary>
        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object
        {
            Entry e = entries.FirstOrDefault(x => x.sheet && Match(x.name, name));
            return e == null ? new T[0] : e.Get().OfType<T>().ToArray();
        }

        /// <summary>The bundle is gone afterwards (== null); with true its loaded assets are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Remove(this);
            if (unloadAllLoadedObjects)
                foreach (Entry e in entries)
                    foreach (Object o in e.Made ?? new Object[0])
                        Gone(o);
            destroyed = true;
        }

        /// <summary>An unloaded asset compares equal to null from now on (a prefab with its components).</summary>
        static void Gone(Object o)
        {
            o.destroyed = true;
            if (o is GameObject go) foreach (Component c in go.GetComponentsInChildren<Component>()) c.destroyed = true;
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (AssetBundle b in loaded.ToArray()) b.Unload(unloadAllObjects);
        }
    }

    public class AssetBundleManifest : Object
    {
        readonly Dictionary<string, Hash128> hashes;
        internal AssetBundleManifest(Dictionary<string, Hash128> hashes) { this.hashes = hashes; }
        public Hash128 GetAssetBundleHash(string assetBundleName) => hashes.TryGetValue(assetBundleName, out Hash128 h) ? h : default;
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; }
        internal AssetBundleCreateRequest(AssetBundle bundle) { assetBundle = bundle; isDone = true; progress = 1; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; }
        internal AssetBundleRequest(Object asset) { this.asset = asset; isDone = true; progress = 1; }
    }

    /// <summary>Completes in its constructor: plain paths and file:// URLs are read from disk, http:// is fetched (GET, or POST with a body).</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient http = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(5) };
        AssetBundle bundle;
        bool bundleRead;

        public string url { get; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string error { get; private set; }
        public bool isDone => true;
        public float progress => 1;
        public override bool keepWaiting => false;
        public string text => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                Fetch(postData, headers);
            else
            {
                string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(url.Substring(7)) : url;
                if (File.Exists(path)) bytes = File.ReadAllBytes(path);
                else error = "Couldn't open file " + path;
            }
        }

        void Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            }
            if (headers != null)
                foreach (var h in headers)
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                    {
                        request.Content.Headers.Remove(h.Key);
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
            try
            {
                using HttpResponseMessage response = http.Send(request);
                using var body = new MemoryStream();
                response.Content.ReadAsStream().CopyTo(body);
                bytes = body.ToArray();
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (TaskCanceledException) { error = "Request timeout"; }
            catch (HttpRequestException e) { error = "Cannot connect to destination host (" + e.Message + ")"; }
        }

        /// <summary>The bundle in the downloaded bytes (read once); null on an error or when they hold no bundle.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (!bundleRead) { bundleRead = true; if (error == null) bundle = AssetBundle.Parse(bytes, url); }
                return bundle;
            }
        }

        /// <summary>The request is over at construction and its bytes are managed memory: nothing to release.</summary>
        public void Dispose() { }

        /// <summary>
        /// Neither overload caches anything or looks at the hash or version, so each call reads or
        /// downloads the URL again, whereas Unity keeps the bundle in its cache and reuses it for
        /// the same version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) => new WWW(url);
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);
    }

    public sealed class Caching
    {
        /// <summary>
        /// This is always true here, while Unity's cache can report not ready during its
        /// initialisation.
        /// </summary>
        public static bool ready => true;
        /// <summary>
        /// Nothing is deleted because no cache is kept, and the result is always true, whereas in
        /// Unity this removes the cached bundle files.
        /// </summary>
        public static bool ClearCache() => true;
    }

    public static partial class Runtime
    {
        internal static readonly Dictionary<string, Func<string, string[], GameObject>> bundlePrefabs = new Dictionary<string, Func<string, string[], GameObject>>();

        /// <summary>Registers the builder of a bundle file's "prefab NAME KIND ARGS..." entries of that KIND; it gets NAME and ARGS and should return Runtime.Prefab(...).</summary>
        public static void RegisterBundlePrefab(string kind, Func<string, string[], GameObject> build) { bundlePrefabs[kind] = build; }

        static partial void ResetAssets()
        {
            AssetBundle.UnloadAllAssetBundles(true);
            GUI.lastLabel = null;
            Random.InitState(12345);
        }
    }
}
