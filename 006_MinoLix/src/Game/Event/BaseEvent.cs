/*
 * Event objects that each keep their own listener list, named by their runtime type's full name.
 */
using MinoLix;
using System.Collections.Generic;

namespace MinoLix.Game.Event
{
    public delegate void EventCallback(EventBase eb);
    public class EventBase
    {
        public string eventName { get; private set; }

        List<EventCallback> callbacks { get; } = new List<EventCallback>();

        public EventBase()
        {
            eventName = GetType().FullName;
        }
        internal void PumpInto(EventCallback callback)
        {
            if (callback != null)
            {
                callbacks.Add(callback);
            }
        }

        internal void PumpOut(List<EventCallback> result)
        {
            result.AddRange(callbacks);
            // Clearing makes every registration one-shot: a listener must register again to hear
            // the next dispatch of this instance.
            callbacks.Clear();
        }
    }
}
