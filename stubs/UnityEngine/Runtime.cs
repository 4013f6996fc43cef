// Stands in for the engine's services: Time, Input, Screen, Application, PlayerPrefs, Debug, and the plain assets and components.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale = 1f;

        internal static void Advance(float dt)
        {
            time += dt * timeScale;
            realtimeSinceStartup += dt;
        }

        internal static void Reset()
        {
            time = realtimeSinceStartup = 0f;
            timeScale = 1f;
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        private static readonly List<KeyCode> s_Pressed = new List<KeyCode>();
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();

        public static bool multiTouchEnabled = true;

        public static void PressKey(KeyCode k)
        {
            lock (s_Pressed)
            {
                s_Pressed.Add(k);
            }
        }

        public static bool GetKeyDown(KeyCode k) { return s_Down.Contains(k); }

        internal static void BeginFrame()
        {
            lock (s_Pressed)
            {
                s_Down.UnionWith(s_Pressed);
                s_Pressed.Clear();
            }
        }

        internal static void EndFrame()
        {
            s_Down.Clear();
        }

        internal static void Clear()
        {
            lock (s_Pressed)
            {
                s_Pressed.Clear();
                s_Down.Clear();
            }
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;

        /// <summary>
        /// The full-screen flag is ignored and the size changes at once. In Unity the flag sets
        /// full-screen mode, and the switch happens when the current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
        }
    }

    public static class Application
    {
        private static string s_Path = Path.Combine(Path.GetTempPath(), "UnityPersistent");

        public static string persistentDataPath
        {
            get { return s_Path; }
            // Unity's persistentDataPath is read-only. This stub lets it be set and drops the
            // cached PlayerPrefs so that they reload from the new folder.
            set { s_Path = value; PlayerPrefs.s_Prefs = null; }
        }

        public static bool runInBackground;
    }

    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> s_Prefs;

        private static Dictionary<string, string> Prefs
        {
            get
            {
                if (s_Prefs == null)
                {
                    s_Prefs = new Dictionary<string, string>();
                    string path = FilePath;
                    if (File.Exists(path))
                    {
                        foreach (string line in File.ReadAllLines(path))
                        {
                            string[] kv = line.Split('\t');
                            if (kv.Length == 2)
                            {
                                s_Prefs[Unescape(kv[0])] = Unescape(kv[1]);
                            }
                        }
                    }
                }
                return s_Prefs;
            }
        }

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
        private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        private static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    c = s[++i];
                    c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        private static string Get(string key) { string v; return Prefs.TryGetValue(key, out v) ? v : null; }
        /// <summary>
        /// Every set rewrites the whole file at once, while Unity keeps changes in memory until
        /// Save or quitting.
        /// </summary>
        private static void Set(string key, string value) { Prefs[key] = value; Save(); }

        public static string GetString(string key, string defaultValue = "") { string v = Get("s" + key); return v ?? defaultValue; }
        public static int GetInt(string key, int defaultValue = 0) { string v = Get("i" + key); return v != null ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static void SetString(string key, string value) { Set("s" + key, value); }
        public static void SetInt(string key, int value) { Set("i" + key, value.ToString(CultureInfo.InvariantCulture)); }
        public static bool HasKey(string key) { return Get("s" + key) != null || Get("i" + key) != null; }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in Prefs)
            {
                sb.Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString());
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }

        public static void LogError(object message)
        {
            // Unlike Unity, errors are also collected in Engine.Errors.
            lock (Engine.Errors)
            {
                Engine.Errors.Add(message + string.Empty);
            }
            Console.WriteLine("Error: " + message);
        }

    }

    public class WaitForEndOfFrame { }

    public class WaitForSeconds
    {
        internal float m_fSeconds;

        public WaitForSeconds(float seconds) { m_fSeconds = seconds; }
    }

    public class Shader : Object
    {
        private static readonly HashSet<string> s_Keywords = new HashSet<string>();

        /// <summary>
        /// Always returns a new shader with the given name, while Unity returns null when no shader
        /// has that name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static void EnableKeyword(string keyword) { s_Keywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { s_Keywords.Remove(keyword); }
    }

    public class Material : Object
    {
        public Shader shader;

        // a missing atlas has no material: the copy is blank
        public Material(Material source)
        {
            if (source != null)
            {
                shader = source.shader;
                name = source.name;
            }
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        internal TextAsset(byte[] data) { m_Bytes = data; }

        public string text { get { return WWW.Decode(m_Bytes); } }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Plays no sound, and isPlaying stays true until Stop. In Unity it turns false when the
        /// clip ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }

        public override string Describe() { return isPlaying ? "playing " + clip.name : null; }
    }

    public class Camera : Behaviour
    {
        public float aspect = 1f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
    }

    public class BoxCollider : Behaviour
    {
    }

    public class ParticleEmitter : Behaviour
    {
    }

    public class ParticleAnimator : Behaviour
    {
        public bool autodestruct;
    }

    public class ParticleSystem : Behaviour
    {
    }

    public static class GUI
    {
        public static Color color = Color.white;

        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }
    }

    public static class GUILayout
    {
        public static void Label(string text) { }
    }
}
