// Engine stand-in: persistent-less UnityEvents holding runtime listeners, and the UnityAction delegates.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        private readonly List<Delegate> m_Calls = new List<Delegate>();

        internal void AddCall(Delegate call)
        {
            if (call != null)
            {
                m_Calls.Add(call);
            }
        }

        internal void RemoveCall(Delegate call)
        {
            if (call != null)
            {
                m_Calls.RemoveAll(c => c.Equals(call));
            }
        }

        // A snapshot, so listeners added or removed during Invoke take effect from the next Invoke, as in Unity;
        // listeners whose target object was destroyed are skipped.
        internal List<Delegate> PrepareInvoke()
        {
            List<Delegate> calls = new List<Delegate>(m_Calls.Count);
            foreach (Delegate call in m_Calls)
            {
                Object target = call.Target as Object;
                if (!ReferenceEquals(target, null) && target == null)
                {
                    continue;
                }
                calls.Add(call);
            }
            return calls;
        }

        public void RemoveAllListeners()
        {
            m_Calls.Clear();
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void Invoke()
        {
            foreach (Delegate call in PrepareInvoke())
            {
                ((UnityAction)call)();
            }
        }
    }

    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in PrepareInvoke())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }
}
