/*
 * Declares four empty ObservedEvent subclasses whose types alone distinguish wall thickness,
 * height, length and structure type changes.
 */
using MinoLix.Core;

namespace MinoLix.Game.HouseManager
{
    public class WallThicknessChanged :  ObservedEvent
    {
        
    }

    public class WallHeightChanged :  ObservedEvent
    {
        
    }

    public class WallLengthChanged :  ObservedEvent
    {

    }

    public class WallStructType :  ObservedEvent
    {                 
        
    }
}
