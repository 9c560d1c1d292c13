/*
 * Runs the main loop of a Windows desktop house-design app built on Unity. It sets up culture,
 * config, networking, caches and rendering in Init and PostInit, ticks the event, autosave,
 * culling and map systems each frame, and tears them down in OnExit. It also places dragged
 * resources: ProcessDrag routes a ray hit by the resource's place type to one of the
 * Adjust*Location helpers, which compute owner, position and rotation. A top-down map texture is
 * re-rendered on request through a deferred flag, with conversions between map pixels and world
 * metres. Static helpers block a second instance with a named mutex and fetch server time once at
 * startup.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using MinoLix;
using MinoLix.Core;
using MinoLix.Core.IO;
using MinoLix.UIMgr;
using MinoLix.CameraMgr;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.Game.Stair;
using MinoLix.DropCeilings;
using MinoLix.Game.selroRex;
using MinoLix.Game.HouseManager;
using MinoLix.Game.WinDoor;
using MinoLix.Game.AreaOpe;
// Game States
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.Game.RightMenu;
using MinoLix.Main;
using MinoLix.Manager.ConfigMgr;
using MinoLix.ResManager;
using MinoLix.Setting;
using MinoLix.Game.Event;
using MinoLix.Draw2D;
using MinoLix.GPCWrapper;
using MinoLix.Tool;
using MinoLix.Game;
using MinoLix.Impl;
using MinoLix.WallFace;
using System;
using System.IO;
using System.Text;
using MinoLix.Utility;
using LitJson;
using System.Net;
using MinoLix.Network;
using MinoLix.FloorTile;
using System.Runtime.InteropServices;

namespace MinoLix.Game
{
	/// <summary>
	/// Replaces the base loop for this app; SystemManager.gameLoop holds the running instance,
	/// which Get() returns.
	/// </summary>
	public class MainGameLoop : BaseGameLoop
    {
        #region Construction and Destruction

        /// <summary>
        /// Static server-time request started by InitServerTime and cleared by ResetServerTime, so
        /// at most one is tracked at a time.
        /// </summary>
        static MinoLix.Impl.ServerTimeGetter s_TimeGetter;
        
		#endregion
		
        #region Property
        
        /// <summary>
        /// Mutex handle set by CheckMultiInstance; it stays IntPtr.Zero when no mutex is held, and
        /// OnExit releases it only when non-zero.
        /// </summary>
        public IntPtr procMutex{get;set;}=IntPtr.Zero;
        
		/// <summary>
		/// Map pixels per metre divided by the map-to-screen scale; since only 1.0 is ever assigned
		/// to that scale here, this equals m_fMapPixelPerMeter, e.g. 100.
		/// </summary>
		public float MapPixelPerMeter{get{ return m_fMapPixelPerMeter/m_fScaleMapToScreen;}}
		#endregion
        #region Method

        /// <summary>
        /// Set by UpdateMapTexture and consumed by UpdateMapTexturePure on a later Tick, so many
        /// requests in one frame give one render.
        /// </summary>
        bool m_bUpdateMapTexture = false;
        /// <summary>
        /// 这个函数由上层Scripts实现。用于支持底层渲染地图纹理时，上层渲染它应该渲染的东西
        /// </summary>
        private void RenderMapTexture()
        {
            // Draws the 2D plan first, then floor materials, holes and tiles on top, each mapped
            // from metres to screen by the same view's MeterToScreen.
            Draw2DView view = UIController.Instance().GetView<Draw2DView>();
            view.DrawPure();
            Floor floor = House.Instance().GetCurrentFloor();
            FloorTileEditView tileView = UIController.Instance().GetView<FloorTileEditView>();
            List<Room> rooms = floor.GetRooms();
            for (int i = 0; i < rooms.Count; i++)
            {
                // Every area of every room on the current floor has its materials drawn before the
                // holes and tiles, so later layers paint over them.
                List<Area> areas = rooms[i].GetAllArea();
                for (int j = 0; j < areas.Count; j++)
                {
                    tileView.DrawAreaMats(areas[j], view.MeterToScreen);
                }
            }
            DrawFloorHoleAreas(floor, view.MeterToScreen);
            // Tile zones are drawn last so they appear above area materials and hole fills.
            List<MinoLix.TileSpace.TileZone> tileZones = House.Instance().GetFloorTileZone(floor);
            for (int i = 0; i < tileZones.Count; i++)
            {
                tileView.DrawTiles(tileZones[i], view.MeterToScreen);
            }
        }
       
        /// <summary>
        /// Gathers this floor's hole areas plus the holes cut by stairs on the floor below, then
        /// fills each polygon gray.
        /// </summary>
        void DrawFloorHoleAreas(Floor floor, DelMeterToScreen meterToScreen)
        {
            List<FloorHoleArea> areas = floor.GetFloorHoleAreas();
            int index = House.Instance().GetFloorIndex(floor);
            // Floor index 0 has no floor below, so only upper floors pick up stair holes; stairs
            // without a hole area are skipped.
            if (index > 0)
            {
                List<StairBase> stairs = House.Instance().GetFloor(index - 1).GetStairBases();
                for (int i = 0; i < stairs.Count; i++)
                {
                    FloorHoleArea area = stairs[i].FloorHoleArea;
                    if (area != null)
                    {
                        // Appends to the list GetFloorHoleAreas returned, so the stair holes are
                        // drawn in the same loop as the floor's own holes.
                        areas.Add(area);
                    }
                }
            }
            for (int i = 0; i < areas.Count; i++)
            {
                Polygon polygon = areas[i].GetPolygon();
                DrawMeterTristri(polygon.ToTristrip(), Color.gray, meterToScreen);
            }
        }
       
        /// <summary>
        /// Converts each strip of a triangle strip set from metres to screen points in place, then
        /// hands it to GLDraw as one 2D strip in the given color.
        /// </summary>
        void DrawMeterTristri(Tristrip tristrip, Color clor, DelMeterToScreen meterToScreen)
        {
            for (int i = 0; i < tristrip.NofStrips; i++)
            {
                Vector2[] pts = tristrip.Strip[i].ToPoints();
                for (int j = 0; j < pts.Length; j++)
                {
                    pts[j] = meterToScreen(pts[j]);
                }
                GLDraw.DrawTritrip2D(pts, clor);
            }
        }

        /// <summary>
        /// Only marks the request; the actual render happens in UpdateMapTexturePure during Tick.
        /// </summary>
        public void UpdateMapTexture()
        {
            m_bUpdateMapTexture = true;
        }

		void UpdateMapTexturePure()
        {
            // While in Draw2DState the request is kept pending, because the flag is checked only
            // after this return; it renders once another state is active.
            if (StateManager.Instance().GetCurState() is Draw2DState)
            {
                return;
            }
            if (!m_bUpdateMapTexture)
            {
                return;
            }
            // Cleared before the camera check, so a missing map camera drops the request after
            // logging instead of retrying every frame.
            m_bUpdateMapTexture = false;
            // Set to true only when this method had to activate the camera, so that it is
            // deactivated again at the end.
            bool wasCamActive = false;
            Camera mapCamera = GlobalObjectHelper.Instance().MapCamera;
            if (null == mapCamera)
            {
                Debug.LogError("[UpdateMapTexture] Map Camera is missing.");
                return;
            }
            if(!mapCamera.gameObject.activeSelf)
            {
                mapCamera.gameObject.SetActive(true);
                wasCamActive = true;
            }
            // 3D rendering is switched off for the map pass; the returned value is passed back at
            // the end to restore the previous setting.
            bool wasDraw3D = SystemManager.Instance().Enable3DRender(false);
            // RenderMapTexture is installed as the extra render callback for this one Render call;
            // the callback that was there is kept and put back afterwards.
            OnExtraRender restoreCB = SystemManager.Instance().SetExtraRender(RenderMapTexture);  
            Draw2DView draw2DView = UIController.Instance().GetView<Draw2DView>();
            draw2DView.ExtraRenderCamera = mapCamera;
            // Centers the 2D view for the capture; RecoverBackup below restores the view after the
            // render, so this call and that one must stay paired.
            draw2DView.AdjustToCenter(true);
            // Captures the pixels-per-metre the map was rendered at, which MapPos2WorldPos and
            // WorldPosMapPos2 use later to convert coordinates.
            m_fMapPixelPerMeter = draw2DView.GetModel().Cast<Draw2DModel>().GetPixelPerMeter();
            m_fScaleMapToScreen = 1.0f;
            mapCamera.Render();
            // Undo steps run in reverse order of setup: view, camera link, render callback, 3D
            // flag, camera active state.
            draw2DView.RecoverBackup();
            draw2DView.ExtraRenderCamera = null;
            SystemManager.Instance().SetExtraRender(restoreCB);
            SystemManager.Instance().Enable3DRender(wasDraw3D);
            if (wasCamActive)
            {
                mapCamera.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Map scale used by the coordinate conversions; Init overwrites it with the configured
        /// value and each map render with the view's value.
        /// </summary>
        float m_fMapPixelPerMeter = 100.0f;
        float m_fScaleMapToScreen = 1.0f;
        
        /// <summary>
        /// Any state change hides the right-click menu so it never stays open across states.
        /// </summary>
        public override void OnStateChanging(BaseState oldState, BaseState newState)
        {
            base.OnStateChanging(oldState, newState);
            RightMenuImplement.Instance().HideMenu();
        }

        /// <summary>
        /// 地图上的一个点转换为屏幕上世界坐标里的坐标值-单位（米）
        /// </summary>
        /// <param name="vPosInMap">地图上点的位置</param>
        public Vector2 MapPos2WorldPos(Vector2 vPosInMap)
        {
            // Map y is flipped to world y. Example with scale 1 and 100 px/m: map (200, 50) gives
            // (200, -50), then (2, -0.5) m, added to the floor center's 2D projection.
            Vector2 vPosInScreen = Vector2.zero;
            vPosInScreen.x = vPosInMap.x * m_fScaleMapToScreen;
            vPosInScreen.y = -vPosInMap.y * m_fScaleMapToScreen;
            Vector2 vPosInMeter = vPosInScreen / m_fMapPixelPerMeter;
            return CGMath.Vector3ToVector2(House.Instance().GetCurrentFloor().GetCenter()) + vPosInMeter;
        }

        /// <summary>
        /// 房屋里世界坐标系里的一个点转换为地图上的坐标值-单位（像素）
        /// </summary>
        /// <param name="vPosInWorld">房屋里世界坐标系里的一个点</param>
        public Vector2 WorldPosMapPos2(Vector3 vPosInWorld)
        {
            // Inverse of MapPos2WorldPos: offset from the floor center in metres, times px/m,
            // divided by scale, with y negated. Example: 2 m right and 0.5 m down of center at 100
            // px/m gives map (200, 50).
            Vector2 rtVec3InMeter = CGMath.Vector3ToVector2(vPosInWorld);
            Vector2 centerVec3 = CGMath.Vector3ToVector2(House.Instance().GetCurrentFloor().GetCenter());
            Vector2 v3InWorldFromCenter = (rtVec3InMeter - centerVec3) * m_fMapPixelPerMeter;
            Vector2 vPosInMap = Vector2.zero;
            vPosInMap.x = v3InWorldFromCenter.x / m_fScaleMapToScreen;
            vPosInMap.y = -v3InWorldFromCenter.y / m_fScaleMapToScreen;

            return vPosInMap;
        }

        /// <summary>
        /// Callback set in Init; whenever the UI creates a command view it is registered as the
        /// console input layer.
        /// </summary>
        private void OnSetCmdViewSet(ViewPresenter view)
        {
            InputController.Instance().RegisterProcessLayer(ProcessLayer.PL_Console, view);
        }

        /// <summary>
        /// 设置默认资源为常驻资源
        /// </summary>
        private void SetDefaultAssetToPermanent()
        {
            //窗扇
            ResourceManager.Instance().AddPermanentRes(DefaultProperty.BAY_WINDOW_PATH);
            // Marking these default models and skyboxes permanent keeps them in the resource
            // manager rather than letting them unload and reload.
            ResourceManager.Instance().AddPermanentRes(DefaultProperty.BAY_WINDOW_PATH0);
            //天空盒
            ResourceManager.Instance().AddPermanentRes(DefaultProperty.DAY_SKY_PATH);
            //门
            ResourceManager.Instance().AddPermanentRes(DefaultProperty.DOUBLE_DOOR_PATH);
            ResourceManager.Instance().AddPermanentRes(DefaultProperty.MOVE_DOOR_PATH);
            ResourceManager.Instance().AddPermanentRes(DefaultProperty.MOVE_DOOR_PATH0);
            //天空盒
            ResourceManager.Instance().AddPermanentRes(DefaultProperty.NIGHT_SKY_PATH);
            //柱
            ResourceManager.Instance().AddPermanentRes(DefaultProperty.PILLAR_PATH);
            //导轨
            ResourceManager.Instance().AddPermanentRes(DefaultProperty.RAIL_PATH);
            //门    
            ResourceManager.Instance().AddPermanentRes(DefaultProperty.SINGLE_DOOR_PATH);
            //踢脚线
            ResourceManager.Instance().AddPermanentRes(DefaultProperty.SKIRTINGLINE_PATH);
            //窗
            ResourceManager.Instance().AddPermanentRes(DefaultProperty.WINDOW_PATH);
        }

        /// <summary>
        /// Writes one multi-line hardware report (OS, CPU, memory, GPU) to the Unity log at the end
        /// of Init.
        /// </summary>
        void SystemInfoPrintf()
        {          
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SystemInfo : ************************");
            sb.AppendLine("\t OS :                 " + SystemInfo.operatingSystem);
            sb.AppendLine("\t DeviceModel :        " + SystemInfo.deviceModel);
            sb.AppendLine("\t DeviceName :         " + SystemInfo.deviceName);
            sb.AppendLine("\t CPU Type :           " + SystemInfo.processorType);   
            sb.AppendLine("\t CPU Frequency :      " + SystemInfo.processorFrequency);  
            sb.AppendLine("\t CPU Core :           " + SystemInfo.processorCount);  
            sb.AppendLine("\t SystemMemorySize :   " + SystemInfo.systemMemorySize);  
            sb.AppendLine("\t GraphicsName :       " + SystemInfo.graphicsDeviceName);  
            sb.AppendLine("\t GraphicsVersion :    " + SystemInfo.graphicsDeviceVersion);  
            sb.AppendLine("\t GraphicsMemorySize : " + SystemInfo.graphicsMemorySize);  
            sb.AppendLine("*************************************");
            Debug.Log(sb.ToString());
        }

        public override void Init()
        {
            // Designs, settings and exports write and read numbers as text, so they use one
            // number format whatever the machine's decimal separator is.
            CultureInfo culture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
            // Only the number format is replaced; the rest of the user's culture, such as date and
            // text rules, is kept.
            culture.NumberFormat = CultureInfo.InvariantCulture.NumberFormat;
            CultureInfo.CurrentCulture = culture;
            // Also set as the default for new threads, so worker threads parse and format numbers
            // the same way as the main thread.
            CultureInfo.DefaultThreadCurrentCulture = culture;
            // Base initialisation runs after the culture switch so it already sees the invariant
            // number format.
            base.Init();
            ZenFulcrum.EmbeddedBrowser.Browser.m_LoadWait = MinoLix.Core.TSingleton<LoadWaitForAnimation>.Instance().LoadWaitPanel;
            ExceptionHandler.SetUnhandledExceptionFilter();
            ConfigFileMgr.Instance().Init();
            MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.URLconfig>.Instance().InitInfo();

            // DefaultProperty must be initialised before the lines below read RENDERMODEL and
            // PIXEL_PER_METER from it.
            DefaultProperty.Init();

            UIController.Instance().SetOnCmdViewSet(OnSetCmdViewSet);
            TSingleton<OccCullingMgr>.Instance().Init();
            TSingleton<UIHelper>.Instance().InitResolution();
            TSingletonComponent<SystemManager>.Instance().pfLevel = (PerformanceLevel)DefaultProperty.RENDERMODEL;

            m_fMapPixelPerMeter = DefaultProperty.PIXEL_PER_METER;
            MinoLix.GlobalJSFunctions.Init();
            EmWebRequest.InitWebRequest();
            // Raises the .NET per-host limit on concurrent HTTP connections to 512 for the many
            // parallel web requests.
            ServicePointManager.DefaultConnectionLimit = 512;

            ThreadHelper.Init();

            // Starts the one-off server time coroutine; it needs the web request setup above to
            // have run first.
            InitServerTime();

            //报错处理
            ExceptionHandler.SetExceptionHandlingState();

            SetDefaultAssetToPermanent();

            SystemInfoPrintf();
        }

        /// <summary>
        /// Window message hook installed in PostInit: on WM_CLOSE the app exit goes through
        /// SystemOperationCtrl and true is returned, meaning the message is handled here; other
        /// messages return false.
        /// </summary>
        bool WndProcessClose(IntPtr hWnd, int msg, IntPtr wParam, IntPtr IParam)
        {
            if (msg == Win32Wrapper.WM_CLOSE)
            {
                MinoLix.Core.TSingleton<SystemOperationCtrl>.Instance().SysOperation(SysOperationType.ExitApp);
                return true;
            }
            return false;
        }

        public override void PostInit()
        {
            base.PostInit();
            // From here on, closing the window runs the app's own exit operation via
            // WndProcessClose.
            Win32Wrapper.InterceptMessage(WndProcessClose);

            // Set the FOV
            TSingleton<CameraManager>.Instance().RoamCameraFov = DefaultProperty.DEFAULT_FOV;

            // Mesh level above 1 allows a 500 MB cache, otherwise 100 MB.
            TSingleton<CacheManager>.Instance().MaxCacheSize_MB = DefaultProperty.MeshLevel > 1 ? 500 : 100;

			// SSAO is turned on for all three camera controllers only when the performance level's
			// numeric value is below 3.
			if((int)TSingletonComponent<SystemManager>.Instance().pfLevel<3)
			{
				GlobalObjectHelper.Instance().m_TopViewCamerCtrl.ActiveSSAOEffect(true);
				GlobalObjectHelper.Instance().m_OverlookCameraCtrl.ActiveSSAOEffect(true);
				GlobalObjectHelper.Instance().m_RoamCameraCtrl.ActiveSSAOEffect(true);
			}
            // Set Init state
            StateManager.Instance().GotoState(typeof(InitState));
        }
		
		#region ResolutionChanged
		/// <summary>
		/// Per-frame order: base tick, queued events, autosave, resolution check, occlusion
		/// culling, then any pending map render.
		/// </summary>
		public override void Tick(float deltaTime)
		{
			base.Tick(deltaTime);
            TSingleton<EventDispatcher>.Instance().Tick();
            TSingleton<SettingOperation>.Instance().AutoSaveTick();
            OnResoulutionChange();
            TSingleton<OccCullingMgr>.Instance().Tick();
			UpdateMapTexturePure();
		}
		#endregion
        
        /// <summary>
        /// Releases the single-instance mutex before the other subsystems shut down, then stops the
        /// server time request and closes materials, threads, database, culling and web requests.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            if (procMutex != IntPtr.Zero)
            {
                Win32Wrapper.ReleaseMutex(procMutex);
                procMutex = IntPtr.Zero;
            }
            ResetServerTime();
            MaterialPool.Instance().Clear();
            ThreadHelper.UnInit();
            DatabaseHelper.Instance().Close();
            TSingleton<OccCullingMgr>.Instance().Destroy();
            EmWebRequest.UnInitWebRequest(30000);
        }
        
		/// <summary>
		/// Returns null when the system's game loop is a different BaseGameLoop type.
		/// </summary>
		public static MainGameLoop Get()
        {
            return SystemManager.gameLoop as MainGameLoop;
        }
        
        /// <summary>
        /// Entry point for dropping or dragging a resource: returns silently on a null resource, a
        /// hit with no collider or a null callback, otherwise calls cbOnDrag with the placement or
        /// shows a message saying where the item belongs.
        /// </summary>
        public void ProcessDrag(HitResult hit, Resource dragRes, OnDragResource cbOnDrag, OnDragCall dragCall = null)
        {
            if (dragRes == null)
            {
                return;
            }
            if (hit.HitInfo.collider == null)
            {
                return;
            }
            if (null == cbOnDrag)
            {
                return;
            }
            // FloorHoleArea resources are not positioned; the callback gets true plus either the
            // hit polygon or a material-change wrapper for the hit model.
            if (dragRes.Position == (int)PlaceType.FloorHoleArea)//判断放置物体的类型
            {
                //放在floor上特殊物品
                HitPolygonInfo hitPolygon = hit.HitPolygon;
                if(null!=hitPolygon)
                {
                    cbOnDrag(dragRes,true,hitPolygon,Vector3.zero,default(Quaternion),null);
                    return;
                }
                var tmpHit3D = hit.HitObject3D;
                // A model qualifies only if it allows material changes; CeilingLine models are
                // excluded, and if nothing qualifies no callback is made.
                if (null != tmpHit3D && tmpHit3D.IsOpenMatChange)
                {
                    if (tmpHit3D is CeilingLine) return;
                    Spawn3DMaterialChange spMat = new Spawn3DMaterialChange(tmpHit3D, hit.MaterialIndex);
                    cbOnDrag(dragRes, true, spMat, Vector3.zero, default(Quaternion), null);
                }
            }
            else
            {
                // The optional pre-placement call runs for every position value except 9 and 6,
                // before the location is computed.
                if (dragRes.Position != 9 && dragRes.Position != 6 && dragCall != null)
                {
                    dragCall();
                }
                LogicObject owner = null;
                Vector3 vPos;
                Quaternion qRo;

                // On success the callback gets false, the computed owner, position and rotation,
                // and the hit model.
                if (AdjustLocation(hit, dragRes, out owner, out vPos, out qRo))
                {
                    cbOnDrag(dragRes, false, owner, vPos, qRo, hit.HitObject3D);
                }
                else
                {
                    // A failed placement shows a hint chosen by the place type; door and window
                    // types get a message chosen by the resource's map id.
                    switch ((PlaceType)dragRes.Position)
                    {
                        case PlaceType.Floor:
                            TSingleton<UIHelper>.Instance().LogMessage("请将该物体放置在地板上！");
                            break;
                        case PlaceType.Wall:
                            TSingleton<UIHelper>.Instance().LogMessage("请将该物体放置在墙上！");
                            break;
                        case PlaceType.Ceiling:
                        case PlaceType.DropCeiling:
                            TSingleton<UIHelper>.Instance().LogMessage("请将该物体放置在天花板或吊顶上！");
                            break;
                        case PlaceType.DoorAndWindow:
                            string message = DragWindoorMessage(dragRes);
                            TSingleton<UIHelper>.Instance().LogMessage(message);
                            break;
                        default:
                            TSingleton<UIHelper>.Instance().LogMessage("请将该物体放置在合适的位置！");
                            break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Public wrapper used to place a group of lights; its bool result is dropped and only the
        /// out values are returned.
        /// </summary>
        public void PressDragLightObjGroup(HitResult hit,Vector3 vSize, out LogicObject owner, out Vector3 vPos, out Quaternion qRo)
        {
            AdjustLightObjGroupLocation(hit, vSize, out owner, out vPos, out qRo);
        }

        string DragWindoorMessage(Resource res)
        {
            string message = "";
            // MapId must be a decimal integer string; int.Parse throws FormatException otherwise.
            int mapId = int.Parse(res.MapId);
            switch (mapId)
            {
                // These ids match the ones GetWindoorMapId gives each door or window drag type;
                // 111200 to 111500 exist only here and get stair-specific messages.
                case 110400:
                    message = "请将该物体放置在单开门上！";
                    break;
                case 110500:
                    message = "请将该物体放置在双开门上！";
                    break;
                case 110600:
                    message = "请将该物体放置在移门上！";
                    break;
                case 110700:
                    message = "请将该物体放置在普通窗上！";
                    break;
                case 110800:
                    message = "请将该物体放置在落地窗上！";
                    break;
                case 110900:
                    message = "请将该物体放置在飘窗上！";
                    break;
				case 111200:
					message = "请将该物体放置在楼梯柱子上！";
					break;
				case 111300:
					message = "请将该物体放置在楼梯头柱上！";
					break;
				case 111400:
					message = "请将该物体放置在楼梯扶手上！";
					break;
				case 111500:
					message = "请将该物体放置在楼梯扶手拐角上！";
					break;
                default:
                    message = "请将该物体放置在合适的位置！";
                    break;
            }
            return message;
        }

        /// <summary>
        /// Maps a door or window's drag type to the id that resources are compared against in
        /// AdjustWindoor; types with no case give 0.
        /// </summary>
        int GetWindoorMapId(WinDoorBase obj)
        {
			MinoLix.Game.WinDoor.DragType type = obj.GetDragInfo().m_eType;
            int mapId = 0;
            switch (type)
            {
				case MinoLix.Game.WinDoor.DragType.SingleDoor:
                    {
                        mapId = 110400;
                    }
                    break;
				case MinoLix.Game.WinDoor.DragType.DoubleDoor:
                    {
                        mapId = 110500;
                    }
                    break;
				case MinoLix.Game.WinDoor.DragType.MoveableDoor:
                    {
                        mapId = 110600;
                    }
                    break;
				case MinoLix.Game.WinDoor.DragType.NormalWindow:
                    {
                        mapId = 110700;
                    }
                    break;
				case MinoLix.Game.WinDoor.DragType.FrenchWindow:
                    {
                        mapId = 110800;
                    }
                    break;
				case MinoLix.Game.WinDoor.DragType.BayWindow:
                    {
                        mapId = 110900;
                    }
                    break;
                default:
                    mapId = 0;
                    break;


            }
            return mapId;
        }

        /// <summary>
        /// A door or window resource can go only onto an existing door or window whose type id
        /// equals the resource's MapId, e.g. a single door (110400) accepts only resources with
        /// MapId "110400".
        /// </summary>
        bool AdjustWindoor(HitResult hit, Resource res)
        {
            if (!(hit.HitObject3D is WinDoorBase))
            {
                return(false);
            }
            int mapId = GetWindoorMapId((WinDoorBase)hit.HitObject3D);
            if (mapId == int.Parse(res.MapId))
            {
                return(true);
            }
            return(false);
        }

        /// <summary>
        /// Always returns true; the cases only change owner, height and rotation. Hitting bare wall
        /// snaps height to the floor base and faces the item along the wall normal.
        /// </summary>
        bool AdjustFloorLocation(HitResult hit, Vector3 vSize, out LogicObject owner, out Vector3 vPos, out Quaternion qRot)
        {
            owner = null;
            vPos = hit.HitInfo.point;
            qRot = Quaternion.identity;

            if (hit.HitObject3D == null && hit.HitPolygon != null)
            {
                if (hit.HitPolygon.PolyFlag == PolygonFlags.Wall
                    || hit.HitPolygon.PolyFlag == PolygonFlags.OuterWall)
                {
                    Wall wall = hit.HitPolygon.ObjRelated as Wall;
                    if (hit.HitPolygon.PolyFlag == PolygonFlags.Wall)
                    {
                        // Inner walls have two faces; the face picked by the hit normal decides
                        // which owner the item belongs to, while outer walls leave owner null.
                        owner = wall.GetFaceOwner(hit.HitPolygon.Normal);
                        vPos.y = wall.GetOwner<Floor>().GetStartHeight();
                    }
                    else
                    {
                        vPos.y = wall.GetOwner<Floor>().GetStartHeight();
                    }
                    Quaternion q = Quaternion.LookRotation(Vector3.forward);
                    Quaternion p = Quaternion.LookRotation((Vector3)hit.HitPolygon.Normal);
                    // RotateTowards with 360 degrees can always reach the target, so qRot ends up
                    // equal to the rotation looking along the wall normal.
                    qRot = Quaternion.RotateTowards(q, p, 360.0f);
                    Vector3 offset = new Vector3(vSize.x * 0.5f, 0, vSize.z * 0.5f);
                    Matrix4x4 matFace = Matrix4x4.TRS(Vector3.zero, qRot, Vector3.one);
                    // Moves the point by half the footprint in x and z, turned into the wall's
                    // frame. Example: size (1, _, 0.6) with a normal of +z gives an offset of
                    // (0.5, 0, 0.3).
                    vPos += matFace.MultiplyVector(offset);
                }
                else if (hit.HitPolygon.PolyFlag == PolygonFlags.Ceiling)
                {
                    owner = hit.HitPolygon.ObjRelated;
                    // Height is the floor's start height; position x and z stay at the hit point.
                    vPos.y = owner.GetOwner<Floor>().GetStartHeight();
                }
                else
                {
                    owner = hit.HitPolygon.ObjRelated;
                }
            }
            else if (hit.HitObject3D != null)
            {
                // On a drop ceiling model the item is set to the current floor's base height; on
                // other models only an exactly upward normal keeps the hit height, otherwise the
                // hit point is used as is.
                if (hit.HitObject3D.GetSpawnInfo().GetPlaceType() == PlaceType.DropCeiling)
                {
                    vPos.y = House.Instance().GetCurrentFloor().GetStartHeight();
                }
                else if (Vector3.Dot(hit.HitInfo.normal, Vector3.up).Equals(1.0f))
                {//如果法向量朝上
                    vPos.y = hit.HitInfo.point.y;
                }
            }//放自素材上如地毯，spawn3d的vPos的y坐标不需修正
            return(true);
        }

        /// <summary>
        /// A wall item is accepted on bare inner or outer wall, on any placed model, or on a
        /// vertical wall face mesh; other polygon or mesh hits return false.
        /// </summary>
        bool AdjustWallLocation(HitResult hit, Vector3 vSize, out LogicObject owner, out Vector3 vPos, out Quaternion qRot)
        {
            owner = null;
            vPos = hit.HitInfo.point;
            qRot = Quaternion.identity;
            if (hit.HitObject3D == null && hit.HitPolygon != null)//墙上的空白处
            {
                if (hit.HitPolygon.PolyFlag != PolygonFlags.Wall
                    && hit.HitPolygon.PolyFlag != PolygonFlags.OuterWall)
                {
                    return(false);
                }
                owner = hit.HitPolygon.ObjRelated;
                Quaternion q0 = Quaternion.LookRotation(Vector3.forward);
                Quaternion p0 = Quaternion.LookRotation((Vector3)hit.HitPolygon.Normal);
                // Faces the item along the wall normal, the same way as in AdjustFloorLocation.
                qRot = Quaternion.RotateTowards(q0, p0, 360.0f);
            }
            else if (hit.HitObject3D != null)//墙上已放的模型
            {//争对goods类和windoor类之间做特殊处理
                Spawn3D logicObject = hit.HitObject3D;//选中的模型
                // On a placed model the item takes that model's rotation and keeps the hit point
                // as its position.
                qRot = logicObject.GetRotation();
                if (hit.HitObject3D.GetSpawnInfo().GetPlaceType() == PlaceType.Wall)
                {
                    if (Vector3.Dot(hit.HitInfo.normal, Vector3.up) > 0.999f)
                    {//如果法向量朝上 如吊灯
                        vPos.y = hit.HitInfo.point.y;
                        return true;
                    }

					return true;
                }
            }
            else if (hit.HitCustomMesh != null)//在BSPMesh上
            {
                // Wall face meshes give their own normal; any other custom mesh rejects the drop.
                if (hit.HitCustomMesh.Owner is WallFaceArea)//竖直墙面
                {
                    WallFaceArea wallFaceArea = (hit.HitCustomMesh.Owner as WallFaceArea);
                    Quaternion q0 = Quaternion.LookRotation(Vector3.forward);
                    Quaternion p0 = Quaternion.LookRotation(wallFaceArea.GetNormal());
                    qRot = Quaternion.RotateTowards(q0, p0, 360.0f);
                    vPos = hit.HitInfo.point;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        //vSize为拖拽物体Size
        bool AdjustCeilingLocation(HitResult hit, Vector3 vSize, PlaceType eType, out LogicObject owner, out Vector3 vPos, out Quaternion qRot)
        {
            owner = null;
            vPos = hit.HitInfo.point;
            qRot = Quaternion.identity;

            if (hit.HitObject3D == null && hit.HitPolygon != null)
            {
                // Ceiling, floor, area top and drop ceiling faces are accepted; the height is the
                // top of the floor minus the owner's ceiling thickness when it has one.
                PolygonFlags eFlags = hit.HitPolygon.PolyFlag;
                if (eFlags == PolygonFlags.Ceiling || eFlags == PolygonFlags.Floor
                    || eFlags == PolygonFlags.Area_Top
                    || DropCeiling.CanMoveInDropCeiling(eFlags))
                {
                    float fThick = 0;
                    owner = hit.HitPolygon.ObjRelated;
                    Floor floor = null;
                    if (owner is Room)
                    {
                        floor = (owner as Room).GetOwner<Floor>();
                    }
                    else if (owner is Area)
                    {
                        // For an area the floor is found via its tile's room.
                        floor = (TSingleton<AreaOperation>.Instance().GetTile(owner as Area)).GetOwner<Room>().GetOwner<Floor>();
                    }
                    else if (owner is DropCeiling)
                    {
                        floor = House.Instance().GetCurrentFloor();
                        fThick = (owner as DropCeiling).Thickness;
                    }
                    else if (owner is SimpleDropCeiling)
                    {
                        floor = House.Instance().GetCurrentFloor();
                        fThick = (owner as SimpleDropCeiling).pCeilingData.Thickness;
                    }
                    else
                    {
                        floor = House.Instance().GetCurrentFloor();
                    }
                    if (floor != null)
                    {
                        // Example: floor start 3.0, height 2.8 and drop ceiling thickness 0.1 give
                        // y = 5.7.
                        vPos.y = floor.GetStartHeight() + floor.GetHeight() - fThick;
                    }
                }
                else
                {
                    return false;
                }
            }
            else if (hit.HitObject3D != null && eType == PlaceType.DropCeiling)//拖动东西的时候，不鼠标抬起的时候
            {
                PlaceType hitPlaceType = hit.HitObject3D.GetSpawnInfo().GetPlaceType();
                if (hitPlaceType == PlaceType.Ceiling || hitPlaceType == PlaceType.DropCeiling)
                {//如果鼠标的点还是在物品上
                    vPos.y = hit.HitInfo.point.y;
                }
                else//如果鼠标的点还不在物品上
                {
                    // When the hit model isn't a ceiling item, the item goes to the top of the
                    // model's room's floor, or of the current floor when the model has no room.
                    owner = hit.HitObject3D.GetOwner<Room>();
                    if (owner != null)
                    {
                        Floor floor = (owner as Room).GetOwner<Floor>();
                        vPos.y = floor.GetStartHeight() + floor.GetHeight();
                    }
                    else
                    {
                        Floor floor = House.Instance().GetCurrentFloor();
                        vPos.y = floor.GetStartHeight() + floor.GetHeight();
                    }
                }
            }
            else if (hit.HitCustomMesh != null && hit.HitCustomMesh.Owner is Area)
            {
                // A floor area mesh puts the item at the top of its room's floor; without a tile
                // or room the hit point is left unchanged.
                TileArea tile = TSingleton<AreaOperation>.Instance().GetTile(hit.HitCustomMesh.Owner as Area);
                if (tile != null)
                {
                    owner = tile.GetOwner<Room>();
                    if (owner != null)
                    {
                        Floor floor = owner.GetOwner<Floor>();
                        vPos.y = floor.GetStartHeight() + floor.GetHeight();
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Cupboard door faces and drawers go onto inner wall faces facing the wall normal, or onto
        /// placed models taking their rotation and room; outer walls reject them.
        /// </summary>
        bool AdjustCupboardLocation(HitResult hit, Vector3 vSize, out LogicObject owner, out Vector3 vPos, out Quaternion qRot)
        {
            owner = null;
            vPos = hit.HitInfo.point;
            qRot = Quaternion.identity;
            if (hit.HitObject3D == null && hit.HitPolygon != null)//墙上的空白处
            {
                if (hit.HitPolygon.PolyFlag != PolygonFlags.Wall)
                {
                    return(false);
                }
                owner = hit.HitPolygon.ObjRelated;
                Quaternion q0 = Quaternion.LookRotation(Vector3.forward);
                Quaternion p0 = Quaternion.LookRotation((Vector3)hit.HitPolygon.Normal);
                qRot = Quaternion.RotateTowards(q0, p0, 360.0f);
            }
            else if (hit.HitObject3D != null)//墙上已放的模型
            {
                qRot = hit.HitObject3D.GetRotation();
                owner = hit.HitObject3D.GetOwner<Room>();
                if (hit.HitObject3D.GetSpawnInfo().GetPlaceType() != PlaceType.Invalid)//墙上已放的模型
                {//争对goods类和windoor类之间做特殊处理
                    if (Vector3.Dot(hit.HitInfo.normal, Vector3.up) > 0.999f)
                    {//如果法向量朝上
                        vPos.y = hit.HitInfo.point.y;
                        return true;
                    }
					return true;
                }
            }
            return(true);
        }

        /// <summary>
        /// Handles only change owner and rotation when a model is hit; any other hit keeps the raw
        /// hit point and is accepted.
        /// </summary>
        bool AdjustDoorLocation(HitResult hit, Vector3 vSize, out LogicObject owner, out Vector3 vPos, out Quaternion qRot)
        {
            owner = null;
            vPos = hit.HitInfo.point;
            qRot = Quaternion.identity;

            if (hit.HitObject3D != null)//墙上已放的模型
            {
                qRot = hit.HitObject3D.GetRotation();
                owner = hit.HitObject3D.GetOwner<Room>();
                if (hit.HitObject3D.GetSpawnInfo().GetPlaceType() != PlaceType.Invalid)//墙上已放的模型
                {//争对goods类和windoor类之间做特殊处理
                    if (Vector3.Dot(hit.HitInfo.normal, Vector3.up) > 0.999f)
                    {//如果法向量朝上
                        vPos.y = hit.HitInfo.point.y;
                        return true;
                    }
					return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Pillar items are accepted only on an existing Pillar model; position and rotation stay
        /// as the hit gives them.
        /// </summary>
        bool AdjustPillarLocation(HitResult hit)
        {
            if(hit.HitObject3D!=null&&hit.HitObject3D is Pillar)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        //针对灯光组放置
        bool AdjustLightObjGroupLocation(HitResult hit, Vector3 vSize, out LogicObject owner, out Vector3 vPos, out Quaternion qRot)
        {
            owner = null;
            vPos = hit.HitInfo.point;
            qRot = Quaternion.identity;

            if (hit.HitObject3D == null && hit.HitPolygon != null)//面上的空白处
            {
                if (hit.HitPolygon.PolyFlag == PolygonFlags.Wall
                    || hit.HitPolygon.PolyFlag == PolygonFlags.OuterWall)
                {
                    Wall wall = hit.HitPolygon.ObjRelated as Wall;
                    if (hit.HitPolygon.PolyFlag == PolygonFlags.Wall)
                    {
                        owner = wall.GetFaceOwner(hit.HitPolygon.Normal);
                        // The height uses the wall's floor start but the current floor's height,
                        // so it assumes the same height on both floors.
                        vPos.y = hit.HitPolygon.ObjRelated.GetOwner<Floor>().GetStartHeight()+House.Instance().GetCurrentFloor().GetHeight()-0.1f;
                    }
                    else
                    {
                        owner = wall.GetOwner<Floor>();
                        vPos.y = (owner as Floor).GetStartHeight()+ House.Instance().GetCurrentFloor().GetHeight()- 0.1f;
                    }
					qRot = Quaternion.identity;
					Vector3 offset = new Vector3(vSize.x * 0.5f, 0, vSize.z * 0.5f);
                    Matrix4x4 matFace = Matrix4x4.TRS(Vector3.zero, qRot, Vector3.one);
                    vPos += matFace.MultiplyVector(offset);
                }
                else if (hit.HitPolygon.PolyFlag == PolygonFlags.Ceiling)
                {
                    owner = hit.HitPolygon.ObjRelated;
                    vPos.y = hit.HitPolygon.ObjRelated.GetOwner<Floor>().GetStartHeight()+ House.Instance().GetCurrentFloor().GetHeight()- 0.1f;
                }
                else
                {
                    Floor floor = House.Instance().GetCurrentFloor();
                    vPos.y = floor.GetStartHeight()+ floor.GetHeight() - 0.1f;
                }
            }
            else if (hit.HitObject3D != null) //三维模型
            {
                if (hit.HitObject3D.GetSpawnInfo().GetPlaceType() == PlaceType.DropCeiling)//吊顶应该取上面的“最高高度”
                {
                    // Under a drop ceiling the light also drops by the hit model's bounding
                    // height, e.g. a 0.3 m tall ceiling at 5.8 top puts the light at 5.4.
                    vPos.y = House.Instance().GetCurrentFloor().GetStartHeight() + House.Instance().GetCurrentFloor().GetHeight() - hit.HitObject3D.GetBounds().size.y - 0.1f;
                }
                else//常规内容,重新按房间取（可能只有地板，而没有搭房间结构）
                {
                    owner = hit.HitObject3D.GetOwner<Room>();
                    if (owner != null && owner.GetOwner<Floor>() != null)
                    {
                        vPos.y = owner.GetOwner<Floor>().GetStartHeight()+ owner.GetOwner<Floor>().GetHeight()- 0.1f;
                    }
                    else
                    {
                        Floor floor = House.Instance().GetCurrentFloor();
                        vPos.y = floor.GetStartHeight()+ floor.GetHeight() - 0.1f;
                    }
                }
            }
            else if (hit.HitCustomMesh != null) //地面Mesh  点击道具模型
            {
                // Walks mesh owner to tile area to room to floor; if any link is null the current
                // floor is used instead.
                bool fromArea = false;
                owner = hit.HitCustomMesh.Owner;
                if (owner != null)
                {
                    owner = owner.GetOwner<TileArea>();
                }
                if (owner != null)
                {
                    owner = owner.GetOwner<Room>();
                }
                if (owner != null)
                {
                    owner = owner.GetOwner<Floor>();
                    fromArea = true;
                }
                if(owner != null && fromArea)
                {
                    vPos.y = (owner as Floor).GetStartHeight() + (owner as Floor).GetHeight() - 0.1f;
                }
                else
                {
                    Floor floor = House.Instance().GetCurrentFloor();
                    vPos.y = floor.GetStartHeight()+ floor.GetHeight() - 0.1f;
                }
                return(true);
            }
            return(true);
        }

        /// <summary>
        /// Picks the helper by the resource's place type, with its X, Y and Z passed as the size;
        /// unknown types are logged and rejected.
        /// </summary>
        bool AdjustLocation(HitResult hit, Resource dragRes, out LogicObject owner, out Vector3 vPos, out Quaternion qRot)
        {
            owner = null;
            vPos = hit.HitInfo.point;
            qRot = Quaternion.identity;

            PlaceType placeType = (PlaceType)dragRes.Position;
            // The size vector is built from the resource's X, Y, Z fields in that order.
            Vector3 vSize = new Vector3(dragRes.X, dragRes.Y, dragRes.Z);

            if (placeType == PlaceType.Floor)
            {
                return AdjustFloorLocation(hit, vSize, out owner, out vPos, out qRot);
            }
            else if (placeType == PlaceType.Wall)
            {
                return AdjustWallLocation(hit, vSize, out owner, out vPos, out qRot);
            }
            else if (placeType == PlaceType.Ceiling 
                || placeType == PlaceType.DropCeiling)
            {
                return AdjustCeilingLocation(hit, vSize, placeType, out owner, out vPos, out qRot);
            }
            else if (placeType == PlaceType.FCL_DoorFace
                || placeType == PlaceType.FCL_Drawer)
            {
                return AdjustCupboardLocation(hit, vSize, out owner, out vPos, out qRot);
            }
            else if (placeType == PlaceType.FCL_Handle)
            {
                return AdjustDoorLocation(hit, vSize, out owner, out vPos, out qRot);
            }
            else if (placeType == PlaceType.Pillar)
            {
                return AdjustPillarLocation(hit);//当前只修改放置判定，位置姿势暂时不改动
            }
            else if (placeType == PlaceType.DoorAndWindow)
            {
                return AdjustWindoor(hit, dragRes);
            }
            else
            {
                Debug.LogWarning("[MainGameLoop.AdjustLocation] invalid PlaceType found: " + placeType);
            }
            return(false);
        }

        /// <summary>
        /// Start at 0, so the first Tick always counts as a resolution change and sets the FOV and
        /// culling size once.
        /// </summary>
        int m_preScreenWidth;
        int m_preScreenHeight;
        void OnResoulutionChange()
        {
            if (Screen.width != m_preScreenWidth
                || Screen.height != m_preScreenHeight)
            {
                m_preScreenWidth = Screen.width;
                m_preScreenHeight = Screen.height;
                float currentfov = TSingleton<CameraManager>.Instance().RoamCameraFov;
                // The roam camera FOV is reapplied with the new size even when the occlusion
                // culling step below is skipped.
                TSingleton<CameraManager>.Instance().SetRoamCameraFOV(currentfov, m_preScreenWidth, m_preScreenHeight);
                // Odd sizes, e.g. 1921x1080, skip the culling resolution update; it then runs on
                // the next change to an even size.
                if ((m_preScreenWidth % 2 != 0) || (m_preScreenHeight % 2 != 0))
                {
                    //当是奇数时调整渲染源的分辨率，Unity会崩溃
                    return;
                }
                TSingleton<OccCullingMgr>.Instance().UpdateResolution(m_preScreenWidth, m_preScreenHeight);
            }
        }
        
        /// <summary>
        /// Console command: reports how many Animator components exist and writes each one's
        /// GameObject name to animators.txt in the working directory, overwriting the file.
        /// </summary>
        [Console]
        public static void Animates()
        {
            Animator[] animators = UnityEngine.Object.FindObjectsOfType<Animator>();
            if (animators.Length == 0)
            {
                TSingleton<UIHelper>.Instance().LogMessage("没有动画组件");
                return;
            }
            TSingleton<UIHelper>.Instance().LogMessage("动画组件共有" + animators.Length+ "个");
            using (FileStream fs = new FileStream("animators.txt", FileMode.Create))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    for (int i = 0; i < animators.Length; i++)
                    {
                        Animator animator = animators[i];
                        sw.WriteLine(animator.gameObject.name);
                    }
                }
            }
        }

        /// <summary>
        /// UI types that the base loop leaves alone when it resets UIs; returned by
        /// ResetIgnoredUIs.
        /// </summary>
        Type[] noResetTypes { get; } = new Type[] {
            typeof(UnityEngine.UI.InputField),
            typeof(ZenFulcrum.EmbeddedBrowser.Browser)
        };
        public override System.Type[] ResetIgnoredUIs()
        {
            return noResetTypes;
        }

        /// <summary>
        /// Fixed name shared by every instance, so the second process opens the same named mutex
        /// the first created.
        /// </summary>
        string uniqueMutexName { get { return "48b604bf945663ecd91708264a404673"; } }
        public override bool CheckMultiInstance()
        {
            // The last Win32 error right after CreateMutexW tells whether the named mutex already
            // existed; that case releases the handle, shows an information box and returns false.
            procMutex = MinoLix.Utility.Win32Wrapper.CreateMutexW(IntPtr.Zero, 0, uniqueMutexName);
            if (Marshal.GetLastWin32Error() == 183)
            {
                MinoLix.Utility.Win32Wrapper.ReleaseMutex(procMutex);
                procMutex = IntPtr.Zero;
                Win32Wrapper.ShowMessageBox("程序已启动 ", "警告", MB_DialogType.MB_OK | MB_DialogType.MB_ICONINFORMATION);
                return false;
            }
            return true;
        }

        #region 服务器时间：
        /// <summary>
        /// Stops any pending request and clears the time in the HTTP header; OnExit calls this.
        /// </summary>
        public static void ResetServerTime()
        {
            if (s_TimeGetter != null)
            {
                s_TimeGetter.ForceFinish("Reset");
                s_TimeGetter = null;
            }
            MinoLix.Impl.HttpHeader.setServerTime(null);
        }
        public static void InitServerTime()
        {
            // only Get one time
            TSingletonComponent<SystemManager>.Instance().StartCoroutine(GetServerTimeAsync());
        }
        static System.Collections.IEnumerator GetServerTimeAsync()
        {
            // The getter is stored statically before yielding so ResetServerTime can stop it while
            // it waits.
            s_TimeGetter = MinoLix.Impl.ServerTimeGetter.CreateAsync();
            yield return new AsyncNetOp(s_TimeGetter);
            // After the network operation finishes, its time is put into the HTTP header helper
            // for later requests.
            MinoLix.Impl.HttpHeader.setServerTime(s_TimeGetter.GetTime());
        }
        #endregion

        #endregion
    }
}
