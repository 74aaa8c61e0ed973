// Stand-in for Unity's Input (not the real engine): keys and mouse set by the host or tests, with press/release edges that last one frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Key codes the game reads (Unity's numeric values).</summary>
    public enum KeyCode
    {
        None = 0,
        A = 97,
        D = 100,
        RightArrow = 275,
        LeftArrow = 276,
    }

    /// <summary>
    /// Input state. The host and tests press keys and mouse buttons with SetKey/SetMouseButton/SetMousePosition.
    /// A button change made between frames shows in the next frame; one made during a frame (from a script or a
    /// callback) shows from the next frame on, as Unity samples input at the start of a frame.
    /// GetMouseButtonDown/Up are true only in the frame of the change.
    /// </summary>
    public static class Input
    {
        const int MouseButtons = 7;

        static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        static readonly bool[] s_MouseHeld = new bool[MouseButtons];
        static readonly bool[] s_MouseDown = new bool[MouseButtons];
        static readonly bool[] s_MouseUp = new bool[MouseButtons];
        static readonly List<KeyValuePair<int, bool>> s_PendingButtons = new List<KeyValuePair<int, bool>>();
        static Vector3 s_MousePosition;
        static bool s_InFrame;

        static Input()
        {
            Engine.BeforeFrame += OnBeforeFrame;
            Engine.EndFrame += OnEndFrame;
            Engine.OnReset += Clear;
        }

        // ---- game-facing API ----

        public static Vector3 mousePosition => s_MousePosition;

        public static bool GetKey(KeyCode key) => s_Keys.Contains(key);

        public static bool GetMouseButton(int button) => s_MouseHeld[Check(button)];

        public static bool GetMouseButtonDown(int button) => s_MouseDown[Check(button)];

        public static bool GetMouseButtonUp(int button) => s_MouseUp[Check(button)];

        // ---- host / test hooks ----

        /// <summary>Holds (true) or releases (false) a key.</summary>
        public static void SetKey(KeyCode key, bool held)
        {
            if (held) s_Keys.Add(key); else s_Keys.Remove(key);
        }

        /// <summary>Presses (true) or releases (false) a mouse button (0 left, 1 right, 2 middle).</summary>
        public static void SetMouseButton(int button, bool down)
        {
            Check(button);
            if (s_InFrame) s_PendingButtons.Add(new KeyValuePair<int, bool>(button, down));
            else Apply(button, down);
        }

        /// <summary>Moves the mouse to a screen position in pixels (origin bottom-left).</summary>
        public static void SetMousePosition(Vector3 position)
        {
            s_MousePosition = position;
        }

        // ---- internals ----

        static int Check(int button)
        {
            if (button < 0 || button >= MouseButtons) throw new ArgumentException("Invalid mouse button index.");
            return button;
        }

        static void Apply(int button, bool down)
        {
            if (s_MouseHeld[button] == down) return;
            s_MouseHeld[button] = down;
            if (down) s_MouseDown[button] = true; else s_MouseUp[button] = true;
        }

        static void OnBeforeFrame()
        {
            s_InFrame = true;
            foreach (var p in s_PendingButtons) Apply(p.Key, p.Value);
            s_PendingButtons.Clear();
        }

        static void OnEndFrame()
        {
            s_InFrame = false;
            Array.Clear(s_MouseDown, 0, MouseButtons);
            Array.Clear(s_MouseUp, 0, MouseButtons);
        }

        static void Clear()
        {
            s_Keys.Clear();
            Array.Clear(s_MouseHeld, 0, MouseButtons);
            Array.Clear(s_MouseDown, 0, MouseButtons);
            Array.Clear(s_MouseUp, 0, MouseButtons);
            s_PendingButtons.Clear();
            s_MousePosition = new Vector3(0f, 0f, 0f);
            s_InFrame = false;
        }
    }
}
