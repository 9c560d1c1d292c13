/*
 * Keeps an ordered list of listeners of type T and fires them in the order they were added.
 * AddListener and RemoveListener build a throwaway T that holds the callback and user data, so
 * matching relies on EventListener.Equals: a given callback and user-data pair is stored at most
 * once.
 */
using System;
using System.Collections.Generic;

namespace MinoLix
{
    public sealed class EventHandler<T, Delegate>
        where T : EventListener<Delegate>, new()
    {
        private List<T> listeners = new List<T>();

        public bool AddListener(Delegate callback, object userData = null)
        {
            T listener = new T();
            listener.SetCallback(callback);
            listener.SetUserData(userData);
            if (listeners.Contains(listener))
            {
                return false;
            }

            listeners.Add(listener);
            return true;
        }

        public T[] GetListeners()
        {
            return listeners.ToArray();
        }

        public bool RemoveListener(Delegate callback, object userData = null)
        {
            T listener = new T();
            listener.SetCallback(callback);
            listener.SetUserData(userData);
            return listeners.Remove(listener);
        }

        public void Fire()
        {
            // Count is read again on each pass, so a listener added by a callback during Fire is
            // also fired in that same pass.
            for (int i = 0; i < listeners.Count; ++i)
            {
                listeners[i].Fire();
            }
        }
    }
}
