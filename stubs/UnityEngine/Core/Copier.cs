// Engine stand-in: Instantiate, a deep copy of an object tree whose inner references point into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Copier
    {
        const BindingFlags kDeclared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly s_Engine = typeof(Object).Assembly;

        // As the engine serializes: public or [SerializeField], not static, readonly or [NonSerialized].
        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsArray)
                return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializableElement(t.GetGenericArguments()[0]);
            return IsSerializableElement(t);
        }

        static bool IsSerializableElement(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            if (t.IsValueType && t.Assembly == s_Engine)
                return true;
            return !t.IsAbstract && !t.IsInterface && !t.IsArray && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(t);
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, bool hasParent)
        {
            if (Object.IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.m_GameObject;
            if (source == null)
            {
                Object copy = CopyAsset(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            GameObject root = CloneNode(source, map, pairs);
            root.name = source.name + "(Clone)";
            root.m_Placeholder = source.IsPlaceholder;
            foreach (var (from, to) in pairs)
                CopyFields(from, to, map);

            Transform src = source.m_Transform;
            Transform rt = root.m_Transform;
            if (hasParent && !Object.IsNull(parent))
            {
                rt.m_Parent = parent;
                parent.m_Children.Add(rt);
                if (worldPositionStays)
                {
                    rt.rotation = src.rotation;
                    rt.position = src.position;
                }
            }
            else
            {
                Lifecycle.AddRoot(root);
                if (src.m_Parent != null)
                {
                    rt.rotation = src.rotation;
                    rt.position = src.position;
                }
            }
            Lifecycle.Refresh(root);
            return original is GameObject ? root : (Object)map[original];
        }

        static Object CopyAsset(Object original)
        {
            Type t = original.GetType();
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { t }, null);
            if (ctor != null)
                return (Object)ctor.Invoke(new object[] { original });
            return original.CloneShallow();
        }

        static GameObject CloneNode(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.name, false)
            {
                m_ActiveSelf = src.m_ActiveSelf,
                m_Placeholder = src.m_Placeholder,
                m_Blank = src.m_Blank,
                layer = src.layer,
                tag = src.tag,
                hideFlags = src.hideFlags
            };
            map[src] = g;
            if (src.m_Transform is RectTransform)
                RectTransform.Replace(g);
            CopyTransform(src.m_Transform, g.m_Transform);
            map[src.m_Transform] = g.m_Transform;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                    continue;
                Component copy = Component.Create(c.GetType(), g);
                copy.hideFlags = c.hideFlags;
                if (c is Behaviour b)
                    ((Behaviour)copy).m_Enabled = b.m_Enabled;
                g.m_Components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                GameObject cg = CloneNode(child.m_GameObject, map, pairs);
                cg.m_Transform.m_Parent = g.m_Transform;
                g.m_Transform.m_Children.Add(cg.m_Transform);
            }
            return g;
        }

        static void CopyTransform(Transform from, Transform to)
        {
            to.m_LocalPosition = from.m_LocalPosition;
            to.m_LocalRotation = from.m_LocalRotation;
            to.m_LocalScale = from.m_LocalScale;
            if (from is RectTransform a && to is RectTransform b)
            {
                b.m_AnchorMin = a.m_AnchorMin;
                b.m_AnchorMax = a.m_AnchorMax;
                b.m_AnchoredPosition = a.m_AnchoredPosition;
                b.m_SizeDelta = a.m_SizeDelta;
                b.m_Pivot = a.m_Pivot;
                b.m_Z = a.m_Z;
            }
        }

        // Engine components keep all their state; the program's keep what the engine would serialize.
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                bool engine = t.Assembly == s_Engine;
                foreach (FieldInfo f in t.GetFields(kDeclared))
                {
                    if (engine ? f.IsDefined(typeof(NonSerializedAttribute), false) : !IsSerialized(f) || !IsSerializableType(f.FieldType))
                        continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), f.GetValue(to), engine, map));
                }
            }
        }

        static object CopyValue(object v, object fresh, bool engine, Dictionary<object, object> map)
        {
            // A null [Serializable] class field stays null in the copy here, while Unity's
            // serializer has no null for such classes and gives the copy a new instance.
            if (v == null)
                return null;
            if (v is Object o)
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type vt = v.GetType();
            if (vt.IsValueType || v is string)
                return v;
            if (v is Delegate)
                return fresh;
            // Runtime listeners stay behind; the persistent calls go with the copy, pointing into it.
            if (v is UnityEventBase ev)
            {
                var copy = (UnityEventBase)(fresh ?? Activator.CreateInstance(vt, true));
                copy.m_PersistentCalls = (List<PersistentCall>)CopyValue(ev.m_PersistentCalls, null, true, map);
                return copy;
            }
            if (map.TryGetValue(v, out object done))
                return done;
            if (v is Array arr)
            {
                Array copy = Array.CreateInstance(vt.GetElementType(), arr.Length);
                map[v] = copy;
                for (int i = 0; i < arr.Length; ++i)
                    copy.SetValue(CopyValue(arr.GetValue(i), null, engine, map), i);
                return copy;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = fresh != null && fresh.GetType() == vt ? (IList)fresh : (IList)Activator.CreateInstance(vt);
                list.Clear();
                map[v] = list;
                foreach (object item in (IList)v)
                    list.Add(CopyValue(item, null, engine, map));
                return list;
            }
            bool deep = engine ? vt.Assembly == s_Engine || vt.IsDefined(typeof(SerializableAttribute), false) && vt.Assembly != typeof(object).Assembly
                : vt.IsDefined(typeof(SerializableAttribute), false);
            if (!deep)
                return fresh ?? (engine ? v : null);
            object clone = RuntimeHelpers.GetUninitializedObject(vt);
            // The clone is registered before its fields are copied, so shared and circular
            // references survive: two fields holding one [Serializable] object get one shared
            // copy. Unity serializes such plain classes by value, so there each field gets its own
            // copy and cycles are cut at its depth limit.
            map[v] = clone;
            CopyFields(v, clone, map);
            return clone;
        }
    }
}
