// Engine stand-in: the scene's roots and the life of components (Awake, OnEnable, Start, Update, destroy).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        internal static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<Behaviour> s_PendingStart = new List<Behaviour>();
        static readonly List<Behaviour> s_PerFrame = new List<Behaviour>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();

        internal static void AddRoot(GameObject go)
        {
            if (!go.m_InRoots)
            {
                go.m_InRoots = true;
                s_Roots.Add(go);
            }
        }

        internal static void RemoveRoot(GameObject go)
        {
            if (go.m_InRoots)
            {
                go.m_InRoots = false;
                s_Roots.Remove(go);
            }
        }

        internal static Component AddComponent(GameObject go, Type type, bool live)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));
            if (go.m_Destroyed)
                throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.m_Transform is RectTransform))
                    return RectTransform.Replace(go);
                return type.IsInstanceOfType(go.m_Transform) ? go.m_Transform : null;
            }
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("Cannot add a component of type " + type.Name + " to " + go.name);
                return null;
            }
            // A second component of a DisallowMultipleComponent type gives null here with no
            // message at all, while Unity also logs that such a component is already on the
            // object.
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && HasComponent(go, type))
                return null;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && !HasComponent(go, t))
                        AddComponent(go, t, live);
                }
            }
            Component comp = Component.Create(type, go);
            go.m_Components.Add(comp);
            if (live)
            {
                if (go.IsPlaceholder)
                    Placeholders.Fill(comp);
                Wake(comp);
            }
            return comp;
        }

        static bool HasComponent(GameObject go, Type t)
        {
            foreach (Component c in go.m_Components)
            {
                if (t.IsInstanceOfType(c) && !c.m_Destroyed)
                    return true;
            }
            return false;
        }

        // Awake and OnEnable for one component, if its object is live in the scene.
        static void Wake(Component c)
        {
            GameObject go = c.m_GameObject;
            if (c.m_Destroyed || go == null || !go.IsLive)
                return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Messages.Call(c, Messages.For(c.GetType()).Awake);
            }
            if (c is Behaviour b && b.m_Enabled && !b.m_EnabledCalled && !b.m_Destroyed && go.IsLive)
                Enable(b);
        }

        // Brings every component under the object in line with its active state.
        internal static void Refresh(GameObject root)
        {
            foreach (GameObject go in root.Subtree())
            {
                if (go.m_Destroyed)
                    continue;
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c.m_Destroyed || c.m_GameObject != go)
                        continue;
                    if (go.IsLive)
                    {
                        Wake(c);
                    }
                    else
                    {
                        if (c is Behaviour b && b.m_EnabledCalled)
                            Disable(b);
                        if (c is MonoBehaviour mb)
                            Coroutines.StopMatching(mb, null);
                    }
                }
            }
        }

        internal static void RefreshEnabled(Behaviour b)
        {
            if (b.m_Destroyed || b.m_GameObject == null)
                return;
            if (b.m_Enabled)
                Wake(b);
            else if (b.m_EnabledCalled)
                Disable(b);
        }

        static void Enable(Behaviour b)
        {
            b.m_EnabledCalled = true;
            Messages m = Messages.For(b.GetType());
            if (!b.m_StartQueued)
            {
                b.m_StartQueued = true;
                s_PendingStart.Add(b);
            }
            if (m.PerFrame)
                s_PerFrame.Add(b);
            Messages.Call(b, m.OnEnable);
        }

        static void Disable(Behaviour b)
        {
            b.m_EnabledCalled = false;
            s_PerFrame.Remove(b);
            Messages.Call(b, Messages.For(b.GetType()).OnDisable);
        }

        // Start for every enabled behaviour that has not started yet, including ones made meanwhile.
        internal static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (Behaviour b in s_PendingStart.ToArray())
                {
                    if (b.m_Destroyed)
                    {
                        s_PendingStart.Remove(b);
                        continue;
                    }
                    if (!b.m_EnabledCalled || b.m_Started)
                        continue;
                    b.m_Started = true;
                    s_PendingStart.Remove(b);
                    any = true;
                    object result = Messages.Call(b, Messages.For(b.GetType()).Start);
                    if (result is IEnumerator routine && b is MonoBehaviour mb)
                        mb.StartCoroutine(routine);
                }
            }
        }

        internal static void RunUpdate()
        {
            foreach (Behaviour b in s_PerFrame.ToArray())
            {
                if (b.m_EnabledCalled && b.m_Started && !b.m_Destroyed)
                    Messages.Call(b, Messages.For(b.GetType()).Update);
            }
        }

        internal static void RunLateUpdate()
        {
            foreach (Behaviour b in s_PerFrame.ToArray())
            {
                if (b.m_EnabledCalled && b.m_Started && !b.m_Destroyed)
                    Messages.Call(b, Messages.For(b.GetType()).LateUpdate);
            }
        }

        internal static void RunOnGUI()
        {
            // OnGUI runs once a frame here, with a Repaint event only; Unity calls it several
            // times a frame, with a Layout event before each other event and once for each input
            // event.
            Event.s_Current = Event.s_Repaint;
            foreach (Behaviour b in s_PerFrame.ToArray())
            {
                if (b.m_EnabledCalled && b.m_Started && !b.m_Destroyed)
                    Messages.Call(b, Messages.For(b.GetType()).OnGUI);
            }
        }

        // Each enabled camera renders (drawing nothing), then calls OnPostRender of the behaviours beside it.
        internal static void RunPostRender()
        {
            foreach (Behaviour b in s_PerFrame.ToArray())
            {
                System.Reflection.MethodInfo post = Messages.For(b.GetType()).OnPostRender;
                Camera camera = b.m_GameObject?.Own<Camera>();
                if (post != null && b.m_EnabledCalled && b.m_Started && !b.m_Destroyed && camera != null && camera.isActiveAndEnabled)
                    Messages.Call(b, post);
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!s_DestroyQueue.Contains(obj))
                s_DestroyQueue.Add(obj);
        }

        internal static void RunDestroyQueue()
        {
            while (s_DestroyQueue.Count > 0)
            {
                Object[] queued = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (Object o in queued)
                    DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
                return;
            if (obj is GameObject go)
            {
                List<GameObject> tree = go.Subtree();
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        if (c is Behaviour b && b.m_EnabledCalled)
                            Disable(b);
                    }
                }
                go.m_Transform.Detach();
                // As in the engine, every OnDestroy of the tree runs before any of its components is gone.
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.m_Components.ToArray())
                        WillDestroy(c);
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.m_Components.ToArray())
                        DestroyComponent(c);
                    g.m_Destroyed = true;
                }
            }
            else if (obj is Transform t)
            {
                if (t.m_GameObject.m_Transform == t)
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                else
                    t.m_Destroyed = true;
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b && b.m_EnabledCalled)
                    Disable(b);
                DestroyComponent(c);
                c.m_GameObject.m_Components.Remove(c);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        static void WillDestroy(Component c)
        {
            if (c.m_Destroyed)
                return;
            if (c is MonoBehaviour mb)
            {
                Coroutines.StopMatching(mb, null);
                Invokes.Cancel(mb);
            }
            if (c.m_Awoken)
            {
                c.m_Awoken = false;
                Messages.Call(c, Messages.For(c.GetType()).OnDestroy);
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed)
                return;
            WillDestroy(c);
            c.m_Destroyed = true;
            if (c is Behaviour b)
            {
                s_PerFrame.Remove(b);
                s_PendingStart.Remove(b);
            }
        }

        internal static void Quit()
        {
            foreach (GameObject root in s_Roots.ToArray())
            {
                foreach (Behaviour b in root.GetComponentsInChildren<Behaviour>(true))
                {
                    if (b.isActiveAndEnabled)
                        Messages.Call(b, Messages.For(b.GetType()).OnApplicationQuit);
                }
            }
        }

        internal static void DestroyAll()
        {
            foreach (GameObject root in s_Roots.ToArray())
                DestroyNow(root);
            s_Roots.Clear();
            s_PendingStart.Clear();
            s_PerFrame.Clear();
            s_DestroyQueue.Clear();
        }
    }
}
