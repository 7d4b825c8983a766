// Stand-in for Unity's runtime services the game's scripts call: Time, Application, Screen, Debug,
// PlayerPrefs, Input, audio, Resources. Unity is not on this machine. Debug writes to standard error,
// as a player writes its log; AudioSource.Play prints the clip, in place of the sound device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public static class Time
    {
        /// <summary>The stand-in always runs at 60 frames a second.</summary>
        public static float deltaTime => 1 / 60f;
    }

    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, LinuxPlayer }

    public static class Application
    {
        public static int targetFrameRate;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
        /// <summary>Pauses only in Unity's editor; a player goes on.</summary>
        public static void Break() { }
    }

    /// <summary>
    /// Ints kept in a "key=value" file at $PLAYERPREFS_PATH, else ~/.config/unity3d/prefs; written on
    /// Save and when the player quits.
    /// </summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, int> store;

        static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_PATH")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d", "prefs");

        static Dictionary<string, int> Store => store ??= File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(line => line.Split('=')).ToDictionary(kv => kv[0], kv => int.Parse(kv[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => Store.TryGetValue(key, out var value) ? value : defaultValue;
        public static void SetInt(string key, int value) => Store[key] = value;
        public static void DeleteAll() => Store.Clear();

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllLines(FilePath, Store.Select(kv => kv.Key + "=" + kv.Value));
        }
    }

    public static class Input
    {
        /// <summary>Set by the start program in place of a touch screen.</summary>
        public static Vector3 mousePosition { get; set; }
        /// <summary>Set by the start program: whether the screen is pressed.</summary>
        public static bool pressed { get; set; }

        public static bool GetMouseButton(int button) => button == 0 && pressed;
    }

    /// <summary>A named blank placeholder for a sound.</summary>
    public sealed class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public sealed class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1;
        public float time;

        public void Play() => Console.WriteLine($"sound {clip?.name} volume {volume:0.00}");
    }

    public sealed class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        /// <summary>Reads Resources/{path}.* beside the program, as Unity reads its Resources folders.</summary>
        public static T Load<T>(string path) where T : Object
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            var found = Directory.Exists(Path.GetDirectoryName(file))
                ? Directory.GetFiles(Path.GetDirectoryName(file), Path.GetFileName(file) + ".*").FirstOrDefault() : null;
            if (found == null || typeof(T) != typeof(TextAsset)) return null;
            return (T)(Object)new TextAsset(File.ReadAllText(found)) { name = Path.GetFileName(path) };
        }
    }
}
