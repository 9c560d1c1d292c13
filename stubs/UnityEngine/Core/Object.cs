// Engine stand-in: UnityEngine.Object, the base of every engine object (names, ids, Destroy, Instantiate).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;

        int m_Id;
        string m_Name = "";
        internal bool m_Destroyed;

        public Object()
        {
            m_Id = System.Threading.Interlocked.Increment(ref s_NextId);
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        public HideFlags hideFlags { get; set; }

        internal virtual string GetName()
        {
            return m_Name;
        }

        internal virtual void SetName(string value)
        {
            m_Name = value ?? "";
        }

        public int GetInstanceID()
        {
            return m_Id;
        }

        internal void RenewId()
        {
            m_Id = System.Threading.Interlocked.Increment(ref s_NextId);
            m_Destroyed = false;
        }

        internal Object CloneShallow()
        {
            var copy = (Object)MemberwiseClone();
            copy.RenewId();
            return copy;
        }

        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_Destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull)
                return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        public override bool Equals(object other)
        {
            if (other == null)
                return IsNull(this);
            return other is Object o && this == o;
        }

        public override int GetHashCode()
        {
            return m_Id;
        }

        public override string ToString()
        {
            return m_Destroyed ? "null" : name + " (" + GetType().FullName + ")";
        }

        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
                Lifecycle.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
                Lifecycle.DestroyNow(obj);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            // The allowDestroyingAssets flag is ignored in this stub; Unity refuses to destroy an
            // asset unless the flag is true.
            DestroyImmediate(obj);
        }

        /// <summary>
        /// Does nothing in this stub, while Unity keeps the root object alive when another scene is
        /// loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static Object Instantiate(Object original)
        {
            return Copier.Instantiate(original, null, false, false);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Copier.Instantiate(original, null, false, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Copier.Instantiate(original, parent, false, true);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Copier.Instantiate(original, parent, worldPositionStays, true);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        // Components (or objects) on active objects of the scene, in hierarchy order.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject root in Lifecycle.s_Roots.ToArray())
            {
                foreach (GameObject go in root.Subtree())
                {
                    if (!go.activeInHierarchy)
                        continue;
                    if (go is T g)
                        found.Add(g);
                    foreach (Component c in go.m_Components)
                    {
                        if (c is T t && !c.m_Destroyed)
                            found.Add(t);
                    }
                }
            }
            return found.ToArray();
        }
    }
}
