/*
 * Forwards messages to Unity's Debug log methods. Each method is Conditional on UNITY_EDITOR, so
 * its call sites and their argument expressions are left out when that symbol is undefined.
 */
using System.Diagnostics;

namespace BRIBEVEL.Kart.Utils
{
    public static class LogUtils
    {
        [Conditional("UNITY_EDITOR")]
        public static void Log(object data)
        {
            UnityEngine.Debug.Log(data);
        }

        [Conditional("UNITY_EDITOR")]
        public static void LogError(object data)
        {
            UnityEngine.Debug.LogError(data);
        }

        [Conditional("UNITY_EDITOR")]
        public static void LogWarning(object data)
        {
            UnityEngine.Debug.LogWarning(data);
        }
    }
}
