/*
 * Lets managed code call the native VisionAPI library to write scenes, meshes, materials and packs
 * to disk, and to load packs back. Each public wrapper copies its managed arguments into unmanaged
 * memory, passes the resulting pointers and element counts to a private extern, and frees the
 * blocks it allocated once the call returns. Structs are copied with Marshal or
 * StaticFuncs.InitIntPtrFromStructArray. The Cpp wrapper types supply their own pointers through
 * GetInPtr. BeginResourceExport, EndResourceExport and GetErrorCode are exposed to callers without
 * a wrapper. ReadPackage and ReleasePackage pair up by file path.
 */
using System;
using System.Runtime.InteropServices;
using PritaDex.Utility;
using PritaDex.Exporter;
using UnityEngine;

namespace PritaDex.Exporter
{
    public class DataUtilsWrapper
    {
        /// <summary>
        /// A fixed factor of 100 exposed to other code; nothing in this class reads it.
        /// </summary>
        public const float SIZE_SCALER = 100.0f;
        public const bool IS_EDITOR = true;
        /// <summary>
        /// A new matrix is built on every get: a 90 degree rotation about the X axis, with no
        /// translation and unit scale. For example, it maps the point (0,1,0) to (0,0,1), so Y-up
        /// data becomes Z-up.
        /// </summary>
        public static Matrix4x4 RENDER_MATRIX
        {
            get
            {
                Quaternion rotationQuat = Quaternion.AngleAxis(90, Vector3.right);
                Matrix4x4 renderMatrix = Matrix4x4.TRS(Vector3.zero, rotationQuat, Vector3.one);
                return renderMatrix;
            }
        }
        /// <summary>
        /// A mutable static byte flag that starts at 1; no member of this class reads or writes it.
        /// </summary>
        public static byte s_byUseHDR = 1;

        /// <summary>
        /// The strings are marshaled as ANSI with the cdecl convention. Each array crosses the
        /// boundary as a pointer to unmanaged memory plus a separate element count.
        /// </summary>
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static private extern int OutputScene([System.Runtime.InteropServices.In] string FilePath,
                                              [System.Runtime.InteropServices.In]IntPtr SceneInfo,
                                              [System.Runtime.InteropServices.In]IntPtr TempModels, int TempModelCount,
                                              [System.Runtime.InteropServices.In]IntPtr TempMatFiles, int TempMatCount,
                                              [System.Runtime.InteropServices.In]IntPtr TempTgaFiles, int TempTextureCount);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static private extern int OutputSceneNew([System.Runtime.InteropServices.In] string FilePath,
                                                 [System.Runtime.InteropServices.In]IntPtr Scene,
                                                 [System.Runtime.InteropServices.In]IntPtr TempModels, int TempModelCount,
                                                 [System.Runtime.InteropServices.In]IntPtr TempMatFiles, int TempMatCount,
                                                 [System.Runtime.InteropServices.In]IntPtr TempTgaFiles, int TempTextureCount);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static private extern int OutputVrayScene([System.Runtime.InteropServices.In] string FilePath,
                                                  [System.Runtime.InteropServices.In]IntPtr SceneInfo,
                                                  [System.Runtime.InteropServices.In]IntPtr TempModels, int TempModelCount,
                                                  [System.Runtime.InteropServices.In]IntPtr TempMatFiles, int TempMatCount,
                                                  [System.Runtime.InteropServices.In]IntPtr TempTgaFiles, int TempTextureCount);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static private extern int OutputVraySceneNew([System.Runtime.InteropServices.In] string FilePath,
                                                     [System.Runtime.InteropServices.In]IntPtr VrayScene,
                                                     [System.Runtime.InteropServices.In]IntPtr TempModels, int TempModelCount,
                                                     [System.Runtime.InteropServices.In]IntPtr TempMatFiles, int TempMatCount,
                                                     [System.Runtime.InteropServices.In]IntPtr TempTgaFiles, int TempTextureCount);

        /// <summary>
        /// This extern is public, so callers pass a base path and a temp path straight to the
        /// native side.
        /// </summary>
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static public extern int BeginResourceExport([System.Runtime.InteropServices.In] string BasePath, [System.Runtime.InteropServices.In] string TempPath);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static private extern int WriteResourceModelNew([System.Runtime.InteropServices.In] IntPtr ModelInfo, [System.Runtime.InteropServices.In]string MeshName);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static private extern int WriteResourceMaterial([System.Runtime.InteropServices.In] IntPtr MatInfo, [System.Runtime.InteropServices.In]string MatName, 
                                                            [System.Runtime.InteropServices.In] /* TGADATA[] */ IntPtr PngDatas);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static private extern int WriteResourcePack([System.Runtime.InteropServices.In] IntPtr pPackInfo,
                                                    [System.Runtime.InteropServices.In] string PackName,
                                                    [System.Runtime.InteropServices.In] string BaseDir);

        /// <summary>
        /// The second argument points to a pointer-sized slot. The native side writes a PACKINFO
        /// pointer into that slot, and ReadPackage reads it back.
        /// </summary>
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static private extern int LoadPackage([System.Runtime.InteropServices.In] string filePath,
                                                    [Out] /*PACKINFO-ptr*/ IntPtr ppPackInfo);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static private extern void UnloadPackage([System.Runtime.InteropServices.In] string filePath);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        static public extern void EndResourceExport();

        /// <summary>
        /// Takes a raw instance pointer; this class never calls it itself.
        /// </summary>
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        static public extern int GetErrorCode(IntPtr inst);

        /// <summary>
        /// Copies the scene struct and the three arrays into unmanaged memory by value, then hands
        /// them to OutputScene and returns its result code unchanged.
        /// </summary>
        static public int ExportScene([System.Runtime.InteropServices.In] string FilePath, ref SCENEINFO SceneInfo,
                                            [System.Runtime.InteropServices.In] MESHINFO[] TempModels,
                                            [System.Runtime.InteropServices.In] MATFILE[] TempMats,
                                            [System.Runtime.InteropServices.In] TGAFILE[] TempTextures)
        {
            // The block is sized from the SCENEINFO layout so that StructureToPtr can copy the
            // whole struct into it.
            IntPtr _SceneInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SCENEINFO)));
            Marshal.StructureToPtr(SceneInfo, _SceneInfo, true);

            IntPtr _Models = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(out _Models, TempModels);

            IntPtr _Materials = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(out _Materials, TempMats);

            IntPtr _Textures = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(out _Textures, TempTextures);

            // When the helper leaves a pointer at zero, the matching count is forced to 0 instead
            // of being read from Length. This keeps native code from seeing a nonzero count paired
            // with a zero pointer.
            int modelCount = (_Models == IntPtr.Zero ? 0 : TempModels.Length);
            int matCount = (_Materials == IntPtr.Zero ? 0 : TempMats.Length);
            int texCount = (_Textures == IntPtr.Zero ? 0 : TempTextures.Length);

            int result = OutputScene(FilePath, _SceneInfo, _Models, modelCount, _Materials, matCount, _Textures, texCount);

            // Blocks are freed only after OutputScene returns, because the native code reads them
            // during the call.
            Marshal.FreeHGlobal(_Models);
            Marshal.FreeHGlobal(_SceneInfo);

            return result;
        }
        /// <summary>
        /// Unlike ExportScene, meshes and materials are not copied by value. Each object's GetInPtr
        /// pointer is collected into an IntPtr array, and that array is copied to unmanaged memory,
        /// so the native side receives an array of pointers. Textures are still copied as structs,
        /// and the scene is passed through its own GetInPtr.
        /// </summary>
        static public int ExportSceneNew([System.Runtime.InteropServices.In] string FilePath, ref CppScene Scene,
                                            [System.Runtime.InteropServices.In] CppMesh[] TempModels,
                                            [System.Runtime.InteropServices.In] CppMaterial[] TempMats,
                                            [System.Runtime.InteropServices.In] TGAFILE[] TempTextures)
        {
            IntPtr _Textures = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(out _Textures, TempTextures);
            int texCount = (_Textures == IntPtr.Zero ? 0 : TempTextures.Length);

            // 동적 메시 필터 배열 생성 후 배열에 포인터 복사
            #region                 Mesh
            IntPtr[] arrMesh = null;
            // numMesh stays 0 and arrMesh stays null when TempModels is null or empty. The count
            // passed to the native side comes from here, not from the resulting pointer.
            int numMesh = 0;

            if ( TempModels != null && TempModels.Length > 0 )
            {
            	numMesh = TempModels.Length;
                arrMesh = new IntPtr[numMesh];
                for( int i = 0; i < TempModels.Length; ++i )
                {
                    // This only gathers pointers the mesh object already owns; no new native copy
                    // of the mesh is made.
                    arrMesh[i] = TempModels[i].GetInPtr();
                }
            }

            IntPtr _Models = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(out _Models, arrMesh);
            #endregion
            #region                 materials
            IntPtr[] arrMat = null;
            // This follows the same rule as meshes: a null or empty TempMats gives a null array
            // and a count of 0.
            int numMat = 0;

            if( TempMats != null && TempMats.Length > 0 )
            {
                numMat = TempMats.Length;
                arrMat = new IntPtr[numMat];
                for( int i = 0; i < TempMats.Length; ++i )
                {
                    arrMat[i] = TempMats[i].GetInPtr();
                }
            }

            IntPtr _Materials = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(out _Materials, arrMat);
            #endregion

            int result = OutputSceneNew(FilePath, Scene.GetInPtr(), _Models, numMesh, _Materials, numMat, _Textures, texCount);

            // Only the pointer arrays and the texture copy allocated here are freed. The
            // per-object pointers from GetInPtr are not freed in this method.
            Marshal.FreeHGlobal(_Models);
            Marshal.FreeHGlobal(_Materials);
            Marshal.FreeHGlobal(_Textures);

            return 1;
        }
        /// <summary>
        /// Mirrors ExportSceneNew step for step, but takes a CppVrayScene and calls
        /// OutputVraySceneNew.
        /// </summary>
        static public int ExportSceneVrayNew([System.Runtime.InteropServices.In] string FilePath, ref CppVrayScene Scene,
                                            [System.Runtime.InteropServices.In] CppMesh[] TempModels,
                                            [System.Runtime.InteropServices.In] CppMaterial[] TempMats,
                                            [System.Runtime.InteropServices.In] TGAFILE[] TempTextures)
        {
            IntPtr _Textures = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(out _Textures, TempTextures);
            int texCount = (_Textures == IntPtr.Zero ? 0 : TempTextures.Length);

            // 동적 메시 필터 배열 생성 후 배열에 포인터 복사
            #region                 Mesh
            IntPtr[] arrMesh = null;
            int numMesh = 0;

            // This is the same null or empty guard as the mesh section above, so numMesh is 0 for
            // a missing array.
            if ( TempModels != null && TempModels.Length > 0 )
            {
            	numMesh = TempModels.Length;
                arrMesh = new IntPtr[numMesh];
                for( int i = 0; i < TempModels.Length; ++i )
                {
                    arrMesh[i] = TempModels[i].GetInPtr();
                }
            }

            IntPtr _Models = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(out _Models, arrMesh);
            #endregion
            #region                 materials
            IntPtr[] arrMat = null;
            int numMat = 0;

            if( TempMats != null && TempMats.Length > 0 )
            {
                numMat = TempMats.Length;
                arrMat = new IntPtr[numMat];
                for( int i = 0; i < TempMats.Length; ++i )
                {
                    arrMat[i] = TempMats[i].GetInPtr();
                }
            }

            IntPtr _Materials = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(out _Materials, arrMat);
            #endregion

            // numMesh and numMat are the managed array lengths, or 0 when the guard skipped them.
            int result = OutputVraySceneNew(FilePath, Scene.GetInPtr(), _Models, numMesh, _Materials, numMat, _Textures, texCount);

            Marshal.FreeHGlobal(_Models);
            Marshal.FreeHGlobal(_Materials);
            Marshal.FreeHGlobal(_Textures);

            return 1;
        }

        /// <summary>
        /// Maps the native status to a bool: a result of 0 gives true, and any other code gives
        /// false.
        /// </summary>
        static public bool ExportMesh([System.Runtime.InteropServices.In] CppMesh pModelInfo, [System.Runtime.InteropServices.In] string ModelName)
        {
            int result = WriteResourceModelNew(pModelInfo.GetInPtr(), ModelName);

            return (result == 0);
        }

        /// <summary>
        /// The texture data array is copied into unmanaged memory for the duration of the call and
        /// freed right after. The native status code is returned as is.
        /// </summary>
        static public int ExportMaterial([System.Runtime.InteropServices.In] CppMaterial MatInfo, [System.Runtime.InteropServices.In] string MatName,
            [System.Runtime.InteropServices.In] TGADATA[] PngDatas)
        {
            IntPtr _texDataPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(out _texDataPtr, PngDatas);
            int result = WriteResourceMaterial(MatInfo.GetInPtr(), MatName, _texDataPtr);
            Marshal.FreeHGlobal(_texDataPtr);

            return result;
        }

        /// <summary>
        /// Copies PackInfo by value into a newly allocated block. The base directory passed to the
        /// native writer is fixed to the relative "Custom\\" folder.
        /// </summary>
        static public int WritePack([System.Runtime.InteropServices.In] PACKINFO PackInfo, [System.Runtime.InteropServices.In] string PackName)
        {
            IntPtr _PackInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PACKINFO)));
            Marshal.StructureToPtr(PackInfo, _PackInfo, true);

            return WriteResourcePack(_PackInfo, PackName, "Custom\\");
        }


        /// <summary>
        /// Reads a pack through a pointer-to-pointer handshake: a one-pointer slot is allocated,
        /// the native side fills it, and the PACKINFO it points to is copied into a managed struct.
        /// </summary>
        static public PACKINFO ReadPackage([System.Runtime.InteropServices.In] string filePath)
        {
            IntPtr packInfoPtr = default(IntPtr);
            packInfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(IntPtrContainer)));
            // Writes a zero pointer into the slot so that its contents are defined before the
            // native side fills it.
            Marshal.StructureToPtr(default(IntPtrContainer), packInfoPtr, true);
            int result = LoadPackage(filePath, packInfoPtr);
            
            // Any nonzero native status throws before the slot is read. The exception message
            // carries the numeric code.
            if (result != 0)
            {
                throw new Exception("LoadPackage function result is invalid: " + result);
            }

            // Reads the native PACKINFO address that LoadPackage stored in the slot.
            IntPtr packPtr = Marshal.ReadIntPtr(packInfoPtr);
            try
            {
                // PtrToStructure copies the native data into a managed value, so the returned
                // struct does not point into the slot.
                return (PACKINFO)Marshal.PtrToStructure(packPtr, typeof(PACKINFO));
            }
            finally
            {
                // The finally block frees only the slot. The native PACKINFO is left alone, and
                // ReleasePackage passes the same path to UnloadPackage.
                Marshal.FreeHGlobal(packInfoPtr);
            }
        }
        static public void ReleasePackage([System.Runtime.InteropServices.In] string filePath)
        {
            UnloadPackage(filePath);
        }
        /// <summary>
        /// Exists only so that Marshal can size and zero a single pointer-sized slot for
        /// ReadPackage.
        /// </summary>
        private struct IntPtrContainer
        {
            public IntPtr Ptr;
        }
    }
}
