// Engine stand-in: UnityEngine.Resources; art is not written, so a load gives a blank placeholder (a prefab may name its scripts).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> s_Loaded = new Dictionary<(string, Type), Object>();

        // Without a type the blank is what the path's top folder holds: Textures/, Materials/, Prefab/.
        public static Object Load(string path)
        {
            string top = path == null || path.IndexOf('/') < 0 ? "" : path.Substring(0, path.IndexOf('/'));
            Type kind = top == "Textures" ? typeof(Texture2D) : top == "Materials" ? typeof(Material) : top == "Prefab" ? typeof(GameObject) : typeof(Object);
            return Load(path, kind);
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        // A blank object of the asked type named after the path; a prefab is an empty placeholder GameObject.
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            lock (s_Loaded)
            {
                var key = (path, systemTypeInstance);
                if (s_Loaded.TryGetValue(key, out Object done) && !Object.IsNull(done))
                    return done;
                string name = path.Substring(path.LastIndexOf('/') + 1);
                Object made = systemTypeInstance == typeof(GameObject) ? Prefab(path, name) : Blank(systemTypeInstance, name);
                if (made != null)
                    made.name = name;
                s_Loaded[key] = made;
                return made;
            }
        }

        // A blank prefab, laid out by a RectTransform under Prefab/UI/; Assets/Resources/<path>.prefab,
        // where the program needs a prefab's scripts, names them (full type names, one a line).
        static GameObject Prefab(string path, string name)
        {
            GameObject go = Placeholders.MakeAsset(name);
            if (path.StartsWith("Prefab/UI/", StringComparison.Ordinal))
                RectTransform.Replace(go);
            string file = Application.dataPath + "/Resources/" + path + ".prefab";
            if (!File.Exists(file))
                return go;
            foreach (string line in File.ReadAllLines(file))
            {
                if (line.Trim().Length == 0)
                    continue;
                Type t = null;
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    t = t ?? a.GetType(line.Trim());
                Placeholders.Fill(Lifecycle.AddComponent(go, t ?? throw new TypeLoadException(file + ": no type " + line.Trim()), false));
            }
            return go;
        }

        static Object Blank(Type type, string name)
        {
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (!Placeholders.MayInvent(type))
                    return null;
                return Lifecycle.AddComponent(Placeholders.MakeAsset(name), type, false);
            }
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type))
                return null;
            // The simplest constructor that works: sizes of 1 (a texture 1 by 1), references null.
            var ctors = new List<ConstructorInfo>(type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic));
            ctors.Sort((a, b) => Cost(a).CompareTo(Cost(b)));
            foreach (ConstructorInfo c in ctors)
            {
                ParameterInfo[] ps = c.GetParameters();
                if (Cost(c) >= 1000)
                    break;
                object[] args = new object[ps.Length];
                for (int i = 0; i < ps.Length; ++i)
                    args[i] = ps[i].ParameterType == typeof(int) ? (object)1 : null;
                try
                {
                    return (Object)c.Invoke(args);
                }
                catch (TargetInvocationException)
                {
                }
            }
            var o = (Object)RuntimeHelpers.GetUninitializedObject(type);
            o.RenewId();
            return o;
        }

        static int Cost(ConstructorInfo c)
        {
            int cost = 0;
            foreach (ParameterInfo p in c.GetParameters())
                cost += p.ParameterType == typeof(int) ? 1 : p.ParameterType.IsValueType ? 1000 : 10;
            return cost;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }

        internal static void Clear()
        {
            lock (s_Loaded)
                s_Loaded.Clear();
        }
    }
}
