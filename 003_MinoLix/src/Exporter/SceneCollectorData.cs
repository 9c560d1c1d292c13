/*
 * Gathers the current house scene into native CppScene or CppVrayScene structures: camera, render
 * settings, lights, per-object meshes, sky meshes, combined BSP and room tile geometry, and the
 * materials and textures of gap meshes. Each constructor starts one coroutine on the SystemManager
 * singleton, so the public fields fill in over later frames, and m_isFinished is set only at the
 * end of a run that got past camera setup. All three coroutines follow the same order. They set up
 * camera and settings, then flatten each exportable object's MeshFilters into a dynamic list, then
 * resolve light exclusions into mesh start indices, then combine static geometry, convert it to
 * CppMesh and pass both lists to InitMeshes. Exclusion indices are valid only because the object
 * loop appends to an empty dynamic list in the same order as the Object3DInfo records it writes.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using PritaDex.Exporter;
using MinoLix.Main;
using MinoLix.Game.HouseManager;
using MinoLix.Game;
using MinoLix.Core;
using MinoLix.Core.IO;
using System.Collections.Concurrent;
using Random = UnityEngine.Random;

namespace MinoLix.Exporter
{
    /// <summary>
    /// Holds the results of one collection run; the coroutine chosen by the constructor writes
    /// every field below, so they should be read only after m_isFinished is set.
    /// </summary>
    class SceneCollectorData : AsyncBase
    {
        //输出信息        
        public CppScene m_SceneInfo = new CppScene();
        /// <summary>
        /// Filled by the VRAY render path and by the export path; the HRAY path fills m_SceneInfo
        /// instead.
        /// </summary>
        public CppVrayScene m_VraySceneInfo = new CppVrayScene();

        /// <summary>
        /// Each CppMesh built from a combined static object is added here and also to
        /// m_meshInfoList, so both lists hold the same instances in the same order.
        /// </summary>
        public List<CppMesh> m_clearMeshInfos = new List<CppMesh>();
        public List<CppMesh> m_meshInfoList = new List<CppMesh>();

        /// <summary>
        /// Created fresh in each run just before the combined-object loop; only objects whose name
        /// starts with "GapMaterial" before the first '-' contribute entries.
        /// </summary>
        public List<CppMaterial> m_tempMats;
        /// <summary>
        /// One entry per texture key returned by PACKINFO.EnumMaterials, with the key parsed into
        /// the file name through InitFromString.
        /// </summary>
        public List<TGAFILE> m_tempTextures;

        /// <summary>
        /// Merges BSP brush meshes and room tile meshes into combined GameObjects; those combined
        /// objects become the static mesh list passed to InitMeshes.
        /// </summary>
        public MinoLix.Game.CombineGame.CombineGameObjectMgr CombinGameObjMgr = new MinoLix.Game.CombineGame.CombineGameObjectMgr();

        /// <summary>
        /// Starts the HRAY or VRAY collection coroutine for a render task. For any other scene type
        /// no coroutine starts and the fields stay empty. obj3Ds is cleared and refilled by the
        /// VRAY coroutine only.
        /// </summary>
        public SceneCollectorData(List<SceneCollector.Object3DInfo> obj3Ds,ESceneType eSceneType,RenderTask task)
        {
            switch (eSceneType)
            {
                case ESceneType.HRAY:
                    TSingletonComponent<SystemManager>.Instance().StartCoroutine(EnumStaticMeshes(obj3Ds, task));
                    break;

                case ESceneType.VRAY:
                    TSingletonComponent<SystemManager>.Instance().StartCoroutine(EnumVrayStaticMeshes(obj3Ds, task));
                    break;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="exportRooms">要导出的房间集合</param>
        /// <param name="isExportLight">是否导出灯光</param>
        public SceneCollectorData(List<SceneCollector.Object3DInfo> obj3Ds,List<MinoLix.Game.HouseManager.Room> exportRooms, List<string> IncludeObj3DGUIDList, bool isExportLight)
        {
            // Always runs the V-Ray export path. That path builds no camera and filters furniture
            // by GUID and room instead of by view.
            TSingletonComponent<SystemManager>.Instance().StartCoroutine(EnumVrayStaticMeshesForExport(obj3Ds,exportRooms, IncludeObj3DGUIDList, isExportLight));
        }

        /// <summary>
        /// Builds the HRAY scene. It sets camera, post process and light-SUL settings, then lights,
        /// then dynamic meshes from sky and objects, then combined static meshes with their gap
        /// materials. If no usable camera exists it stops before touching any mesh list and
        /// m_isFinished stays false.
        /// </summary>
        IEnumerator EnumStaticMeshes(List<SceneCollector.Object3DInfo> obj3Ds, RenderTask task)
        {
            ECameraType type = task.Camera.Type;
            int MaxItration = task.Hray.MaxItration;
            int Quality = task.Level;
            int IndirectLightingBounces = task.Hray.IndirectLightingBounces;

            
            // TopView renders as a 360 cube from a fixed point, and OverLook skips the sky. Any
            // other camera type takes the plain exportable-mesh branch.
            var isCube360 = type == ECameraType.TopView;
            var bOverLook = type == ECameraType.OverLook;
            
            // For the 360 cube the task position is lifted by the current floor's start height.
            // For example, a camera at y=1.5 on a floor starting at 3.0 renders from y=4.5.
            Vector3 vCameraPos = task.Camera.Position + (isCube360 ? new Vector3(0.0f, MinoLix.Core.TSingleton< House >.Instance().GetCurrentFloor().GetStartHeight(), 0.0f) : new Vector3(0, 0, 0));
            
            CppCameraInfo CameraInfo = new CppCameraInfo();
            if (!InitCamerainfo(ref CameraInfo, isCube360, vCameraPos))
                yield break;
                
            m_SceneInfo.SetCameraInfo(CameraInfo);
            CppPostProcessSetting PostInfo = new CppPostProcessSetting();
            m_SceneInfo.SetPostProcessSetting(PostInfo);
            
            CppLightSULSetting LightSULSetting = new CppLightSULSetting();
            LightSULSetting.SetMaxIterationCount(MaxItration);
            LightSULSetting.SetIsCube360(isCube360 ? (byte)1 : (byte)0);
            LightSULSetting.SetSkyLightBoost(1.0f);
            // The cube iteration count is only set in 360 mode, and there it equals the normal
            // maximum iteration count.
            if (LightSULSetting.GetIsCube360() > 0)
            {
                LightSULSetting.SetCube360MaxIteration(MaxItration);
            }

            LightSULSetting.SetUseHDR(0);
            LightSULSetting.SetNumIndirectLightingBounces(IndirectLightingBounces);
            m_SceneInfo.SetLightSULSetting(LightSULSetting);
            
            List<GameObject> combinedObjs = new List<GameObject>();
            List<GameObject> staticsObjs = new List<GameObject>();
            List<GameObject> dynaObjs = new List<GameObject>();
            
           // In the HRAY path the sky meshes go into dynaObjs before any object meshes, so they
           // sit at the front of the dynamic list.
           if (! bOverLook)
           {
               GameObject skyRoot = TSingleton<LevelManager>.Instance().GetSkyObject();
               if (skyRoot != null)
               {
                   MeshFilter[] renders = skyRoot.GetComponentsInChildren<MeshFilter>();
                   for (int j = 0; j < renders.Length; ++j)
                       dynaObjs.Add(renders[j].gameObject);
               }
           }
            
            // obj3ds
            List<Spawn3D> obj3ds = new List<Spawn3D>();
            
            List<MinoLix.Game.HouseManager.Room>  ExportRooms = new List<MinoLix.Game.HouseManager.Room>();
            List<EmLight> Lights = new List<EmLight>();
            // Outside 360 mode, objects and lights come straight from the house. In 360 mode the
            // culling manager collects objects and lights around the lifted camera position, and
            // the house's exportable static meshes are then appended.
            if (!isCube360)
            {
                obj3ds = MinoLix.Core.TSingleton<House>.Instance().GetExportableMeshes(false, bOverLook);
                ExportRooms = GetExportableRooms(obj3ds);
                Lights = MinoLix.Core.TSingleton<House>.Instance().GetExportableLights();
            }
            else
            {
                // The coroutine waits on this collector, and obj3ds and Lights are read right
                // after it resumes.
                yield return MinoLix.Core.TSingleton<OccCullingMgr>.Instance().CollectObj3dFor360(vCameraPos,90f,0.3f,1000f,obj3ds,Lights);
                obj3ds.AddRange(  MinoLix.Core.TSingleton< House >.Instance().GetExportableStaticMesh()) ;
                ExportRooms = GetExportableRooms(obj3ds);
            }
            
            // Each light is routed by its LightType into the point, spot or area array. Any other
            // type is sent to none of them, and an empty list produces empty arrays.
            EnumPointLights(ref m_SceneInfo, Lights);
            EnumSpotLights(ref m_SceneInfo, Lights);
            EnumAreaLights(ref m_SceneInfo, Lights);
			
            InitDirecionalLight(ref m_SceneInfo);
            for (int i = 0; i < obj3ds.Count; ++i)
			{
                GameObject root = obj3ds[i].GetRoot();
                // Objects without a root GameObject are logged and skipped, so they add no meshes.
                if (null == root)
                {
                    StaticLogger.Info("hray windoor、fur、skirt root is null : " + obj3ds[i].GetName());
                    continue;
                }
                MeshFilter[] meshs = root.GetComponentsInChildren<MeshFilter>();
                List<string> meshName = new List<string>();
                for (int j = 0; j < meshs.Length; ++j)
                {
                    MeshFilter m = meshs[j];
                    // Meshes split into parts are kept once per base name within one object. For
                    // "Door_part1" followed by "Door_part2", only the first is added because both
                    // cut to "Door". meshName is rebuilt per object, so the same base name in
                    // another object is still added.
                    if (m.name.Contains("_part"))
                    {
                        var index = m.name.IndexOf("_part");
                        var path = m.name.Substring(0, index);
                        if (meshName.Contains(path))
                            continue;
                        else
                            meshName.Add(path);
                    }
                    dynaObjs.Add(m.gameObject);
                }
			}

            /// bsp
            List<GameObject> brushObjs = null;
            // OverLook and normal views take brush meshes from different BSP collections and pass
            // different flags to GetBrushMeshes.
            if (bOverLook)
                brushObjs = TSingleton<House>.Instance().GetBrushMeshes(HouseBspCollectionEnum.OverLook, true);
            else
            {
                brushObjs = TSingleton<House>.Instance().GetBrushMeshes(HouseBspCollectionEnum.Roam, false);
            }
            
            combinedObjs.AddRange(CombinGameObjMgr.GetBspCombineGameObj(brushObjs));
            // Room tiles come only from rooms that own at least one collected object, as found by
            // GetExportableRooms.
            List<GameObject> roomObjs = CombinGameObjMgr.GetCombineGameObj(GetExportableVisibelMeshesTile(ExportRooms));
            combinedObjs.AddRange(roomObjs);

            if (null != roomObjs)
            {
                m_tempMats = new List<CppMaterial>();
                m_tempTextures = new List<TGAFILE>();

                // In this HRAY path the material scan covers all combined objects, BSP included.
                // Each one still contributes only when its name prefix before '-' is exactly
                // "GapMaterial"; for example "GapMaterial-12" matches and "Wall-3" does not.
                for (int i = 0; i < combinedObjs.Count; ++i)
                {
                    var mf = combinedObjs[i].GetComponent<MeshFilter>();

                    var hsMats = new List<HSMaterial>();
                    var tgaData = new Dictionary<string, TGADATA>();
                    if (mf.gameObject.name.Split('-')[0] == "GapMaterial")
                    {
                        List<MeshFilter> list = new List<MeshFilter>();
                        list.Add(mf);
                        PACKINFO.EnumMaterials(list, ref hsMats, ref tgaData);
                    }
                    for (int k = 0; k < hsMats.Count; k++)
                    {
                        var item = hsMats[k];
                        // The material's native info takes the HSMaterial's name before it is
                        // stored, so exported materials are identified by that name.
                        item.m_MatInfo.SetMaterialName(item.m_strName);
                        m_tempMats.Add(item.m_MatInfo);
                    }
                    foreach (var kv in tgaData)
                    {
                        TGAFILE file = new TGAFILE();
                        file.data = kv.Value;
                        file.file.InitFromString(kv.Key);
                        m_tempTextures.Add(file);
                    }
                }
            }

            CppMesh[] meshes = null;

            // The CppMesh array is index-aligned with combinedObjs, so meshes[i] is the converted
            // form of combinedObjs[i].
            if (combinedObjs.Count > 0)
            {
                meshes = new CppMesh[combinedObjs.Count];
                for (int i = 0; i< combinedObjs.Count; i++)
                {
                    meshes[i] = new CppMesh();
                    CppMesh.InitFromMesh(combinedObjs[i], ref meshes[i]);
                    m_clearMeshInfos.Add(meshes[i]);
                }
            }

            if (null != meshes)
                m_meshInfoList.AddRange(meshes);
            
            // Static geometry is only the combined BSP and room objects. Sky and per-object meshes
            // stay in the dynamic list.
            staticsObjs.AddRange(combinedObjs);
            // 初始化场景信息
            m_SceneInfo.InitMeshes(dynaObjs.ToArray(), staticsObjs.ToArray());
            
            // Set only here on success. The early yield break after a camera failure leaves it
            // unset.
            m_isFinished = true;
            
            yield break;
        }

        /// <summary>
        /// Builds the VRAY scene. It follows the HRAY path but uses V-Ray settings, records
        /// per-object mesh counts in obj3Ds, applies light exclusions and drops culled lights.
        /// Because the caller's obj3Ds is cleared here and refilled during the run, it can be read
        /// as a result once m_isFinished is set.
        /// </summary>
        IEnumerator EnumVrayStaticMeshes(List<SceneCollector.Object3DInfo> obj3Ds, RenderTask task)
        {
            ECameraType type = task.Camera.Type;
            int Quality = task.Level;
            var isCube360 = type == ECameraType.TopView;
            var bOverLook = type == ECameraType.OverLook;

            Vector3 vCameraPos = task.Camera.Position + (isCube360 ? new Vector3(0.0f, MinoLix.Core.TSingleton<House>.Instance().GetCurrentFloor().GetStartHeight(), 0.0f) : new Vector3(0, 0, 0));
            
            CppCameraInfo CameraInfo = new CppCameraInfo();
            if (!InitCamerainfo(ref CameraInfo, isCube360, vCameraPos))
                yield break;
            
            // Only the 360 camera gets the stereo value; other views leave it at whatever
            // CppCameraInfo starts with.
            if (isCube360)
                CameraInfo.SetStereo360(1.0f);

            m_VraySceneInfo.SetCameraInfo(CameraInfo);

            CppVrayRenderingSetting VraySetting = InitVrayRenderSetting();
            m_VraySceneInfo.SetVrayRendingSetting(VraySetting);

            List<GameObject> combinedObjs = new List<GameObject>();
            List<GameObject> staticsObjs = new List<GameObject>();
            List<GameObject> dynaObjs = new List<GameObject>();
			
            // Clearing first keeps the Object3DInfo records aligned with dynaObjs, which is still
            // empty at this point; the mesh start indices computed later rely on that.
            obj3Ds.Clear();
            List<Spawn3D> obj3ds = new List<Spawn3D>();
			
            List<MinoLix.Game.HouseManager.Room>  ExportRooms = new List<MinoLix.Game.HouseManager.Room>();
            List<EmLight> Lights = new List<EmLight>();
            if (!isCube360)
            {
                obj3ds = MinoLix.Core.TSingleton<House>.Instance().GetExportableMeshes(false, bOverLook);
                ExportRooms = GetExportableRooms(obj3ds);
                Lights = MinoLix.Core.TSingleton<House>.Instance().GetExportableLights();
            }
            else
            {
                yield return  MinoLix.Core.TSingleton<OccCullingMgr>.Instance().CollectObj3dFor360(vCameraPos,90,0.3f,1000f,obj3ds,Lights);
                obj3ds.AddRange(  MinoLix.Core.TSingleton< House >.Instance().GetExportableStaticMesh()) ;
                ExportRooms = GetExportableRooms(obj3ds);
                    
            }
            
            for (int i = 0; i < obj3ds.Count; ++i)
            {
                GameObject root = obj3ds[i].GetRoot();
                if (null == root)
                {
                    StaticLogger.Info("vray windoor、fur、skirt root is null : " + obj3ds[i].GetName());
                    continue;
                }
                MeshFilter[] meshs = root.GetComponentsInChildren<MeshFilter>();
                // The count of dynaObjs before this object's meshes are added, used to work out
                // how many this object contributed.
                int meshStart = dynaObjs.Count;
                List<string> meshName = new List<string>();
                for (int j = 0; j < meshs.Length; ++j)
                {
                    MeshFilter m = meshs[j];
                    if (m.name.Contains("_part"))
                    {
                        var index = m.name.IndexOf("_part");
                        var path = m.name.Substring(0, index);
                        if (meshName.Contains(path))
                            continue;
                        else
                            meshName.Add(path);
                    }
                    dynaObjs.Add(m.gameObject);
                }

                // Object3DMeshCount counts only the meshes actually added to dynaObjs for this
                // object, leaving out the "_part" meshes skipped above.
                SceneCollector.Object3DInfo info = new SceneCollector.Object3DInfo();
                info.Object3DName = obj3ds[i].GetName();
                info.Object3DMeshCount = dynaObjs.Count - meshStart;
                obj3Ds.Add(info);
            }
            
            // Exclusions are resolved before the sky meshes are appended below. Each object's
            // start index therefore equals its first position in dynaObjs; for example, objects
            // with 3 and 2 meshes start at 0 and 3.
            HandleLightExculdeIndex(Lights, obj3Ds);
            HandleDirecionalLightExculdeIndex(obj3Ds);
             // The default NeedKnowVisible of true drops lights whose IsCulling returns true.
             EnumVrayPointLights(ref m_VraySceneInfo, Lights);
             EnumVraySpotLights(ref m_VraySceneInfo, Lights);
             EnumVrayAreaLights(ref m_VraySceneInfo, Lights);
             InitVrayDirecionalLight(ref m_VraySceneInfo);
                
            // In this path the sky meshes are appended after the object meshes, which keeps the
            // exclusion indices from shifting.
            if (!bOverLook)
            {
                GameObject skyRoot = TSingleton<LevelManager>.Instance().GetSkyObject();
                if (skyRoot != null)
                {
                    MeshFilter[] renders = skyRoot.GetComponentsInChildren<MeshFilter>();
                    for (int j = 0; j < renders.Length; ++j)
                        dynaObjs.Add(renders[j].gameObject);
                }
            }
            
            /// bsp
            List<GameObject> brushObjs = null;
            if (bOverLook)
                brushObjs = TSingleton<House>.Instance().GetBrushMeshes(HouseBspCollectionEnum.OverLook,true);
            else
            {
                brushObjs = TSingleton<House>.Instance().GetBrushMeshes(HouseBspCollectionEnum.Roam, false);
            }
            
            UnityEngine.Debug.LogWarning("house bsp model count : " + brushObjs.Count);
            combinedObjs.AddRange(CombinGameObjMgr.GetBspCombineGameObj(brushObjs));
            List<GameObject> roomObjs = CombinGameObjMgr.GetCombineGameObj(GetExportableVisibelMeshesTile(ExportRooms));
            combinedObjs.AddRange(roomObjs);

            CppMesh[] meshes = null;
            // Unlike the HRAY path, only room tile objects are scanned for gap materials here; the
            // combined BSP objects are not.
            if (null != roomObjs)
            {
                m_tempMats = new List<CppMaterial>();
                m_tempTextures = new List<TGAFILE>();

                for (int i = 0; i < roomObjs.Count; ++i)
                {
                    var mf = roomObjs[i].GetComponent<MeshFilter>();

                    var hsMats = new List<HSMaterial>();
                    var tgaData = new Dictionary<string, TGADATA>();
                    if (mf.gameObject.name.Split('-')[0] == "GapMaterial")
                    {
                        List<MeshFilter> list = new List<MeshFilter>();
                        list.Add(mf);
                        PACKINFO.EnumMaterials(list, ref hsMats, ref tgaData);
                    }
                    for (int k = 0; k < hsMats.Count; k++)
                    {
                        var item = hsMats[k];
                        item.m_MatInfo.SetMaterialName(item.m_strName);
                        m_tempMats.Add(item.m_MatInfo);
                    }
                    foreach (var kv in tgaData)
                    {
                        TGAFILE file = new TGAFILE();
                        file.data = kv.Value;
                        file.file.InitFromString(kv.Key);
                        m_tempTextures.Add(file);
                    }
                }
            }

            if (combinedObjs.Count > 0)
            {
                meshes = new CppMesh[combinedObjs.Count];
                for (int i = 0; i < combinedObjs.Count; i++)
                {
                    meshes[i] = new CppMesh();
                    CppMesh.InitFromMesh(combinedObjs[i], ref meshes[i]);
                    m_clearMeshInfos.Add(meshes[i]);
                }
            }
            
            if (null != meshes)
                m_meshInfoList.AddRange(meshes);
            staticsObjs.AddRange(combinedObjs);
            // 初始化场景信息
            m_VraySceneInfo.InitMeshes(dynaObjs.ToArray(), staticsObjs.ToArray());
            
            m_isFinished = true;
            
            yield break;
        }

        /// <summary>
        /// Collects the whole house for V-Ray export, with no camera. Furniture must be listed in
        /// IncludeObj3DGUIDList and, when ExportRooms is not empty, owned by a listed room. Lights
        /// from every floor are included when isExportLight is true, and room tiles come from every
        /// floor rather than from rooms that own objects.
        /// </summary>
        IEnumerator EnumVrayStaticMeshesForExport(List<SceneCollector.Object3DInfo> Object3DList, List<MinoLix.Game.HouseManager.Room> ExportRooms, List<string> IncludeObj3DGUIDList, bool isExportLight = true)
        {
            List<GameObject> combinedObjs = new List<GameObject>();
            List<GameObject> staticsObjs = new List<GameObject>();
            List<GameObject> dynaObjs = new List<GameObject>();
            Object3DList.Clear();

            // No camera is set in this path; only the V-Ray render settings are filled before
            // meshes.
            m_VraySceneInfo.SetVrayRendingSetting(InitVrayRenderSetting());

            // Passes true as the first flag, where the render paths pass false, and never uses the
            // OverLook setting.
            List<Spawn3D> obj3ds = MinoLix.Core.TSingleton<House>.Instance().GetExportableMeshes(true, false);
            for (int i = 0; i < obj3ds.Count; ++i)
            {
                MinoLix.DatabaseTableObj.Resource res = obj3ds[i].GetSpawnInfo().GetUserData() as MinoLix.DatabaseTableObj.Resource;
                // The GUID and room filters apply only to Furniture that carries a Resource as
                // user data. Any other object is always exported.
                if (null != res && obj3ds[i] is MinoLix.Game.Furniture)
                {

                    // An empty GUID list therefore drops every such furniture item.
                    if (!IncludeObj3DGUIDList.Exists(x => x == res.Guid))
                        continue;

                    // With no rooms listed, room filtering is skipped. A furniture item with no
                    // owner room also passes. Rooms are matched by name, not by reference.
                    if (ExportRooms.Count > 0)
                    {
                        MinoLix.Game.HouseManager.Room OwnerRoom = obj3ds[i].GetOwner<MinoLix.Game.HouseManager.Room>();
                        if (null != OwnerRoom)
                        {
                            if (!ExportRooms.Exists(x => x.GetName() == OwnerRoom.GetName()))
                                continue;
                        }
                    }
                }

                GameObject root = obj3ds[i].GetRoot();
                if (null == root)
                {
                    StaticLogger.Info("export3d windoor、fur、skirt root is null : " + obj3ds[i].GetName());
                    continue;
                }
                MeshFilter[] meshs = root.GetComponentsInChildren<MeshFilter>();
                int meshStart = dynaObjs.Count;
                List<string> meshName = new List<string>();
                for (int j = 0; j < meshs.Length; ++j)
                {
                    MeshFilter m = meshs[j];
                    if (m.name.Contains("_part"))
                    {
                        var index = m.name.IndexOf("_part");
                        var path = m.name.Substring(0, index);
                        if (meshName.Contains(path))
                            continue;
                        else
                            meshName.Add(path);
                    }
                    dynaObjs.Add(m.gameObject);
                }
                SceneCollector.Object3DInfo info = new SceneCollector.Object3DInfo();
                info.Object3DName = obj3ds[i].GetName();
                info.Object3DMeshCount = dynaObjs.Count - meshStart;
                Object3DList.Add(info);
            }

            List<Floor> floors = MinoLix.Core.TSingleton<MinoLix.Game.HouseManager.House>.Instance().GetFloors();
            // Each floor's lights come from its current light group for the 3ds Max V-Ray applied
            // type. Culling is ignored here, so hidden lights are still exported.
            if (isExportLight)
            {
                for (int iFloorCount = 0; iFloorCount < floors.Count; ++iFloorCount)
                {
                    List<EmLight> Lights = floors[iFloorCount].CurrentHSLightGroupMgr.GetCurrenterLightLogicGroup(LightAppliedType.Applied3dMaxVary).HSLights;
                    HandleLightExculdeIndex(Lights, Object3DList);
                    // Called once per floor, so the sun's exclusion list is rebuilt from
                    // Object3DList on each pass.
                    HandleDirecionalLightExculdeIndex(Object3DList);

                    EnumVrayPointLights(ref m_VraySceneInfo, Lights, false);
                    EnumVraySpotLights(ref m_VraySceneInfo, Lights, false);
                    EnumVrayAreaLights(ref m_VraySceneInfo, Lights, false);
                }
                // The sun is added without the "Sun" tag check used by the render paths, but only
                // when lights are exported.
                m_VraySceneInfo.AddVrayDirectionalLight(TSingleton<MinoLix.Game.HouseManager.House>.Instance().UnrealSun);
            }

            // The sky is added in every export, since there is no OverLook view in this path, and
            // it comes after all object meshes.
            GameObject skyRoot = TSingleton<LevelManager>.Instance().GetSkyObject();
            if (null != skyRoot)
            {
                MeshFilter[] renders = skyRoot.GetComponentsInChildren<MeshFilter>();
                for (int j = 0; j < renders.Length; ++j)
                    dynaObjs.Add(renders[j].gameObject);
            }

            // bsp
            List<GameObject> brushObjs = TSingleton<House>.Instance().GetBrushMeshes(MinoLix.Game.HouseManager.HouseBspCollectionEnum.Roam, true);
            UnityEngine.Debug.LogWarning("house bsp model count : " + brushObjs.Count);
            combinedObjs.AddRange(CombinGameObjMgr.GetBspCombineGameObj(brushObjs));

            // These lists are created once before the floor loop, so they gather every floor's
            // materials and textures.
            m_tempMats = new List<CppMaterial>();
            m_tempTextures = new List<TGAFILE>();
            // Rooms come from every floor, so room tiles on all floors are combined, not only
            // those of the current floor.
            for (int iFloorCount = 0; iFloorCount < floors.Count; ++iFloorCount)
            {
                List<MinoLix.Game.HouseManager.Room> currenterRooms = floors[iFloorCount].GetRooms();
                List<GameObject> roomObjs = CombinGameObjMgr.GetCombineGameObj(GetExportableVisibelMeshesTile(currenterRooms));
                combinedObjs.AddRange(roomObjs);
                if (null != roomObjs)
                {
                    for (int i = 0; i < roomObjs.Count; ++i)
                    {
                        var mf = roomObjs[i].GetComponent<MeshFilter>();

                        var hsMats = new List<HSMaterial>();
                        var tgaData = new Dictionary<string, TGADATA>();
                        if (mf.gameObject.name.Split('-')[0] == "GapMaterial")
                        {
                            List<MeshFilter> list = new List<MeshFilter>();
                            list.Add(mf);
                            PACKINFO.EnumMaterials(list, ref hsMats, ref tgaData);
                        }
                        for (int k = 0; k < hsMats.Count; k++)
                        {
                            var item = hsMats[k];
                            var newItem = new CppMaterial();
                            newItem = item.m_MatInfo;
                            // As in the render paths, the material takes the HSMaterial's name
                            // before it is stored.
                            newItem.SetMaterialName(item.m_strName);
                            m_tempMats.Add(newItem);
                        }
                        foreach (var kv in tgaData)
                        {
                            TGAFILE file = new TGAFILE();
                            file.data = kv.Value;
                            file.file.InitFromString(kv.Key);
                            m_tempTextures.Add(file);
                        }
                    }
                }
            }

            CppMesh[] meshes = null;
            if (combinedObjs.Count > 0)
            {
                meshes = new CppMesh[combinedObjs.Count];
                for (int i = 0; i < combinedObjs.Count; i++)
                {
                    meshes[i] = new CppMesh();

                    CppMesh.InitFromMesh(combinedObjs[i], ref meshes[i]);

                    m_clearMeshInfos.Add(meshes[i]);
                }
            }

            if (null != meshes)
                m_meshInfoList.AddRange(meshes);
            staticsObjs.AddRange(combinedObjs);
            // 初始化场景信息
            m_VraySceneInfo.InitMeshes(dynaObjs.ToArray(), staticsObjs.ToArray());

            m_isFinished = true;

            yield break;
        }

        /// <summary>
        /// Returns the distinct rooms that own at least one of the given objects, in order of first
        /// appearance. Objects with no owner room are ignored, and an empty input gives an empty
        /// list.
        /// </summary>
        List<MinoLix.Game.HouseManager.Room>  GetExportableRooms(List<Spawn3D> object3ds)
        {
            List<MinoLix.Game.HouseManager.Room> Rooms = new List<MinoLix.Game.HouseManager.Room>();
            for (int i = 0; i < object3ds.Count; i ++)
            {
                MinoLix.Game.HouseManager.Room OwnerRoom = object3ds[i].GetOwner<MinoLix.Game.HouseManager.Room>();
                
                if (null !=OwnerRoom)
                {
                    if (!Rooms.Contains(OwnerRoom))
                    {
                        Rooms.Add(OwnerRoom);
                    }
                }
            }
            return Rooms;
        }

        /// <summary>
        /// Concatenates each room's visible tile meshes in room order, so the combined output
        /// follows the same room order.
        /// </summary>
        List<GameObject> GetExportableVisibelMeshesTile(List<MinoLix.Game.HouseManager.Room> rooms)
        {
            List<GameObject> objs = new List<GameObject>();
            for (int i = 0; i < rooms.Count; ++ i)
            {
                List<GameObject> tempObjs =  rooms[i].GetExportableVisibelMeshesTile();
                    
                objs.AddRange(tempObjs);
            }
            return objs;
        }
        
		/// <summary>
		/// Looks up the active "Sun"-tagged object. When it is missing or inactive, null is passed
		/// so the scene gets no sun; otherwise the house's UnrealSun is used, not the tagged
		/// object.
		/// </summary>
		void InitDirecionalLight(ref CppScene Scene)
        {
			GameObject SunObject = GameObject.FindGameObjectWithTag("Sun");
			if (null == SunObject || false == SunObject.activeSelf)
			{
				Scene.AddDirectionalLight(null);
				return;
				
			}
			Scene.AddDirectionalLight( TSingleton<MinoLix.Game.HouseManager.House>.Instance().UnrealSun );
		}

        void EnumPointLights(ref CppScene SceneInfo, List<EmLight> Lights)
        {
            List<EmLight> PointLights = new List<EmLight>();
            for (int  i = 0; i < Lights.Count; i ++)
            {
                if (Lights[i].GetLightType() == LightType.Point)
                {
                    PointLights.Add(Lights[i]);
                }
            }
            
            SceneInfo.InitPointLights(PointLights.ToArray());
        }

        void EnumSpotLights(ref CppScene SceneInfo, List<EmLight> Lights)
        {
            List<EmLight> SpotLights = new List<EmLight>();
            for (int  i = 0; i < Lights.Count; i ++)
            {
                if (Lights[i].GetLightType() == LightType.Spot)
                {
                    SpotLights.Add(Lights[i]);
                }
            }
            SceneInfo.InitSpotLights(SpotLights.ToArray());
        }

        void EnumAreaLights(ref CppScene SceneInfo, List<EmLight> Lights)
        {
            List<EmLight> AreaLights = new List<EmLight>();

            for (int  i = 0; i < Lights.Count; i ++)
            {
                if (Lights[i].GetLightType() == LightType.Area)
                {
                    AreaLights.Add(Lights[i]);
                }
            }
            SceneInfo.InitAreaLights(AreaLights.ToArray());
		}

        /// <summary>
        /// Prefers Camera.main. Otherwise it takes the first camera that is active, enabled and
        /// perspective, so orthographic cameras never qualify. Returns null when none qualifies.
        /// </summary>
        Camera GetMainCamera()
        {
            Camera  plCamera = UnityEngine.Camera.main;
            if (null == plCamera)
			{
			    Camera[] plCameras = UnityEngine.GameObject.FindObjectsOfType<UnityEngine.Camera>();
			    for(int iCameraCount =0; iCameraCount < plCameras.Length; ++iCameraCount)
			    {
			        UnityEngine.Debug.Log("Camera " + iCameraCount + " : " + plCameras[iCameraCount].isActiveAndEnabled);
			        if (plCameras[iCameraCount].isActiveAndEnabled && plCameras[iCameraCount].orthographic == false)
			        {
			            plCamera = plCameras[iCameraCount];
			            break;
			        }
			    }
			}
            return plCamera;
        }
        
        /// <summary>
        /// Fills the camera basis in render space by transforming through
        /// DataUtilsWrapper.RENDER_MATRIX. Returns false only when no camera exists, and then no
        /// setter is called.
        /// </summary>
        bool InitCamerainfo(ref CppCameraInfo CameraInfo , bool isCube360 , Vector3 vCameraPos)
        {
            var plCamera = GetMainCamera();
            if (plCamera == null)
            {
                return false;
			}
			if (!isCube360)
			{
				Matrix4x4 plCameraLookAt = DataUtilsWrapper.RENDER_MATRIX;
				// Position is scaled by 100 after the transform, while U, V and W are direction
				// vectors and are not scaled. U is the negated right vector.
				CameraInfo.SetCameraPos( new FVector(plCameraLookAt.MultiplyPoint(plCamera.transform.position) * 100f));
				CameraInfo.SetCameraU( new FVector(plCameraLookAt.MultiplyVector(-plCamera.transform.right)));
				CameraInfo.SetCameraV( new FVector(plCameraLookAt.MultiplyVector( plCamera.transform.up)));
				CameraInfo.SetCameraW( new FVector(plCameraLookAt.MultiplyVector( plCamera.transform.forward)));

				CameraInfo.SetFOV(plCamera.fieldOfView);
			    UnityEngine.Debug.Log("SceneInfo.CameraInfo.FOV = " + plCamera.fieldOfView);
			}
			else
			{
				// TRS with zero translation, identity rotation and unit scale is the identity
				// matrix, so this product equals RENDER_MATRIX. The 360 camera ignores the scene
				// camera's orientation and uses fixed axes with a 90 degree field of view.
				Matrix4x4 plCameraLookAt = DataUtilsWrapper.RENDER_MATRIX * Matrix4x4.TRS(new Vector3 (0, 0, 0) , Quaternion.identity , new Vector3 (1 , 1 , 1));
				CameraInfo.SetCameraPos( new FVector(plCameraLookAt.MultiplyPoint(vCameraPos) * 100f));
				CameraInfo.SetCameraU( new FVector(plCameraLookAt.MultiplyVector(new Vector3(-1 , 0 , 0))));
				CameraInfo.SetCameraV( new FVector(plCameraLookAt.MultiplyVector(new Vector3(0 , 1 , 0))));
				CameraInfo.SetCameraW( new FVector(plCameraLookAt.MultiplyVector(new Vector3(0 , 0 , 1))));

				CameraInfo.SetFOV(90f);
			}

            // Screen size, zero lens radius and focal distance are set the same way for both
            // camera modes.
            CameraInfo.SetScreenSize( new FVector2D(UnityEngine.Screen.width, UnityEngine.Screen.height));
            CameraInfo.SetLensRadius(0);
        	CameraInfo.SetFocalDistance(10.0f);

            return true;
        }
		
        /// <summary>
        /// The V-Ray version of InitDirecionalLight, with the same "Sun" tag check and null when
        /// the sun is missing or inactive.
        /// </summary>
        void InitVrayDirecionalLight(ref CppVrayScene Scene)
        {
			GameObject SunObject = GameObject.FindGameObjectWithTag("Sun");
			if (null == SunObject || false == SunObject.activeSelf)
			{
				Scene.AddVrayDirectionalLight(null);
				return;
				
			}
			Scene.AddVrayDirectionalLight( TSingleton<MinoLix.Game.HouseManager.House>.Instance().UnrealSun);
		}

		/// <summary>
		/// The condition reduces to keeping a point light when visibility is not checked or when it
		/// is not culled. The export path passes false to keep every point light.
		/// </summary>
		void EnumVrayPointLights(ref CppVrayScene Scene, List<EmLight> Lights, bool NeedKnowVisible = true)
        {
            List<EmLight> PointLights = new List<EmLight>();
            for (int  i = 0; i < Lights.Count; i ++)
            {
                if (Lights[i].GetLightType() == LightType.Point)
                {
                    if (!NeedKnowVisible ||  (NeedKnowVisible && !Lights[i].IsCulling()))
                    {
                        PointLights.Add(Lights[i]);
                    }
                }
            }
            Scene.InitVrayPointLights(PointLights.ToArray());
        }

        void EnumVraySpotLights(ref CppVrayScene Scene, List<EmLight> Lights, bool NeedKnowVisible = true)
        {
            List<EmLight> SpotLights = new List<EmLight>();
            for (int  i = 0; i < Lights.Count; i ++)
            {
                if (Lights[i].GetLightType() == LightType.Spot)
                {
                    if (!NeedKnowVisible ||  (NeedKnowVisible && !Lights[i].IsCulling()))
                    {
                        SpotLights.Add(Lights[i]);
                    }
                }
            }
            Scene.InitVraySpotLights(SpotLights.ToArray());
        }

        void EnumVrayAreaLights(ref CppVrayScene Scene, List<EmLight> Lights, bool NeedKnowVisible = true)
        {
            List<EmLight> AreaLights = new List<EmLight>();

            for (int  i = 0; i < Lights.Count; i ++)
            {
                if (Lights[i].GetLightType() == LightType.Area)
                {
                    if (!NeedKnowVisible ||  (NeedKnowVisible && !Lights[i].IsCulling()))
                    {
                        AreaLights.Add(Lights[i]);
                    }
                }
            }
            Scene.InitVrayAreaLights(AreaLights.ToArray());
        }

        /// <summary>
        /// Copies the VrayRenderSetting singleton into a native setting. The boolean options become
        /// 1 or 0, and DmcMinSamples is passed as the early-termination minimum sample count.
        /// </summary>
        CppVrayRenderingSetting InitVrayRenderSetting()
        {
            VrayRenderSetting rs = TSingleton<VrayRenderSetting>.Instance();
            CppVrayRenderingSetting Setting = new CppVrayRenderingSetting();
            
            Setting.SetColorMappingBrightMult(rs.ColorMappingBrightMult);
            Setting.SetColorMappingDarkMult(rs.ColorMappingDarkMult);
            Setting.SetColorMappingGamma(rs.ColorMappingGamma);
            Setting.SetColorMappingType(rs.ColorMappingType);
            Setting.SetDmcEarlyTerminationAmount(rs.DmcEarlyTerminationAmount);
            Setting.SetDmcEarlyTerminationThreshold(rs.DmcEarlyTerminationThreshold);
            Setting.SetDmcSubdivsMult(rs.DmcSubdivsMult);
            Setting.SetDmcEarlyTerminationMinSamples(rs.DmcMinSamples);
            if (rs.DmcTimeDependent)
            {
                Setting.SetDmcTimeDependent(1);
            }
            else
            {
                Setting.SetDmcTimeDependent(0);
            }
            Setting.SetFilterKernel(rs.FilterKernel);
            if (rs.FilterOn)
            {
                Setting.SetFilterOn(1);
            }
            else
            {
                Setting.SetFilterOn(0);
            }
            Setting.SetFilterSize(rs.FilterSize);
            Setting.SetFilterParamA(rs.FilterParamA);
            Setting.SetFilterParamB(rs.FilterParamB);
            Setting.SetFilterParamC(rs.FilterParamC);
            Setting.SetGiAoAmount(rs.GIAoAmount);
            if (rs.GIAoOn)
            {
                Setting.SetGiAoOn(1);
            }
            else
            {
                Setting.SetGiAoOn(0);
            }
            Setting.SetGiAoRadius(rs.GIAoRadius);
            Setting.SetGiAoSubdivs(rs.GIAoSubdivs);
            Setting.SetGiIrradmapInterpSamples(rs.IrradmapInterpSamples);
            Setting.SetGiIrradmapPreset(rs.IrradmapPreset);
            Setting.SetGiIrradmapMinRate(rs.IrradmapMinRate);
            Setting.SetGiIrradmapMaxRate(rs.IrradmapMaxRate);
            Setting.SetGiIrradmapSubdivs(rs.IrradmapSubdivs);
            Setting.SetImageSamplerShadingRate(rs.ImageSamplerShadingRate);
            Setting.SetImageSamplerType(rs.ImageSamplerType);
            Setting.SetLightcacheSampleSize(rs.LightcacheSampleSize);
            Setting.SetLightcacheSubdivs(rs.LightcacheSubdivs);
            return Setting;
        }

        /// <summary>
        /// Returns the number of meshes that come before the object at Index, which is its first
        /// position in the dynamic mesh list. For counts [3,2,4], index 2 gives 5 and index 0 gives
        /// 0. A negative index gives 0, and an index at or past the end is clamped to Count-1, so
        /// for this list an index of 7 gives 5.
        /// </summary>
        int GetObject3DMeshCountByIndex(int Index,List<SceneCollector.Object3DInfo> Object3DList)
        {
            if (Index < 0)
                return 0;
            else if (Index >= Object3DList.Count)
                Index = Object3DList.Count - 1;

            int meshCount = 0;
            for (int i = 0; i < Index; ++i)
            {
                meshCount += Object3DList[i].Object3DMeshCount;
            }            
            return meshCount;
        }

        /// <summary>
        /// For every light, each exclude name is matched against the object names. Each match adds
        /// that object's mesh start index. Duplicate object names add one index per match.
        /// SetExcludeList is called only after a match, so a light whose names match nothing is
        /// left unchanged.
        /// </summary>
        void HandleLightExculdeIndex(List<MinoLix.Game.EmLight> Lights, List<SceneCollector.Object3DInfo> Object3DList)
        {
            for (int i = 0; i < Lights.Count; ++i)
            {
                List<int> IndexList = new List<int>();
                for (int eli = 0; eli < Lights[i].ExecludeNameList.Count; ++eli)
                {
                    for (int oli = 0; oli < Object3DList.Count; ++oli)
                    {
                        if (Object3DList[oli].Object3DName == Lights[i].ExecludeNameList[eli])
                        {
                            int MeshStartIndex = GetObject3DMeshCountByIndex(oli, Object3DList);
                            IndexList.Add(MeshStartIndex);
                            Lights[i].SetExcludeList(IndexList);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Resolves the house sun's exclude names to mesh start indices in the same way as
        /// HandleLightExculdeIndex. The list starts empty on every call, so repeated calls replace
        /// rather than extend it.
        /// </summary>
        void HandleDirecionalLightExculdeIndex(List<SceneCollector.Object3DInfo> Object3DList)
        {
            MinoLix.Game.UnrealSun unrealSun = TSingleton<MinoLix.Game.HouseManager.House>.Instance().UnrealSun;
            List<int> IndexList = new List<int>();
            for (int eli = 0; eli < unrealSun.ExecludeNameList.Count; ++eli)
            {
                for (int oli = 0; oli < Object3DList.Count; ++oli)
                {
                    if (Object3DList[oli].Object3DName == unrealSun.ExecludeNameList[eli])
                    {
                        int MeshStartIndex = GetObject3DMeshCountByIndex(oli, Object3DList);
                        IndexList.Add(MeshStartIndex);
                        unrealSun.SetExcludeList(IndexList);
                    }
                }
            }
        }
        
        void CombineBspMeshs()
        {
        }
        
        
    }
}
