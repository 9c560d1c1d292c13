/*
 * Empty ObservedEvent subclass; its type alone tells this event apart from others.
 */
#region


#endregion

namespace MinoLix.Game.HouseManager
{
    public class RoomNameChanged : ObservedEvent
    {
    }
}
