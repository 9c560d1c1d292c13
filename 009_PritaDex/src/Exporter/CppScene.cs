/*
 * Turns Unity lights and mesh objects into data held by a native scene in the VisionAPI library,
 * reached through Cdecl P/Invoke calls. CppScene owns a native scene handle. Lights are converted
 * into light structs, copied to unmanaged memory and passed to Add calls. Each mesh object becomes
 * a CppSceneMeshInfo carrying its mesh file path, a flattened 4x4 transform and per-material
 * values, and its handle is then registered with the scene. Positions, ranges and mesh
 * translations are multiplied by 100 and mapped through DataUtilsWrapper.RENDER_MATRIX, so lights
 * and meshes land in one shared space. The native scene must exist before any Add, Set or Get
 * call, and Destory releases it.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

using PritaDex.Utility;
using UnityEngine;

namespace PritaDex.Exporter
{
    #region Exporter
    /// <summary>
    /// Wraps one native scene instance. Every public method forwards m_SceneID as the first
    /// argument of a VisionAPI call, so an instance is only usable between construction and
    /// Destory.
    /// </summary>
    public class CppScene
    {
        /// <summary>
        /// The imports below bind by exact EntryPoint name in the VisionAPI library with the Cdecl
        /// convention. A name or signature changed here must still match the native export, because
        /// a mismatch only shows up when the call is made.
        /// </summary>
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CreateSceneInstance", CharSet = CharSet.Ansi)]
        static extern IntPtr CreateSceneInstance();
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, EntryPoint = "DestroySceneInstance", CharSet = CharSet.Ansi)]
        static extern void DestroySceneInstance(IntPtr id);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetMeshInfo", CharSet = CharSet.Ansi)]
        static extern IntPtr GetMeshInfo(IntPtr inst, int nIndex);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetSceneMeshCount", CharSet = CharSet.Ansi)]
        static extern int GetSceneMeshCount(IntPtr inst);



        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, EntryPoint = "AddMeshInfo", CharSet = CharSet.Ansi)]
        static extern void AddMeshInfo(IntPtr inst, IntPtr ptrSceneMeshInfo);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, EntryPoint = "AddDirectionalLight", CharSet = CharSet.Ansi)]
        static extern void AddDirectionalLight(IntPtr inst, IntPtr light);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, EntryPoint = "AddPointLight", CharSet = CharSet.Ansi)]
        static extern void AddPointLight(IntPtr inst, IntPtr light);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, EntryPoint = "AddSpotLight", CharSet = CharSet.Ansi)]
        static extern void AddSpotLight(IntPtr inst, IntPtr light);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, EntryPoint = "AddAreaLight", CharSet = CharSet.Ansi)]
        static extern void AddAreaLight(IntPtr inst, IntPtr light);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetCameraInfo", CharSet = CharSet.Ansi)]
        static extern void SetCameraInfo(IntPtr inst, IntPtr CameraInfo);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetPostProcessSetting", CharSet = CharSet.Ansi)]
        static extern void SetPostProcessSetting(IntPtr inst, IntPtr PostProcessSetting);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetLightSULSetting", CharSet = CharSet.Ansi)]
        static extern void SetLightSULSetting(IntPtr inst, IntPtr LightSULSetting);

        /// <summary>
        /// The read-back imports take a caller-supplied buffer pointer, which the native side fills
        /// for the given index. The matching Count function tells how many entries there are to
        /// read.
        /// </summary>
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetPointLightCount", CharSet = CharSet.Ansi)]
        static extern int GetPointLightCount(IntPtr inst);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetPointLight", CharSet = CharSet.Ansi)]
        static extern void GetPointLight(IntPtr inst, int index, IntPtr light);


        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetAreaLightCount", CharSet = CharSet.Ansi)]
        static extern int GetAreaLightCount(IntPtr inst);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetAreaLight", CharSet = CharSet.Ansi)]
        static extern void GetAreaLight(IntPtr inst, int index, IntPtr light);


        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetSpotLightCount", CharSet = CharSet.Ansi)]
        static extern int GetSpotLightCount(IntPtr inst);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetSpotLight", CharSet = CharSet.Ansi)]
        static extern void GetSpotLight(IntPtr inst, int index, IntPtr light);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetDirectionalLightCount", CharSet = CharSet.Ansi)]
        static extern int GetDirectionalLightCount(IntPtr inst);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetDirectionalLight", CharSet = CharSet.Ansi)]
        static extern void GetDirectionalLight(IntPtr inst, int index, IntPtr light);

        /// <summary>
        /// Opaque native handle of the scene, set once by a constructor and passed to every
        /// VisionAPI call.
        /// </summary>
        IntPtr m_SceneID;
        public CppScene()
        {
            // Creates a fresh native scene and stores the returned handle without checking it.
            m_SceneID = CreateSceneInstance();
        }

        /// <summary>
        /// Wraps a handle obtained elsewhere, and no new native scene is created. Destory on this
        /// wrapper still destroys that scene.
        /// </summary>
        public CppScene(IntPtr id)
        {
            m_SceneID = id;
        }
        public int GetErrorCode()
        {
            return DataUtilsWrapper.GetErrorCode(m_SceneID);
        }
        /// <summary>
        /// Releases the native scene. m_SceneID keeps its old value afterward, so this should be
        /// the last call made on the object.
        /// </summary>
        public void Destory()
        {
            DestroySceneInstance(m_SceneID);
        }

        public IntPtr GetMeshInfo(int nIndex)
        {
            return GetMeshInfo(m_SceneID, nIndex);
        }

        public int GetSceneMeshCount()
        {
            return GetSceneMeshCount(m_SceneID);
        }


        /// <summary>
        /// Exposes the raw handle so other wrappers or native calls can refer to this scene.
        /// </summary>
        public IntPtr GetInPtr()
        {
            return m_SceneID;
        }


        
        /// <summary>
        /// Registers a mesh-info handle with the scene. The pointer comes from
        /// CppSceneMeshInfo.GetInPtr, as in InitMeshes.
        /// </summary>
        public void AddSceneMeshInfo(IntPtr ptrSceneMeshInfo)
        {           
            AddMeshInfo(m_SceneID, ptrSceneMeshInfo);
        }
        public void AddDirectionalLight(ILightWrapper dirLight)
        {
            // Null lights and lights whose type is not Directional are skipped silently, so
            // nothing is added for them.
            if (dirLight != null && dirLight.GetLightType() == LightType.Directional)
            {
                DIRECTIONLIHGT dirLightData = new DIRECTIONLIHGT();
                dirLightData.Color = new FVector((Color)dirLight.GetColor());
                // m20, m21 and m22 form the third row of worldToLocalMatrix. For a transform with
                // rotation R and scale S, that row equals R's third column (the light's forward
                // axis) divided by the z scale, so normalizing yields the forward direction
                // whatever the scale. MultiplyVector then maps it through RENDER_MATRIX while
                // ignoring the matrix's translation.
                dirLightData.Direction = new FVector(DataUtilsWrapper.RENDER_MATRIX.MultiplyVector(new Vector3(
                    dirLight.GetTransform().worldToLocalMatrix.m20,
                    dirLight.GetTransform().worldToLocalMatrix.m21,
                    dirLight.GetTransform().worldToLocalMatrix.m22)).normalized);
                dirLightData.Brightness = dirLight.GetIntensity();
                dirLightData.SoftShadowAngel = dirLight.GetSoftShadowAngle();
                
                // The struct is copied into unmanaged memory through
                // StaticFuncs.InitIntPtrFromStruct, and only that pointer reaches the native call.
                IntPtr ptrDirLightData = IntPtr.Zero;
                StaticFuncs.InitIntPtrFromStruct<DIRECTIONLIHGT>(ref ptrDirLightData, dirLightData);

                AddDirectionalLight(m_SceneID, ptrDirLightData);
            }
        }
        /// <summary>
        /// Each array element yields one AddPointLight call, in order. A null or empty array adds
        /// nothing, but a null element throws when its color is read.
        /// </summary>
        public void InitPointLights(ILightWrapper[] InPointLights)
        {
            int nCount = (InPointLights == null) ? 0 : InPointLights.Length;
            if (nCount > 0)
            {
                // Each struct is filled and sent to the scene within the same iteration, so the
                // array only holds values that were already sent.
                POINTLIGHT[] PointLights = new POINTLIGHT[nCount];
                for (int i = 0; i < nCount; ++i)
                {
                    PointLights[i].Color = new FVector((Color)InPointLights[i].GetColor());
                    // The position is scaled by 100 before RENDER_MATRIX.MultiplyPoint, which
                    // applies the matrix's translation too; e.g. a light at (1, 0.5, 2) enters the
                    // matrix as (100, 50, 200). The range gets the same factor, so a range of 10
                    // becomes a LightBound of 1000.
                    PointLights[i].Position = new FVector(DataUtilsWrapper.RENDER_MATRIX.MultiplyPoint(InPointLights[i].GetTransform().position * 100.0f));
                    PointLights[i].SphereSize = InPointLights[i].GetSphereSize();
                    PointLights[i].LightBound = InPointLights[i].GetRange() * 100.0f;
                    PointLights[i].Brightness = InPointLights[i].GetIntensity();                   
                        IntPtr ptr = IntPtr.Zero;
                        StaticFuncs.InitIntPtrFromStruct<POINTLIGHT>(ref ptr, PointLights[i]);                        
                        AddPointLight(m_SceneID, ptr);
                }
            }
        }

        /// <summary>
        /// Same flow as InitPointLights, with the spot cone, aim direction and an IES file path
        /// added to each struct.
        /// </summary>
        public void InitSpotLights(ILightWrapper[] InSpotLights)
        {
            int nCount = (InSpotLights == null) ? 0 : InSpotLights.Length;
            if (nCount > 0)
            {
                SPOTLIGHT[] SpotLights = new SPOTLIGHT[nCount];
                for (int i = 0; i < nCount; ++i)
                {
                    SpotLights[i].Color = new FVector((Color)InSpotLights[i].GetColor());
                    SpotLights[i].Position = new FVector(DataUtilsWrapper.RENDER_MATRIX.MultiplyPoint(InSpotLights[i].GetTransform().position * 100.0f));
                    SpotLights[i].SphereSize = InSpotLights[i].GetSphereSize();
                    SpotLights[i].LightBound = InSpotLights[i].GetRange() * 100.0f;
                    SpotLights[i].Brightness = InSpotLights[i].GetIntensity();
                    SpotLights[i].InnerConeAngle = 0.0f;
                    // The inner cone is fixed at 0 and the value from GetSpotAngle is halved, so a
                    // spot angle of 60 is sent as an outer cone of 30.
                    SpotLights[i].OuterConeAngle = InSpotLights[i].GetSpotAngle() * 0.5f;
                    // Uses the same third-row approach as AddDirectionalLight to get the unit
                    // forward direction of the light's transform.
                    SpotLights[i].Direction = new FVector(DataUtilsWrapper.RENDER_MATRIX.MultiplyVector(new Vector3(
                    InSpotLights[i].GetTransform().transform.worldToLocalMatrix.m20,
                    InSpotLights[i].GetTransform().transform.worldToLocalMatrix.m21,
                    InSpotLights[i].GetTransform().transform.worldToLocalMatrix.m22)).normalized);//local matrix

                    // The IES path string goes into a FILEINFO built with DefaultConstruct before
                    // InitFromString fills it.
                    SpotLights[i].IESFile = FILEINFO.DefaultConstruct();
                    SpotLights[i].IESFile.InitFromString(InSpotLights[i].GetIES());
                    {
                        IntPtr ptr = IntPtr.Zero;
                        StaticFuncs.InitIntPtrFromStruct<SPOTLIGHT>(ref ptr, SpotLights[i]);
                        AddSpotLight(m_SceneID, ptr);
                    }
                }
            }
        }
        /// <summary>
        /// Area lights follow the same per-element flow, but build their orientation from the full
        /// localToWorld transform instead of a worldToLocal row.
        /// </summary>
        public void InitAreaLights(ILightWrapper[] InAreaLights)
        {
            int nCount = (InAreaLights == null) ? 0 : InAreaLights.Length;
            if (nCount > 0)
            {
                AREALIGHT[] AreaLights = new AREALIGHT[nCount];
                for (int i = 0; i < nCount; ++i)
                {
                    AreaLights[i].Color = new FVector((Color)InAreaLights[i].GetColor());
                    AreaLights[i].Position = new FVector(DataUtilsWrapper.RENDER_MATRIX.MultiplyPoint(InAreaLights[i].GetTransform().position * 100.0f));

                    // Composing RENDER_MATRIX with the light's localToWorldMatrix lets a single
                    // MultiplyVector take a local axis straight into render space.
                    Matrix4x4 localToWorld = DataUtilsWrapper.RENDER_MATRIX * (InAreaLights[i].GetTransform()).localToWorldMatrix;
                    // MultiplyVector on the unit z, x and y axes returns the matching matrix
                    // columns: the light's forward, right and up axes. Normalizing removes the
                    // transform's scale, so a light scaled by 3 still gets unit vectors.
                    AreaLights[i].Dir = new FVector(localToWorld.MultiplyVector(new Vector3(0.0f, 0.0f, 1.0f)).normalized);
                    AreaLights[i].UDir = new FVector(localToWorld.MultiplyVector(new Vector3(1.0f, 0.0f, 0.0f)).normalized);
                    AreaLights[i].VDir = new FVector(localToWorld.MultiplyVector(new Vector3(0.0f, 1.0f, 0.0f)).normalized);
                    AreaLights[i].Brightness = InAreaLights[i].GetIntensity();
                    AreaLights[i].UDirLength = InAreaLights[i].GetWidth();
                    AreaLights[i].VDirLength = InAreaLights[i].GetHeight();

                    {
                        IntPtr ptr = IntPtr.Zero;
                        StaticFuncs.InitIntPtrFromStruct<AREALIGHT>(ref ptr, AreaLights[i]);
                        AddAreaLight(m_SceneID, ptr);
                    }
                }
            }
        }

        /// <summary>
        /// Creates one native mesh-info per input object and registers each with the scene,
        /// TempObjs first, then MeshObjs.
        /// </summary>
        public void InitMeshes(object[] MeshObjs,object[] TempObjs)
        {
            // MeshObjs must not be null, while TempObjs may be. With 2 temp objects and 3 mesh
            // objects nCount is 5: the temp objects go to indices 0 and 1, and MeshObjs[0..2] go
            // to indices 2 to 4.
            int nCount = MeshObjs.Length + ((TempObjs != null)? TempObjs.Length : 0);
            CppSceneMeshInfo[] cppMeshInfos = new CppSceneMeshInfo[nCount];
            if (TempObjs != null)
            {
                for (int i = 0; i < TempObjs.Length; ++i)
                {
                    // A native mesh-info is created even when the element is not a GameObject or
                    // lacks a MeshFilter or MeshRenderer. InitFromMeshObj then returns early, and
                    // the empty instance is still added to the scene.
                    cppMeshInfos[i] = new CppSceneMeshInfo();
                    CppSceneMeshInfo.InitFromMeshObj(ref cppMeshInfos[i], TempObjs[i] as GameObject);
                    AddSceneMeshInfo(cppMeshInfos[i].GetInPtr());
                }
            }
            int nStart = (TempObjs != null)?TempObjs.Length:0;
            // i runs over the slots after the TempObjs block, so i - nStart indexes MeshObjs from
            // 0.
            for (int i = nStart; i < nCount; ++i)
            {
                cppMeshInfos[i] = new CppSceneMeshInfo();
                CppSceneMeshInfo.InitFromMeshObj(ref cppMeshInfos[i], MeshObjs[i - nStart] as GameObject);
                AddSceneMeshInfo(cppMeshInfos[i].GetInPtr());
            }
        }

        /// <summary>
        /// The Set methods pass the handle of an already-built wrapper object, and the native scene
        /// receives only that pointer.
        /// </summary>
        public void SetCameraInfo(CppCameraInfo CameraInfo)
        {
            SetCameraInfo(m_SceneID, CameraInfo.GetInPtr());
        }
        public void SetPostProcessSetting(CppPostProcessSetting PostProcessSetting)
        {
            SetPostProcessSetting(m_SceneID, PostProcessSetting.GetInPtr());
        }
        public void SetLightSULSetting(CppLightSULSetting LightSULSetting)
        {
            SetLightSULSetting(m_SceneID, LightSULSetting.GetInPtr());
        }

        public int GetPointLightCount()
        {
            int nCount = GetPointLightCount(m_SceneID);
            return nCount;
        }
        /// <summary>
        /// A default POINTLIGHT is copied into unmanaged memory, and the native call writes the
        /// light at index into that memory. Marshal.PtrToStructure then copies the result back into
        /// a new managed struct. The index is passed unchecked, and GetPointLightCount gives the
        /// number of lights to read.
        /// </summary>
        public POINTLIGHT GetPointLight(int index)
        {
            POINTLIGHT light = new POINTLIGHT();
            IntPtr lightPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct<POINTLIGHT>(ref lightPtr, light);
            GetPointLight(m_SceneID, index, lightPtr);
            return (POINTLIGHT)Marshal.PtrToStructure(lightPtr, typeof(POINTLIGHT));
        }

        public int GetSpotLightCount()
        {
            int nCount = GetSpotLightCount(m_SceneID);
            return nCount;
        }

        /// <summary>
        /// Same read-back pattern as GetPointLight, for spot lights.
        /// </summary>
        public SPOTLIGHT GetSpotLight(int index)
        {
            SPOTLIGHT light = new SPOTLIGHT();
            IntPtr lightPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct<SPOTLIGHT>(ref lightPtr, light);
            GetSpotLight(m_SceneID, index, lightPtr);
            return (SPOTLIGHT)Marshal.PtrToStructure(lightPtr, typeof(SPOTLIGHT));
        }


        public int GetAreaLightCount()
        {
            int nCount = GetAreaLightCount(m_SceneID);
            return nCount;
        }
        /// <summary>
        /// Same read-back pattern as GetPointLight, for area lights.
        /// </summary>
        public AREALIGHT GetAreaLight(int index)
        {
            AREALIGHT light = new AREALIGHT();
            IntPtr lightPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct<AREALIGHT>(ref lightPtr, light);
            GetAreaLight(m_SceneID, index, lightPtr);
            return (AREALIGHT)Marshal.PtrToStructure(lightPtr, typeof(AREALIGHT));
        }

        public int GetDirectionalLightCount()
        {
            int nCount = GetDirectionalLightCount(m_SceneID);
            return nCount;
        }
        /// <summary>
        /// Same read-back pattern as GetPointLight, for directional lights.
        /// </summary>
        public DIRECTIONLIHGT GetDirectionalLight(int index)
        {
            DIRECTIONLIHGT light = new DIRECTIONLIHGT();
            IntPtr lightPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct<DIRECTIONLIHGT>(ref lightPtr, light);
            GetDirectionalLight(m_SceneID, index, lightPtr);
            return (DIRECTIONLIHGT)Marshal.PtrToStructure(lightPtr, typeof(DIRECTIONLIHGT));
        }
    }

    /// <summary>
    /// Wraps one native mesh-info instance that stores a mesh file path, a local-to-world matrix,
    /// one emissive type per material and optional replacement material paths. InitFromMeshObj
    /// fills all of these from a GameObject.
    /// </summary>
    public class CppSceneMeshInfo
    {
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CreateSceneMeshInfoInstance", CharSet = CharSet.Ansi)]
        static extern IntPtr CreateSceneMeshInfoInstance();
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, EntryPoint = "DestroySceneMeshInfoInstance", CharSet = CharSet.Ansi)]
        static extern void DestroySceneMeshInfoInstance(IntPtr id);



        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetEmissiveTypes", CharSet = CharSet.Ansi)]
        static extern void SetEmissiveTypes(IntPtr inst, IntPtr types, int nCount);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetReplaceMaterial", CharSet = CharSet.Ansi)]
        static extern void SetReplaceMaterial(IntPtr inst, int nId, IntPtr matFile);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetMeshFile", CharSet = CharSet.Ansi)]
        static extern void SetMeshFile(IntPtr inst, IntPtr meshFile);  
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetMeshFile", CharSet = CharSet.Ansi)]
        static extern void GetMeshFile(IntPtr inst, IntPtr meshFile);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetLocalToWorld", CharSet = CharSet.Ansi)]
        static extern void SetLocalToWorld(IntPtr inst, IntPtr LocalToWorld, int nCount);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetLocalToWorld", CharSet = CharSet.Ansi)]
        static extern int GetLocalToWorld(IntPtr inst, float[] LocalToWorld);

        /// <summary>
        /// Opaque native handle, passed first to every import of this class and handed to CppScene
        /// through GetInPtr.
        /// </summary>
        IntPtr m_SceneMeshInfoID;
        public CppSceneMeshInfo()
        {
            m_SceneMeshInfoID = CreateSceneMeshInfoInstance();
        }
        public CppSceneMeshInfo(IntPtr id)
        {
            m_SceneMeshInfoID = id;
        }
        public void Destory()
        {
            DestroySceneMeshInfoInstance(m_SceneMeshInfoID);
        }

        public IntPtr GetInPtr()
        {
            return m_SceneMeshInfoID;
        }
        /// <summary>
        /// The int array is copied into an unmanaged block of 4 bytes per element, and the pointer
        /// plus the element count go to the native call; e.g. three materials give a 12-byte block.
        /// </summary>
        private void SetEmissiveTypes(int [] types)
        {
            IntPtr pTypePtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)) * types.Length);
            Marshal.Copy(types, 0, pTypePtr, types.Length);            
            SetEmissiveTypes(m_SceneMeshInfoID, pTypePtr, types.Length);
        }

        /// <summary>
        /// The material path is wrapped in a FILEINFO, marshalled into freshly allocated unmanaged
        /// memory and applied to material slot nId.
        /// </summary>
        private void SetReplaceMaterial(int nId, string matFile)
        {
            FILEINFO MatInfo = FILEINFO.DefaultConstruct();
            MatInfo.InitFromString(matFile);
            IntPtr pMatInfo = Marshal.AllocHGlobal(Marshal.SizeOf(MatInfo));
            // fDeleteOld is false, since the target memory is freshly allocated and holds no
            // FILEINFO yet.
            Marshal.StructureToPtr(MatInfo, pMatInfo, false);
            SetReplaceMaterial(m_SceneMeshInfoID, nId, pMatInfo);
        }

        /// <summary>
        /// Native code writes a FILEINFO into the allocated block, and PtrToStructure copies it
        /// into managed form. DestroyStructure then frees unmanaged memory the marshaller owns
        /// inside the block, so the path is read from the managed copy.
        /// </summary>
        public string GetMeshFile()
        {
            FILEINFO MeshInfo = FILEINFO.DefaultConstruct();
            IntPtr pMeshInfo = Marshal.AllocHGlobal(Marshal.SizeOf(MeshInfo));        
            GetMeshFile(m_SceneMeshInfoID, pMeshInfo);
            MeshInfo = (FILEINFO)Marshal.PtrToStructure(pMeshInfo, typeof(FILEINFO));
            Marshal.DestroyStructure(pMeshInfo, typeof(FILEINFO));
            return MeshInfo.GetPath();
        }
        
        /// <summary>
        /// Mirrors SetReplaceMaterial: the path string is wrapped in a FILEINFO and marshalled into
        /// new unmanaged memory for the native call.
        /// </summary>
        public void SetMeshFile(string MeshInfo)
        {
            FILEINFO mFileInfo = FILEINFO.DefaultConstruct();
            mFileInfo.InitFromString(MeshInfo);
            IntPtr pMeshInfo = Marshal.AllocHGlobal(Marshal.SizeOf(mFileInfo));
            Marshal.StructureToPtr<FILEINFO>(mFileInfo, pMeshInfo, false);
            SetMeshFile(m_SceneMeshInfoID, pMeshInfo);
        }

        /// <summary>
        /// Copies the floats into unmanaged memory and passes the count. InitFromMeshObj sends 16
        /// values in row-major order.
        /// </summary>
        public void SetLocalToWorld(float [] LocalToWorlds)
        {
            IntPtr pLocalToWorldPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(float)) * LocalToWorlds.Length);
            Marshal.Copy(LocalToWorlds, 0, pLocalToWorldPtr, LocalToWorlds.Length);
            SetLocalToWorld(m_SceneMeshInfoID, pLocalToWorldPtr, LocalToWorlds.Length);
        }
        /// <summary>
        /// The managed array is passed directly. As a blittable float array it is pinned during the
        /// call, so values the native side writes appear in LtoW. Its size of 16 matches the 4x4
        /// matrix sent by SetLocalToWorld.
        /// </summary>
        public float[] GetLocalToWorld()
        {
            float[] LtoW = new float[16];
            GetLocalToWorld(m_SceneMeshInfoID, LtoW);
            return LtoW;
        }

        /// <summary>
        /// Returns without touching MeshInfo when MeshObj is null or lacks a MeshFilter or a
        /// MeshRenderer. Otherwise it sets the mesh file, the transform, the emissive types and the
        /// replacement materials, in that order. The ref parameter is never reassigned.
        /// </summary>
        public static void InitFromMeshObj(ref CppSceneMeshInfo MeshInfo,GameObject MeshObj)
        {
            if(null == MeshObj)
            {
                return;
            }
            MeshFilter mf = MeshObj.GetComponent<MeshFilter>();
            MeshRenderer mr = MeshObj.GetComponent<MeshRenderer>();
            if (null == mf || null == mr)
            {
                return;
            }           
            MeshInfo.SetMeshFile(mf.GetMeshFullURL());
            // Conjugating with RENDER_MATRIX rewrites the object transform for render space. A
            // render-space point is mapped back by the inverse, moved by the object's
            // localToWorldMatrix, then mapped forward again. If RENDER_MATRIX were identity, the
            // result would equal localToWorldMatrix.
            Matrix4x4 LocalToWorld = DataUtilsWrapper.RENDER_MATRIX * (MeshObj.transform).localToWorldMatrix * DataUtilsWrapper.RENDER_MATRIX.inverse;
            float[] L2W = new float[16];
            // Flattens the matrix row by row: the element at row y, column x goes to index y * 4 +
            // x, so row 1, column 3 lands at index 7.
            for (int y = 0; y < 4; ++y)
            {
                for (int x = 0; x < 4; ++x)
                {
                    L2W[y * 4 + x] = LocalToWorld[y, x];
                }
            }
            // Indices 3, 7 and 11 hold m03, m13 and m23, the translation column of a Unity matrix.
            // Only the position is scaled by 100, matching the light positions: a translation of
            // (2, 0, -1) becomes (200, 0, -100), while rotation and scale stay unchanged.
            L2W[3] *= 100.0f;
            L2W[7] *= 100.0f;
            L2W[11] *= 100.0f;
            MeshInfo.SetLocalToWorld(L2W);

            
            // Renderer.materials returns this renderer's own material instances, one per material
            // slot, so array index i matches the slot index used below.
            Material[]TMats = mr.materials;//must get the renderer first ,then call material func
            int nCount = TMats.Length;
            // Every slot starts with an emissive type of -1. With no materials, SetEmissiveTypes
            // is not called at all.
            if (nCount > 0)
            {
                int[] types = new int[nCount];
                for (int i = 0; i < types.Length; ++i)
                {
                    types[i] = -1;                   
                }             
                MeshInfo.SetEmissiveTypes(types);
            }


            // Only materials whose name contains a dot get a replacement entry. The entry is keyed
            // by slot index and uses the name converted by ResourceNameOfInstance.
            for (int i = 0; i < TMats.Length; ++i )
            {
                if (TMats[i].name.Contains("."))
                {
                    MeshInfo.SetReplaceMaterial(i, TMats[i].name.ResourceNameOfInstance());
                }
            }


        }

    }

 
    #endregion
}
