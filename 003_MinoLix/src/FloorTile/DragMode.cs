/*
 * Drag targets in floor tiling: the canvas, and an area or hole area by corner, by border or
 * whole.
 */
namespace MinoLix.FloorTile
{
    enum DragMode
    {
        None = 0,
        Canvas,
        AreaCorner,
        AreaBorder,
        Area,
        HoleAreaCorner,
        HoleAreaBorder,
        HoleArea,
    }
}
