// Engine stand-in: finds and calls the message methods (Awake, Update...) a component class declares.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class Messages
    {
        const BindingFlags kDeclared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly Dictionary<Type, Messages> s_Cache = new Dictionary<Type, Messages>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Named = new Dictionary<(Type, string), MethodInfo>();

        public MethodInfo Awake;
        public MethodInfo OnEnable;
        public MethodInfo Start;
        public MethodInfo Update;
        public MethodInfo LateUpdate;
        public MethodInfo OnGUI;
        public MethodInfo OnPostRender;
        public MethodInfo OnDisable;
        public MethodInfo OnDestroy;
        public MethodInfo OnApplicationQuit;

        public bool PerFrame
        {
            get { return Update != null || LateUpdate != null || OnGUI != null || OnPostRender != null; }
        }

        public static Messages For(Type type)
        {
            lock (s_Cache)
            {
                if (!s_Cache.TryGetValue(type, out Messages m))
                {
                    m = new Messages
                    {
                        Awake = Find(type, "Awake"),
                        OnEnable = Find(type, "OnEnable"),
                        Start = Find(type, "Start"),
                        Update = Find(type, "Update"),
                        LateUpdate = Find(type, "LateUpdate"),
                        OnGUI = Find(type, "OnGUI"),
                        OnPostRender = Find(type, "OnPostRender"),
                        OnDisable = Find(type, "OnDisable"),
                        OnDestroy = Find(type, "OnDestroy"),
                        OnApplicationQuit = Find(type, "OnApplicationQuit")
                    };
                    s_Cache[type] = m;
                }
                return m;
            }
        }

        // The parameterless method of that name on the class or any base class, private ones included.
        public static MethodInfo Find(Type type, string name)
        {
            lock (s_Named)
            {
                if (s_Named.TryGetValue((type, name), out MethodInfo found))
                    return found;
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    MethodInfo m = t.GetMethod(name, kDeclared, null, Type.EmptyTypes, null);
                    if (m != null && !m.IsAbstract && !m.ContainsGenericParameters)
                    {
                        found = m;
                        break;
                    }
                }
                s_Named[(type, name)] = found;
                return found;
            }
        }

        // A method taking no argument or one the value fits, for SendMessage.
        public static MethodInfo FindReceiver(Type type, string name, object value)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(kDeclared))
                {
                    if (m.Name != name || m.IsAbstract || m.ContainsGenericParameters)
                        continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0)
                        return m;
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                        return m;
                }
            }
            return null;
        }

        // Calls the method; an exception is logged, as the engine does, and the frame goes on.
        public static object Call(object target, MethodInfo m, object[] args = null)
        {
            if (m == null)
                return null;
            try
            {
                return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }
    }
}
