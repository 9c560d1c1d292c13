namespace MinoLix.Game
{
    /// <summary>
    /// Stages of a material's loading, compared as numbers with EmMaterial.LoadState, whose
    /// numbers they share.
    /// </summary>
    public enum MaterialState
    {
        Processing = 4,
        ELOADED = 5
    }
}
