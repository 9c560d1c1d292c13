using System;

namespace MinoLix.Game
{
    /// <summary>
    /// The kinds of object a selection may take, as bits (SelectionManager ands them).
    /// </summary>
    [Flags]
    public enum SelectMask
    {
        None = 0,
        WinDoor = 1,
        DropCeiling = 2,
        Light = 4,
        Furniture = 8,
        ObjGroup = 16,
        All = WinDoor | DropCeiling | Light | Furniture | ObjGroup
    }
}
