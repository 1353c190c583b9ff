// Stand-in for the Unity engine: UnityEngine.Debug, the log. Lines go to standard error; listeners get Application.logMessageReceived.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        private static readonly object s_Lock = new object();

        public static void Log(object message)
        {
            // Log and warning lines reach Application.logMessageReceived with an empty stack trace
            // in this stub, where Unity passes one by default; the context argument is ignored
            // here, while Unity uses it to point at an object in the Editor console.
            Write(LogType.Log, message, string.Empty);
        }

        public static void Log(object message, Object context)
        {
            Write(LogType.Log, message, string.Empty);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message, string.Empty);
        }

        public static void LogWarning(object message, Object context)
        {
            Write(LogType.Warning, message, string.Empty);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message, new StackTrace(1, true).ToString());
        }

        public static void LogError(object message, Object context)
        {
            Write(LogType.Error, message, new StackTrace(1, true).ToString());
        }

        public static void LogException(Exception exception)
        {
            string condition = exception.GetType().Name + ": " + exception.Message;
            lock (s_Lock)
                Console.Error.WriteLine("[Exception] " + exception);
            Application.RaiseLog(condition, exception.StackTrace ?? string.Empty, LogType.Exception);
        }

        public static void LogException(Exception exception, Object context)
        {
            LogException(exception);
        }

        private static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (s_Lock)
                Console.Error.WriteLine("[" + type + "] " + text);
            Application.RaiseLog(text, stackTrace, type);
        }
    }
}
