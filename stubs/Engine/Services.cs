// Stand-in for the Unity engine's static services: Time, Application, Debug, Gizmos, Input, KeyCode,
// PlayerPrefs (kept in a file), QualitySettings, SystemInfo and LayerMask, as Unity documents them.
// Input is fed by the host (SetAxis, PressKey) in place of a keyboard.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event Action<string> urlOpened;

        public static bool isPlaying { get; set; } = true;
        public static bool isEditor => false;
        public static int targetFrameRate { get; set; } = -1;
        public static string dataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Data");
        public static int loadedLevel { get; internal set; } = -1;

        public static void LoadLevel(int index) => EngineHost.QueueLoad(index, null, index.ToString());
        public static void LoadLevel(string name) => EngineHost.QueueLoad(EngineHost.SceneIndex(name), null, name);
        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            var op = new AsyncOperation();
            return EngineHost.QueueLoad(EngineHost.SceneIndex(name), op, name) ? op : null;
        }

        /// <summary>
        /// Unlike Unity, which opens the URL in the system's browser, this stub only prints it to
        /// the console and raises urlOpened.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("Opening URL: " + url);
            urlOpened?.Invoke(url);
        }

        public static void Quit()
        {
            PlayerPrefs.Save();
            EngineHost.quitRequested = true;
        }

        // No screen is rendered here: the screenshot is a blank placeholder image.
        public static void CaptureScreenshot(string filename, int superSize = 1)
        {
            var tex = new Texture2D(16 * Math.Max(1, superSize), 9 * Math.Max(1, superSize));
            File.WriteAllBytes(filename, tex.EncodeToPNG());
        }

        /// <summary>
        /// Every message reaches logMessageReceived with an empty stack trace, unlike Unity, which
        /// passes the stack trace of the call.
        /// </summary>
        internal static void Log(string message, LogType type)
        {
            Console.WriteLine(message);
            logMessageReceived?.Invoke(message, "", type);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Application.Log(message?.ToString(), LogType.Log);
        public static void LogError(object message) => Application.Log(message?.ToString(), LogType.Error);
        public static void LogException(Exception e) => Application.Log(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace, LogType.Exception);
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    // Gizmos are editor drawings: nothing is drawn here.
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32 }

    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>
        /// An axis never set gives 0 here, unlike Unity, which throws an ArgumentException for an
        /// axis that the Input Manager does not define.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        // Fed by the host: an axis holds its value, a key is down for the next frame.
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        public static void PressKey(KeyCode key) => down.Add(key);

        internal static void EndFrame() => down.Clear();
        internal static void Reset() { axes.Clear(); down.Clear(); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".program", "playerprefs.txt");

        // Where the settings are kept; setting it reads that file.
        public static string path
        {
            get => file;
            set { file = value; values = null; }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(file))
                    foreach (string line in File.ReadAllLines(file))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
                    }
                return values;
            }
        }

        static readonly CultureInfo inv = CultureInfo.InvariantCulture;
        public static void SetInt(string key, int value) => Values[key] = value.ToString(inv);
        public static void SetFloat(string key, float value) => Values[key] = value.ToString("R", inv);
        /// <summary>
        /// Line breaks in the value become spaces here, so a string read back can differ from the
        /// one stored; Unity keeps the string as given.
        /// </summary>
        public static void SetString(string key, string value) => Values[key] = value.Replace("\n", " ");
        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out string s) && int.TryParse(s, NumberStyles.Integer, inv, out int v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) =>
            Values.TryGetValue(key, out string s) && float.TryParse(s, NumberStyles.Float, inv, out float v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string s) ? s : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            File.WriteAllLines(file, Values.Select(kv => kv.Key + "\t" + kv.Value));
        }
    }

    public static class QualitySettings
    {
        static int level = 3;
        /// <summary>
        /// These six names are fixed, unlike Unity, which takes the quality levels from the
        /// project's settings.
        /// </summary>
        public static string[] names => new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        public static int GetQualityLevel() => level;
        /// <summary>
        /// applyExpensiveChanges is ignored, and the level is only stored: no rendering setting
        /// changes, as it would in Unity.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = Mathf.Clamp(index, 0, names.Length - 1);
    }

    public static class SystemInfo
    {
        // No device is read here: the stand-in reports a desktop's memory, in megabytes.
        public static int systemMemorySize => 8192;
    }

    public struct LayerMask
    {
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "LevelGeometry", "PickupObject" };
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(layers, layerName);
    }
}
