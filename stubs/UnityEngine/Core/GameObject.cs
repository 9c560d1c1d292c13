// Engine stand-in: UnityEngine.GameObject, a node of the scene tree holding components.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_InRoots;
        internal bool m_Placeholder;
        // A child made under a placeholder that no prefab file names: no art and no place on the screen.
        internal bool m_Blank;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components)
                AddComponent(t);
        }

        // An unregistered object is outside the scene: an asset, or a copy being built.
        internal GameObject(string name, bool register)
        {
            this.name = name;
            m_Transform = (Transform)Component.Create(typeof(Transform), this);
            m_Components.Add(m_Transform);
            if (register)
                Lifecycle.AddRoot(this);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        // A field, so that a prefab file's line may set it (m_Layer=N).
        int m_Layer;

        /// <summary>
        /// In this stub, any int is stored as the layer. The engine accepts only layers 0 to 31 and
        /// logs an error for any other value.
        /// </summary>
        public int layer
        {
            get { return m_Layer; }
            set { m_Layer = value; }
        }

        public string tag
        {
            get { return m_Tag; }
            set { m_Tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return m_Tag == tag;
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                        return false;
                }
                return true;
            }
        }

        // Active and part of the scene: the state in which messages are sent.
        internal bool IsLive
        {
            get { return activeInHierarchy && InScene; }
        }

        internal bool InScene
        {
            get { return m_Transform.root.m_GameObject.m_InRoots; }
        }

        internal bool IsPlaceholder
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    if (t.m_GameObject.m_Placeholder)
                        return true;
                }
                return false;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
                return;
            m_ActiveSelf = value;
            Lifecycle.Refresh(this);
        }

        // This object and every descendant, parents before children.
        internal List<GameObject> Subtree()
        {
            var list = new List<GameObject>();
            var stack = new Stack<Transform>();
            stack.Push(m_Transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                list.Add(t.m_GameObject);
                for (int i = t.m_Children.Count - 1; i >= 0; --i)
                    stack.Push(t.m_Children[i]);
            }
            return list;
        }

        public static GameObject Find(string name)
        {
            if (name == null)
                return null;
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string first = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject root in Lifecycle.s_Roots.ToArray())
                {
                    if (root.name != first || !root.m_ActiveSelf)
                        continue;
                    Transform t = slash < 0 ? root.m_Transform : root.m_Transform.Find(path.Substring(slash + 1));
                    if (t != null && t.m_GameObject.activeInHierarchy)
                        return t.m_GameObject;
                }
                return null;
            }
            foreach (GameObject root in Lifecycle.s_Roots.ToArray())
            {
                foreach (GameObject go in root.Subtree())
                {
                    if (go.name == name && go.activeInHierarchy)
                        return go;
                }
            }
            return null;
        }

        /// <summary>
        /// In this stub, a tag that is not defined gives null. The engine throws a UnityException
        /// for a tag that is not defined in its tag list.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject root in Lifecycle.s_Roots.ToArray())
            {
                foreach (GameObject go in root.Subtree())
                {
                    if (go.m_Tag == tag && go.activeInHierarchy)
                        return go;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }

        /// <summary>
        /// In this stub, every primitive type gets a sphere mesh and a MeshCollider. The engine
        /// builds the named shape and gives a cube, sphere or capsule a BoxCollider, SphereCollider
        /// or CapsuleCollider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            Mesh mesh = Primitives.Sphere();
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            go.AddComponent<MeshRenderer>();
            go.AddComponent<MeshCollider>().sharedMesh = mesh;
            return go;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Lifecycle.AddComponent(this, componentType, true);
        }

        // The first component of the type. Asked by a type held in a variable, as a check whether the
        // object has one, a placeholder is given none.
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                    return c;
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetOrInvent(typeof(T));
        }

        // The first component of the type; a placeholder gets any engine component it lacks.
        internal Component GetOrInvent(Type type)
        {
            Component c = GetComponent(type);
            if (c == null && Placeholders.MayInvent(type) && IsPlaceholder)
                return AddComponent(type);
            return c;
        }

        internal T Own<T>() where T : class
        {
            foreach (Component c in m_Components)
            {
                if (c is T t && !c.m_Destroyed)
                    return t;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_Components)
            {
                if (c is T t && !c.m_Destroyed)
                    list.Add(t);
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (GameObject go in Subtree())
            {
                if (!includeInactive && !go.activeInHierarchy)
                    continue;
                foreach (Component c in go.m_Components)
                {
                    if (c is T t && !c.m_Destroyed)
                        list.Add(t);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            T[] all = GetComponentsInParent<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInParent<T>()
        {
            return GetComponentsInParent<T>(false);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var list = new List<T>();
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                GameObject go = t.m_GameObject;
                if (!includeInactive && !go.activeInHierarchy)
                    continue;
                foreach (Component c in go.m_Components)
                {
                    if (c is T found && !c.m_Destroyed)
                        list.Add(found);
                }
            }
            return list.ToArray();
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null);
        }

        // Calls the named method on every script of this object, with the value if it takes one.
        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (Component c in m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour) || c.m_Destroyed)
                        continue;
                    MethodInfo m = Messages.FindReceiver(c.GetType(), methodName, value);
                    if (m == null)
                        continue;
                    received = true;
                    object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
                    Messages.Call(c, m, args);
                }
            }
            if (!received)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}
