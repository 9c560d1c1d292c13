/*
 * Four directions plus None, with Up as zero.
 */
namespace MinoLix.FloorTile
{
    enum Direction
    {
        Up = 0,
        Down,
        Left,
        Right,
        None
    };
}
