namespace MinoLix
{
    /// <summary>
    /// A wall segment's shape; saved as its number.
    /// </summary>
    public enum SegmentStructType
    {
        LINE = 0,
        QUADRADIC = 1
    }
}
