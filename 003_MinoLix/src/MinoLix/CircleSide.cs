namespace MinoLix
{
    /// <summary>
    /// The inner, centre and outer arcs of a curved wall, in the order of its arc point lists.
    /// </summary>
    public enum CircleSide
    {
        Left = 0,
        Middle = 1,
        Right = 2
    }
}
