// Stand-in for the Unity engine: log lines the host can show; DrawRay draws nothing, as there is no
// renderer here.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        internal static readonly List<string> Lines = new();

        public static void Log(object message) => Lines.Add(message?.ToString());

        public static void LogWarning(object message) => Lines.Add("Warning: " + message);

        public static void LogError(object message) => Lines.Add("Error: " + message);

        public static void DrawRay(Vector3 start, Vector3 direction, Color color, float duration)
        {
        }
    }
}
