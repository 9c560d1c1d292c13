namespace MinoLix.Game.HouseManager
{
    /// <summary>
    /// Whether a house is drawn in plan only or built in 3D; saved as its number.
    /// </summary>
    public enum HouseType
    {
        e_None = 0,
        e_2DType = 1,
        e_3DType = 2
    }
}
