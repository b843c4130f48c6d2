// Stand-in for Unity's static services and device inputs (engine stub).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine;

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    public static void LogError(object message) => Console.WriteLine("Error: " + message);
}

public static class Time
{
    public static float time, deltaTime, unscaledDeltaTime;
}

public enum SystemLanguage
{
    English, French, German, Italian, Portuguese, Spanish, Unknown
}

public static class Application
{
    /// <summary>
    /// Both values are fixed fields here; Unity reports the build's version and the device language
    /// as read-only values.
    /// </summary>
    public static string version = "1.0.0";
    public static SystemLanguage systemLanguage = SystemLanguage.Spanish;
    public static string persistentDataPath => PlayerPrefs.Folder;

    public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

    public static void Quit()
    {
        Debug.Log("Application.Quit");
        Host.QuitRequested = true;
    }
}

public static class PlayerPrefs
{
    static string _folder = Directory.GetCurrentDirectory();
    static Dictionary<string, object> _values;

    public static string Folder { get => _folder; set { _folder = value; _values = null; } }

    static string FilePath => Path.Combine(_folder, "prefs.json");

    static Dictionary<string, object> Values => _values ??= File.Exists(FilePath)
        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
        : new();

    static void SetValue(string key, object value)
    {
        Values[key] = value;
        // Every set writes the file at once; Unity keeps changes in memory until Save or quit.
        Save();
    }

    public static void Save()
    {
        Directory.CreateDirectory(_folder);
        File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
    }

    public static void SetString(string key, string value) => SetValue(key, value);
    public static void SetInt(string key, int value) => SetValue(key, value);
    public static void SetFloat(string key, float value) => SetValue(key, value);

    public static string GetString(string key, string defaultValue = "") =>
        Values.TryGetValue(key, out var value) && value is string text ? text : defaultValue;

    public static int GetInt(string key, int defaultValue = 0) =>
        Values.TryGetValue(key, out var value) && !(value is string) ? Convert.ToInt32(value) : defaultValue;

    public static float GetFloat(string key, float defaultValue = 0) =>
        Values.TryGetValue(key, out var value) && !(value is string) ? Convert.ToSingle(value) : defaultValue;

    public static bool HasKey(string key) => Values.ContainsKey(key);

    public static void DeleteKey(string key)
    {
        if (Values.Remove(key)) Save();
    }

    public static void DeleteAll()
    {
        Values.Clear();
        Save();
    }
}

public static class Resources
{
    public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

    /// <summary>
    /// Only .json, .xml or .txt files load, always as a TextAsset, so asking for any other type
    /// gives null; Unity can load every asset type.
    /// </summary>
    public static Object Load(string path, Type systemTypeInstance)
    {
        foreach (var extension in new[] { ".json", ".xml", ".txt" })
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
            if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
        }
        return null;
    }
}

public enum LocationServiceStatus
{
    Stopped, Initializing, Running, Failed
}

public struct LocationInfo
{
    public float latitude, longitude, altitude, horizontalAccuracy, verticalAccuracy;
    public double timestamp;
}

public class LocationService
{
    bool _started;
    public bool isEnabledByUser = true;
    public LocationInfo lastData;

    public LocationServiceStatus status =>
        lastData.timestamp > 0 ? LocationServiceStatus.Running
        : _started ? LocationServiceStatus.Initializing
        : LocationServiceStatus.Stopped;

    public void Start(float desiredAccuracyInMeters = 10, float updateDistanceInMeters = 10) => _started = true;
    public void Stop() => _started = false;
}

public class Compass
{
    public bool supported = true;
    bool _enabled;
    public bool enabled { get => _enabled && supported; set => _enabled = value; }
    public float trueHeading;
}

public class Gyroscope
{
    public bool enabled = true;
}

public static class Input
{
    public static LocationService location = new();
    public static Compass compass = new();
    public static Gyroscope gyro = new();
}

public static class SystemInfo
{
    public static bool supportsGyroscope = true;
    public static string deviceUniqueIdentifier = "device-0001";
}

public static class Screen
{
    public static int width = 1080, height = 1920, sleepTimeout;
}

public static class SleepTimeout
{
    public const int NeverSleep = -1, SystemSetting = -2;
}

public enum TextAnchor
{
    UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
}

public class GUIStyleState
{
    public Color textColor;
}

public class GUIStyle
{
    public TextAnchor alignment;
    public int fontSize;
    public GUIStyleState normal = new();
}

public static class GUI
{
    public static List<string> Labels = new();
    public static void Label(Rect position, string text, GUIStyle style = null) => Labels.Add(text);
}
