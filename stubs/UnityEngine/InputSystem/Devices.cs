// Stand-in for Unity's Input System devices (Keyboard, Mouse): not the package; only the members this project
// calls, plus the stand-in hooks (Press, Release, MoveTo, Scroll, KeyOf) through which the tests and the game's
// start drive them. Call the hooks on the frame thread: bound actions run at once.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.LowLevel;

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        None, Space, Enter, Tab, Escape, Backspace,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit0, Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9,
        Comma, Period, Slash, Semicolon, Quote, Minus, Equals, LeftBracket, RightBracket, Backslash, Backquote,
        LeftArrow, RightArrow, UpArrow, DownArrow, LeftShift, RightShift, LeftCtrl, RightCtrl, LeftAlt, RightAlt,
        Numpad0, Numpad1, Numpad2, Numpad3, Numpad4, Numpad5, Numpad6, Numpad7, Numpad8, Numpad9
    }

    public partial class Keyboard
    {
        private const string punctuation = ",./;'-=[]\\`";
        private readonly HashSet<Key> pressed = new HashSet<Key>();

        public static Keyboard current { get; } = new Keyboard();

        /// <summary>Stand-in hook: the key goes down.</summary>
        public void Press(Key key)
        {
            if (pressed.Add(key)) InputAction.OnDeviceChange();
        }

        /// <summary>Stand-in hook: the key comes up.</summary>
        public void Release(Key key)
        {
            if (pressed.Remove(key)) InputAction.OnDeviceChange();
        }

        /// <summary>Stand-in hook: the key that types the character (Key.None if none).</summary>
        public static Key KeyOf(char c)
        {
            c = char.ToLowerInvariant(c);
            if (c >= 'a' && c <= 'z') return Key.A + (c - 'a');
            if (c >= '0' && c <= '9') return Key.Digit0 + (c - '0');
            if (punctuation.IndexOf(c) >= 0) return Key.Comma + punctuation.IndexOf(c);
            return c == ' ' ? Key.Space : c == '\n' || c == '\r' ? Key.Enter : c == '\t' ? Key.Tab : Key.None;
        }

        /// <summary>A control by its path name ("a", "1", "space", "leftArrow", "anyKey"): 1 pressed, 0 not.</summary>
        internal object Read(string control)
        {
            if (control.Equals("anyKey", StringComparison.OrdinalIgnoreCase)) return pressed.Count > 0 ? 1f : 0f;
            if (control.Length == 1 && char.IsDigit(control[0])) control = "Digit" + control;
            return Enum.TryParse(control, true, out Key key) ? pressed.Contains(key) ? 1f : 0f : null;
        }
    }

    public partial class Mouse
    {
        private static readonly string[] buttonNames = { "leftButton", "rightButton", "middleButton" };
        private readonly bool[] buttons = new bool[3];
        private Vector2 point, scroll;

        public static Mouse current { get; } = new Mouse();

        // Scrolling lasts one frame, as in Unity.
        private Mouse() => StandIn.onEndOfFrame += _ => Scroll(Vector2.zero);

        /// <summary>Stand-in hook: the pointer moves to a screen point.</summary>
        public void MoveTo(Vector2 position)
        {
            if (position == point) return;
            point = position;
            InputAction.OnDeviceChange();
        }

        /// <summary>Stand-in hook: the wheel scrolls by delta in this frame.</summary>
        public void Scroll(Vector2 delta)
        {
            if (delta == scroll) return;
            scroll = delta;
            InputAction.OnDeviceChange();
        }

        /// <summary>Stand-in hook: a button goes down.</summary>
        public void Press(MouseButton button) => SetButton(button, true);

        /// <summary>Stand-in hook: a button comes up.</summary>
        public void Release(MouseButton button) => SetButton(button, false);

        private void SetButton(MouseButton button, bool down)
        {
            if (buttons[(int)button] == down) return;
            buttons[(int)button] = down;
            InputAction.OnDeviceChange();
        }

        internal object Read(string control)
        {
            int button = Array.FindIndex(buttonNames, n => n.Equals(control, StringComparison.OrdinalIgnoreCase));
            if (button >= 0) return buttons[button] ? 1f : 0f;
            if (control.Equals("position", StringComparison.OrdinalIgnoreCase)) return point;
            return control.Equals("scroll", StringComparison.OrdinalIgnoreCase) ? scroll : null;
        }
    }
}

namespace UnityEngine.InputSystem.LowLevel
{
    public enum MouseButton
    {
        Left,
        Right,
        Middle
    }
}
