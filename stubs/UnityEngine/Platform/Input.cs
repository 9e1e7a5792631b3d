// Stand-in for UnityEngine's legacy Input and KeyCode (no devices: the host presses keys and buttons; "down"/"up" last until the frame ends).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();
        private static readonly bool[] s_mouseHeld = new bool[3];
        private static readonly bool[] s_mouseDown = new bool[3];

        static Input()
        {
            PlayerLoopHost.FrameEnded += ClearFrame;
            PlayerLoopHost.WorldReset += ResetInput;
        }

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKey(KeyCode key) => s_held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_up.Contains(key);
        public static bool GetKey(string name) => GetKey(ToKeyCode(name));
        public static bool GetKeyDown(string name) => GetKeyDown(ToKeyCode(name));
        public static bool GetKeyUp(string name) => GetKeyUp(ToKeyCode(name));
        public static bool GetMouseButtonDown(int button) => s_mouseDown[button];

        #region Host extras
        /// <summary>Presses or releases a key; a change counts as down/up until the current frame ends.</summary>
        public static void SetKey(KeyCode _key, bool _pressed)
        {
            if (_pressed ? s_held.Add(_key) : s_held.Remove(_key))
            {
                (_pressed ? s_down : s_up).Add(_key);
            }
        }

        /// <summary>Presses or releases mouse button 0 (left), 1 (right) or 2 (middle).</summary>
        public static void SetMouseButton(int _button, bool _pressed)
        {
            if (s_mouseHeld[_button] != _pressed)
            {
                s_mouseHeld[_button] = _pressed;
                if (_pressed)
                {
                    s_mouseDown[_button] = true;
                }
            }
        }

        public static void SetMousePosition(Vector3 _position) { mousePosition = _position; }

        /// <summary>Releases everything without down/up events (also done by PlayerLoopHost.ResetWorld).</summary>
        public static void ResetInput()
        {
            s_held.Clear();
            Array.Clear(s_mouseHeld);
            ClearFrame();
            mousePosition = Vector3.zero;
        }
        #endregion

        private static void ClearFrame()
        {
            s_down.Clear();
            s_up.Clear();
            Array.Clear(s_mouseDown);
        }

        // Unity's key names: "a".."z", "0".."9", "up", "down", "left", "right", "space", "escape", "return".
        private static KeyCode ToKeyCode(string _name)
        {
            string n = _name.Trim().ToLowerInvariant();
            if (n.Length == 1 && char.IsLetterOrDigit(n[0]))
            {
                // A single non-ASCII letter or digit, such as "é", also passes this test and
                // becomes its char code. That KeyCode has no name and reads false unless the host
                // set it, whereas Unity throws an ArgumentException for a name it does not know.
                return (KeyCode)n[0];
            }
            switch (n)
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "space": return KeyCode.Space;
                case "escape": return KeyCode.Escape;
                case "return": return KeyCode.Return;
                // Names that Unity knows but this switch lacks, such as "tab", "backspace", "left
                // shift" or "f1", throw here too, whereas Unity returns their key state.
                default: throw new ArgumentException($"Input Key named: {_name} is unknown");
            }
        }
    }
}
