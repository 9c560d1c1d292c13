namespace MinoLix
{
    /// <summary>
    /// Floor materials: plain tiles or a border strip.
    /// </summary>
    public enum FloorMatType
    {
        Normal,
        Waveline
    }
}
