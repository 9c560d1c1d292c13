/*
 * Presents the top-down lighting editor: it keeps area lights in one layer and spot and point
 * lights in another, draws them with GLDraw on every render, and hit-tests mouse positions against
 * screen-space polygons built by projecting world points through the top-view camera. Mouse
 * presses are routed in a fixed priority order into Lights2DOperation drags, rotations, sun moves
 * and rectangle selection. Each drag opens an AMT_Light2D undo action on button down that the
 * matching branch of OnLButtonUp closes. Selection state lives in the SelectionManager and
 * LightsEditOperation singletons. PostInit must cache the camera, and InitLightLayer or
 * SetHSLightLayer must build the layers, before lights are drawn or hit-tested.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using MinoLix.UIMgr;
using MinoLix.Core;
using MinoLix.CameraMgr;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.HSLights2D;
using MinoLix.Game.HSLightLayers;
using MinoLix.Game.RightMenu;
using MinoLix.HSAction;
using MinoLix.Tool;
using MinoLix.HUD;

namespace MinoLix.LightsEdit
{
    /// <summary>
    /// Implements IObserver so that OnNotify can react to delete events sent by lights; all other
    /// input arrives through the ViewPresenter mouse overrides below.
    /// </summary>
    class LightsEditTopView : ViewPresenter, IObserver
    {
        /// <summary>
        /// Cached in PostInit; every projection in this class goes through it, and the draw methods
        /// skip drawing when a different ExtraRenderCamera is active.
        /// </summary>
        Camera m_topViewCamera = null;
        /// <summary>
        /// Color32 values convert implicitly to Color; the fill colour carries alpha 120 so it
        /// stays translucent under the fully opaque outline, selection and control-point colours.
        /// </summary>
        private Color m_cLightsColor = new Color32(251, 215, 9, (byte)120);             //灯光光圈颜色
        private Color m_cLightsLineColor = new Color32(251, 215, 9, (byte)255);         //灯光线条颜色
        private Color m_cSelectLightColor = new Color32(6, 152, 255, (byte)255);        //选中颜色
        private Color m_cSunOffColor = new Color32(197, 171, 139, 255);                 //太阳关闭时颜色
        private Color m_cLightCtrlColor = new Color32(73, 255, 232, (byte)255);         //灯光控制点颜色
        /// <summary>
        /// Initialised true and read only by DrawHSLights, which draws the sun each frame while it
        /// stays true.
        /// </summary>
        private bool m_bIsDayTime = true;                                               //是否是白天
        private enum MouseBtnType
        {
            MLeft, MRight
        }
        /// <summary>
        /// While true, OnMouseMove returns before forwarding the position, so no drag operation
        /// follows the mouse while the middle button is held.
        /// </summary>
        bool m_bIsMiddleBtnPress = false;
        /// <summary>
        /// Recorded on every left press that gets past the gizmo check; MultipleOperation uses it
        /// as one corner of the selection rectangle and the live mouse position as the other.
        /// </summary>
        Vector2 m_vClick = Vector2.zero;                                                //鼠标点击的初始位置
        /// <summary>
        /// Set on left release after a multi-select drag or a rectangle selection and cleared by
        /// the final branch of OnLButtonDown; DrawRectCtrlPoint draws the selection bounds only
        /// while it is true.
        /// </summary>
        bool m_bIsDrawRect = false;                                                     //是否绘制矩形
        //按灯光类型分
        LightLayer m_AreaLightLayer;
        /// <summary>
        /// Spot and point lights share this layer, so drawing and hit testing switch on each
        /// light's LightType.
        /// </summary>
        LightLayer m_SpotAndPointLayer;
        /// <summary>
        /// 未使用到的7系灯光
        /// </summary>
        LightLayer m_FixedLayer;
        /// <summary>
        /// The layer properties let other code, including AddLightToList, add lights to the layers
        /// without replacing them.
        /// </summary>
        public LightLayer AreaLightLayer
        {
            get { return m_AreaLightLayer; }
        }
        public LightLayer SpotAndPointLayer
        {
            get { return m_SpotAndPointLayer; }
        }
        public LightLayer FixedLayer
        {
            get { return m_FixedLayer; }
        }
        /// <summary>
        /// Fetches the top-view controller from CameraManager and caches its camera; until this
        /// runs, drawing and every hover test return early because the camera is null.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();
            TopViewCamera camCtrl = TSingleton<CameraManager>.Instance().GetCtrl(CameraState.CS_TopView) as TopViewCamera;
            m_topViewCamera = camCtrl.GetCamera();
        }

        protected override void OnShow()
        {
            base.OnShow();
        }

        /// <summary>
        /// 初始化7系灯光图层
        /// </summary>
        public void InitLightLayer()
        {
            // Builds both layers from the current floor's own lights, then appends the children of
            // every lights object group by type. Grouped lights are therefore drawn and hit-tested
            // alongside ungrouped ones.
            Floor floor = House.Instance().GetCurrentFloor();
            m_AreaLightLayer = new LightLayer(floor.GetAllAreaLights(false));
            m_SpotAndPointLayer = new LightLayer(floor.GetAllSpotAndPointLights(false));
            List<ObjectGroup> lstLightsGroup = floor.GetAllLightsObjGroups(false);
            for (int i = 0; i < lstLightsGroup.Count; i++)
            {
                List<Spawn3D> lstLight = lstLightsGroup[i].Children;
                AddHSLightLayer(lstLight);
            }
            // The fixed layer is reset to empty on every rebuild, so IsInFixedLayer returns false
            // until something adds to it.
            m_FixedLayer = new LightLayer();
        }

        /// <summary>
        /// Sorts each child into the area layer or the spot/point layer by type and ignores any
        /// other type. Both layers must already exist. Each child is cast with as EmLight, so the
        /// list is expected to hold lights only.
        /// </summary>
        public void AddHSLightLayer(List<Spawn3D> lstLight)
        {
            for (int i = 0; i < lstLight.Count; i++)
            {
                EmLight light = lstLight[i] as EmLight;
                switch (light.GetLightType())
                {
                    case LightType.Area: m_AreaLightLayer.AddLight(light); break;
                    case LightType.Point:
                    case LightType.Spot: m_SpotAndPointLayer.AddLight(light); break;
                }
            }
        }
        /// <summary>
        /// 设置7系灯光图层
        /// </summary>
        public void SetHSLightLayer(List<EmLight> lstHSLights, List<ObjectGroup> logicGroup)
        {
            // Replaces both layers with lights filtered from the given list, then appends the
            // children of the given groups. For example, [Area A, Spot S, Point P] gives an area
            // layer [A] and a spot/point layer [S, P]. Unlike InitLightLayer, the fixed layer is
            // left as it is.
            List<EmLight> lstArea = lstHSLights.Where(light => light.GetLightType() == LightType.Area).ToList();
            if (lstArea != null) m_AreaLightLayer = new LightLayer(lstArea);
            List<EmLight> lstSpotandPoint = lstHSLights.Where(light => light.GetLightType() == LightType.Spot || light.GetLightType() == LightType.Point).ToList();
            if (lstSpotandPoint != null) m_SpotAndPointLayer = new LightLayer(lstSpotandPoint);
            for (int i = 0; i < logicGroup.Count; i++)
            {
                List<Spawn3D> lstLight = logicGroup[i].Children;
                AddHSLightLayer(lstLight);
            }
        }

        /// <summary>
        /// Looks up the LightsEditTopView registered with UIController instead of using this
        /// instance, then adds the light to the matching layer; types other than Point, Spot and
        /// Area are ignored.
        /// </summary>
        public void AddLightToList(EmLight light)
        {
            switch (light.GetLightType())
            {
                case LightType.Point:
                case LightType.Spot:
                    LightsEditTopView view = TSingleton<UIController>.Instance().GetView<LightsEditTopView>();
                    view.SpotAndPointLayer.AddLight(light);
                    break;
                case LightType.Area:
                    view = TSingleton<UIController>.Instance().GetView<LightsEditTopView>();
                    view.AreaLightLayer.AddLight(light);
                    break;
            }
        }

        /// <summary>
        /// Leaving the view hides the right-click menu and closes the sun settings web view, so
        /// neither stays on screen afterwards.
        /// </summary>
        protected override void OnHide()
        {
            base.OnHide();
            TSingleton<RightMenuImplement>.Instance().HideMenu();
            TSingleton<UIHelper>.Instance().ShowVraySunSettingWebView(false, null);
        }

        /// <summary>
        /// Acts only when the sender is an EmLight and the event is an ObjDeleteEvent; the light is
        /// then removed from the current floor's associated-light bookkeeping, and all other
        /// notifications are ignored.
        /// </summary>
        public void OnNotify(object sender, ObservedEvent e)
        {
            EmLight light = sender as EmLight;
            if (light == null) return;
            if (e is ObjDeleteEvent)
            {
                House.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.RemoveAssociatedLights(light);
            }
        }

        /// <summary>
        /// The middle-button handlers only toggle the flag that OnMouseMove checks, and they always
        /// return false.
        /// </summary>
        public override bool OnMButtonDown(Vector3 pos)
        {
            m_bIsMiddleBtnPress = true;
            return false;
        }

        public override bool OnMButtonUp(Vector3 pos)
        {
            m_bIsMiddleBtnPress = false;
            return false;
        }

        /// <summary>
        /// The checks run in priority order: the 3D axis gizmo, the selected light's rotation
        /// handle, the selected group's handle, the sun, an area-light control point, a light body,
        /// and finally empty space. The first match wins, so a press on a handle that overlaps
        /// another light rotates rather than reselects. Every branch that starts a drag also begins
        /// the undo action that OnLButtonUp later ends.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            // When the gizmo takes the press, nothing else runs, not even the m_vClick update.
            if (TSingleton<Axis3D>.Instance().OnLButtonDown(pos))
                return true;
            m_vClick = pos;
            EmLight light = TSingleton<LightsEditOperation>.Instance().SelectedLight;
            // Cleared on every press; only the multi-selection branch below sets it again.
            TSingleton<LightsEditOperation>.Instance().MultiSelect = false;
            // Point lights are excluded, so they never start a handle rotation; DrawPointLight
            // draws no handle for them either.
            if (light != null && (light.GetLightType() != LightType.Point) && IsHoverLightHandle(pos))
            {
                TSingleton<Lights2DOperation>.Instance().CurrentLight = light;
                TSingleton<Lights2DOperation>.Instance().BeginHandleOperation(pos);

                // The rotation undo is opened for the light that is selected now; OnLButtonUp
                // reads SelectedLight again to close it.
                OnRotateDown(light);
            }
            else if ((TSingleton<SelectionManager>.Instance().Selected0 as ObjectGroup) != null && IsHoverGroupHandle(pos) && !TSingleton<SelectionManager>.Instance().HasMultiSelected)
            {
                // Reached only when the first selected item is an ObjectGroup, the press lies
                // inside its handle square, and there is no multi-selection.
                ObjectGroup group = TSingleton<SelectionManager>.Instance().Selected0 as ObjectGroup;
                TSingleton<Lights2DOperation>.Instance().LightGroup = group;
                TSingleton<Lights2DOperation>.Instance().BeginGroupHandleOperation(pos);

                // The group's rotation undo is opened here and closed in the
                // IsGroupHandleOperation branch of OnLButtonUp.
                ActionManager.Get(ActionType.AMT_Light2D).Begin<HSAction.Spawn3DRotateAction>(group);
            }
            else if (IsHoverSunLight(pos))
            {
                // The sun drag is anchored on the centre of the floor's bounding rectangle;
                // DrawSunLight draws its connecting line from that same centre.
                Rect bound = House.Instance().GetCurrentFloor().GetBound();
                TSingleton<Lights2DOperation>.Instance().BeginSunOperation(pos, bound.center);
                // The sun's move is recorded for undo first, and then all light, group and general
                // selection is cleared, so the sun is the only object being edited.
                OnMoveDownSun(House.Instance().UnrealSun);
                TSingleton<LightsEditOperation>.Instance().SelectLight(null);
                TSingleton<LightsEditOperation>.Instance().SelectLightGroup(null);
                TSingleton<SelectionManager>.Instance().Clear();
                // When the sun panel is already open, this returns before the web view and panel
                // are shown again.
                if (TSingleton<UIController>.Instance().GetView<SunLightPanelView>().IsVisible())
                    return true;
                // The sun settings web view is shown only when the floor's light applied type is
                // Applied3dMaxVary; the panel is shown either way.
                if (House.Instance().GetCurrentFloor().CurrentLightAppliedType == LightAppliedType.Applied3dMaxVary)
                    TSingleton<UIHelper>.Instance().ShowVraySunSettingWebView(true, House.Instance().UnrealSun);
                TSingleton<UIHelper>.Instance().ShowSunLightEditPanelView(true);
            }
            else
            {
                EmLight hoveLight;
                int index;
                Vector3 point;
                // Control points of the selected area light are tested before any light body, so a
                // press on a corner or edge square starts a control-point drag instead of a move.
                if (IsHoveAreaLightCtrlPoint(pos, out hoveLight , out index, out point))
                {
                    // The drag is allowed only when the root's x Euler angle is within the
                    // 5-degree tolerance given to IsZeroFloat of 90 or 270, meaning the light lies
                    // parallel to the top-view plane. Unity reports Euler angles in the range 0 to
                    // 360.
                    if (CGMath.IsZeroFloat(Mathf.Abs(hoveLight.GetRoot().transform.rotation.eulerAngles.x) - 90f, 5f) || CGMath.IsZeroFloat(Mathf.Abs(hoveLight.GetRoot().transform.rotation.eulerAngles.x) - 270f, 5f))
                    {
                        TSingleton<Lights2DOperation>.Instance().BeginAreaLightCtrlOperation(hoveLight, pos, index, point);
                        OnDragMoveDown(hoveLight);
                    }
                    else
                    {
                        // For a tilted light, only a message is logged; no operation or undo
                        // action starts.
                        TSingleton<UIHelper>.Instance().LogMessage("当前灯光与顶视平面不平行，不支持拖动。", MessageColor.Black);
                    }
                }
                else if (IsHoverSpotLight(pos, out hoveLight) || IsHoverPointLight(pos, out hoveLight) || IsHoverAreaLight(pos, out hoveLight))
                {
                    // Spot lights are tried first, then point lights, then area lights. Lights in
                    // the fixed layer, and presses where Select returns false, leave the selection
                    // unchanged.
                    if (!IsInFixedLayer(hoveLight) && TSingleton<SelectionManager>.Instance().Select(hoveLight))
                    {
                        // A light that belongs to an object group drags its whole group, and the
                        // group becomes the selected light group.
                        if (ObjectGroupTemplate.IsObjectGroupItem(hoveLight))
                        {
                            ObjectGroup group = hoveLight.GetAttached() as ObjectGroup;
                            TSingleton<Lights2DOperation>.Instance().BeginObjectGroupOperation(group, pos);
                            OnMoveDown(group);
                            TSingleton<LightsEditOperation>.Instance().SelectLightGroup(group);
                        }
                        else if (TSingleton<SelectionManager>.Instance().HasMultiSelected)
                        {
                            // With several items selected, they move together as one multi-select
                            // operation, and the single SelectedLight is cleared.
                            TSingleton<LightsEditOperation>.Instance().MultiSelect = true;
                            TSingleton<Lights2DOperation>.Instance().BeginMultiSelectOperation(TSingleton<SelectionManager>.Instance().Selected, pos);
                            OnMoveDown(TSingleton<SelectionManager>.Instance().Selected);
                            TSingleton<LightsEditOperation>.Instance().SelectLight(null);
                        }
                        else if (TSingleton<SelectionManager>.Instance().Selected.Count > 0)
                        {
                            // With exactly one item selected, it is treated as the light to move
                            // and becomes the SelectedLight.
                            EmLight l = TSingleton<SelectionManager>.Instance().Selected[0] as EmLight;
                            TSingleton<Lights2DOperation>.Instance().BeginOperation(l, pos);
                            OnMoveDown(TSingleton<SelectionManager>.Instance().Selected);
                            TSingleton<LightsEditOperation>.Instance().SelectLight(l);
                        }
                        else
                        {
                            // Select succeeded but nothing ended up selected, so both the light
                            // and the group selection are cleared.
                            TSingleton<LightsEditOperation>.Instance().SelectLight(null);
                            TSingleton<LightsEditOperation>.Instance().SelectLightGroup(null);
                        }
                    }
                }
                else if (TSingleton<InputController>.Instance().GetKeyState() != PressedKey.Ctrl)
                {
                    // A press on empty space clears everything and starts a rubber-band selection.
                    // With Ctrl held, the current selection is kept and no rectangle starts.
                    TSingleton<LightsEditOperation>.Instance().SelectLight(null);
                    TSingleton<LightsEditOperation>.Instance().SelectLightGroup(null);
                    if(House.Instance().GetCurrentFloor().CurrentLightAppliedType == LightAppliedType.Applied3dMaxVary)
                        TSingleton<UIHelper>.Instance().ShowVraySunSettingWebView(false, null);
                    TSingleton<SelectionManager>.Instance().Clear();
                    TSingleton<Lights2DOperation>.Instance().BeginRectSelect();
                }
                // Every path through this final branch hides the sun panel and hides the
                // multi-selection bounds until the next release.
                TSingleton<UIHelper>.Instance().ShowSunLightEditPanelView(false);
                m_bIsDrawRect = false;
            }
            // Once past the gizmo check, the press is always reported as handled, whatever branch
            // ran.
            return true;
        }

        public override void OnResolutionChanged(float width, float height)
        {
            // The map texture is rebuilt through MainGameLoop whenever the screen size changes.
            MainGameLoop.Get().UpdateMapTexture();
        }

        /// <summary>
        /// Ends the first active operation found, checked in a fixed order, and closes the undo
        /// action begun on press; only one branch runs per release. The method returns false on
        /// every path that gets past the gizmo.
        /// </summary>
        public override bool OnLButtonUp(Vector3 pos)
        {
            if (TSingleton<Axis3D>.Instance().OnLButtonUp(pos))
                return true;
            // Read before any operation ends, so that OnRotateUp closes the rotation undo for the
            // light that was selected when the press began.
            EmLight light = TSingleton<LightsEditOperation>.Instance().SelectedLight;
            if (TSingleton<Lights2DOperation>.Instance().IsHandleOperation)
            {
                TSingleton<Lights2DOperation>.Instance().EndHandleOperatoin();
                OnRotateUp(light);
            }
            else if (TSingleton<Lights2DOperation>.Instance().IsGroupHandleOperation)
            {
                TSingleton<Lights2DOperation>.Instance().EndGroupHandleOperation();
                // LightsEditView.UpdateRedoUndo is passed as the callback to ActionManager.End, as
                // in every other release path.
                ActionManager.Get(ActionType.AMT_Light2D).End(TSingleton<UIController>.Instance().GetView<LightsEditView>().UpdateRedoUndo);
            }
            else if (TSingleton<Lights2DOperation>.Instance().IsOperation)
            {
                TSingleton<Lights2DOperation>.Instance().EndOperatoin();
                OnMoveUp(TSingleton<SelectionManager>.Instance().Selected);
            }
            else if (TSingleton<Lights2DOperation>.Instance().IsMultiSelectOperation)
            {
                TSingleton<Lights2DOperation>.Instance().EndMultiSelectOperatoin();
                OnMoveUp(TSingleton<SelectionManager>.Instance().Selected);
                // After a multi-select drag, the flag lets DrawRectCtrlPoint draw the bounding box
                // of the moved selection.
                m_bIsDrawRect = true;
            }
            else if (TSingleton<Lights2DOperation>.Instance().IsSunOperation)
            {
                TSingleton<Lights2DOperation>.Instance().EndSunOperation();
                // Overload resolution picks OnMoveUp(UnrealSun) here, because the argument's
                // static type is UnrealSun rather than object.
                OnMoveUp(TSingleton<House>.Instance().UnrealSun);
            }
            else if (TSingleton<Lights2DOperation>.Instance().IsObjectGroupOperation)
            {
                TSingleton<Lights2DOperation>.Instance().EndObjectGroupOperatoin();
                OnMoveUp(TSingleton<Lights2DOperation>.Instance().LightGroup);
            }
            else if (TSingleton<Lights2DOperation>.Instance().IsAreaLightCtrlOperation)
            {
                TSingleton<Lights2DOperation>.Instance().EndAreaLightCtrlOperatoin();
                // A control-point drag is closed against the current selection; OnDragMoveUp only
                // checks that argument for null.
                OnDragMoveUp(TSingleton<SelectionManager>.Instance().Selected);
            }
            else if (TSingleton<Lights2DOperation>.Instance().IsRectSelect)
            {
                // The flag is set before the rectangle selection ends, so the bounds of what was
                // selected are drawn from the next render.
                m_bIsDrawRect = true;
                TSingleton<Lights2DOperation>.Instance().EndRectSelect();
            }
            return false;
        }

        /// <summary>
        /// 显示右键菜单
        /// </summary>
        public override bool OnRButtonDown(Vector3 pos)
        {
            // Ends any move, group-move or multi-select drag that is running before hit testing,
            // so a right click during a drag does not leave that operation active.
            TSingleton<Lights2DOperation>.Instance().EndOperatoin();
            TSingleton<Lights2DOperation>.Instance().EndObjectGroupOperatoin();
            TSingleton<Lights2DOperation>.Instance().EndMultiSelectOperatoin();
            EmLight curLight = null;
            // Uses the same spot, point, area hit order as a left press.
            if (IsHoverSpotLight(pos, out curLight) || IsHoverPointLight(pos, out curLight) || IsHoverAreaLight(pos, out curLight))
            {
                // With Ctrl or Shift held, a right click on a light does nothing and reports the
                // event as handled.
                if (TSingleton<InputController>.Instance().GetKeyState() == PressedKey.Ctrl ||
                    TSingleton<InputController>.Instance().GetKeyState() == PressedKey.Shift)
                    return true;
                // A light inside an object group opens the group menu instead of the light menu,
                // with the group as its user data.
                if (ObjectGroupTemplate.IsObjectGroupItem(curLight))
                {
                    ObjectGroup group = curLight.GetAttached() as ObjectGroup;
                    TSingleton<RightMenuImplement>.Instance().MousePosOnShow = pos;
                    ShowGroupLightRightMenu(group);
                    return true;
                }

                // The click position is stored on the menu implementation before the menu is
                // shown.
                TSingleton<RightMenuImplement>.Instance().MousePosOnShow = pos;
                ShowLightRightMenu(curLight);
            }
            else 
            {
                // A right click on empty space hides the menu and clears all light, group and
                // general selection.
                TSingleton<RightMenuImplement>.Instance().HideMenu();
                TSingleton<LightsEditOperation>.Instance().SelectLight(null);
                TSingleton<LightsEditOperation>.Instance().SelectLightGroup(null);
                TSingleton<SelectionManager>.Instance().Clear();
            }
            return true;
        }

        /// <summary>
        /// Picks the menu title from the light type, falling back to the generic title for other
        /// types. Both menus use ERightContentType.Light2D and differ only in their title and user
        /// data; a null light shows nothing.
        /// </summary>
        private void ShowLightRightMenu(EmLight light)
        {
            if (light != null)
            {
                string title = "灯光";
                switch (light.LightType)
                {
                    case LightType.Area:
                        title = "面光";
                        break;
                    case LightType.Point:
                        title = "点光";
                        break;
                    case LightType.Spot:
                        title = "聚光灯";
                        break;
                }
                RightMenuParamter temp = new RightMenuParamter();
                temp.userData = light;
                TSingleton<RightMenuImplement>.Instance().ShowMenu(ERightContentType.Light2D, temp, title);
            }
        }

        /// <summary>
        /// Shows the same Light2D menu with the group as user data and a fixed title; a null group
        /// shows nothing.
        /// </summary>
        private void ShowGroupLightRightMenu(ObjectGroup obj)
        {
            if (obj != null)
            {
                string title = "灯光打组";
                RightMenuParamter temp = new RightMenuParamter();
                temp.userData = obj;
                TSingleton<RightMenuImplement>.Instance().ShowMenu(ERightContentType.Light2D, temp, title);
            }
        }

        /// <summary>
        /// The gizmo gets the move first. After that, the position is forwarded to
        /// Lights2DOperation.Update while any of seven drag operations is active. Rectangle
        /// selection is not listed because MultipleOperation reads the mouse during render.
        /// </summary>
        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if (TSingleton<Axis3D>.Instance().OnMouseMove(pos, ePressedKey))
                return true;
            if (m_bIsMiddleBtnPress) return false;
            if (TSingleton<Lights2DOperation>.Instance().IsOperation ||
                TSingleton<Lights2DOperation>.Instance().IsHandleOperation ||
                TSingleton<Lights2DOperation>.Instance().IsGroupHandleOperation ||
                TSingleton<Lights2DOperation>.Instance().IsSunOperation ||
                TSingleton<Lights2DOperation>.Instance().IsMultiSelectOperation ||
                TSingleton<Lights2DOperation>.Instance().IsObjectGroupOperation ||
                TSingleton<Lights2DOperation>.Instance().IsAreaLightCtrlOperation)
            {
                TSingleton<Lights2DOperation>.Instance().Update(pos);
            }
            // Mouse moves are never reported as handled by this view.
            return false;
            
        }

        /// <summary>
        /// 框选灯光操作
        /// </summary>
        private void MultipleOperation()
        {
            // Called from DrawHSLights on each render. While a rectangle selection is active, it
            // fills the rectangle from the press point to the current mouse position and asks
            // Lights2DOperation for the lights inside it. MultiSelect becomes true for two or more
            // lights: a rectangle over one light gives false, and one over three gives true.
            if (TSingleton<Lights2DOperation>.Instance().IsRectSelect)
            {
                // Input.mousePosition is read directly because this runs during render, where no
                // event position is available.
                Rect rect = TSingleton<Lights2DOperation>.Instance().GetRectData(m_vClick, Input.mousePosition);
                GLDraw.DrawTritrip2D(TSingleton<Lights2DOperation>.Instance().GetRectPoints(rect), new Color32(6, 152, 255, 50));
                List<EmLight> selectedLight = null;
                TSingleton<Lights2DOperation>.Instance().MultipleSelectOperation(rect, out selectedLight);
                // selectedLight is assigned only through the out parameter, so
                // MultipleSelectOperation decides its contents.
                if (selectedLight.Count >= 2)
                {
                    TSingleton<LightsEditOperation>.Instance().MultiSelect = true;
                }
                else
                    TSingleton<LightsEditOperation>.Instance().MultiSelect = false;
            }
        }

        /// <summary>
        /// When more than one item is selected and the flag is set, draws the screen bounds of the
        /// selection with eight 14-pixel control squares, four at the corners and four at the edge
        /// midpoints, followed by the outline.
        /// </summary>
        private void DrawRectCtrlPoint()
        {
            List<Spawn3D> selected = TSingleton<SelectionManager>.Instance().Selected;
            if (selected.Count > 1 && m_bIsDrawRect)
            {
                // GetHSLight2DBounds casts each selected item to EmLight, so the selection is
                // expected to hold lights.
                Rect bound = GetHSLight2DBounds(selected);
                Vector2[] points = new Vector2[8];
                Vector2 wide = Vector2.right * bound.size.x * 0.5f;
                Vector2 height = Vector2.up * bound.size.y * 0.5f;
                // Corners 0 to 3 run around the rectangle so the outline loop can join them in
                // sequence, and 4 to 7 are the edge midpoints. For a centre of (100,100) and a
                // size of (40,20): 0=(80,90), 1=(80,110), 2=(120,110), 3=(120,90), 4=(80,100),
                // 5=(100,110), 6=(120,100), 7=(100,90).
                points[0] = bound.center - wide - height;
                points[1] = bound.center - wide + height;
                points[2] = bound.center + wide + height;
                points[3] = bound.center + wide - height;
                points[4] = bound.center - wide;
                points[5] = bound.center + height;
                points[6] = bound.center + wide;
                points[7] = bound.center - height;
                List<List<Vector3>> listLightsCtrlPoint = GetLightCtrlPoints(points);
                //绘制操控点间的线段
                for (int i = 0; i < listLightsCtrlPoint.Count; i++)
                {
                    //绘制控制点
                    for (int k = 0; k < listLightsCtrlPoint[i].Count; k++)
                    {
                        // The modulo joins the last corner back to the first, closing each square.
                        int l = (k + 1) % listLightsCtrlPoint[i].Count;
                        GLDraw.DrawLine2D(listLightsCtrlPoint[i][k], listLightsCtrlPoint[i][l], m_cLightCtrlColor);
                    }
                    // The square's corners are passed in order 0,1,3,2 rather than around the
                    // square, the same zigzag order DrawAreaLight uses for its fill.
                    GLDraw.DrawTritrip2D(new Vector2[]{ listLightsCtrlPoint[i][0],
                                                        listLightsCtrlPoint[i][1],
                                                        listLightsCtrlPoint[i][3],
                                                        listLightsCtrlPoint[i][2]}, m_cLightCtrlColor);
                }

                //绘制矩形框的外框
                for (int i = 0; i < 4; i++)
                {
                    // As above, the modulo wrap closes the outer frame from corner 3 back to
                    // corner 0.
                    int j = (i + 1) % 4;
                    GLDraw.DrawLine2D(points[i], points[j], m_cLightCtrlColor);
                }
            }
        }        

        /// <summary>
        /// 添加Undo
        /// </summary>
        private void OnMoveDown(object light)
        {
            // The Begin helpers open an AMT_Light2D action of a chosen type for the object, and
            // the End helpers close the current one with UpdateRedoUndo. All of them ignore null.
            // A press must open and the matching release must close, because the End bodies are
            // identical and the action type is fixed at Begin.
            if (light != null)
            {
                // The parameter is object, so a single light, a group or the selection list can
                // all be recorded as a Spawn3DMoveAction.
                ActionManager.Get(ActionType.AMT_Light2D).Begin<Spawn3DMoveAction>(light);
            }
        }

        /// <summary>
        /// Closes whichever AMT_Light2D action is open, exactly as the other release helpers do.
        /// </summary>
        private void OnMoveUp(object light)
        {
            if (light != null)
            {
                ActionManager.Get(ActionType.AMT_Light2D).End(TSingleton<UIController>.Instance().GetView<LightsEditView>().UpdateRedoUndo);
            }
        }

        /// <summary>
        /// 拖动区域灯Undo
        /// </summary>
        private void OnDragMoveDown(object light)
        {
            // An HsLightsDragMoveAction records a control-point drag of an area light.
            if (light != null)
            {
                ActionManager.Get(ActionType.AMT_Light2D).Begin<HsLightsDragMoveAction>(light);
            }
        }

        private void OnDragMoveUp(object light)
        {
            if (light != null)
            {
                ActionManager.Get(ActionType.AMT_Light2D).End(TSingleton<UIController>.Instance().GetView<LightsEditView>().UpdateRedoUndo);
            }
        }

        /// <summary>
        /// Opens a Spawn3DRotateAction for a single light's handle rotation.
        /// </summary>
        private void OnRotateDown(EmLight light)
        {
            if(light != null)
            {
                ActionManager.Get(ActionType.AMT_Light2D).Begin<Spawn3DRotateAction>(light);
            }
        }
        /// <summary>
        /// Closes the rotation action; OnLButtonUp calls this with the light read at release time.
        /// </summary>
        private void OnRotateUp(EmLight light)
        {
            if (light != null)
            {
                ActionManager.Get(ActionType.AMT_Light2D).End(TSingleton<UIController>.Instance().GetView<LightsEditView>().UpdateRedoUndo);
            }
        }

        /// <summary>
        /// An UnrealSunMoveAction records the sun's position drag.
        /// </summary>
        private void OnMoveDownSun(UnrealSun sun)
        {
            if (sun != null)
            {
                ActionManager.Get(ActionType.AMT_Light2D).Begin<UnrealSunMoveAction>(sun);
            }
        }

        /// <summary>
        /// This overload takes the sun so that sun releases resolve to it, but its body matches the
        /// object overload.
        /// </summary>
        private void OnMoveUp(UnrealSun sun)
        {
            if (sun != null)
            {
                ActionManager.Get(ActionType.AMT_Light2D).End(TSingleton<UIController>.Instance().GetView<LightsEditView>().UpdateRedoUndo);
            }
        }


        public override void OnRender()
        {
            // The base render runs first, then the lights, so the lights are drawn after whatever
            // the base draws.
            base.OnRender();
            DrawHSLights();
            // While the adsorb data reports IsPress, a dashed line is drawn from its target
            // position to each nearby position it lists.
            if (TSingleton<Lights2DOperation>.Instance().CurrentAdsorbData.IsPress)
            {
                AdsorbData data = TSingleton<Lights2DOperation>.Instance().CurrentAdsorbData;
                for (int i = 0; i < data.NearlyPositions.Count; i++)
                {
                    // The dash parameter of 4 matches the dashed lines drawn on area lights.
                    GLDraw.DrawDashLine2D(data.TargetPosition, data.NearlyPositions[i], m_cLightsLineColor, 4);
                }
            } 
        }

        private void DrawHSLights()
        {
            // Nothing is drawn before PostInit has cached the camera.
            if (null == m_topViewCamera)
                return;

            //绘制点光源和聚光灯
            if (m_SpotAndPointLayer != null)
            {
                // Deleted lights remain in the layers; both drawing and hit testing skip them one
                // by one.
                List<EmLight> spotLights = m_SpotAndPointLayer.GetLights();
                for (int i = 0; i < spotLights.Count; i++)
                {
                    switch (spotLights[i].LightType)
                    {
                        case LightType.Spot:
                            if (spotLights[i].IsDeleted()) continue;
                            DrawSpotLight(spotLights[i]);
                            break;
                        case LightType.Point:
                            if (!spotLights[i].IsDeleted())
                                DrawPointLight(spotLights[i]);
                            break;
                    }
                }
            }
            //绘制面光
            if (m_AreaLightLayer != null)
            {
                List<EmLight> arealights = m_AreaLightLayer.GetLights();
                for (int i = 0; i < arealights.Count; i++)
                {
                    if (!arealights[i].IsDeleted())
                        DrawAreaLight(arealights[i]);
                }
            }
            // The group handle is drawn only when the first selected item is a group and there is
            // no multi-selection, the same condition OnLButtonDown uses to hit-test it.
            if ((TSingleton<SelectionManager>.Instance().Selected0 as ObjectGroup) != null && !TSingleton<SelectionManager>.Instance().HasMultiSelected)
            {
                DrawGroupHandle(TSingleton<SelectionManager>.Instance().Selected0 as ObjectGroup);
            }
            // Running here updates the rectangle selection once per frame, after the lights are
            // drawn.
            MultipleOperation();
            // The sun is drawn last, so it comes after every light.
            if (m_bIsDayTime)
            {
                //绘制日照
                DrawSunLight();
            }
        }

        /// <summary>
        /// 绘制组合的操作点
        /// </summary>
        public void DrawGroupHandle(ObjectGroup group)
        {
            // Draws only when the rendering camera is the top-view camera; if an ExtraRenderCamera
            // is set, it takes over and this returns. During a group rotation, the 10-pixel circle
            // follows the operation's HandlePos instead of the group's stored handle, and a line
            // joins the circle to the group's position.
            Color color = m_cSelectLightColor;
            Camera cam = base.ExtraRenderCamera == null ? m_topViewCamera : base.ExtraRenderCamera;
            if (cam != m_topViewCamera) return;
            Vector3 worldPos = group.GetHandle3DPos();

            if (TSingleton<Lights2DOperation>.Instance().IsGroupHandleOperation)
            {
                GLDraw.DrawCircle2D(TSingleton<Lights2DOperation>.Instance().HandlePos, 10, color);
                GLDraw.DrawLine2D(TSingleton<Lights2DOperation>.Instance().HandlePos, cam.WorldToScreenPoint(group.GetPosition()), color);
            }
            else
            {
                GLDraw.DrawCircle2D(cam.WorldToScreenPoint(worldPos), 10, color);
                GLDraw.DrawLine2D(cam.WorldToScreenPoint(worldPos), cam.WorldToScreenPoint(group.GetPosition()), color);
            }
        }
        /// <summary>
        /// 绘制区域灯
        /// </summary>
        public void DrawAreaLight(EmLight light)
        {
            // Projects the four corners and stores them as world corners 0,1,3,2 for the
            // translucent fill. The solid lines then join world corners 0-3, 1-2, 3-2 and 1-0, the
            // four edges in the order IsHoverAreaLight uses as a polygon, and the dashed lines
            // join 1-3 and 2-0, the diagonals.
            Color color = m_cLightsLineColor;
            if (light.IsSelected)
            {
                color = m_cSelectLightColor;
            }
            Camera cam = base.ExtraRenderCamera == null ? m_topViewCamera : base.ExtraRenderCamera;
            if (cam != m_topViewCamera) return;
            // GetAreaLightPoints is expected to return four corners, since indices 0 to 3 are read
            // without a length check.
            Vector3[] worldPosList = light.GetAreaLightPoints();
            Vector2[] ptList = new Vector2[worldPosList.Length];
            ptList[0] = cam.WorldToScreenPoint(worldPosList[0]);
            ptList[1] = cam.WorldToScreenPoint(worldPosList[1]);
            ptList[2] = cam.WorldToScreenPoint(worldPosList[3]);
            ptList[3] = cam.WorldToScreenPoint(worldPosList[2]);
            GLDraw.DrawTritrip2D(ptList, m_cLightsColor);
            GLDraw.DrawLine2D(ptList[0], ptList[2], color);
            GLDraw.DrawLine2D(ptList[1], ptList[3], color);
            GLDraw.DrawLine2D(ptList[2], ptList[3], color);
            GLDraw.DrawLine2D(ptList[1], ptList[0], color);
            GLDraw.DrawDashLine2D(ptList[1], ptList[2], color, 4);
            GLDraw.DrawDashLine2D(ptList[3], ptList[0], color, 4);
            // The rotation handle and control squares appear only for a single selected area light
            // that is not part of an object group.
            if (light.IsSelected && !TSingleton<SelectionManager>.Instance().HasMultiSelected && !ObjectGroupTemplate.IsObjectGroupItem(light))
            {
                Vector3 worldPos = light.GetHandle3DPos();
                // During a handle rotation, the circle follows the operation's HandlePos rather
                // than the light's stored handle position.
                if (TSingleton<Lights2DOperation>.Instance().IsHandleOperation)
                {
                    GLDraw.DrawCircle2D(TSingleton<Lights2DOperation>.Instance().HandlePos, 10, color);
                    GLDraw.DrawLine2D(TSingleton<Lights2DOperation>.Instance().HandlePos, cam.WorldToScreenPoint(light.GetPosition()), color);
                }
                else
                {
                    GLDraw.DrawCircle2D(cam.WorldToScreenPoint(worldPos), 10, color);
                    GLDraw.DrawLine2D(cam.WorldToScreenPoint(worldPos), cam.WorldToScreenPoint(light.GetPosition()), color);
                }
                //绘制操控点
                Vector2[] pointBaseCtrl = new Vector2[worldPosList.Length * 2];
                // Eight control points: the four corners in world order, then the midpoints of
                // edges 0-1, 1-2, 2-3 and 3-0. IsHoveAreaLightCtrlPoint builds the same layout, so
                // a hit index names the square drawn here. Corners (0,0), (0,20), (40,20), (40,0)
                // give midpoints (0,10), (20,20), (40,10), (20,0).
                pointBaseCtrl[0] = cam.WorldToScreenPoint(worldPosList[0]);
                pointBaseCtrl[1] = cam.WorldToScreenPoint(worldPosList[1]);
                pointBaseCtrl[2] = cam.WorldToScreenPoint(worldPosList[2]);
                pointBaseCtrl[3] = cam.WorldToScreenPoint(worldPosList[3]);
                pointBaseCtrl[4] = (pointBaseCtrl[0] + pointBaseCtrl[1]) * 0.5f;
                pointBaseCtrl[5] = (pointBaseCtrl[1] + pointBaseCtrl[2]) * 0.5f;
                pointBaseCtrl[6] = (pointBaseCtrl[2] + pointBaseCtrl[3]) * 0.5f;
                pointBaseCtrl[7] = (pointBaseCtrl[3] + pointBaseCtrl[0]) * 0.5f;
                List<List<Vector3>> listLightsCtrlPoint = GetLightCtrlPoints(pointBaseCtrl);
                //绘制操控点间的线段
                for (int i = 0; i < listLightsCtrlPoint.Count; i++)
                {
                    //绘制控制点
                    for (int k = 0; k < listLightsCtrlPoint[i].Count; k++)
                    {
                        int l = (k + 1) % listLightsCtrlPoint[i].Count;
                        GLDraw.DrawLine2D(listLightsCtrlPoint[i][k], listLightsCtrlPoint[i][l], color);
                    }
                    // The square outlines use the light's line or selection colour, while the fill
                    // always uses the control-point colour.
                    GLDraw.DrawTritrip2D(new Vector2[]{ listLightsCtrlPoint[i][0],
                                                        listLightsCtrlPoint[i][1],
                                                        listLightsCtrlPoint[i][3],
                                                        listLightsCtrlPoint[i][2]}, m_cLightCtrlColor);
                }       
            }
        }
        /// <summary>
        /// 绘制聚光灯
        /// </summary>
        public void DrawSpotLight(EmLight light)
        {
            // The radius on screen is the distance between the projected centre and the projected
            // GetSpotLightRadius point; a centre at (200,150) and a radius point at (260,150) give
            // 60 pixels. The handle is drawn only for a single selected light outside any group.
            Camera cam = base.ExtraRenderCamera == null ? m_topViewCamera : base.ExtraRenderCamera;
            if (cam != m_topViewCamera) return;
            Vector3 lightCenter = cam.WorldToScreenPoint(light.GetPosition());
            Vector3 handlePos = cam.WorldToScreenPoint(light.GetHandle3DPos());
            Vector3 screenExtensionPos = cam.WorldToScreenPoint(light.GetSpotLightRadius());
            Color color = light.IsSelected ? m_cSelectLightColor : m_cLightsLineColor;
            float spotRadius = (screenExtensionPos - lightCenter).magnitude;
            if (light.IsSelected && !TSingleton<SelectionManager>.Instance().HasMultiSelected && !ObjectGroupTemplate.IsObjectGroupItem(light))
            {
                color = m_cSelectLightColor;
                if (TSingleton<Lights2DOperation>.Instance().IsHandleOperation)
                {
                    GLDraw.DrawCircle2D(TSingleton<Lights2DOperation>.Instance().HandlePos, 10, color);
                    GLDraw.DrawLine2D(TSingleton<Lights2DOperation>.Instance().HandlePos, lightCenter, color);
                }
                else
                {
                    GLDraw.DrawCircle2D(handlePos, 10, color);
                    GLDraw.DrawLine2D(handlePos, lightCenter, color);
                }
            }
            // The 64-segment fill is drawn first so the outline circle and the 5-pixel centre dot
            // land on top of it.
            GLDraw.DrawRoundFace2D(lightCenter, spotRadius, m_cLightsColor, 64);                                                        // 内部填充
            GLDraw.DrawCircle2D(lightCenter, spotRadius, color);        // 外框圆
            GLDraw.DrawRoundFace2D(lightCenter, 5f, m_cLightsLineColor);
        }
        /// <summary>
        /// 绘制点光源
        /// </summary>
        public void DrawPointLight(EmLight light)
        {
            Camera cam = base.ExtraRenderCamera == null ? m_topViewCamera : base.ExtraRenderCamera;
            if (cam != m_topViewCamera) return;
            // Point lights use the same projected-radius method with GetPointLightRadius and get
            // no rotation handle, which matches OnLButtonDown skipping point lights.
            Vector3 lightCenter = cam.WorldToScreenPoint(light.GetPosition());
            Vector3 screenExtensionPos = cam.WorldToScreenPoint(light.GetPointLightRadius());
            Color color = m_cLightsLineColor;
            float pointRadius = (screenExtensionPos - lightCenter).magnitude;
            if (light.IsSelected)
            {
                color = m_cSelectLightColor;
            }
            GLDraw.DrawRoundFace2D(lightCenter, pointRadius, m_cLightsColor, 64);                                                                       // 内部填充
            GLDraw.DrawCircle2D(lightCenter, pointRadius, color);                             // 外框圆
            // The crosshair spans the full diameter; with a radius of 30, both lines run from 30
            // pixels on one side of the centre to 30 pixels on the other.
            GLDraw.DrawLine2D(lightCenter - Vector3.up * pointRadius, lightCenter + Vector3.up * pointRadius, color);
            GLDraw.DrawLine2D(lightCenter - Vector3.right * pointRadius, lightCenter + Vector3.right * pointRadius, color);
        }
        /// <summary>
        ///  绘制太阳
        /// </summary>
        private void DrawSunLight()
        {
            // While the sun is being dragged, the live CurrSunPos from the operation is used;
            // otherwise the stored sun position is projected. The camera is not null-checked here
            // because DrawHSLights returns earlier without one.
            Vector3 screenPos = Vector3.zero;
            if (TSingleton<Lights2DOperation>.Instance().IsSunOperation)
            {
                screenPos = TSingleton<Lights2DOperation>.Instance().CurrSunPos;
            }
            else
            {
                screenPos = m_topViewCamera.WorldToScreenPoint(TSingleton<House>.Instance().UnrealSun.Postion);
            }
            // The sun is drawn in the off colour only when Intensity is exactly zero.
            Color color = TSingleton<House>.Instance().UnrealSun.Intensity != 0 ? m_cLightsLineColor : m_cSunOffColor;
            GLDraw.DrawCircle2D(screenPos, 15, color);
            Vector2 sunPos2d = screenPos;
            // Rays run from 18 to 30 pixels out, leaving a 3-pixel gap outside the 15-pixel
            // circle.
            float inSidePoint = 18;
            float outSidePoint = 30f;
            GLDraw.DrawLine2D(sunPos2d + Vector2.up * inSidePoint, sunPos2d + Vector2.up * outSidePoint, color);
            GLDraw.DrawLine2D(sunPos2d + Vector2.down * inSidePoint, sunPos2d + Vector2.down * outSidePoint, color);
            GLDraw.DrawLine2D(sunPos2d + Vector2.left * inSidePoint, sunPos2d + Vector2.left * outSidePoint, color);
            GLDraw.DrawLine2D(sunPos2d + Vector2.right * inSidePoint, sunPos2d + Vector2.right * outSidePoint, color);
            // The diagonal directions are normalised so all eight rays have the same length;
            // up-left becomes about (-0.707, 0.707), so its ray starts near (-12.7, 12.7) from the
            // centre.
            Vector2 dirUpLeft = (Vector2.up + Vector2.left).normalized;
            Vector2 dirIUpRight = (Vector2.up + Vector2.right).normalized;
            Vector2 dirDowneft = (Vector2.down + Vector2.left).normalized;
            Vector2 dirDownRight = (Vector2.down + Vector2.right).normalized;
            GLDraw.DrawLine2D(sunPos2d + dirUpLeft * inSidePoint, sunPos2d + dirUpLeft * outSidePoint, color);
            GLDraw.DrawLine2D(sunPos2d + dirIUpRight * inSidePoint, sunPos2d + dirIUpRight * outSidePoint, color);
            GLDraw.DrawLine2D(sunPos2d + dirDowneft * inSidePoint, sunPos2d + dirDowneft * outSidePoint, color);
            GLDraw.DrawLine2D(sunPos2d + dirDownRight * inSidePoint, sunPos2d + dirDownRight * outSidePoint, color);
            // The connecting line starts at the floor bound's centre, lifted to z = 0, which is
            // the pivot BeginSunOperation receives in OnLButtonDown.
            Rect bound = House.Instance().GetCurrentFloor().GetBound();
            GLDraw.DrawLine2D(m_topViewCamera.WorldToScreenPoint(CGMath.Vector2ToVector3(bound.center, 0f)), screenPos, color);
        }

        #region 相关方法
        /// <summary>
        /// Converts meters in the operation layer to screen pixels by flipping y, scaling by pixels
        /// per meter and adding the pixel origin; m_Model must cast to LightsEditTopViewModel. With
        /// 50 pixels per meter and an origin of (400,300), the point (2,1) becomes (2,-1)*50 +
        /// (400,300) = (500,250).
        /// </summary>
        private Vector2 MeterToScreen(Vector2 ptInOpLayer)
        {
            var mapViewModel = m_Model.Cast<LightsEditTopViewModel>();
            ptInOpLayer.y = -ptInOpLayer.y;
            ptInOpLayer = ptInOpLayer * mapViewModel.GetPixelPerMeter();
            return ptInOpLayer + mapViewModel.GetPixelOrigin();
        }
        /// <summary>
        /// Inverse of MeterToScreen: subtract the origin, flip y, then divide by pixels per meter,
        /// so (500,250) returns to (2,1) with the values above.
        /// </summary>
        private Vector2 ScreenToMeter(Vector2 ptInScreen)
        {
            var mapViewModel = m_Model.Cast<LightsEditTopViewModel>();

            Vector2 ptInMeter = ptInScreen - mapViewModel.GetPixelOrigin();
            ptInMeter.y = -ptInMeter.y;
            ptInMeter /= mapViewModel.GetPixelPerMeter();
            return ptInMeter;
        }

        /// <summary>
        /// 是否移到区域光上
        /// </summary>
        private bool IsHoverAreaLight(Vector2 vPos, out EmLight light)
        {
            // Walks the layer from last to first, so where lights overlap, the one drawn last, and
            // therefore on top, is picked. A press counts as a hit when it is inside the projected
            // quad or within the band around any of its edges.
            light = null;
            if (null == m_topViewCamera || m_AreaLightLayer == null)
                return false;
            List<EmLight> listLights = m_AreaLightLayer.GetLights();
            for (int i = listLights.Count - 1; i >= 0; i--)
            {
                EmLight hsLight = listLights[i];
                if (hsLight.LightType == LightType.Area && !hsLight.IsDeleted())
                {
                    Vector3[] worldPosList = hsLight.GetAreaLightPoints();
                    Vector2[] ptList = new Vector2[worldPosList.Length];
                    ptList[0] = m_topViewCamera.WorldToScreenPoint(worldPosList[0]);
                    ptList[1] = m_topViewCamera.WorldToScreenPoint(worldPosList[1]);
                    ptList[2] = m_topViewCamera.WorldToScreenPoint(worldPosList[2]);
                    ptList[3] = m_topViewCamera.WorldToScreenPoint(worldPosList[3]);
                    // The polygon test runs first, and the edge band afterwards also catches
                    // presses just outside the outline.
                    if (CGMath.IsPointInPolygonByScanline(vPos, new List<Vector2>(ptList)))
                    {
                        light = hsLight;
                        return true;
                    }
                    else if (IsHoverLineFromLight(light, new List<Vector2>(ptList), vPos))
                    {
                        light = hsLight;
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 是否移到区域光控制点上
        /// </summary>
        private bool IsHoveAreaLightCtrlPoint(Vector2 vPos, out EmLight light, out int index, out Vector3 point)
        {
            // Only the selected light is searched, and only when it is an area light. On a hit,
            // index is the control square's position, 0 to 3 for corners and 4 to 7 for midpoints,
            // and point is that control's screen position. light is assigned before the search, so
            // after a miss it can still hold the selected light.
            light = null;
            index = -1;
            point = Vector3.zero;
            EmLight selectLight = TSingleton<LightsEditOperation>.Instance().SelectedLight;
            if (selectLight != null)
            {
                if (selectLight.GetLightType() != LightType.Area)
                    return false;
                light = selectLight;
                Vector3[] worldPosList = light.GetAreaLightPoints();
                Vector2[] pointList = new Vector2[worldPosList.Length * 2];
                pointList[0] = m_topViewCamera.WorldToScreenPoint(worldPosList[0]);
                pointList[1] = m_topViewCamera.WorldToScreenPoint(worldPosList[1]);
                pointList[2] = m_topViewCamera.WorldToScreenPoint(worldPosList[2]);
                pointList[3] = m_topViewCamera.WorldToScreenPoint(worldPosList[3]);
                pointList[4] = (pointList[0] + pointList[1]) * 0.5f;
                pointList[5] = (pointList[1] + pointList[2]) * 0.5f;
                pointList[6] = (pointList[2] + pointList[3]) * 0.5f;
                pointList[7] = (pointList[3] + pointList[0]) * 0.5f;
                List<List<Vector3>> ctrlPointList = GetLightCtrlPoints(pointList);
                List<Vector2> listV2 = null;
                for (int i = 0; i < ctrlPointList.Count; i++)
                {
                    // Each square is copied into a Vector2 list for the polygon test; the implicit
                    // conversion drops z.
                    listV2 = new List<Vector2>();
                    for (int j = 0; j < ctrlPointList[i].Count; ++j)
                    {
                        listV2.Add(ctrlPointList[i][j]);
                    }
                    if (CGMath.IsPointInPolygonByScanline(vPos, listV2))
                    {
                        // The first square containing the press wins. Corners come before
                        // midpoints, so when an edge is shorter than 14 pixels on screen and
                        // squares overlap, the corner index is returned.
                        index = i;
                        point = pointList[i];
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 是否移到聚光灯上
        /// </summary>
        private bool IsHoverSpotLight(Vector2 vPos, out EmLight light)
        {
            // The first four points of GetSpotLightArea3DPoints, projected, form the hit polygon;
            // like the area test, the layer is searched from last to first.
            light = null;
            if (null == m_topViewCamera || m_SpotAndPointLayer == null)
                return false;
            List<EmLight> listLights = m_SpotAndPointLayer.GetLights();
            for (int i = listLights.Count - 1; i >= 0; i--)
            {
                EmLight hsLight = listLights[i];
                if (hsLight.LightType == LightType.Spot && !hsLight.IsDeleted())
                {
                    List<Vector3> worldPosList = hsLight.GetSpotLightArea3DPoints();
                    Vector2[] ptList = new Vector2[worldPosList.Count];
                    ptList[0] = m_topViewCamera.WorldToScreenPoint(worldPosList[0]);
                    ptList[1] = m_topViewCamera.WorldToScreenPoint(worldPosList[1]);
                    ptList[2] = m_topViewCamera.WorldToScreenPoint(worldPosList[2]);
                    ptList[3] = m_topViewCamera.WorldToScreenPoint(worldPosList[3]);
                    if (CGMath.IsPointInPolygonByScanline(vPos, new List<Vector2>(ptList)))
                    {
                        light = hsLight;
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 是否移到点光上
        /// </summary>
        private bool IsHoverPointLight(Vector2 vPos, out EmLight light)
        {
            // Point lights are hit-tested with the same GetSpotLightArea3DPoints quad as spot
            // lights, filtered to LightType.Point.
            light = null;
            if (null == m_topViewCamera || m_SpotAndPointLayer == null)
                return false;
            List<EmLight> listLights = m_SpotAndPointLayer.GetLights();
            for (int i = listLights.Count - 1; i >= 0; i--)
            {
                EmLight hsLight = listLights[i];
                if (hsLight.LightType == LightType.Point && !hsLight.IsDeleted())
                {
                    List<Vector3> worldPosList = hsLight.GetSpotLightArea3DPoints();
                    Vector2[] ptList = new Vector2[worldPosList.Count];
                    ptList[0] = m_topViewCamera.WorldToScreenPoint(worldPosList[0]);
                    ptList[1] = m_topViewCamera.WorldToScreenPoint(worldPosList[1]);
                    ptList[2] = m_topViewCamera.WorldToScreenPoint(worldPosList[2]);
                    ptList[3] = m_topViewCamera.WorldToScreenPoint(worldPosList[3]);
                    if (CGMath.IsPointInPolygonByScanline(vPos, new List<Vector2>(ptList)))
                    {
                        light = hsLight;
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Each edge, including the closing edge from the last vertex back to the first, becomes a
        /// band 5 normal lengths wide on each side; the press is inside if any band contains it.
        /// </summary>
        private bool IsHoverLineFromLight(EmLight light, List<Vector2> listVect2, Vector2 point)
        {
            int vertexCount = listVect2.Count;
            for (int i = 0; i < vertexCount; i++)
            {
                int nextIndex = (i + 1) % vertexCount;
                Vector2 start = listVect2[i];
                Vector2 end = listVect2[nextIndex];
                List<Vector2> listRange = GetExtensionPoinsFromNormal(start, end);
                if (CGMath.IsPointInPolygonByScanline(point, listRange))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 以法线延伸
        /// </summary>
        private List<Vector2> GetExtensionPoinsFromNormal(Vector2 start, Vector2 end)
        {
            // The four points are ordered start+, end+, end-, start- so they go around the band as
            // one polygon for the scanline test.
            List<Vector2> listRange = new List<Vector2>();
            Vector2 normal = CGMath.VectorNormal(start - end);
            listRange.Add(start + normal * 5f);
            listRange.Add(end + normal * 5f);
            listRange.Add(end - normal * 5f);
            listRange.Add(start - normal * 5f);
            return listRange;
        }
        /// <summary>
        /// 鼠标是否移动到太阳上
        /// </summary>
        private bool IsHoverSunLight(Vector2 vPos)
        {
            // The hit area is a 40-by-40-pixel square around the stored sun position, not the live
            // CurrSunPos used while dragging.
            if (null == m_topViewCamera)
                return false;
            List<Vector2> listVect2 = GetSunVect2List();
            if (CGMath.IsPointInPolygonByScanline(vPos, listVect2))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 获取组合中的区域灯
        /// </summary>
        private List<EmLight> GetAreaLightsInObjectGroup(List<ObjectGroup> lstObjGroup)
        {
            // Collects area lights from groups that are not deleted, in group order. The lights
            // themselves are not checked for deletion, and every child is cast to EmLight.
            List<EmLight> listLight = new List<EmLight>();
            for (int i = 0; i < lstObjGroup.Count; i++)
            {
                if (!lstObjGroup[i].IsDeleted())
                {
                    List<Spawn3D> lstLight = lstObjGroup[i].Children;
                    for (int j = 0; j < lstLight.Count; j++)
                    {
                        EmLight light = lstLight[j] as EmLight;
                        if (light.GetLightType() == LightType.Area)
                        {
                            listLight.Add(light);
                        }
                    }
                }
            }
            return listLight;
        }
        /// <summary>
        /// 获取组合中的聚光灯
        /// </summary>
        private List<EmLight> GetSpotLightsInObjectGroup(List<ObjectGroup> lstObjGroup)
        {
            // Same traversal as GetAreaLightsInObjectGroup, keeping spot lights only.
            List<EmLight> listLight = new List<EmLight>();
            for (int i = 0; i < lstObjGroup.Count; i++)
            {
                if (!lstObjGroup[i].IsDeleted())
                {
                    List<Spawn3D> lstLight = lstObjGroup[i].Children;
                    for (int j = 0; j < lstLight.Count; j++)
                    {
                        EmLight light = lstLight[j] as EmLight;
                        if (light.GetLightType() == LightType.Spot)
                        {
                            listLight.Add(light);
                        }
                    }
                }
            }
            return listLight;
        }
        /// <summary>
        /// 获取组合中的点光源
        /// </summary>
        private List<EmLight> GetPointLightsInObjectGroup(List<ObjectGroup> lstObjGroup)
        {
            // Same traversal again, keeping point lights only.
            List<EmLight> listLight = new List<EmLight>();
            for (int i = 0; i < lstObjGroup.Count; i++)
            {
                if (!lstObjGroup[i].IsDeleted())
                {
                    List<Spawn3D> lstLight = lstObjGroup[i].Children;
                    for (int j = 0; j < lstLight.Count; j++)
                    {
                        EmLight light = lstLight[j] as EmLight;
                        if (light.GetLightType() == LightType.Point)
                        {
                            listLight.Add(light);
                        }
                    }
                }
            }
            return listLight;
        }
        /// <summary>
        /// 获取每个点周围的控制区域
        /// </summary>
        private List<List<Vector3>> GetLightCtrlPoints(Vector2[] lightPoint)
        {
            // Each input point gets a 14-by-14-pixel square of half-size 7, with corners in the
            // order (-,-), (-,+), (+,+), (+,-) so they run around the square. The point (100,50)
            // gives (93,43), (93,57), (107,57), (107,43). There is one square per input point, in
            // input order.
            float ctrlPointRange = 7f;
            List<List<Vector3>> listLightsCtrlPoint = new List<List<Vector3>>();
            for (int i = 0; i < lightPoint.Length; i++)
            {
                List<Vector3> spotLightsCtrlPoint = new List<Vector3>();
                Vector2 wide = Vector2.right * ctrlPointRange;
                Vector2 height = Vector2.up * ctrlPointRange;
                spotLightsCtrlPoint.Add(lightPoint[i] - wide - height);
                spotLightsCtrlPoint.Add(lightPoint[i] - wide + height);
                spotLightsCtrlPoint.Add(lightPoint[i] + wide + height);
                spotLightsCtrlPoint.Add(lightPoint[i] + wide - height);
                listLightsCtrlPoint.Add(spotLightsCtrlPoint);
            }
            return listLightsCtrlPoint;
        }

        private Rect GetHSLight2DBounds(List<Spawn3D> lstLight)
        {
            // Area lights contribute their four projected corners; point and spot lights
            // contribute the four axis points at their screen radius, so the whole circle fits
            // inside the bounds. Other types contribute nothing.
            List<Vector3> listVect2 = new List<Vector3>();
            for (int i = 0; i < lstLight.Count; i++)
            {
                EmLight light = lstLight[i] as EmLight;
                LightType lightType = light.GetLightType();
                switch (lightType)
                {
                    case LightType.Area:
                        Vector3[] areaPoints = light.GetAreaLightPoints();
                        for (int j = 0; j < areaPoints.Length; j++)
                        {
                            listVect2.Add(m_topViewCamera.WorldToScreenPoint(areaPoints[j]));
                        }                        
                        break;
                    case LightType.Point:
                        Vector3 screenPosPoint = m_topViewCamera.WorldToScreenPoint(light.GetPosition());
                        Vector3 screenExtensionPosPoint = m_topViewCamera.WorldToScreenPoint(light.GetPointLightRadius());
                        float pointRadius = (screenExtensionPosPoint - screenPosPoint).magnitude;
                        // A point light at (100,100) with a radius of 20 adds (120,100), (80,100),
                        // (100,120) and (100,80).
                        listVect2.Add(screenPosPoint + new Vector3(1f, 0, 0) * pointRadius);
                        listVect2.Add(screenPosPoint + new Vector3(-1f, 0, 0) * pointRadius);
                        listVect2.Add(screenPosPoint + new Vector3(0, 1f, 0) * pointRadius);
                        listVect2.Add(screenPosPoint + new Vector3(0, -1f, 0) * pointRadius);
                        break;
                    case LightType.Spot:
                        Vector3 screenPosSpot = m_topViewCamera.WorldToScreenPoint(light.GetPosition());
                        Vector3 screenExtensionPosSpot = m_topViewCamera.WorldToScreenPoint(light.GetSpotLightRadius());
                        float spotRadius = (screenExtensionPosSpot - screenPosSpot).magnitude;
                        listVect2.Add(screenPosSpot + new Vector3(1f, 0, 0) * spotRadius);
                        listVect2.Add(screenPosSpot + new Vector3(-1f, 0, 0) * spotRadius);
                        listVect2.Add(screenPosSpot + new Vector3(0, 1f, 0) * spotRadius);
                        listVect2.Add(screenPosSpot + new Vector3(0, -1f, 0) * spotRadius);
                        break;
                }
            }
            return GetRect(listVect2);
        }

        /// <summary>
        /// Returns the axis-aligned box of the points' x and y, ignoring z; (10,5), (30,25) and
        /// (20,0) give min (10,0) and max (30,25). An empty list leaves min at 1e8 and max at -1e8,
        /// a rect with negative size.
        /// </summary>
        public Rect GetRect(List<Vector3> rectPoints)
        {
            Rect rect = new Rect();
            Vector2 min = new Vector2(100000000, 100000000), max = -min;
            for (int i = 0; i < rectPoints.Count; ++i)
            {
                min.x = Mathf.Min(min.x, rectPoints[i].x);
                min.y = Mathf.Min(min.y, rectPoints[i].y);
                max.x = Mathf.Max(max.x, rectPoints[i].x);
                max.y = Mathf.Max(max.y, rectPoints[i].y);
            }
            rect.min = min;
            rect.max = max;
            return rect;
        }

        private bool IsHoverLightHandle(Vector2 vPos)
        {
            // The hit square is built around the selected light's projected handle from the four
            // offsets GetHandleSize returns.
            EmLight light = TSingleton<LightsEditOperation>.Instance().SelectedLight;
            if (null == m_topViewCamera || light == null)
                return false;
            List<Vector2> handleSize = light.GetHandleSize();
            Quad2D quad = new Quad2D(m_topViewCamera.WorldToScreenPoint(light.GetHandle3DPos()), handleSize[0], handleSize[1], handleSize[2], handleSize[3]);
            if (CGMath.IsPointInPolygonByScanline(vPos, quad.GetVertices()))
            {
                return true;
            }
            return false;
        }

        private bool IsHoverGroupHandle(Vector2 vPos)
        {
            // Group handles use fixed offsets of 20 pixels up, down, left and right around the
            // projected handle, instead of sizes taken from the group.
            ObjectGroup group = TSingleton<SelectionManager>.Instance().Selected0 as ObjectGroup;
            if (null == m_topViewCamera || group == null)
                return false;
            List<Vector2> handleSize = new List<Vector2>() { new Vector2(0, 20), new Vector2(0, -20), new Vector2(-20, 0), new Vector2(20, 0) };
            Quad2D quad = new Quad2D(m_topViewCamera.WorldToScreenPoint(group.GetHandle3DPos()), handleSize[0], handleSize[1], handleSize[2], handleSize[3]);
            if (CGMath.IsPointInPolygonByScanline(vPos, quad.GetVertices()))
            {
                return true;
            }
            return false;
        }

        public bool IsInFixedLayer(EmLight light)
        {
            // Compares by reference in a linear scan; a null or empty fixed layer gives false.
            if (m_FixedLayer != null)
            {
                List<EmLight> lstLight = m_FixedLayer.GetLights();
                for (int i = 0; i < lstLight.Count; i++)
                {
                    if (light == lstLight[i])
                        return true;
                }
            }
            return false;
        }

        private List<Vector2> GetSunVect2List()
        {
            // IsHoverSunLight checks the camera before calling this, so the null return is not
            // passed on to the polygon test there.
            if (null == m_topViewCamera)
                return null;
            Vector2 sunPos = m_topViewCamera.WorldToScreenPoint(TSingleton<House>.Instance().UnrealSun.Postion);
            Vector2 upPos = new Vector2(0, 20);
            Vector2 downPos = new Vector2(0, -20);
            Vector2 leftPos = new Vector2(-20, 0);
            Vector2 rightPos = new Vector2(20, 0);
            // Corners are ordered bottom-left, top-left, top-right, bottom-right so they run
            // around the square for the scanline test.
            return new List<Vector2>() { sunPos + downPos + leftPos, sunPos + upPos + leftPos, sunPos + upPos + rightPos, sunPos + downPos + rightPos };
        } 
        #endregion
    }
}
