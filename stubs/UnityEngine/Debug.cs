// Stand-in for UnityEngine.Debug and its logger: log lines to standard output with a level prefix.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        static readonly object _lock = new object();

        internal static void Write(LogType type, string message, string stack)
        {
            string prefix;
            switch (type)
            {
                case LogType.Error: prefix = "[Error] "; break;
                case LogType.Assert: prefix = "[Assert] "; break;
                case LogType.Warning: prefix = "[Warning] "; break;
                case LogType.Exception: prefix = "[Exception] "; break;
                default: prefix = "[Log] "; break;
            }
            string line = prefix + (message ?? "Null").Replace("\r", "").Replace("\n", " | ");
            if (type == LogType.Exception && !string.IsNullOrEmpty(stack))
            {
                // As the engine's log does, an exception comes with where it was thrown.
                line += " | " + stack.Trim().Split('\n')[0].Trim();
            }
            lock (_lock)
            {
                // Each entry goes to standard output here, rather than to Unity's Console window
                // and player log.
                Console.Out.WriteLine(line);
                Console.Out.Flush();
            }
            Application.RaiseLog(message ?? "Null", stack ?? "", type);
        }

        static string Str(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        public static void Log(object message) { Write(LogType.Log, Str(message), null); }
        /// <summary>
        /// Each overload that takes a context object drops it, whereas Unity keeps it so that the
        /// console entry can select that object.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args), null); }
        public static void LogFormat(Object context, string format, params object[] args) { LogFormat(format, args); }
        public static void LogWarning(object message) { Write(LogType.Warning, Str(message), null); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args), null); }
        public static void LogError(object message) { Write(LogType.Error, Str(message), null); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args), null); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { LogErrorFormat(format, args); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }

    }
}
