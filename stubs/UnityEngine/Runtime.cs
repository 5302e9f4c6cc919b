// Stand-in for the Unity engine (UnityEngine): Debug, Time, Application, PlayerPrefs, Resources, Screen, Input, GUI and device info.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }

        // Lines are drawn in the editor's scene view only; a player draws nothing.
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        // Pauses the editor; a player ignores it.
        public static void Break()
        {
        }
    }

    public static class Time
    {
        internal static double timeValue;
        private static double unscaledTimeValue;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        public static float time
        {
            get { return (float)timeValue; }
        }

        public static float unscaledTime
        {
            get { return (float)unscaledTimeValue; }
        }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            timeValue += deltaTime;
            unscaledTimeValue += step;
        }

        internal static void ResetTime()
        {
            timeValue = 0.0;
            unscaledTimeValue = 0.0;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public static class Application
    {
        // The host sets these; the defaults keep a run on this machine self-contained.
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-persistent-data");
        /// <summary>
        /// These are settable here with fixed defaults, whereas in Unity identifier and isPlaying
        /// are read-only and come from the build and the play state.
        /// </summary>
        public static string identifier { get; set; } = "com.example.game";
        public static bool isPlaying { get; set; } = true;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Only logs the address, whereas Unity hands it to the platform to open.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        public static void DeleteAll()
        {
            values.Clear();
        }

        // Kept in memory only: there is no disk behind PlayerPrefs here.
        public static void Save()
        {
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<(Type, string), Object> loaded = new Dictionary<(Type, string), Object>();

        // The art is not here: every path loads a blank asset of the asked type, named by its path.
        public static T Load<T>(string path) where T : Object
        {
            Object asset;
            if (!loaded.TryGetValue((typeof(T), path), out asset) || asset == null)
            {
                asset = typeof(T) == typeof(GameObject) ? Engine.NewPrefab(path) : (Object)Activator.CreateInstance(typeof(T), true);
                asset.name = path;
                loaded[(typeof(T), path)] = asset;
            }
            return (T)asset;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed phone-sized defaults that the host may overwrite, whereas Unity reports the real
        /// display and has no setters for width, height or dpi.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 420f;
    }

    // Mouse state comes from the host (SetMouse); button 0 is the finger.
    public static class Input
    {
        private static bool pendingDown;
        private static bool down;
        private static bool wasDown;

        public static Vector3 mousePosition { get; private set; }

        public static void SetMouse(bool pressed, Vector3 position)
        {
            pendingDown = pressed;
            mousePosition = position;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && down;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && down && !wasDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && !down && wasDown;
        }

        internal static void BeginFrame()
        {
            wasDown = down;
            down = pendingDown;
        }

        internal static void ResetInput()
        {
            pendingDown = false;
            down = false;
            wasDown = false;
            mousePosition = Vector3.zero;
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// A fixed string that the host may overwrite, whereas Unity reports the real system and
        /// offers no setter.
        /// </summary>
        public static string operatingSystem { get; set; } = "Android OS 9 / API-28 (PPR1.180610.011/G960FXXU2CRLI)";
    }

    public static class Handheld
    {
        /// <summary>
        /// Only logs, whereas Unity makes the device vibrate.
        /// </summary>
        public static void Vibrate()
        {
            Debug.Log("Handheld.Vibrate");
        }
    }

    public static class GUI
    {
        // Where the host clicked for this frame's OnGUI pass (GUI coordinates), or null.
        internal static Vector2? pendingClick;

        public static bool Button(Rect position, string text)
        {
            if (pendingClick.HasValue && position.Contains(pendingClick.Value))
            {
                pendingClick = null;
                return true;
            }
            return false;
        }
    }
}
