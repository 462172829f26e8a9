/*
 * Runs the game from a typed script. Options set the data folder, version and platform. A
 * ContentServer is started on the StreamingAssets Server folder, its URL is published in
 * GAME_SERVER_URL, and scene 0 is loaded. Each non-blank, non-# line from standard input is
 * echoed, run by Command and followed by one Runtime.Step, so every command sees the frame the
 * previous one produced. Input commands write finger positions into Runtime.touches and mirror
 * them on the mouse fields, stepping extra frames themselves for multi-frame gestures; show prints
 * the object tree with UI state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The Unity player's part: starts the server stand-in, configures the engine stand-in, loads
    /// the first scene, as a device does, and runs frames while it reads typed commands from
    /// standard input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Without --data, the save folder is data under the current directory; --data replaces
            // it with the given path made absolute.
            string dataDir = Path.Combine(Directory.GetCurrentDirectory(), "data");
            // Options come as name-value pairs, so i advances by two; any name other than the
            // three known ones prints the usage and exits with code 2 before anything is started.
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--data") dataDir = Path.GetFullPath(args[i + 1]);
                else if (args[i] == "--version") Runtime.version = args[i + 1];
                else if (args[i] == "--platform") Runtime.platform = Enum.Parse<RuntimePlatform>(args[i + 1]);
                else { Console.Error.WriteLine("usage: Host [--data DIR] [--version V] [--platform Android|IPhonePlayer|OSXPlayer]"); return 2; }
            }
            // Failing here returns 1 before the data folder is created or the server started.
            string streamingAssets = FindStreamingAssets();
            if (streamingAssets == null) { Console.Error.WriteLine("StreamingAssets/ not found"); return 1; }
            Directory.CreateDirectory(dataDir);

            // The using block disposes the server when the loop ends, whether by end of input or
            // by quit.
            using (ContentServer server = Start(streamingAssets, dataDir))
            {
                SceneManager.LoadScene(0);
                // One step right after loading lets the first scene run a frame before the first
                // command looks at it.
                Runtime.Step();
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    line = line.Trim();
                    // Blank lines and lines starting with # are skipped entirely: they are not
                    // echoed and no frame is stepped for them.
                    if (line.Length == 0 || line.StartsWith("#")) continue;
                    // The > prefix interleaves each command with the output it causes, so the
                    // console reads as a transcript.
                    Console.WriteLine("> " + line);
                    // quit leaves the loop without a further step; the server is then disposed and
                    // Main returns 0.
                    if (line == "quit") break;
                    // A failing command, such as one with too few words (IndexOutOfRangeException)
                    // or a bad number, only prints its message and the session goes on.
                    try { Command(line); }
                    catch (Exception e) { Console.WriteLine("error: " + e.Message); }
                    // The step after each command also delivers the Ended touch and mouseUp that
                    // Tap, Swipe and Pinch leave set without stepping.
                    Runtime.Step();
                }
            }
            return 0;
        }

        /// <summary>
        /// Starts the server stand-in, points the address setting and the engine at it and at the
        /// data folder and registers the scenes. The caller loads the first one and disposes the server.
        /// </summary>
        public static ContentServer Start(string streamingAssets, string dataDir)
        {
            ContentServer server = new ContentServer(Path.Combine(streamingAssets, "Server"));
            server.Start();
            // The address is published before Configure, scene registration and the first scene
            // load, so anything that reads GAME_SERVER_URL after start-up gets this server's
            // BaseUrl.
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.BaseUrl);
            Runtime.Configure(dataDir, streamingAssets);
            Scenes.RegisterAll();
            return server;
        }

        public static string FindStreamingAssets()
        {
            // Searches upward from the current directory, then from the executable's folder,
            // checking each ancestor up to the file system root; the first StreamingAssets folder
            // found wins, and null means neither walk found one.
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    string path = Path.Combine(dir.FullName, "StreamingAssets");
                    if (Directory.Exists(path)) return path;
                }
            }
            return null;
        }

        public static void Command(string line)
        {
            // Main passes only trimmed, non-empty lines, so words[0] exists. rest is everything
            // after the command word, so a path read from rest may contain spaces, while arguments
            // read from words may not.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string rest = line.Substring(words[0].Length).Trim();
            switch (words[0])
            {
                case "wait": Runtime.Run(Number(words[1])); break;
                case "click": Runtime.Click(Find(rest)); break;
                // tap 100 200 taps that screen point with no target object; anything else is taken
                // as an object path, and the tap lands on its transform position with the object
                // as target.
                case "tap":
                    if (words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x))
                        Tap(new Vector2(x, Number(words[2])), null);
                    else
                    {
                        GameObject target = Find(rest);
                        Tap(target.transform.position, target);
                    }
                    break;
                case "drag":
                {
                    // drag PATH x1 y1 x2 y2: the object's path is a single word here, unlike with
                    // click and tap.
                    GameObject target = Find(words[1]);
                    Vector2 from = new Vector2(Number(words[2]), Number(words[3])), to = new Vector2(Number(words[4]), Number(words[5]));
                    // Runtime.Drag gets the object and both points first; then the same movement
                    // is played as a touch swipe, so code that reads Runtime.touches also sees it.
                    Runtime.Drag(target, from, to, 5);
                    Swipe(from, to);
                    break;
                }
                case "swipe": Swipe(new Vector2(Number(words[1]), Number(words[2])), new Vector2(Number(words[3]), Number(words[4]))); break;
                // pinch cx cy d1 d2 changes the distance between two fingers centred on (cx, cy)
                // from d1 to d2.
                case "pinch": Pinch(new Vector2(Number(words[1]), Number(words[2])), Number(words[3]), Number(words[4])); break;
                case "type":
                {
                    // type PATH TEXT: the path is the second word and the text is the remainder
                    // after it, spaces kept, so type EmailInput a b types a b.
                    string path = words[1];
                    Runtime.Type(Find(path), rest.Substring(path.Length).Trim());
                    break;
                }
                case "key":
                    // Escape is the only key this command can press; any other name throws and is
                    // reported as an error.
                    if (rest != "escape") throw new ArgumentException("only 'key escape' is known");
                    Runtime.PressKey(KeyCode.Escape);
                    break;
                case "show":
                {
                    StringBuilder text = new StringBuilder();
                    // With a path, only that object's subtree is printed; without one, every root
                    // object and its descendants are printed.
                    if (rest.Length > 0) Show(Find(rest).transform, 0, text);
                    else foreach (GameObject root in Runtime.GetRootGameObjects()) Show(root.transform, 0, text);
                    Console.Write(text);
                    break;
                }
                case "scene":
                    // Lists every loaded scene by path, marking the one whose path equals the
                    // active scene's path.
                    for (int i = 0; i < SceneManager.sceneCount; i++)
                    {
                        Scene loaded = SceneManager.GetSceneAt(i);
                        Console.WriteLine(loaded.path + (SceneManager.GetActiveScene().path == loaded.path ? " (active)" : ""));
                    }
                    break;
                default: throw new ArgumentException("unknown command " + words[0]);
            }
        }

        static float Number(string word)
        {
            // Invariant culture makes 1.5 parse the same under any system locale; a malformed
            // number throws FormatException, which Main reports.
            return float.Parse(word, CultureInfo.InvariantCulture);
        }

        // A path from a root ("Canvas/Buttons/HomeButton") or from any object of that first name,
        // inactive ones included; a bare name finds the first such object ("X" also finds an
        // instantiated "X(Clone)").
        static GameObject Find(string path)
        {
            // For Canvas/Buttons/HomeButton, first is Canvas and rest is Buttons/HomeButton; for a
            // bare name, rest is null.
            string first = path.Split('/')[0];
            string rest = path.Length > first.Length ? path.Substring(first.Length + 1) : null;
            List<Transform> all = new List<Transform>();
            // Every object of every root is gathered depth-first, parent before children, so the
            // first match in hierarchy order wins.
            foreach (GameObject root in Runtime.GetRootGameObjects()) Collect(root.transform, all);
            foreach (Transform t in all)
            {
                if (t.name != first && t.name != first + "(Clone)") continue;
                // When a candidate named first lacks the rest of the path below it, the search
                // goes on with the next object of that name instead of failing.
                Transform found = rest == null ? t : t.Find(rest);
                if (found != null) return found.gameObject;
            }
            throw new ArgumentException("no object " + path);
        }

        static void Collect(Transform t, List<Transform> all)
        {
            all.Add(t);
            for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), all);
        }

        static void Tap(Vector2 position, GameObject target)
        {
            // Only a tap on an object gets a pointer-down event; a tap on bare coordinates is
            // touch and mouse input only.
            if (target != null) Runtime.PointerDown(target, position);
            Touch(position, Vector2.zero, TouchPhase.Began);
            Runtime.mouseDown = true;
            Runtime.Step();
            // A tapped button is clicked while the finger is still down (its handler may read the touch).
            if (target != null && target.GetComponent<Button>() != null) Runtime.Click(target);
            Touch(position, Vector2.zero, TouchPhase.Ended);
            // The Ended touch and mouseUp are set but not stepped here; the step Main runs after
            // the command delivers them.
            Runtime.mouseUp = true;
        }

        // One finger from one point to the other over a few frames (the frame after the last
        // step ends it); the mouse follows, as Unity's touch-to-mouse mapping does.
        static void Swipe(Vector2 from, Vector2 to)
        {
            // With five steps, a swipe from (0, 0) to (100, 0) reports Moved at x = 20, 40, 60, 80
            // and 100, each with a delta of 20 from the previous point, one frame each after the
            // Began frame.
            const int steps = 5;
            Touch(from, Vector2.zero, TouchPhase.Began);
            Runtime.mouseDown = true;
            Runtime.Step();
            Vector2 last = from;
            for (int i = 1; i <= steps; i++)
            {
                Vector2 point = Vector2.Lerp(from, to, (float)i / steps);
                Touch(point, point - last, TouchPhase.Moved);
                last = point;
                Runtime.Step();
            }
            Touch(to, Vector2.zero, TouchPhase.Ended);
            Runtime.mouseUp = true;
        }

        // Two fingers either side of a point, their distance going from one value to the other over a few frames.
        static void Pinch(Vector2 centre, float from, float to)
        {
            const int steps = 5;
            // i runs from 0 to 6: 0 is Began, 1 to 5 are Moved frames, and 6 sets Ended without
            // stepping. From 100 to 200, half is 50, 60, 70, 80, 90, 100, 100, and each finger
            // moves 10 per Moved frame, so their distance grows by 20.
            for (int i = 0; i <= steps + 1; i++)
            {
                // Math.Min clamps the Ended entry at the final distance; delta is zero for Began
                // and Ended, and the left finger gets the negative delta.
                float half = Mathf.Lerp(from, to, Math.Min(i, steps) / (float)steps) / 2, delta = i == 0 || i > steps ? 0 : (to - from) / steps / 2;
                TouchPhase phase = i == 0 ? TouchPhase.Began : i > steps ? TouchPhase.Ended : TouchPhase.Moved;
                Runtime.touches.Clear();
                Runtime.touches.Add(new Touch { position = centre - new Vector2(half, 0), deltaPosition = new Vector2(-delta, 0), phase = phase, fingerId = 0 });
                Runtime.touches.Add(new Touch { position = centre + new Vector2(half, 0), deltaPosition = new Vector2(delta, 0), phase = phase, fingerId = 1 });
                if (i <= steps) Runtime.Step();
            }
        }

        static void Touch(Vector2 position, Vector2 delta, TouchPhase phase)
        {
            // Replaces all touches with a single finger with id 0, so any second finger is
            // dropped; the mouse position follows this finger.
            Runtime.touches.Clear();
            Runtime.touches.Add(new Touch { position = position, deltaPosition = delta, phase = phase, fingerId = 0 });
            Runtime.mousePosition = position;
        }

        static void Show(Transform t, int depth, StringBuilder text)
        {
            GameObject go = t.gameObject;
            // Each depth level indents two spaces; flags and component values follow the name on
            // the same line.
            text.Append(' ', depth * 2).Append(go.name);
            if (!go.activeSelf) text.Append(" (inactive)");
            // A zero scale marks objects collapsed the way MenuScene's Hidden does, while they
            // stay active.
            if (t.localScale == Vector3.zero) text.Append(" (scale 0)");
            Text label = go.GetComponent<Text>();
            if (label != null) text.Append(" text=\"").Append(label.text).Append('"');
            Image image = go.GetComponent<Image>();
            // An Image without a sprite prints sprite=none; the colour is printed with Color's
            // ToString.
            if (image != null) text.Append(" sprite=").Append(image.sprite != null ? image.sprite.name : "none").Append(" color=").Append(image.color);
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null) text.Append(" isOn=").Append(toggle.isOn);
            InputField input = go.GetComponent<InputField>();
            if (input != null) text.Append(" input=\"").Append(input.text).Append('"');
            if (go.GetComponent<Button>() != null) text.Append(" [button]");
            text.Append('\n');
            for (int i = 0; i < t.childCount; i++) Show(t.GetChild(i), depth + 1, text);
        }
    }
}
