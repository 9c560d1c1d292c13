// Engine stand-in: hands an event to the enabled handler components of an object or of its nearest handling parent.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    internal static class ExecuteEvents
    {
        // Reads the components without GetComponent<T>, which on a placeholder object would invent one.
        internal static List<T> Handlers<T>(GameObject go) where T : class
        {
            List<T> list = new List<T>();
            if (go == null)
            {
                return list;
            }
            foreach (Component c in go.transform.GetComponents<Component>())
            {
                T handler = c as T;
                if (handler == null || c == null)
                {
                    continue;
                }
                // Only Behaviours are filtered here; Unity's ExecuteEvents also skips every
                // component of an object that is inactive in the hierarchy.
                Behaviour behaviour = c as Behaviour;
                if (behaviour != null && !behaviour.isActiveAndEnabled)
                {
                    continue;
                }
                list.Add(handler);
            }
            return list;
        }

        internal static T Find<T>(GameObject go) where T : class
        {
            if (go == null)
            {
                return null;
            }
            foreach (Component c in go.transform.GetComponents<Component>())
            {
                if (c is T found && c != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Takes a one-argument action here; Unity's Execute also takes event data and an
        /// EventFunction&lt;T&gt; of handler and data.
        /// </summary>
        internal static bool Execute<T>(GameObject target, Action<T> functor) where T : class, IEventSystemHandler
        {
            List<T> handlers = Handlers<T>(target);
            foreach (T handler in handlers)
            {
                try
                {
                    functor(handler);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        internal static GameObject GetEventHandler<T>(GameObject root) where T : class, IEventSystemHandler
        {
            if (root == null)
            {
                return null;
            }
            for (Transform t = root.transform; t != null; t = t.parent)
            {
                if (Handlers<T>(t.gameObject).Count > 0)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        internal static GameObject ExecuteHierarchy<T>(GameObject root, Action<T> functor) where T : class, IEventSystemHandler
        {
            GameObject handler = GetEventHandler<T>(root);
            if (handler != null)
            {
                Execute(handler, functor);
            }
            return handler;
        }
    }
}
