namespace MinoLix.Game.Event
{
    /// <summary>
    /// Outcome of a request reported through an event.
    /// </summary>
    public enum ResMessages
    {
        Success,
        Unsuccess,
    }
}
