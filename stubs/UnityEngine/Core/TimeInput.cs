// Stand-in for UnityEngine's Time, Input and KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD;
        public static float deltaTime { get; internal set; }
        public static float time => (float)timeD;
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; internal set; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public enum KeyCode
    {
        /// <summary>
        /// Only three keys exist in this stub, while Unity's KeyCode has many more.
        /// </summary>
        Escape = 27, A = 97, U = 117
    }
}
