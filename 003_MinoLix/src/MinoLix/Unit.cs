namespace MinoLix
{
    /// <summary>
    /// Length units shown to the user.
    /// </summary>
    public enum Unit
    {
        mm,
        m
    }
}
