// Engine stand-in: blank placeholders standing in for prefabs and editor-wired references (art not written).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Placeholders
    {
        const int kMaxDepth = 4;

        [ThreadStatic]
        static int s_Depth;

        // A blank prefab: outside the scene, marked so that whatever is made from it is a placeholder too.
        internal static GameObject MakeAsset(string name)
        {
            return new GameObject(name, false) { m_Placeholder = true };
        }

        internal static GameObject MakeChild(Transform parent, string name)
        {
            var go = new GameObject(name, false) { m_Blank = true };
            if (parent is RectTransform)
                RectTransform.Replace(go);
            go.m_Transform.m_Parent = parent;
            parent.m_Children.Add(go.m_Transform);
            Lifecycle.Refresh(go);
            return go;
        }

        // Engine and outside-library component types a placeholder may be given; the program's own
        // types never are.
        internal static bool MayInvent(Type type)
        {
            return type.Assembly.GetName().Name != "Assembly-CSharp" && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract
                && type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour);
        }

        // Gives each null serialized reference of an engine or outside object type a child named after the field.
        internal static void Fill(Component c)
        {
            if (s_Depth >= kMaxDepth)
                return;
            s_Depth++;
            try
            {
                FillFields(c);
            }
            finally
            {
                s_Depth--;
            }
        }

        static void FillFields(Component c)
        {
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    if (Copier.IsSerialized(f) && f.GetValue(c) == null && (ft.IsArray || ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)))
                    {
                        // A saved prefab's array or list is at least empty.
                        f.SetValue(c, ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft));
                        continue;
                    }
                    bool invent = ft == typeof(GameObject) || MayInvent(ft) || typeof(Transform).IsAssignableFrom(ft);
                    // The program's own component is never made, but the one a prefab file put on the child named after the field is bound.
                    if (!Copier.IsSerialized(f) || !(invent || typeof(Component).IsAssignableFrom(ft)))
                        continue;
                    if (!Object.IsNull(f.GetValue(c) as Object))
                        continue;
                    GameObject child = null;
                    foreach (Transform existing in c.transform.m_Children)
                    {
                        if (existing.m_GameObject.name == f.Name)
                        {
                            child = existing.m_GameObject;
                            break;
                        }
                    }
                    if (child == null && !invent)
                        continue;
                    if (child == null)
                        child = MakeChild(c.transform, f.Name);
                    object value = ft == typeof(GameObject) ? child : (object)child.GetOrInvent(ft);
                    f.SetValue(c, value);
                }
            }
        }
    }
}
