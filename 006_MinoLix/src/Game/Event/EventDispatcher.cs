/*
 * Singleton queue that defers event delivery to Tick: DispatchEvent adds an instance to a pending
 * list unless it is already there, and Tick pulls each queued event's callbacks out and invokes
 * them with that event. One lock on the dispatcher covers registering, queuing and delivery.
 */
using MinoLix;
using System.Collections.Generic;

namespace MinoLix.Game.Event
{
    public class EventDispatcher : Core.TSingleton<EventDispatcher>
    {
        List<EventBase> events { get; } = new List<EventBase>();
        List<EventBase> executeEvents { get; } = new List<EventBase>();
        List<EventCallback> callbacks { get; } = new List<EventCallback>();

        public void RegistEventListener(EventBase eventInstance, EventCallback callback)
        {
            lock (this)
            {
                eventInstance.PumpInto(callback);
            }
        }

        public void DispatchEvent<T>(T eventInstance)
            where T : EventBase
        {
            lock (this)
            {
                if (events.Contains(eventInstance))
                {
                    return;
                }

                events.Add(eventInstance);
            }
        }

        public void Tick()
        {
            lock (this)
            {
                executeEvents.AddRange(events);
                // A callback that dispatches again adds to this emptied list, so that event runs
                // on the next Tick; the lock is reentrant on the same thread, so the call does not
                // block.
                events.Clear();

                foreach (var eventInst in executeEvents)
                {
                    callbacks.Clear();
                    eventInst.PumpOut(callbacks);
                    for (int i = 0; i < callbacks.Count; i++)
                    {
                        callbacks[i]?.Invoke(eventInst);
                    }
                }

                executeEvents.Clear();
            }
        }
    }
}
