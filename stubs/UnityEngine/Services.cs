// Stand-in for the Unity engine's static services: random numbers, maths, logging, frame time,
// player preferences (kept in a file so they survive a restart), application paths, screen,
// input device state and resources. Nothing is drawn and no device is read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random sm_random = new System.Random();

        public static void InitState(int seed)
        {
            sm_random = new System.Random(seed);
        }

        /// <summary>The maximum is excluded; min == max gives min.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive <= minInclusive ? minInclusive : sm_random.Next(minInclusive, maxExclusive);
        }

        /// <summary>Both ends are included.</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (float)sm_random.NextDouble() * (maxInclusive - minInclusive);
        }
    }

    public static class Mathf
    {
        public static int Min(int a, int b)
        {
            return Math.Min(a, b);
        }

        public static int Max(int a, int b)
        {
            return Math.Max(a, b);
        }
    }

    /// <summary>
    /// Messages go to the process's standard error, each prefixed with its level, instead of
    /// Unity's console and log file; setting sm_quiet drops them all.
    /// </summary>
    public static class Debug
    {
        public static bool sm_quiet;

        public static void Log(object message)
        {
            Write("", message);
        }

        public static void LogWarning(object message)
        {
            Write("warning: ", message);
        }

        public static void LogError(object message)
        {
            Write("error: ", message);
        }

        private static void Write(string level, object message)
        {
            if (!sm_quiet)
            {
                Console.Error.WriteLine(level + message);
            }
        }
    }

    /// <summary>
    /// A fixed step of one thirtieth of a second for every frame, where Unity measures the time the
    /// last frame really took.
    /// </summary>
    public static class Time
    {
        public static float deltaTime = 1f / 30f;
    }

    /// <summary>
    /// A fixed 1920 by 1080 screen, where Unity reports the actual window size.
    /// </summary>
    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
    }

    public static class Application
    {
        public static string streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Lopital");
        public static bool runInBackground;
    }

    /// <summary>
    /// Preferences kept in persistentDataPath/PlayerPrefs.xml: read at first use, written by Save.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> sm_values;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.xml"); } }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (sm_values == null)
                {
                    sm_values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (XElement e in XDocument.Load(FilePath).Root.Elements())
                        {
                            sm_values[(string)e.Attribute("key")] = e.Value;
                        }
                    }
                }
                return sm_values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : 0;
        }

        public static float GetFloat(string key)
        {
            return Values.TryGetValue(key, out string v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : 0f;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString();
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
        }

        public static void Save()
        {
            XElement root = new XElement("PlayerPrefs");
            foreach (KeyValuePair<string, string> pair in Values)
            {
                root.Add(new XElement("pref", new XAttribute("key", pair.Key), pair.Value));
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            new XDocument(root).Save(FilePath);
        }

        /// <summary>Forgets what was read, so the next call reads the file again (a restart).</summary>
        public static void Reload()
        {
            sm_values = null;
        }
    }

    public class Texture : Object
    {
    }

    public static class Resources
    {
        /// <summary>No asset is bundled with the stand-in: every load finds nothing.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            return null;
        }

        /// <summary>
        /// Does nothing here, where Unity frees the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }
    }
}
