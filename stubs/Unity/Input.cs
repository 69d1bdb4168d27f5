// Stand-in for Unity (UnityEngine): Input, with values the host sets for the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4,
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    public class Input
    {
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        /// <summary>Settable by the host: stays until set again.</summary>
        public static Vector3 mousePosition { get; set; }

        /// <summary>Settable by the host: the touches of the coming frames, until set again.</summary>
        public static Touch[] touches { get; set; } = new Touch[0];

        public static int touchCount { get { return touches.Length; } }

        public static Touch GetTouch(int index) { return touches[index]; }

        /// <summary>Host-side: the key goes down in the next frame.</summary>
        public static void PressKey(KeyCode key) { keysDown.Add(key); }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        internal static void EndFrame() { keysDown.Clear(); }

        internal static void Reset()
        {
            keysDown.Clear();
            mousePosition = new Vector3(0f, 0f, 0f);
            touches = new Touch[0];
        }
    }
}
