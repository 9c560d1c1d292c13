namespace MinoLix
{
    /// <summary>
    /// What CGMath's line and segment intersections return (as int) when they cross: 0, as their
    /// callers test; any other value means they don't.
    /// </summary>
    public enum RESULT
    {
        INTERSECT = 0,
        IN_SEGMENT = 0
    }
}
