namespace MinoLix.Game.HouseManager
{
    /// <summary>
    /// The camera a set of the house's built meshes is gathered for.
    /// </summary>
    public enum HouseBspCollectionEnum
    {
        Roam,
        OverLook
    }
}
