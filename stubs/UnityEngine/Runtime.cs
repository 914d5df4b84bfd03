/*
 * Stand-in for the Unity engine: the runtime services the scripts call. Debug writes to the
 * console and raises Application.logMessageReceived; Time follows the frame loop; PlayerPrefs keeps
 * its values in a file under Application.persistentDataPath; Resources loads what the host
 * registered (prefabs) or the files of the Resources folder beside the program.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static bool Quiet;

        public static void Log(object message) { Write(LogType.Log, message); }

        public static void LogWarning(object message) { Write(LogType.Warning, message); }

        public static void LogError(object message) { Write(LogType.Error, message); }

        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }

        private static void Write(LogType type, object message)
        {
            var text = message == null ? "Null" : message.ToString();
            if (!Quiet)
                Console.Error.WriteLine("[" + type + "] " + text);
            Application.Raise(text, type == LogType.Exception ? text : Environment.StackTrace, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static bool runInBackground { get; set; }

        public static bool isMobilePlatform { get { return false; } }

        /// <summary>
        /// A settable field fixed under the local application data folder, where Unity's
        /// persistentDataPath is a read-only property chosen by the platform.
        /// </summary>
        public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RenleRa");

        /// <summary>
        /// Only sets a flag on Engine, where Unity closes the player.
        /// </summary>
        public static void Quit() { Engine.QuitRequested = true; }

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            var handler = logMessageReceived;
            if (handler != null)
                handler(condition, stackTrace, type);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        /// <summary>
        /// Gives the same frame-loop time as time, where Unity's realtimeSinceStartup counts real
        /// seconds and ignores timeScale.
        /// </summary>
        public static float realtimeSinceStartup { get { return time; } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        /// <summary>
        /// Takes dt as given and never applies timeScale, where Unity scales deltaTime and time by
        /// timeScale.
        /// </summary>
        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += dt;
            frameCount++;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Plain fields fixed at 1920 by 1080 that anyone can set, where Unity's are read-only and
        /// follow the window.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;

        private static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (System.IO.File.Exists(File))
                        foreach (var line in System.IO.File.ReadAllLines(File, Encoding.UTF8))
                        {
                            var tab = line.IndexOf('\t');
                            if (tab > 0)
                                values[line.Substring(0, tab)] = line.Substring(tab + 1).Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");
                        }
                }
                return values;
            }
        }

        /// <summary>
        /// Forgets what was read, so the next call reads the file again.
        /// </summary>
        public static void Reload() { values = null; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key) { Values.Remove(key); Save(); }

        public static void DeleteAll() { Values.Clear(); Save(); }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return int.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            float value;
            return float.TryParse(GetString(key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        /// <summary>
        /// Every Set and Delete writes the whole file at once, where Unity keeps changes in memory
        /// until Save or quit.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }

        public static void SetInt(string key, int value) { SetString(key, value.ToString(CultureInfo.InvariantCulture)); }

        public static void SetFloat(string key, float value) { SetString(key, value.ToString("R", CultureInfo.InvariantCulture)); }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllLines(File, Values.Select(kv => kv.Key + "\t" +
                kv.Value.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\t", "\\t")), new UTF8Encoding(false));
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Assets that the host made in place of the project's asset files, such as prefabs.
        /// </summary>
        public static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();

        public static string Folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");

        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            Object asset;
            if (Assets.TryGetValue(path, out asset))
                return type.IsInstanceOfType(asset) ? asset : null;
            var key = type.Name + ":" + path;
            if (loaded.TryGetValue(key, out asset))
                return asset;
            var folder = Path.GetDirectoryName(Path.Combine(Folder, path));
            var file = Directory.Exists(folder)
                ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault(f => Fits(f, type))
                : null;
            if (file == null)
                return null;
            asset = Read(file, type);
            asset.name = Path.GetFileName(path);
            loaded[key] = asset;
            return asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var folder = Path.Combine(Folder, path);
            if (!Directory.Exists(folder))
                return new T[0];
            return Directory.GetFiles(folder).Where(f => Fits(f, typeof(T)))
                .Select(f => Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(f)))).Where(a => a != null).ToArray();
        }

        private static readonly string[] textFiles = { ".txt", ".xml", ".json", ".csv", ".bytes", ".html", ".yaml" };
        private static readonly string[] images = { ".png", ".jpg" };
        private static readonly string[] sounds = { ".ogg", ".wav", ".mp3" };
        private static readonly string[] fonts = { ".ttf", ".otf" };

        private static bool Fits(string file, Type type)
        {
            var ext = Path.GetExtension(file).ToLowerInvariant();
            if (type == typeof(TextAsset)) return textFiles.Contains(ext);
            if (typeof(Texture).IsAssignableFrom(type)) return images.Contains(ext);
            if (type == typeof(AudioClip)) return sounds.Contains(ext);
            if (type == typeof(Font)) return fonts.Contains(ext);
            return type == typeof(Object) && (textFiles.Concat(images).Concat(sounds).Concat(fonts)).Contains(ext);
        }

        private static Object Read(string file, Type type)
        {
            var ext = Path.GetExtension(file).ToLowerInvariant();
            if (images.Contains(ext))
                return Texture2D.FromFile(file);
            // Sound and font files give an empty AudioClip or Font and their contents are never
            // read, unlike Unity, which decodes them.
            if (sounds.Contains(ext))
                return new AudioClip();
            if (fonts.Contains(ext))
                return new Font();
            return new TextAsset(File.ReadAllBytes(file));
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public byte[] bytes { get; private set; }

        public string text { get { return new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF'); } }
    }

    public static class LayerMask
    {
        /// <summary>
        /// Only the built-in layer names are known, so a layer a project adds gives -1 here.
        /// </summary>
        private static readonly List<string> layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public static int NameToLayer(string layerName) { return layers.IndexOf(layerName); }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }

        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }

        public static float value { get { return (float)random.NextDouble(); } }
    }
}
