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
            ForgetSettings();
            foreach (Type t in typeof(TSingleton<>).Assembly.GetTypes())
            {
                for (Type b = t.BaseType; b != null; b = b.BaseType)
                {
                    if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(TSingleton<>) && !b.ContainsGenericParameters)
                        b.GetField("s_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                }
            }
            // The undo histories, one kept per category in a static map.
            typeof(MinoLix.HSAction.ActionManager).GetField("m_ActionManagers", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new System.Collections.Generic.Dictionary<Enum, MinoLix.HSAction.ActionManager>());
        }

        // The user's settings that DefaultProperty keeps in statics once read: back to not read.
        static void ForgetSettings()
        {
            foreach (string name in new[] { "s_strUnit", "s_strResolution", "s_strResolutionList", "s_strAutoSaveInterval", "s_strIsOpenAutoSave", "s_strIgnoreLayerCollision", "s_fRender_Model" })
                Setting(name).SetValue(null, "");
            Setting("n_defaultFov").SetValue(null, 0);
            Setting("lst_vResolution").SetValue(null, null);
            foreach (string name in new[] { "s_appInit_State", "s_fRender_MeshLevel", "s_presetMeshLevel" })
                Setting(name).SetValue(null, -1);
        }

        static FieldInfo Setting(string name)
        {
            return typeof(MinoLix.Game.DefaultProperty).GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
        }

        internal static void CopyDir(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from))
                File.Copy(f, System.IO.Path.Combine(to, System.IO.Path.GetFileName(f)));
            foreach (string d in Directory.GetDirectories(from))
                CopyDir(d, System.IO.Path.Combine(to, System.IO.Path.GetFileName(d)));
        }
    }
}
