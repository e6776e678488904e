// Stand-in for the Unity engine: Input (keys, mouse button 0..2, touches, mouse position). The host feeds it
// through Host.Touch / Host.PressKey; a "down"/"up" state lasts one frame, as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public sealed class Input
    {
        internal static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        internal static readonly bool[] s_MouseDown = new bool[3], s_MouseUp = new bool[3];
        internal static readonly List<Touch> s_Touches = new List<Touch>();
        internal static Vector3 s_MousePosition;

        public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }

        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && s_MouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && s_MouseUp[button]; }

        public static Vector3 mousePosition { get { return s_MousePosition; } }

        public static int touchCount { get { return s_Touches.Count; } }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_Touches.Count) throw new UnityException("Index out of bounds.");
            return s_Touches[index];
        }

        // start of a frame: one-frame states end
        internal static void BeginFrame()
        {
            s_KeysDown.Clear();
            for (int i = 0; i < 3; i++) { s_MouseDown[i] = false; s_MouseUp[i] = false; }
            s_Touches.Clear();
        }
    }

    public enum KeyCode { Escape = 27 }
}
