// Engine stand-in: UnityEngine.ScriptableObject, a data object outside the scene.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Messages m = Messages.For(type);
            Messages.Call(so, m.Awake);
            Messages.Call(so, m.OnEnable);
            return so;
        }
    }
}
