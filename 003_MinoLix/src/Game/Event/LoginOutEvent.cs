/*
 * Event object that carries nothing but an optional listener, which may be null.
 */
using MinoLix.Impl;

namespace MinoLix.Game.Event
{
    internal class LoginOutEvent : EventBase
    {
        public CommonListener saveLoadListener;

        public LoginOutEvent(CommonListener listen = null)
        {
            saveLoadListener = listen;
        }
    }
}
