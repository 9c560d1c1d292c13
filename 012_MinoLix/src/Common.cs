/*
 * Shared input, observer and tagging types for the MinoLix code. PressedKey is a bit-flag set of
 * held modifier keys and mouse buttons, with many alias names mapped onto the same bits.
 * IEventProcessor receives mouse, keyboard, render and per-frame tick calls. Mouse-move and key
 * calls carry the current PressedKey set with them. IObserver and IObserved declare a
 * sender-to-listener notification pair, while Quadrant and DataType are plain enumerations.
 */
using UnityEngine;
namespace MinoLix
{
    /// <summary>
    /// Each PK_ member takes its own bit, 0 through 8, so held states combine with |; for example,
    /// left Ctrl plus left Shift is 1 | 4 = 5.
    /// </summary>
    [System.Flags]
    public enum PressedKey
    {
        PK_None = 0,
        PK_LeftCtrl = 1 << 0,
        PK_RightCtrl = 1 << 1,
        PK_LeftShift = 1 << 2,
        PK_RightShift = 1 << 3,
        PK_LeftAlt = 1 << 4,
        PK_RightAlt = 1 << 5,
        PK_LeftMouseButton = 1 << 6,
        PK_RightMouseButton = 1 << 7,
        PK_MiddleMouseButton = 1 << 8,
        /// <summary>
        /// Aliases have the same numeric value as their PK_ member, so they compare equal; when
        /// several names share a value, Enum.ToString may print any one of them.
        /// </summary>
        LCtrl = PK_LeftCtrl,
        RCtrl = PK_RightCtrl,
        LShift = PK_LeftShift,
        RShift = PK_RightShift,
        LAlt = PK_LeftAlt,
        RAlt = PK_RightAlt,
        LButton = PK_LeftMouseButton,
        RButton = PK_RightMouseButton,
        MButton = PK_MiddleMouseButton,
        // The names that the views and states of part 003 compare the modifier and button state with.
        None = PK_None,
        /// <summary>
        /// All of these are zero, meaning nothing held; HasFlag with a zero value is true for every
        /// PressedKey, so test them with == instead.
        /// </summary>
        none = PK_None,
        Null = PK_None,
        NULL = PK_None,
        NoPress = PK_None,
        e_None = PK_None,
        eUnknown = PK_None,
        KEY_STAT_NONE = PK_None,
        SingleKey = PK_None,
        KeyDown = PK_None,
        Down = PK_None,
        // Pairs that the undo, redo and copy keys test as "either Ctrl held".
        Hold = PK_LeftCtrl,
        RepressHold = PK_RightCtrl,
        Released = PK_LeftCtrl,
        Pressed = PK_RightCtrl,
        Ctrl = PK_LeftCtrl,
        CTRL = PK_LeftCtrl,
        Control = PK_LeftCtrl,
        COMMAND = PK_LeftCtrl,
        CTRL_LEFT = PK_LeftCtrl,
        eCtrlPressed = PK_LeftCtrl,
        CTRL_RIGHT = PK_RightCtrl,
        Shift = PK_LeftShift,
        eAltPressed = PK_LeftAlt,
        /// <summary>
        /// Two-bit values, LCtrl_LShift = 1 | 4 = 5 and LCtrl_RShift = 1 | 8 = 9; an == test
        /// against them matches only when exactly those two bits are set.
        /// </summary>
        LCtrl_LShift = PK_LeftCtrl | PK_LeftShift,
        LCtrl_RShift = PK_LeftCtrl | PK_RightShift,
        MK_LButton = PK_LeftMouseButton,
        MK_RButton = PK_RightMouseButton,
        MOUSE_RIGHT = PK_RightMouseButton,
        e_MouseRight = PK_RightMouseButton,
        Right = PK_RightMouseButton,
        RButtonDown = PK_RightMouseButton,
        KEY_STAT_RBUTTON = PK_RightMouseButton,
        MK_MButton = PK_MiddleMouseButton,
        MOUSE_MIDDLE = PK_MiddleMouseButton,
        Middle = PK_MiddleMouseButton,
        mid = PK_MiddleMouseButton,
        MButtonDown = PK_MiddleMouseButton,
        KEY_STAT_MBUTTON = PK_MiddleMouseButton,
        LeftDown = PK_LeftMouseButton,
        RightDown = PK_RightMouseButton,
    }

    /// <summary>
    /// Button and key handlers return bool; OnMouseMove and the key calls also get the PressedKey
    /// set held at that moment.
    /// </summary>
    public interface IEventProcessor
    {
        bool OnLButtonDown(Vector3 pos);
        bool OnLButtonUp(Vector3 pos);
        bool OnRButtonDown(Vector3 pos);
        bool OnRButtonUp(Vector3 pos);
        bool OnMouseMove(Vector3 pos, PressedKey ePressedKey);
        bool OnMButtonDown(Vector3 pos);
        bool OnMButtonUp(Vector3 pos);
        bool OnMouseScroll(float delta);
        bool OnKeyDown(KeyCode key, PressedKey eKeyStat);
        bool OnKeyUp(KeyCode key, PressedKey eKeyStat);
        bool OnKeyHold(KeyCode key, PressedKey eKeyStat);
        void OnRender();
        void OnRenderUI();
        void Tick(float deltaTime);
    }


    /// <summary>
    /// IObserver receives an ObservedEvent together with the object that raised it, and IObserved
    /// declares how listeners register, leave and get notified.
    /// </summary>
    public interface IObserver
    {
        void OnNotify(object sender, ObservedEvent e);
    }

    public interface IObserved
    {
        void AddObserver(IObserver observer);
        void RemoveObserver(IObserver observer);
        void Notify(ObservedEvent e);
    }

    /// <summary>
    /// First through Fourth are 0 through 3, and every alias below reuses one of those four values.
    /// </summary>
    public enum Quadrant
    {
        First,
        Second,
        Third,
        Fourth,
        // The names that the area, drop-ceiling and floor-hole editors of part 003 use.
        E_First = First,
        E_Second = Second,
        E_Third = Third,
        E_Fourth = Fourth,
        Quadrant_first = First,
        Quadrant_second = Second,
        Quadrant_third = Third,
        Quadrant_fourth = Fourth,
        Quadrant1 = First,
        Quadrant2 = Second,
        Quadrant3 = Third,
        Quadrant4 = Fourth
    }

    /// <summary>
    /// Type tags numbered from DT_NONE = 0 to DT_BYTES = 8.
    /// </summary>
    public enum DataType
    {
        DT_NONE,
        DT_BYTE,
        DT_CHAR,
        DT_SHORT,
        DT_INT,
        DT_FLOAT,
        DT_DOUBLE,
        DT_STRING,
        DT_BYTES
    }

    /// <summary>
    /// The signature matches MonoBehaviour.StartCoroutine(IEnumerator), so a MonoBehaviour subclass
    /// satisfies this interface by just listing it.
    /// </summary>
    public interface ICoroutineHelper
    {
        Coroutine StartCoroutine(System.Collections.IEnumerator routine);
    }
}
