namespace MinoLix.Game.Stair
{
    /// <summary>
    /// The kinds of stair; saved by name.
    /// </summary>
    public enum StairType
    {
        LinearStair,
        LTypeStair,
        UTypeStair,
        U3TypeStair,
        SteleSpiStair,
        CavitySpiStair
    }
}
