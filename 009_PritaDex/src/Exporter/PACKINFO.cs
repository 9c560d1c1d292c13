/*
 * Describes a Unity object hierarchy as a byte-packed record of counts paired with unmanaged
 * pointers to arrays of model, material and texture file records. Init finds the mesh filters that
 * have a MeshRenderer, collects the distinct shared materials and the textures those materials
 * gather, and copies each list into unmanaged memory through
 * StaticFuncs.InitIntPtrFromStructArray. Clear releases those blocks, first clearing each model
 * and texture record read back from memory.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using PritaDex.Utility;

namespace PritaDex.Exporter
{
    /// <summary>
    /// Pack = 1 puts the fields back to back with no padding, so their order and types fix the byte
    /// layout; on a 64-bit process Models starts at offset 8, just after the two Int32 fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PACKINFO
    {
        public Int32 PlaceType;
        public Int32 ModelCount;
        public IntPtr Models;
        public Int32 MatCount;
        public IntPtr Materials;
        public Int32 TexCount;
        public IntPtr Textures;

        /// <summary>
        /// A null obj returns early and leaves the caller's list untouched. Otherwise the list is
        /// replaced, not appended to, and a mesh filter is kept only if its object also carries a
        /// MeshRenderer.
        /// </summary>
        public static void EnumModel(GameObject obj, ref List<MeshFilter> meshes )
        {
            if(null == obj)
            {
                return;
            }

            meshes = new List<MeshFilter>();

            MeshFilter[] childMeshes = obj.GetComponentsInChildren<MeshFilter>();
            foreach( MeshFilter childMesh in childMeshes )
            {
                if (null != childMesh.gameObject && null != childMesh.gameObject.GetComponent<MeshRenderer>())
                {
                    meshes.Add(childMesh);
                }
            }
        }
        /// <summary>
        /// Null collections are created here, and existing ones are appended to. Materials are
        /// matched by Material reference, so one material shared by three submeshes gives a single
        /// HSMaterial, and its textures are gathered only once. List order is the order in which
        /// materials are first seen.
        /// </summary>
        public static void EnumMaterials(List<MeshFilter> meshes, ref List<HSMaterial> materials, ref Dictionary<string, TGADATA> textures)
        {
            if (null == materials)
            {
                materials = new List<HSMaterial>();
            }

            if (null == textures)
            {
                textures = new Dictionary<string, TGADATA>();
            }

            foreach (MeshFilter meshFilter in meshes)
            {
                GameObject obj = meshFilter.gameObject;
                var meshRenderer = obj.GetComponent<MeshRenderer>();
                Mesh mesh = meshFilter.sharedMesh;

                // A mesh with no submeshes adds no materials.
                if (mesh.subMeshCount > 0)
                {
                    Material[] sharedMats = meshRenderer.sharedMaterials;
                    for (int i = 0; i < mesh.subMeshCount && i < sharedMats.Length; i++)
                    {
                        // Submeshes beyond the renderer's shared materials have no material and
                        // are skipped.
                        Material mat = sharedMats[i];
                        int id = materials.FindIndex(material => material != null && material.m_Material == mat);
                        if (id <= -1)
                        {
                            HSMaterial hsmaterial = new HSMaterial(mat);
                            materials.Add(hsmaterial);

                            hsmaterial.GatherTextures(ref textures);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// TexCount is not consulted; the result is true when at least one model or material record
        /// was set.
        /// </summary>
        public bool IsValid()
        {
            return ( (ModelCount > 0) || (MatCount > 0));
        }
        /// <summary>
        /// A null obj returns with every field left as it was. Pointer fields are overwritten
        /// without freeing what they held, so call Clear before reusing a filled struct. When
        /// bMatPack is true, meshes are still walked to reach their materials, but no model records
        /// are written.
        /// </summary>
        public void Init(GameObject obj, bool bMatPack)
        {
            if( null == obj )
            {
                return;
            }

            //모델 수집
            List<MeshFilter> meshes = new List<MeshFilter>();
            EnumModel(obj, ref meshes);

            //재질 수집
            List<HSMaterial> materials = null;
            Dictionary<string, TGADATA> textures = null;
            // Passing null makes EnumMaterials create both collections, so materials and textures
            // are non-null below even when no mesh was found.
            EnumMaterials(meshes, ref materials, ref textures);

            if ( false == bMatPack && meshes.Count > 0)
            {
                MODELFILE[] modelFiles = new MODELFILE[meshes.Count];

                for (int i = 0; i < modelFiles.Length; i++)
                {
                    MODELFILE modelFile = new MODELFILE();
                    modelFile.file.InitFromString(StaticFuncs.ResourceNameOfInstance(meshes[i].name));

                    // Each model record wraps exactly one MESHINFO built from its own object.
                    MESHINFO[] meshInfos = new MESHINFO[1];
                    MESHINFO.InitFromMesh(meshes[i].gameObject, ref meshInfos[0]);
                    modelFile.meshes = MODELINFO.CreateFromMeshes(meshInfos);

                    modelFiles[i] = modelFile;
                }

                this.ModelCount = meshes.Count;
                // One record per mesh filter: with 3 filters, ModelCount is 3 and Models points at
                // 3 contiguous MODELFILE structs.
                StaticFuncs.InitIntPtrFromStructArray(out this.Models, modelFiles);
            }
            else
            {
                this.ModelCount = 0;
                this.Models = IntPtr.Zero;
            }

            this.MatCount = materials.Count;

            if ((this.MatCount > 0) )
            {
                MATFILE[] matFiles = new MATFILE[this.MatCount];

                for (int i = 0; i < this.MatCount; i++)
                {
                    // Only the name is set. Indexing the array element changes it in place,
                    // whereas a struct copied into a local would be lost.
                    matFiles[i].file.InitFromString(materials[i].m_strName);
                }

                StaticFuncs.InitIntPtrFromStructArray(out this.Materials, matFiles);
            }
            else
            {
                this.Materials = IntPtr.Zero;
            }

            this.TexCount = textures.Count;

            if ((this.TexCount > 0))
            {
                TGAFILE[] texFiles = new TGAFILE[this.TexCount];

                int index = 0;
                // Records follow the dictionary's enumeration order; the key becomes the file name
                // and the value the texture data.
                foreach (KeyValuePair<string, TGADATA> pair in textures)
                {
                    texFiles[index].file.InitFromString(pair.Key);
                    texFiles[index].data = pair.Value;

                    index++;
                }

                StaticFuncs.InitIntPtrFromStructArray(out this.Textures, texFiles);
            }
            else
            {
                this.Textures = IntPtr.Zero;
            }
        }
        /// <summary>
        /// Each block is handled only when its count is positive and its pointer non-null, and then
        /// its count is reset to 0, so calling Clear twice is harmless. Material records are freed
        /// without a per-record Clear.
        /// </summary>
        public void Clear()
        {
            if( ModelCount > 0 && this.Models != IntPtr.Zero)
            {
                IntPtr itPtr = this.Models;
                long modelSize = Marshal.SizeOf(typeof(MODELFILE));

                for (int i = 0; i < ModelCount; i++)
                {
                    MODELFILE temp = (MODELFILE)Marshal.PtrToStructure(itPtr, typeof(MODELFILE));
                    temp.Clear();

                    // The records are contiguous, so record i lies at base + i × marshalled size;
                    // with a 24-byte MODELFILE, the third record is at base + 48.
                    itPtr = new IntPtr(itPtr.ToInt64() + modelSize);
                }

                Marshal.FreeHGlobal(this.Models);
                this.Models = IntPtr.Zero;
                this.ModelCount = 0;
            }

            if (MatCount > 0 && this.Materials != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(this.Materials);
                this.Materials = IntPtr.Zero;
                this.MatCount = 0;
            }

            if (TexCount > 0 && this.Textures != IntPtr.Zero)
            {
                IntPtr itPtr = this.Textures;
                long texfileSize = Marshal.SizeOf(typeof(TGAFILE));

                for (int i = 0; i < TexCount; i++)
                {
                    TGAFILE temp = (TGAFILE)Marshal.PtrToStructure(itPtr, typeof(TGAFILE));
                    temp.Clear();

                    itPtr = new IntPtr(itPtr.ToInt64() + texfileSize);
                }

                Marshal.FreeHGlobal(this.Textures);
                this.Textures = IntPtr.Zero;
                this.TexCount = 0;
            }
        }
    }

}
