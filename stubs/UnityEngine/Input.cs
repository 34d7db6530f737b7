// Stand-in for Unity's Input and Cursor: keys and mouse buttons pressed by the host or a test
// through Input.Press are down for the next frame, then released.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; }
        public static CursorLockMode lockState { get; set; } = CursorLockMode.Locked;
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> Down = new();
        private static readonly HashSet<KeyCode> Held = new();

        /// <summary>Stand-in only: the key goes down for the next frame (held too while <paramref name="hold"/>), then is released.</summary>
        public static void Press(KeyCode key, bool hold = false)
        {
            Down.Add(key);
            Held.Add(key);
            if (!hold) Releasing.Add(key);
        }

        private static readonly HashSet<KeyCode> Releasing = new();

        internal static void EndFrame()
        {
            Down.Clear();
            foreach (KeyCode key in Releasing) Held.Remove(key);
            Releasing.Clear();
        }

        /// <summary>Forgets this frame's presses, so no later reader sees them this frame.</summary>
        public static void ResetInputAxes()
        {
            Down.Clear();
        }

        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);
        public static bool GetKey(KeyCode key) => Held.Contains(key);
        public static bool GetMouseButtonDown(int button) => Down.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButton(int button) => Held.Contains(KeyCode.Mouse0 + button);
        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
    }
}
