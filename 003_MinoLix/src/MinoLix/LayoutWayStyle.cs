namespace MinoLix
{
    /// <summary>
    /// How tiles are laid out.
    /// </summary>
    public enum LayoutWayStyle
    {
        e_Flat,
        e_IShaper,
        e_369
    }
}
