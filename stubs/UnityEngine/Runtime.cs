// Stand-in for the Unity engine: time, randomness, logging, Resources, layers, screen, application, PlayerPrefs
// (kept in one file between runs), audio, animation and the script attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float realtimeSinceStartup { get; internal set; }
        public static float time { get; internal set; }

        internal static void Reset()
        {
            deltaTime = time = realtimeSinceStartup = 0;
            timeScale = 1;
            fixedDeltaTime = 0.02f;
        }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) => rng = new System.Random(seed);

        public static float value => (float)(rng.Next() / (double)(int.MaxValue - 1));

        /// <summary>Both ends included.</summary>
        public static float Range(float min, float max) => Math.Min(max, min + (max - min) * value);

        /// <summary>The maximum is excluded; min when max is not above it.</summary>
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to the standard error stream here, not to a Unity console or player log.
        /// </summary>
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public static class Resources
    {
        public static Object Load(string path) => Host.assets.TryGetValue(path, out Object o) ? o : null;

        /// <summary>
        /// Does nothing here. In Unity, this starts freeing assets that nothing references any
        /// more.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    public struct LayerMask
    {
        static readonly Dictionary<string, int> builtIn = new Dictionary<string, int>
        {
            ["Default"] = 0, ["TransparentFX"] = 1, ["Ignore Raycast"] = 2, ["Water"] = 4, ["UI"] = 5
        };

        public static int NameToLayer(string name) =>
            builtIn.TryGetValue(name, out int n) || Host.layers.TryGetValue(name, out n) ? n : -1;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static int sleepTimeout { get; set; }

        /// <summary>
        /// Only the reported width and height change here; the fullscreen flag is ignored and no
        /// display is touched.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum RuntimePlatform { WindowsEditor = 7, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Fixed values here, whatever machine runs the code. Unity reports the platform actually
        /// running and true inside the editor.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
    }

    /// <summary>Kept in memory and written to one file (PLAYERPREFS_FILE, else under the user's application data)
    /// on Save and when the host quits.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();
        static string file;

        internal static void Load()
        {
            file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
            if (string.IsNullOrEmpty(file))
                file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TruckGame", "playerprefs.txt");
            values = new Dictionary<string, object>();
            if (!File.Exists(file)) return;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] p = line.Split('\t');
                if (p.Length != 3) continue;
                string key = Uri.UnescapeDataString(p[1]), v = Uri.UnescapeDataString(p[2]);
                values[key] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture)
                    : p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
            }
        }

        static PlayerPrefs() => Load();

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            File.WriteAllLines(file, values.Select(kv =>
                (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(kv.Key) + "\t" +
                Uri.EscapeDataString(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
        }

        static T Get<T>(string key, T fallback) => values.TryGetValue(key, out object v) && v is T t ? t : fallback;

        public static int GetInt(string key) => Get(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static void SetInt(string key, int value) => values[key] = value;
        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
        public static void SetFloat(string key, float value) => values[key] = value;
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public static void SetString(string key, string value) => values[key] = value ?? string.Empty;
        public static bool HasKey(string key) => values.ContainsKey(key);
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        float vol = 1;

        public bool loop { get; set; }
        public AudioClip clip { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
        public float pitch { get; set; } = 1;
        public bool mute { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Only sets a flag here; no sound plays. The flag stays true until Stop, even for a clip
        /// that does not loop, whereas Unity clears isPlaying when the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1;
    }

    public class AnimationEvent
    {
        public string functionName { get; set; }
        public float time { get; set; }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    /// <summary>
    /// Plays the first clip of its controller, looping, at speed × deltaTime a frame, and sends each clip event
    /// to the object's scripts as the play time passes it.
    /// </summary>
    public class Animator : Behaviour
    {
        float playTime;

        public float speed { get; set; } = 1;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        internal void Advance(float deltaTime)
        {
            AnimationClip clip = runtimeAnimatorController?.animationClips.FirstOrDefault();
            if (clip == null || clip.length <= 0) return;
            float from = playTime, to = playTime + speed * deltaTime;
            while (from < to)
            {
                bool wraps = to >= clip.length;
                foreach (AnimationEvent e in clip.events)
                    if (e.time >= from && (e.time < to || (wraps && e.time <= clip.length)))
                        Host.SendToObject(gameObject, e.functionName);
                if (!wraps) break;
                from = 0;
                to -= clip.length;
            }
            playTime = to;
        }
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Always returns true here, even with no clip. In Unity, Animation.Play returns false when
        /// there is no default clip to play.
        /// </summary>
        public bool Play() => isPlaying = true;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }
}
