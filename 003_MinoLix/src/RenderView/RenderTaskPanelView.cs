/*
 * Drives submitting a scene render. EnterRender builds a RenderTask from the panel's camera type
 * and the selected quality level, then opens a price web view. When the price callback reports
 * success, a coroutine masks the UI, makes a thumbnail and runs one of three render paths chosen
 * by CameraType. Panorama renders each selected, visible camera flag and attaches a floor
 * screenshot from a separate shot camera. Overlook temporarily hides ceiling lines, ceilings and
 * camera-facing outer walls. Roam tags the task with the room the camera stands in. Every path
 * ends in DoRenderAsync, which collects the scene into the task and uploads it to a URL chosen by
 * camera type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

using UnityEngine;
using UnityEngine.UI;

using MinoLix.UIMgr;
using MinoLix.Tool;

using MinoLix.Exporter;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.selroRex;
using MinoLix.CameraMgr;
using MinoLix.Network;
using MinoLix.Impl;
using MinoLix.Utility;
using MinoLix.Manager.ConfigMgr;
using MinoLix.HUD;
using MinoLix.WebPage;
using MinoLix.Core;
using MinoLix.Core.IO;
namespace MinoLix.RenderView
{
    /// <summary>
    /// The panel keeps one task in m_task, shared by EnterRender, the price callback and the render
    /// coroutines; each EnterRender replaces it.
    /// </summary>
    class RenderTaskPanelView : AbstractSidePanelViewPresenter
    {
        /// <summary>
        /// 截屏相机prefab路径
        /// </summary>
        [SerializeField]
        private GameObject m_ScreenShotCamera = null;

        /// <summary>
        /// Scene instance of the m_ScreenShotCamera prefab, created in PostInit and switched on
        /// around screenshots.
        /// </summary>
        private GameObject m_ShotCamera = null;


        /// <summary>
        /// 场景渲染属性
        /// </summary>
        public ECameraType CameraType { get; set; }

		private RenderTask m_task;


        /// <summary>
        /// 开始渲染接口
        /// <param name="engine">渲染引擎</param>
        /// </summary>
        public void EnterRender(ERenderEngine engine)
        {
            // InitTask copies CameraType into the task and fills the output size from the selected
            // quality level and the render config.
            m_task = new RenderTask(engine);
            InitTask(ref m_task);
            // The count sent to the price view is 1 for roam and overlook. For TopView it is the
            // number of selected panorama buttons; for example, three selected cameras give 3.
            int btnIdx = 1;
            if (m_task.Camera.Type == ECameraType.TopView)
            {
                btnIdx = TSingleton<ButtonSelected>.Instance()
                    .GetCurrentSelecteds(TSingleton<UIController>.Instance().GetView<RenderCameraSettingView>().PanoramaButtons).Length;
            }

            TSingleton<UIHelper>.Instance().ShowRenderPriceWebView(true, m_task, btnIdx, RenderPriceCallback);
        }

        /// <summary>
        /// The shot camera is instantiated here once and reused for every screenshot.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();
            m_ShotCamera = Instantiate(m_ScreenShotCamera);
        }

        protected override void OnHide()
        {
            base.OnHide();

            // Hiding the panel also closes the price web view.
            TSingleton<UIHelper>.Instance().ShowRenderPriceWebView(false, null, 0, null);
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            if (base.OnKeyUp(key, eKeyStat))
            {
                return true;
            }

            // F5 marks each active WebPanel child dirty, and it consumes the key even when no such
            // panel is found.
            if (key == KeyCode.F5)
            {
                for (int i = 0; i < m_lstChildPanels.Count; i++)
                {
                    BasePanel panel = m_lstChildPanels[i];
                    if (panel.gameObject.activeSelf)
                    {
                        WebPanel wpanel = panel as WebPanel;
                        if (wpanel != null)
                        {
                            wpanel.MarkDirty();
                        }
                    }
                }

                return true;
            }

            return false;
        }


        private void RenderPriceCallback(bool bSuccess)
        {
            // The price view closes on both outcomes; only success starts rendering.
            TSingleton<UIHelper>.Instance().ShowRenderPriceWebView(false, null, 0, null);

            if (!bSuccess)
                return;

            try
            {
                // An exception raised while starting the coroutine is logged and reported to the
                // user with a request to log in again or restart.
                StartCoroutine(StartRender());
            }
            catch (Exception e)
            {
                StaticLogger.Error(e.ToString(), true);
                TSingleton<UIHelper>.Instance().LogMessage("渲染任务请求失败，请尝试重新登录或重启软件", MessageColor.Black);
            }
        }

        private IEnumerator StartRender()
        {
            Debug.Log("[StartRender] 开始渲染... Time : " + DateTime.Now.ToString("yyyyMMdd_HHmmss"));

            // 遮罩，禁止操作
            TSingleton<WaitingViewMgr>.Instance().PushWaitingStack();

            // 创建缩略图
            m_task.GenThumbnailImage(400, 225);

            // The branch follows the panel's CameraType, which InitTask also copied into the task.
            // Any type other than TopView or OverLook renders as roam.
            if (CameraType == ECameraType.TopView)
            {
                yield return RenderPanorama();
            }
            else if (CameraType == ECameraType.OverLook)
            {
                yield return RenderOverlook();
            }
            else
            {
                yield return RenderRoam();
            }

            // 渲染结束，取消遮罩
            TSingleton<WaitingViewMgr>.Instance().PopWaitingStack();
        }

        private IEnumerator RenderPanorama()
        {
            Debug.Log("[StartRender] TopView");
            // The shot camera is centred on the current floor once, before any flag renders,
            // because every panorama screenshot shares this framing.
            SetCurCameraPos();
            List<CameraFlag> flags = TSingleton<RenderCameraFlagMgr>.Instance().GetCameraFlags();
            if (flags.Count > 0)
            {
                // Selected button indexes are used directly as indexes into the flag list, so the
                // i-th panorama button must match the i-th flag.
                int[] idxs = TSingleton<ButtonSelected>.Instance().GetCurrentSelecteds(TSingleton<UIController>.Instance()
                   .GetView<RenderCameraSettingView>().PanoramaButtons);
                if (idxs.Length == 0)
                {
                    TSingleton<UIHelper>.Instance().LogMessage("尚未选中全景相机，请选中后重新提交渲染任务！",MessageColor.Black);
                }
                else
                {
                    Floor floor = TSingleton<House>.Instance().GetCurrentFloor();
                    // Ceilings, top wall covers and ceiling furniture are shown only while the
                    // panorama renders run, and hidden again afterwards in matching calls.
                    TSingleton<House>.Instance().ShowFloorCeiling(floor, true);
                    TSingleton<House>.Instance().ShowFloorWallCover(floor, BrushFlag.WallCoverTop, true);
                    TSingleton<House>.Instance().ShowCeilingFurnitures(true);
                    TSingleton<House>.Instance().ShowDropCellingFurnitures(true);
                    for (int i = 0; i < idxs.Length; i++)
                    {
                        // Flags with an inactive billboard are skipped. The others render one
                        // after another on the SystemManager component, and each waits for the
                        // previous one's upload.
                        if (flags[idxs[i]].GetBillBoard().activeSelf)
                        {
                            yield return TSingletonComponent<SystemManager>.Instance()
                                .StartCoroutine(this.RenderPanorama(flags[idxs[i]], m_task));
                        }
                    }
                    TSingleton<House>.Instance().ShowFloorCeiling(floor, false);
                    TSingleton<House>.Instance().ShowFloorWallCover(floor, BrushFlag.WallCoverTop, false);
                    TSingleton<House>.Instance().ShowDropCellingFurnitures(false);
                    TSingleton<House>.Instance().ShowCeilingFurnitures(false);
                }             
            }
            else
            {
                TSingleton<UIHelper>.Instance().LogMessage("尚未选中全景相机，请选中后重新提交渲染任务！",MessageColor.Black);
            }
        }

        /// <summary>
        /// 俯瞰图渲染
        /// </summary>
        /// <returns></returns>
        private IEnumerator RenderOverlook()
        {
            Debug.Log("[StartRender] OverLook");

            CeilingLineHide(true);                  // 隐藏中景界面画的白色天花线条
            OverlookCeilingHidden(true);            // 设置mbsp里当前floor的天花板buildmesh的active属性为false

            // 俯瞰图 摄像机朝向方向 外墙 隐藏
            yield return OverLookWallHide(true);
            // Walls of floors other than the current one are hidden again after the rebuild, both
            // before the render and at the end.
            ReHideWallBsp();
            yield return DoRenderAsync(m_task);
            yield return OverLookWallHide(false);

            // Restoration mirrors the hiding steps. Occluders are then recalculated and outer wall
            // transparency is updated.
            CeilingLineHide(false);
            OverlookCeilingHidden(false);

            TSingleton<OccCullingMgr>.Instance().CalcOccludersForWallsAndFloors();
            ReHideWallBsp();
            House house = TSingleton<House>.Instance();
            house.UpdateOuterWallTransparency(true);
        }

        /// <summary>
        /// OverLook渲染结束,恢复bb隐藏的wall
        /// </summary>
        private void ReHideWallBsp()
        {
            // Applies only when a single floor is displayed: walls of every other floor are
            // hidden, and the current floor's walls are left as they are.
            if (!TSingleton<House>.Instance().IsShowAllFloor)
            {
                ModelFactory.GetModel(ModelType.HouseBsp_FloorCeiling);
                Floor curFloor = TSingleton<House>.Instance().GetCurrentFloor();
                List<Floor> floors = TSingleton<House>.Instance().GetFloors();
                for (int i = 0; i < floors.Count; i++)
                {
                    if (floors[i] != curFloor)
                    {
                        TSingleton<House>.Instance().ShowModelObjs(ModelType.HouseBsp_Wall, floors[i], false);
                    }
                }
            }
        }

        /// <summary>
        /// 漫游图渲染
        /// </summary>
        /// <returns></returns>
        private IEnumerator RenderRoam()
        {
            Debug.Log("[StartRender] Roam");
            RoamCamera roamCtrlr = TSingleton<CameraManager>.Instance().GetCtrl(CameraState.Roam) as RoamCamera;
            // The roam camera's position picks the room name sent with the task. Outside every
            // room, the task's room name is left as it is.
            Room standAtRoom = GetStandRoom(roamCtrlr.GetCamera().transform.position);
            if (standAtRoom != null)
            {
                m_task.RoomName = standAtRoom.RoomName;
            }
            yield return DoRenderAsync(m_task);
        }

        /// <summary>
        /// 中景界面画的白色天花线条
        /// 隐藏选项
        /// </summary>
        private void CeilingLineHide(bool bHide)
        {
            // Only the current floor's ceiling lines are toggled.
            List<CeilingLine> ceilingLines = TSingleton<House>.Instance().GetCurrentFloor().GetAllCeilingLine();
            for (int i = 0; i < ceilingLines.Count; i++)
            {
                ceilingLines[i].GetRoot().SetActive(!bHide);
            }
        }

        /// <summary>
        /// 天花板bsp的buildmesh的active
        /// 隐藏选项
        /// </summary>
        private void OverlookCeilingHidden(bool bHidden)
        {
            Model ceilingModel = ModelFactory.GetModel(ModelType.HouseBsp_FloorCeiling);
            // Hiding switches off ceilings on all floors. Restoring turns them all back on only
            // when every floor is displayed, and otherwise only the current floor's.
            if (bHidden)
            {
                ceilingModel.SetMeshObjectsActive(PolygonFlags.Ceiling, false);
            }
            else
            {
                if (TSingleton<House>.Instance().IsShowAllFloor)
                {
                    ceilingModel.SetMeshObjectsActive(PolygonFlags.Ceiling, true);
                }
                else
                {
                    Floor curFloor = TSingleton<House>.Instance().GetCurrentFloor();
                    ceilingModel.SetMeshObjectsActive(curFloor, PolygonFlags.Ceiling, true);
                }
            }
        }

        /// <summary>
        /// 俯瞰图 摄像机朝向方向 外墙 隐藏
        /// </summary>
        private IEnumerator OverLookWallHide(bool bHidden)
        {
            // Gathers the brushes of camera-facing outer walls and sets their enabled state to the
            // opposite of bHidden. Brushes already in that state are left alone.
            List<Wall> faceOuterWalls = GetFaceOuterWall();
            List<EmBrush> brushes = new List<EmBrush>();
            if (faceOuterWalls.Count > 0)
            {
                Model wallsModel = ModelFactory.GetModel(ModelType.HouseBsp_Wall);
                for (int i = 0; i < faceOuterWalls.Count; i++)
                {
                    brushes.AddRange(wallsModel.GetBrushes(faceOuterWalls[i]));
                }

                bool bChanged = false;
                for (int i = 0; i < brushes.Count; i++)
                {
                    EmBrush brush = brushes[i];
                    if (brush.enabled != !bHidden)
                    {
                        brush.enabled = !bHidden;
                        bChanged = true;
                    }
                }

                // A rebuild is requested only when some brush changed. The loop then yields one
                // frame at a time until the model clears isToBuild, so rendering waits for the
                // rebuilt walls.
                if (bChanged)
                {
                    wallsModel.isToBuild = true;

                    while (wallsModel.isToBuild)
                    {
                        yield return null;
                    }
                }
            }
        }

        //获取背向camera方向的外墙
        private List<Wall> GetFaceOuterWall()
        {
            List<Wall> faceOuterWalls = new List<Wall>();
            Camera camera = TSingleton<CameraManager>.Instance().GetCamera();
            if (camera != null)
            {
                Vector3 vForward = camera.transform.forward;
                List<Floor> floors = TSingleton<House>.Instance().GetFloors();
                for (int i = 0; i < floors.Count; i++)
                {
                    List<Wall> walls = floors[i].GetWalls();
                    for (int j = 0; j < walls.Count; j++)
                    {
                        Wall wall = walls[j];
                        // A wall is taken when it is not yet listed, belongs to exactly one ring,
                        // and its negated normal points against the camera's forward. For example,
                        // a negated normal exactly opposite forward gives a dot of -1 and is
                        // taken; a perpendicular one gives 0 and is not.
                        if (!faceOuterWalls.Contains(wall) && wall.GetReleatedRingsCount() == 1 && Vector3.Dot(CGMath.Vector2ToVector3(-wall.GetNormal()), vForward) < 0f)
                            faceOuterWalls.Add(wall);
                    }
                }
            }

            return faceOuterWalls;
        }



        /// <summary>
        /// 初始化task
        /// </summary>
        public bool InitTask(ref RenderTask task)
        {
            Debug.Log("[InitRenderConfig]");
            // The task's camera type comes from the panel property, so CameraType must be set
            // before EnterRender.
            task.Camera.Type = CameraType;
            StringBuilder sb = new StringBuilder();
            // The config key is built from an engine prefix, a camera prefix and the level; for
            // example, HRAY with TopView at level 2 gives "Hray_P_2". NONE stops here with false.
            switch (task.Engine)
            {
                case ERenderEngine.HRAY:
                    sb.Append("Hray_");
                    break;
                case ERenderEngine.VRAY:
                    sb.Append("Vray_");
                    break;
                case ERenderEngine.NONE:
                    return false;
            }
            switch (task.Camera.Type)
            {
                case ECameraType.Roam:
                case ECameraType.OverLook:
                    sb.Append("N_");
                    break;
                case ECameraType.TopView:
                    sb.Append("P_");
                    break;
            }
            // -1 means no resolution toggle is on.
            int level = GetRenderLevel();
            if (level == -1)
            {
                Debug.LogError("InitTask error!!! toggle's index == -1");
                return false;
            }
            task.Level = level;
            sb.Append(level);
            try
            {
                // Result entries are cast to strings and parsed. For HRAY the first four are
                // width, height, max iterations and light bounces; for VRAY the first two are
                // width and height. Cast or parse failures and a too-short array end in the catch
                // and return false.
                object[] result = DefaultProperty.GetRenderInfo(sb.ToString());
                switch (task.Engine)
                {
                    case ERenderEngine.HRAY:
                        task.Hray.Width = int.Parse((string)result[0]);
                        task.Hray.Height = int.Parse((string)result[1]);
                        task.Hray.MaxItration = int.Parse((string)result[2]);
                        task.Hray.IndirectLightingBounces = int.Parse((string)result[3]);
                        break;
                    case ERenderEngine.VRAY:
                        //渲染尺寸为自定义渲染尺寸，由VrayRenderSetting统一配置。
                        if (task.Level == 100)
                        {
                            task.Vray.Width = TSingleton<VrayRenderSetting>.Instance().PixelsWidth;
                            task.Vray.Height = TSingleton<VrayRenderSetting>.Instance().PixelsHeight;
                        }
                        else
                        {
                            task.Vray.Width = int.Parse((string)result[0]);
                            task.Vray.Height = int.Parse((string)result[1]);
                        }
                        
                        break;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("InitTask error of config!!!  ex : " + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 场景精细度子菜单项点击
        /// </summary>
        public int GetRenderLevel()
        {
            int level = -1;
            Toggle[] tgl = TSingleton<UIController>.Instance().GetView<RenderSettingView>()
                .ResolutionTgls;
            for (int i = 0; i < tgl.Length; i++)
            {
                // The first toggle that is on decides the level.
                if (tgl[i].GetComponent<Toggle>().isOn)
                {
                    // The level is the text after the first underscore of the toggle's tag; for
                    // example, "Res_100" gives 100, which makes VRAY use the custom size. A tag
                    // without '_' parses the whole tag, since IndexOf returns -1.
                    string tag = tgl[i].tag;
                    level = int.Parse(tag.Substring(tag.IndexOf('_') + 1));
                    break;
                }
            }
            return level;
        }

        /// <summary>
        /// 重设俯瞰图截图相机参数
        /// </summary>
        public void SetCurCameraPos()
        {
            if (m_ShotCamera != null)
            {
                Camera camera = m_ShotCamera.GetComponent<Camera>();
                // The camera is left disabled and inactive. GetScreenShot and the per-flag
                // panorama render turn it on when they need it.
                camera.enabled = false;

                m_ShotCamera.gameObject.SetActive(false);

                Rect bound = TSingleton<House>.Instance().GetCurrentFloor().GetBound();
                float height = bound.max.y - bound.min.y;
                float width = bound.max.x - bound.min.x;
                // The orthographic size is 0.55 times the larger side of the floor bound. A 10 by
                // 6 bound gives 5.5, so the view spans 11 units vertically, a margin around the
                // 10-unit side.
                if (width <= height)
                {
                    camera.orthographicSize = height * 0.55f;
                }
                else
                {
                    camera.orthographicSize = width * 0.55f;
                }
                Vector3 vCenter = CGMath.Vector2ToVector3(bound.center);
                // Only x and z move to the bound's centre; the camera keeps its height.
                camera.transform.position = new Vector3(vCenter.x, camera.transform.position.y, vCenter.z);
            }
        }

        /// <summary>
        /// 获取点击位置对应房间
        /// </summary>
        /// <param name="position"></param>
        private Room GetStandRoom(Vector3 position)
        {
            Floor floor = TSingleton<House>.Instance().GetCurrentFloor();
            if (floor == null)
            {
                return null;
            }
            Vector2 vPos = CGMath.Vector3ToVector2(position);

            List<Room> rooms = floor.GetRooms();
            for (int i = 0; i < rooms.Count; i++)
            {
                // The first room containing the point is returned. With no current floor, or a
                // point outside all rooms, the result is null.
                if (rooms[i].IsPointInRoom(vPos))
                    return rooms[i];
            }

            return null;
        }


        /// <summary>
        /// 截取全景相机视角图
        /// <param name="flag">相机信息</param>
        /// </summary>
        private IEnumerator RenderPanorama(CameraFlag flag, RenderTask task)
        {
            // A flag whose IsAvtive is false ends here, with no screenshot and no upload.
            if (!flag.IsAvtive)
            {
                yield break;
            }

            Debug.Log("[RenderOnePanoramaCamera]");

            //计算normalize 相机的2D flash左上角坐标
            Rect bound = TSingleton<House>.Instance().GetCurrentFloor().GetBound();
            // A 256 by 256 screenshot is taken with the shot camera as framed by SetCurCameraPos,
            // and its file path goes to the task.
            string screenShot = GetScreenShot(256, 256);//截屏并返回路径
            Vector3 vCamera = flag.GetCameraPos();
            // After a successful capture GetScreenShot disables the camera, so it is enabled again
            // here for WorldToScreenPoint.
            m_ShotCamera.gameObject.SetActive(true);
            Camera camera = m_ShotCamera.GetComponent<Camera>();
            camera.enabled = true;
            Vector3 ScreenPos = camera.WorldToScreenPoint(vCamera);
            Vector3 minPos = CGMath.Vector2ToVector3(bound.min);
            Vector3 maxPos = CGMath.Vector2ToVector3(bound.max);

            //width/height 始终一致 均为256
            float Normalizey = (256 - ScreenPos.y) / 256;
            float Normalizex = 0.0f;
            Normalizex = (ScreenPos.x) / 256;

            // The camera's screen position is flipped to a top-left origin and scaled to the 256
            // pixel image. For example, screen (64, 192) normalizes to (0.25, 0.25) and gives
            // pixels (64, 64).
            task.Vect2Pixels = new Vector2(256 * Normalizex, 256 * Normalizey);
            task.HousePreviewImg = screenShot;
            task.Camera.Position = vCamera;
            Room standAtRoom = flag.GetCameraFlagOwner();
            if (standAtRoom != null)
            {
                task.RoomName = standAtRoom.RoomName;
            }
            yield return DoRenderAsync(task);
        }

        /// <summary>
        /// 截屏
        /// </summary>
        private string GetScreenShot(int width, int height)
        {
            m_ShotCamera.gameObject.SetActive(true);
            Camera camera = m_ShotCamera.GetComponent<Camera>();
            camera.enabled = true;

            // Each capture gets a new GUID file name in the user's rendering task cache, so
            // repeated captures write separate files. If the capture fails, null is returned and
            // the camera stays enabled.
            string uniqypath = Path.Combine(TSingleton<UserHelper>.Instance().GetRenderingTaskCache(), Guid.NewGuid().ToString() + ".jpg");
            if (GameClient.TakeScreenShot(camera, uniqypath, width, height))
            {
                camera.enabled = false;

                m_ShotCamera.gameObject.SetActive(false);
                return uniqypath;
            }

            return null;
        }

        /// <summary>
        /// 协程_导出渲染文件
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        private IEnumerator DoRenderAsync(RenderTask task)
        {
            // A null task ends without collecting or uploading.
            if (null == task)
            {
                yield break;
            }

            // The scene is collected into the task first, and only then is the same task uploaded.
            yield return TSingleton<MinoLix.Exporter.SceneCollector>.Instance().Collector(task);

            // 上传任务
            yield return RenderSubmit(task);
        }

        /// <summary>
        /// 提交渲染任务
        /// </summary>
        private IEnumerator RenderSubmit(RenderTask task)
        {
            Debug.LogFormat("渲染任务准备提交！Time : {0}", DateTime.Now.ToString("yyyyMMdd_HHmmss"));

            string url = null;
            // Roam and OverLook post to the normal task URL and TopView to the cube 360 URL; any
            // other type leaves url null.
            switch (task.Camera.Type)
            {
                case ECameraType.Roam:
                case ECameraType.OverLook:
                    url = TSingleton<URLconfig>.Instance().NormalTaskPostUrl;
                    break;
                case ECameraType.TopView:
                    url = TSingleton<URLconfig>.Instance().Cube360TaskPostUrl;
                    break;
            }

            //渲染提交
            RenderSubmitReq req = ThreadHelper.CreateUploader<RenderSubmitReq>(url, TSingleton<MinoLix.Game.HouseManager.House>.Instance().GetHouseFileGuid(), task);
            // Waits for the upload to finish before reading its state.
            yield return new AsyncNetOp(req);
            UploadState result = req.GetState();

            if (result == UploadState.SUCCEEDED)
            {
                // 上传成功，接下来到渲染网页面板
                Debug.Log("[RenderTaskPanelView] 渲染任务提交成功.");
            }
            else
            {
                StringBuilder errorMsg = new StringBuilder();
                errorMsg.Append("渲染任务提交失败.");
                // The request's own error message takes priority over the web error message; with
                // neither, only the base failure text is reported.
                string error = req.GetErrorMsg();
                if (!string.IsNullOrEmpty(error))
                {
                    errorMsg.Append(" error : ");
                    errorMsg.Append(error);
                }
                else if (!string.IsNullOrEmpty(req.ErrorWebMsg))
                {
                    errorMsg.Append(" error : ");
                    errorMsg.Append(req.ErrorWebMsg);
                }
                
                error = errorMsg.ToString();  
                Debug.LogError("[RenderTaskPanelView] " + error);

                // Besides the log entry, the failure is shown in a native message box with an OK
                // button.
                Win32Wrapper.ShowMessageBox("错误", error, MB_DialogType.MB_OK);
            }
        }
    }
}
