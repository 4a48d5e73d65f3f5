// Stand-in for the Unity engine: Input, fed by the console's `key` command (a key is down for one frame).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    public static class Input
    {
        static HashSet<string> pressed = new HashSet<string>(), released = new HashSet<string>();

        internal static void BeginFrame() { released = pressed; pressed = new HashSet<string>(); }
        internal static void EndFrame() { }
        // A key (KeyCode name, or a button's name) is down for the frame in which it is pressed.
        public static void Press(string key) { pressed.Add(key); }

        /// <summary>
        /// GetKey is true only in the frame of the press, just as GetKeyDown is, unlike Unity,
        /// where it stays true for as long as the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) { return pressed.Contains(key.ToString()); }
        public static bool GetKey(string name) { return pressed.Contains(name); }
        public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key.ToString()); }
        public static bool GetKeyDown(string name) { return pressed.Contains(name); }
        public static bool GetKeyUp(KeyCode key) { return released.Contains(key.ToString()); }
        public static bool GetButtonDown(string buttonName) { return pressed.Contains(buttonName); }
        /// <summary>
        /// Always 0 in this stub, whatever the axis, unlike Unity's input axes.
        /// </summary>
        public static float GetAxis(string axisName) { return 0f; }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        public static Vector3 mousePosition { get; set; }
    }
}
