// Stand-in for UnityEngine's Debug (engine, not rebuilt): log lines to the console; errors also raised as an event.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        // Raised for every LogError and LogException, with the message (tests listen).
        public static event Action<string> ErrorLogged;

        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            var text = message?.ToString() ?? "Null";
            Console.Error.WriteLine("Error: " + text);
            ErrorLogged?.Invoke(text);
        }

        public static void LogException(Exception exception)
        {
            var text = exception.ToString();
            Console.Error.WriteLine("Exception: " + text);
            ErrorLogged?.Invoke(text);
        }
    }
}
