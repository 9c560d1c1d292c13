/*
 * Declares an ObservedEvent subclass with no members, so only its type is carried.
 */
namespace MinoLix.Game.HouseManager
{
    public class WallHoleConvexChanged : MinoLix.ObservedEvent
    {
    }
}
