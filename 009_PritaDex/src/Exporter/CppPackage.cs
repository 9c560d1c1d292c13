/*
 * Bridges a Unity object hierarchy to a native package object through P/Invoke. An instance holds
 * one native handle, either created by the parameterless constructor or adopted from an existing
 * one, and each instance method passes that handle to the native entry point of the same name.
 * Init drives the export. EnumModel collects mesh filters that have a MeshRenderer, EnumMaterials
 * turns their shared materials into unique HSMaterial entries plus a texture map, and Init then
 * adds meshes, materials and textures to the package in that order. SeralizeIn and SeralizeOut
 * pass a file name to the native package, and Destroy releases the handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

using PritaDex.Utility;
using UnityEngine;

namespace PritaDex.Exporter
{
    public class CppPackage
    {
        //共用的函数接口
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern IntPtr CreatePackageInstance();

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void DestroyPackageInstance(IntPtr id);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern bool SeralizePackageIn(IntPtr id, string name);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern bool SeralizePackageOut(IntPtr id, string name);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern IntPtr GetMaterial(IntPtr id, int nIndex);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int GetMaterialCount(IntPtr id);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern IntPtr GetMesh(IntPtr id, int nIndex);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int GetMeshCount(IntPtr id);

        /// <summary>
        /// Unlike the other getters, this returns nothing and takes a caller-supplied pointer as
        /// its third argument; the public GetTexture(int) prepares that pointer and reads it back.
        /// </summary>
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void GetTexture(IntPtr id, int nIndex, IntPtr ptr);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int GetTextureCount(IntPtr id);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void AddMesh(IntPtr id, IntPtr MeshId);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void AddMaterial(IntPtr id, IntPtr MaterialId);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void AddTgaData(IntPtr id, IntPtr tga);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void SetPlacement(IntPtr id, int place);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int GetPlacement(IntPtr id);

        /// <summary>
        /// Takes a pointer to a marshaled FILEINFO rather than a string; the public SetPackgeName
        /// builds that structure from a name.
        /// </summary>
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void SetPackgeName(IntPtr id, IntPtr info);

        /// <summary>
        /// Holds the native package handle used by every wrapper method. It is public, so other
        /// code can read it or pass it straight to native calls.
        /// </summary>
        public IntPtr m_PackageId = IntPtr.Zero;

        public CppPackage()
        {
            m_PackageId = CreatePackageInstance();
        }

        /// <summary>
        /// Adopts a handle obtained elsewhere without creating a new native instance, so calling
        /// Destroy on this wrapper releases that same shared object.
        /// </summary>
        public CppPackage(IntPtr PackId)
        {
            m_PackageId = PackId;
        }

        public int GetErrorCode()
        {
            return DataUtilsWrapper.GetErrorCode(m_PackageId);
        }

        /// <summary>
        /// Releases the native instance, but the field keeps its old value, so the wrapper should
        /// not be used after this call.
        /// </summary>
        public void Destroy()
        {
            DestroyPackageInstance(m_PackageId);
        }

        public bool SeralizeIn(string name)
        {
            // The name is turned into bytes with Encoding.Default and those bytes are decoded as
            // UTF-8; the resulting string is what the ANSI marshaler hands to the native side.
            string cname;
            cname = Encoding.UTF8.GetString(Encoding.Default.GetBytes(name));  //解决中文溢出
            return SeralizePackageIn(m_PackageId, cname);
        }

        public bool SeralizeOut(string name)
        {
            // Applies the same name conversion as SeralizeIn before the ANSI call.
            string cname;
            cname = Encoding.UTF8.GetString(Encoding.Default.GetBytes(name));  //解决中文溢出
            return SeralizePackageOut(m_PackageId, cname);
        }

        /// <summary>
        /// Returns the raw native material handle at nIndex, which is passed through unchecked;
        /// callers pair this with GetMaterialCount to iterate.
        /// </summary>
        public IntPtr GetMaterial(int nIndex)
        {
            var ret = GetMaterial(m_PackageId, nIndex);
            return (ret);
        }

        public int GetMaterialCount()
        {
            return GetMaterialCount(m_PackageId);
        }

        public IntPtr GetMesh(int nIndex)
        {
            var ret = GetMesh(m_PackageId, nIndex);
            return (ret);
        }

        public int GetMeshCount()
        {
            return GetMeshCount(m_PackageId);
        }

        public TGAFILE GetTexture(int nIndex)
        {
            TGAFILE TgaPtr = new TGAFILE();
            var outPtr = IntPtr.Zero;
            // outPtr is passed by ref, so the helper sets it from the empty TGAFILE. After the
            // native call, PtrToStructure copies whatever sits at that address into the returned
            // TGAFILE.
            StaticFuncs.InitIntPtrFromStruct(ref outPtr, TgaPtr);
            GetTexture(m_PackageId, nIndex, outPtr);
            return (TGAFILE)Marshal.PtrToStructure(outPtr, typeof(TGAFILE));
        }

        public int GetTextureCount()
        {
            return GetTextureCount(m_PackageId);
        }

        public void AddMesh(CppMesh mesh)
        {
            // Only the mesh's native handle from GetInPtr crosses to native code, not its managed
            // data.
            AddMesh(m_PackageId, mesh.GetInPtr());
        }

        public void AddMaterial(CppMaterial material)
        {
            AddMaterial(m_PackageId, material.GetInPtr());
        }

        public void AddTgaData(TGAFILE tga)
        {
            // Copies the managed TGAFILE into freshly allocated unmanaged memory sized by
            // Marshal.SizeOf, so the native call receives a flat pointer to the marshaled layout.
            IntPtr matPtr = Marshal.AllocHGlobal(Marshal.SizeOf(tga));
            // The third argument false skips DestroyStructure on the target, which is freshly
            // allocated memory.
            Marshal.StructureToPtr(tga, matPtr, false);
            AddTgaData(m_PackageId, matPtr);
        }

        public void SetPlacement(int place)
        {
            SetPlacement(m_PackageId, place);
        }

        public int GetPlacement()
        {
            return GetPlacement(m_PackageId);
        }

        public void SetPackgeName(string MatName)
        {
            // Builds a FILEINFO from the name and copies it into unmanaged memory, the same
            // pattern AddTgaData uses, because the native setter takes a pointer rather than a
            // string.
            FILEINFO info = FILEINFO.DefaultConstruct();
            info.InitFromString(MatName);
            IntPtr matPtr = Marshal.AllocHGlobal(Marshal.SizeOf(info));
            Marshal.StructureToPtr(info, matPtr, false);
            SetPackgeName(m_PackageId, matPtr);
        }

        //一些数据的导出接口
        public static void EnumModel(GameObject obj, ref List<MeshFilter> meshes)
        {
            // A null root leaves meshes exactly as the caller passed it. Otherwise the list is
            // replaced by a new one, so anything already in the caller's list is discarded.
            if (null == obj)
                return;
            meshes = new List<MeshFilter>();
            // first enumerate all repeated mesh and materials!
            var MeshFilters = obj.GetComponentsInChildren<MeshFilter>();
            // GetComponentsInChildren includes obj itself and, with no argument, skips inactive
            // objects. Filters whose object lacks a MeshRenderer are dropped; for example, 3
            // filters where 1 has no renderer yield a list of 2.
            foreach (var filter in MeshFilters)
            {
                if (filter.gameObject != null && filter.gameObject.GetComponent<MeshRenderer>() != null)
                {
                    meshes.Add(filter);
                }
            }
        }

        //从mesh renderers来确定有哪些材质
        public static void EnumMaterials(List<MeshFilter> meshes, ref List<HSMaterial> materials, ref Dictionary<string, TGADATA> textures)
        {
            // Null collections are created here, so callers may pass null and always get non-null
            // results back. Non-null collections are appended to, which lets several calls
            // accumulate into the same list and dictionary.
            if (materials == null)
            {
                materials = new List<HSMaterial>();
            }
            if (textures == null)
            {
                textures = new Dictionary<string, TGADATA>();
            }
            foreach (var mesh in meshes)
            {
                // Assumes each filter's object has a MeshRenderer, which EnumModel guarantees for
                // the lists it builds; a filter without one would fail on sharedMaterials below.
                var mRenderer = mesh.gameObject.GetComponent<MeshRenderer>();
                var unityMesh = mesh.sharedMesh;

                if (unityMesh.subMeshCount > 0)
                {
                    for (int m = 0; m < unityMesh.subMeshCount && m < mRenderer.sharedMaterials.Length; m++)
                    {
                        // Submeshes beyond the renderer's shared materials are skipped. For
                        // example, 3 submeshes with 2 materials stops after m = 1.
                        Material mat = mRenderer.sharedMaterials[m];
                        // 避免重复材质!
                        int nIndex = materials.FindIndex(material => material != null && material.m_Material == mat);
                        // FindIndex compares Unity Material references, so a material shared by
                        // several meshes or submeshes yields one HSMaterial and gathers its
                        // textures once. For example, two meshes both using material A give a
                        // single entry.
                        if (nIndex <= -1)
                        {
                            HSMaterial hsmat = new HSMaterial(mat);
                            materials.Add(hsmat);
                            hsmat.GatherTextures(ref textures);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Fills this package from obj's hierarchy; with bMatPack true, meshes are not added here,
        /// while materials and textures always are. Nothing is cleared first, so calling it twice
        /// adds everything again.
        /// </summary>
        public void Init(GameObject obj, bool bMatPack)
        {
            if (null == obj)
                return;
            // first enumerate all repeated mesh and materials!
            List<MeshFilter> MeshFilters = new List<MeshFilter>();
            EnumModel(obj, ref MeshFilters);

            // second enumerate materials and textures render objects!
            List<HSMaterial> MeshMaterials = null;
            Dictionary<String, TGADATA> Textures = null;
            // After this call both collections are non-null because EnumMaterials creates them, so
            // the Count reads below never hit null, even when obj has no meshes.
            EnumMaterials(MeshFilters, ref MeshMaterials, ref Textures);

            // not bat pack, need pack meshes! if pack with the materials, materials init task process will pack all meshes!
            if (!bMatPack && MeshFilters.Count > 0)
            {
                // Creates one CppMesh per filter so that index j lines up between cppMeshes and
                // MeshFilters. Each mesh is named from its filter's object name and filled from
                // that GameObject before it is added.
                var cppMeshes = new CppMesh[MeshFilters.Count];
                for (int j = 0; j < cppMeshes.Length; j++)
                {
                    // create id
                    cppMeshes[j] = new CppMesh();
                    // set name
                    cppMeshes[j].SetMeshName(StaticFuncs.ResourceNameOfInstance(MeshFilters[j].name));
                    // init from instance
                    CppMesh.InitFromMesh(MeshFilters[j].gameObject, ref cppMeshes[j]);
                    // add to package
                    AddMesh(cppMeshes[j]);
                }
            }
            // output materials
            int nMatCount = MeshMaterials.Count;
            if (nMatCount > 0)
            {
                var cMatInfo = new CppMaterial[nMatCount];
                for (int i = 0; i < nMatCount; i++)
                {
                    // Each HSMaterial's m_MatInfo gets its name and is added in the order its
                    // material was first met in EnumMaterials.
                    cMatInfo[i] = MeshMaterials[i].m_MatInfo;
                    cMatInfo[i].SetMaterialName(MeshMaterials[i].m_strName);
                    AddMaterial(cMatInfo[i]);
                }
            }

            // output textures
            int nTgaNum = Textures.Count;
            if (nTgaNum > 0)
            {
                var cTextures = new TGAFILE[nTgaNum];
                int nPos = 0;
                // Textures are added in dictionary enumeration order, with nPos tracking the array
                // slot. Each key becomes the TGAFILE's file name and each value its data field.
                foreach (var data in Textures)
                {
                    cTextures[nPos].file.InitFromString(data.Key);
                    cTextures[nPos].data = data.Value;
                    AddTgaData(cTextures[nPos]);
                    ++nPos;
                }
            }
        }
    }
}
