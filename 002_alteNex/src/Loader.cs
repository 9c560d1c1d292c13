/*
 * Resolves functions from a native plugin library and counts how many callers are using it. Start
 * and Destroy share one reference count: onLoad runs only when the count goes from zero to one,
 * and beforeUnload only when it falls back to zero. GetDelegate turns an exported symbol of the
 * library held in libraryHandle into a managed delegate. LibraryInitializer wraps this behind a
 * per-type singleton whose InitModule and UnInitModule become those callbacks.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

namespace alteNex
{
    public static class DynamicLoader
    {
        const string PATH_PREFIX = "/Scripts/MinoLix/Plugins/x86_64";
        const string LIBRARY_PATH = PATH_PREFIX + "/UnityInterfaces.dll";

        /// <summary>
        /// Win32 flag that makes the loader resolve the plugin's own dependencies from the plugin's
        /// folder rather than from the application's folder.
        /// </summary>
        const uint LOAD_WITH_ALTERED_SEARCH_PATH = 0x00000008;
        static readonly string pluginPath = Application.dataPath + LIBRARY_PATH;

        static int referenceCount { get; set; } = 0;
        static IntPtr libraryHandle { get; set; } = IntPtr.Zero;

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern IntPtr LoadLibraryExW(string path, IntPtr hFile, uint dwFlags);

        [DllImport("kernel32")]
        private static extern IntPtr GetProcAddress(IntPtr libraryHandle, string symbolName);

        [DllImport("kernel32")]
        private static extern bool FreeLibrary(IntPtr libraryHandle);

        private static void OpenLibrary()
        {
            libraryHandle = LoadLibraryExW(Path.GetFullPath(pluginPath), IntPtr.Zero, LOAD_WITH_ALTERED_SEARCH_PATH);
            if (libraryHandle == IntPtr.Zero)
            {
                throw new Exception("Couldn't open native library: " + pluginPath);
            }
            Debug.Log("Library loaded : " + Path.GetFileName(pluginPath));
        }
        private static void CloseLibrary()
        {
            // Resetting the handle after freeing makes a second call do nothing.
            if (libraryHandle != IntPtr.Zero)
            {
                FreeLibrary(libraryHandle);
                libraryHandle = IntPtr.Zero;
            }
        }
        public static T GetDelegate<T>(string functionName)
            where T : class
        {
            // T must be a delegate type whose signature matches the native export. A missing
            // symbol throws rather than returning null.
            var symbol = GetProcAddress(libraryHandle, functionName);
            if (symbol == IntPtr.Zero)
            {
                throw new Exception("Couldn't get function: " + functionName);
            }
            
            return Marshal.GetDelegateForFunctionPointer(symbol, typeof(T)) as T;
        }

        public static void Start(Action onLoad)
        {
            // Post-increment means the callback runs only for the first caller. A throwing
            // callback is logged, and the count still stays raised.
            if (referenceCount++ == 0)
            {
                try
                {
                    onLoad?.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogError("DynamicLoader.Start exception: " + e.Message);
                }
            }
        }

        public static void Destroy(Action beforeUnload)
        {
            // The zero check keeps unmatched calls from driving the count negative.
            if (referenceCount == 0)
                return;
            if (--referenceCount == 0)
            {
                try
                {
                    beforeUnload?.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogError("DynamicLoader.OnDestroy exception: " + e.Message);
                }
            }
        }
    }

    public abstract class LibraryInitializer<T> where T : new()
    {
        #region Singleton
        static T sInst = default(T);
        public static T Instance()
        {
            // The first call builds T with its parameterless constructor, and later calls get that
            // same instance.
            if (sInst != null)
                return sInst;
            sInst = new T();
            return sInst;
        }

        protected LibraryInitializer()
        {
        }
        #endregion

        public abstract void InitModule();
        public abstract void UnInitModule();

        public void Init()
        {
            DynamicLoader.Start(InitModule);
        }

        public void UnInit()
        {
            DynamicLoader.Destroy(UnInitModule);
        }

        protected D GetDelegate<D>(string functionName) where D : class
        {
            return DynamicLoader.GetDelegate<D>(functionName);
        }

    }
}
