namespace MinoLix
{
    /// <summary>
    /// The kind of object a shadow is cast for.
    /// </summary>
    public enum ShadowType
    {
        Furniture,
        WinDoor
    }
}
