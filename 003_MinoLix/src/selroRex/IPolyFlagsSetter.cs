namespace MinoLix.Game.selroRex
{
    /// <summary>
    /// Marks what sets the polygon flags of a brush as the builder makes its faces.
    /// </summary>
    public interface IPolyFlagsSetter
    {
    }
}
