/*
 * Events without data that a BaseView sends to its observers, who tell lifecycle stages apart only
 * by the concrete type received.
 */
namespace MinoLix.UI
{
    public class BaseViewEvent : ObservedEvent
    {
    }

    public class ViewCreatedEvent : BaseViewEvent
    {
    }

    public class ViewBeforeShowEvent : BaseViewEvent
    {
    }

    public class ViewShowEvent : BaseViewEvent
    {
    }

    public class ViewBeforeHideEvent : BaseViewEvent
    {
    }

    public class ViewHideEvent : BaseViewEvent
    {
    }

    public class ViewDestroyEvent : BaseViewEvent
    {
    }

}//namespace
