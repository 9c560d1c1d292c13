namespace MinoLix
{
    /// <summary>
    /// How much of its circle a curved wall covers.
    /// </summary>
    public enum ArcType
    {
        Semi,
        Minor,
        Major
    }
}
