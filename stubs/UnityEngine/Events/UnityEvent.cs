// Engine stand-in: UnityEvents holding runtime listeners and the persistent calls a prefab sets, and the UnityAction delegates.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // A call saved with the event: the target component's method, given the object argument if it takes one.
    [Serializable]
    internal sealed class PersistentCall
    {
        public Object m_Target;
        public string m_MethodName;
        public Object m_ObjectArgument;

        internal void Invoke()
        {
            if (m_Target == null)
            {
                return;
            }
            foreach (MethodInfo m in m_Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                ParameterInfo[] ps = m.GetParameters();
                // Only a public instance method with no parameter, or with one the object argument
                // fits, matches here; Unity's persistent calls also take int, float, string and
                // bool arguments.
                if (m.Name == m_MethodName && (ps.Length == 0 || ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(m_ObjectArgument)))
                {
                    m.Invoke(m_Target, ps.Length == 0 ? null : new object[] { m_ObjectArgument });
                    return;
                }
            }
        }
    }

    public abstract class UnityEventBase
    {
        private readonly List<Delegate> m_Calls = new List<Delegate>();
        [SerializeField]
        internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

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
        /// <summary>
        /// Unlike Unity's UnityEvent, this one has no RemoveListener.
        /// </summary>
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void Invoke()
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                call.Invoke();
            }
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
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                // Persistent calls never receive arg0 here; Unity passes it to calls bound as
                // dynamic.
                call.Invoke();
            }
            foreach (Delegate call in PrepareInvoke())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }
}
