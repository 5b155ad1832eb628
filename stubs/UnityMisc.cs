// Stand-in for the Unity engine (UnityEngine): Debug, Application, PlayerPrefs, Screen, Cursor, Camera and Input.
// It renders nothing and plays no sound.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }
    }

    public static class Application
    {
        /// <summary>
        /// Unity uses a fixed folder for each platform. Here the path comes from
        /// UNITY_PERSISTENT_DATA_PATH or a saves folder under the working directory, and the folder
        /// is created on every read.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p))
                    p = Path.Combine(Directory.GetCurrentDirectory(), "saves");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL: " + url); }
    }

    // kept in PlayerPrefs.txt under persistentDataPath, one "key<TAB>type<TAB>value" a line
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values = new Dictionary<string, object>();
        static string s_File;

        static Dictionary<string, object> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
                if (file != s_File)
                {
                    s_File = file;
                    s_Values.Clear();
                    if (File.Exists(file))
                        foreach (string line in File.ReadAllLines(file))
                        {
                            string[] p = line.Split('\t');
                            if (p.Length != 3)
                                continue;
                            string v = Unescape(p[2]);
                            s_Values[Unescape(p[0])] = p[1] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : p[1] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                        }
                }
                return s_Values;
            }
        }

        internal static void Forget() { s_File = null; }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        static string Unescape(string s)
        {
            var b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    c = s[++i];
                    c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
                }
                b.Append(c);
            }
            return b.ToString();
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            // Every Set rewrites the whole file at once, whereas Unity keeps changes in memory
            // until Save is called or the application quits.
            Save();
        }

        static T Get<T>(string key, T defaultValue) { return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void Save()
        {
            var b = new StringBuilder();
            foreach (KeyValuePair<string, object> p in Values)
            {
                string type = p.Value is int ? "i" : p.Value is float ? "f" : "s";
                b.Append(Escape(p.Key)).Append('\t').Append(type).Append('\t').Append(Escape(Convert.ToString(p.Value, CultureInfo.InvariantCulture))).Append('\n');
            }
            File.WriteAllText(s_File, b.ToString());
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1280 by 720 in this stub, while Unity reports the real screen or
        /// window size.
        /// </summary>
        public static int width { get; } = 1280;
        public static int height { get; } = 720;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Host.s_Objects)
                    if (!go.m_Destroyed && go.tag == "MainCamera" && go.isLive && go.activeInHierarchy)
                    {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null && c.enabled)
                            return c;
                    }
                return null;
            }
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        LeftShift = 304
    }

    // set by the host between frames; Down/Up states last one frame
    public static class Input
    {
        static List<Touch> s_Touches = new List<Touch>();
        static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_KeysDown = new HashSet<KeyCode>(), s_KeysUp = new HashSet<KeyCode>();
        static bool[] s_Buttons = new bool[3], s_ButtonsDown = new bool[3], s_ButtonsUp = new bool[3];

        public static Touch[] touches { get { return s_Touches.ToArray(); } }
        public static int touchCount { get { return s_Touches.Count; } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }
        public static Vector3 mousePosition { get; private set; }

        public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_KeysUp.Contains(key); }
        public static bool GetMouseButton(int button) { return s_Buttons[button]; }
        public static bool GetMouseButtonDown(int button) { return s_ButtonsDown[button]; }
        public static bool GetMouseButtonUp(int button) { return s_ButtonsUp[button]; }
        // a phone has no mouse axes
        public static float GetAxis(string axisName) { return 0f; }

        public static void SetTouch(int fingerId, TouchPhase phase, Vector2 position)
        {
            var t = new Touch { fingerId = fingerId, phase = phase, position = position };
            int i = s_Touches.FindIndex(x => x.fingerId == fingerId);
            if (i < 0)
                s_Touches.Add(t);
            else
                s_Touches[i] = t;
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down == s_Keys.Contains(key))
                return;
            if (down)
                s_Keys.Add(key);
            else
                s_Keys.Remove(key);
            (down ? s_KeysDown : s_KeysUp).Add(key);
        }

        public static void SetMouseButton(int button, bool down)
        {
            if (s_Buttons[button] == down)
                return;
            s_Buttons[button] = down;
            (down ? s_ButtonsDown : s_ButtonsUp)[button] = true;
        }

        public static void SetMousePosition(Vector3 pos) { mousePosition = pos; }

        internal static void EndFrame()
        {
            s_Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < s_Touches.Count; i++)
            {
                Touch t = s_Touches[i];
                t.phase = TouchPhase.Stationary;
                s_Touches[i] = t;
            }
            s_KeysDown.Clear();
            s_KeysUp.Clear();
            Array.Clear(s_ButtonsDown);
            Array.Clear(s_ButtonsUp);
        }

        internal static void Clear()
        {
            EndFrame();
            s_Touches.Clear();
            s_Keys.Clear();
            Array.Clear(s_Buttons);
            mousePosition = Vector3.zero;
        }
    }
}
