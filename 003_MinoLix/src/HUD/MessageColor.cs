namespace MinoLix.HUD
{
    /// <summary>
    /// Colour of a message shown on the HUD.
    /// </summary>
    public enum MessageColor
    {
        Black,
    }
}
