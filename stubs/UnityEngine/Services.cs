// Stand-in for the Unity engine's services: Time, PlayerPrefs, Input, Screen, Application and Debug.
// The host (example/, tests/) sets the input through Host and may set the screen's size.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    /// <summary>Kept in memory, and in the JSON file named by the setting PLAYERPREFS when it is set.
    /// Thread-safe, as the profile saves from worker threads.</summary>
    public static class PlayerPrefs
    {
        static readonly object sync = new object();
        static Dictionary<string, string> data;

        static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS");

        static Dictionary<string, string> Data
        {
            get
            {
                if (data == null)
                {
                    string path = FilePath;
                    data = !string.IsNullOrEmpty(path) && File.Exists(path) && new FileInfo(path).Length > 0
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                        : new Dictionary<string, string>();
                }
                return data;
            }
        }

        static string Get(string key, string type)
        {
            lock (sync)
            {
                return Data.TryGetValue(key, out string value) && value.StartsWith(type) ? value.Substring(2) : null;
            }
        }

        static void Set(string key, string value)
        {
            lock (sync)
            {
                Data[key] = value;
            }
        }

        public static bool HasKey(string key)
        {
            lock (sync)
            {
                return Data.ContainsKey(key);
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Get(key, "i:") is string s ? int.Parse(s) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Get(key, "s:") ?? defaultValue;
        public static void SetInt(string key, int value) => Set(key, "i:" + value);
        public static void SetString(string key, string value) => Set(key, "s:" + value);

        public static void DeleteKey(string key)
        {
            lock (sync)
            {
                Data.Remove(key);
            }
        }

        public static void DeleteAll()
        {
            lock (sync)
            {
                Data.Clear();
            }
        }

        public static void Save()
        {
            lock (sync)
            {
                if (!string.IsNullOrEmpty(FilePath))
                {
                    File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
                }
            }
        }

        /// <summary>At a new launch: saved as Unity saves on quit, then read again from the file.</summary>
        internal static void Reload()
        {
            lock (sync)
            {
                Save();
                if (!string.IsNullOrEmpty(FilePath))
                {
                    data = null;
                }
            }
        }
    }

    public enum KeyCode
    {
        Escape
    }

    public struct Touch
    {
        public Vector2 position;
    }

    public static class Input
    {
        internal static readonly HashSet<string> buttonsUp = new HashSet<string>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static Touch? touch;
        internal static string controller;

        public static bool GetButtonUp(string buttonName) => buttonsUp.Contains(buttonName);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;
        public static int touchCount => touch.HasValue ? 1 : 0;
        /// <summary>
        /// The index is ignored, so the one stored touch comes back for any index, and with no
        /// touch the read throws InvalidOperationException. Unity indexes its list of current
        /// touches.
        /// </summary>
        public static Touch GetTouch(int index) => touch.Value;
        public static string[] GetJoystickNames() => controller == null ? new string[0] : new[] { controller };

        internal static void EndFrame()
        {
            buttonsUp.Clear();
            keysDown.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            axes.Clear();
            touch = null;
            controller = null;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class Application
    {
        /// <summary>
        /// Only prints the address to the console; Unity opens it.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }
}
