//********************************************************************
//	created:	2016/05/12 13:55
//	file base:	ResourceManager
//	purpose:	管理资源
//********************************************************************
using UnityEngine;
using System.Collections;
using System.IO;
using MinoLix.Core.IO;
using MinoLix.Core;
using MinoLix.Game;
using System;
using System.Collections.Generic;
using System.Linq;
using MinoLix.ResManager;
using MinoLix.HUD;
using MinoLix.Tool;
using MinoLix.DatabaseTableObj;
using MinoLix.DatabaseOption;
using PritaDex.Utility;
using MinoLix.Game.HouseManager;
using MinoLix.Utility;
using Object = UnityEngine.Object;

namespace MinoLix.ResManager{
    /// <summary>
    /// Singleton cache of assets read from AssetBundles. Entries are keyed by file name without
    /// extension, so two paths ending in the same name share one entry. LoadAsset fills the model
    /// or material map, and GetModelObject and GetMaterialObject hand out clones and count each
    /// one. ReleaseRefrence lowers that count, and CacheCollection destroys cached entries whose
    /// count matches a generation unless the key was marked permanent.
    /// </summary>
    class ResourceManager : TSingleton<ResourceManager>
    {
        #region data
        /// <summary>
        /// Cached bundle objects that carry a MeshFilter on themselves or on a child, keyed by file
        /// name without extension. Callers only ever get clones of these objects.
        /// </summary>
        private Dictionary<string, Object> m_LoadedModels = new Dictionary<string, Object>();
        /// <summary>
        /// Cached bundle materials, keyed the same way. An asset lands here only when its bundle
        /// held no GameObject with a mesh.
        /// </summary>
        private Dictionary<string, Object> m_LoadedMaterials = new Dictionary<string, Object>();
        /// <summary>
        /// Keys whose load is in flight. LoadAsset adds a key before reading bytes and EndLoading
        /// removes it. Any other LoadAsset for the same key waits a frame at a time until the key
        /// is gone.
        /// </summary>
        private List<string> m_Loadings = new List<string>();
        /// <summary>
        /// Clone count per key. An entry appears on the first GetModelObject or GetMaterialObject
        /// call and never drops below zero. CacheCollection only sees keys present here, so an
        /// asset that was loaded but never cloned is not collected.
        /// </summary>
        private Dictionary<string, int> m_dicRefrenceCounts = new Dictionary<string, int>();
        /// <summary>
        /// Keys excluded from CacheCollection, stored as file names without extension just like the
        /// cache keys.
        /// </summary>
        private List<string> m_lstPermanentRes = new List<string>();

        /// <summary>
        /// First full path seen for each key. It is used to spot a second path that yields the same
        /// key and to report the old path in that warning.
        /// </summary>
        private Dictionary<string, string> m_pathsCache = new Dictionary<string, string>();

        //限制异步调用协程的数量，避免遍历过程中对已经遍历过得对象重新添加，导致bundle资源加载异常
        private CoroutineQueue m_AyncLoads = new CoroutineQueue(3);

        #region AssetBundle资源加载中使用到的资源模型，需要随着加载关闭一起释放
        /// <summary>
        /// Resources paths of the placeholder prefabs shown while a bundle loads. Each prefab is
        /// loaded at most once into the fields below and cloned per request.
        /// </summary>
        private const string FLOOR_LOADING_BOX_PATH = @"Prefab\Models\Loading\Progressbar_floor";
        private const string WALL_LOADING_BOX_PATH = @"Prefab\Models\Loading\Progressbar_wall";
        private const string CEILING_LOADING_BOX_PATH = @"Prefab\Models\Loading\Progressbar_ceiling";
        GameObject m_Progressbar_ceiling = null;
        GameObject m_Progressbar_floor = null;
        GameObject m_Progressbar_wall = null;
        #endregion // AssetBundle资源加载中使用到的资源模型，需要随着加载关闭一起释放
        #endregion // data

        #region public function
        /// <summary>
        /// Marks an asset as never collected. The path is reduced to its file name, so
        /// "a/b/sofa.bundle" protects the key "sofa" whichever folder the cached copy came from.
        /// </summary>
        public void AddPermanentRes(string path)
        {
            string key = System.IO.Path.GetFileNameWithoutExtension(path);
            PritaDex.Utility.StaticFuncs.ListAddUnique(ref m_lstPermanentRes, key);
        }

        /// <summary>
        /// Runs LoadAsset as a coroutine on userData when there is one, else on SystemManager.
        /// </summary>
        public void LoadAssetAsync<T>(Resource res, OnAssetLoaded cbAssetLoaded, T userData = null) where T : class, ICoroutineHelper
        {
            // userData serves both as the coroutine host and as the value handed back to the
            // callback. Without it, SystemManager hosts the coroutine and the callback receives
            // null.
            if (userData != null)
            {
                userData.StartCoroutine(LoadAsset(res, cbAssetLoaded, userData));
                return;
            }
            TSingletonComponent<SystemManager>.Instance().StartCoroutine(LoadAsset(res, cbAssetLoaded, userData));
        }

        /// <summary>
        /// Loads one bundle asset into the cache and reports the outcome through the callback's
        /// third argument, the success flag. An asset that is already cached reports true without
        /// being reloaded.
        /// </summary>
        public IEnumerator LoadAsset(Resource res, OnAssetLoaded cbAssetLoaded = null, object userData = null)
        {
            String resPath = res.GetAssetPathByLevel();
            string key = System.IO.Path.GetFileNameWithoutExtension(resPath);
            bool bNewAsset = false;
            // bNewAsset is true when this exact path has not been seen before. The key is recorded
            // only for its first path. For example, if "a/chair.ab" came first and "b/chair.ab"
            // arrives later, the later path counts as new but the stored path stays "a/chair.ab",
            // and the cached "chair" entry triggers the duplicate-name warning below.
            if (!m_pathsCache.Values.Contains(resPath))
            {
                bNewAsset = true;
                if (!m_pathsCache.Keys.Contains(key))
                    m_pathsCache[key] = resPath;
            }
            //防止对已经加载过的资源进行重复加载
            while (m_Loadings.Contains(key))
            {
                // Waits one frame per pass. When the other load ends, the key is either cached,
                // which the checks below return on, or its load failed, in which case this call
                // tries the load itself.
                yield return 0;
            }
            // A cache hit returns without touching reference counts; counts only change when
            // clones are taken.
            if (m_LoadedModels.ContainsKey(key))
            {
                if (bNewAsset)
                {
                    Debug.LogErrorFormat("不同文件路径下出现相同文件名. name : {0}  new path : {1}  old path : {2}", key, resPath, m_pathsCache[key]);
                    TSingleton<UIHelper>.Instance().LogMessage("加载资源过程中，试图加载不同文件路径下的相同文件名文件，这可能导致部分异常", MessageColor.Black);
                }
                if (null != cbAssetLoaded)
                {
                    cbAssetLoaded(res, userData, true);
                    yield break;
                }
                else
                {
                    yield break;
                }
            }
            if (m_LoadedMaterials.ContainsKey(key))
            {
                if (bNewAsset)
                {
                    Debug.LogErrorFormat("不同文件路径下出现相同文件名. name : {0}  new path : {1}  old path : {2}", key, resPath, m_pathsCache[key]);
                    TSingleton<UIHelper>.Instance().LogMessage("加载资源过程中，试图加载不同文件路径下的相同文件名文件，这可能导致部分异常", MessageColor.Black);
                }
                if (null != cbAssetLoaded)
                {
                    cbAssetLoaded(res, userData, true);
                    yield break;
                }
                else
                {
                    yield break;
                }
            }
            //开始加载新的资源,内存检测
            m_Loadings.Add(key);
            // Before a new load, collects generation 0, meaning keys whose clones were all
            // released. This happens only when some count exists and available physical memory is
            // below 1024 MB. The key is already marked as loading, so other loads of it keep
            // waiting during the collection.
            if (m_dicRefrenceCounts.Count > 0 && IsOverAvailPhysLimitOfCatch(1024))
            {
                yield return CacheCollection(0);
            }
            byte[] bytes = TSingleton<CacheManager>.Instance().GetCache(resPath);
            if (bytes == null || bytes.Length == 0)
            {
                String AssetURL;
                AssetURL = ("file://" + resPath);
                using (VisionAssetLoader loader = new VisionAssetLoader(AssetURL))
                {
                    yield return loader;
                    bytes = loader.bytes;
                }
            }
            else
            {
                TSingleton<CacheManager>.Instance().RemoveCache(resPath);
            }
            AssetBundleCreateRequest abCreateReq = AssetBundle.LoadFromMemoryAsync(bytes);
            yield return abCreateReq;
            AssetBundle bundle = null;
            // A failed bundle build is treated like a null bundle and reported as a failure, with
            // the exception logged.
            try
            {
                bundle = abCreateReq.assetBundle;
            }
            catch (Exception e)
            {
                Debug.LogError("bundle get is null! " + e.Message);
            }
            if (bundle != null)
            {
                Object[] objs = null;
                // An IS_LOAD_ASYNC value of 0 or -1 loads all assets synchronously within this
                // frame. Any other value loads them asynchronously over several frames.
                if (DefaultProperty.IS_LOAD_ASYNC == 0 || DefaultProperty.IS_LOAD_ASYNC == -1)
                {
                    objs = bundle.LoadAllAssets();
                }
                else
                {
                    AssetBundleRequest request = bundle.LoadAllAssetsAsync();
                    yield return request;
                    objs = request.allAssets;
                }
                // An empty result or a null first asset counts as a failure. Unload(true) also
                // destroys whatever the bundle had loaded, since nothing from it will be cached.
                if (objs == null || objs.Length < 1 || objs[0] == null)
                {
                    EndLoading(key, cbAssetLoaded, res, userData, false);
                    bundle.Unload(true);
                    yield break;
                }
                else
                {
                    Object model = null;
                    // Scans from the last asset backwards and keeps the first GameObject with a
                    // MeshFilter on itself or a child. For example, with [material, chairPrefab,
                    // legsPrefab] where both prefabs have meshes, legsPrefab is chosen.
                    for (int i = objs.Length - 1; i > -1; i--)
                    {
                        GameObject obj = objs[i] as GameObject;
                        if (null == obj)
                            continue;
                        MeshFilter mf = obj.GetComponent<MeshFilter>();
                        MeshFilter cmf = obj.transform.GetComponentInChildren<MeshFilter>();
                        if (mf != null || cmf != null)
                        {
                            model = obj;
                            break;
                        }
                    }
                    if (model != null)
                    {
                        m_LoadedModels[key] = model;
                    }
                    else if (objs.Length >= 1 && objs[0] as Material != null)
                    {
                        string Name = objs[0].name;
                        // Only a bundle whose first asset is a Material gets here. Every "_l" in
                        // the material's name is removed, so "oak_l" is cached with the object
                        // name "oak", while the map key stays the file name.
                        if (Name.IndexOf("_l") > -1)
                        {
                            objs[0].name = Name.Replace("_l", string.Empty);
                        }
                        m_LoadedMaterials[key] = objs[0];
                    }
                    else
                    {
                        // Neither a mesh object nor a leading material was found, so this is a
                        // failure and the bundle is unloaded together with its objects.
                        EndLoading(key, cbAssetLoaded, res, userData, false);
                        bundle.Unload(true);
                        yield break;
                    }
                    // EndLoading runs before the unload, so the callback already finds the asset
                    // cached. Unload(false) then frees the bundle while keeping the cached object
                    // alive.
                    EndLoading(key, cbAssetLoaded, res, userData, true);
                    bundle.Unload(false);
                }
            }
            else
            {
                EndLoading(key, cbAssetLoaded, res, userData, false);
            }
        }
        /// <summary>
        /// Fires the callback before clearing the loading flag. Waiting LoadAsset calls for the
        /// same key therefore resume, at the earliest on their next frame check, only after the
        /// callback has run.
        /// </summary>
        private void EndLoading(string key, OnAssetLoaded cb, Resource res, object userData, bool bSuccess)
        {
            if (cb != null)
            {
                cb(res, userData, bSuccess);
            }
            m_Loadings.Remove(key);
        }
        /// <summary>
        /// 检测资源缓存是否超出限制
        /// </summary>
        /// <param name="limit">size of MB</param>
        /// <returns></returns>
        public bool IsOverAvailPhysLimitOfCatch(int limit)
        {
            // A non-positive limit counts as exceeded.
            if (limit <= 0)
                return true;
            MEMORYSTATUSEX mst = Win32Wrapper.GetGlobalMemoryStatus();
            // Converts megabytes to bytes: 1024 << 20 is 1,073,741,824.
            ulong size = ((ulong)limit) << 20;
            // A limit larger than the machine's total RAM can never be reached, so it is reported
            // as not exceeded; with 8 GB installed, a 16384 MB limit returns false. Otherwise the
            // result is true only when available memory is below the limit; for example, 700 MB
            // free against 1024 returns true.
            if (size > mst.ullTotalPhys)
                return false;
            if (size <= mst.ullAvailPhys)
                return false;
            return true;
        }
        /// <summary>
        /// 资源回收处理
        /// </summary>
        /// <param name="gen"></param>
        /// <returns></returns>
        public IEnumerator CacheCollection(int gen = 0)
        {
            //延时一帧，当前帧刷新之前清理之前帧的资源
            yield return new WaitForEndOfFrame();

            // Generation 0 selects keys whose count has dropped to zero. -1 selects every counted
            // key, whether or not clones are still alive.
            List<string> keys = GetResourceKeysByGeneration(gen);

            if (keys.Count == 0)
            {
                yield break;
            }

            //通知引擎回收资源
            yield return Resources.UnloadUnusedAssets();

            bool bNeedGC = false;

            // Permanent keys are skipped. Every other key is destroyed with DestroyImmediate
            // allowing asset destruction, and it loses both its cache entry and its count, so a
            // later LoadAsset reads it from disk again.
            for (int i = 0; i < keys.Count; i++)
            {
                string resKey = keys[i];
                if (!m_lstPermanentRes.Contains(resKey))
                {
                    if (m_LoadedModels.ContainsKey(resKey))
                    {
                        bNeedGC = true;
                        UnityEngine.Object temp = m_LoadedModels[resKey];
                        m_LoadedModels.Remove(resKey);
                        UnityEngine.Object.DestroyImmediate(temp, true);
                        m_dicRefrenceCounts.Remove(resKey);
                    }
                    else if (m_LoadedMaterials.ContainsKey(resKey))
                    {
                        bNeedGC = true;
                        UnityEngine.Object temp = m_LoadedMaterials[resKey];
                        m_LoadedMaterials.Remove(resKey);
                        UnityEngine.Object.DestroyImmediate(temp, true);
                        m_dicRefrenceCounts.Remove(resKey);
                    }
                }
            }

            // Managed GC runs only if something was destroyed. The second UnloadUnusedAssets then
            // reclaims whatever those objects referenced.
            if (bNeedGC)
            {
                //通知GC回收资源
                System.GC.Collect();
            }

            //通知引擎回收资源
            yield return Resources.UnloadUnusedAssets();
        }
        private List<string> GetResourceKeysByGeneration(int gen)
        {
            if (gen == -1)
            {
                return m_dicRefrenceCounts.Keys.ToList();
            }
            else
            {

                return m_dicRefrenceCounts
                   .Where(v => v.Value == gen)
                   .Select(v => v.Key)
                   .ToList();
            }
        }

        public void ClearCoroutineQueue()
        {
            m_AyncLoads.Reset();
        }

        /// <summary>
        /// Returns a new Material instance, never the cached one, and counts it against the key. A
        /// key that is not cached returns null and changes no count.
        /// </summary>
        public Material GetMaterialObject(string strAssetPath)
        {
            string Key = Path.GetFileNameWithoutExtension(strAssetPath);
            if (m_LoadedMaterials.ContainsKey(Key))
            {
                if (m_dicRefrenceCounts.ContainsKey(Key))
                {
                    ++m_dicRefrenceCounts[Key];
                }
                else
                {
                    m_dicRefrenceCounts.Add(Key, 1);
                }

                return UnityEngine.Object.Instantiate(m_LoadedMaterials[Key]) as UnityEngine.Material;
            }
            return null;
        }

        /// <summary>
        /// Checks by file name only, so any path ending in a cached name reports true.
        /// </summary>
        public bool IsLoadedAsset(string assetPath)
        {
            string key = System.IO.Path.GetFileNameWithoutExtension(assetPath);
            if (m_LoadedMaterials.ContainsKey(key))
            {
                return true;
            }
            else if (m_LoadedModels.ContainsKey(key))
            {
                return true;
            }
            return false;
        }
        public bool IsLoadedAsset(Resource res)
        {
            return IsLoadedAsset(res.AssetPath);
        }

        /// <summary>
        /// Each placeholder prefab is loaded on first use, and every call returns a new instance.
        /// Floor and DoorAndWindow share the floor bar, Ceiling and DropCeiling share the ceiling
        /// bar, and any other type returns null.
        /// </summary>
        public GameObject GetLoadingObject(PlaceType eType)
        {
            switch (eType)
            {
                case PlaceType.Floor:
                case PlaceType.DoorAndWindow:
                    if (m_Progressbar_floor == null)
                    {
                        m_Progressbar_floor = Resources.Load<GameObject>(FLOOR_LOADING_BOX_PATH);
                    }
                    return GameObject.Instantiate<GameObject>(m_Progressbar_floor);
                case PlaceType.Wall:
                    if (m_Progressbar_wall == null)
                    {
                        m_Progressbar_wall = Resources.Load<GameObject>(WALL_LOADING_BOX_PATH);
                    }
                    return GameObject.Instantiate<GameObject>(m_Progressbar_wall);
                case PlaceType.Ceiling:
                case PlaceType.DropCeiling:
                    if (m_Progressbar_ceiling == null)
                    {
                        m_Progressbar_ceiling = Resources.Load<GameObject>(CEILING_LOADING_BOX_PATH);
                    }
                    return GameObject.Instantiate<GameObject>(m_Progressbar_ceiling);
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Without loadName, clones the whole cached object. With loadName, clones the first direct
        /// child whose name contains it. The count rises as soon as the key is found cached, before
        /// the child search, and stays raised even when no child matches and null is returned.
        /// </summary>
        public Object GetModelObject(string strAssetPath, string loadName = null)
        {
            string Key = Path.GetFileNameWithoutExtension(strAssetPath);
            if (m_LoadedModels.ContainsKey(Key))
            {
                if (m_dicRefrenceCounts.ContainsKey(Key))
                {
                    ++m_dicRefrenceCounts[Key];
                }
                else
                {
                    m_dicRefrenceCounts.Add(Key, 1);
                }

                if (loadName == null)
                    return UnityEngine.Object.Instantiate(m_LoadedModels[Key]);

                GameObject bundleObj = m_LoadedModels[Key] as GameObject;
                if (bundleObj != null)
                {
                    int childCount = bundleObj.transform.childCount;
                    for (int index = 0; index < childCount; ++index)
                    {
                        GameObject child = bundleObj.transform.GetChild(index).gameObject;
                        if (child.name.Contains(loadName))
                        {
                            GameObject newObj = (GameObject)UnityEngine.Object.Instantiate(child);
                            // The clone is named "parent.child", for example "sofa.cushion_01",
                            // and its mesh takes the same name.
                            newObj.name = bundleObj.name + "." + newObj.name;
                            MeshFilter meshFilter = newObj.GetComponent<MeshFilter>();
                            if (meshFilter != null)
                            {
                                meshFilter.mesh.name = newObj.name;
                            }
                            return newObj;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Lowers the count for the path's key but stops at zero. Reaching zero makes the key
        /// eligible for generation-0 collection. A key with no count entry is ignored.
        /// </summary>
        public void ReleaseRefrence(string strAssetPath)
        {
            string Key = Path.GetFileNameWithoutExtension(strAssetPath);
            if (m_dicRefrenceCounts.ContainsKey(Key) && m_dicRefrenceCounts[Key] > 0)
            {
                --m_dicRefrenceCounts[Key];
            }
        }

        #region get newly resource
        /// <summary>
        /// Reads one Resource row from the table named after the Resource type, matching on the
        /// Guid column.
        /// </summary>
        public Resource GetResourcesByGuid(string guid)
        {
            Dictionary<string, object> dicConditions = new Dictionary<string, object>();
            dicConditions.Add("Guid", guid);
            string tableName = TableBase.GetTableName<Resource>();
            return TSingleton<DatabaseHelper>.Instance().SelectDataOne<Resource>(tableName, dicConditions);
        }

        public GroupResource GetGroupResourcesByGuid(string guid)
        {
            Dictionary<string, object> dicConditions = new Dictionary<string, object>();
            dicConditions.Add("Guid", guid);
            return TSingleton<DatabaseHelper>.Instance().SelectDataOne<GroupResource>("GroupResource", dicConditions);
        }

        /// <summary>
        /// Matches on the ResGuid column rather than Guid, so the argument is a resource guid.
        /// </summary>
        public GoodsItem GetGoodsItemByGuid(string guid)
        {
            Dictionary<string, object> dicConditions = new Dictionary<string, object>();
            dicConditions.Add("ResGuid", guid);
            return TSingleton<DatabaseHelper>.Instance().SelectDataOne<GoodsItem>("GoodsItem", dicConditions);
        }
        #endregion  // resource

        #endregion // funtion

        #region commands
        /// <summary>
        /// Console command: calls Destroy(true) on the House singleton, then collects every
        /// counted, non-permanent asset on the SystemManager coroutine host.
        /// </summary>
        [ConsoleAttribute]
        static void GC()
        {
            TSingleton<House>.Instance().Destroy(true);
            TSingletonComponent<SystemManager>.Instance().StartCoroutine(TSingleton<ResourceManager>.Instance().CacheCollection(-1));
        }
        #endregion
    }
}
