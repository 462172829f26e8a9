// Stand-in for Unity's asset types (Sprite, Material, Shader, Font, TextAsset, SpriteAtlas), ParticleSystem and the immediate-mode drawing calls (engine not available here): state only, nothing is drawn.
using System.Collections.Generic;
using System.Text;
using UnityEngine.U2D;

namespace UnityEngine
{
    /// <summary>A blank placeholder picture: a name and a size in pixels (100 pixels per unit).</summary>
    public sealed class Sprite : Object
    {
        public Rect rect { get; internal set; }
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0));
        public override string ToString() => name + " (Sprite " + rect.width + "x" + rect.height + ")";
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source) : this(source.shader) { name = source.name; floats = new Dictionary<string, float>(source.floats); }

        public void SetFloat(string property, float value) { floats[property] = value; }
        public float GetFloat(string property) => floats.TryGetValue(property, out float v) ? v : 0;
    }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => Encoding.UTF8.GetString(data);
        public byte[] bytes => data;
    }

    public sealed class ParticleSystem : Component
    {
        /// <summary>A view on its particle system, as in Unity: a copy still sets the system's values.</summary>
        public struct ShapeModule
        {
            readonly ParticleSystem system;
            internal ShapeModule(ParticleSystem system) { this.system = system; }
            public Vector3 rotation { get => system.shapeRotation; set => system.shapeRotation = value; }
        }

        Vector3 shapeRotation;
        bool playing;

        public ShapeModule shape => new ShapeModule(this);
        public bool isPlaying => playing;

        /// <summary>Plays this system and the active ones below it.</summary>
        public void Play() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.playing = true; }
        public void Stop() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.playing = false; }
    }

    public sealed class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    public class GUI
    {
        /// <summary>The text of the last label drawn (by OnGUI), for the host and tests.</summary>
        public static string lastLabel;
        public static void Label(Rect position, string text, GUIStyle style) { lastLabel = text; }
    }

    public sealed class GUIStyleState
    {
        public Color textColor;
    }

    public sealed class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal { get; } = new GUIStyleState();
    }

    public static partial class Runtime
    {
        public static Sprite BlankSprite(string name, float width, float height) => new Sprite { name = name, rect = new Rect(0, 0, width, height) };
    }
}

namespace UnityEngine.U2D
{
    /// <summary>Hands out a blank sprite per name (the same one each time).</summary>
    public class SpriteAtlas : Object
    {
        readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        public Sprite GetSprite(string name)
        {
            if (!sprites.TryGetValue(name, out Sprite s) || s == null) sprites[name] = s = Runtime.BlankSprite(name, 128, 128);
            return s;
        }
    }
}

namespace UnityEngine.CrashReportHandler
{
    public static class CrashReportHandler
    {
        public static bool enableCaptureExceptions { get; set; } = true;
    }
}
