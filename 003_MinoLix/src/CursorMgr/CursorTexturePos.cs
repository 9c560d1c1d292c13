/*
 * Five anchor positions for cursor textures: the center and the four corners.
 */
namespace MinoLix.CursorMgr
{
    public enum CursorTexturePos
    {
        Center,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
    }
}
