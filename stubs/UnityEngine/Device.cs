// Stand-in for the Unity engine (UnityEngine), not the engine: time, input, screen, files and the
// web as src/ and example/ call them. Settings: WWW_ROOT is the folder that serves as the web;
// PERSISTENT_DATA_PATH is Application.persistentDataPath, where PlayerPrefs keeps its file.
// The devices print one line each as they act (open:, screenshot:, quit).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1f;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { X = 120 }

    public struct Touch
    {
        public int fingerId;
        public TouchPhase phase;
        public Vector2 position;
    }

    /// <summary>Holds what the host sets for the current frame.</summary>
    public static class Input
    {
        internal static bool mouseHeld, mouseUp;
        internal static KeyCode? keyDown;

        public static Touch[] touches { get; internal set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static Vector3 mousePosition { get; internal set; }

        public static Touch GetTouch(int index) => touches[index];
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
        public static bool GetKeyDown(KeyCode key) => keyDown == key;
    }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Application
    {
        public static int targetFrameRate = 60;

        public static string persistentDataPath => Directory.CreateDirectory(Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game")).FullName;

        public static void OpenURL(string url) => Console.WriteLine("open: " + url);
        public static void CaptureScreenshot(string filename) => Console.WriteLine("screenshot: " + filename);

        public static void Quit()
        {
            Console.WriteLine("quit");
            Environment.Exit(0);
        }
    }

    public static class Resources
    {
        /// <summary>An AudioClip called path when a file of that name is in Resources/ beside the program, else null.</summary>
        public static Object Load(string path)
        {
            var folder = Path.Combine(AppContext.BaseDirectory, "Resources");
            return Directory.Exists(folder) && Directory.GetFiles(folder, path + ".*").Length > 0 ? new AudioClip { name = path } : null;
        }
    }

    /// <summary>Keeps its keys in one file under persistentDataPath, written on every set or delete.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> keys;
        static string FileName => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string> Keys => keys ??= File.Exists(FileName)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FileName))
            : new Dictionary<string, string>();

        public static int GetInt(string key, int defaultValue) => Keys.TryGetValue(key, out var value) ? int.Parse(value) : defaultValue;
        public static void SetInt(string key, int value) => SetString(key, value.ToString());
        public static string GetString(string key, string defaultValue) => Keys.TryGetValue(key, out var value) ? value : defaultValue;

        public static void SetString(string key, string value)
        {
            Keys[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            Keys.Remove(key);
            Save();
        }

        static void Save() => File.WriteAllText(FileName, JsonSerializer.Serialize(keys));
    }

    /// <summary>
    /// Reads WWW_ROOT/PATH for https://HOST/PATH?QUERY at once; when WWW_ROOT is unset or the file is
    /// missing, error is set as for a failed download.
    /// </summary>
    public class WWW : IDisposable
    {
        public string error;
        public byte[] bytes;

        public WWW(string url)
        {
            var root = Environment.GetEnvironmentVariable("WWW_ROOT");
            var file = root == null ? null : Path.Combine(root, Uri.UnescapeDataString(new Uri(url).AbsolutePath.TrimStart('/')));
            if (file != null && File.Exists(file)) bytes = File.ReadAllBytes(file);
            else error = "Couldn't resolve host";
        }

        public string text => bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes);

        public void Dispose() { }
    }
}
