// Engine stand-in: MonoBehaviour.Invoke timers.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Invokes
    {
        sealed class Pending
        {
            public MonoBehaviour Owner;
            public string Method;
            public double At;
        }

        static readonly List<Pending> s_Pending = new List<Pending>();

        internal static void Add(MonoBehaviour owner, string method, float delay)
        {
            s_Pending.Add(new Pending { Owner = owner, Method = method, At = Time.s_Time + delay });
        }

        internal static void Cancel(MonoBehaviour owner)
        {
            s_Pending.RemoveAll(p => p.Owner == (object)owner);
        }

        internal static void Clear()
        {
            s_Pending.Clear();
        }

        internal static void Run()
        {
            foreach (Pending p in s_Pending.ToArray())
            {
                if (Object.IsNull(p.Owner))
                {
                    s_Pending.Remove(p);
                    continue;
                }
                if (Time.s_Time < p.At - 1e-6 || !s_Pending.Remove(p))
                    continue;
                MethodInfo m = Messages.Find(p.Owner.GetType(), p.Method);
                if (m == null)
                    Debug.LogError("Trying to Invoke method: " + p.Owner.GetType().Name + "." + p.Method + " couldn't be called.");
                else
                    Messages.Call(p.Owner, m);
            }
        }
    }
}
