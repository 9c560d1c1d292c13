using System;
using System.IO;
using System.Reflection;
using MinoLix.Core;
using MinoLix.Core.IO;
using UnityEngine;

namespace Security.Tests
{
    /// <summary>
    /// A fresh process as far as the program can tell: a copy of the tree's data files where it
    /// reads and writes what it does, and every singleton made again. Disposing shuts the program
    /// down through its own exit and puts the paths back.
    /// </summary>
    public sealed class ProgramRoot : IDisposable
    {
        public readonly string Tree = EngineHost.DataRoot;
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "program-" + Guid.NewGuid().ToString("N"));

        public ProgramRoot()
        {
            CopyDir(System.IO.Path.Combine(Tree, "Assets"), System.IO.Path.Combine(Path, "Assets"));
            File.Copy(System.IO.Path.Combine(Tree, "version.ini"), System.IO.Path.Combine(Path, "version.ini"));
            EngineHost.Reset();
            EngineHost.SetScreenSize(1280, 720);
            SetPaths(Path, Path + "/");
            ForgetSingletons();
        }

        public void Dispose()
        {
            EngineHost.Shutdown();
            EngineHost.Reset();
            ForgetSingletons();
            SetPaths(Tree, "");
            if (Directory.Exists(Path))
                Directory.Delete(Path, true);
        }

        /// <summary>
        /// The program's next start on the same files: it shuts down through its own exit and every
        /// singleton is made again.
        /// </summary>
        public void Restart()
        {
            EngineHost.Shutdown();
            EngineHost.Reset();
            EngineHost.SetScreenSize(1280, 720);
            ForgetSingletons();
        }

        void SetPaths(string root, string writable)
        {
            EngineHost.DataRoot = root;
            PathHelper.s_WritablePath = writable;
            PathHelper.s_BaseAssetURI = "";
            typeof(PathHelper).GetField("s_BaseDir", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, root == Tree ? "" : root);
        }

        static void ForgetSingletons()
        {
            foreach (Type t in typeof(TSingleton<>).Assembly.GetTypes())
            {
                for (Type b = t.BaseType; b != null; b = b.BaseType)
                {
                    if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(TSingleton<>) && !b.ContainsGenericParameters)
                        b.GetField("s_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                }
            }
        }

        static void CopyDir(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from))
                File.Copy(f, System.IO.Path.Combine(to, System.IO.Path.GetFileName(f)));
            foreach (string d in Directory.GetDirectories(from))
                CopyDir(d, System.IO.Path.Combine(to, System.IO.Path.GetFileName(d)));
        }
    }
}
