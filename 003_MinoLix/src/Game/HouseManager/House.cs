/*
 * Holds the whole editable house as one shared instance: its metadata, a bottom-to-top list of
 * floors with a base floor index, and the bookkeeping that files furniture, lights and object
 * groups under the right floor and room. Floor edits and object events change the floor list and
 * set the dirty and recreate flags. Create then rebuilds all geometry by gathering brush data from
 * every floor into a few shared models, so it must run after floor edits before they show. SaveXml
 * writes everything into one XML document, and LoadXml tears the scene down and reads the document
 * back in a coroutine, one floor at a time. The visibility section hides or shows floors, a single
 * room, ceilings and wall covers, and defers mesh changes into a model's mesh-create callback
 * while that model is still building.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.IO;
using System.Linq;
using PritaDex.Utility;

using LitJson;
using MinoLix;
using MinoLix.Core;
using MinoLix.DataMgr;
using MinoLix.Impl;
using MinoLix.DatabaseTableObj;
using MinoLix.Network;
using MinoLix.RenderView;
using MinoLix.UIMgr;
using MinoLix.TileSpace;
using MinoLix.WebPage;

using MinoLix.Game.selroRex;
using MinoLix.WallFace;
using MinoLix.Game.WinDoor;
using MinoLix.Game.Stair;
using MinoLix.Game.State;
using MinoLix.Main;
using MinoLix.Tool;
using MinoLix.ResManager;

namespace MinoLix.Game.HouseManager
{
    /// <summary>
    /// Reached through TSingleton&lt;House&gt;.Instance(). As an IObserver it receives add, move,
    /// delete, recover and selection events for 3D objects and keeps each floor's object lists in
    /// step with them through OnNotify.
    /// </summary>
    public class House : TSingleton<House>, IObserver
    {
        /// <summary>
        /// Metadata written to and read from the DocInfo node. SetHouseInfo copies into this
        /// instance, while ResetHouseInfo and the HouseInfos setter replace it outright, so a
        /// reference to it that was taken earlier can stop reflecting the house.
        /// </summary>
        protected HouseInfo m_HouseInfo = new HouseInfo();
        /// <summary>
        /// Set through SetHouseId and cleared by ResetHouseInfo; SerializeInHouseInfo fills it with
        /// the file guid when the current user reopens their own 3D file without IsLocalOpen.
        /// </summary>
        protected string m_str3DGuid = "";
        /// <summary>
        /// Floors in bottom-to-top order. The list order drives floor names, start heights, and the
        /// numbering of the per-stair models that Create builds and the visibility code looks up.
        /// </summary>
        protected List<Floor> m_Floors = new List<Floor>();
        /// <summary>
        /// Furniture staged with no owner by AddTempFurniture; UpdateOwner shifts every entry by
        /// one offset and then empties the list. m_OuterTempObjGroups below works the same way for
        /// object groups.
        /// </summary>
        protected List<Furniture> m_OuterTempFurnitures = new List<Furniture>();
        protected List<ObjectGroup> m_OuterTempObjGroups = new List<ObjectGroup>();
        /// <summary>
        /// Objects whose delete event has arrived. They are kept alive here so a recover event can
        /// take them back out; Destroy hands whatever is left to SpawnManager for real destruction.
        /// </summary>
        protected List<Spawn3D> m_DeletedObj3Ds = new List<Spawn3D>();
        /// <summary>
        /// Floors removed by DeleteFloor but not yet destroyed. InsertFloor takes a floor back off
        /// this list, and DeepDeleteFloor, run from Create, force-destroys the rest.
        /// </summary>
        protected List<Floor> m_willDeleteFloors = new List<Floor>();
        /// <summary>
        /// Gate for Create, which does nothing while this is false. Floor inserts and deletes, the
        /// gap change, Destroy and DestroyExceptObject3D all set it back to true.
        /// </summary>
        protected bool m_bRecreate = true;
        protected string m_strPackagePath = "";
        protected Floor m_CurrentFloor;
        protected string m_strLoadingPath = "";
        /// <summary>
        /// Index of the floor named 1F. Floors below it are named B1, B2 and so on, and start
        /// heights are laid out from this floor in both directions.
        /// </summary>
        protected int m_BaseFloorIndex;
        protected List<CameraVisualStruct> m_cameraVisualDatas = new List<CameraVisualStruct>();
        /// <summary>
        /// Coroutines registered for object groups; Destroy stops each non-null entry on
        /// SystemManager but leaves the list itself as it is.
        /// </summary>
        protected List<Coroutine> lstGroupCoroutine = new List<Coroutine>();

        /// <summary>
        /// Unsaved-change flag. IsDirty also reports true whenever the file guid is empty, whatever
        /// this flag says.
        /// </summary>
        protected bool m_bDirty;
        /// <summary>
        /// Vertical gap between stacked floors. It is used for start heights, for slab and ceiling
        /// thickness in Create, and for the boundary size, and it is saved with two decimals.
        /// </summary>
        public float FloorSpecing{ get; private set; } = 0.12f ;
        /// <summary>
        /// Set by ShowAllFloor and OnlyShowFloor. The ShowFurnitures-style helpers read it to act
        /// on every floor or only on the current one.
        /// </summary>
        public bool IsShowAllFloor{get;set;} = true;
        /// <summary>
        /// This toggle and the two ceiling toggles below are reapplied by HideOrShowFurnitures
        /// whenever a floor is made visible again, so a floor comes back with the user's last
        /// choice instead of fully shown.
        /// </summary>
        public bool IsShowFurniture{get;set;} = true;
        public bool IsShowDropCeiling{get;set;} = true;
        public bool IsShowCeiling{get;set;} = true;

        protected UnrealSun m_UnrealSun = new UnrealSun();
        // 包围球
        protected GameObject m_objBoundary = null;
        // 包围球额外边长
        protected const float BOUNDARY_EXTENT = 10.0f;
        /// <summary>
        /// File-name prefix for per-floor background images in the user cache folder; the helper
        /// methods append an index or a floor name to it.
        /// </summary>
        protected const string FLOOR_IMAGE_PREFIX = "Background_";
        protected const string FLOOR_TEMP_IMAGE_PREFIX = "Background_Temp";

        public List<Coroutine> GroupCoroutine
        {
            get
            {
                return lstGroupCoroutine;
            }
            set
            {
                lstGroupCoroutine = value;
            }

        }
        public UnrealSun UnrealSun
        {
            get
            {
                return m_UnrealSun;
            }
        }

        // 测试用材质信息
        private string m_strFloorMaterial = null;
        private string m_strCeilMaterial = null;
        private string m_strWallMaterial = null;
        private string m_strAreaMaterial = null;
        private string m_strDropCeilingMaterial = null;
        /// <summary>
        /// Read only while loading a 3D file owned by the current user: when true the file is
        /// turned into a new copy instead of being reopened in place. SerializeInHouseInfo sets it
        /// back to false in that case.
        /// </summary>
        private bool m_bIsLocalOpen = false;
        /// <summary>
        /// When true, LoadXml keeps the existing 3D objects through DestroyExceptObject3D instead
        /// of doing a full Destroy. OnFinishReplaceModel clears it again.
        /// </summary>
        private bool m_bIsReplaceHouseModel = false;
        /// <summary>
        /// Holds the identity fields that OnFinishReplaceModel copies back into the live house
        /// info, so it must be set before that call runs.
        /// </summary>
        private HouseInfo m_tempHouseInfo = null;
        /// <summary>
        /// Bounds of the house being replaced. OnFinishReplaceModel uses its centre and width to
        /// move the kept objects next to the new floor.
        /// </summary>
        private Rect m_tempRectBound;

        private bool m_bInitCamera = false;

        public bool InitCamera
        {
            get
            {
                return m_bInitCamera;
            }
            set
            {
                m_bInitCamera = value;
            }
        }

        public bool  ClearCanvas { get; set; }

        public Rect TempRectBound
        {
			get
			{
                return m_tempRectBound;
            }
			set
			{
                m_tempRectBound = value;
            }
        }

        public HouseInfo TempHouseInfo
        {
			get
			{
                return m_tempHouseInfo;
            }
			set
			{
                m_tempHouseInfo = value;
            }
        }

        public HouseInfo HouseInfos
        {
            get
            {
                return m_HouseInfo;
            }
            set
            {
                m_HouseInfo = value;
            }
        }

        public bool IsReplaceHouseModel
        {
            get
            {
                return m_bIsReplaceHouseModel;
            }
            set
            {
                m_bIsReplaceHouseModel = value;
            }
            
        }

        public bool IsLocalOpen
        {
            get
            {
                return m_bIsLocalOpen;
            }
            set
            {
                m_bIsLocalOpen = value;
            }
        }

        public List<CameraVisualStruct> CameraVisualDatas
        {
            get
            {
                return m_cameraVisualDatas;
            }
            set
            {
                m_cameraVisualDatas = value;
            }
        }

        public string FloorMaterial
        {
            get
            {
                return m_strFloorMaterial;
            }
            set
            {
                m_strFloorMaterial = value;
            }
        }

        public string CeilMaterial
        {
            get
            {
                return m_strCeilMaterial;
            }
            set
            {
                m_strCeilMaterial = value;
            }
        }

        public string WallMaterial
        {
            get
            {
                return m_strWallMaterial;
            }
            set
            {
                m_strWallMaterial = value;
            }
        }

        public string AreaMaterial
        {
            get
            {
                return m_strAreaMaterial;
            }
            set
            {
                m_strAreaMaterial = value;
            }
        }

        public string DropCeilingMaterial
        {
            get
            {
                return m_strDropCeilingMaterial;
            }
            set
            {
                m_strDropCeilingMaterial = value;
            }
        }

        public string GetLoadingPath()
        {
            return m_strLoadingPath;
        }
        public void SetLoadingPath(string path)
        {
            m_strLoadingPath = path;
        }

        /// <summary>
        /// Fills the initial house guid. A pending open-house id from the auto-save view is reused
        /// and consumed only when the house is 2D; otherwise a new guid is requested from the
        /// server. Yield it from a coroutine. If the server returns nothing, the guid is stored
        /// empty and only a warning is logged.
        /// </summary>
        public IEnumerator InitHouseGuid()
        {

            //UploadGuid
            var awb = TSingleton<MinoLix.UIMgr.UIController>.Instance().GetView<AutoSaveWebView>();

            var houseId = awb.GetOpenHouseId();
            // A 3D house never takes this branch, even when an open-house id is waiting; that id
            // is left in place for InitPlanGuid.
            if(HouseType.e_2DType == GetHouseType() && !string.IsNullOrEmpty(houseId))
            {
                m_HouseInfo.m_strInitHouseGuid = houseId;
                // The id is reset once taken, so a later call does not reuse the same house id.
                awb.ResetOpenHouseId();
            }
            else
            {
                var  getter = GuidGetter.CreateGuidAsync(HouseType.e_2DType);
                // Suspends the coroutine until the network request finishes, before the getter is
                // read.
                yield return new AsyncNetOp(getter);
                string strGuid = getter.GetServerGuid();
                if (string.IsNullOrEmpty(strGuid))
                {
                    Debug.LogWarning("[PostImageUploaded] Can not get server guid.");
                }
                m_HouseInfo.m_strInitHouseGuid = strGuid;
            }
        }

        /// <summary>
        /// Same flow as InitHouseGuid but for the plan guid: the pending open-house id is reused
        /// only when the house is 3D, otherwise a 3D-type guid is requested from the server.
        /// </summary>
        public IEnumerator InitPlanGuid()
        {

            //UploadGuid
            var awb = TSingleton<MinoLix.UIMgr.UIController>.Instance().GetView<AutoSaveWebView>();

            var houseId = awb.GetOpenHouseId();
            if(HouseType.e_3DType == GetHouseType() && !string.IsNullOrEmpty(houseId))
            {
                m_HouseInfo.m_strInitPlanGuid = houseId;
                awb.ResetOpenHouseId();
            }
            else
            {
                var  getter = GuidGetter.CreateGuidAsync(HouseType.e_3DType);
                yield return new AsyncNetOp(getter);
                string strGuid = getter.GetServerGuid();
                if (string.IsNullOrEmpty(strGuid))
                {
                    Debug.LogWarning("[PostImageUploaded] Can not get server guid.");
                }
                m_HouseInfo.m_strInitPlanGuid = strGuid;
            }
        }

        // 获取编辑信息的复制
        public HouseInfo GetHouseInfoCopy()
        {
            // 更新data
            UpdateHouseInfo();

            // 复制
            return new HouseInfo(m_HouseInfo);
        }
        /// <summary>
        /// V2以上的文件
        /// </summary>
        /// <returns></returns>
        public bool IsNewLayerVersion()
        {
            // Reads the major number before the first dot: "2.0" gives 2 and returns true, while
            // "1.0" returns false. Split yields at least one element for any string, and a head
            // that is not a number makes int.Parse throw.
            string[] versionArray = m_HouseInfo.FileVersion.Split('.');
            if (versionArray.Length < 1)
            {
                return false;
            }
            int iHead = int.Parse(versionArray[0]);
            if (iHead < 2)
            {
                return false;
            }
            return true;
        }

        public HouseType GetHouseType()
        {
            return m_HouseInfo.m_eHouseType;
        }

        public string GetHouseFileGuid()
        {
            return m_HouseInfo.m_strFileGuid;
        }

        public string GetHouseName()
        {
            return m_HouseInfo.m_strName;
        }

        // 需要Create后才能显示
        // isDirty 是否改变为脏状态(改变脏状态的应用必须是 户型库某户型数据经由json返回时发生的)
        public void SetHouseInfo(HouseInfo info,bool bDirty=true)
        {
            // Copies the given info into the held instance rather than replacing the reference, so
            // code holding HouseInfos keeps seeing the current data. Only the optional flag
            // decides whether the house becomes dirty.
            m_HouseInfo.Copy(info);
            if(bDirty)
            {
                MarkDirty();
            }
        }

        public void SetHouseId(string strGuid)
        {
            m_str3DGuid = strGuid;
        }

        public string GetHouseId()
        {
            return m_str3DGuid;
        }

        #region floor-------------------------------------------------------------

        //创建一个普通的楼层，一般用于户型初始化
        public Floor CreateDefaultFloor()
        {
            // Empties the floor list without destroying the old floors, so call Destroy first, as
            // ForceCreateNew does. The base floor index is left untouched, and after Destroy it is
            // 0, which matches the single new floor.
            m_Floors.Clear();
            //改数据即可
            Floor normalFloor = new Floor();
            m_Floors.Add(normalFloor);
            m_CurrentFloor = normalFloor;

            return m_CurrentFloor;
        }

        //根据样版拷贝一个楼层
        public Floor CopyFloor(Floor floor)
        {
            // Builds a detached floor from a template: layer contents, background image with its
            // scale and centre, and height are copied. The result is not added to the house, so
            // pass it to InsertFloor to use it.
            Floor ret = new Floor();
            //拷贝层内数据
            ret.CopyLayer(floor.OpLayer);
            //背景
            ret.SetBackground(floor.GetBackgroundImgPath(), floor.GetBackground(), floor.GetBgPixelPerMeter());
            ret.SetBgCenterPos(floor.GetBgCenterPos());
            //高度
            ret.SetHeight(floor.GetHeight());

            return ret;
        }

        //上下楼层操作
        public void InsertFloor(int index,Floor floor)
        {
            // An index outside 0..Count skips the insert but still runs the pending-list removal,
            // the rename, the height relayout and the flag updates below.
            if(index >= 0 && index <= m_Floors.Count)
            {
                m_Floors.Insert(index, floor);

                // Inserting at or below the base floor pushes the base up one slot so it still
                // points at the same floor. Example: floors [B1, 1F] with base 1; inserting at 0
                // gives base 2 and names B2, B1, 1F.
                if(index <= m_BaseFloorIndex)
                {
                    m_BaseFloorIndex++;
                }
            }

            // A floor that is inserted again after DeleteFloor leaves the pending-destroy list, so
            // the next Create does not force-destroy a floor that is back in use.
            if(m_willDeleteFloors.Contains(floor))
            {
                m_willDeleteFloors.Remove(floor);
            }

            // Names and start heights both depend on the adjusted base index, so they are
            // recomputed only after the insert and the base shift.
            UpdataFloorsName();
            UpdateFloorStartHeight();

            m_bDirty = true;
            m_bRecreate = true;
        }

        public void DeleteFloor(Floor floor)
        {
            // The last remaining floor can never be deleted; the call returns without changing
            // anything.
            if(m_Floors.Count <= 1)
            {
                return;
            }

            // Floors below the base floor shift it. Removing the base floor itself leaves the
            // index in place, so it then points at the next floor up, or at the floor below when
            // the base floor was the top one.
            int deleteIndex = m_Floors.IndexOf(floor);
            // Example: floors [B1, 1F, 2F] with base 1. Deleting B1 gives base 0; deleting 1F
            // keeps base 1, so 2F becomes the new 1F; deleting 2F keeps base 1.
            if(deleteIndex < m_BaseFloorIndex || (deleteIndex == m_BaseFloorIndex && deleteIndex == m_Floors.Count - 1))
            {
                m_BaseFloorIndex--;
            }

            // The floor is marked deleted and parked on m_willDeleteFloors instead of being
            // destroyed, so InsertFloor can still bring it back until the next Create.
            floor.DeleteMe();
            m_Floors.Remove(floor);

            m_willDeleteFloors.Add(floor);

            UpdataFloorsName();
            UpdateFloorStartHeight();

            m_bDirty = true;
            m_bRecreate = true;
        }

        /// <summary>
        /// Runs inside Create after the old models are destroyed. It force-destroys every floor
        /// still waiting for deletion, then empties the pending list.
        /// </summary>
        void DeepDeleteFloor()
        {
            for (int i = 0; i < m_willDeleteFloors.Count; ++i)
            {
                m_willDeleteFloors[i].ForceDestroy();
            }
            m_willDeleteFloors.Clear();
        }

        // 楼层数量
        public int GetFloorCount()
        {
            return m_Floors.Count;
        }

        // 获取楼层浅拷贝
        public List<Floor> GetFloors()
        {
            // Returns a new list, so callers may add to or remove from it without touching the
            // house; the Floor objects themselves are shared, not copied.
            return new List<Floor>(m_Floors);
        }
        /// <summary>
        /// 获取未被移除的楼层
        /// </summary>
        /// <returns></returns>
        public List<Floor> GetValidFloors()
        {
            // Keeps only floors not flagged deleted, in list order. The quotation and stair-mesh
            // code use this filter too.
            var result = new List<Floor>();
            for (int i = 0; i < m_Floors.Count; i++)
            {
                if (m_Floors[i].IsDeleted() != true)
                {
                    result.Add(m_Floors[i]);
                }
            }

            return result;
        }
        // 当前楼层
        public Floor GetCurrentFloor()
        {
            return m_CurrentFloor;
        }
        // 顶层
        public Floor GetTopFloor()
        {
            // Returns null when the house has no floors, and otherwise the last floor in the list.
            if (m_Floors.Count < 1)
            {
                return null;
            }
            return m_Floors[m_Floors.Count - 1];
        }
        //获取比当前楼层低一层的楼层
        public Floor GetPreFloor(Floor floor = null)
        {
            // Defaults to the current floor. It returns null for the bottom floor, and for a floor
            // not in the list, where IndexOf gives -1.
            if (floor == null)
            {
                floor = m_CurrentFloor;
            }

            int index = m_Floors.IndexOf(floor);
            if (index > 0)
            {
                return m_Floors[index - 1];
            }
            return null;

        }

        public List<string> GetAllBgImg()
        {
            // Collects distinct, non-empty background paths in floor order, so floors that share
            // one image contribute it only once.
            List<string> Url = new List<string>();
            for(int i = 0; i < m_Floors.Count;i++)
            {
                string path = m_Floors[i].GetBackgroundImgPath();
                if(!string.IsNullOrEmpty(path) && !Url.Contains(path))
                {
                    Url.Add(path);
                }
            }
            return Url;
        }

        public void SetCurrentFloor(Floor floor)
        {
            // Ignores floors that are not in the list or are flagged deleted, and then leaves the
            // current floor unchanged.
            if(m_Floors.Contains(floor) && floor.IsDeleted()==false)
            {
                m_CurrentFloor = floor;
            }
        } 

        /// <summary>
        /// Replaces each floor's background path with its mapped value in the dictionary; floors
        /// whose path is not a key keep their old path.
        /// </summary>
        public void SetFloorBgImgUrl(Dictionary<string,string> dic)
        {
            for(int i=0;i<m_Floors.Count;i++)
            {
                string strPath = m_Floors[i].GetBackgroundImgPath();
                
                if(dic.TryGetValue(strPath, out string value))
                {
                    m_Floors[i].SetBackgroundImgPath(value);
                }
            }
        }

        public int GetBaseFloorIndex()
        {
            return m_BaseFloorIndex;
        }

        public Floor GetBaseFloor()
        {
            // Indexes the list directly, so it throws when there are no floors or the base index
            // is out of range.
            return m_Floors[m_BaseFloorIndex];
        }

        public int GetFloorIndex(Floor floor)
        {
            return m_Floors.IndexOf(floor);
        }

        public Floor GetFloor(int index)
        {
            // Returns null for any index outside the list instead of throwing.
            if(index >= 0 && index < m_Floors.Count)
            {
                return m_Floors[index];
            }

            return null;
        }

        public int GetCurrentFloorIndex()
        {
            Floor floor = GetCurrentFloor();
            return GetFloorIndex(floor);
        }

        public static string GetDefaultFloorImagePath(int nFloorIndex)
        {
            // Example: index 0 gives <cache folder>/Background_0.
            return Path.Combine(TSingleton<UserHelper>.Instance().GetCacheDirectory(), string.Format("{0}{1}", FLOOR_IMAGE_PREFIX, nFloorIndex));
        }

        public static string GetDefaultFloorImagePath(string floorName)
        {
            // With a name from UpdataFloorsName, such as "B1", this gives <cache
            // folder>/Background_B1.
            return Path.Combine(TSingleton<UserHelper>.Instance().GetCacheDirectory(), string.Format("{0}{1}", FLOOR_IMAGE_PREFIX, floorName));
        }

        public static string GetTempFloorImagePath()
        {
            // One fixed file name in the cache folder, so every caller of this method gets the
            // same temporary path.
            return Path.Combine(TSingleton<UserHelper>.Instance().GetCacheDirectory(), FLOOR_TEMP_IMAGE_PREFIX);
        }

        #endregion
        //model--------------------------------------------------------------
        #region model
        public void AddTempFurniture(Furniture fur)
        {
            // Adds the furniture only if it is not already staged, then clears its owner so it
            // belongs to no room until UpdateOwner moves it.
            PritaDex.Utility.StaticFuncs.ListAddUnique<Furniture>(ref m_OuterTempFurnitures, fur);
            fur.SetOwner(null);
        }

        public void AddTempObjGroup(ObjectGroup objgrp)
        {
            PritaDex.Utility.StaticFuncs.ListAddUnique<ObjectGroup>(ref m_OuterTempObjGroups, objgrp);
            objgrp.SetOwner(null);
        }

        /// <summary>
        /// Moves every staged furniture and object group by offset plus tempDis on x, then empties
        /// both staging lists. Example: OnFinishReplaceModel passes 0.1, so an object at (2,0,3)
        /// with offset (-5,0,0) lands at (-2.9,0,3).
        /// </summary>
        public void UpdateOwner(Vector3 offset,bool IsNotify, float tempDis = 0)
        {
            Vector3 fromPosition = Vector3.zero;
            Vector3 frompos = Vector3.zero;
            Vector3 tempOffset = new Vector3(tempDis, 0, 0);
            for (int i = m_OuterTempFurnitures.Count - 1; i >= 0; --i)
            {
                // 外部复制的家具可能没有自己的spawnInfo；
                frompos = m_OuterTempFurnitures[i].GetPosition();
                fromPosition = frompos + offset + tempOffset;
                // IsNotifyAction is set before SetPosition, so the move happens under the caller's
                // notify setting.
                m_OuterTempFurnitures[i].IsNotifyAction = IsNotify;
                m_OuterTempFurnitures[i].SetPosition(fromPosition);
            }

            m_OuterTempFurnitures.Clear();
            for (int i = m_OuterTempObjGroups.Count - 1; i >= 0; --i)
            {
                // 外部复制的家具可能没有自己的spawnInfo;
                frompos = m_OuterTempObjGroups[i].GetPosition();
                fromPosition = frompos + offset + tempOffset;
                m_OuterTempObjGroups[i].IsNotifyAction = IsNotify;
                m_OuterTempObjGroups[i].SetPosition(fromPosition);
            }

            m_OuterTempObjGroups.Clear();
        }
        #endregion


        //function----------------------------------------------------------------------------

        public void Destroy(bool bImmediately)
        {
            // Full teardown: models, registered coroutines, objects waiting on the deleted list
            // and every floor are destroyed. The house is left with no floors, base index 0 and
            // both flags set, so call CreateDefaultFloor or load a file before code that needs
            // GetCurrentFloor. bImmediately only reaches ModelFactory.DestroyAll.
            Debug.Log("House Destroy");
            ModelFactory.DestroyAll(bImmediately);
            foreach(var item in GroupCoroutine)
            {
                if(null!= item)
                {
                    TSingletonComponent<SystemManager>.Instance().StopCoroutine(item);
                }

            }
            // Objects kept for a possible recover event are destroyed for real only here.
            for (int i = 0; i < m_DeletedObj3Ds.Count; ++i)
            {
                TSingleton<SpawnManager>.Instance().Destroy(m_DeletedObj3Ds[i]);
            }
            m_CurrentFloor = null;
            for(int i=0;i<m_Floors.Count;i++)
            {
                m_Floors[i].ForceDestroy();
            }
            m_Floors.Clear();

            m_BaseFloorIndex = 0;
            m_DeletedObj3Ds.Clear();

            m_cameraVisualDatas.Clear();

            m_bDirty = true;
            m_bRecreate = true;

            // 清除memory cache
            TSingleton<MaterialManager>.Instance().Clear();
            // Lets Unity unload assets that are no longer referenced once the floors, models and
            // material cache above have been released.
            Resources.UnloadUnusedAssets();
        }

        // 强制创建一个新的户型
        public void ForceCreateNew()
        {
            // Order matters: Destroy empties the floor list and resets the base index before
            // CreateDefaultFloor adds one fresh floor, then the info and the default material
            // fields are reset.
            Destroy(true);
            CreateDefaultFloor();
            ResetHouseInfo();
            ClearDefaultMaterialInfo();
        }

        // 重置户型信息
        public void ResetHouseInfo()
        {
            // Replaces the info object outright, then stamps the current user as both file author
            // and house author, the current time as creation time, and the user's default city.
            // The 3D id is cleared as well.
            m_HouseInfo = new HouseInfo();
            m_str3DGuid = "";
            m_HouseInfo.m_strFileAuthor = TSingleton<UserHelper>.Instance().GetUid().ToString();
            m_HouseInfo.m_strHouseAuthor = m_HouseInfo.m_strFileAuthor;
            m_HouseInfo.m_strCreateTime = StaticFuncs.GetFullTimeString();

            // 默认城市
            m_HouseInfo.m_strCity = TSingleton<UserHelper>.Instance().GetDefaultCity();
        }

        // FloorSpecing
        public void ChangeFloorSpecing(float fHeight)
        {
            // 更新
            FloorSpecing = fHeight;
            // Marks the house dirty and for recreation so the next Create rebuilds slabs with the
            // new gap, and restacks every start height right away.
            MarkDirty();

            // 重绘
            MarkRecreate();

            // 更新每层高度
            UpdateFloorStartHeight();
        }


        // 更新每层起始高度
        public void UpdateFloorStartHeight()
        {
            //楼层排布思路。1 ： 先确定basefloor的高度为0  ， 以此往上排。 2 ：  basefloor往下的楼层的height + 需要以index = （basefloorindex-1） 为参照物
            if (m_Floors.Count > 1)
            {
                //先从当前层basefloor往上放：
                for (int i = m_BaseFloorIndex; i < m_Floors.Count - 1; i++)
                {
                    // Above the base, each floor starts at the floor below's start plus its height
                    // plus the gap. Example: gap 0.12, every height 2.8, base start 0: the next
                    // floor starts at 2.92 and the one above at 5.84. The base floor's own start
                    // is never assigned here, and a house with one floor is left unchanged.
                    var preFloor = m_Floors[i];
                    var startHeight = preFloor.GetStartHeight() + preFloor.GetHeight() + FloorSpecing;
                    m_Floors[i + 1].SetStartHeight(startHeight);
                }
                //再从当前层的basefloor往下放：
                for (int i = m_BaseFloorIndex; i > 0; i--)
                {
                    // Below the base, each lower floor starts its own height plus the gap beneath
                    // the floor above it. With the example above, the floor under the base starts
                    // at 0 - 2.8 - 0.12 = -2.92.
                    var nextFloor = m_Floors[i];
                    var preFloor = m_Floors[i - 1];
                    var startHeight = nextFloor.GetStartHeight() - preFloor.GetHeight() - FloorSpecing;
                    preFloor.SetStartHeight(startHeight);
                }
            }

        }
        //更新每层的名字  -- 注：本方法调用之前应当已经确保了BaseFloor已经赋值
        private void UpdataFloorsName()
        {
            // Example: base index 2 with four floors names them B2, B1, 1F, 2F from the bottom up.
            for(int i = m_BaseFloorIndex;i<m_Floors.Count;++i)
            {
                m_Floors[i].Name = (i - m_BaseFloorIndex + 1).ToString() + "F";
            }
            for(int i = 0;i<m_BaseFloorIndex;++i)
            {
                m_Floors[i].Name = "B" + (m_BaseFloorIndex - i).ToString();
            }
        }
        /// <summary>
        /// Passing false clears the flag; the loader does this after turning another user's file
        /// into a copy.
        /// </summary>
        public void MarkDirty(bool bDirty = true)
        {
            m_bDirty = bDirty;
        }

        public void MarkRecreate()
        {
            m_bRecreate = true;
        }

        public bool IsDirty()
        {
            // A house with no file guid counts as dirty even with the flag clear, so a house that
            // was never saved always reports changes.
            return m_bDirty || string.IsNullOrEmpty(m_HouseInfo.m_strFileGuid);
        }

        public bool IsWillRecreate()
        {
            return m_bRecreate;
        }

        //绘制户型
        public void Create()
        {
            // Returns at once unless m_bRecreate is set. The flag is cleared only after the full
            // rebuild, so a rebuild that throws leaves it set for the next call.
            if (!m_bRecreate)
            {
                return;
            }

//             制作地板
//             1> 获取地板数据
//             2> 释放模型
//             3> 计算模型(数据>空间)
//             4> 生成模型
//             5> 设置模型材质
            TSingleton<WaitingViewMgr>.Instance().PushWaitingStack();

            // Old meshes are destroyed first and floors waiting for deletion are freed next, so no
            // old geometry or removed floor is left when the new brushes are built.
            ModelFactory.DestroyAll(true);

            //deep delete floor
            DeepDeleteFloor();

            // Each list gathers one brush kind across all floors, so every kind is added to its
            // model in one pass, in the fixed order below.
            List<BrushData> lstFloorBrushDatas = new List<BrushData>();
            List<BrushData> lstPolyFloorBrushDatas = new List<BrushData>();
            List<BrushData> lstCeilingBrushDatas = new List<BrushData>();
            List<BrushData> lstWallBrushDatas = new List<BrushData>();
            List<BrushData> lstPolygonWalls = new List<BrushData>();
            List<BrushData> lstFlueBrushDatas = new List<BrushData>();
            List<BrushData> lstStairBrushDatas = new List<BrushData>();

            List<BrushData> lstWinDoorBrushDatas = new List<BrushData>();
            List<BrushData> lstRailBrushDatas = new List<BrushData>();
            List<BrushData> lstAreaBrushDatas = new List<BrushData>();
            List<BrushData> lstWallCoverBrushDatas = new List<BrushData>();
            List<BrushData> lstDropCeilingBrushDatas = new List<BrushData>();
            //计算每一层的brushes数据
            for (int i = 0; i < m_Floors.Count; ++i)
            {
                var floorInfo = m_Floors[i];
                // Each inner floor takes half the gap for its slab and half for its ceiling, so
                // two neighbours together fill one gap; the bottom floor's slab and the top
                // floor's ceiling take the full gap. Example: gap 0.12 gives 0.06 inside and 0.12
                // at the ends.
                float floorHalfSpacing = FloorSpecing * 0.5f;
                if (i == 0)
                {
                    floorHalfSpacing = FloorSpecing;
                }
                float ceilhalfspacing = FloorSpecing * 0.5f;
                if (i == (m_Floors.Count - 1))
                {
                    ceilhalfspacing = FloorSpecing;
                }
                lstFloorBrushDatas.AddRange(floorInfo.CreateFloorBrushDatas(floorHalfSpacing));
                lstPolyFloorBrushDatas.AddRange(floorInfo.CreateFloorHoleBrushDatas());
                lstCeilingBrushDatas.AddRange(floorInfo.CreateCeilingBrushDatas(ceilhalfspacing));
                // Wall covers take both values, so their extent follows the same slab and ceiling
                // thickness as the floor and ceiling brushes.
                lstWallCoverBrushDatas.AddRange(floorInfo.CreateWallCoverBrushDatas(ceilhalfspacing, floorHalfSpacing));
                lstAreaBrushDatas.AddRange(floorInfo.GetAreaBrushDatas());//用于自由绘制区域
                lstDropCeilingBrushDatas.AddRange(floorInfo.GetDropCeilingBrushDatas());

                lstWallBrushDatas.AddRange(floorInfo.CreateWallBrushDatas());
                lstPolygonWalls.AddRange(floorInfo.GetWallHoleBrushDatas());
                lstWinDoorBrushDatas.AddRange(floorInfo.CreateWinDoorBrushDatas());
                lstRailBrushDatas.AddRange(floorInfo.CreateRailBrushDatas());
                lstFlueBrushDatas.AddRange(floorInfo.GetFlueBrushDatas());
                lstStairBrushDatas.AddRange(floorInfo.GetStairBrushDatas());
            }

            // Floor, area, ceiling and drop-ceiling brushes share one model. Stair openings and
            // floor holes are added to the same model further down, after the stairs.
            Model houseFloorCeilBspModel = ModelFactory.GetModel(ModelType.HouseBsp_FloorCeiling);
            for (int i = 0; i < lstFloorBrushDatas.Count; ++i)
            {
                var brush = lstFloorBrushDatas[i];
                if (brush == null)
                {
                    continue;
                }

                ModelFactory.AddHouseBrush(houseFloorCeilBspModel, brush, new PFFloorSetter(),false);
            }
            for(int i = 0; i<lstAreaBrushDatas.Count;++i)
            {
                var brushArea = lstAreaBrushDatas[i];
                if(brushArea == null)
                {
                    continue;
                }

                ModelFactory.AddHouseBrush(houseFloorCeilBspModel, brushArea, new PFAreaSetter());
            }
            for (int i = 0; i < lstCeilingBrushDatas.Count; ++i)
            {
                var brush = lstCeilingBrushDatas[i];
                if (brush == null)
                {
                    continue;
                }

                ModelFactory.AddHouseBrush(houseFloorCeilBspModel, brush, new PFCeilingSetter());
            }
            for(int i = 0; i< lstDropCeilingBrushDatas.Count;++i)
            {
                var brush = lstDropCeilingBrushDatas[i];
                if(brush == null)
                {
                    continue;
                }

                ModelFactory.AddHouseBrush(houseFloorCeilBspModel, brush, new PFDropCeilingSetter());
            }

            // The flue model is fetched only when at least one floor has flue brushes.
            if (lstFlueBrushDatas.Count > 0)
            {
                Model flueBspModel = ModelFactory.GetModel(ModelType.HouseBsp_Flue);
                for (int i = 0; i < lstFlueBrushDatas.Count; ++i)
                {
                    var brush = lstFlueBrushDatas[i];
                    if (brush == null)
                    {
                        continue;
                    }

                    ModelFactory.AddHouseBrush(flueBspModel, brush, new PFFlueSetter(),true);
                }
            }

            // Window and door, wall-hole and rail brushes are added to the wall model after the
            // walls themselves.
            Model wallBspModel = ModelFactory.GetModel(ModelType.HouseBsp_Wall);
            for (int i = 0; i < lstWallBrushDatas.Count; ++i)
            {
                var brush = lstWallBrushDatas[i];
                if (brush == null)
                {
                    continue;
                }

                ModelFactory.AddHouseBrush(wallBspModel, brush, new PFWallSetter(),true);
            }
            for (int i = 0; i < lstWinDoorBrushDatas.Count; ++i)
            {
                var brush = lstWinDoorBrushDatas[i];
                if (brush == null)
                {
                    continue;
                }

                ModelFactory.AddHouseBrush(wallBspModel, brush, new PFWinDoorHoleSetter());
            }
            for (int i = 0; i < lstPolygonWalls.Count; ++i)
            {
                var brush = lstPolygonWalls[i];
                if (brush == null)
                {
                    continue;
                }
                ModelFactory.AddHouseBrush(wallBspModel, brush, new PFWallHoleSetter());
            }

            for (int i = 0; i < lstRailBrushDatas.Count; ++i)
            {
                var brush = lstRailBrushDatas[i];
                if (brush == null)
                {
                    continue;
                }
                ModelFactory.AddHouseBrush(wallBspModel, brush, new PFRailHoleSetter());
            }

            //生成地面和侧面佛光线
            wallBspModel.AddOnMeshCreate(() =>
            {
                // Skirting lines and occluders are deferred into the wall model's mesh-create
                // callback, so they run only once the wall mesh has been built.
                TSingleton<SkirtingLineOperation>.Instance().CreateAllSkirtingLines();
                TSingleton<OccCullingMgr>.Instance().CalcOccludersForWallsAndFloors();
            });

            Model wallCoverBspModel = ModelFactory.GetModel(ModelType.HouseBsp_WallCover);
            for(int i=0;i<lstWallCoverBrushDatas.Count;++i)
            {
                var brush = lstWallCoverBrushDatas[i];
                if (brush == null)
                {
                    continue;
                }

                ModelFactory.AddHouseBrush(wallCoverBspModel, brush, new PFWallCoverSetter(),false);
            }

            for(int i = 0;i<lstStairBrushDatas.Count;++i)
            {
                var brush = lstStairBrushDatas[i];
                if(brush == null)
                {
                    continue;
                }

                // Each stair gets its own model named StairBsp plus its index in the combined list
                // across floors. GetBrushMeshes and the visibility code rebuild the same number
                // from floor order, so this numbering must stay in step with them.
                Model stairModel = ModelFactory.GetModel(ModelType.StairBsp + i.ToString());
                // The stair comes from the brush's owner field; a brush whose owner is not a
                // StairBase adds no model and no opening.
                Stair.StairBase stair = brush.m_objOwner as StairBase;
                if (stair != null)
                {
                    StairBrush stairBrush = null;
                    // Both spiral stair kinds share SpiralBrush; the four straight and turning
                    // kinds each have their own brush class.
                    switch(stair.GetStairType())
                    {
                    case Stair.StairType.LinearStair:
                    {
                        stairBrush = ModelFactory.AddStairBrush<LinearBrush>(stairModel, brush);
                        break;
                    }
                    case Stair.StairType.LTypeStair:
                    {
                        stairBrush = ModelFactory.AddStairBrush<LTypeBrush>(stairModel, brush);
                        break;
                    }
                    case Stair.StairType.UTypeStair:
                    {
                        stairBrush = ModelFactory.AddStairBrush<UTypeBrush>(stairModel, brush);
                        break;
                    }
                    case Stair.StairType.U3TypeStair:
                    {
                        stairBrush = ModelFactory.AddStairBrush<U3TypeBrush>(stairModel, brush);
                        break;
                    }
                    case Stair.StairType.SteleSpiStair:
                    {
                        stairBrush = ModelFactory.AddStairBrush<SpiralBrush>(stairModel, brush);
                        break;
                    }
                    case Stair.StairType.CavitySpiStair:
                    {
                        stairBrush = ModelFactory.AddStairBrush<SpiralBrush>(stairModel, brush);
                        break;
                    }
                    }

                    // stair数据后应用，绘制时需要用到start floor, end floor等数据
                    stairBrush.ApplyStairData(stair);

                    // add handle rail
                    stairModel.AddOnMeshCreate(() => {

                        // Handrail building waits for this stair's mesh, and the lambda captures
                        // this iteration's stair and brush.
                        stair.BuildHandrail(stairBrush);

                    });

                    // The stair's opening polygon is cut into the shared floor and ceiling model
                    // so the stair passes through the slab.
                    BrushData holeBrush = stair.GetHoleBrushData();
                    //floorCeiling添加楼梯口多边形
                    ModelFactory.AddHouseBrush(houseFloorCeilBspModel, holeBrush, new PFFloorHoleAreaSetter());
                }
            }

            // Floor holes are the last brushes added to the floor and ceiling model.
            for(int i = 0; i< lstPolyFloorBrushDatas.Count;++i)
            {
                var brush = lstPolyFloorBrushDatas[i];
                if(brush == null)
                {
                    continue;
                }
                // 开洞
                ModelFactory.AddHouseBrush(houseFloorCeilBspModel, brush, new PFFloorHoleAreaSetter());
            }

            //初始化自由操控层
            TSingleton<CeilingLineOperation>.Instance().MarkDirty();

            // 创建底图
            InitBoundary();

            TSingleton<WaitingViewMgr>.Instance().PopWaitingStack();
            // Reached only after a complete rebuild, which is what allows a later Create call to
            // skip work again.
            m_bRecreate = false;

            // Every completed rebuild sets ForceShowAllFloor to true.
            ForceShowAllFloor = true;
        }

        // 统计该楼层之前所有楼层的楼梯数量
        private int GetPreALLStairCount(Floor floor)
        {
            // Counts the stairs on floors below the given one in list order. This is the offset
            // added to a floor's local stair index to find its StairBsp model. Example: 2 stairs
            // on floor 0 and 1 on floor 1 give offset 3 for floor 2. For a floor not in the list
            // it counts every floor.
            int count = 0;
            for (int i = 0; i < m_Floors.Count; i++)
            {
                if (m_Floors[i] == floor)
                {
                    break;
                }

                count += m_Floors[i].GetStairBases().Count;
            }

            return count;
        }

        #region serialize
        // 序列化
        private void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            // Saving always stamps the file as version 2.0, so a file loaded as 1.0 is written
            // back as 2.0.
            m_HouseInfo.FileVersion = "2.0";
            // declaration
            XmlNode node = doc.CreateXmlDeclaration("1.0", "utf-8", "");
            doc.AppendChild(node);

            // house
            XmlNode rootNode = doc.CreateNode(XmlNodeType.Element, "Root", null);
            doc.AppendChild(rootNode);

            // house information
            XmlNode docInfoNode = doc.CreateNode(XmlNodeType.Element, "DocInfo", null);
            rootNode.AppendChild(docInfoNode);
            // Total area is recomputed from the floors just before it is written.
            UpdateHouseInfo();
            XmlWrapper.CreateNode(doc, docInfoNode, "Version", TSingleton<UserHelper>.Instance().AppVersion);
            XmlWrapper.CreateNode(doc, docInfoNode, "Company", TSingleton<UserHelper>.Instance().AppName);
            XmlWrapper.CreateNode(doc, docInfoNode, "Type", ((int)m_HouseInfo.m_eHouseType).ToString());
            XmlWrapper.CreateNode(doc, docInfoNode, "Name", m_HouseInfo.m_strName);
            XmlWrapper.CreateNode(doc, docInfoNode, "Describe", m_HouseInfo.m_strDesc);
            XmlWrapper.CreateNode(doc, docInfoNode, "Province", m_HouseInfo.m_strProvince);
            XmlWrapper.CreateNode(doc, docInfoNode, "City", m_HouseInfo.m_strCity);
            XmlWrapper.CreateNode(doc, docInfoNode, "CityArea", m_HouseInfo.m_strCityArea);
            XmlWrapper.CreateNode(doc, docInfoNode, "ProvinceId", m_HouseInfo.m_strProvinceId);
            XmlWrapper.CreateNode(doc, docInfoNode, "CityId", m_HouseInfo.m_strCityId);
            XmlWrapper.CreateNode(doc, docInfoNode, "CityAreaId", m_HouseInfo.m_strCityAreaId);
            XmlWrapper.CreateNode(doc, docInfoNode, "Community", m_HouseInfo.m_strCommunity);
            XmlWrapper.CreateNode(doc, docInfoNode, "FlatBuilding", m_HouseInfo.m_strLoupan);
            // Area is written with three decimals and FloorSpecing with two, so the saved values
            // are rounded.
            XmlWrapper.CreateNode(doc, docInfoNode, "Area", m_HouseInfo.m_fArea.ToString("f3"));
            XmlWrapper.CreateNode(doc, docInfoNode, "FileGuid", m_HouseInfo.m_strFileGuid);
            XmlWrapper.CreateNode(doc, docInfoNode, "FileVersion", m_HouseInfo.FileVersion);
            XmlWrapper.CreateNode(doc, docInfoNode, "HouseGuid", m_HouseInfo.m_strHouseGuid);
            XmlWrapper.CreateNode(doc, docInfoNode, "FromGuid", m_HouseInfo.m_strFromGuid);
            XmlWrapper.CreateNode(doc, docInfoNode, "FileAuthor", m_HouseInfo.m_strFileAuthor);
            XmlWrapper.CreateNode(doc, docInfoNode, "HouseAuthor", m_HouseInfo.m_strHouseAuthor);
            XmlWrapper.CreateNode(doc, docInfoNode, "CreateTime", m_HouseInfo.m_strCreateTime);
            XmlWrapper.CreateNode(doc, docInfoNode, "ModifyTime", m_HouseInfo.m_strModifyTime);
            XmlWrapper.CreateNode(doc, docInfoNode, "HallCount", m_HouseInfo.m_nHallCount.ToString());
            XmlWrapper.CreateNode(doc, docInfoNode, "BathRoomCount", m_HouseInfo.m_nBathRoomCount.ToString());
            XmlWrapper.CreateNode(doc, docInfoNode, "RoomCount", m_HouseInfo.m_nRoomCount.ToString());
            XmlWrapper.CreateNode(doc, docInfoNode, "OutDoorType", m_HouseInfo.m_OutDoorData.Type.ToString());
            XmlWrapper.CreateColorNode(doc, docInfoNode, "Wall2DColor", m_HouseInfo.m_cWall2DColor);
            //default  property
            DefaultProperty.SerializeOut(doc, rootNode);

            //floor
            XmlWrapper.CreateNode(doc, rootNode, "FloorSpecing", FloorSpecing.ToString("f2"));
            XmlNode floorsNode = doc.CreateNode(XmlNodeType.Element, "Floors", null);
            rootNode.AppendChild(floorsNode);
            XmlWrapper.CreateNode(doc, floorsNode, "BaseFloorIndex", m_BaseFloorIndex.ToString());

            // Floors flagged deleted are skipped, so only live floors are written, each under its
            // own Floor node.
            for (int i = 0, count = m_Floors.Count; i < count; i++)
            {
                if(m_Floors[i].IsDeleted() != true)
                {
                    XmlNode floorNode = doc.CreateNode(XmlNodeType.Element, "Floor", null);
                    floorsNode.AppendChild(floorNode);
                    m_Floors[i].SerializeOut(doc, floorNode);
                }
            }

            //outer
            XmlWrapper.CreateSubNode(doc, rootNode, "Outer");

            //CameraVisual node
            XmlNode cVisualNode = doc.CreateNode(XmlNodeType.Element, "CameraVisualNodes", null);
            rootNode.AppendChild(cVisualNode);
            // Each camera view is written as one Json node; an empty list writes no child nodes.
            SerializeOutCameraVisuals(doc, cVisualNode);

        }

        // 序列化
        protected IEnumerator SerializeIn(XmlDocument doc, XmlElement parent)
        {
            // Order matters: house info comes first so later steps see the house type and version,
            // then the gap, the floors, outer objects and camera views. A document without a Root
            // node throws.
            TSingleton<InitModelProcess>.Instance().Init();
            XmlNode rootNode = doc.SelectSingleNode("Root");
            if (rootNode == null)
            {
                throw new System.Exception("Invaild Root Node !");
            }
            SerializeInHouseInfo(rootNode);
            SerializeInFloorSpecing(rootNode);
            
            // Floor
            m_Floors.Clear();
            // Waits for every floor's load coroutine before outer objects are read, because they
            // are placed on m_Floors[0] or on the current floor.
            yield return SerializeInFloors(doc, rootNode);
            
            // Outer
            SerializeInOuterObject3D(doc, rootNode);
            SerializeInCameraVisuals(rootNode);
        }
        //序列化地板间距
        protected void SerializeInFloorSpecing(XmlNode rootNode)
        {
            
            string fCount = XmlWrapper.GetNodeValue(rootNode, "FloorSpecing");
            if (!string.IsNullOrEmpty(fCount))
            {
               // When the node is missing or empty the current gap is kept.
               FloorSpecing = float.Parse(fCount);
            }
        }

        /// <summary>
        /// Always starts a fresh list. A parse error in any entry makes it return false while
        /// keeping the entries already read.
        /// </summary>
        protected bool SerializeInCameraVisuals(XmlNode rootNode)
        {
            try
            {
                m_cameraVisualDatas = new List<CameraVisualStruct>();
                XmlNode VisualRoot = rootNode.SelectSingleNode("CameraVisualNodes");
                if (null != VisualRoot)
                {
                    var lstCameraVisuals = VisualRoot.SelectNodes("Json");
                    for (int i = 0; i < lstCameraVisuals.Count; ++i)
                    {
                        XmlNode up = lstCameraVisuals[i];
                        CameraVisualStruct data = new CameraVisualStruct();
                        string json = up.InnerText;
                        data.SerializeIn(json);
                        m_cameraVisualDatas.Add(data);
                    }
                }
                
            }
            catch
            {
                return false;
            }
            return true;
        }

        protected bool SerializeOutCameraVisuals(XmlDocument doc, XmlNode parent)
        {
            // A null or empty list writes nothing and still counts as success.
            if(null == m_cameraVisualDatas || m_cameraVisualDatas.Count == 0)
            {
                return true;
            }
            for (int i = 0; i < m_cameraVisualDatas.Count; ++i)
            {
                XmlWrapper.CreateNode(doc, parent, "Json", m_cameraVisualDatas[i].SerializeOut());
            }
            return true;
        }

        protected IEnumerator SerializeInFloors(XmlDocument doc, XmlNode rootNode)
        {
            // Reads the base index, then builds one Floor per Floor node and yields on each
            // floor's own load coroutine. No Floor nodes at all throws.
            XmlNode floorRoot = rootNode.SelectSingleNode("Floors");
            int floorIndexRes = 0;
            // On a parse failure the base index keeps its earlier value, but TryParse sets
            // floorIndexRes to 0, so the bottom floor becomes current below.
            if (int.TryParse(XmlWrapper.GetNodeValue(floorRoot, "BaseFloorIndex"), out floorIndexRes))
            {
                m_BaseFloorIndex = floorIndexRes;
            }

            var floor = floorRoot.SelectNodes("Floor");
            if (floor == null || floor.Count == 0)
            {
                throw new System.Exception("Invalid Floor Node");
            }
            m_Floors.Clear();
            foreach (XmlNode childNode in floor)
            {
                Floor floorInfo = new Floor();
                m_CurrentFloor = floorInfo; //指定当前楼层以用于Load对象的显示
                m_Floors.Add(floorInfo);
                yield return floorInfo.SerializeInCoroutine(doc, childNode);
            }

            if(m_Floors.Count >0)
            {
                // The floor at the parsed base index becomes current, and names are assigned only
                // once every floor exists.
                m_CurrentFloor = m_Floors[floorIndexRes];
                UpdataFloorsName();
            }
        }

        protected void SerializeInHouseInfo(XmlNode rootNode)
        {
            // Copies DocInfo into m_HouseInfo. Type and Area go through int.Parse and float.Parse,
            // so a missing or malformed node there throws, while most other fields take the node
            // text as it is.
            XmlNode documentInfoNode = rootNode.SelectSingleNode("DocInfo");
            string type = XmlWrapper.GetNodeValue(documentInfoNode, "Type");
            string area = XmlWrapper.GetNodeValue(documentInfoNode, "Area");
            m_HouseInfo.m_eHouseType = (HouseType)(int.Parse(type));
            m_HouseInfo.m_strVersion = XmlWrapper.GetNodeValue(documentInfoNode, "Version");
            m_HouseInfo.Company = XmlWrapper.GetNodeValue(documentInfoNode, "Company");
            m_HouseInfo.m_strName = XmlWrapper.GetNodeValue(documentInfoNode, "Name");
            m_HouseInfo.m_strDesc = XmlWrapper.GetNodeValue(documentInfoNode, "Describe");
            m_HouseInfo.m_strProvince = XmlWrapper.GetNodeValue(documentInfoNode, "Province");
            m_HouseInfo.m_strCity = XmlWrapper.GetNodeValue(documentInfoNode, "City");
            m_HouseInfo.m_strCityArea = XmlWrapper.GetNodeValue(documentInfoNode, "CityArea");
            m_HouseInfo.m_strProvinceId = XmlWrapper.GetNodeValue(documentInfoNode, "ProvinceId");
            m_HouseInfo.m_strCityId = XmlWrapper.GetNodeValue(documentInfoNode, "CityId");
            m_HouseInfo.m_strCityAreaId = XmlWrapper.GetNodeValue(documentInfoNode, "CityAreaId");
            m_HouseInfo.m_strCommunity = XmlWrapper.GetNodeValue(documentInfoNode, "Community");
            m_HouseInfo.m_strLoupan = XmlWrapper.GetNodeValue(documentInfoNode, "FlatBuilding");
            m_HouseInfo.m_fArea = float.Parse(area);
            m_HouseInfo.m_strFileGuid = XmlWrapper.GetNodeValue(documentInfoNode, "FileGuid");

            string versionNumber = XmlWrapper.GetNodeValue(documentInfoNode, "FileVersion");
            // FileVersion is derived from Company and the app Version rather than taken as stored.
            // Example: no Company gives 1.0; Company present with Version "1.9.3" keeps the stored
            // FileVersion, so empty gives 1.0 and anything else 2.0; Version "2.1" gives 2.0.
            if (string.IsNullOrEmpty(m_HouseInfo.Company))
            {
                //Version旧 company也旧
                versionNumber = "";
            }
            else 
            {
                string[] versionArray = m_HouseInfo.m_strVersion.Split('.');
                if (versionArray.Length <= 0)
                {
                    //Version旧 company新 fileversion 新
                }
                else if (int.Parse(versionArray[0]) < 2)
                {
                    //Version旧 company新 fileversion 新
                }
                else 
                {
                    //Version新 company新  
                    versionNumber = "2.0";
                }
            }
            // Any non-empty result maps to "2.0", so the stored text only counts as present or
            // absent.
            m_HouseInfo.FileVersion = string.IsNullOrEmpty(versionNumber) ? "1.0" : "2.0";

            m_HouseInfo.m_strHouseGuid = XmlWrapper.GetNodeValue(documentInfoNode, "HouseGuid");
            m_HouseInfo.m_strFromGuid = XmlWrapper.GetNodeValue(documentInfoNode, "FromGuid");
            m_HouseInfo.m_strFileAuthor = XmlWrapper.GetNodeValue(documentInfoNode, "FileAuthor");
            m_HouseInfo.m_strHouseAuthor = XmlWrapper.GetNodeValue(documentInfoNode, "HouseAuthor");
            m_HouseInfo.m_strCreateTime = XmlWrapper.GetNodeValue(documentInfoNode, "CreateTime");
            m_HouseInfo.m_strModifyTime = XmlWrapper.GetNodeValue(documentInfoNode, "ModifyTime");

            Debug.LogFormat("Load House Name = {0} , FileGuid = {1} , HouseGuid = {2} , FromGuid = {3}",
            m_HouseInfo.m_strName,
            m_HouseInfo.m_strFileGuid,
            m_HouseInfo.m_strHouseGuid,
            m_HouseInfo.m_strFromGuid);

            string outDoorType = XmlWrapper.GetNodeValue(documentInfoNode, "OutDoorType");
            InitOutDoorType(outDoorType);

            string roomCount = XmlWrapper.GetNodeValue(documentInfoNode, "RoomCount");
            string hallCount = XmlWrapper.GetNodeValue(documentInfoNode, "HallCount");
            string bathRoomCount = XmlWrapper.GetNodeValue(documentInfoNode, "BathRoomCount");
            Color32 color;
            if (XmlWrapper.GetColor(documentInfoNode,"Wall2DColor",out color))
            {
                m_HouseInfo.m_cWall2DColor = color;
            }

            
            // A missing RoomCount keeps the value it already had, while missing hall and bathroom
            // counts are forced to 0.
            if (!string.IsNullOrEmpty(roomCount))
            {
                m_HouseInfo.m_nRoomCount = int.Parse(roomCount);
            }

            if (string.IsNullOrEmpty(hallCount))
            {
                m_HouseInfo.m_nHallCount = 0;

            }
            else
            {
                m_HouseInfo.m_nHallCount = int.Parse(hallCount);
            }
            if (string.IsNullOrEmpty(bathRoomCount))
            {
                m_HouseInfo.m_nBathRoomCount = 0;

            }
            else
            {
                m_HouseInfo.m_nBathRoomCount = int.Parse(bathRoomCount);
            }

            //旧房型增加城市默认设置
            if(string.IsNullOrEmpty(m_HouseInfo.m_strCity))
            {
                m_HouseInfo.m_strCity = TSingleton<UserHelper>.Instance().GetDefaultCity();
            }

            // Opening another user's file turns it into a new copy: the old file guid becomes the
            // source guid, the file guid is cleared and the current user becomes file author. A 2D
            // house also loses its house guid and takes the current user as house author.
            string curuid =TSingleton<UserHelper>.Instance().GetUid().ToString();
            if (curuid != m_HouseInfo.m_strFileAuthor)
            {
                m_HouseInfo.m_strFromGuid = m_HouseInfo.m_strFileGuid;
                m_HouseInfo.m_strFileGuid = "";
                m_HouseInfo.m_strFileAuthor = curuid;

                if (m_HouseInfo.m_eHouseType == HouseType.e_2DType)
                {
                    m_HouseInfo.m_strHouseGuid = "";
                    m_HouseInfo.m_strHouseAuthor = m_HouseInfo.m_strFileAuthor;
                }

                IsLocalOpen = false;
                // The flag is cleared, yet IsDirty still reports true because the file guid is now
                // empty.
                MarkDirty(false);
            }
            else
            {
                // For the owner's own 3D file, IsLocalOpen decides: true turns it into a copy the
                // same way as a foreign file, false keeps the guid and records it through
                // SetHouseId. In both cases the flag is then reset.
                if (m_HouseInfo.m_eHouseType == HouseType.e_3DType)
                {
                    if (IsLocalOpen)
                    {
                        m_HouseInfo.m_strFromGuid = m_HouseInfo.m_strFileGuid;
                        m_HouseInfo.m_strFileGuid = "";
                        m_HouseInfo.m_strFileAuthor = curuid;

                        if (m_HouseInfo.m_eHouseType == HouseType.e_2DType)
                        {
                            m_HouseInfo.m_strHouseGuid = "";
                            m_HouseInfo.m_strHouseAuthor = m_HouseInfo.m_strFileAuthor;
                        }

                        MarkDirty(false);
                    }
                    else
                    {
                        SetHouseId(m_HouseInfo.m_strFileGuid);
                    }
                    IsLocalOpen = false;
                }
            }
        }

        protected void SerializeInOuterObject3D(XmlDocument doc, XmlNode rootNode)
        {
            // Only 3D houses read outer objects, and a file without an Outer node reads none.
            if (HouseType.e_3DType != m_HouseInfo.m_eHouseType)
            {
                return;
            }
            XmlNode outerNode = rootNode.SelectSingleNode("Outer");
            if (null == outerNode)
            {
                return;
            }
            SerializeInOuterObjGroups(doc, outerNode);
            
            float version;
            // Loose furniture and lights under Outer are read only when the app Version parses as
            // a number below 1.2. Example: "1.1" reads them, while "2.1.0" fails float parsing and
            // skips them.
            if(float.TryParse(m_HouseInfo.m_strVersion,out version) && version < 1.2f)
            {
                // 序列化外部的家具
                SerializeInOuterFurnitures(doc, outerNode);

                // 反序列化外部的灯光
                SerializeInOuterLights(doc, outerNode);
            }
        }

        protected void SerializeInOuterFurnitures(XmlDocument doc, XmlNode outerNode)
        {
            XmlNode Fs = outerNode.SelectSingleNode("Furnitures");
            if (null == Fs)
            {
                return;
            }
            var lstFur = Fs.SelectNodes("Furniture");

            for (int i = 0; i < lstFur.Count; ++i)
            {
                XmlNode subnode = lstFur[i];
                // A Furniture node without a type or name attribute throws here; an unknown type
                // is logged and skipped.
                string type = subnode.Attributes["type"].Value;
                string name = subnode.Attributes["name"].Value;
                Furniture furInfo = Furniture.Create(type);
                if (furInfo == null)
                {
                    Debug.LogWarning("[House.SerializeIn] Furniture of invalid type found.");
                    continue;
                }
                furInfo.SetName(name);
                if (furInfo.SerializeIn(doc, subnode))
                {
                    // Every furniture read here goes to the bottom floor, whatever its stored
                    // position.
                    m_Floors[0].AddFurniture(furInfo);
                }
            }
        }


        protected void SerializeInOuterObjGroups(XmlDocument doc, XmlNode outerNode)
        {
            XmlNode objgrps = outerNode.SelectSingleNode("ObjGroups");
            if (null == objgrps)
            {
                return;
            }
            var lstobjgrp = objgrps.SelectNodes("ObjGroup");
            for (int i = 0; i < lstobjgrp.Count; ++i)
            {
                XmlNode subnode = lstobjgrp[i];
                // Each node is read into the one shared template, and Instantiate is called after
                // each successful read, so nodes pass through the template one at a time.
                if (ObjectGroupTemplate.Instance.SerializeIn(doc, subnode))
                {
                    ObjectGroupTemplate.Instantiate();
                }
            }
        }

        protected void SerializeInOuterLights(XmlDocument doc, XmlNode outerNode)
        {
            XmlNode lights = outerNode.SelectSingleNode("Lights");
            if (null == lights)
            {
                return;
            }
            var lstLight = lights.SelectNodes("Light");
            for (int i = 0; i < lstLight.Count; ++i)
            {
                XmlNode subnode = lstLight[i];

                string typeStr = XmlWrapper.GetNodeValue(subnode, "Type");
                int type = -1;
                // Only light types 0 to 3 are accepted; anything else, including text that is not
                // a number, is logged and skipped.
                if (!int.TryParse(typeStr, out type) || type < 0 || type > 3)
                {
                    Debug.LogWarning("[House.SerializeIn] Invalid light type found.");
                    continue;
                }
                LightType lightType = ((LightType)type);
                EmLight light = Spawn3D.Spawn<EmLight>(null, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, new LightInfo(lightType), PlaceType.Floor);
                if (null == light)
                {
                    Debug.LogWarning("[House.SerializeIn] Light creating fails.");
                    continue;
                }
                if (light.SerializeIn(doc, subnode))
                {
                    // Lights go to the current floor, which after floor loading is the floor at
                    // the parsed base index.
                    GetCurrentFloor().AddLight(light);
                }
            }
        }
        #endregion

        #region function about serialize logic Object

        // 保存文件
        public bool SaveXml(string path)
        {
            // Any exception, including a failed write, is logged and turned into false. The tile
            // data is cleared before serializing, whether or not the save then succeeds.
            try
            {
                TileDataManager.Instance().ClearAll();

                XmlDocument doc = new XmlDocument();
                SerializeOut(doc, null);
                doc.Save(path);
            }
            catch (Exception e)
            {
                Debug.LogError("Error In Instance().SaveXml() : " + e.Message + "\r\n" + e.StackTrace);
                return false;
            }

            return true;
        }

        // 开始读取显示依赖资源文件和模型文件
        public IEnumerator LoadXml(string path)
        {
            // Tears the scene down first: a full Destroy, or, while replacing a house model, a
            // teardown that keeps the placed 3D objects alive.
            if (!IsReplaceHouseModel) // 非替换模型
            {
                Destroy(false);
            }
            else // 替换模型
            {
                DestroyExceptObject3D(false);
            }

            // Yields one frame after teardown before the file is read.
            yield return 0;
            ClearLogicObjectNameCounts();
            TSingleton<ResourceManager>.Instance().ClearCoroutineQueue();
            // Info is reset before parsing, so fields the file leaves unset keep their fresh
            // values.
            ResetHouseInfo();

            XmlDocument doc = new XmlDocument();

            XmlReader reader = XmlReader.Create(path);
            doc.Load(reader);
            reader.Close();

            #region 新房型家具加载方式：
            yield return 0;

            // Waits for the whole document, including every floor's load coroutine, before the
            // name counters are updated.
            yield return SerializeIn(doc, null);
            //序列化之后，检查一下重复的家具和灯光命名是否与新建的重复，如果重复则覆盖
            UpdateLogicObjectNameCounts();

            #endregion

        }

        // 清空实例计数，用于重命名灯光和家具
        public void ClearLogicObjectNameCounts()
        {
            LogicObject.ClearInstanceCount();
        }

        // 更新实例计数，用于重命名灯光和家具
        public void UpdateLogicObjectNameCounts()
        {
            // 更新 Furniture 命名计数
            int maxNum = -1;
            // For each object kind, finds the highest name count among the loaded objects and
            // passes it to LogicObject; with no objects of that kind, -1 is passed.
            List<Furniture> furs = GetAllFurnitures();
            foreach (Furniture fur in furs)
            {
                int num = fur.GetCurrentNameCount();
                if (num > maxNum)
                {
                    maxNum = num;
                }
            }
            LogicObject.UpdateInstanceCount(typeof(Furniture), maxNum);

            // 更新 Light 命名计数
            maxNum = -1;
            List<EmLight> lights = GetAllLights();
            foreach (EmLight light in lights)
            {
                int num = light.GetCurrentNameCount();
                if (num > maxNum)
                {
                    maxNum = num;
                }
            }
            LogicObject.UpdateInstanceCount(typeof(EmLight), maxNum);
            
            // 更新 Flue 命名计数
            maxNum = -1;
            List<Flue> flues = GetAllFlues();
            foreach (Flue flue in flues)
            {
                int num = flue.GetCurrentNameCount();
                if (num > maxNum)
                {
                    maxNum = num;
                }
            }
            LogicObject.UpdateInstanceCount(typeof(Flue), maxNum);
            
            // 更新 Pillar 命名计数
            maxNum = -1;
            List<Pillar> pillars = GetAllPillars();
            foreach (Pillar pillar in pillars)
            {
                int num = pillar.GetCurrentNameCount();
                if (num > maxNum)
                {
                    maxNum = num;
                }
            }
            LogicObject.UpdateInstanceCount(typeof(Pillar), maxNum);

            // 更新 WinDoor 命名计数
            for (int i = 0; i < 8; ++i)
            {
                // Window and door counters are kept per drag type 0 to 7, keyed by the runtime
                // type of the first object of that drag type; a drag type with no objects is
                // skipped.
                maxNum = -1;
                DragType dtype = ((DragType)i);
                List<WinDoorBase> windoors = GetAllWinDoorsByDragType(dtype);
                foreach (WinDoorBase windoor in windoors)
                {
                    int num = windoor.GetCurrentNameCount();
                    if (num > maxNum)
                    {
                        maxNum = num;
                    }
                }
                // 创建 windoor 可能需要 0 实例，也可能需要 1 实例 (仅考虑 1 实例的情况)
                if (windoors.Count > 0)
                {
                    LogicObject.UpdateInstanceCount(windoors[0].GetType(), maxNum);
                }
            }
        }

        public void DestroyExceptObject3D(bool bImmediately)
        {
            // Works like Destroy, but floors are torn down with DestroyExceptObject3D, so placed
            // objects stay. Coroutines and deleted objects are not destroyed here: the deleted
            // list is only emptied, and the base index is left as it was.
            ModelFactory.DestroyAll(bImmediately);
            m_CurrentFloor = null;
            for (int i = 0; i < m_Floors.Count; ++i)
            {
                m_Floors[i].DestroyExceptObject3D();
            }
            m_Floors.Clear();

            m_DeletedObj3Ds.Clear();

            m_cameraVisualDatas.Clear();

            m_bDirty = true;
            m_bRecreate = true;
        }

        /// <summary>
        /// Object Group
        /// </summary>
        /// <param name="objgrp"></param>
        private void UpdateObjectGroupOwner(ObjectGroup objgrp)
        {
            // Refiles a group. Templates are ignored; otherwise the group is removed from
            // whichever floor holds it, then added to the floor of the room it sits in, else to
            // the floor whose height range holds it, else to the current floor. Light groups go to
            // the light-group lists.
            if (null == objgrp)
            {
                return;
            }
            if (typeof(ObjectGroupTemplate) == objgrp.GetType())
            {
                return;
            }
            if (objgrp.IsHSLightObjectGroup())
            {
                DeleteLightsObjectGroup(objgrp);
            }
            else
            {
                DeleteObjectGroup(objgrp);
            }
            Floor floor = null;
            // GetObjectOwner returns the room and fills floor separately. When a room is found its
            // own floor is used instead of that out value.
            Room room = GetObjectOwner(objgrp, out floor);
            if (null != room)
            {
                objgrp.SetOwner(room);
                if (objgrp.IsHSLightObjectGroup())
                {
                    room.GetOwner<Floor>().AddLightsObjectGroup(objgrp);
                }
                else
                {
                    room.GetOwner<Floor>().AddObjectGroup(objgrp);
                }
            }
            else
            {
                if (floor != null)
                {
                    if (objgrp.IsHSLightObjectGroup())
                    {
                        floor.AddLightsObjectGroup(objgrp);
                    }
                    else
                    {
                        floor.AddObjectGroup(objgrp);
                    }
                    return;
                }
                if (objgrp.IsHSLightObjectGroup())
                {
                    GetCurrentFloor().AddLightsObjectGroup(objgrp);
                }
                else
                {
                    GetCurrentFloor().AddObjectGroup(objgrp);
                }
            }
        }

        public void DeleteObjectGroup(ObjectGroup objgrp)
        {
            // Stops at the first floor that reports a removal, so a group is removed from at most
            // one floor.
            for (int i = 0; i < m_Floors.Count; ++i)
            {
                if (m_Floors[i].DeleteObjectGroup(objgrp))
                {
                    break;
                }
            }
        }

        public void DeleteLightsObjectGroup(ObjectGroup objgrp)
        {
            for (int i = 0; i < m_Floors.Count; ++i)
            {
                if (m_Floors[i].DeleteLightsObjectGroup(objgrp))
                {
                    break;
                }
            }
        }

        public List<Spawn3D> GetAllFurnituresIncludeGroup()
        {
            // Loose furniture comes first, then the children of every object group, whatever their
            // type.
            List<Spawn3D> lstFurns = new List<Spawn3D>();
            List<Furniture> furniture = GetAllFurnitures();
            foreach (Furniture fur in furniture)
            {
                lstFurns.Add(fur);
            }
            List<ObjectGroup> lstObjGrps = GetAllObjGroup();
            foreach (ObjectGroup objgrp in lstObjGrps)
            {
                lstFurns.AddRange(objgrp.Children);
            }
            return lstFurns;
        }

        // 返回浅拷贝
        public List<Furniture> GetAllFurnitures()
        {
            List<Furniture> lstFurns = new List<Furniture>();
            for (int i = 0; i < m_Floors.Count; ++i)
            {
                lstFurns.AddRange(m_Floors[i].GetFurnitures());
            }
            return lstFurns;
        }

        // 返回浅拷贝
        public List<ObjectGroup> GetAllObjGroup()
        {
            List<ObjectGroup> lstObjGrps = new List<ObjectGroup>();
            for (int i = 0; i < m_Floors.Count; ++i)
            {
                lstObjGrps.AddRange(m_Floors[i].GetAllObjGroups());
            }
            return lstObjGrps;
        }

        // 返回浅拷贝
        public List<Pillar> GetAllPillars()
        {
            List<Pillar> lstPillars = new List<Pillar>();
            for (int i = 0; i < m_Floors.Count; ++i)
            {
                lstPillars.AddRange(m_Floors[i].GetPillars());
            }
            return lstPillars;
        }

        // 返回浅拷贝
        public List<Flue> GetAllFlues()
        {
            List<Flue> lstFlues = new List<Flue>();
            for (int i = 0; i < m_Floors.Count; ++i)
            {
                lstFlues.AddRange(m_Floors[i].GetFlues());
            }
            return lstFlues;
        }

        // 返回浅拷贝
        public List<EmLight> GetAllLights(bool bIgnoreVisible = false)
        {
            // Gathers each floor's lights plus the children of its light object groups; the
            // visibility flag is passed on to the floors.
            List<EmLight> lstLights = new List<EmLight>();
            for (int i = 0; i < m_Floors.Count; ++i)
            {
                lstLights.AddRange(m_Floors[i].GetAllLights(bIgnoreVisible));

                List<ObjectGroup> objGroups = m_Floors[i].GetAllLightsObjGroups(bIgnoreVisible);
                for (int j = 0; j < objGroups.Count; ++j)
                {
                    List<Spawn3D> lightsInObjGroups = objGroups[j].Children;
                    if (null != lightsInObjGroups)
                    {
                        for (int k = 0; k < lightsInObjGroups.Count; ++k)
                        {
                            EmLight light = lightsInObjGroups[k] as EmLight;
                            lstLights.Add(light);
                        }
                    }
                }
            }
            return lstLights;
        }


        // 获取需要导出的3d对象
        public List<Spawn3D> GetExportableMeshes(bool bIgnoreVisible = false, bool bOverlook = false)
        {
            // Group children across all floors come first, then each floor's own export list.
            List<Spawn3D> lstFurnitures = new List<Spawn3D>();
            List<Spawn3D> lstOuters = new List<Spawn3D>();

            {
                List<ObjectGroup> lstObjGrps = GetAllObjGroup();
                for (int i = 0; i < lstObjGrps.Count; ++i)
                {
                    ObjectGroup objGrp = lstObjGrps[i];
                    //需要导出部分objectGroup中的children 如当时选中的outter部分
                    List<Spawn3D> lstSpawns = objGrp.Children.Where(cup =>
                    {
                        // Without bOverlook only IsExportable counts. With it, a child whose place
                        // type has either of the two lowest bits set must also be shown; other
                        // children need only be exportable.
                        bool bExportable = cup.IsExportable(bIgnoreVisible);
                        if (!bOverlook)
                        {
                            return bExportable;
                        }
                        bool bDependsOnShow = ((int)cup.GetSpawnInfo().GetPlaceType() & 3) > 0;
                        if (bExportable)
                        {
                            if (!bDependsOnShow)
                            {
                                return true;
                            }
                            return cup.IsShow;
                        }
                        return false;
                    }).ToList();
                    lstOuters.AddRange(lstSpawns);
                }
            }
            
            lstFurnitures.AddRange(lstOuters);
            for (int i = 0; i < m_Floors.Count; ++i)
            {
                List<Spawn3D> lstFurnituresByFloor = m_Floors[i].GetExportableMeshes(bIgnoreVisible, bOverlook);
                lstFurnitures.AddRange(lstFurnituresByFloor);
            }
            return lstFurnitures;
        }

        // 获取需要导出的静态模型
        public List<Spawn3D> GetExportableStaticMesh()
        {
            // Every window and door on every floor is returned, with no export filter.
            List<Spawn3D> lstStaticMesh = new List<Spawn3D>();
            for (int i = 0; i < m_Floors.Count; ++i)
            {
                lstStaticMesh.AddRange(m_Floors[i].GetWinDoors());
            }
            return lstStaticMesh;
        }

        // 获取需要导出的灯光
        public List<EmLight> GetExportableLights()
        {
            // Loose lights and light-group children are both filtered by IsExportable, and group
            // children are cast to EmLight.
            List<EmLight> emlightList = new List<EmLight> ();
            for (int i = 0; i < m_Floors.Count; ++i)
            {
                // 添加模型所属灯光
                List<EmLight> lights = m_Floors[i]
                    .GetAllLights()
                    .Where(light => { return light.IsExportable(); })
                    .ToList();
                emlightList.AddRange(lights);

                // 添加组上面的灯光
                List<ObjectGroup> objGroups = m_Floors[i].GetLightObjectGroups();
                
                for (int groupindex = 0; groupindex < objGroups.Count; ++groupindex)
                {
                    ObjectGroup group = objGroups[groupindex];
                    emlightList.AddRange(
                        group.Children.Where(
                            light => light.IsExportable()
                        ).ToList().ConvertAll(
                            light => light as EmLight
                        )
                    );
                }
            }

            return emlightList;
        }

        // 根据不同的type ，获取不同的brushBsp
        public List<GameObject> GetBrushMeshes(HouseBspCollectionEnum type, bool bIgnoreActive = true)
        {
            // Always includes the four shared house models, then one model per stair on the live
            // floors.
            List<GameObject> list = new List<GameObject>();
            list.AddRange(ModelFactory.GetModel(ModelType.HouseBsp_FloorCeiling)
                .GetAllMeshObjects(bIgnoreActive));
            list.AddRange(ModelFactory.GetModel(ModelType.HouseBsp_Wall)
                .GetAllMeshObjects(bIgnoreActive));
            list.AddRange(ModelFactory.GetModel(ModelType.HouseBsp_Flue)
                .GetAllMeshObjects(bIgnoreActive));
            list.AddRange(ModelFactory.GetModel(ModelType.HouseBsp_WallCover)
                .GetAllMeshObjects(bIgnoreActive));

            List<StairBase> stairList = new List<StairBase>();
            List<Floor> floorList = GetValidFloors();
            for (int i = 0; i < floorList.Count; i++)
            {
                stairList.AddRange(floorList[i].GetStairBases());
            }

            // Stair models are numbered by position in the combined stair list, as in Create;
            // spiral stairs also add their column model under the same number.
            for (int i = 0; i < stairList.Count; i++)
            {
                list.AddRange(ModelFactory.GetModel(ModelType.StairBsp + i)
                    .GetAllMeshObjects(bIgnoreActive));

                if (stairList[i] is StairSpiralBase)
                {
                    list.AddRange(ModelFactory.GetModel(ModelType.SpiralColumn + i)
                        .GetAllMeshObjects(bIgnoreActive));
                }
            }

            return list;
        }

        public List<WinDoorBase> GetAllWinDoorsByDragType(DragType dragType)
        {
            List<WinDoorBase> lstWinDoors = new List<WinDoorBase>();
            for (int i = 0; i < m_Floors.Count; ++i)
            {
                lstWinDoors.AddRange(m_Floors[i].GetAllWinDoorsByDragType(dragType));
            }
            return lstWinDoors;
        }


        //获取该楼层上所有楼面区域的TileZone信息
        public List<TileZone> GetFloorTileZone(Floor floor)
        {
            // Returns only floor areas that have a tile zone, in the floor's area order.
            List<TileZone> tileZones = new List<TileZone>();
            //获取楼层上所有楼面区域的area，如果ta不为null说明有套瓷砖
            var areas = floor.GetAllFloorAreas();
            for (int idx = 0; idx < areas.Count; idx++)
            {
                if (areas[idx].TileZone != null)
                {
                    tileZones.Add(areas[idx].TileZone);
                }
            }
            return tileZones;
        }//GetFloorTileZone
        #endregion

        //-------------------------------------LIGHT
        public void DrawLights()
        {
            List<EmLight> allLights = GetAllLights();
            for (int i = 0; i < allLights.Count; ++i)
            {
                allLights[i].Render();
            }
        }

        // 自动规划灯光
        public void AutoLights(bool bReset = false)
        {
            for (int i = 0; i < m_Floors.Count; ++i)
            {
                m_Floors[i].AutoLights(bReset);
            }
        }

        // 显示windoor的阴影
        public void EnableWinDoorShadow(bool bEnable)
        {
            for (int i = 0; i < m_Floors.Count; ++i)
            {
                List<WinDoorBase> windoors = m_Floors[i].GetWinDoors();
                for (int j = 0; j < windoors.Count; ++j)
                {
                    windoors[j].EnableShadow(bEnable);
                }
            }
        }

        // 显示furniture的阴影
        public void EnableFurnitureShadow(bool bEnable)
        {
            List<Furniture> furnitures = new List<Furniture>();
            for (int i = 0; i < m_Floors.Count; ++i)
            {
                // Null and deleted furniture is skipped, so only live furniture changes its shadow
                // setting.
                List<Furniture> lstFur = m_Floors[i].GetFurnitures().Where(fur => fur != null && fur.IsDeleted() == false).ToList();
                furnitures.AddRange(lstFur);
            }
            for(int i = 0;i<furnitures.Count;++i)
            {
                furnitures[i].EnableShadow(bEnable);
            }
        }
        #region 获取家具相关房间信息
        /// <summary>
        /// 返回null 说明不在任何有效房间内
        /// </summary>
        /// <param name="vPos"></param>
        /// <returns></returns>
        public Room GetRoomWithPos(Vector3 vPos)
        {
            // Tests only rooms on the current floor, with a 0.001 edge tolerance. The first match
            // wins, and null means the point is in no room.
            var lstrooms = GetCurrentFloor().GetRooms();
            //2018.05.30 - 增加房间内：所有沿线为物体所属房间 begin

            Vector2 vPos2D = CGMath.Vector3ToVector2(vPos);
            for(int i = 0;i<lstrooms.Count;++i)
            {
                if(lstrooms[i].IsPointInRoom(vPos2D, 0.001f, false))
                {
                    return lstrooms[i];
                }
            }
            //2018.05.30 - 增加房间内：所有沿线为物体所属房间 end
            return null;
        }
        #endregion

        // 清空默认材质
        public void ClearDefaultMaterialInfo()
        {
            m_strFloorMaterial = null;
            m_strCeilMaterial = null;
            m_strWallMaterial = null;
            m_strAreaMaterial = null;
            m_strDropCeilingMaterial = null;
        }

        //-------------- 户型库相关
        //设置户型OutDoor类型
        public void SetOutDoorType(OutDoorType type)
        {
            // The stored type is what SerializeOut writes, and the outdoor scene is loaded right
            // away.
            m_HouseInfo.m_OutDoorData.Type = type;
            // 此处加载户外
            TSingleton<LevelManager>.Instance().LoadOutDoor(type);
        }
        public OutDoorType GetOutDoorType()
        {
            return m_HouseInfo.m_OutDoorData.Type;
        }
        //将户型库素材转换为库存
        public GoodsItem ResCovertToGoodsItem(string guid)
        {
            // Builds an inventory item from a resource looked up by guid; when no resource has
            // that guid, the next line throws on a null reference.
            Resource res = ResourceManager.Instance().GetResourcesByGuid(guid);
            GoodsItem furItem = new GoodsItem();

            furItem.CategoryId = res.cid2;
            furItem.CategoryPath = res.cid0 + "/" + res.cid1 + "/" + res.cid2;
            furItem.Name = res.Name;
            furItem.ImgUrl = res.ImgUrl;

            // The local image name is the last URL segment with any query stripped. Example:
            // ".../abc.png?v=3" gives abc.png in the goods image folder. A last segment with no
            // dot makes the [1] index throw.
            string[] objArray1 = res.ImgUrl.Split('/');
            string[] objArray11 = objArray1[objArray1.Length - 1].Split('.');
            string[] objArray12 = objArray11[1].Split('?');
            string imageFileLocalPath = System.IO.Path.Combine(TSingleton<UserHelper>.Instance().GetGoodImagePath(), objArray11[0] + "." + objArray12[0]);

            furItem.LocalPath = imageFileLocalPath;
            furItem.GoodsGuid = "0";
            furItem.ResGuid = res.Guid;
            furItem.X = res.X;
            furItem.Y = res.Y;
            furItem.Z = res.Z;
            furItem.UpdateTime = res.UpdateTime;
            furItem.CreateTime = 0;
            furItem.Position = res.Position;
            return furItem;
        }

        //收集户型报价数据
        public HouseQuotation CollectHouseQuotation()
        {
            // Builds one quotation per live floor: furniture by room, floor tiles by area,
            // leftover room floor material, wall-face tiles and painted wall faces. Floors that
            // end up with no room entries are left out.
            HouseQuotation houseQuotation = new HouseQuotation();

            List<Floor> floors = GetValidFloors();
            for (int i = 0; i < floors.Count; i++)
            {
                var floor = floors[i];
                // Labels count live floors from the bottom as F1, F2 and so on without looking at
                // the base floor, so a basement is labelled F1.
                FloorQuotation floorQuotation = new FloorQuotation("F" + (i + 1).ToString());

                //Fur_ObjGroup
                List<Furniture> fList = floor.GetFurnitures();
                List<ObjectGroup> objGroups = floor.GetObjectGroups();
                for (int index = 0; index < objGroups.Count; ++index)
                {
                    ObjectGroup objGroup = objGroups[index];
                    if (!objGroup.IsDeleted())
                    {
                        List<Spawn3D> chidren = objGroup.Children;
                        for (int childIndex = 0; childIndex < chidren.Count; ++childIndex)
                        {
                            Spawn3D child = chidren[childIndex];
                            if (child is Furniture)
                            {
                                fList.Add(child as Furniture);
                            }
                        }
                    }
                }
                //2018.06.21:家具所属房间修改
                for (int j = 0; j < fList.Count; j++)
                {
                    if (false == fList[j].IsDeleted())
                    {
                        // Each live furniture is priced in its owner room by resource guid and
                        // real size; items without spawn info or a resource guid are skipped.
                        Room roomTagged = fList[j].GetOwner<Room>();
                        SpawnInfo sp = fList[j].GetSpawnInfo();
                        if (sp != null)
                        {
                            MinoLix.DatabaseTableObj.Resource resData = sp.GetUserData() as MinoLix.DatabaseTableObj.Resource;
                            if (resData != null && !string.IsNullOrEmpty(resData.Guid))
                            {
                                floorQuotation.AddFurniture(roomTagged, resData.Guid, fList[j].GetRealSize());
                            }
                        }
                    }
                }

                //Floor
                List<Room> rooms = floor.GetRooms();
                for (int idx = 0; idx < rooms.Count; idx++)
                {
                    Room room = rooms[idx];
                    // Starts from the room's floor area and subtracts each sub-area, so the room's
                    // own floor material is priced only on what remains. Example: 20 with one 5
                    // area leaves 15.
                    float floorAcreage = room.FloorAcreage;
                    List<Area> areas = room.GetAllArea();
                    for (int idx_area = 0; idx_area < areas.Count; idx_area++)
                    {
                        Area area = areas[idx_area];
                        float acreage = area.GetRealtimeAcreage();
                        floorAcreage -= acreage;
                        // Tile size comes from the tile data when the area has a tile zone,
                        // otherwise from the inverse UV scale; for example, UScale 2 gives 0.5.
                        Vector2 tileSize = Vector2.one;
                        if (area.TileZone != null)
                        {
                            tileSize = new Vector2(area.TileData.XScale, area.TileData.YScale);
                        }
                        else
                        {
                            tileSize = new Vector2(1 / area.UScale, 1 / area.VScale);
                        }
                        var matGuids = area.GetMatGuids();
                        for (var idx_matguid = 0; idx_matguid < matGuids.Count; ++idx_matguid)
                        {
                            if (string.IsNullOrEmpty(matGuids[idx_matguid]))
                                continue;
                            // An area with several materials splits its size evenly. Example: 6
                            // over three guids gives 2 each. Empty guids are skipped but still
                            // count in the divisor.
                            floorQuotation.AddFloorTileQuotation(room, matGuids[idx_matguid], acreage / matGuids.Count, tileSize);
                        }
                    }
                    // A leftover below 0.01 is not priced, and neither is a room whose floor
                    // material has no asset id.
                    var floorMatLength = 0.01f;
                    if (floorAcreage > floorMatLength && !string.IsNullOrEmpty(room.FloorMaterial.AssetID))
                    {
                        floorQuotation.AddFloorTileQuotation(room, room.FloorMaterial.AssetID, floorAcreage, Vector2.one);
                    }
                    //WallFace
                    List<MinoLix.WallFace.WallFaceAreaGroup> areaGrps = room.GetAllWallFaceAreaGroup();
                    for (int idxG = 0; idxG < areaGrps.Count; ++idxG)
                    {
                        List<MinoLix.WallFace.WallFaceArea> areas_ = areaGrps[idxG].GetAllWallFaceArea(false);
                        for (int idx_area = 0; idx_area < areas_.Count; idx_area++)
                        {
                            var area = areas_[idx_area];
                            var tileSize_ = new Vector2(area.TileData.XScale, area.TileData.YScale);
                            var acreage_ = area.GetRealtimeAcreage();
                            var matGuids_ = area.GetMatGuids();
                            for (var idx_matguid = 0; idx_matguid < matGuids_.Count; ++idx_matguid)
                            {
                                if (string.IsNullOrEmpty(matGuids_[idx_matguid]))
                                    continue;
                                floorQuotation.AddWallTileQuotation(room, matGuids_[idx_matguid], acreage_ / matGuids_.Count, tileSize_);
                            }
                        }
                    }
                }

                //Wall
                List<Wall> wallList = floor.GetWalls();
                for (int idx = 0; idx < wallList.Count; idx++)
                {
                    Wall wall = wallList[idx];
                    //通过Wall可以找到Room，通过面朝向可以知道是什么面。外面为1W 里面为15W, cornerPlane为2W 5W就没有关系了（2W5W共用）
                    List<FaceInfo> faceInfos = wall.Faces;
                    for (int idxF = 0; idxF < faceInfos.Count; idxF++)
                    {
                        FaceInfo faceInfo = faceInfos[idxF];
                        if (faceInfo.m_Owner != null && faceInfo.m_Material != null && !string.IsNullOrEmpty(faceInfo.m_Material.AssetID))
                        {
                            Room room = faceInfo.m_Owner;
                            Vector3 faceNormal = faceInfo.m_vNormal;
                            // Only the first face with an owner room and a material is priced for
                            // each wall. Its size is the wall segment length on that side times
                            // the wall height; for example, 4 by 2.8 gives 11.2.
                            float acreage = wall.GetSegment2D(CGMath.Vector3ToVector2(faceNormal).normalized).GetLength() * wall.Height;
                            floorQuotation.AddWallTileQuotation(room, faceInfo.m_Material.AssetID, acreage, Vector2.one);
                            break;
                        }
                    }
                }

                // A floor whose room dictionary stayed empty adds nothing to the house quotation.
                if (floorQuotation.dictRoomQuotation.Count > 0)
                {
                    houseQuotation.AddFloorQuotation(floorQuotation);
                }
            }

            return houseQuotation;
        }

        //生成户型包围球
        private void InitBoundary()
        {
            // The boundary object is loaded once and reused on later calls. It is scaled as a cube
            // whose side is the largest of the x span plus 10, the y span plus 10, and the stack
            // height.
            if (null == m_objBoundary)
            {
                m_objBoundary = GameObject.Instantiate(Resources.Load<GameObject>(DefaultProperty.HOUSE_BOUNDARY_PATH)) as GameObject;
            }
            if (null != m_objBoundary)
            {
                Vector2 rangeMin = -CGMath.INVALID_VECTOR2;
                Vector2 rangeMax = CGMath.INVALID_VECTOR2;
                for (int i = 0; i < m_Floors.Count; ++i)
                {
                    Rect rect = m_Floors[i].GetBound();
                    rangeMin.x = Mathf.Min(rect.min.x, rangeMin.x);
                    rangeMin.y = Mathf.Min(rect.min.y, rangeMin.y);
                    rangeMax.x = Mathf.Max(rect.max.x, rangeMax.x);
                    rangeMax.y = Mathf.Max(rect.max.y, rangeMax.y);
                }
                Floor firstFloor = m_Floors[0];
                Floor lastFloor = m_Floors[m_Floors.Count - 1];
                // Stack height runs from the bottom floor's start to the top floor's top, plus two
                // gaps. Example: two 2.8 floors with gap 0.12 start at 0 and 2.92, giving 5.96; a
                // 12 by 8 plan gives a side of max(22, 18, 5.96) = 22.
                float height = (lastFloor.GetStartHeight() - firstFloor.GetStartHeight()) + lastFloor.GetHeight() + 2 * FloorSpecing;
                float extent = Mathf.Max(
                    Mathf.Abs(rangeMax.x - rangeMin.x) + BOUNDARY_EXTENT,
                    Mathf.Abs(rangeMax.y - rangeMin.y) + BOUNDARY_EXTENT,
                    height
                );
                Vector3 boundaryScale = new Vector3(extent, extent, extent);
                m_objBoundary.transform.localScale = boundaryScale;
                // The cube is centred on the plan and placed one gap below the bottom floor's
                // start.
                Vector3 boundaryPosition = CGMath.Vector2ToVector3((rangeMin + rangeMax) * 0.5f, firstFloor.GetStartHeight() - FloorSpecing);
                m_objBoundary.transform.localPosition = boundaryPosition;
                m_objBoundary.SetActive(true);
            }
            else
            {
                Debug.LogWarning("[House.InitBoundary] House boundary is not found!");
            }
        }

        // 更新户型信息
        private void UpdateHouseInfo()
        {
            // Resets the area, then sums the area of every floor in the list.
            m_HouseInfo.m_fArea = 0;
            for (int i = 0; i < m_Floors.Count; ++i)
            {
                m_HouseInfo.m_fArea += m_Floors[i].GetAcreage();
            }
        }

        // 获取对象所有者
        // 获取obj 转换后的pivot点坐标，如果在房间内则为房间,否则为所属楼层
        public Room GetObjectOwner(Spawn3D obj, out Floor floor)
        {
            // Finds the floor by a reference height, then the room by the object's 2D position on
            // that floor. Floor-pivot objects are measured half their scaled height above the
            // pivot, ceiling- and wall-pivot ones half below it. Example: a floor-pivot object at
            // y 3.0 with height 1 and scale 1 is tested at 3.5.
            floor = null;

            if (null == obj)
            {
                return null;
            }
            SpawnInfo data = obj.GetSpawnInfo();
            PlaceType placetype = data.GetPlaceType();
            float fHeight = obj.GetPosition().y;
            if (Spawn3D.IsFloorPivot(placetype))
            {
                fHeight += data.GetSize().y * data.GetAbsScale().y * 0.5f;
            }
            else if (Spawn3D.IsCeilingPivot(placetype) || Spawn3D.IsWallPivot(placetype))
            {
                fHeight -= data.GetSize().y * data.GetAbsScale().y * 0.5f;
            }

            for (int i = 0; i < m_Floors.Count; ++i)
            {
                if (m_Floors[i].IsDeleted())
                { continue; }

                float minHeight = m_Floors[i].GetStartHeight();
                float maxHeight = m_Floors[i].GetHeight() + minHeight;
                // Both ends of a floor's range are included, from its start height to start plus
                // height. Floors flagged deleted are skipped.
                if (fHeight >= minHeight && fHeight <= maxHeight)
                {
                    floor = m_Floors[i];
                    Vector2 vPos = CGMath.Vector3ToVector2(obj.GetPosition());
                    List<Room> lstRooms2d = m_Floors[i].GetRooms();
                    for (int j = 0; j < lstRooms2d.Count; ++j)
                    {
                        // A point counts as inside by the scan-line test or when it lies on a room
                        // edge within 0.001.
                        if (lstRooms2d[j].IsPointInRoomByScanLine(vPos) || lstRooms2d[j].IsPointOnLine(vPos, 0.001f))
                        {
                            return lstRooms2d[j];
                        }
                    }
                    // When no room contains the point, a window or door whose bounds overlap the
                    // object's bounds picks the first room, in room order, that its wall faces or
                    // belongs to.
                    Bounds bounds = obj.GetBounds();
                    List<WinDoorBase> windoors = m_Floors[i].GetWinDoors();
                    for (int j = 0; j < windoors.Count; ++j)
                    {
                        if (windoors[j].GetBounds().Intersects(bounds))
                        {
                            Wall wall = windoors[j].GetOwner<Wall>();
                            for (int k = 0; k < lstRooms2d.Count; ++k)
                            {
                                if (wall.FaceToRoom(lstRooms2d[k]))
                                {
                                    return lstRooms2d[k];
                                }
                                if (wall.IsPartOfRoom(lstRooms2d[k]))
                                {
                                    return lstRooms2d[k];
                                }
                            }
                        }
                    }
                }
            }

            // No room was found, so only a floor is chosen. With fewer than two floors it is the
            // current floor; below the first floor's start it is the bottom floor; at or above the
            // last floor's start it is the top floor; otherwise the scan compares consecutive
            // start heights. If the scan matches nothing, floor keeps the value set by the height
            // test above.
            if (m_Floors.Count < 2)
            {
                floor = GetCurrentFloor();
                return null;
            }
            Floor firstFloor = m_Floors[0];
            if (fHeight < firstFloor.GetStartHeight())
            {
                floor = firstFloor;
                return null;
            }
            Floor lastFloor = m_Floors[m_Floors.Count - 1];
            if (fHeight >= lastFloor.GetStartHeight())
            {
                floor = lastFloor;
                return null;
            }
            for (int i = 0; i < m_Floors.Count - 2; ++i)
            {
                Floor floor0 = m_Floors[i];
                Floor floor1 = m_Floors[i + 1];
                if (fHeight >= floor0.GetStartHeight() && fHeight < floor1.GetStartHeight())
                {
                    floor = floor0;
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the same inside-or-on-edge test as GetObjectOwner, but only for rooms on the
        /// current floor.
        /// </summary>
        public bool IsPos2DInRoom(Vector2 vPos2D)
        {
            List<Room> lstRooms2d = GetCurrentFloor().GetRooms();
            for (int j = 0; j < lstRooms2d.Count; ++j)
            {
                if (lstRooms2d[j].IsPointInRoomByScanLine(vPos2D) || lstRooms2d[j].IsPointOnLine(vPos2D, 0.001f))
                {
                    return true;
                }
            }
            return false;
        }

        void UpdateFurnitureOwner(Furniture fur)
        {
            if (null == fur)
            {
                return;
            }
            // The furniture is first removed from whichever floor holds it, so refiling never
            // leaves it on two floors.
            DeleteFurniture(fur);

            Floor floor = null;
            Room room = GetObjectOwner(fur, out floor);
            if (null != room)
            {
                fur.SetOwner(room);
                room.GetOwner<Floor>().AddFurniture(fur);
            }
            else
            {
                if (floor != null)
                {
                    floor.AddFurniture(fur);
                    return;
                }
                GetCurrentFloor().AddFurniture(fur);
            }
        }

        void DeleteFurniture(Furniture fur)
        {
            for (int i = 0; i < m_Floors.Count; ++i)
            {
                if (m_Floors[i].DeleteFurniture(fur))
                {
                    break;
                }
            }
        }

        // 灯光更新属性
        void UpdateLightOwner(EmLight light)
        {
            if (null == light)
            {
                return;
            }
            // Like the furniture case: removed from its floor, then added to its room's floor, the
            // floor found by height, or the current floor.
            DeleteLight(light);
            Floor floor = null;
            Room room = GetObjectOwner(light, out floor);
            if (null != room)
            {
                light.SetOwner(room);
                room.GetOwner<Floor>().AddLight(light);
            }
            else
            {
                if (floor != null)
                {
                    floor.AddLight(light);
                    return;
                }
                GetCurrentFloor().AddLight(light);
            }
        }

        void DeleteLight(EmLight light)
        {
            for (int i = 0; i < m_Floors.Count; ++i)
            {
                if (m_Floors[i].DeleteLight(light))
                {
                    break;
                }
            }
        }

        void ProcessAddObject3D(Spawn3D obj3D, bool bRecover)
        {
            // Objects that already have an owner room go straight to that room's floor; those
            // without one are placed by position through the Update*Owner helpers.
            ObjectGroup objgrp = obj3D as ObjectGroup;
            Furniture fur = obj3D as Furniture;
            if (null != objgrp)
            {
                // An ObjectGroupTemplate returns before anything else, including MarkDirty.
                if (typeof(ObjectGroupTemplate) == objgrp.GetType())
                {
                    return;
                }
                if (null != objgrp.GetOwner<Room>())
                {
                    Floor floor = objgrp.GetOwner<Room>().GetOwner<Floor>();
                    if (objgrp.IsHSLightObjectGroup())
                    {
                        floor.AddLightsObjectGroup(objgrp);
                    }
                    else
                    {
                        floor.AddObjectGroup(objgrp);
                    }
                }
                else
                {
                    UpdateObjectGroupOwner(objgrp);
                }
            }
            else if (null != fur)
            {
                Room roomOnFur = fur.GetOwner<Room>();
                if (null != roomOnFur)
                {
                    roomOnFur.GetOwner<Floor>().AddFurniture(fur);
                }
                else
                {
                    UpdateFurnitureOwner(fur);
                }
            }
            else
            {
                EmLight light = obj3D as EmLight;
                if (null != light)
                {
                    Room roomOnLight = light.GetOwner<Room>();
                    if (null != roomOnLight)
                    {
                        roomOnLight.GetOwner<Floor>().AddLight(light);
                    }
                    else
                    {
                        UpdateLightOwner(light);
                    }
                }
            }
            // Only a recover event takes the object off the deleted list, so Destroy no longer
            // destroys it.
            if(bRecover && null != obj3D && true == m_DeletedObj3Ds.Contains(obj3D))
            {
                m_DeletedObj3Ds.Remove(obj3D);
            }
            MarkDirty();
        }

        void ProcessDeleteObject3D(Spawn3D obj3D)
        {
            // Removes the object from the floor lists and parks it on m_DeletedObj3Ds so a later
            // recover event can bring it back.
            ObjectGroup objgrp = obj3D as ObjectGroup;
            Furniture fur = obj3D as Furniture;

            Floor floor = null;
            if (null != objgrp)
            {
                Room room1 = objgrp.GetOwner<Room>();
                if (null != room1)
                {
                    floor = room1.GetOwner<Floor>();
                }
                else
                {
                    floor = GetCurrentFloor();

                }
                // Groups are removed from the light-group lists when a floor was found, and from
                // the plain group lists in every case.
                if (null != floor)
                {
                    DeleteLightsObjectGroup(objgrp);                    
                }

                DeleteObjectGroup(objgrp);
            }
            else if (null != fur)
            {
                DeleteFurniture(fur);
            }
            else
            {
                EmLight light = obj3D as EmLight;
                if (null != light)
                {
                    DeleteLight(light);
                }
            }
            if (null != obj3D)
            {
                StaticFuncs.ListAdd<Spawn3D>(ref m_DeletedObj3Ds, obj3D);
            }

            MarkDirty();
        }

        void ProcessMoveObj3D(Spawn3D obj3D)
        {
            // A move or owner change refiles the object by its new position; objects that are not
            // groups, furniture or lights only mark the house dirty.
            ObjectGroup objgrp = obj3D as ObjectGroup;
            Furniture fur = obj3D as Furniture;
            if (null != objgrp)
            {
                UpdateObjectGroupOwner(objgrp);
            }
            else if (null != fur)
            {
                UpdateFurnitureOwner(fur);
            }
            else
            {
                EmLight light = obj3D as EmLight;
                if (null != light)
                {
                    UpdateLightOwner(light);
                }
            }
            MarkDirty();
        }

        #region response for action
        void IObserver.OnNotify(object sender, ObservedEvent e)
        {
            // Dispatches on the runtime type of the event. Only Spawn3D senders are handled, and
            // skirting lines are ignored.
            Type eventType = e.GetType();

            // ----------- ignored type -----------
            Spawn3D spawn3D = sender as Spawn3D;
            if (null != spawn3D && IsIgnoredTypeOnNotify(spawn3D.GetType()))
            {
                return;
            }
            // ----------- ignored type -----------

            if (null != spawn3D)
            {
                // Mesh creation, recovery, detaching from a real group and a light being
                // instantiated all count as additions; only recovery also takes the object off the
                // deleted list.
                if (eventType == typeof(Spawn3DMeshInited) || eventType == typeof(ObjRecoverEvent)
                    || IsDetachFromGroupNotify(eventType, spawn3D) || IsLightInstantiateNotify(eventType, spawn3D))
                {
                    ProcessAddObject3D(spawn3D, eventType == typeof(ObjRecoverEvent));
                }
                else if (eventType == typeof(ObjDeleteEvent))
                {
                    ProcessDeleteObject3D(spawn3D);
                }
                else if (IsAttach2GroupNotify(eventType, spawn3D))
                {
                    // Attaching to a real group removes the object from the floor lists like a
                    // delete, but it is taken straight off the deleted list, so Destroy never
                    // destroys it as a deleted object.
                    ProcessDeleteObject3D(spawn3D);
                    m_DeletedObj3Ds.Remove(spawn3D);
                }
                else if (eventType == typeof(Spawn3DMoved) || eventType == typeof(Spawn3DUpdateOwner))
                {
                    ProcessMoveObj3D(spawn3D);
                }
                else if (eventType == typeof(Spawn3DRotated) || eventType == typeof(Spawn3DScaled))
                {
                    // Rotation and scale changes, like the light property changes below, only mark
                    // the house dirty; ownership is not checked again.
                    MarkDirty();
                }
                else if (eventType == typeof(LightIntensity) || eventType == typeof(LightWidth) || eventType == typeof(LightLength)
                    || eventType == typeof(LightColor) || eventType == typeof(LightRange))
                {
                    MarkDirty();
                }
                else if (eventType == typeof(Spawn3DSelected))
                {
                    // Selecting a light or a light group tints every material of it or of its
                    // children with a fixed colour; the unselect branch below sets them back to
                    // white.
                    ObjectGroup objgrp = spawn3D as ObjectGroup;
                    if(spawn3D is EmLight)
                    {
                        List<Material> emlightMats = spawn3D.GetAllMaterials();
                        for (int index = 0; index < emlightMats.Count; ++index)
                        {
                            emlightMats[index].color = new Color32(255, 255, 71, 255);
                        }
                    }
                    else if (null != objgrp && objgrp.IsHSLightObjectGroup())
                    {
                        List<Spawn3D> lights = objgrp.Children;
                        for (int i = 0; i < lights.Count; ++i)
                        {
                            List<Material> mats = lights[i].GetAllMaterials();
                            for (int j = 0; j < mats.Count; ++j)
                            {
                                mats[j].color = new Color32(255, 255, 71, 255);
                            }
                        }
                    }
                }
                else if (eventType == typeof(Spawn3DUnselected))
                {
                    ObjectGroup objgrp = spawn3D as ObjectGroup;
                    if(spawn3D is EmLight)
                    {
                        List<Material> emlightMats = spawn3D.GetAllMaterials();
                        for (int index = 0; index < emlightMats.Count; ++index)
                        {
                            emlightMats[index].color = new Color32(255, 255, 255, 255);
                        }
                    }
                    else if (null != objgrp && objgrp.IsHSLightObjectGroup())
                    {
                        List<Spawn3D> lights = objgrp.Children;
                        for (int i = 0; i < lights.Count; ++i)
                        {
                            List<Material> mats = lights[i].GetAllMaterials();
                            for (int j = 0; j < mats.Count; ++j)
                            {
                                mats[j].color = new Color32(255, 255, 255, 255);
                            }
                        }
                    }
                }
            }
        }

        protected bool IsIgnoredTypeOnNotify(Type objType)
        {
            return (objType == typeof(SkirtingLine));
        }

        private bool IsAttach2GroupNotify(Type msgType, Spawn3D obj3D)
        {
            // Attaching to or detaching from the shared template instance does not count as a
            // group change, so those events are ignored.
            return (msgType == typeof(Obj3DAttach2Group)) && (obj3D.GetAttached() != ObjectGroupTemplate.Instance);
        }
        
        private bool IsDetachFromGroupNotify(Type msgType, Spawn3D obj3D)
        {
            return (msgType == typeof(Obj3DDetachFromGroup)) && (obj3D.GetAttached() != ObjectGroupTemplate.Instance);
        }

        private bool IsLightInstantiateNotify(Type msgType, Spawn3D obj3D)
        {
            return (msgType == typeof(Spawn3DInstantiate)) && (obj3D is EmLight);
        }
        #endregion

        // 外部工具系统用到
        private void InitOutDoorType(string type)
        {
            // Matches the enum names that SerializeOut writes with ToString; an unknown or empty
            // string leaves the type unchanged.
            if (type == "Day")
            {
                m_HouseInfo.m_OutDoorData.Type = OutDoorType.Day;
            }
            else if (type == "Night")
            {
                m_HouseInfo.m_OutDoorData.Type = OutDoorType.Night;
            }

            else if (type == "Hide")
            {
                m_HouseInfo.m_OutDoorData.Type = OutDoorType.Hide;
            }
            
        }
        //替换模型回调
        public void OnFinishReplaceModel()
        {
            Debug.Log("OnFinishReplaceModel");
            // Ends replacement mode, restores the identity fields from TempHouseInfo, then moves
            // the staged objects; TempHouseInfo and TempRectBound must be set before this runs.
            IsReplaceHouseModel = false;

            HouseInfos.m_strFileAuthor = TempHouseInfo.m_strFileAuthor;
            HouseInfos.m_strFileGuid = TempHouseInfo.m_strFileGuid;
            HouseInfos.m_strFromGuid = TempHouseInfo.m_strFromGuid;
            HouseInfos.m_strHouseAuthor = TempHouseInfo.m_strHouseAuthor;
            HouseInfos.m_strHouseGuid = TempHouseInfo.m_strHouseGuid;

            Rect dst = GetCurrentFloor().GetBound();

            // Moves the kept objects from the old bounds to sit just right of the new floor
            // bounds. The x shift is centre difference plus half of both widths. Example: an old
            // centre of (10,0) width 4 and a new centre of (0,0) width 6 give (-10,0) + (5,0) =
            // (-5,0), and 0.1 is added on x below.
            Vector2 offset1 = dst.center - TempRectBound.center;
            Vector2 extandShifting = dst.center + Vector2.right * (dst.width + TempRectBound.width) * 0.5f;
            Vector2 offset2 = extandShifting - dst.center;


            Vector3 offset = CGMath.Vector2ToVector3(offset1 + offset2, 0);


            // Passes true for IsNotify and an extra 0.1 on x to every staged object.
            UpdateOwner(offset, true,0.1f);
        }
        
        [Console]
        public static void isreplace()
        {
            // Console command that logs the replacement flag, the room counts and the identity
            // fields of the current house info.
            Debug.Log("IsReplaceHouseModel== " + TSingleton<House>.Instance().IsReplaceHouseModel);
            Debug.Log("m_nBathRoomCount " + TSingleton<House>.Instance().HouseInfos.m_nBathRoomCount);
            Debug.Log("m_nHallCount " + TSingleton<House>.Instance().HouseInfos.m_nHallCount);
            Debug.Log("m_nRoomCount " + TSingleton<House>.Instance().HouseInfos.m_nRoomCount);
            Debug.Log("m_strFileAuthor " + TSingleton<House>.Instance().HouseInfos.m_strFileAuthor);
            Debug.Log("m_strFileGuid " + TSingleton<House>.Instance().HouseInfos.m_strFileGuid);
            Debug.Log("m_strFromGuid " + TSingleton<House>.Instance().HouseInfos.m_strFromGuid);
            Debug.Log("m_strHouseAuthor " + TSingleton<House>.Instance().HouseInfos.m_strHouseAuthor);
            Debug.Log("m_strHouseGuid " + TSingleton<House>.Instance().HouseInfos.m_strHouseGuid);
            Debug.Log("m_strInitHouseGuid " + TSingleton<House>.Instance().HouseInfos.m_strInitHouseGuid);
            Debug.Log("m_strInitPlanGuid " + TSingleton<House>.Instance().HouseInfos.m_strInitPlanGuid);
            Debug.Log("m_houseType " + TSingleton<House>.Instance().HouseInfos.m_eHouseType);
            Debug.Log("m_str3DGuid " + TSingleton<House>.Instance().m_str3DGuid);
        }


        #region 测试代码
        [Console]
        private static void LogStuff()
        {
            // Console command that writes per-floor counts to stuff.txt in the working directory,
            // replacing any earlier file.
            using (FileStream fs = new FileStream("stuff.txt", FileMode.Create))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine("House name: " + TSingleton<House>.Instance().m_HouseInfo.m_strName);
                    sw.WriteLine("Floor count: " + TSingleton<House>.Instance().m_Floors.Count);

                    for (int i = 0; i < TSingleton<House>.Instance().m_Floors.Count; i++)
                    {
                        Floor floor = TSingleton<House>.Instance().m_Floors[i];
                        sw.WriteLine("----floor " + i + " : " + floor.GetName() + " information----");
                        sw.WriteLine("furniture count: " + floor.GetFurnitures().Count);
                        sw.WriteLine("light count: " + floor.GetAllLights(true).Count);
                        sw.WriteLine("windoor count: " + floor.GetWinDoors().Count);
                        sw.WriteLine("wall hole count: " + floor.GetWallHoles().Count);
                        sw.WriteLine("pillar count: " + floor.GetPillars().Count);
                        sw.WriteLine("flue count: " + floor.GetFlues().Count);
                        sw.WriteLine("rail count: " + floor.GetRails().Count);
                        sw.WriteLine("room count: " + floor.GetRoomsCount());
                    }
                }
            }
        }
        [Console]
        public static void PrintRoomInfo()
        {
            // Console command that logs furniture, group and wall counts for each room on the
            // current floor.
            List<Room> rooms = TSingleton<House>.Instance().GetCurrentFloor().GetRooms();
            for(int i = 0;i < rooms.Count;i++)
            {
                Debug.Log("-----------------------Room" + i + "-----------------------");
                List<Furniture> furs = rooms[i].GetRoomFurnitures();
                Debug.Log("Furs  count =" + furs.Count);
                List<ObjectGroup> objs = rooms[i].GetRoomObjGroups();
                Debug.Log("ObjGrps  count =" + objs.Count);
                List<Wall> roomwall = rooms[i].GetWalls();
                Debug.Log("Wall  count =" + roomwall.Count);
            }
        }

        [Console]
        private static void LogPrint()
        {
            // Console command that logs the same counts as LogStuff, plus the staged object
            // counts, to the log instead of a file.
            Debug.Log("House name: " + TSingleton<House>.Instance().m_HouseInfo.m_strName);
            Debug.Log("outer furniture count: " + TSingleton<House>.Instance().m_OuterTempFurnitures.Count);
            Debug.Log("outer objgroup count: " + TSingleton<House>.Instance().m_OuterTempObjGroups.Count);
            Debug.Log("Floor count: " + TSingleton<House>.Instance().m_Floors.Count);

            for (int i = 0; i < TSingleton<House>.Instance().m_Floors.Count; i++)
            {
                Floor floor = TSingleton<House>.Instance().m_Floors[i];
                Debug.Log("----floor " + i + " : " + floor.GetName() + " information----");
                Debug.Log("furniture count: " + floor.GetFurnitures().Count);
                Debug.Log("objgroup count: " + floor.GetAllObjGroups().Count);
                Debug.Log("light count: " + floor.GetAllLights(true).Count);
                Debug.Log("windoor count: " + floor.GetWinDoors().Count);
                Debug.Log("wall hole count: " + floor.GetWallHoles().Count);
                Debug.Log("pillar count: " + floor.GetPillars().Count);
                Debug.Log("flue count: " + floor.GetFlues().Count);
                Debug.Log("rail count: " + floor.GetRails().Count);
                Debug.Log("room count: " + floor.GetRoomsCount());
            }
        }

        #endregion

        #region Show Model

        /// <summary>
        /// 渲染时是否显示全部楼层
        /// </summary>
        public bool ForceShowAllFloor { get; set; } = false;

        // 只显示当前房间
        public Room CurrentOnlyShowRoom { get; set; } = null;

        // function -----------------------------------------------------------
        // 判断是否处于总览态
        private bool IsInOverlookState()
        {
            // Five state types count as the overview state; any other current state does not.
            var curState = TSingleton<StateManager>.Instance().GetCurState();
            return curState is States.OverlookState ||
                             curState is States.Render_OverlookState ||
                             curState is States.LightsEditOverlookState ||
                             curState is States.DropCeilingPreviewOverLookState ||
                             curState is States.WallFaceToolEnterState;
        }

        // 只显示指定楼层
        public void OnlyShowFloor(Floor destFloor)
        {
            // Hides every floor except the target and hides the target's ceiling pieces. Every
            // wall-cover top is hidden, and wall-cover bottoms are shown only on the target. Any
            // single-room view ends afterwards.
            for (int i = 0; i < m_Floors.Count; i++)
            {
                var floor = m_Floors[i];
                bool bVisiable = floor == destFloor;
                SetFloorVisiable(floor, bVisiable);

                if (bVisiable)
                {
                    //显示当前楼层时，需要隐藏该楼层的顶部墙面
                    //如果是当前楼层上有房间时隐藏顶部墙面，就不会显示到当前楼层的墙面了。
                    ShowFloorCeiling(floor, false);
                }
                //隐藏所有楼层上壁柜顶部，再根据当前是否为总览模式显示
                ShowFloorWallCover(floor, BrushFlag.WallCoverTop, false);
                ShowFloorWallCover(floor, BrushFlag.WallCoverBottom, bVisiable);
            }
            IsShowAllFloor = false;

            OnExitOnlyShowRoom();
        }

        // 显示所有楼层
        public void ShowAllFloor()
        {
            // 判断是否处于总览态
            bool bIsInOverlookState = IsInOverlookState();

            // Shows every floor and all wall-cover bottoms. In the overview state the top floor
            // alone has its ceiling pieces and wall-cover top hidden; otherwise every wall-cover
            // top is shown and ceilings are left as they were.
            for (int i = 0; i < m_Floors.Count; i++)
            {
                var floor = m_Floors[i];
                SetFloorVisiable(m_Floors[i], true);

                // 处理总览态时是否显示地板，其余楼层执行如下处理 --> 只显示地板
                bool bIsNotTop = bIsInOverlookState && i == m_Floors.Count - 1;

                // 处理所有楼层的天花
                if (bIsNotTop)
                {
                    ShowFloorCeiling(floor, false);
                }
                // 处理所有楼层上的map顶部
                ShowFloorWallCover(floor, BrushFlag.WallCoverTop, !bIsNotTop);
                ShowFloorWallCover(floor, BrushFlag.WallCoverBottom, true);
            }

            IsShowAllFloor = true;

            OnExitOnlyShowRoom();
        }

        private void OnlyShowRoom(Room targetRoom)
        {
            // Hides other floors and all wall covers. On the room's floor it hides floor and
            // ceiling meshes not owned by the room, walls outside the room with their rails,
            // windows and doors, other rooms' tiles, skirting and ceiling lines, pillars and flues
            // outside it, and furniture and groups owned elsewhere; then the room's outer walls
            // turn transparent.
            CurrentOnlyShowRoom = targetRoom;

            Floor floor = targetRoom.GetOwner<Floor>();
            List<Room> rooms = floor.GetRooms();

            //Hide Floors and their Walls
            for (int i = 0; i < m_Floors.Count; i++)
            {
                var f = m_Floors[i];

                if (f != floor)
                {
                    SetFloorVisiable(f, false);
                }
                ShowFloorWallCover(f, BrushFlag.WallCoverTop, false);
                ShowFloorWallCover(f, BrushFlag.WallCoverBottom, false);
            }

            //Hide Floors
            HideOtherModelObj(ModelType.HouseBsp_FloorCeiling, targetRoom);

            //Hide OtherRoom Walls
            List<Wall> tarWallList = targetRoom.GetWalls();
            List<Wall> walls = floor.GetWalls();
            List<WinDoorBase> windoors = floor.GetWinDoors();
            List<Rail> rails = floor.GetRails();
            for (int j = 0; j < walls.Count; j++)
            {
                var wall = walls[j];
                //墙不在选中的房间中都隐藏
                if (!tarWallList.Contains(wall))
                {
                    ShowModelObjs(ModelType.HouseBsp_Wall, wall, false);

                    //窗户门 隐藏
                    for (int k = 0; k < rails.Count; k++)
                    {
                        if (rails[k].GetOwner<Wall>() == wall)
                        {
                            rails[k].ShowMe(false);
                        }
                    }

                    for (int k = 0; k < windoors.Count; k++)
                    {
                        Wall ownerWall = windoors[k].GetOwner<Wall>();
                        if (ownerWall == wall)
                        {
                            windoors[k].ShowMe(false);
                        }
                    }
                }
            }

            //Hide Other room's Tile Area
            for (int j = 0; j < rooms.Count; j++)
            {
                var curRoom = rooms[j];
                if (curRoom != targetRoom)
                {
                    var tiles = curRoom.GetAllTile();
                    for (int k = 0; k < tiles.Count; k++)
                    {
                        tiles[k].InnerArea.SetTileZoneVisiable(false);
                    }
                    var wallFaceGrps = curRoom.GetAllWallFaceAreas();
                    for (int k = 0; k < wallFaceGrps.Count; k++)
                    {
                        wallFaceGrps[k].SetTileZoneVisiable(false);
                    }
                    var skirtingLines = curRoom.GetSkirtingLines();
                    for (int k = 0; k < skirtingLines.Count; k++)
                    {
                        skirtingLines[k].ShowMe(false);
                    }
                    var ceilLine = curRoom.GetCeilingLine();
                    if(ceilLine != null)
                    {
                        ceilLine.ShowMe(false);
                    }
                }
            }

            List<Pillar> pillars = floor.GetPillars();
            for (int i = 0; i < pillars.Count; i++)
            {
                if (!targetRoom.IsPointInRoom(pillars[i].Get2DPos()))
                {
                    pillars[i].ShowMe(false);
                }
            }

            var flueModel = ModelFactory.GetModel(ModelType.HouseBsp_Flue);
            List<Flue> flues = floor.GetFlues();
            for (int i = 0; i < flues.Count; i++)
            {
                if (!targetRoom.IsPointInRoom(flues[i].Get2DPos()))
                {
                    // While the flue model is still building, the hide is deferred to its
                    // mesh-create callback.
                    if (!flueModel.isToBuild)
                    {
                        flueModel.SetMeshObjectsActive(flues[i], false);
                    }
                    else
                    {
                        // Copied into a local because the for-loop variable is shared across
                        // iterations; without the copy, every deferred callback would read the
                        // same final index.
                        var flue = flues[i];
                        flueModel.AddOnMeshCreate(() =>
                        {
                            flueModel.SetMeshObjectsActive(flue, false);
                        });
                    }
                }
            }

            //Stair Model
            int prevStairCount = GetPreALLStairCount(floor);
            // Stair models are found by this floor's offset plus the local index, as numbered in
            // Create. Stairs whose position lies inside the room have their handrail, model and,
            // for stele spirals, column hidden.
            List<StairBase> stairs = floor.GetStairBases();
            for (int i = 0; i < stairs.Count; i++)
            {
                if (targetRoom.IsPointInRoom(stairs[i].Get2DPos()))
                {
                    var strStairHandrail = stairs[i].Handrail;
                    //隐藏楼梯的Handrail模型
                    if (strStairHandrail != null)
                    {
                        strStairHandrail.SetActive(false);
                    }

                    //隐藏楼梯的模型
                    ShowModelObjs(ModelType.StairBsp + (i + prevStairCount), stairs[i], false);

                    //STPHandrail 模型依附于 StairSpiralHandrail，不需要再次显式隐藏
                    if (stairs[i] is SteleSpiStair)
                    {
                        //隐藏楼梯的内柱模型
                        ShowModelObjs(ModelType.SpiralColumn + (i + prevStairCount), stairs[i], false);
                    }
                }
            }


            //Hide  Furniture
            List<Furniture> furList = floor.GetFurnitures();
            for (int i = 0; i < furList.Count; i++)
            {
                var fur = furList[i];

                //家具【不在该房间的】，都应该设置为隐藏状态
                Room ownerRoom = fur.GetOwner<Room>();
                // Furniture with no owner room is hidden too, because null never equals the target
                // room.
                if (ownerRoom != targetRoom)
                {
                    fur.ShowMe(false);
                }
            }

            List<ObjectGroup> objGroupList = floor.GetAllObjGroups();
            for (int i = 0; i < objGroupList.Count; ++i)
            {
                if (objGroupList[i].GetOwner<Room>() != targetRoom)
                {
                    objGroupList[i].ShowMe(false);
                }
            }

            // Recorded in CurrentOnlyShowRoom above, so OnExitOnlyShowRoom can later undo this
            // transparency.
            UpdateRoomOuterWallTransparency(targetRoom, true);
        }

        private void OnExitOnlyShowRoom()
        {
            // Only the transparency is undone here. ShowAllFloor and OnlyShowFloor call this after
            // they have reset visibility themselves.
            if (null != CurrentOnlyShowRoom)
            {
                UpdateRoomOuterWallTransparency(CurrentOnlyShowRoom, false);
                CurrentOnlyShowRoom = null;
            }
        }

        private void UpdateRoomOuterWallTransparency(Room room, bool bTransparency)
        {
            Model outerWallModel = ModelFactory.GetModel(ModelType.HouseBsp_Wall);
            List<Wall> wallList = room.GetWalls();
            for (int i = 0; i < wallList.Count; ++i)
            {
                Wall wall = wallList[i];
                // Picks this wall's polygons whose centre lies outside the room. Each lambda
                // captures its own wall, because the variable is declared inside the loop.
                Func<PolygonInfo, bool> polySelectFunc = (polyInfo) =>
                {
                    return
                            polyInfo.Flag == PolygonFlags.Wall &&
                            polyInfo.GetObjOwner() == wall &&
                            !room.IsPointInRoom(CGMath.Vector3ToVector2(polyInfo.GetCenterVertex()));
                };
                // Transparency swaps in the shared transparent material; resetting gives each
                // polygon the material of the wall face that matches its normal.
                if (bTransparency)
                {
                    outerWallModel.ChangeMaterial(
                        polySelectFunc,
                        DefaultProperty.TRANS_MATERIAL
                    );
                }
                else
                {
                    outerWallModel.ResetMaterial(
                        polySelectFunc,
                        (polyInfo) => wall.GetFaceInfo(polyInfo.GetCenterNormal()).m_Material.material
                    );
                }
            }
        }

        // 设置楼层是否可见 -- 主要包括 楼层上的windows、flue、wall、ceiling、luntai
        private void SetFloorVisiable(Floor floor, bool bVisiable)
        {
            // 设置楼层上的家具是否可见
            SetFloorObject3DVisiable(floor, bVisiable);

            // 操作墙面和柱子造型
            ShowModelObjs(ModelType.HouseBsp_Wall, floor, bVisiable);
            ShowModelObjs(ModelType.HouseBsp_Flue, floor, bVisiable);
            // 操作楼板和吊顶
            ShowModelObjs(ModelType.HouseBsp_FloorCeiling, floor, bVisiable);

            // Stair models use the global index: this floor's offset from GetPreALLStairCount plus
            // the local index.
            int prevStairCount = GetPreALLStairCount(floor);
            List<StairBase> stairs = floor.GetStairBases();
            for (int i = 0; i < stairs.Count; i++)
            {
                ShowModelObjs(ModelType.StairBsp + (i + prevStairCount), floor, bVisiable);

                //Stele螺旋楼梯除了内柱是动态生成，其他模型都是合并在statir bsp
                //所以此处处理内柱的模型显示
                if (stairs[i] is SteleSpiStair)
                {
                    ShowModelObjs(ModelType.SpiralColumn + (i + prevStairCount), floor, bVisiable);
                }
            }

            // Tile zones on floor areas and on wall-face groups follow the floor's visibility.
            List<Area> areaList = floor.GetAllFloorAreas();
            for (int i = 0; i < areaList.Count; i++)
            {
                areaList[i].SetTileZoneVisiable(bVisiable);
            }

            var wallFaceGroups = floor.GetAllWallFaceAreas();
            for (int i = 0; i < wallFaceGroups.Count; ++i)
            {
                wallFaceGroups[i].SetTileZoneVisiable(bVisiable);
            }
        }

        // 操作 [某楼层 | 某房间] 模型集
        public void ShowModelObjs(string modelName, LogicObject ownerObj, bool bVisiable)
        {
            // Does nothing for an unknown model name. Meshes whose logic object has ownerObj as an
            // owner are toggled; while the model is still building, the change waits for its
            // mesh-create callback so it applies to the finished meshes.
            if (ModelFactory.HasModel(modelName))
            {
                Model model = ModelFactory.GetModel(modelName);
                Action callback = () =>
                    {
                        var meshList = model.GetOwnerLogicObjects();
                        for (int k = 0; k < meshList.Count; k++)
                        {
                            var obj = meshList[k];
                            if (obj.HasOwner(ownerObj))
                            {
                                model.SetMeshObjectsActive(obj, bVisiable);
                            }
                        }
                    };

                // 模型是否生成完毕
                if (model.isToBuild)
                {
                    model.AddOnMeshCreate(callback);
                }
                else 
                {
                    // 执行回调 直接结束
                    callback();
                }
            }
        }

        private void HideOtherModelObj(string modelName, LogicObject targetObj)
        {
            if (ModelFactory.HasModel(modelName))
            {
                Model model = ModelFactory.GetModel(modelName);
                Action callback = () =>
                  {
                      var meshList = model.GetOwnerLogicObjects();
                      for (int k = 0; k < meshList.Count; k++)
                      {
                          var subObj = meshList[k];
                          // Hides every mesh that is neither the target nor owned by it; this
                          // method never shows anything.
                          if (subObj != targetObj && !subObj.HasOwner(targetObj))
                          {
                              model.SetMeshObjectsActive(subObj, false);
                          }
                      }
                  };

                // 模型是否生成完毕
                if (model.isToBuild)
                {
                    model.AddOnMeshCreate(callback);
                }
                else
                {
                    // 执行回调 直接结束
                    callback();
                }
            }
        }
        

        public void ShowFloorCeiling(Floor floor, bool bVisible)
        {
            Model spawnmodel = ModelFactory.GetModel(ModelType.HouseBsp_FloorCeiling);
            // Same deferral as ShowModelObjs: applied now if the model is built, otherwise queued
            // for its mesh-create callback.
            if (!spawnmodel.isToBuild)
            {
                ShowFloorCeilingPure(floor, bVisible);
            }
            else
            {
                spawnmodel.AddOnMeshCreate(() =>
                {
                    ShowFloorCeilingPure(floor, bVisible);
                });
            }
        }

        private void ShowFloorCeilingPure(Floor floor, bool bVisible)
        {
            // Toggles only three polygon kinds of this floor in the shared floor and ceiling
            // model.
            Model spawnmodel = ModelFactory.GetModel(ModelType.HouseBsp_FloorCeiling);

            //吊顶
            spawnmodel.SetMeshObjectsActive(floor, PolygonFlags.OuterCeiling, bVisible);

            //天花板侧边面
            spawnmodel.SetMeshObjectsActive(floor, PolygonFlags.Ceiling_Side, bVisible);

            //吊顶外侧
            spawnmodel.SetMeshObjectsActive(floor, PolygonFlags.SC_OutCeiling, bVisible);
        }

        // 卡片需求：设置是否显示半墙
        public void ShowHalfWall(bool bShow)
        {
            // Showing adds one subtractive brush per floor to the wall model; hiding destroys
            // brushes by the name "HalfWall". Outer walls are made transparent in both cases.
            var wallBspModel = ModelFactory.GetModel(ModelType.HouseBsp_Wall);
            // 展示半墙
            if (true == bShow)
            {
                var lstBrushData = CreateHalfWallBrushData();
                // 加入到model中
                for (int i = 0; i < lstBrushData.Count; ++i)
                {
                    ModelFactory.AddHouseBrush(wallBspModel, lstBrushData[i], new PFHalfWallSetter(), false);
                }
            }
            // 关闭半墙
            else
            {
                // 销毁brushMesh
                ModelFactory.DestroyBrush(wallBspModel, "HalfWall");
            }
            UpdateOuterWallTransparency(true);
        }

        private List<BrushData> CreateHalfWallBrushData()
        {
            // 获取数据
            List<Floor> floor = GetFloors();
            List<BrushData> lstWallHalfData = new List<BrushData>();
            // 遍历所有的楼层
            for (int i = 0; i < floor.Count; ++i)
            {
                Floor floorInfo = floor[i];
                // Each floor gets a rectangle of its 2D bounds at start height plus half its
                // height, with a thickness of half the height. Example: start 0 and height 2.8
                // give a rectangle at 1.4 with thickness 1.4.
                float halfHeight = floorInfo.GetHeight() * 0.5f;

                BrushData halfWall = new BrushData();
                halfWall.name = "HalfWall";
                halfWall.m_eCsgMode = alteNex.selroRex.BrushType.CSG_SUBTRACTIVE;
                halfWall.m_Material = DefaultProperty.WALL_MATERIAL;
                halfWall.m_objOwner = floorInfo;
                halfWall.m_eFlag = BrushFlag.HalfWallHole;

                // 获取每层的边界
                Rect rect = floorInfo.GetBound();

                float height = floorInfo.GetStartHeight() + halfHeight;
                halfWall.m_FacePoints.Add(CGMath.Vector2ToVector3(rect.min, height));
                halfWall.m_FacePoints.Add(CGMath.Vector2ToVector3(new Vector2(rect.max.x, rect.min.y), height));
                halfWall.m_FacePoints.Add(CGMath.Vector2ToVector3(rect.max, height));
                halfWall.m_FacePoints.Add(CGMath.Vector2ToVector3(new Vector2(rect.min.x, rect.max.y), height));
                halfWall.m_fThickness = halfHeight;
                lstWallHalfData.Add(halfWall);
            }

            return lstWallHalfData;
        }

        public void ShowFloorWallCover(Floor floor, BrushFlag brushFlag, bool bShow)
        {
            // Toggles meshes of one brush flag on the given floor, deferred while the wall-cover
            // model is still building.
            Model wallCoverModel = ModelFactory.GetModel(ModelType.HouseBsp_WallCover);
            Action callback = () =>
              {
                  wallCoverModel.SetMeshObjectsActive(floor, brushFlag, bShow);
              };

            // 模型是否生成完毕
            if (wallCoverModel.isToBuild)
            {
                wallCoverModel.AddOnMeshCreate(callback);
            }
            else
            {
                // 执行回调 直接结束
                callback();
            }
        }

        //  所有楼层：control furniture visible 
        public void ShowFurnitures(bool bShow)
        {
            // Acts on every floor in the all-floor view, otherwise only on the current floor; the
            // group, drop-ceiling and ceiling helpers below follow the same rule.
            if (IsShowAllFloor)
            {
                for (int index = 0; index < m_Floors.Count; ++index)
                {
                    m_Floors[index].ShowFurnituresExcludeCeiling(bShow);
                }
            }
            else
            {
                GetCurrentFloor().ShowFurnituresExcludeCeiling(bShow);
            }
        }

        public void ShowObjGroup(bool bShow)
        {
            if (IsShowAllFloor)
            {
                for (int index = 0; index < m_Floors.Count; ++index)
                {
                    m_Floors[index].ShowObjGroups(bShow);
                }
            }
            else
            {
                GetCurrentFloor().ShowObjGroups(bShow);
            }
        }

        // control drop ceilling
        public void ShowDropCellingFurnitures(bool bShow)
        {
            if (IsShowAllFloor)
            {
                for (int index = 0; index < m_Floors.Count; ++index)
                {
                    m_Floors[index].ShowDropCeiling(bShow);
                }
            }
            else
            {
                GetCurrentFloor().ShowDropCeiling(bShow);
            }
        }

        // control ceillings
        public void ShowCeilingFurnitures(bool bShow)
        {
            if (IsShowAllFloor)
            {
                for (int index = 0; index < m_Floors.Count; ++index)
                {
                    m_Floors[index].ShowCeiling(bShow);
                }
            }
            else
            {
                GetCurrentFloor().ShowCeiling(bShow);
            }
        }

        private void SetFloorObject3DVisiable(Floor floor, bool bVisiable)
        {
            // Objects first, then lights; the wall, flue, floor and stair meshes are handled by
            // the caller, SetFloorVisiable.
            HideOrShowFurnitures(floor, bVisiable);
            HideOrShowSkirtingLine(floor, bVisiable);
            HideOrShowCeilingLine(floor, bVisiable);
            HideOrShowWinDoors(floor, bVisiable);
            HideOrShowPillars(floor, bVisiable);
            HideOrShowRails(floor, bVisiable);
            HideOrShowStairHandrails(floor, bVisiable);
            // 操作灯光、组上面的灯光
            HideOrShowLights(floor, bVisiable);
        }

        // 操作楼层内的家具
        private void HideOrShowFurnitures(Floor floor, bool isShow)
        {
            // Hiding hides every furniture. Showing reapplies the remembered toggles for
            // furniture, drop ceiling and ceiling instead of forcing everything visible.
            if (!isShow)
            {
                List<Furniture> furList = floor.GetFurnitures();
                for (int i = 0; i < furList.Count; i++)
                {
                    var fur = furList[i];
                    fur.ShowMe(false);
                }
            }
            else
            {
                // Reached only when the floor is being shown, so the user's saved toggles decide
                // what actually appears.
                floor.ShowFurnituresExcludeCeiling(IsShowFurniture);
                floor.ShowDropCeiling(IsShowDropCeiling);
                floor.ShowCeiling(IsShowCeiling);
            }

            List<ObjectGroup> objectGroups = floor.GetAllObjGroups();
            for (int i = 0; i < objectGroups.Count; ++i)
            {
                objectGroups[i].ShowMe(isShow);
            }

        }

        private void HideOrShowSkirtingLine(Floor floor, bool isShow)
        {
            List<SkirtingLine> skirtingLineList = floor.GetAllSkirtingLine();
            for (int i = 0; i < skirtingLineList.Count; i++)
            {
                var skirtingLine = skirtingLineList[i];
                skirtingLine.ShowMe(isShow);
            }
        }

        private void HideOrShowCeilingLine(Floor floor, bool isShow)
        {
            List<CeilingLine> ceilingLineList = floor.GetAllCeilingLine();
            for (int i = 0; i < ceilingLineList.Count; i++)
            {
                var ceilingLine = ceilingLineList[i];
                ceilingLine.ShowMe(isShow);
            }
        }

        private void HideOrShowWinDoors(Floor floor, bool isShow)
        {
            List<WinDoorBase> winDoorList = floor.GetWinDoors();
            for (int i = 0; i < winDoorList.Count; i++)
            {
                var winDoor = winDoorList[i];
                winDoor.ShowMe(isShow);
            }
        }

        // control indoor pillars visible
        private void HideOrShowPillars(Floor floor, bool isShow)
        {
            List<Pillar> plist = floor.GetPillars();
            for (int i = 0; i < plist.Count; i++)
            {
                plist[i].ShowMe(isShow);
            }
        }

        // control rail visible
        private void HideOrShowRails(Floor floor, bool isShow)
        {
            List<Rail> rails = floor.GetRails();
            for (int i = 0; i < rails.Count; i++)
            {
                rails[i].ShowMe(isShow);
            }
        }

        // control stair handrail visible 
        private void HideOrShowStairHandrails(Floor floor, bool isShow)
        {
            List<StairBase> stairList = floor.GetStairBases();
            for (int i = 0; i < stairList.Count; i++)
            {
                var stairHandrail = stairList[i].Handrail;
                if (stairHandrail != null)
                {
                    stairHandrail.SetActive(isShow);
                }
            }
        }

        // control light visible
        private void HideOrShowLights(Floor floor, bool isShow)
        {
            // Passes true for bIgnoreVisible, the same flag value that the console dumps use when
            // counting a floor's lights.
            List<EmLight> allLights = floor.GetAllLights(true);
            for (int i = 0; i < allLights.Count; i++)
            {
                allLights[i].ShowMe(isShow);
            }
        }

        public void HideFaceSkirtingLine(Camera camera)
        {
            // Picks skirting lines from the single shown room, else from all floors or the current
            // floor, matching the current view mode; a null camera does nothing.
            if (null == camera)
            {
                return;
            }

            List<SkirtingLine> lines = new List<SkirtingLine>();
            if (null != CurrentOnlyShowRoom)
            {
                lines = CurrentOnlyShowRoom.GetSkirtingLines();
            }
            else if (IsShowAllFloor)
            {
                List<Floor> floors = TSingleton<House>.Instance().GetFloors();
                for (int i = 0; i < floors.Count; ++i)
                {
                    lines.AddRange(floors[i].GetAllSkirtingLine());
                }
            }
            else
            {
                lines = TSingleton<House>.Instance().GetCurrentFloor().GetAllSkirtingLine();
            }
            Vector3 dir = camera.transform.forward;
            for (int i = 0; i < lines.Count; ++i)
            {
                SkirtingLine line = lines[i];
                // A line is hidden when its forward axis lies within 60 degrees of the camera's
                // forward, because the dot with the reversed axis is then below -0.5. Example:
                // facing the same way gives -1 and hides it; perpendicular gives 0, so a hidden
                // line is shown again.
                if (Vector3.Dot(-line.GetTransform().forward, dir) < -0.5f)
                {
                    line.ShowMe(false);
                }
                else if (!line.GetRoot().activeInHierarchy)
                {
                    line.ShowMe(true);
                }
            }
        }

        public void UpdateOuterWallTransparency(bool bTransparent)
        {
            Model outerWallModel = ModelFactory.GetModel(ModelType.HouseBsp_Wall);
            // 控制半墙 或者 全屏
            if (false == outerWallModel.isToBuild)
            {
                UpdateOuterWallTransparencyPure(bTransparent);
            }
            else
            {
                outerWallModel.AddOnMeshCreate(() =>
                {
                    UpdateOuterWallTransparencyPure(bTransparent);
                });
            }
        }

        private void UpdateOuterWallTransparencyPure(bool bTransparent)
        {
            Model outerWallModel = ModelFactory.GetModel(ModelType.HouseBsp_Wall);
            // Transparency also disables the outer walls' colliders, so raycasts no longer hit
            // them; resetting restores both the material and the colliders.
            if (bTransparent)
            {
                Material transparencyMaterial = DefaultProperty.TRANS_MATERIAL;
                outerWallModel.ChangeMaterial(PolygonFlags.OuterWall, transparencyMaterial);
                outerWallModel.SetMeshObjectsColliderEnable(PolygonFlags.OuterWall, false);
            }
            else
            {
                outerWallModel.ResetMaterial(PolygonFlags.OuterWall);
                outerWallModel.SetMeshObjectsColliderEnable(PolygonFlags.OuterWall, true);
            }
        }

        [Console]
        private static void OnlyShowRoom()
        {
            // Console test: shows only the first room of the current floor, then reframes the
            // camera for the current state. It throws if that floor has no rooms.
            var room = TSingleton<House>.Instance().GetCurrentFloor().GetRooms()[0];
            TSingleton<House>.Instance().OnlyShowRoom(room);

            var state = TSingleton<StateManager>.Instance().GetCurState();
            if (state is States.OverlookState)
            {
                (state as States.OverlookState).LookOneFloor();
            }
            else if (state is States.TopViewState)
            {
                States.TopViewState.InitCameraPos();
            }
        }

        #endregion
    }
}
