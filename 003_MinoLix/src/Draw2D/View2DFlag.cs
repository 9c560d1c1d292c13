/*
 * Tags for the kinds of 2D view element, with None as zero.
 */
namespace MinoLix.Draw2D
{
    public enum View2DFlag
    {
        None = 0,
        Wall,
        WinDoor,
        WallHole,
        Room,
        Pillar,
        Area,
        Flue,
        StairBase,
        Rail
    }
}
