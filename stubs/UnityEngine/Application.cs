// Stand-in for the Unity engine: Application (scenes, quit, OpenURL, log callback), AsyncOperation, Time and
// Screen. Scene loading itself is in Scenes (Host.cs); time is advanced by Host.Frame.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
        Android = 11, LinuxPlayer = 13, WebGLPlayer = 17
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public sealed class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return Host.platform == RuntimePlatform.Android || Host.platform == RuntimePlatform.IPhonePlayer; } }
        public static RuntimePlatform platform { get { return Host.platform; } }
        public static NetworkReachability internetReachability { get { return Host.internetReachability; } }
        public static int targetFrameRate { get; set; }
        public static bool runInBackground { get; set; }
        public static string version { get { return "1.0"; } }
        public static string unityVersion { get { return "4.6.9f1"; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        public static string persistentDataPath
        {
            get
            {
                var p = Host.persistentDataPath;
                if (!Directory.Exists(p)) Directory.CreateDirectory(p);
                return p;
            }
        }

        public static string temporaryCachePath { get { return persistentDataPath; } }
        public static string dataPath { get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

        // ---- levels (see Scenes in Host.cs) ----

        public static string loadedLevelName { get { return Scenes.loadedLevelName; } }
        public static int loadedLevel { get { return Scenes.loadedLevel; } }
        public static int levelCount { get { return Scenes.Count; } }
        public static bool isLoadingLevel { get { return Scenes.IsLoading; } }

        public static void LoadLevel(string name) { Scenes.Request(name, false, null); }
        public static void LoadLevel(int index) { Scenes.Request(Scenes.NameOf(index), false, null); }
        public static void LoadLevelAdditive(string name) { Scenes.Request(name, true, null); }
        public static void LoadLevelAdditive(int index) { Scenes.Request(Scenes.NameOf(index), true, null); }
        public static AsyncOperation LoadLevelAsync(string name) { return Scenes.RequestAsync(name, false); }
        public static AsyncOperation LoadLevelAsync(int index) { return Scenes.RequestAsync(Scenes.NameOf(index), false); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Scenes.RequestAsync(name, true); }

        // ---- the host's part ----

        public static void OpenURL(string url)
        {
            var h = Host.onOpenURL;
            if (h != null) h(url);
        }

        public static void Quit() { Engine.Quit(); }

        static LogCallback s_LogCallback;

        public static void RegisterLogCallback(LogCallback handler) { s_LogCallback = handler; }
        public static void RegisterLogCallbackThreaded(LogCallback handler) { s_LogCallback = handler; }

        internal static bool HasLogCallback { get { return s_LogCallback != null; } }

        internal static void CallLogCallback(string condition, string stackTrace, LogType type)
        {
            var cb = s_LogCallback;
            if (cb == null) return;
            try { cb(condition, stackTrace, type); } catch { }
        }
    }

    public enum SystemLanguage { Chinese = 6, English = 10, Unknown = 42 }

    public class YieldInstruction { }

    // Returned by LoadLevelAsync (and Resources.UnloadUnusedAssets). progress reaches 1 when isDone.
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; }
        public AsyncOperation() { allowSceneActivation = true; }
    }

    public sealed class Time
    {
        // kept in double so that many fixed steps add up without drift
        internal static double s_Time, s_UnscaledTime, s_Realtime, s_LevelLoadTime;
        internal static float s_DeltaTime, s_UnscaledDeltaTime;
        internal static float s_TimeScale = 1f, s_FixedDeltaTime = 0.02f;
        internal static int s_FrameCount;

        public static float time { get { return (float)s_Time; } }
        public static float deltaTime { get { return s_DeltaTime; } }
        public static float smoothDeltaTime { get { return s_DeltaTime; } }
        public static float unscaledTime { get { return (float)s_UnscaledTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        public static float fixedTime { get { return (float)s_Time; } }
        public static float fixedDeltaTime { get { return s_FixedDeltaTime; } set { s_FixedDeltaTime = value; } }
        public static float maximumDeltaTime { get { return 0.3333333f; } set { } }
        public static float realtimeSinceStartup { get { return (float)s_Realtime; } }
        public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelLoadTime); } }
        public static int frameCount { get { return s_FrameCount; } }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = Math.Max(0f, value); } }

        internal static void Advance(float step)
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = step;
            s_UnscaledTime += step;
            s_Realtime += step;
            s_DeltaTime = step * s_TimeScale;
            s_Time += (double)step * s_TimeScale;
        }

        // game time has reached t (a small tolerance absorbs float rounding of the fixed steps)
        internal static bool Reached(double t) { return s_Time >= t - 1e-5; }

        internal static void Reset()
        {
            s_Time = s_UnscaledTime = s_Realtime = s_LevelLoadTime = 0;
            s_DeltaTime = s_UnscaledDeltaTime = 0f;
            s_TimeScale = 1f;
            s_FixedDeltaTime = 0.02f;
            s_FrameCount = 0;
        }
    }

    public enum ScreenOrientation
    {
        Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public sealed class Screen
    {
        internal static int s_Width = 1136, s_Height = 640;
        static ScreenOrientation s_Orientation = ScreenOrientation.LandscapeLeft;

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        public static float dpi { get { return 160f; } }
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }

        public static ScreenOrientation orientation
        {
            get { return s_Orientation; }
            set { if (value != ScreenOrientation.AutoRotation && value != ScreenOrientation.Unknown) s_Orientation = value; }
        }

        public static void SetResolution(int width, int height, bool fullscreen) { Host.SetScreen(width, height); }

        internal static void Set(int w, int h)
        {
            s_Width = w;
            s_Height = h;
            s_Orientation = w >= h ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
        }
    }
}
