namespace MinoLix.Game.WinDoor
{
    /// <summary>
    /// The items dragged onto a wall; doors and windows first, in the order of Drag2DInfo's type names.
    /// </summary>
    public enum DragType
    {
        SingleDoor = 0,
        DoubleDoor = 1,
        MoveableDoor = 2,
        NormalWindow = 3,
        BayWindow = 4,
        FrenchWindow = 5,
        WallHole = 6,
        Rail = 7,
        Max = 8
    }
}
