// Stand-in for the Unity engine: Debug. Each log call writes one line to Console.Out ("[Log] ", "[Warning] ",
// "[Error] ", "[Exception] " prefix; line breaks in a message are written as "\n"). Callable from any thread.
using System;

namespace UnityEngine
{
    public sealed class Debug
    {
        static readonly object s_Lock = new object();

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }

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
            Emit(LogType.Exception, text);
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

        static void Write(LogType type, object message)
        {
            Emit(type, message == null ? "Null" : message.ToString());
        }

        static void Emit(LogType type, string text)
        {
            string prefix;
            switch (type)
            {
                case LogType.Warning: prefix = "[Warning] "; break;
                case LogType.Error: prefix = "[Error] "; break;
                case LogType.Exception: prefix = "[Exception] "; break;
                default: prefix = "[Log] "; break;
            }
            string line = prefix + (text ?? "").Replace("\r\n", "\\n").Replace("\n", "\\n").Replace("\r", "\\n");
            lock (s_Lock)
            {
                Console.Out.WriteLine(line);
                Console.Out.Flush();
            }
        }
    }
}
