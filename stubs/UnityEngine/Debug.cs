// Stand-in for the game engine's (Unity's) UnityEngine.Debug: prints each message, and raises
// Application.logMessageReceived for messages logged on the engine's thread.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Log
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Write(message, LogType.Log);
        }

        public static void LogError(object message)
        {
            Write(message, LogType.Error);
        }

        static void Write(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Error ? "[Error] " + text : text);
            if (Engine.OnEngineThread)
            {
                Application.RaiseLog(text, type);
            }
        }
    }
}
