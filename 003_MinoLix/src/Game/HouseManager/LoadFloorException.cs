/*
 * Exception type that carries only a message about loading a floor.
 */
namespace MinoLix.Game.HouseManager
{
    public class LoadFloorException : System.Exception
    {
        public LoadFloorException(string message)
            : base(message)
        {
        }
    }
}
