/*
 * Base for listeners that pair a callback of the generic type with an optional user object, where
 * subclasses override Fire to invoke the callback. Equals and GetHashCode give listeners value
 * identity, so EventHandler can find and remove them by callback and user data.
 */
using System;

namespace MinoLix
{
    public abstract class EventListener<Delegate>
    {
        protected Delegate m_callback;
        protected object m_userData;
        public EventListener() { }

        public EventListener(Delegate callback, object userData)
        {
            this.m_callback = callback;
            this.m_userData = userData;
        }

        public virtual void Fire() { }

        public override bool Equals(object obj)
        {
            EventListener<Delegate> listener = obj as EventListener<Delegate>;
            if (listener == null)
            {
                return base.Equals(obj);
            }
            // User data is compared by reference, so two separately boxed 5s count as different
            // listeners.
            return m_callback.Equals(listener.m_callback) && m_userData == listener.m_userData;
        }

        public Delegate GetCallback()
        {
            return m_callback;
        }

        public override int GetHashCode()
        {
            const int Factor = 17;

            int seed = 23;
            if (m_callback != null)
            {
                // Example: a callback hash h with no user data gives 23*17+h = 391+h; with user
                // data hash u the result is (391+h)*17+u, wrapping on overflow in the default
                // unchecked context.
                seed = (seed * Factor) + m_callback.GetHashCode();
            }
            if (m_userData != null)
            {
                seed = (seed * Factor) + m_userData.GetHashCode();
            }

            return seed;
        }

        public object GetUserData()
        {
            return m_userData;
        }

        public void SetCallback(Delegate callback)
        {
            m_callback = callback;
        }

        public void SetUserData(object userData)
        {
            m_userData = userData;
        }
    }
}
