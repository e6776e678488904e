// Stand-in for the Unity engine: Application (scenes, quit, OpenURL), AsyncOperation, Time and Screen. Scene
// loading itself is in Scenes (Host.cs); time is advanced by Host.Frame.

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public sealed class Application
    {
        public static bool isPlaying { get { return true; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static int targetFrameRate { get; set; }

        // ---- levels (see Scenes in Host.cs) ----

        public static void LoadLevel(string name) { Scenes.Request(name, false, null); }
        public static void LoadLevelAdditive(string name) { Scenes.Request(name, true, null); }
        public static AsyncOperation LoadLevelAsync(string name) { return Scenes.RequestAsync(name, false); }

        // ---- the host's part ----

        public static void OpenURL(string url)
        {
            var h = Host.onOpenURL;
            if (h != null) h(url);
        }

        public static void Quit() { Engine.Quit(); }
    }

    public class YieldInstruction { }

    // Returned by LoadLevelAsync (and Resources.UnloadUnusedAssets). progress reaches 1 when isDone.
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public sealed class Time
    {
        // kept in double so that many fixed steps add up without drift
        internal static double s_Time;
        internal static float s_DeltaTime;
        internal static int s_FrameCount;

        public static float time { get { return (float)s_Time; } }
        public static float deltaTime { get { return s_DeltaTime; } }
        public static float fixedDeltaTime { get { return 0.02f; } }
        public static float realtimeSinceStartup { get { return (float)s_Time; } }
        public static int frameCount { get { return s_FrameCount; } }

        internal static void Advance(float step)
        {
            s_FrameCount++;
            s_DeltaTime = step;
            s_Time += step;
        }

        // game time has reached t (a small tolerance absorbs float rounding of the fixed steps)
        internal static bool Reached(double t) { return s_Time >= t - 1e-5; }
    }

    public enum ScreenOrientation { Portrait = 1, LandscapeLeft = 3, LandscapeRight = 4 }

    public sealed class Screen
    {
        internal static int s_Width = 1136, s_Height = 640;
        static ScreenOrientation s_Orientation = ScreenOrientation.LandscapeLeft;

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        public static ScreenOrientation orientation { get { return s_Orientation; } }

        internal static void Set(int w, int h)
        {
            s_Width = w;
            s_Height = h;
            s_Orientation = w >= h ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
        }
    }
}
