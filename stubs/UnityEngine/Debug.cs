// Stand-in for UnityEngine.Debug: the log goes to standard output; drawing does nothing.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// This stub always returns true, while Unity returns false in a release player that is not
        /// a development build.
        /// </summary>
        public static bool isDebugBuild => true;

        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }

        public static void Assert(bool condition, string message) { if (!condition) Write("Assertion failed: ", message); }
        public static void Assert(bool condition, string message, Object context) { Assert(condition, message); }

        public static void DrawLine(Vector3 start, Vector3 end) { }

        static void Write(string kind, object message) { Console.WriteLine(kind + (message ?? "Null")); }
    }
}
