/*
 * Lets the user choose a render scope (the whole house or rooms clicked on a top-down camera
 * image) and sends the page an EC_SetModelList list of furniture models counted by resource guid.
 * The page calls back into OnClickExport, GetExportTaskState and GotoHrayRender. An export runs
 * DoRenderAsync, which collects the scene file and then RenderSubmit, which uploads it with area,
 * name and options. It reports the task guid to the page or shows an error. m_ExportType,
 * m_SelectedRooms and ModelInfos are shared by every path and reset to whole-house mode when the
 * house file guid changes.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Core;
using MinoLix.WebPage;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using ZenFulcrum.EmbeddedBrowser;
using MinoLix.Game.State;
using MinoLix.Game.AreaOpe;
using MinoLix.Game.States;
using MinoLix.Impl;
using MinoLix.Exporter;
using MinoLix.Network;
using MinoLix.Utility;
using MinoLix.Tool;
using LitJson;
using MinoLix.UIMgr;

namespace MinoLix.Edit3D
{
    //场景数据
    public class Export3DmaxWebView : WebView
    {
        public override string WebName
        {
            get
            {
                return "home_scene_url";
            }
        }

        //渲染一个全屋/指定厅室（房间数据）
        [SerializeField]
        private GameObject m_CloseBtn;//关闭按钮
        [SerializeField]
        private RawImage screenTexturImage;
        [SerializeField]
        private Toggle m_ToggleAllRoom;
        [SerializeField]
        private Toggle m_ToggleArea;
        [SerializeField]
        private Text m_TextAreaNames;
        [SerializeField]
        private GameObject m_MaskPanel = null;//渲染中蒙版
        /// <summary>
        /// Overlay colour for picked rooms in DrawRooms: RGB 0,122,204 with alpha 200 of 255, so
        /// the camera image stays partly visible underneath.
        /// </summary>
        private Color m_colRoomSelected = new Color32(0, 122, 204, 200);

        /// <summary>
        /// Rooms picked in AREA mode. Clicks toggle entries and compare them by GetName. The list
        /// is cleared on switching to whole-house mode and pruned of deleted or foreign rooms on
        /// each show.
        /// </summary>
        private List<Room> m_SelectedRooms = new List<Room>();
        private bool m_bExportLights = true;//vray模型渲染过程中是否有model灯光渲染
        /// <summary>
        /// Model guids chosen on the page, set by OnClickExport; the count of this list is one of
        /// the values submitted in RenderSubmit.
        /// </summary>
        private List<string> m_IncludeObj3DGUIDList = new List<string>();

        /// <summary>
        /// Keyed by resource guid, with one entry per distinct model and its instance count;
        /// rebuilt by GetAllFurniture or GetSelectRoomsModelInfo and serialized by CallRoomData.
        /// </summary>
        private Dictionary<string, ModelInfo> ModelInfos = new Dictionary<string, ModelInfo>();
        /// <summary>
        /// Set from the house top camera in InitCameraPos and deactivated in OnHide; while null,
        /// clicks never pick rooms.
        /// </summary>
        private Camera CurCamera = null;

        private enum EExportType
        {
            AllROOM,
            AREA,
            NULL
        }
        /// <summary>
        /// NULL marks that this house has not been set up yet; InitUI then applies the whole-house
        /// defaults and moves to AllROOM.
        /// </summary>
        private EExportType m_ExportType = EExportType.NULL;


        /// <summary>
        /// A value type, so updating a count means reading the dictionary entry, changing the copy
        /// and writing it back.
        /// </summary>
        private struct ModelInfo
        {
            public string guid;
            public string name;
            public int count;
        }

        /// <summary>
        /// Save period received from the page in OnClickExport and passed unchanged to the upload
        /// request.
        /// </summary>
        private int m_SaveDay;
        /// <summary>
        /// Metres per UI pixel of the camera image, computed on each click in OnLButtonDown and
        /// reused as the divisor in MeterToScreen.
        /// </summary>
        private float m_fPixelScale;

        /// <summary>
        /// Name submitted with the task: the whole-house label in AllROOM mode, otherwise the
        /// selected room names joined with "-".
        /// </summary>
        private string m_AreaName = "全屋";
        /// <summary>
        /// True while a render task is in progress; it drives the mask panel and survives hiding,
        /// so reopening the panel shows the mask again.
        /// </summary>
        private bool m_bExporting;
        /// <summary>
        /// Remembers which house the state belongs to, so OnShow can detect a different house being
        /// opened.
        /// </summary>
        private string m_CurrentHomeGuid = string.Empty;
        protected override void PostInit()
        {
            base.PostInit();
            UIEventListener.Get(m_CloseBtn).onClick = this.OnClickCloseBtn;
        }

        protected override void PreShow()
        {
            base.PreShow();
            MinoLix.Game.State.BaseState state = TSingleton<StateManager>.Instance().GetCurState();
            // Roam state is switched to overlook state asynchronously before showing; any other
            // state is left unchanged.
            if (state is MinoLix.Game.States.RoamState)
            {
                TSingleton<StateManager>.Instance().GotoStateAsync(typeof(MinoLix.Game.States.OverlookState), null);
            }
        }

        private void SetPanelWidthAndHeight(Vector2 size)
        {
            m_BrowserImgPanel.GetComponent<RectTransform>().sizeDelta = size;
        }

        protected override void OnShow()
        {
            string homeGuid = TSingleton<House>.Instance().GetHouseFileGuid();
            // A different house invalidates the previous mode, so InitUI re-runs its defaults,
            // which also clear the selection.
            if (m_CurrentHomeGuid != homeGuid)
            {
                m_CurrentHomeGuid = homeGuid;
                m_ExportType = EExportType.NULL;
            }

            List<MinoLix.Game.EmLight> lights = TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.GetCurrenterLightLogicGroup(MinoLix.Game.HouseManager.LightAppliedType.Applied3dMaxVary).HSLights;
            // has_vray_light is 1 when the applied 3ds Max light group holds at least one light,
            // else 0; for example, 3 lights give 1 and an empty group gives 0.
            int vrayLightNum = 0;
            if (lights.Count > 0)
            {
                vrayLightNum = 1;
            }
            m_pageInfo.CurrentUrl = m_pageInfo.Url + "&home_guid=" + m_CurrentHomeGuid+"&has_vray_light="+ vrayLightNum;

            // Pruned before InitUI so model counts and names only use rooms still on the current
            // floor.
            UpdateSelectRooms();
            InitUI();

            // Restores the mask if a task started in an earlier show is still marked as running.
            m_MaskPanel.SetActive(m_bExporting);
            base.OnShow();
        }

        protected override void OnHide()
        {
            base.OnHide();
            if (CurCamera != null)
            {
                CurCamera.gameObject.SetActive(false);
            }
        }

        private void UpdateSelectRooms()
        {
            List<Room> rooms = TSingleton<House>.Instance().GetCurrentFloor().GetRooms();
            // Walks backwards so removing an entry does not shift the items still to be checked.
            for (int i = m_SelectedRooms.Count - 1; i >= 0; --i)
            {
                if (m_SelectedRooms[i].IsDeleted() || (!rooms.Contains(m_SelectedRooms[i])))
                {
                    m_SelectedRooms.Remove(m_SelectedRooms[i]);
                }
            }
        }

        protected override void OnBrowserLoad(JSONNode obj)
        {
            base.OnBrowserLoad(obj);
            // Once the page is loaded, the panel is sized to the page and the current model list
            // is pushed to it.
            SetPanelWidthAndHeight(m_pageInfo.PageSize);
            CallRoomData();
        }

        private void InitUI()
        {
            InitCameraPos();
            //默认选中全屋渲染
            if (m_ExportType == EExportType.NULL)
            {
                m_ToggleAllRoom.isOn = true;
                m_ToggleAllRoom.enabled = false;
                m_ToggleArea.isOn = false;
                m_ToggleArea.enabled = true;
                m_ExportType = EExportType.AllROOM;
                m_SelectedRooms.Clear();
                UpdateTextAreaNames();
                GetAllFurniture();
                m_bExporting = false;
                m_MaskPanel.SetActive(m_bExporting);
            }
           
            m_ToggleAllRoom.onValueChanged.AddListener(OnSelectAllRoomToggleValueChange);
            m_ToggleArea.onValueChanged.AddListener(OnSelectAreaToggleValueChange);
            // Recounts models for the current mode on every show, then refreshes the names text.
            UpdateModelInfos();
            UpdateTextAreaNames();
        }

        private void UpdateTextAreaNames()
        {
            // For selected rooms A and B the text becomes "1、A\n2、B\n" and the name "A-B"; with no
            // rooms selected both stay empty.
            if (m_ExportType == EExportType.AllROOM)
            {
                m_TextAreaNames.text = "";
                m_AreaName = "全屋";
            }
            else
            {
                m_TextAreaNames.text = "";
                m_AreaName = "";
                for (int i = 0; i < m_SelectedRooms.Count; i++)
                {
                    string name = "" + (i + 1) + "、" + m_SelectedRooms[i].RoomName + "\n";
                    m_TextAreaNames.text += name;
                    m_AreaName += m_SelectedRooms[i].RoomName;
                    if (i < m_SelectedRooms.Count - 1)
                    {
                        m_AreaName += "-";
                    }
                }
            }
        }

        private void CallRoomData()
        {
            JsonData resData = new JsonData();
            // HaveArea is true in whole-house mode or when at least one room is picked. The
            // payload has the form {"HaveArea":bool,"fur":[{guid,name,count},...]}.
            if (m_ExportType == EExportType.AllROOM||m_SelectedRooms.Count>0)
            {
                resData["HaveArea"] = new JsonData(true);
            }
            else
            {
                resData["HaveArea"] = new JsonData(false);
            }
            JsonData jsObjFurniture = new JsonData();
            // Typed as an array up front so that "fur" is still an array when ModelInfos is empty.
            jsObjFurniture.SetJsonType(JsonType.Array);
            foreach (var pair in ModelInfos)
            {
                JsonData item = new JsonData();
                item["guid"] = pair.Value.guid;
                item["name"] = pair.Value.name;
                item["count"] = pair.Value.count;
                jsObjFurniture.Add(item);
            }
            resData["fur"] = jsObjFurniture;
            string display = resData.ToJson();
            CallFunction("EC_SetModelList",display);
        }
        
        private void InitCameraPos()
        {
            // Fits the orthographic view to the floor: the half-size is half the longer side of
            // the bounds (12×8 m gives 6). The camera keeps its height and moves to the bound
            // centre in x and z.
            CurCamera = TSingletonComponent<GlobalObjectHelper>.Instance().HouseTopCamera;
            if (CurCamera == null)
            {
                return;
            }
            CurCamera.gameObject.SetActive(true);
            Rect r = TSingleton<House>.Instance().GetCurrentFloor().GetBound();
           
            if (r.width <= r.height)
            {
                CurCamera.orthographicSize = r.height * 0.5f;
            }
            else
            {
                CurCamera.orthographicSize = r.width * 0.5f;
            }
            Vector3 v = CGMath.Vector2ToVector3(r.center, 0f);
            CurCamera.transform.position = new Vector3(v.x, CurCamera.transform.position.y, v.z);
        }

        private void OnSelectAllRoomToggleValueChange(bool isChanged)
        {
            // Acts only when turned on; turning a toggle off is done by the other handler.
            // Entering this mode clears the selection and recounts all furniture.
            if (m_ToggleAllRoom.isOn)
            {
                m_ToggleAllRoom.enabled = false;
                m_ToggleArea.isOn = false;
                m_ToggleArea.enabled = true;

                m_ExportType = EExportType.AllROOM;
                m_SelectedRooms.Clear();
                UpdateTextAreaNames();
                GetAllFurniture();
            }
        }

        private void OnSelectAreaToggleValueChange(bool isChanged)
        {
            // Entering area mode empties the model list and pushes it at once; models reappear
            // only after rooms are clicked.
            if (m_ToggleArea.isOn)
            {
                m_ToggleArea.enabled = false;
                m_ToggleAllRoom.isOn = false;
                m_ToggleAllRoom.enabled = true;

                m_ExportType = EExportType.AREA;
                UpdateTextAreaNames();
                ModelInfos.Clear();
                CallRoomData();
            }
        }

        //关闭3dmax窗口
        private void OnClickCloseBtn(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().ShowExport3DmaxView(false);
        }

        //从房间左键单击拾取当前要渲染的房间/或取消旋渲染的房间  return true:拾取到房间了
        public override bool OnLButtonDown(Vector3 pos)
        {
            // Picking only works in AREA mode with a top camera; past these checks the method
            // returns true whether or not a room was hit.
            if (m_ExportType == EExportType.AllROOM)
            {
                return false;
            }
            if (CurCamera == null)
            {
                return false;
            }
            Vector3[] corners = new Vector3[4];
            screenTexturImage.rectTransform.GetWorldCorners(corners);
            Rect r = TSingleton<House>.Instance().GetCurrentFloor().GetBound();
            Rect panelRect = screenTexturImage.rectTransform.rect;
            float pointInLayerXY_Z;
            //米 转像素比例
            if (r.width <= r.height)
            {
                pointInLayerXY_Z = r.height;
                m_fPixelScale = r.height / panelRect.height;
            }
            else
            {
                pointInLayerXY_Z = r.width;
                m_fPixelScale = r.width / panelRect.width;
            }
            // corners[1] is the image's top-left in world space, so relZ is negative below the top
            // edge. Using the 10×6 m floor centred at (0,0), a click 100 px right and 50 px down
            // maps to x = -5+2 = -3 and z = 5-1 = 4.
            float relX = m_fPixelScale * (Input.mousePosition.x - corners[1].x);
            float relZ = m_fPixelScale * (Input.mousePosition.y - corners[1].y);

            Vector3 v = CGMath.Vector2ToVector3(r.center, 0f);
            float pointInLayerXY_X = v.x - pointInLayerXY_Z / 2 + relX;
            float pointInLayerXY_Y = v.z + pointInLayerXY_Z / 2 + relZ;

            Floor floor = TSingleton<House>.Instance().GetCurrentFloor();
            // The ray starts at the top of the current floor (start height plus height) and
            // follows the top camera's forward direction.
            Vector3 pos2 = new Vector3(pointInLayerXY_X, floor.GetStartHeight() + floor.GetHeight(), pointInLayerXY_Y);

            Ray r2 = new Ray(pos2, CurCamera.transform.forward);
            bool isPickRoom = false;
            HitResult hr;
            // A hit becomes a room in three ways: a polygon tied to an Area goes through that
            // area's tile to its owning Room, a polygon tied to a Room is used directly, and a
            // custom mesh owned by an Area goes through its tile's owner.
            if (HitCheck.HSRaycast(r2, out hr, HitCheck.BSPCheckedLayers))
            {
                Room HitRoom = null;
                if (hr.HitPolygon != null)
                {
                    if (hr.HitPolygon.ObjRelated is Area)
                    {
                        Area currentArea = hr.HitPolygon.ObjRelated as Area;
                        TileArea currentTile = TSingleton<AreaOperation>.Instance().GetTile(currentArea);
                        if (currentTile != null)
                        {
                            HitRoom = currentTile.GetOwner<Room>();
                        }
                    }
                    else if (hr.HitPolygon.ObjRelated is Room)
                    {
                        HitRoom = (hr.HitPolygon.ObjRelated) as Room;
                    }
                }
                else if (hr.HitCustomMesh != null)
                {
                    if (hr.HitCustomMesh.Owner is Area)
                    {
                        var room = TSingleton<AreaOperation>.Instance().GetTile(hr.HitCustomMesh.Owner as Area);
                        if (room != null)
                        {
                            HitRoom = room.GetOwner<Room>();
                        }
                    }
                }
                if (HitRoom != null)
                {
                    isPickRoom = true;
                    // Toggles by room name: an unselected room is added, a selected one removed,
                    // so rooms sharing a name are treated as one.
                    int hit_index = m_SelectedRooms.FindIndex(room => room.GetName() == HitRoom.GetName());
                    if (hit_index == -1)
                    {
                        m_SelectedRooms.Add(HitRoom);
                    }
                    else
                    {
                        m_SelectedRooms.RemoveAt(hit_index);
                    }
                }
            }
            if (isPickRoom)
            {
                // Only a successful pick recounts models, pushes them to the page and refreshes
                // the names.
                GetSelectRoomsModelInfo();
                UpdateTextAreaNames();
            }
            return true;
        }

        private void UpdateModelInfos()
        {
            // In NULL mode nothing is recounted.
            if (m_ExportType == EExportType.AllROOM)
            {

                GetAllFurniture();
                return;
            }

            if (m_ExportType == EExportType.AREA)
            {
                GetSelectRoomsModelInfo();
                return;
            }
        }

        //获取勾选的房间模型
        private void GetSelectRoomsModelInfo()
        {
            // Counts furniture, grouped items included, across the picked rooms; two rooms with
            // one chair of guid g each give {g: count 2}. The result is then pushed to the page.
            ModelInfos.Clear();
            Spawn3D spawn;
            foreach (var room in m_SelectedRooms)
            {
                List<Spawn3D> Furnitures = room.GetRoomFurnituresIncludeGroup();
                for (int i = 0; i < Furnitures.Count; i++)
                {
                    spawn = Furnitures[i];
                    var res = spawn.GetSpawnInfo().GetUserData() as MinoLix.DatabaseTableObj.Resource;
                    if (ModelInfos.ContainsKey(res.Guid))
                    {
                        var modelInfo = ModelInfos[res.Guid];
                        modelInfo.count++;
                        ModelInfos[res.Guid] = modelInfo;
                    }
                    else
                    {
                        ModelInfo modelInfo;
                        modelInfo.guid = res.Guid;
                        modelInfo.name = res.Name;
                        modelInfo.count = 1;
                        ModelInfos.Add(res.Guid, modelInfo);
                    }

                }
            }
            CallRoomData();
        }

        /// <summary>
        /// 获取家具信息列表
        /// </summary>
        public void GetAllFurniture()
        {
            // Same counting as GetSelectRoomsModelInfo but over every furniture item in the house,
            // followed by a push to the page.
            ModelInfos.Clear();
            Spawn3D spawn;
            List<Spawn3D> spawns = TSingleton<House>.Instance().GetAllFurnituresIncludeGroup();
           
            for (int i = 0; i < spawns.Count; i++)
            {
                spawn = spawns[i];
                var res = spawn.GetSpawnInfo().GetUserData() as MinoLix.DatabaseTableObj.Resource;
                if (ModelInfos.ContainsKey(res.Guid))
                {
                    var modelInfo = ModelInfos[res.Guid];
                    modelInfo.count++;
                    ModelInfos[res.Guid] = modelInfo;
                }
                else
                {
                    ModelInfo modelInfo;
                    modelInfo.guid = res.Guid;
                    modelInfo.name = res.Name;
                    modelInfo.count = 1;
                    ModelInfos.Add(res.Guid, modelInfo);
                }
            }
            CallRoomData();
        }

        public override void OnRenderUI()
        {
            DrawRooms(m_SelectedRooms);
        }

        private void DrawRooms(List<Room> Rooms = null)
        {
            // A null argument falls back to every room on the current floor; OnRenderUI passes
            // m_SelectedRooms, so only picked rooms are tinted.
            if (Rooms == null)
            {
                Rooms = TSingleton<House>.Instance().GetCurrentFloor().GetRooms();
            }
            for (int i = 0; i < Rooms.Count; i++)
            {
                var dw = Rooms[i].DrawData;
                if (null != dw)
                {
                    DrawMeterTristri(dw, m_colRoomSelected);
                }
            }
        }
        private void DrawMeterTristri(MinoLix.GPCWrapper.Tristrip tristrip, Color clor)
        {
            // Each strip of the room's triangulation is converted from floor metres to screen
            // points and drawn as a filled 2D triangle strip.
            for (int j = 0; j < tristrip.NofStrips; j++)
            {
                Vector2[] points = tristrip.Strip[j].ToPoints();
                for (int i = 0; i < points.Length; i++)
                    points[i] = MeterToScreen(points[i]);

                GLDraw.DrawTritrip2D(points, clor);
            }
        }

        public Vector2 MeterToScreen(Vector2 ptInOpLayer)
        {
            // Divides the offset from the floor centre by the pixel scale and adds the image
            // centre. With 0.02 m/px, a point 2 m right and 1 m up from the centre lands 100 px
            // right and 50 px up from the middle of the image.
            Rect r = TSingleton<House>.Instance().GetCurrentFloor().GetBound();
            ptInOpLayer -= r.center;
            // Floor y (world z) runs the same way as screen y, the inverse of the mapping in
            // OnLButtonDown.

            ptInOpLayer /= m_fPixelScale;
            Vector3[] corners = new Vector3[4];
            Vector2 centerUI = Vector2.zero;
            screenTexturImage.rectTransform.GetWorldCorners(corners);
            centerUI.x = (corners[0].x + corners[3].x) * 0.5f;
            centerUI.y = (corners[0].y + corners[1].y) * 0.5f;
            return ptInOpLayer + centerUI;
        }


        //渲染
        public void OnClickExport(JSONNode args)
        {
            // Expects args[0] as a list of guid nodes, args[1] as the light flag and args[2] as
            // the save days. With fewer than three args, the stored values are kept and the render
            // still starts with them.
            if (args.Count >= 3)
            {
                List<JSONNode> objs = (List<JSONNode>)args[0].Value;
                List<string> ids = new List<string>();
                for (int i = 0; i < objs.Count; i++)
                {
                    ids.Add(objs[i].Value.ToString());
                }
                m_IncludeObj3DGUIDList = ids;
                m_bExportLights = (bool)args[1].Value;
                // JSON numbers arrive as double, so they are cast to double first and then
                // truncated to int (7.0 becomes 7).
                m_SaveDay = (int)(double)args[2].Value;
                m_bExporting = true;
                m_MaskPanel.SetActive(m_bExporting);
            }

            // The coroutine runs on the SystemManager component rather than on this view.
            TSingletonComponent<SystemManager>.Instance().StartCoroutine(DoRenderAsync());
        }


        public void GetExportTaskState(JSONNode args)
        {
            // The page reports whether its task is still running; the mask follows that flag.
            m_bExporting = (bool)args[0].Value;
            m_MaskPanel.SetActive(m_bExporting);
        }

        /// <summary>
        /// 跳转到Vray渲染(upload处理)界面
        /// </summary>
        public void GotoHrayRender(JSONNode args)
        {
            // Closes this panel first, then hands over to the V-Ray render flow of Edit3DView.
            TSingleton<UIHelper>.Instance().ShowExport3DmaxView(false);
            TSingleton<UIController>.Instance().GetView<Edit3DView>().GotoVrayRender();
        }

        private IEnumerator DoRenderAsync()
        {
            // In overlook state the top floor's ceiling is shown and outer-wall transparency
            // turned off while the scene is collected, then both are reverted once collection
            // returns.
            bool isInOverlookState = TSingleton<StateManager>.Instance().GetCurState() is OverlookState;
            if (isInOverlookState)
            {
                Floor topFloor = TSingleton<House>.Instance().GetTopFloor();
                TSingleton<House>.Instance().ShowFloorCeiling(topFloor, true);
                TSingleton<House>.Instance().UpdateOuterWallTransparency(false);
            }

            string SceneFile = "";
            // In whole-house mode m_SelectedRooms is empty at this point. The callback stores the
            // collected scene file string, which RenderSubmit uploads.
            yield return TSingleton<SceneCollector>.Instance().CollectorMaxScene(m_SelectedRooms, m_IncludeObj3DGUIDList, m_bExportLights, strfile =>
             {
                SceneFile = strfile;
             });

            if (isInOverlookState)
            {
                Floor topFloor = TSingleton<House>.Instance().GetTopFloor();
                TSingleton<House>.Instance().ShowFloorCeiling(topFloor, false);
                TSingleton<House>.Instance().UpdateOuterWallTransparency(true);
            }

            yield return RenderSubmit(SceneFile);
        }


        private IEnumerator RenderSubmit(string SceneFile )
        {
            // Whole-house area comes from the house info's m_fArea; otherwise the picked rooms'
            // FloorAcreage values are summed, for example 12.5 + 8 = 20.5.
            float area = 0;
            if (m_ExportType == EExportType.AllROOM)
            {
                area = TSingleton<House>.Instance().GetHouseInfoCopy().m_fArea;

            }
            else
            {
                for (int i = 0; i < m_SelectedRooms.Count; i++)
                {
                    area += m_SelectedRooms[i].FloorAcreage;
                }
            }

            var req = ThreadHelper.CreateUploader<ExportMaxSubmitReq>(new object[] { TSingleton<MinoLix.Manager.ConfigMgr.URLconfig>.Instance().MaxSceneTaskPostUrl,
               TSingleton<House>.Instance().GetHouseFileGuid(),
               m_SaveDay,
               m_IncludeObj3DGUIDList.Count,
               area,
               m_AreaName,
               SceneFile,
               m_bExportLights });
            // Waits for the upload to finish before its state is read.
            yield return new AsyncNetOp(req);
            var state = req.GetState();
            // On success the task guid goes to the page and m_bExporting stays true, so the mask
            // remains until the page calls GetExportTaskState. On failure, GetErrorMsg is
            // preferred over ErrorWebMsg, the message is logged and shown, and the mask is
            // cleared.
            if (state == UploadState.Success)
            {
                Debug.Log("[Export3DmaxWebView] 渲染任务提交成功.");
                CallFunction("EC_SetSceneGuid", req.TaskGuid);
            }
            else
            {
                StringBuilder builder = new StringBuilder();
                builder.Append("渲染任务提交失败.");
                string errorInfo = req.GetErrorMsg();
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    builder.Append(" error : ");
                    builder.Append(errorInfo);
                }
                else if (!string.IsNullOrEmpty(req.ErrorWebMsg))
                {
                    builder.Append(" error : ");
                    builder.Append(req.ErrorWebMsg);
                }
                errorInfo = builder.ToString();
                Debug.LogError("[Export3DmaxWebView] " + errorInfo);
                Win32Wrapper.ShowMessageBox("错误", errorInfo);
                m_bExporting = false;
                m_MaskPanel.SetActive(m_bExporting);
            }
        }
    }
}
