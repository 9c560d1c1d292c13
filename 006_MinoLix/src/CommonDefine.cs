/*
 * Shared enums: input processing layers as single-bit flags, key press phases, and the three mouse
 * buttons.
 */
using UnityEngine;

namespace MinoLix
{
    public enum ProcessLayer
    {
        PL_None = 0,
        PL_Console = 1 << 0,
        PL_UGUI = 1 << 1,
        PL_UI = 1 << 2,
        PL_State = 1 << 3,
        PL_ALL = 0xff
    }

    public enum KeyState
    {
        Pressed,
        Repeated,
        Released
    }

    public enum MouseButton
    {
        Left,
        Right,
        Middle
    }
}
