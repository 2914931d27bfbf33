// Stand-in for the Unity engine: input as a device the host plays through Engine.Press, Release and
// SetAxis.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>
        /// True only in the frame the key went down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        /// <summary>
        /// True only in the frame the key went up.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;
    }

    public enum KeyCode
    {
        Escape, G, H, Y, Keypad1, Keypad2, Keypad5,
        Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button8, Joystick1Button9,
        Joystick2Button1, Joystick2Button2, Joystick2Button3, Joystick2Button8, Joystick2Button9,
        Joystick3Button1, Joystick3Button2, Joystick3Button3, Joystick3Button8, Joystick3Button9,
        Joystick4Button1, Joystick4Button2, Joystick4Button3, Joystick4Button8, Joystick4Button9,
        Joystick5Button1, Joystick5Button2, Joystick5Button3, Joystick5Button8, Joystick5Button9,
        Joystick6Button1, Joystick6Button2, Joystick6Button3, Joystick6Button8, Joystick6Button9
    }
}
