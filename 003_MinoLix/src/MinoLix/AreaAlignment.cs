namespace MinoLix
{
    /// <summary>
    /// Where a pattern is anchored in an area; the number is the alignment button's user data, row by row from 1
    /// (the tile views' alignment lists hold the buttons from child 0 in this order).
    /// </summary>
    public enum AreaAlignment
    {
        UpLeft = 1,
        Up = 2,
        UpRight = 3,
        Left = 4,
        Center = 5,
        Right = 6,
        DownLeft = 7,
        Down = 8,
        DownRight = 9
    }
}
