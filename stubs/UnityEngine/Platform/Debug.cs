// Stand-in for UnityEngine's Debug (logs go to stderr only when UNITY_STUB_LOG=1; line drawing is inert: no renderer).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static readonly bool s_echo = Environment.GetEnvironmentVariable("UNITY_STUB_LOG") == "1";

        public static void Log(object message) => Write("Log", message);
        public static void Log(object message, Object context) => Write("Log", message);
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogWarning(object message, Object context) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        public static void LogError(object message, Object context) => Write("Error", message);

        public static void Assert(bool condition, object message = null)
        {
            if (!condition)
            {
                Write("Assert", message ?? "Assertion failed");
            }
        }

        /// <summary>Draws nothing: debug lines only show in an editor's scene view.</summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }

        /// <summary>Draws nothing: debug rays only show in an editor's scene view.</summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }

        private static void Write(string _kind, object _message)
        {
            if (s_echo)
            {
                Console.Error.WriteLine($"[{_kind}] {_message}");
            }
        }
    }
}
