// Stand-in for the Unity engine: Input (keys, mouse button 0..2, touches, mouse position). The host feeds it
// through Host.Touch / Host.PressKey; a "down"/"up" state lasts one frame, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public sealed class Input
    {
        internal static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_KeysHeld = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>();
        internal static readonly bool[] s_MouseDown = new bool[3], s_MouseHeld = new bool[3], s_MouseUp = new bool[3];
        internal static readonly List<Touch> s_Touches = new List<Touch>();
        internal static Vector3 s_MousePosition;
        internal static string s_InputString = "";

        public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }
        public static bool GetKey(KeyCode key) { return s_KeysHeld.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_KeysUp.Contains(key); }
        public static bool GetKeyDown(string name) { return GetKeyDown(ParseKey(name)); }
        public static bool GetKey(string name) { return GetKey(ParseKey(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(ParseKey(name)); }

        static KeyCode ParseKey(string name)
        {
            KeyCode k;
            if (name != null && Enum.TryParse(name.Replace(" ", ""), true, out k)) return k;
            return KeyCode.None;
        }

        public static bool anyKey { get { return s_KeysHeld.Count > 0 || s_MouseHeld[0] || s_MouseHeld[1] || s_MouseHeld[2]; } }
        public static bool anyKeyDown { get { return s_KeysDown.Count > 0 || s_MouseDown[0] || s_MouseDown[1] || s_MouseDown[2]; } }

        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && s_MouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && s_MouseUp[button]; }
        public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && s_MouseHeld[button]; }

        public static Vector3 mousePosition { get { return s_MousePosition; } }
        public static bool mousePresent { get { return true; } }
        public static bool touchSupported { get { return false; } }
        public static bool multiTouchEnabled { get; set; }
        public static string inputString { get { return s_InputString; } }
        public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }

        public static int touchCount { get { return s_Touches.Count; } }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_Touches.Count) throw new UnityException("Index out of bounds.");
            return s_Touches[index];
        }

        public static Touch[] touches { get { return s_Touches.ToArray(); } }

        public static float GetAxis(string axisName) { return 0f; }
        public static float GetAxisRaw(string axisName) { return 0f; }
        public static bool GetButton(string buttonName) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool GetButtonUp(string buttonName) { return false; }

        // start of a frame: one-frame states end
        internal static void BeginFrame()
        {
            var released = new List<KeyCode>(s_KeysDown);     // a pressed key is released the next frame
            s_KeysDown.Clear();
            s_KeysUp.Clear();
            foreach (var k in released) { s_KeysHeld.Remove(k); s_KeysUp.Add(k); }
            for (int i = 0; i < 3; i++) { s_MouseDown[i] = false; s_MouseUp[i] = false; }
            s_Touches.Clear();
            s_InputString = "";
        }

        internal static void Reset()
        {
            s_KeysDown.Clear();
            s_KeysHeld.Clear();
            s_KeysUp.Clear();
            for (int i = 0; i < 3; i++) { s_MouseDown[i] = s_MouseHeld[i] = s_MouseUp[i] = false; }
            s_Touches.Clear();
            s_MousePosition = Vector3.zero;
            s_InputString = "";
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39,
        LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55,
        Alpha8 = 56, Alpha9 = 57, Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63,
        At = 64, LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108,
        M = 109, N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120,
        Y = 121, Z = 122, Delete = 127,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262,
        Keypad7 = 263, Keypad8 = 264, Keypad9 = 265, KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268,
        KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279,
        PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291,
        F11 = 292, F12 = 293,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329
    }
}
