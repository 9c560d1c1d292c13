/*
 * Provides observer-pattern bases. Events derive from ObservedEvent. Subjects implement IObserved
 * either with a single observer slot or with a list, and each comes in a plain form and a
 * MonoBehaviour form. Notify hands the subject itself and the event to the registered observers'
 * OnNotify.
 */
using System;
using System.Collections.Generic;

namespace MinoLix
{
    public abstract class ObservedEvent
    {
        protected ObservedEvent() { }
    }

    /// <summary>
    /// Carries one value fixed at construction, since the setter is private.
    /// </summary>
    public class ValueChangedEvent<E> : ObservedEvent
    {
        public E value { get; private set; }
        public ValueChangedEvent(E inValue)
        {
            value = inValue;
        }
    }

    public abstract class SingleObserved : IObserved
    {
        IObserver m_Observer;

        public void AddObserver(IObserver observer)
        {
            // Overwrites any earlier observer, so only the latest registration is notified.
            m_Observer = observer;
        }

        public void RemoveObserver(IObserver observer)
        {
            // Clears the slot whatever observer is passed, even one that was never added.
            m_Observer = null;
        }

        public void Notify(ObservedEvent e)
        {
            m_Observer?.OnNotify(this, e);
        }
    }

    public abstract class MonoSingleObserved : UnityEngine.MonoBehaviour, IObserved
    {
        IObserver m_Observer;

        public void AddObserver(IObserver observer)
        {
            m_Observer = observer;
        }

        public void RemoveObserver(IObserver observer)
        {
            m_Observer = null;
        }

        public void Notify(ObservedEvent e)
        {
            m_Observer?.OnNotify(this, e);
        }
    }

    public class MultiObserved : IObserved
    {
        List<IObserver> m_Observes = new List<IObserver>();
        public void AddObserver(IObserver observer)
        {
            // Null observers and observers already registered are ignored, so the list holds each
            // observer once.
            if (observer == null || m_Observes.Contains(observer)) return;

            m_Observes.Add(observer);
        }

        public void Notify(ObservedEvent e)
        {
            // Count is re-read on every pass, so observers added during a notification are also
            // called in it. Removing an entry at or before the current index during the loop
            // shifts later entries down, and one of them is not called.
            for (int i = 0; i < m_Observes.Count; ++i)
            {
                m_Observes[i]?.OnNotify(this, e);
            }
        }

        public void RemoveObserver(IObserver observer)
        {
            m_Observes.Remove(observer);
        }
    }

    public abstract class MonoMultiObserved : UnityEngine.MonoBehaviour, IObserved
    {
        /// <summary>
        /// Follows the same registration and notification rules as MultiObserved, but on a Unity
        /// component.
        /// </summary>
        List<IObserver> m_Observes = new List<IObserver>();
        public void AddObserver(IObserver observer)
        {
            if (observer == null || m_Observes.Contains(observer)) return;

            m_Observes.Add(observer);
        }

        public void Notify(ObservedEvent e)
        {
            for (int i = 0; i < m_Observes.Count; ++i)
            {
                m_Observes[i]?.OnNotify(this, e);
            }
        }

        public void RemoveObserver(IObserver observer)
        {
            m_Observes.Remove(observer);
        }
    }
}
