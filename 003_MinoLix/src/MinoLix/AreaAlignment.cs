namespace MinoLix
{
    /// <summary>
    /// Where a pattern is anchored in an area; the number is the alignment button's user data, row by row.
    /// </summary>
    public enum AreaAlignment
    {
        UpLeft = 0,
        Up = 1,
        UpRight = 2,
        Left = 3,
        Center = 4,
        Right = 5,
        DownLeft = 6,
        Down = 7,
        DownRight = 8
    }
}
