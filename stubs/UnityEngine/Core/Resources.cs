// Engine stand-in: UnityEngine.Resources; art is not written, so a load gives a blank placeholder, filled by Assets/Resources/<path>.prefab a line each in order: "[child/path: ]Type [m_field=value ...]" (a reference's value is the path of its object in the prefab; a mesh's is a box's two corners, a material's its name).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine.Events;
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
                // A material asset always has a shader; the blank one has the Standard shader it is taken to have.
                if (made is Material material && material.shader == null)
                    material.shader = Shader.Find("Standard");
                s_Loaded[key] = made;
                return made;
            }
        }

        // A blank prefab, laid out by a RectTransform under Prefab/UI/. A line of its file puts the component
        // of that full type name on the prefab or on the child (made if missing; UnityEngine.GameObject is the
        // object itself) and sets its fields as a saved prefab does (numbers, true/false, x,y; a|b|c for a list).
        static GameObject Prefab(string path, string name)
        {
            GameObject go = Placeholders.MakeAsset(name);
            if (path.StartsWith("Prefab/UI/", StringComparison.Ordinal))
                RectTransform.Replace(go);
            string file = Application.dataPath + "/Resources/" + path + ".prefab";
            if (File.Exists(file))
                Read(go, File.ReadAllLines(file), file);
            return go;
        }

        // The lines of a prefab file (or of a text asset bundle, see AssetBundle) applied to go in order;
        // a child path that go lacks is made.
        internal static void Read(GameObject go, string[] lines, string file)
        {
            foreach (string line in lines)
            {
                int colon = line.IndexOf(':');
                GameObject target = colon < 0 ? go : Child(go.transform, line.Substring(0, colon).Trim());
                // A value with spaces (a path through "Item Label") is written in double quotes.
                var words = new List<string>();
                foreach (Match m in Regex.Matches(line.Substring(colon + 1), "[^\\s\"]+(\"[^\"]*\")?"))
                    words.Add(m.Value.Replace("\"", ""));
                if (words.Count == 0)
                    continue;
                Type t = null;
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    t = t ?? a.GetType(words[0]);
                if (t == null)
                    throw new TypeLoadException(file + ": no type " + words[0]);
                object o = target;
                if (t != typeof(GameObject))
                {
                    Component c = Lifecycle.AddComponent(target, t, false);
                    o = c;
                }
                for (int i = 1; i < words.Count; ++i)
                {
                    string[] kv = words[i].Split('=', 2);
                    FieldInfo f = null;
                    for (Type ot = o.GetType(); f == null && ot != null; ot = ot.BaseType)
                        f = ot.GetField(kv[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (f == null)
                        throw new MissingFieldException(file + ": no field " + kv[0] + " in " + t);
                    f.SetValue(o, typeof(UnityEventBase).IsAssignableFrom(f.FieldType) ? Call(f.FieldType, kv[1], target, go) : Value(f.FieldType, kv[1], go));
                }
                // Blanks only for the references the line leaves unset, so that none stands beside an
                // object the line names.
                if (o is Component made && go.m_Placeholder)
                    Placeholders.Fill(made);
            }
        }

        static GameObject Child(Transform t, string path)
        {
            foreach (string part in path.Split('/'))
            {
                t = t.Find(part) ?? Placeholders.MakeChild(t, part).transform;
                t.m_GameObject.m_Blank = false;
            }
            return t.gameObject;
        }

        // A reference field (an object, or an array or list of them) names its objects by their paths in
        // the prefab, comma-separated; a component type takes that component of the object.
        static object Value(Type type, string text, GameObject prefab)
        {
            bool list = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
            Type element = type.IsArray ? type.GetElementType() : list ? type.GetGenericArguments()[0] : type;
            if (!typeof(Object).IsAssignableFrom(element))
                return Value(type, text);
            if (element == typeof(Mesh))
                return Box(text);
            var found = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
            foreach (string path in text.Split(','))
            {
                if (element == typeof(Material))
                {
                    found.Add(MakeMaterial(path));
                    continue;
                }
                GameObject target = prefab.transform.Find(path).gameObject;
                found.Add(element == typeof(GameObject) ? target : (object)target.GetOrInvent(element));
            }
            if (list)
                return found;
            if (!type.IsArray)
                return found[0];
            Array array = Array.CreateInstance(element, found.Count);
            found.CopyTo(array, 0);
            return array;
        }

        // An event's persistent call, "Type.Method(path)": the method of the nearest component of that full type
        // name at or above the line's object, given the object at path in the prefab ("()" for none).
        static object Call(Type type, string text, GameObject target, GameObject prefab)
        {
            var e = (UnityEventBase)Activator.CreateInstance(type, true);
            int open = text.IndexOf('(');
            int dot = text.LastIndexOf('.', open);
            var call = new PersistentCall { m_MethodName = text.Substring(dot + 1, open - dot - 1) };
            for (Transform t = target.transform; Object.IsNull(call.m_Target) && t != null; t = t.parent)
                call.m_Target = t.GetComponents<Component>().FirstOrDefault(c => c.GetType().FullName == text.Substring(0, dot));
            string arg = text.Substring(open + 1, text.Length - open - 2);
            if (arg != "")
                call.m_ObjectArgument = prefab.transform.Find(arg).gameObject;
            e.m_PersistentCalls.Add(call);
            return e;
        }

        // A mesh no prefab path holds: "x0,y0,z0,x1,y1,z1" is the box between those two corners.
        static Mesh Box(string text)
        {
            string[] n = text.Split(',');
            Func<int, float> at = i => float.Parse(n[i], CultureInfo.InvariantCulture);
            return Primitives.Box(new Vector3(at(0), at(1), at(2)), new Vector3(at(3), at(4), at(5)));
        }

        // A material no prefab path holds: named by the text, its texture a blank of that name (art is not written).
        static Material MakeMaterial(string name)
        {
            return new Material(Shader.Find("Standard")) { name = name, mainTexture = new Texture2D(1, 1) { name = name } };
        }

        static object Value(Type type, string text)
        {
            // A list of what is made from text, such as a dropdown's options: the items separated by '|'.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (string item in text.Split('|'))
                    list.Add(Activator.CreateInstance(type.GetGenericArguments()[0], item));
                return list;
            }
            if (type != typeof(Vector2))
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            string[] xy = text.Split(',');
            return new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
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
