namespace MinoLix.Game.HouseManager
{
    /// <summary>
    /// Which renderer a light's settings apply to.
    /// </summary>
    public enum LightAppliedType
    {
        AppliedRenderServer,
        Applied3dMaxVary
    }
}
