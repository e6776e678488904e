// Stand-in for the Unity engine: the player loop and the host's controls (not a Unity API). The host program
// and the tests drive the engine through this class: they register scenes, run frames, feed input.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Host
    {
        // Game seconds per frame (Time.deltaTime; realtimeSinceStartup advances by the same amount).
        public static float step = 0.02f;

        // Application.Quit was called (the host then stops running frames; a host that goes on clears it).
        public static bool quit;

        // Receives Application.OpenURL's address.
        public static Action<string> onOpenURL = DefaultOpenURL;

        // The object the host's touch is on (the screen has no geometry: NGUI's raycast answers with it).
        public static GameObject pointerTarget;

        static bool s_InFrame;
        static readonly List<List<Action>> s_InputFrames = new List<List<Action>>();   // [0] = next frame
        static readonly HashSet<List<Action>> s_TouchFrames = new HashSet<List<Action>>();

        static void DefaultOpenURL(string url) { Console.Out.WriteLine("OpenURL: " + url); }

        // ---- frames ----

        // One frame: queued input, the device's messages, Start, FixedUpdate, Update, Invoke timers and
        // coroutines, LateUpdate, end of frame (WaitForEndOfFrame), destroys, then a requested level load.
        public static void Frame()
        {
            if (s_InFrame) throw new InvalidOperationException("Host.Frame cannot run inside a frame");
            s_InFrame = true;
            try
            {
                Scenes.ProcessPending();          // a LoadLevel asked between frames
                Input.BeginFrame();
                if (s_InputFrames.Count > 0)
                {
                    var actions = s_InputFrames[0];
                    s_InputFrames.RemoveAt(0);
                    s_TouchFrames.Remove(actions);
                    foreach (var a in actions) a();
                }
                Time.Advance(step);
                AndroidDevice.DeliverPending();      // the device's answers (UnitySendMessage) arrive before Update
                Engine.RunStarts();
                Engine.RunUpdate("FixedUpdate");
                Engine.RunUpdate("Update");
                Scheduler.RunInvokes();
                Scheduler.ResumeCoroutines();
                Scenes.AdvanceAsync();
                Engine.RunUpdate("LateUpdate");
                Scheduler.ResumeEndOfFrame();
                Engine.RunDestroys();
                Scenes.ProcessPending();
            }
            finally { s_InFrame = false; }
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        // Runs frames until s seconds of game time have passed (at least one frame).
        public static void RunSeconds(float s)
        {
            int n = Math.Max(1, (int)Math.Ceiling(s / step - 1e-4));
            Frames(n);
        }

        // ---- scenes ----

        // description: the scene's root objects in the format of Description.cs.
        public static void RegisterScene(string name, string description) { Scenes.Register(name, description); }

        // ---- input ----

        // A tap on target: pressed during the next frame (GetMouseButtonDown(0)), released the frame after
        // (GetMouseButtonUp(0)); the mouse is at the centre of the screen and pointerTarget = target.
        // Taps queued one after another follow each other.
        public static void Touch(GameObject target)
        {
            int start = 0;
            for (int i = 0; i < s_InputFrames.Count; i++) if (s_TouchFrames.Contains(s_InputFrames[i])) start = i + 1;
            var press = InputFrame(start);
            var release = InputFrame(start + 1);
            s_TouchFrames.Add(press);
            s_TouchFrames.Add(release);
            press.Add(() =>
            {
                pointerTarget = target;
                Input.s_MousePosition = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
                Input.s_MouseDown[0] = true;
            });
            release.Add(() => Input.s_MouseUp[0] = true);
        }

        // GetKeyDown(key) is true during the next frame only.
        public static void PressKey(KeyCode key)
        {
            InputFrame(0).Add(() => Input.s_KeysDown.Add(key));
        }

        static List<Action> InputFrame(int index)
        {
            while (s_InputFrames.Count <= index) s_InputFrames.Add(new List<Action>());
            return s_InputFrames[index];
        }

        public static void SetScreen(int width, int height) { Screen.Set(width, height); }

        // Sends OnApplicationPause(paused) to the scripts, as when the app goes to the background and back.
        public static void SetPaused(bool paused) { Engine.Broadcast("OnApplicationPause", paused, true); }

        // The app goes to the background for that many seconds (no frames run; the real-time clock goes on), then comes back.
        public static void Pause(float seconds)
        {
            SetPaused(true);
            System.Threading.Thread.Sleep((int)(seconds * 1000));
            Time.s_Time += seconds;
            SetPaused(false);
        }

        // A finger swipe on the touch screen: down at from during the next frame, lifted at to the frame after.
        public static void Swipe(Vector2 from, Vector2 to)
        {
            InputFrame(0).Add(() => Input.s_Touches.Add(new Touch { position = from, phase = TouchPhase.Began }));
            InputFrame(1).Add(() => Input.s_Touches.Add(new Touch { position = to, phase = TouchPhase.Ended }));
        }
    }

    // The registered scenes and the level loads asked for (Application.LoadLevel...).
    internal static class Scenes
    {
        static readonly Dictionary<string, string> s_Descriptions = new Dictionary<string, string>();

        sealed class Load
        {
            public string name;
            public bool additive;
            public AsyncOperation op;
            public int frames;
        }

        static readonly List<Load> s_Pending = new List<Load>();   // loaded at the end of the frame
        static readonly List<Load> s_Async = new List<Load>();     // progressing

        internal static void Register(string name, string description) { s_Descriptions[name] = description ?? ""; }

        static bool Check(string name)
        {
            if (name != null && s_Descriptions.ContainsKey(name)) return true;
            Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
            return false;
        }

        internal static void Request(string name, bool additive, AsyncOperation op)
        {
            if (!Check(name)) return;
            s_Pending.Add(new Load { name = name, additive = additive, op = op });
        }

        // The operation's progress rises over three frames; then the level loads at the end of that frame.
        // An unknown level gives an operation that never completes (and an error).
        internal static AsyncOperation RequestAsync(string name, bool additive)
        {
            var op = new AsyncOperation();
            if (Check(name)) s_Async.Add(new Load { name = name, additive = additive, op = op });
            return op;
        }

        internal static void AdvanceAsync()
        {
            foreach (var l in s_Async.ToArray())
            {
                l.frames++;
                l.op.progress = Math.Min(0.9f, 0.3f * l.frames);
                if (l.frames >= 3)
                {
                    s_Async.Remove(l);
                    s_Pending.Add(l);
                }
            }
        }

        // Loads what was asked so far; a load asked while a scene is being built waits for the next turn.
        internal static void ProcessPending()
        {
            var loads = s_Pending.ToArray();
            s_Pending.Clear();
            foreach (var l in loads)
            {
                LoadNow(l.name, l.additive);
                if (l.op != null) { l.op.progress = 1f; l.op.isDone = true; }
            }
        }

        static void LoadNow(string name, bool additive)
        {
            if (!additive) Engine.DestroySceneObjects();
            Description.BuildScene(s_Descriptions[name], "scene " + name);
        }
    }
}
