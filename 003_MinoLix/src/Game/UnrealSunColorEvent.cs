/*
 * Declares four empty ObservedEvent subclasses, one per sun setting: color, intensity, X angle, Y
 * angle.
 */
using MinoLix;

namespace MinoLix.Game
{
    public class UnrealSunColorEvent : ObservedEvent
    {

    }

    public class UnrealSunIntensityEvent : ObservedEvent
    {

    }

    public class UnrealSunAngleXEvent : ObservedEvent
    {

    }

    public class UnrealSunAngleYEvent : ObservedEvent
    {

    }
}
