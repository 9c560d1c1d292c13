namespace MinoLix
{
    /// <summary>
    /// Event type carrying no data. Observers react to its type alone.
    /// </summary>
    public class Draggable2DItemDragged : ObservedEvent
    {
        
    }
}
