// Stand-in for UnityEngine.Input, Touch, TouchPhase and KeyCode: no keys, mouse or touches unless a test sets them.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { Space = 32, A = 97, D = 100, E = 101, Q = 113, R = 114, S = 115, F3 = 284, LeftShift = 304, Mouse0 = 323 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
    }

    public static class Input
    {
        static readonly Dictionary<KeyCode, (bool held, int frame)> keys = new Dictionary<KeyCode, (bool, int)>();

        // Set by a test: the touches of the coming frames, and the mouse position.
        internal static Touch[] m_Touches = new Touch[0];
        public static Touch[] touches => m_Touches;
        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key) { return keys.TryGetValue(key, out var k) && k.held; }
        public static bool GetKeyDown(KeyCode key) { return keys.TryGetValue(key, out var k) && k.held && k.frame == Time.frameCount; }
        public static bool GetKeyUp(KeyCode key) { return keys.TryGetValue(key, out var k) && !k.held && k.frame == Time.frameCount; }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
    }
}
