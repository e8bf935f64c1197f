// Stand-in for the Unity engine's services: Time, Input, Application, PlayerPrefs, Resources, Debug, Screen, Camera, Renderer, ParticleSystem.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        Escape = 27, Mouse0 = 323
    }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), last = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; private set; }

        public static void SetMousePosition(Vector3 screenPos) => mousePosition = screenPos;
        public static void SetMouseButton(int button, bool held) => SetKey(KeyCode.Mouse0 + button, held);
        public static void SetKey(KeyCode key, bool held)
        {
            if (held) Input.held.Add(key); else Input.held.Remove(key);
        }

        internal static void NextFrame()
        {
            down = new HashSet<KeyCode>(held.Except(last));
            up = new HashSet<KeyCode>(last.Except(held));
            last = new HashSet<KeyCode>(held);
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => up.Contains(KeyCode.Mouse0 + button);
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1024 by 768 and writable in this stub, whereas Unity reports the real screen or
        /// window size through read-only properties.
        /// </summary>
        public static int width = 1024, height = 768;
    }

    public static class Application
    {
        public static int loadedLevel { get; internal set; }
        public static string loadedLevelName { get; internal set; } = "";
        /// <summary>
        /// Always true in this stub, whereas in Unity it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;

        public static void LoadLevel(int index)
        {
            if (index >= 0 && index < EngineHost.scenes.Count) EngineHost.pendingLevel = index;
            else Debug.LogError("Level " + index + " couldn't be loaded");
        }
        public static void LoadLevel(string name)
        {
            int i = EngineHost.scenes.FindIndex(s => s.name == name);
            if (i >= 0) EngineHost.pendingLevel = i;
            else Debug.LogError("Level '" + name + "' couldn't be loaded");
        }
        public static void Quit() => EngineHost.Quit();
        /// <summary>
        /// Only prints the address to the console in this stub, whereas Unity opens it in the
        /// system's browser.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
    }

    // Kept as lines "kind<TAB>key<TAB>value" (kind i or s), with \, tab and line breaks escaped.
    public static class PlayerPrefs
    {
        /// <summary>
        /// Prefs are kept in a text file beside the program in this stub, whereas Unity uses a
        /// per-platform store such as the registry or a plist.
        /// </summary>
        static string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static Dictionary<string, object> data;

        public static string FilePath { get => path; set { path = value; data = null; } }

        static Dictionary<string, object> Data
        {
            get
            {
                if (data != null) return data;
                data = new Dictionary<string, object>();
                if (File.Exists(path))
                    foreach (var line in File.ReadAllLines(path))
                    {
                        var f = line.Split('\t');
                        if (f.Length != 3) continue;
                        string key = Unescape(f[1]), value = Unescape(f[2]);
                        if (f[0] == "i" && int.TryParse(value, out int i)) data[key] = i;
                        else if (f[0] == "s") data[key] = value;
                    }
                return data;
            }
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => Data[key] = value ?? "";

        public static void Save()
        {
            var dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            File.WriteAllLines(path, Data.Select(kv => (kv.Value is int ? "i" : "s") + "\t" + Escape(kv.Key) + "\t" + Escape(kv.Value.ToString())));
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Func<GameObject>> builders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> loaded = new Dictionary<string, GameObject>();

        public static void Register(string path, Func<GameObject> build)
        {
            builders[path] = build;
            loaded.Remove(path);
        }

        // A prefab kept out of the scene; an unknown path gives null.
        public static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out var g) && g) return g;
            if (!builders.TryGetValue(path, out var build)) return null;
            EngineHost.prefabBuild++;
            try { g = build(); }
            finally { EngineHost.prefabBuild--; }
            return loaded[path] = g;
        }

        public static Object[] LoadAll(string path)
        {
            string dir = path.TrimEnd('/') + "/";
            return builders.Keys.Where(k => k.StartsWith(dir)).OrderBy(k => k, StringComparer.Ordinal).Select(Load).ToArray();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        internal static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    // Orthographic, one screen pixel to one world unit, screen centre at the camera's position.
    public class Camera : Behaviour
    {
        public static Camera main =>
            EngineHost.objects.Where(g => g && g.activeInHierarchy && g.tag == "MainCamera").SelectMany(g => g.comps.OfType<Camera>()).FirstOrDefault(c => c.enabled);
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public Vector3 ScreenToWorldPoint(Vector3 p) => transform.position + new Vector3(p.x - pixelWidth / 2f, p.y - pixelHeight / 2f, p.z);
        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), Vector3.forward);
    }

    public class Renderer : Component
    {
        /// <summary>
        /// A plain field in this stub, whereas in Unity turning it off stops the object from being
        /// drawn.
        /// </summary>
        public bool enabled = true;
    }

    public class ParticleSystem : Component
    {
        bool playing;
        public bool enableEmission = true;
        public bool isPlaying => playing;
        /// <summary>
        /// Only sets a flag on this system and its child systems, so no particles are emitted,
        /// unlike Unity.
        /// </summary>
        public void Play() { foreach (var p in gameObject.GetComponentsInChildren<ParticleSystem>(true)) p.playing = true; }
        public void Stop() { foreach (var p in gameObject.GetComponentsInChildren<ParticleSystem>(true)) p.playing = false; }
    }
}
