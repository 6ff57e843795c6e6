// Stand-in for the engine's device values (Application, Screen, SystemInfo, Input), Debug and PlayerPrefs; the host sets the values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        static string s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "engine-standin-data");

        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(s_PersistentDataPath); return s_PersistentDataPath; }
            set { s_PersistentDataPath = value; }
        }
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string version { get; set; } = "1.0";
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Only prints the address here; Unity opens it with the device's browser or handler.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        static int s_Width = 1080, s_Height = 1920;

        /// <summary>
        /// Settable here, with the assignment passed to Engine.ScreenChange; in Unity, Screen.width
        /// and Screen.height are read-only.
        /// </summary>
        public static int width { get { return s_Width; } set { Engine.ScreenChange(() => s_Width = value); } }
        public static int height { get { return s_Height; } set { Engine.ScreenChange(() => s_Height = value); } }
        public static float dpi { get; set; } = 420;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SystemInfo
    {
        public static string deviceModel { get; set; } = "Stand-in phone";
        public static string operatingSystem { get; set; } = "Android OS (stand-in)";
        public static bool supportsGyroscope { get; set; } = true;
        public static bool supportsAccelerometer { get; set; } = true;
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude { get; set; } = Quaternion.identity;
    }

    // The host sets the phone's state: Input.acceleration = v; Input.gyro.attitude = q; Input.SetTouches(t0, t1, ...).
    public static class Input
    {
        static Touch[] s_Touches = new Touch[0];

        public static Vector3 acceleration { get; set; } = new Vector3(0, 0, -1);
        public static Gyroscope gyro { get; } = new Gyroscope();
        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static void SetTouches(params Touch[] touches) { s_Touches = (Touch[])(touches ?? new Touch[0]).Clone(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message == null ? "Null" : message.ToString()); }
        public static void LogError(object message) { Log("Error: " + message); }
        public static void LogException(Exception exception) { Log("Exception: " + exception); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Values;
        static string s_Path;

        static Dictionary<string, string> Values
        {
            get
            {
                var path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_Values == null || s_Path != path)
                {
                    s_Path = path;
                    s_Values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
                }
                return s_Values;
            }
        }

        static string Get(string key, char type)
        {
            return Values.TryGetValue(key, out var v) && v.Length > 0 && v[0] == type ? v.Substring(1) : null;
        }

        public static int GetInt(string key, int defaultValue) { var v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v); }
        public static void SetInt(string key, int value) { Values[key] = "i" + value; }
        public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }
        public static void SetString(string key, string value) { Values[key] = "s" + value; }
        public static void DeleteKey(string key) { Values.Remove(key); }
        /// <summary>
        /// Only this call writes the JSON file here; Unity also writes PlayerPrefs to disk when the
        /// application quits.
        /// </summary>
        public static void Save() { var values = Values; File.WriteAllText(s_Path, JsonSerializer.Serialize(values)); }
    }
}
