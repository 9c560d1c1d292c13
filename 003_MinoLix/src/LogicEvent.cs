/*
 * Empty marker events that LogicObject sends to its observers.
 */
namespace MinoLix
{
    public class ObjDeleteEvent : ObservedEvent
    {

    }

    public class ObjRecoverEvent : ObservedEvent
    {

    }

    public class ObjDestroyEvent : ObservedEvent
    {

    }
}
