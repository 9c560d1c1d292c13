using System;

namespace MinoLix.Core
{
    /// <summary>
    /// Base for a plain class with one shared instance, made on the first call to Instance().
    /// </summary>
    public class TSingleton<T> where T : class
    {
        private static T s_Instance = null;
        private static readonly object s_Lock = new object();

        public static T Instance()
        {
            if (s_Instance == null)
            {
                lock (s_Lock)
                {
                    if (s_Instance == null)
                        s_Instance = (T)Activator.CreateInstance(typeof(T), true);
                }
            }
            return s_Instance;
        }
    }
}
