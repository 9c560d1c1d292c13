// Engine stand-in: UnityEngine.Input, whose state EngineHost sets between frames.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static Vector3 s_Mouse;
        internal static float s_MouseDX;
        internal static float s_MouseDY;
        internal static float s_Scroll;
        internal static string s_InputString = "";
        internal static readonly bool[] s_Buttons = new bool[3];
        internal static readonly bool[] s_ButtonsDown = new bool[3];
        internal static readonly bool[] s_ButtonsUp = new bool[3];
        internal static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_ReleaseAfterFrame = new HashSet<KeyCode>();

        public static Vector3 mousePosition
        {
            get { return s_Mouse; }
        }

        public static Vector2 mouseScrollDelta
        {
            get { return new Vector2(0f, s_Scroll); }
        }

        public static string inputString
        {
            get { return s_InputString; }
        }

        // Mouse axes are the movement since the last frame in pixels times the default sensitivity 0.1;
        // the scroll wheel gives 0.1 a notch.
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse X":
                    return s_MouseDX * 0.1f;
                case "Mouse Y":
                    return s_MouseDY * 0.1f;
                case "Mouse ScrollWheel":
                    return s_Scroll * 0.1f;
                // In this stub, Horizontal and Vertical jump straight to -1, 0 or 1 while keys are
                // held, like the engine's GetAxisRaw. The engine's GetAxis eases toward those
                // values over several frames.
                case "Horizontal":
                    return Axis(KeyCode.RightArrow, KeyCode.D) - Axis(KeyCode.LeftArrow, KeyCode.A);
                case "Vertical":
                    return Axis(KeyCode.UpArrow, KeyCode.W) - Axis(KeyCode.DownArrow, KeyCode.S);
                default:
                    throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }

        static float Axis(KeyCode a, KeyCode b)
        {
            return GetKey(a) || GetKey(b) ? 1f : 0f;
        }

        static int MouseOf(KeyCode key)
        {
            return key >= KeyCode.Mouse0 && key <= KeyCode.Mouse2 ? key - KeyCode.Mouse0 : -1;
        }

        public static bool GetKey(KeyCode key)
        {
            int b = MouseOf(key);
            return b >= 0 ? s_Buttons[b] : s_Keys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            int b = MouseOf(key);
            return b >= 0 ? s_ButtonsDown[b] : s_KeysDown.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            int b = MouseOf(key);
            return b >= 0 ? s_ButtonsUp[b] : s_KeysUp.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return button >= 0 && button < 3 && s_Buttons[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button >= 0 && button < 3 && s_ButtonsDown[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button >= 0 && button < 3 && s_ButtonsUp[button];
        }

        internal static void SetKey(KeyCode key, bool down)
        {
            int b = MouseOf(key);
            if (b >= 0)
            {
                SetButton(b, down);
                return;
            }
            if (down && s_Keys.Add(key))
                s_KeysDown.Add(key);
            else if (!down && s_Keys.Remove(key))
                s_KeysUp.Add(key);
        }

        internal static void SetButton(int button, bool down)
        {
            if (s_Buttons[button] == down)
                return;
            s_Buttons[button] = down;
            if (down)
                s_ButtonsDown[button] = true;
            else
                s_ButtonsUp[button] = true;
        }

        internal static void SetMouse(float x, float y)
        {
            s_MouseDX += x - s_Mouse.x;
            s_MouseDY += y - s_Mouse.y;
            s_Mouse = new Vector3(x, y, 0f);
        }

        // After a frame: the Down/Up flags and the frame's motion end; pressed keys are let go.
        internal static void EndFrame()
        {
            s_KeysDown.Clear();
            s_KeysUp.Clear();
            for (int i = 0; i < 3; ++i)
            {
                s_ButtonsDown[i] = false;
                s_ButtonsUp[i] = false;
            }
            foreach (KeyCode k in s_ReleaseAfterFrame)
                SetKey(k, false);
            s_ReleaseAfterFrame.Clear();
            s_MouseDX = 0f;
            s_MouseDY = 0f;
            s_Scroll = 0f;
            s_InputString = "";
        }

        internal static void Clear()
        {
            EndFrame();
            s_Keys.Clear();
            s_KeysUp.Clear();
            for (int i = 0; i < 3; ++i)
            {
                s_Buttons[i] = false;
                s_ButtonsUp[i] = false;
            }
            s_Mouse = Vector3.zero;
        }
    }
}
