/*
 * Tracks the 3D objects created through Spawn and drives their model loading. Spawn builds the
 * object, registers its observers, fills its SpawnInfo and, if the asset file exists, queues it;
 * ReplaceModel re-queues an object with a new path. Each Tick drains that queue into asynchronous
 * resource loads. A successful load is passed to InstantiateAssetManager, which calls PrivateSpawn
 * to name the model and attach it. Models identified by guid go through InitModelAsync and then
 * DownloadResource; both report each task to InitModelProcess and finish through ReplaceModel.
 * Tick, name lookup and ReplaceModel all work on m_Object3Ds, and objects moved to the transparent
 * list drop out of it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

namespace MinoLix.Game
{
    /// <summary>
    /// Holds the placement and asset data for one spawned object. Size is the model's base size and
    /// scale multiplies it, so the real size on each axis is size times scale.
    /// </summary>
    public class SpawnInfo
    {
        protected PlaceType m_ePlaceType;
        public string Name
        {
            get
            {
                return m_strName;
            }
            set { m_strName = value; }
        }
        protected Vector3 m_vSize = Vector3.zero;
        protected Vector3 m_vPosition = Vector3.zero;
        protected Quaternion m_qRotation = Quaternion.identity;
        protected Vector3 m_vScale = Vector3.one;
        protected string m_strAssetPath = "";
        protected object m_UserData;
        protected string m_strName = string.Empty;
        private string m_LoadName;

        public SpawnInfo() { }

        /// <summary>
        /// Copies place type, size, scale, position, rotation, asset path and name. User data and
        /// load name are not copied and stay unset on the new instance.
        /// </summary>
        public SpawnInfo(SpawnInfo copyBase)
        {
            this.SetPlaceType(copyBase.GetPlaceType());
            this.SetSize(copyBase.GetSize());
            this.SetScale(copyBase.GetScale());
            this.SetPosition(copyBase.GetPosition());
            this.SetRotation(copyBase.GetRotation());
            this.SetAssetPath(copyBase.GetAssetPath());
            this.Name = copyBase.Name;
        }

        public void SetPlaceType(PlaceType eType)
        {
            m_ePlaceType = eType;
        }

        public PlaceType GetPlaceType()
        {
            return m_ePlaceType;
        }

        public void SetSize(Vector3 vSize)
        {
            m_vSize = vSize;
        }

        public void SetLocationInfo(Vector3 vPos, Quaternion qRot, Vector3 vScale)
        {
            m_vPosition = vPos;
            m_qRotation = qRot;
            m_vScale = vScale;
        }

        public void SetAssetPath(string path)
        {
            m_strAssetPath = path;
        }

        public void SetUserData(object userdata)
        {
            m_UserData = userdata;
        }

        public string GetAssetPath()
        {
            return m_strAssetPath;
        }

        public void SetLoadName(string name)
        {
            m_LoadName = name;
        }
        public string GetLoadName()
        {
            return m_LoadName;
        }

        public object GetUserData()
        {
            return m_UserData;
        }

        public Vector3 GetSize()
        {
            return m_vSize;
        }

        public Vector3 GetPosition()
        {
            return m_vPosition;
        }

        public void SetPosition(Vector3 vPos)
        {
            m_vPosition = vPos;
        }

        public Quaternion GetRotation()
        {
            return m_qRotation;
        }

        public void SetRotation(Quaternion qRotation)
        {
            m_qRotation = qRotation;
        }

        public void SetScale(Vector3 vScale)
        {
            m_vScale = vScale;
        }

        public Vector3 GetScale()
        {
            return m_vScale;
        }

        /// <summary>
        /// Drops the mirroring signs; for example, a scale of (-1, 2, -0.5) gives (1, 2, 0.5).
        /// </summary>
        public Vector3 GetAbsScale()
        {
            return new Vector3(Mathf.Abs(m_vScale.x), Mathf.Abs(m_vScale.y), Mathf.Abs(m_vScale.z));
        }

        /// <summary>
        /// Derives the scale by dividing the target size by the stored base size, so every base
        /// size component must be nonzero. For example, base (2, 1, 3) with target (4, 1, 3) gives
        /// scale (2, 1, 1).
        /// </summary>
        public void SetRealSize(Vector3 vSize)
        {
            m_vScale.x = vSize.x / m_vSize.x;
            m_vScale.y = vSize.y / m_vSize.y;
            m_vScale.z = vSize.z / m_vSize.z;
        }

        /// <summary>
        /// The inverse of SetRealSize: base (2, 1, 3) with scale (0.5, 2, 1) gives (1, 2, 3).
        /// </summary>
        public Vector3 GetRealSize()
        {
            float vSizex = m_vSize.x * m_vScale.x;
            float vSizey = m_vSize.y * m_vScale.y;
            float vSizez = m_vSize.z * m_vScale.z;

            return new Vector3(vSizex, vSizey, vSizez);
        }

        public Matrix4x4 GetTransformMatrix()
        {
            Quaternion qRot = GetRotation();
            // qRot is a local copy of the struct, so changing it before TRS leaves the stored
            // rotation as it was.
            CGMath.NormalizeQuaternion(ref qRot);
            return Matrix4x4.TRS(GetPosition(), qRot, GetScale());
        }

        public override string ToString()
        {
            return string.Format("Spawn Res: {0}", m_strAssetPath);
        }
    }

    class SpawnItem
    {
        public SpawnItem(Spawn3D obj, string path)
        {
            Obj = obj;
            Path = path;
        }

        public Spawn3D Obj;
        public string Path;
    }

    class SpawnManager : Core.TSingleton<SpawnManager>, IObserver
    {
        /// <summary>
        /// Only objects in this list are ticked, found by GetObject3DByName or accepted by
        /// ReplaceModel.
        /// </summary>
        private List<Spawn3D> m_Object3Ds = new List<Spawn3D>();//已经Spawn出来的3D物体，删除在这里删
        /// <summary>
        /// Objects waiting for their model to load. Access is guarded by guard, and SpawnAssets
        /// drains the queue during Tick.
        /// </summary>
        private Queue<Spawn3D> m_WillSpawns = new Queue<Spawn3D>();
        private List<Spawn3D> m_TranparentObjects = new List<Spawn3D>();
        private object guard = new object();
        private static bool s_bShowLight;
        /// <summary>
        /// Maps each object to the guid whose resource-info request is still outstanding, so that
        /// Destroy can close that load task.
        /// </summary>
        private Dictionary<Spawn3D, string> m_PendingInits = new Dictionary<Spawn3D, string>();

        public static bool GlobalShowLight
        {
            set { s_bShowLight = value; }
            get { return s_bShowLight; }
        }

        public T Spawn<T>(LogicObject owner, string path, Vector3 vSize, Vector3 vPos, Quaternion vRot, Vector3 vScale, object userdata = null, PlaceType eType = PlaceType.Floor)
            where T : Spawn3D
        {
            return this.Spawn<T>(owner, path, null, vSize, vPos, vRot, vScale, userdata, eType);
        }

        /// <summary>
        /// T needs a parameterless constructor because Activator.CreateInstance creates it.
        /// OnInstantiated runs after the SpawnInfo is filled, and Name is read from
        /// GetGameObjectName only afterwards.
        /// </summary>
        public T Spawn<T>(LogicObject owner, string path, string loadName, Vector3 vSize, Vector3 vPos, Quaternion vRot, Vector3 vScale, object userdata = null, PlaceType eType = PlaceType.Floor)
            where T : Spawn3D
        {
            Spawn3D obj = System.Activator.CreateInstance(typeof(T)) as Spawn3D;
            if (null == obj)
                return null;

            lock (m_Object3Ds)
            {
                m_Object3Ds.Add(obj);
            }

            obj.AddObserver(Core.TSingleton<HouseManager.House>.Instance());
            obj.AddObserver(Core.TSingleton<SelectionManager>.Instance());
            obj.AddObserver(this);
            obj.SetOwner(owner);

            SpawnInfo info = obj.GetSpawnInfo();
            info.SetPlaceType(eType);
            info.SetSize(vSize);
            info.SetLocationInfo(vPos, vRot, vScale);
            info.SetAssetPath(path);
            info.SetUserData(userdata);
            info.SetLoadName(loadName);
            obj.OnInstantiated();
            info.Name = obj.GetGameObjectName();

            // With an empty path the object is still tracked, but no load is queued. A missing
            // file only logs an error, so the returned object has no model until ReplaceModel
            // gives it one.
            if (!string.IsNullOrEmpty(path))
            {
                if (System.IO.File.Exists(path))
                    AddSpawnAction(obj);
                else
                    Debug.LogError("资源文件不存在 path : " + path);
            }

            return obj as T;
        }

        /// <summary>
        /// Moving an object here takes it out of m_Object3Ds. Tick then skips it, GetObject3DByName
        /// cannot find it, and ReplaceModel refuses it until RemoveFromTransparent puts it back.
        /// </summary>
        public void AddToTransparent(Spawn3D obj)
        {
            if (null == obj) return;

            lock (m_Object3Ds)
            {
                m_Object3Ds.Remove(obj);
            }

            lock (m_TranparentObjects)
            {
                PritaDex.Utility.StaticFuncs.ListAddUnique<Spawn3D>(ref m_TranparentObjects, obj);
            }
        }

        public void RemoveFromTransparent(Spawn3D obj)
        {
            if (null == obj) return;

            lock (m_TranparentObjects)
            {
                m_TranparentObjects.Remove(obj);
            }

            lock (m_Object3Ds)
            {
                PritaDex.Utility.StaticFuncs.ListAddUnique<Spawn3D>(ref m_Object3Ds, obj);
            }
        }

        /// <summary>
        /// Compares against the root game object's name exactly and returns the first match in list
        /// order. Objects with no root are skipped.
        /// </summary>
        public Spawn3D GetObject3DByName(string name)
        {
            foreach (Spawn3D obj in m_Object3Ds)
            {
                if (null != obj && null != obj.GetRoot() && obj.GetRoot().name == name)
                    return obj;
            }

            return null;
        }

        /// <summary>
        /// Keeps the position, rotation, scale and load name; only size, asset path and user data
        /// change before the object is re-queued. Returns false and changes nothing when the object
        /// is untracked or has no root.
        /// </summary>
        public bool ReplaceModel(Spawn3D obj3d, string path, Vector3 vSize, object userdata = null)
        {
            lock (m_Object3Ds)
            {
                if (!m_Object3Ds.Contains(obj3d))
                {
                    Debug.LogWarning("[SpawnManager.ReplaceModel] attempt to replace unmanaged object3d, QUIT!");
                    return false;
                }
            }
            if (obj3d.GetRoot() == null)
            {
                Debug.LogWarning("[SpawnManager.ReplaceModel] null gameobject root, QUIT!");
                return false;
            }

            Core.TSingleton<HouseManager.House>.Instance().MarkDirty(true);

            SpawnInfo info = obj3d.GetSpawnInfo();
            info.SetSize(vSize);
            info.SetAssetPath(path);
            info.SetUserData(userdata);
            AddSpawnAction(obj3d);

            return true;
        }

        /// <summary>
        /// The coroutine runs on SystemManager and is stored on the object so that Destroy can stop
        /// it. An empty guid starts nothing and registers no load task.
        /// </summary>
        public void StartToInitModelAsync(Spawn3D obj3D, DatabaseTableObj.Resource info, WinDoor.Drag2DInfo dragInfo = null)
        {
            if (string.IsNullOrEmpty(info.Guid))
            {
                Debug.LogWarning("[SpawnManager.InitModelAsync] Empty guid.");
                return;
            }

            Coroutine coroutine = TSingletonComponent<SystemManager>.Instance().StartCoroutine(InitModelAsync(obj3D, info, dragInfo));
            obj3D.SetSpawnCoroutine(coroutine);
        }

        private System.Collections.IEnumerator InitModelAsync(Spawn3D obj3D, DatabaseTableObj.Resource info, WinDoor.Drag2DInfo dragInfo = null)
        {
            string guid = info.Guid;
            // The load task is registered here, and m_PendingInits records it while the info
            // request is in flight. Every path below closes the task with OneTaskFinish, either in
            // this method or in DownloadResource.
            Core.TSingleton<InitModelProcess>.Instance().AddOneLoadTask(guid);
            m_PendingInits[obj3D] = guid;
            Impl.DownloadResInfo downloader = Impl.DownloadResInfo.PostRequestDownloadResInfo(guid);
            yield return new Network.AsyncNetOp(downloader);
            // The entry is removed as soon as the request returns, so a later Destroy no longer
            // reports this guid.
            m_PendingInits.Remove(obj3D);

            if (!downloader.IsUploadSuccess())
            {
                Core.TSingleton<InitModelProcess>.Instance().OneTaskFinish(guid, false);
                Core.TSingleton<Tool.UIHelper>.Instance().LogMessage("资源信息请求失败！ " + guid, HUD.MessageColor.Black);
                Debug.LogError(string.Format("downloader resinfo error : guid = {0},errorcode = {1},errormsg = {2}", guid, downloader.GetErrorCode(), downloader.GetErrorMsg()));
                yield break;
            }

            MinoLix.DatabaseTableObj.Resource res = Core.TSingleton<ResManager.ResourceManager>.Instance().GetResourcesByGuid(guid);
            if (res != null && File.Exists(res.GetAssetPathByLevel()))//本地信息比服务器信息新，直接使用本地模型
            {
                // The local file is used only when TrySetUpdate returns false. Otherwise the
                // server copy is downloaded even though a local file exists.
                if (!downloader.TrySetUpdate(res))
                {
                    string path = res.GetAssetPathByLevel();
                    // With drag info, its size and the drag info itself become the model's size
                    // and user data. Without it, the resource record supplies both.
                    if (dragInfo != null)
                    {
                        dragInfo.m_strResPath = path;
                        this.ReplaceModel(obj3D, path, dragInfo.GetSize(), dragInfo);
                    }
                    else
                        this.ReplaceModel(obj3D, res.GetAssetPathByLevel(), info.GetSize(), info);
                    Core.TSingleton<InitModelProcess>.Instance().OneTaskFinish(guid, true);
                    yield break;//不用继续下载模型了
                }
            }

            DatabaseTableObj.Resource infoServer = downloader.GetResource();
            // info is updated in place from the server record, so from here on the caller's
            // resource object holds the server data.
            info.Copy(infoServer);

            TSingletonComponent<SystemManager>.Instance().StartCoroutine(DownloadResource(infoServer, obj3D));
        }

        /// <summary>
        /// Success needs both a successful download and a file at the path computed before
        /// downloading. User data that is a Drag2DInfo still supplies the size and receives the new
        /// path, which matches the drag branch of InitModelAsync.
        /// </summary>
        public System.Collections.IEnumerator DownloadResource(DatabaseTableObj.Resource res, Spawn3D obj3D)
        {
            string guid = res.Guid;
            string resPath = res.GetAssetPathByLevel();
            Impl.DownloadRes downloader = Impl.DownloadRes.PostDowloadRes(res, "");

            yield return new Network.AsyncNetOp(downloader);         //等待下载完毕

            if (downloader.IsDownloadSuccess() && File.Exists(resPath))
            {
                WinDoor.Drag2DInfo open2dInfo = obj3D.GetSpawnInfo().GetUserData() as WinDoor.Drag2DInfo;
                if (open2dInfo != null)
                {
                    open2dInfo.m_strResPath = resPath;
                    ReplaceModel(obj3D, resPath, open2dInfo.GetSize(), open2dInfo);
                }
                else
                    ReplaceModel(obj3D, resPath, res.GetSize(), res);
                Core.TSingleton<InitModelProcess>.Instance().OneTaskFinish(guid, true);
            }
            else //出错处理
            {
                Core.IO.StaticLogger.Info("[SpawnManager] download error, guid : " + guid);
                Core.TSingleton<Tool.UIHelper>.Instance().LogMessage("下载资源失败 +1：" + downloader.GetErrorMsg(), HUD.MessageColor.Black);
                Core.TSingleton<InitModelProcess>.Instance().OneTaskFinish(guid, false);
            }
        }

        /// <summary>
        /// If the info request is still pending, its load task is closed as failed here. The object
        /// is destroyed only after it has been removed from tracking.
        /// </summary>
        public void Destroy(Spawn3D obj3D)
        {
            lock (m_Object3Ds)
            {
                m_Object3Ds.Remove(obj3D);
            }
            obj3D.StopSpawnCoroutine();
            string pendingGuid;
            if (m_PendingInits.TryGetValue(obj3D, out pendingGuid))
            {
                m_PendingInits.Remove(obj3D);
                Core.TSingleton<InitModelProcess>.Instance().OneTaskFinish(pendingGuid, false);
            }
            obj3D.ForceDestroy();
        }

        /// <summary>
        /// Queued loads start before the objects tick. Objects flagged as deleted are skipped but
        /// stay in the list.
        /// </summary>
        public void Tick(float deltaTime)
        {
            SpawnAssets();
            for (int i = 0; i < m_Object3Ds.Count; i++)
            {
                if (!m_Object3Ds[i].IsDeleted())
                    m_Object3Ds[i].Tick(deltaTime);
            }
        }

        /// <summary>
        /// Duplicate requests collapse. If ReplaceModel is called twice before the next Tick, the
        /// object is queued once, and the load uses the latest path because SpawnAssets reads the
        /// asset path when it dequeues.
        /// </summary>
        private void AddSpawnAction(Spawn3D obj3D)
        {
            lock (guard)
            {
                if ( !m_WillSpawns.Contains(obj3D)) {
                    m_WillSpawns.Enqueue(obj3D);
                }
            }
        }

        /// <summary>
        /// this method must invoked in main thread.
        /// when WillSpawns queue is not empty, do spawn
        /// </summary>
        private void SpawnAssets()
        {
            while (true)
            {
                Spawn3D obj = null;
                lock (guard)
                {
                    // The lock covers only the dequeue, so the load request is issued outside it.
                    if (m_WillSpawns.Count < 1) { break; }
                    obj = m_WillSpawns.Dequeue();
                }

                if (obj == null) { break; }
                if (obj.IsDeleted()) { break; }
                string path = obj.GetSpawnInfo().GetAssetPath();
                // The loader gets a fresh resource record that carries only the custom path, with
                // the object as user data for OnModelLoaded.
                DatabaseTableObj.Resource res = new DatabaseTableObj.Resource();
                res.SetCurtomPath(path);
                //If asset is in bundle res and in Assets/BundlesResources dir，resource manager will deal with them , else treat them as regular file asset.
                Core.TSingleton<ResManager.ResourceManager>.Instance().LoadAssetAsync<Spawn3D>(res, OnModelLoaded, obj);
            }
        }

        /// <summary>
        /// On failure the object is deleted. On success the instantiation is handed to
        /// InstantiateAssetManager, which calls PrivateSpawn with the same resource and object.
        /// </summary>
        void OnModelLoaded(DatabaseTableObj.Resource res, object userData, bool bSuccess)
        {
            if (!bSuccess)
            {
                //在预加载阶段失败时，删除该build wall相关信息
                Debug.Log("[OnLoadModel] load failed: " + res.GetAssetPathByLevel());
                (userData as Spawn3D).DeleteMe();
                return;
            }
            TSingletonComponent<InstantiateAssetManager>.Instance().AddItem(new InstantiateItem(res, userData, PrivateSpawn));
        }

        /// <summary>
        /// Fetches the loaded model, aligns its name with the asset file name, then calls
        /// OnMeshInited. bIsDeleted is read before this work, so an object deleted while its load
        /// was pending still gets its mesh and is then deleted.
        /// </summary>
        void PrivateSpawn(DatabaseTableObj.Resource res, object userData)
        {
            string resPath = res.GetAssetPathByLevel();
            Spawn3D obj3D = userData as Spawn3D;
            string loadName = obj3D.GetSpawnInfo().GetLoadName();
            // A null load name fetches the whole model; any other value, including an empty
            // string, is passed as the name to fetch.
            bool bIsLoadNameExist = loadName != null;
            string name = Path.GetFileNameWithoutExtension(resPath);
            bool bIsDeleted = obj3D.IsDeleted();

            GameObject modelObj = null;
            if (bIsLoadNameExist)
                modelObj = Core.TSingleton<ResManager.ResourceManager>.Instance().GetModelObject(resPath, loadName) as GameObject;
            else
                modelObj = Core.TSingleton<ResManager.ResourceManager>.Instance().GetModelObject(resPath, null) as GameObject;

            if (modelObj != null)
            {
                //名字过长会导致UIVirtualList列表中文本宽度超长，决定在此统一做一个处理，在其它处使用该接口时也会获得较好的效果。
                //解决Unity限制名字长度32后导致模型与选中框不对应的问题
                try
                {
                    string instanceName = PritaDex.Utility.StaticFuncs.ResourceNameOfInstance(modelObj.name);
                    if (bIsLoadNameExist)
                    {
                        // With a load name, the instance name is cut at its first dot. A name with
                        // no dot makes Substring throw, and the outer catch turns that into a load
                        // failure.
                        instanceName = instanceName.Substring(0, instanceName.IndexOf("."));
                    }
                    // The compare ignores case. For example, the file "Chair.fbx" gives the name
                    // "Chair", so an instance named "chair" counts as a match and is left
                    // unchanged.
                    if (string.Compare(name, instanceName, true) != 0)
                    {
                        try
                        {
                            modelObj.name = name;
                        }
                        catch (System.Exception ex)
                        {
                            // If renaming throws, a new parent object carrying the name wraps the
                            // model and takes its place as the object passed on.
                            UnityEngine.Debug.LogError("[SpawnManager.PrivateSpawn] ex : " + ex.Message);
                            GameObject father = new GameObject(name);
                            modelObj.transform.SetParent(father.transform, false);
                            modelObj = father;
                        }
                    }
                    else if (name.Length >= 32)
                    {
                        // For example, a 40-character name keeps only its first 32 characters.
                        modelObj.name = name.Substring(0, 32);
                    }
                    ///execute init mesh function
                    obj3D.OnMeshInited(modelObj);
                }
                catch (System.Exception ex)
                {
                    Debug.LogWarning("[SpawnManager.PrivateSpawn] failed to init mesh of " + obj3D.GetName() + ": " + ex.Message + "\ncallback info: " + ex.StackTrace);
                    obj3D.OnLoadFailure();
                    obj3D.DeleteMe();
                    if (modelObj != null)
                        GameObject.DestroyImmediate(modelObj);
                    // bIsDeleted is cleared because DeleteMe has already run above, so the check
                    // below does not delete the object a second time.
                    bIsDeleted = false;
                }

                if (bIsDeleted)
                {
                    obj3D.DeleteMe();
                    return;
                }
            }
            else //resource load failed
            {
                obj3D.OnLoadFailure();
                obj3D.DeleteMe();//No Model and setted For Delete, Just Delete
            }
        }

        void IObserver.OnNotify(object sender, ObservedEvent e)
        {
            Spawn3D spawn3D = sender as Spawn3D;
        }
    }
}
