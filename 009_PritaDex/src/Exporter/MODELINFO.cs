using System;
using System.Runtime.InteropServices;
using PritaDex.Utility;

namespace PritaDex.Exporter
{
    /// <summary>
    /// An unmanaged array of MESHINFO. Clear frees the meshes' buffers and the array.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MODELINFO
    {
        public int MeshCount;
        public IntPtr Meshes;

        public static MODELINFO CreateFromMeshes(MESHINFO[] meshes)
        {
            MODELINFO info = new MODELINFO();
            StaticFuncs.InitIntPtrFromStructArray(ref info.Meshes, meshes);
            info.MeshCount = (info.Meshes == IntPtr.Zero) ? 0 : meshes.Length;
            return info;
        }

        public void Clear()
        {
            MESHINFO[] meshes = StaticFuncs.ReadPtrToObjectsArray<MESHINFO>(Meshes, MeshCount);
            for (int i = 0; i < meshes.Length; i++)
            {
                meshes[i].Clear();
            }
            StaticFuncs.FreeIntPtr(ref Meshes);
            MeshCount = 0;
        }
    }
}
