// Stand-in for the Unity engine (UnityEngine.Debug): log messages go to the console and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    /// <summary>
    /// This stub has only Log, LogError and LogException; Unity's Debug also has LogWarning,
    /// LogFormat, Assert and more.
    /// </summary>
    public class Debug
    {
        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            string text = exception.GetType().FullName + ": " + exception.Message;
            string stackTrace = exception.StackTrace ?? "";
            Console.Error.WriteLine(text);
            Console.Error.WriteLine(stackTrace);
            Application.RaiseLogMessage(text, stackTrace, LogType.Exception);
        }

        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            if (type == LogType.Log)
            {
                Console.WriteLine(text);
            }
            else
            {
                Console.Error.WriteLine((type == LogType.Warning ? "Warning: " : "Error: ") + text);
            }
            Application.RaiseLogMessage(text, type == LogType.Log ? "" : Environment.StackTrace, type);
        }
    }
}
