// Stand-in for the Unity engine: Debug. Each log call writes one line to Console.Out ("[Log] ", "[Warning] ",
// "[Error] ", "[Exception] " prefix; line breaks in a message are written as "\n"). Callable from any thread.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public sealed class Debug
    {
        static readonly object s_Lock = new object();

        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }

        public static void LogException(Exception exception) { LogException(exception, null); }

        public static void LogException(Exception exception, Object context)
        {
            if (exception == null) { Write(LogType.Exception, "null exception"); return; }
            string text = exception.GetType().FullName + ": " + exception.Message;
            string where = null;
            for (var inner = exception.InnerException; inner != null; inner = inner.InnerException)
                text += " ---> " + inner.GetType().FullName + ": " + inner.Message;
            for (var e = exception; e != null; e = e.InnerException)   // where the innermost one was thrown
                where = FirstFrame(e) ?? where;
            if (where != null) text += " (at " + where + ")";
            Emit(LogType.Exception, text, exception.ToString());
        }

        // The first frame of the game's code (else the first frame) of e's stack.
        static string FirstFrame(Exception e)
        {
            var st = e.StackTrace;
            if (string.IsNullOrEmpty(st)) return null;
            string first = null;
            foreach (var raw in st.Split('\n'))
            {
                var line = raw.Trim();
                if (line.StartsWith("at ")) line = line.Substring(3);
                if (line.Length == 0) continue;
                if (first == null) first = line;
                if (!line.StartsWith("UnityEngine.") && !line.StartsWith("System.") && !line.StartsWith("(wrapper")) return line;
            }
            return first;
        }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void Break() { }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            string stack = Application.HasLogCallback && type != LogType.Log ? new StackTrace(2, false).ToString() : "";
            Emit(type, text, stack);
        }

        static void Emit(LogType type, string text, string stack)
        {
            string prefix;
            switch (type)
            {
                case LogType.Warning: prefix = "[Warning] "; break;
                case LogType.Error: prefix = "[Error] "; break;
                case LogType.Assert: prefix = "[Assert] "; break;
                case LogType.Exception: prefix = "[Exception] "; break;
                default: prefix = "[Log] "; break;
            }
            string line = prefix + (text ?? "").Replace("\r\n", "\\n").Replace("\n", "\\n").Replace("\r", "\\n");
            lock (s_Lock)
            {
                Console.Out.WriteLine(line);
                Console.Out.Flush();
                Application.CallLogCallback(text, stack, type);
            }
        }
    }
}
