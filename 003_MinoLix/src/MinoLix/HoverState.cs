namespace MinoLix
{
    /// <summary>
    /// What the pointer is over while editing an outline.
    /// </summary>
    public enum HoverState
    {
        None,
        Corner,
        Line,
        Canvas
    }
}
