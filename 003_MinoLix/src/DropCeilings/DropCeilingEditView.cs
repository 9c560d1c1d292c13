/*
 * Provides a two-phase 2D editor for the drop ceilings of one room. In the select phase it draws
 * the whole current floor inside a panel and lets the user pick a room with the mouse. In the edit
 * phase it draws that room with its drop ceilings, curves, hover and selection highlights. Mouse
 * and key input is forwarded to the DropCeilOpera singleton, which performs the geometry edits and
 * calls OnFinishDrawDropCeil when a shape is completed. Each Tick classifies what lies under the
 * cursor into a DragModel, and the button handlers read that value to decide which operation to
 * begin. On entering edit mode the room's ceilings and layer are snapshotted, so they can be
 * restored if the user discards changes; undo and redo go through the AMT_DropCeiling2D action
 * manager.
 */
using System.Collections.Generic;
using UnityEngine;
using MinoLix.UIMgr;
using MinoLix.Game.HouseManager;
using MinoLix.Game;
using MinoLix.Game.RightMenu;
using MinoLix.GPCWrapper;
using MinoLix.OM;
using MinoLix.CursorMgr;
using MinoLix.DescribeMgr;
using MinoLix.HSAction;
using MinoLix.Core;
using MinoLix.Tool;
using MinoLix.Game.State;
using PritaDex.Utility;
using MinoLix.Draw2D;
using MinoLix.HUD;
using UnityEngine.UI;
using MinoLix.Game.WinDoor;
using UnityEngine.UI.Extention;
using MinoLix.Game.FloorHoleOpe;

namespace MinoLix.DropCeilings
{
    /// <summary>
    /// ViewPresenter subclass whose UI hooks draw the select phase and whose render hooks draw the
    /// edit phase. The input overrides all return true when handled, except the scroll and key
    /// handlers, which return false in the cases described there.
    /// </summary>
    public class DropCeilingEditView : ViewPresenter
    {
        /// <summary>
        /// Wall drawing colors used by DrawWalls: this one for wall outlines, the next three for
        /// the fill of main, special and ordinary walls.
        /// </summary>
        Color m_cWallLineColor = new Color32(102, 102, 102, 255);
        /// <summary>
        /// Color of the guide lines drawn from the dragged point to each horizontal or vertical
        /// adsorb point in DrawDraggingPoint.
        /// </summary>
        Color m_cAdsorbLineColor = Color.green;
        Color m_cNormalWallColor = new Color32(188, 188, 188, 255);
        Color m_cMainWallColor = Color.black;
        Color m_cSpecialWallColor = Color.white;

        /// <summary>
        /// Fill colors for the selected drop ceiling in DrawSelectedCeil: the first for a ceiling
        /// without a lamp, the second for one with IsAttachLamp set.
        /// </summary>
        Color m_cSeletedCeilColor = new Color32(230, 240, 255, 255);
        Color m_cSeletedLampCeilColor = new Color32(200, 200, 230, 255);
        /// <summary>
        /// Used for the hovered-vertex dot, the curve control point dot and the curve center dot
        /// while a curve is dragged.
        /// </summary>
        Color m_cHoverPointColor = new Color32(70, 80, 230, 255);
        /// <summary>
        /// Partly transparent (alpha 170) color of the full-screen alignment lines drawn when the
        /// dragged point shares an exact screen x or y with a vertex.
        /// </summary>
        Color m_cAlignLine = new Color32(0, 255, 0, 170);
        /// <summary>
        /// Outline color of unselected drop ceilings; ceilings with IsAttachLamp use the next color
        /// instead, as does the in-progress dashed line while IsAttachLamp is set on the view
        /// model.
        /// </summary>
        Color m_cDropCeilSegColor = Color.black;
        Color m_cDropCeilLampSegColor = new Color32(253, 186, 26, 255);

        /// <summary>
        /// Fill color for the tristrips of the selected line, the hovered line and every hovered
        /// curve segment drawn at the end of DrawDropCeils.
        /// </summary>
        Color m_cHoverDropCeilBorderColor = new Color32(70, 80, 230, 255);
        /// <summary>
        /// Color of the dimension lines that DescribeManager returns for each drop ceiling.
        /// </summary>
        Color m_cDescribeColor = new Color32(172,171,171,255);
        /// <summary>
        /// Border colors drawn around the selected ceiling: the wired color for a ceiling with a
        /// lamp, the wireless color for one without.
        /// </summary>
        Color m_cWiredDropCeilBorderColor = new Color32(214, 176, 112, 255);
        Color m_cWirelessDropCeilBorderColor = new Color32(68, 136, 225, 255);

        /// <summary>
        /// Target scale computed by SetScaleSize, expressed relative to
        /// DefaultProperty.PIXEL_PER_METER.
        /// </summary>
        float m_fScale = 1.0f;
        /// <summary>
        /// Offset, in meters, passed to every WallSegmentDescribe built in
        /// OnRefreshDropCeilSegmentDes for the ceiling edge dimensions.
        /// </summary>
        float m_fDistance = -0.15f;
        /// <summary>
        /// Radius threshold in meters for circles and curves. A new circle preview turns gray only
        /// above it, and a curve drag is committed in OnLButtonUp only when its radius exceeds it.
        /// </summary>
        float m_ValideRadius = 0.35f;

        /// <summary>
        /// Root of the select phase; PostInit looks up its "DrawBG" child, which sizes the floor
        /// preview, and ShowFloorDropdown shows the floor list only while this panel is active in
        /// the hierarchy.
        /// </summary>
        [SerializeField]
        GameObject m_RoomSelectPanel;

        [SerializeField]
        GameObject m_BtnEnter;
        [SerializeField]
        GameObject m_BtnCancel;
        [SerializeField]
        GameObject m_MenuBarPanel;
        [SerializeField]
        GameObject m_BtnUndo;
        [SerializeField]
        GameObject m_BtnRedo;
        [SerializeField]
        GameObject m_BtnExit;
        [SerializeField]
        GameObject m_BtnClear;
        [SerializeField]
        GameObject m_BtnSave;
        [SerializeField]
        GameObject m_BtnShow;
        [SerializeField]
        GameObject m_ShowListPanel;
        [SerializeField]
        GameObject m_BtnGenerateListing;
        [SerializeField]
        GameObject m_BtnPreviewMode;
        [SerializeField]
        GameObject m_BtnSelectArea;
        /// <summary>
        /// Menu items repositioned by ChangeMenuSpacing. The two arrays that follow must have at
        /// least as many entries, because they are indexed with the same index.
        /// </summary>
        [SerializeField]
        GameObject[] m_ListPanelItems;
        
        [SerializeField]
        GameObject[] m_ListPanelItemsPosFullScreen; //全屏
        [SerializeField]
        GameObject[] m_ListPanelItemsPosNotFull;  //非全屏
        [SerializeField]
        FloorDropDown m_FloorDropDown;

        /// <summary>
        /// One-shot request to recompute scale and origin. The next OnRenderUI or OnRender consumes
        /// it, depending on the phase; OnShow, OnEnterEditView, a resolution change and a floor
        /// change set it.
        /// </summary>
        bool m_bAdjustToCenter = true;

        /// <summary>
        /// Typed view of m_Model, set in PostInit. It holds the pixel origin and scale, the clicked
        /// and edited rooms, and every hover and selection state this view reads back.
        /// </summary>
        DropCeilingEditModel m_viewModel;
        GameObject m_DrawPanel;

        /// <summary>
        /// Current phase: OP_Select while the user picks a room, OP_Edit after OnEnterEditView. The
        /// render hooks, Tick and the mouse handlers all branch on it.
        /// </summary>
        Operation m_eOper = Operation.OP_Select;

        /// <summary>
        /// Button-held flags set by the down handlers and cleared by the up handlers. While the
        /// right button is held, OnMouseMove and OnLButtonUp return immediately.
        /// </summary>
        bool m_bLPress = false;
        bool m_bRPress = false;
        bool m_bMPress = false;
        /// <summary>
        /// Screen position of the middle-button press. DragCanvas measures the pan from here, not
        /// from the previous move, so the origin does not drift.
        /// </summary>
        Vector2 m_vMClick = Vector2.zero;
        /// <summary>
        /// What the cursor was last classified as over, set by Tick and by the draw-shape starters;
        /// OnLButtonDown uses it to choose which drag to begin.
        /// </summary>
        DragModel m_eDragModel;

        /// <summary>
        /// Set each Tick in edit mode. Gates the drag updates in OnMouseMove and turns the creation
        /// previews red when false.
        /// </summary>
        bool m_bIsHoverSelectedRoom = false;

        /// <summary>
        /// Pixel origin captured at the middle-button press; DragCanvas adds the mouse delta to
        /// this saved value.
        /// </summary>
        Vector2 m_vCanvasCenter = Vector2.zero;
        Toggle m_ToggleShowHeight;
        Toggle m_ToggleShowDescribe;

        /// <summary>
        /// Callbacks queued by GotoEditView and run once near the end of OnShow; OnEnterEditView
        /// and OnClickSelectDrawArea reset the field to null.
        /// </summary>
        public delegate void ShowCallBack();
        ShowCallBack m_ShowCallBack;

        /// <summary>
        /// Set by SetOrigionClickRoom when edit mode is entered via GotoEditView. With it set,
        /// OnEnterEditView keeps the existing undo history and snapshot, and OnHide also clears the
        /// 3D action list.
        /// </summary>
        bool m_bIsComeFromDrawMode = false;
        /// <summary>
        /// Set when leaving for the preview roam state, so that OnHide keeps the 2D undo history,
        /// the temporary save and the floor hole areas.
        /// </summary>
        bool m_bIsGotoPreviewMode = false;
        /// <summary>
        /// Set by ExitToSelectArea. Cancel in the select phase then returns to the room that was
        /// being edited instead of leaving for the 3D state.
        /// </summary>
        bool m_bIsComeFromSelectArea = false;
        /// <summary>
        /// Snapshot taken by TempSaveCurrentData. The three lists are parallel by index: the
        /// ceiling object, its lamp flag and its thickness.
        /// </summary>
        List<DropCeiling> m_lstDropCeilings = new List<DropCeiling>();
        List<float> m_lstDropCeilDesData = new List<float>();
        List<bool> m_lstDropCeilLamp = new List<bool>();

        /// <summary>
        /// Deep copy of the edited room's drop ceiling layer taken with the snapshot;
        /// RecoverSaveData installs it back into the room.
        /// </summary>
        OperationLayer m_layer = null;

        /// <summary>
        /// Translucent fills (alpha 200) for the clicked room and the hovered room in the select
        /// phase.
        /// </summary>
        Color32 m_colRoomSelected = new Color32(0, 122, 204, 200);
        Color32 m_colRoomHover = new Color32(88, 168, 243, 200);
        /// <summary>
        /// Gray color given to every WallSegmentDescribe built for ceiling edges.
        /// </summary>
        Color32 col = new Color32(127, 127, 127, 255);
        /// <summary>
        /// Texture coordinates for the crosshair quad, in the same corner order as the points
        /// DrawCrossHair builds: bottom-left, top-left, top-right, bottom-right.
        /// </summary>
        List<Vector2> m_crossUV = new List<Vector2>{
            new Vector2(0, 0),
            new Vector2(0, 1),
            new Vector2(1, 1),
            new Vector2(1, 0)
        };
        /// <summary>
        /// Resolves the typed model and the draw panel, then wires click and hover handlers for
        /// every toolbar button. The Clear, Save, Undo and Redo buttons also get enter and exit
        /// handlers that show their icon in an alert image view.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();
            m_viewModel = m_Model.Cast<DropCeilingEditModel>();
            // The draw panel must have a child named "DrawBG"; Find returns null otherwise and the
            // .gameObject access would throw.
            m_DrawPanel = m_RoomSelectPanel.transform.Find("DrawBG").gameObject;
            UIEventListener.Get(m_BtnCancel).onClick = OnClickBtnCancel;
            UIEventListener.Get(m_BtnEnter).onClick = OnClickBtnEnter;
            UIEventListener.Get(m_BtnExit).onClick = OnClickExit;
            UIEventListener.Get(m_BtnClear).onClick = OnClickClear;
            UIEventListener.Get(m_BtnClear).onEnter = OnEnterClear;
            UIEventListener.Get(m_BtnClear).onExit = OnExitClear;
            UIEventListener.Get(m_BtnSave).onClick = OnClickDoSave;
            UIEventListener.Get(m_BtnSave).onEnter = OnEnterDoSave;
            UIEventListener.Get(m_BtnSave).onExit = OnExitDoSave;
            UIEventListener.Get(m_BtnUndo).onClick = OnClickUndo;
            UIEventListener.Get(m_BtnUndo).onEnter = OnEnterUndo;
            UIEventListener.Get(m_BtnUndo).onExit = OnExitUndo;
            UIEventListener.Get(m_BtnRedo).onClick = OnClickRedo;
            UIEventListener.Get(m_BtnRedo).onEnter = OnEnterRedo;
            UIEventListener.Get(m_BtnRedo).onExit = OnExitRedo;

            UIEventListener.Get(m_BtnShow).onEnter = OnShowListPanel;
            UIEventListener.Get(m_BtnShow).onExit = OnHideListPanel;
            UIEventListener.Get(m_BtnSelectArea).onClick = OnClickSelectDrawArea;
            UIEventListener.Get(m_BtnPreviewMode).onClick = OnClickBtnPreviewMode;
            UIEventListener.Get(m_BtnGenerateListing).onClick = OnClickBtnGenerateListing;
        }

        /// <summary>
        /// Resets the view to the select phase each time it becomes visible: no hovered or clicked
        /// room, Enter disabled, menu bar hidden, and a recenter requested for the next UI render.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();
            TSingleton<UIHelper>.Instance().ShowDropCeilWebView(false);
            m_viewModel.SetHoverRoom(null);
            m_viewModel.SetClickRoom(null);
            m_viewModel.RestoreIndex = 0;
            m_bIsComeFromDrawMode = false;
            m_bIsGotoPreviewMode = false;
            m_bAdjustToCenter = true;
            m_eOper = Operation.OP_Select;
            m_RoomSelectPanel.SetActive(true);
            DisableEnterBtn();
            m_MenuBarPanel.SetActive(false);
            UpdateUndoRedoBtn();

            // Picks the wide menu layout when the screen is more than 1680 pixels wide; for
            // example 1920 chooses the full-screen positions and 1680 the narrow ones.
            if (Screen.width > 1680)
            {
                ChangeMenuSpacing(true);
            }
            else
            {
                ChangeMenuSpacing(false);
            }

            // Runs after the reset above, so callbacks queued by GotoEditView can set the clicked
            // room and switch straight into edit mode without this method undoing it.
            if (m_ShowCallBack != null)
            {
                m_ShowCallBack.Invoke();
            }
            InitFloorDropDown();
            ShowFloorDropdown(true);
        }

        /// <summary>
        /// Hides the length input and web view and drops the current selection. Unless the preview
        /// mode was requested, it also discards the 2D undo history, the temporary save and the
        /// floor hole areas.
        /// </summary>
        protected override void OnHide()
        {
            base.OnHide();
            TSingleton<UIHelper>.Instance().ShowLengthInputView(false, MeterToScreen);
            TSingleton<UIHelper>.Instance().ShowDropCeilWebView(false);
            ClearSelectDropInfo();

            if (!m_bIsGotoPreviewMode)
            {
                ActionManager.Get(ActionType.AMT_DropCeiling2D).Clear(UpdateUndoRedoBtn);
                TSingleton<DropCeilingXmlDocOperation>.Instance().ClearTempSave();
                // The 3D action list is cleared too when edit mode was entered from draw mode via
                // GotoEditView.
                if (m_bIsComeFromDrawMode)
                {
                    ActionManager.Get(ActionType.AMT_3D).Clear();
                }

                TSingleton<FloorHoleAreaOperation>.Instance().Clear();
            }
        }

        /// <summary>
        /// Select-phase drawing in the UI pass: the whole current floor's rooms, walls and
        /// windows/doors, fitted into the draw panel once per recenter request.
        /// </summary>
        public override void OnRenderUI()
        {
            base.OnRenderUI();
            if (Operation.OP_Select == m_eOper)
            {
                if (m_bAdjustToCenter)
                {
                    // Sets scale and origin before the draw calls below, because every one of them
                    // converts meters to screen through those values.
                    AdjustToPanelCenter(m_DrawPanel);
                    m_bAdjustToCenter = false;
                }
                DrawRooms();
                DrawWalls();
                DrawWinDoors();
            }
        }

        /// <summary>
        /// Edit-phase drawing: the chosen room's lists from the view model, then ceilings,
        /// dimensions, hovered vertex, floor holes, creation previews and curve handles, in paint
        /// order.
        /// </summary>
        public override void OnRender()
        {
            base.OnRender();
            if (Operation.OP_Edit == m_eOper)
            {                
                if (m_bAdjustToCenter)
                {
                    // Fits the edited room to the whole screen with a 3 m margin, unlike the panel
                    // fit used in the select phase.
                    AdjustToScreenCenter();
                    m_bAdjustToCenter = false;
                }

                DrawRooms(m_viewModel.GetDrawRooms());
                DrawWalls(m_viewModel.GetDrawWalls());
                DrawWinDoors(m_viewModel.GetDrawWindoors());

                DrawDropCeils();

                ShowDropCeilDescribe(true);

                DrawPoint();
                DrawFloorHoleAreas();
                // The crosshair and dashed previews are drawn only while a create tool is active
                // and Tick has left a creation drag model in place. The in-progress polyline from
                // DrawDragLine is drawn for any create tool.
                if(TSingleton<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DrawNewLine
                    || TSingleton<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DrawNewRect
                    || TSingleton<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DrawCircle)
                {
                    if (DragModel.DM_NewLine == m_eDragModel
                        || DragModel.DM_NewRect == m_eDragModel
                        || DragModel.DM_NewCircle == m_eDragModel)
                    {
                        DrawDraggingPoint();
                        DrawCreatingDashLine();
                    }

                    DrawDragLine();
                }
                // A selected curve shows its control point with a dashed spoke to the center; the
                // full circle is added only while the curve is being dragged.
                Curver curver = m_viewModel.GetSelectedCurver();
                if(curver != null)
                {
                    DrawCurverCtrlPoint(MeterToScreen(curver.GetControlPoint()), MeterToScreen(curver.CenterPoint));
                }

                if(TSingleton<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DragCurver && curver != null)
                {
                    DrawCircle(curver);
                }
            }
        }

        /// <summary>
        /// Classifies the cursor every frame. The hover state is cleared first, so each hover test
        /// below sets afresh whatever it finds. m_eDragModel keeps its previous value when no test
        /// matches.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            Vector2 vPos = TSingleton<InputController>.Instance().GetMousePos();
            m_viewModel.ClearHover();
            switch (m_eOper)
            {
                case Operation.OP_Select:
                    // In the select phase only DM_Room is ever set here; IsHoverOnRoom stores the
                    // hovered room for OnLButtonDown and DrawRooms.
                    if (IsHoverOnRoom(vPos))
                    {
                        m_eDragModel = DragModel.DM_Room;
                    }
                    break;
                case Operation.OP_Edit:
                    // While a new line, rectangle or circle is being created, the hover tests are
                    // skipped, so a vertex or line under the cursor cannot replace the creation
                    // mode.
                    if (m_eDragModel != DragModel.DM_NewLine
                        && m_eDragModel != DragModel.DM_NewRect
                        && m_eDragModel != DragModel.DM_NewCircle)
                    {
                        Segment seg = null;
                        // Priority order: curve, then corner, then line, then drop ceiling
                        // interior. The else-if chain stops at the first match, so for example a
                        // cursor over a curve segment never reports DM_Line.
                        if (isHoverCurver(vPos))
                        {
                            m_eDragModel = DragModel.DM_Curver;
                        }
                        else if(IsHoverOnCorner(vPos))
                        {
                            m_eDragModel = DragModel.DM_Point;
                        }
                        else if (IsHoverOnLine(vPos, out seg))
                        {
                            m_eDragModel = DragModel.DM_Line;
                        }
                        else if (IsHoverOnDropCeil(vPos))
                        {
                            m_eDragModel = DragModel.DM_DropCeiling;
                        }
                        else if (TSingleton<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_None)
                        {
                            m_eDragModel = DragModel.DM_Canvas;
                        }
                    }

                    // Recomputed each edit-mode frame from the clicked room; creation previews and
                    // the drag updates in OnMouseMove read it.
                    if (IsHoverOnSelectedRoom(vPos))
                    {
                        m_bIsHoverSelectedRoom = true;
                    }
                    else
                    {
                        m_bIsHoverSelectedRoom = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Finds the first segment of the clicked room's drop ceiling layer that contains the
        /// cursor, tested in meters. It stores a Line built on that segment as the hover line and
        /// outputs the segment. When no segment matches, it resets the hover line and seg stays
        /// null.
        /// </summary>
        private bool IsHoverOnLine(Vector2 vPos, out Segment seg)
        {
            seg = null;
            MinoLix.Game.HouseManager.Room curOpeRoom = m_viewModel.GetClickRoom();
            Vector2 vPosInMeter = ScreenToMeter(vPos);
            List<Segment> segments = curOpeRoom.GetDropCeilsLayer().GetLayerSegmentList();
            for (int i = 0; i < segments.Count; ++i)
            {
                if (CGMath.IsPointOnSegment(segments[i].GetStart().GetVector(), segments[i].GetEnd().GetVector(), vPosInMeter))
                {
                    MinoLix.Game.HouseManager.Line line = new MinoLix.Game.HouseManager.Line();
                    line.SetOwner(curOpeRoom);
                    // The Line is rebuilt on every hit with 0.02f passed to Init; its draw data is
                    // what DrawDropCeils fills for the hovered line.
                    line.Init(segments[i], 0.02f);
                    m_viewModel.SetHoverLine(line);
                    seg = segments[i];
                    return true;
                }
            }
            m_viewModel.SetHoverLine(null);
            return false;
        }

        /// <summary>
        /// Reports whether the cursor is over a curve, either on one of its segments or within 0.08
        /// m of one of its points. For a curve other than the selected one, it also stores that
        /// curve's segments as hover lines and the curve itself as the hovered curve.
        /// </summary>
        private bool isHoverCurver(Vector2 vPos)
        {
            Segment seg = null;
            MinoLix.Game.HouseManager.Room clickRoom = m_viewModel.GetClickRoom();
            List<Segment> segments = clickRoom.GetDropCeilsLayer().GetLayerSegmentList();
            // Called for its output segment, but it also sets the view model's hover line as a
            // side effect, even when a curve is then found.
            IsHoverOnLine(vPos, out seg);
            List<MinoLix.Game.HouseManager.Line> lstHoveredLine = new List<MinoLix.Game.HouseManager.Line>();
            if (seg != null)
            {
                List<Curver> curvers = clickRoom.GetDropCeilsLayer().GetCurvers();
                for (int i = 0; i < curvers.Count; i++)
                {
                    if (curvers[i].IsSegmentOn(seg))
                    {
                        // Hovering the already selected curve still returns true, but leaves the
                        // hover lines and hovered curve as they were, so the selection is not
                        // shown as a second hover.
                        if(curvers[i] != m_viewModel.GetSelectedCurver())
                        {
                            List<Segment> curverSegs = clickRoom.GetSegmentFromCurver(curvers[i], segments);
                            for (int j = 0; j < curverSegs.Count; j++)
                            {
                                MinoLix.Game.HouseManager.Line line = new MinoLix.Game.HouseManager.Line();
                                line.SetOwner(clickRoom);
                                line.Init(curverSegs[j], 0.02f);
                                lstHoveredLine.Add(line);
                            }
                            m_viewModel.SetHoverCurverLine(lstHoveredLine);
                            m_viewModel.SetCurver(curvers[i]);
                        }
                        return true;
                    }
                }
            }
            else
            {
                // No segment is under the cursor, so the curve points are tested instead.
                // CheckAllOnCurverPoint is a quick any-curve test before the per-curve loop finds
                // which one.
                if(CheckAllOnCurverPoint(vPos))
                {
                    List<Curver> curvers = clickRoom.GetDropCeilsLayer().GetCurvers();
                    for (int i = 0; i < curvers.Count; i++)
                    {
                        if (IsOnCurverPoint(curvers[i].CurverPoints, vPos))
                        {
                            if (curvers[i] != m_viewModel.GetSelectedCurver())
                            {
                                List<Segment> curverSegs = clickRoom.GetSegmentFromCurver(curvers[i], segments);
                                for (int j = 0; j < curverSegs.Count; j++)
                                {
                                    MinoLix.Game.HouseManager.Line line = new MinoLix.Game.HouseManager.Line();
                                    line.SetOwner(clickRoom);
                                    line.Init(curverSegs[j], 0.02f);
                                    lstHoveredLine.Add(line);
                                }
                                m_viewModel.SetHoverCurverLine(lstHoveredLine);
                                m_viewModel.SetCurver(curvers[i]);
                            }
                            return true;
                        }
                    }
                }
            }
            // Falls through to here when nothing matched; the hover curve lines are replaced by
            // the empty list and the hovered curve is cleared.
            m_viewModel.SetHoverCurverLine(lstHoveredLine);
            m_viewModel.SetCurver(null);
            return false;
        }

        /// <summary>
        /// True only while Tick has classified the cursor as DM_Curver and it lies within 0.08 m of
        /// the selected curve's control point. OnLButtonDown uses it so that a curve drag starts
        /// from the handle, not from anywhere on the curve.
        /// </summary>
        private bool IsHoverCurverCtrlPoint(Vector2 vPos)
        {
            if (m_eDragModel == DragModel.DM_Curver)
            {
                Curver curver = m_viewModel.GetSelectedCurver();
                if (curver != null)
                {
                    if (CGMath.VectorSize(ScreenToMeter(vPos) - curver.GetControlPoint()) < 0.08f)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Concatenates the points of every curve in the clicked room's layer; IsCurverPoint
        /// compares vertices against this list.
        /// </summary>
        private List<Vector2> GetAllCurverVertex()
        {
            MinoLix.Game.HouseManager.Room curOpeRoom = m_viewModel.GetClickRoom();
            List<Vector2> ctrlPoints = new List<Vector2>();
            List<Curver> curvers = curOpeRoom.GetDropCeilsLayer().GetCurvers();
            for (int i = 0; i < curvers.Count; i++)
            {
                ctrlPoints.AddRange(curvers[i].CurverPoints);
            }
            return ctrlPoints;
        }

        /// <summary>
        /// Converts the screen point to meters once, then tests it against each point with a 0.08 m
        /// radius. For example, a cursor at (1.05, 2.0) m matches a point at (1.0, 2.0) because the
        /// distance is 0.05.
        /// </summary>
        private bool IsOnCurverPoint(List<Vector2> lstVec2, Vector2 point)
        {
            Vector2 vPos = ScreenToMeter(point);
            for(int i = 0; i < lstVec2.Count; i++)
            {
                if (CGMath.VectorSize(vPos - lstVec2[i]) < 0.08f)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True if the cursor is within 0.08 m of any point of any curve in the clicked room.
        /// </summary>
        private bool CheckAllOnCurverPoint(Vector2 point)
        {
            List<Curver> curvers = m_viewModel.GetClickRoom().GetDropCeilsLayer().GetCurvers();
            for (int i = 0; i < curvers.Count; i++)
            {
                if (IsOnCurverPoint(curvers[i].CurverPoints, point))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tests a point already in meters for coincidence with a curve point via IsZeroVector2,
        /// not with the 0.08 m radius used for hover.
        /// </summary>
        private bool IsCurverPoint(Vector2 point)
        {
            List<Vector2> ctrlPoints = GetAllCurverVertex();
            for (int i = 0; i < ctrlPoints.Count; i++)
            {
                if (CGMath.IsZeroVector2(point - ctrlPoints[i]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first drop ceiling in the edited room's list whose area contains the cursor,
        /// with tolerance 0.001, and stores it as the hover ceiling. Overlapping ceilings resolve
        /// to the earlier one in the list.
        /// </summary>
        private bool IsHoverOnDropCeil(Vector2 pos)
        {
            List<DropCeiling> lstCeilings = m_viewModel.GetCurOpeRoom().GetDropCeils();
            Vector2 posMeter = ScreenToMeter(pos);
            for(int i = 0; i < lstCeilings.Count; i++)
            {
                if(lstCeilings[i].IsPointInDropCeil(posMeter, 0.001f))
                {
                    m_viewModel.SetHoverDropCeil(lstCeilings[i]);
                    return true;
                }
            }
            m_viewModel.SetHoverDropCeil(null);
            return false;
        }

        /// <summary>
        /// Scans the current floor's rooms in order with a scan-line inside test and stores the
        /// first hit as the hover room, or null when none contains the cursor.
        /// </summary>
        private bool IsHoverOnRoom(Vector2 vPos)
        {
            List<MinoLix.Game.HouseManager.Room> rooms = TSingleton<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor().GetRooms();
            Vector2 vPosInMeter = ScreenToMeter(vPos);
            for (int i = 0; i < rooms.Count; ++i)
            {
                if (rooms[i].IsPointInRoomByScanLine(vPosInMeter))
                {
                    m_viewModel.SetHoverRoom(rooms[i]);
                    return true;
                }
            }
            m_viewModel.SetHoverRoom(null);
            return false;
        }

        /// <summary>
        /// Inverse of MeterToScreen: removes the pixel origin, flips y because screen y and plan y
        /// point in opposite directions, then divides by pixels per meter. Example: origin (500,
        /// 300), 100 px/m, screen (600, 200) → (100, -100) → (100, 100) → (1, 1) m.
        /// </summary>
        public Vector2 ScreenToMeter(Vector2 ptInScreen)
        {
            Vector2 ptInOpLayer = ptInScreen - m_viewModel.GetPixelOrigin();
            ptInOpLayer.y = -ptInOpLayer.y;
            ptInOpLayer /= m_viewModel.GetPixelPerMeter();
            return ptInOpLayer;
        }

        /// <summary>
        /// Fills each wall with a color chosen by type, main winning over special and special over
        /// ordinary, and then draws its outline segments in screen space. A null argument means the
        /// whole current floor, as used in the select phase; edit mode passes the edited room's
        /// walls.
        /// </summary>
        private void DrawWalls(List<MinoLix.Game.HouseManager.Wall> Walls = null)
        {
            if(null == Walls)
            {
                Walls = TSingleton<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor().GetWalls();
            }
            for (int i = 0; i < Walls.Count; ++i)
            {
                Color clor = m_cNormalWallColor;
                if (Walls[i].IsMain)
                {
                    clor = m_cMainWallColor;
                }
                else if (Walls[i].IsSpecial)
                {
                    clor = m_cSpecialWallColor;
                }
                DrawMeterTristri(Walls[i].DrawData, clor);
                List<Segment2D> drawLines = Walls[i].DrawLines;
                List<ColorSegment2D> lines = new List<ColorSegment2D>();
                for (int j = 0; j < drawLines.Count; ++j)
                {
                    ColorSegment2D seg = new ColorSegment2D(drawLines[j], m_cWallLineColor);
                    seg.Start = MeterToScreen(seg.Start);
                    seg.End = MeterToScreen(seg.End);
                    lines.Add(seg);
                }
                GLDraw.DrawLine2Ds(lines.ToArray());
            }
        }

        /// <summary>
        /// Converts each strip of the tristrip from meters to screen coordinates and draws it as a
        /// filled triangle strip in the given color.
        /// </summary>
        private void DrawMeterTristri(Tristrip tristrip, Color clor)
        {
            for (int i = 0; i < tristrip.NofStrips; ++i)
            {
                Vector2[] vecArr = tristrip.Strip[i].ToPoints();
                for (int j = 0; j < vecArr.Length; ++j)
                {
                    vecArr[j] = MeterToScreen(vecArr[j]);
                }
                GLDraw.DrawTritrip2D(vecArr, clor);
            }
        }

        /// <summary>
        /// Meters to screen: flip y, multiply by pixels per meter, add the pixel origin. Example:
        /// (1, 1) m with 100 px/m and origin (500, 300) → (1, -1) → (100, -100) → (600, 200). Many
        /// draw helpers take this method as a delegate.
        /// </summary>
        public Vector2 MeterToScreen(Vector2 ptInOpLayer)
        {
            ptInOpLayer.y = -ptInOpLayer.y;
            ptInOpLayer *= m_viewModel.GetPixelPerMeter();
            Vector2 ptInScreen = ptInOpLayer + m_viewModel.GetPixelOrigin();
            return ptInScreen;
        }

        /// <summary>
        /// Fits the whole current floor into the draw panel. It first sets the scale from the floor
        /// bounds plus a 1 m margin, then shifts the pixel origin so the floor center lands on the
        /// panel center.
        /// </summary>
        private void AdjustToPanelCenter(GameObject panel)
        {
            MinoLix.Game.HouseManager.Floor floor = TSingleton<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor();
            float fContainerWidth = panel.GetComponent<RectTransform>().rect.width;
            float fContainerHeight = panel.GetComponent<RectTransform>().rect.height;
            Vector3[] corners = new Vector3[4];
            Vector2 vPanelCenter = Vector2.zero;
            panel.GetComponent<RectTransform>().GetWorldCorners(corners);
            // GetWorldCorners returns bottom-left, top-left, top-right and bottom-right, so
            // corners 0 and 3 give the horizontal midpoint and corners 0 and 1 the vertical
            // midpoint.
            vPanelCenter.x = (corners[0].x + corners[3].x) *0.5f;
            vPanelCenter.y = (corners[0].y + corners[1].y) * 0.5f;
            float extent = 1.0f;

            // The scale is set before the floor center is converted, because MeterToScreen depends
            // on it; doing the conversion first would center with the old scale.
            Rect rect = floor.GetBound();
            SetScaleSize(rect, fContainerWidth, fContainerHeight, extent);

            Vector2 vFloorCenter = MeterToScreen(CGMath.Vector3ToVector2(floor.GetCenter()));
            Vector2 delta = vPanelCenter - vFloorCenter;
            // Shifting the origin by the screen-space gap moves every drawn point by the same
            // amount, which places the floor center exactly on the panel center.
            m_viewModel.SetCenter(m_viewModel.GetPixelOrigin() + delta);
        }

        /// <summary>
        /// Fits the clicked room's bounds plus a 3 m margin to the full screen and centers it on a
        /// point slightly left of and above the screen middle.
        /// </summary>
        private void AdjustToScreenCenter()
        {
            float fContainerWidth = Screen.width;
            float fContainerHeight = Screen.height;
            // The target is truncated to whole pixels. For a 1920×1080 screen: 1920/1.85 ≈ 1037.8
            // → 1037 and 1080/2.1 ≈ 514.3 → 514.
            Vector2 vPanelCenter = new Vector2((int)(fContainerWidth / 1.85), (int)(fContainerHeight / 2.1));
            float extent = 3.0f;

            Rect rect = m_viewModel.GetClickRoom().Bound;
            SetScaleSize(rect, fContainerWidth, fContainerHeight, extent);

            // The room's bound center is converted only after SetScaleSize has applied the new
            // scale, for the same reason as in the panel fit.
            Vector2 vFloorCenter = MeterToScreen(rect.center);
            Vector2 delta = vPanelCenter - vFloorCenter;
            m_viewModel.SetCenter(m_viewModel.GetPixelOrigin() + delta);
        }

        /// <summary>
        /// Picks the largest scale at which the object plus the margin fits both dimensions,
        /// compensates for the canvas scale factor, and applies the change to the view model as a
        /// delta from its current pixel scale.
        /// </summary>
        private void SetScaleSize(Rect rcObject, float fContainerWidth, float fContainerHeight, float fExtent)
        {
            // The reciprocal of the canvas scaleFactor; dividing by it below is the same as
            // multiplying by scaleFactor.
            float mergin = 1.0f / m_DrawPanel.GetComponentInParent<Canvas>().scaleFactor;
            float fContainerAspectRatio = fContainerWidth / fContainerHeight;
            // Multiplying height by the aspect ratio gives back the width, so this equals width /
            // (object width + margin).
            float xScale = (fContainerHeight * fContainerAspectRatio) / (rcObject.width + fExtent);
            float yScale = fContainerHeight / (rcObject.height + fExtent);
            // The smaller axis scale wins so that both axes fit. Example: a 1600×900 container and
            // a 10×6 m room with margin 3 give 1600/13 ≈ 123 and 900/9 = 100; 100 is used, times
            // the scale factor, divided by PIXEL_PER_METER.
            m_fScale = (xScale < yScale ? xScale / mergin : yScale / mergin) / DefaultProperty.PIXEL_PER_METER;
            float fScaleDelta = m_fScale - m_viewModel.GetPixelScale();
            m_viewModel.ScalePixel(fScaleDelta);
        }

        /// <summary>
        /// Fills rooms only in the select phase: the clicked room in the selected color, otherwise
        /// the hovered room in the hover color. Rooms without draw data are skipped. In edit mode
        /// neither branch matches, so no fill is drawn.
        /// </summary>
        private void DrawRooms(List<MinoLix.Game.HouseManager.Room> Rooms = null)
        {
            if(null == Rooms)
            {
                Rooms = TSingleton<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor().GetRooms();
            }
            for (int i = 0; i < Rooms.Count; ++i)
            {
                Tristrip tristrip = Rooms[i].DrawData;
                if(null == tristrip)
                {
                    continue;
                }
                // The clicked check comes first, so a room that is both clicked and hovered keeps
                // the selected color.
                if (Rooms[i].Equals(m_viewModel.GetClickRoom()) && Operation.OP_Select == m_eOper)
                {
                    DrawMeterTristri(tristrip, m_colRoomSelected);
                }
                else if (Rooms[i].Equals(m_viewModel.GetHoverRoom()) && Operation.OP_Select == m_eOper)
                {
                    DrawMeterTristri(tristrip, m_colRoomHover);
                }
            }
        }

        /// <summary>
        /// Draws every window and door on the current floor; GetWinDoors is given null as its wall
        /// argument.
        /// </summary>
        private void DrawWinDoors()
        {
            List<WinDoorBase> windoors = TSingleton<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor().GetWinDoors(null);
            DrawWinDoors(windoors);
        }

        /// <summary>
        /// Draws each window or door from its drag info.
        /// </summary>
        private void DrawWinDoors(List<WinDoorBase> windoors)
        {
            for (int i = 0; i < windoors.Count; ++i)
            {
                Drag2DInfo drag2DInfo = windoors[i].GetDragInfo();
                DrawDragWinDoor(drag2DInfo);
            }
        }

        /// <summary>
        /// Draws the quad texture of one window or door. Null drag info or a null quad are skipped;
        /// the quad's vertices are converted with MeterToScreen inside GetRenderData.
        /// </summary>
        private void DrawDragWinDoor(Drag2DInfo windoor)
        {
            if (null == windoor)
            {
                return;
            }
            Quad2D quad = windoor.GetDrawQuad();
            if (null != quad)
            {
                List<Vector2> vertices = null;
                List<Vector2> vertUVs = null;
                quad.GetRenderData(out vertices, out vertUVs, MeterToScreen);
                Texture2D tex = windoor.GetImage();
                GLDraw.DrawQuad2D(vertices, vertUVs, tex);
            }
        }

        /// <summary>
        /// Returns the current floor's windows and doors associated with the given wall.
        /// </summary>
        private List<WinDoorBase> GetWindoorsForWall(MinoLix.Game.HouseManager.Wall wall)
        {
            return TSingleton<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor().GetWinDoors(wall);
        }

        /// <summary>
        /// Gathers windows and doors from each wall of the room into one list. ListAddUnique keeps
        /// an item that is returned for two walls from being added twice.
        /// </summary>
        private List<WinDoorBase> GetDrawWindoors(MinoLix.Game.HouseManager.Room room)
        {
            List<MinoLix.Game.HouseManager.Wall> walls = room.GetWalls();
            List<WinDoorBase> ret = new List<WinDoorBase>();
            for (int i = 0; i < walls.Count; ++i)
            {
                List<WinDoorBase> windoors = GetWindoorsForWall(walls[i]);
                for (int j = 0; j < windoors.Count; ++j)
                {
                    StaticFuncs.ListAddUnique(ref ret, windoors[j]);
                }
            }
            return ret;
        }

        /// <summary>
        /// Asks the state manager for the previous state and switches to a new instance of its
        /// type.
        /// </summary>
        private void GotoPreState()
        {
            BaseState preState = TSingleton<StateManager>.Instance().GetPreState();
            TSingleton<StateManager>.Instance().GotoStateAsync(preState.GetType(), null);
        }

        /// <summary>
        /// Switches asynchronously to the overlook 3D state; Cancel and Exit leave the editor this
        /// way.
        /// </summary>
        private void GotoThreeDState()
        {
            TSingleton<StateManager>.Instance().GotoStateAsync(typeof(MinoLix.Game.States.OverlookState));
        }

        /// <summary>
        /// Tests the cursor against the clicked room with the scan-line point-in-room test; Tick
        /// stores the result in m_bIsHoverSelectedRoom.
        /// </summary>
        private bool IsHoverOnSelectedRoom(Vector2 vPos)
        {
            MinoLix.Game.HouseManager.Room selectedRoom = m_viewModel.GetClickRoom();
            Vector2 vPosInMeter = ScreenToMeter(vPos);
            return selectedRoom.IsPointInRoomByScanLine(vPosInMeter);
        }

        /// <summary>
        /// Corner hover uses a 0.04 m radius, tighter than the 0.08 m used for curve points. The
        /// vertices are scanned in layer order. Vertices that coincide with a curve point are
        /// skipped, and the scan continues with the vertices after them.
        /// </summary>
        private bool IsHoverOnCorner(Vector2 vPos)
        {
            // With no edited room set, the test reports no corner instead of reading a layer.
            MinoLix.Game.HouseManager.Room curOpeRoom = m_viewModel.GetCurOpeRoom();
            if(null == curOpeRoom)
            {
                return false;
            }
            List<OperationVertex> vertices = curOpeRoom.GetDropCeilsLayer().GetLayerVertexList();
            Vector2 vPosInMeter = ScreenToMeter(vPos);
            for (int i = 0; i < vertices.Count; ++i)
            {
                if (IsCurverPoint(vertices[i].GetVector()))
                {
                    continue;
                }
                if (CGMath.VectorSize(vPosInMeter - vertices[i].GetVector()) < 0.04f)
                {
                    m_viewModel.SetHoverPoint(vertices[i]);
                    return true;
                }
            }
            m_viewModel.SetHoverPoint(null);
            return false;
        }

        /// <summary>
        /// Draws the rubber-band preview that matches the active create tool, but only once
        /// DropCeilOpera reports an operation in progress.
        /// </summary>
        private void DrawCreatingDashLine()
        {
            DropCeilOpera opera = TSingleton<DropCeilOpera>.Instance();
            if(opera.IsOperating())
            {
                DropCeilOpera.OpMode eOpMode = opera.GetOpMode();
                switch(eOpMode)
                {
                    case DropCeilOpera.OpMode.OM_DrawNewLine:
                        {
                            DrawDraggingLine();
                            break;
                        }
                    case DropCeilOpera.OpMode.OM_DrawNewRect:
                        {
                            DrawDraggingRect();
                            break;
                        }
                    case DropCeilOpera.OpMode.OM_DrawCircle:
                        {
                            DrawCircle();
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Draws the crosshair cursor texture as a 32×32 pixel quad centered on the given screen
        /// point.
        /// </summary>
        void DrawCrossHair(Vector2 mousePos)
        {
            Vector2 center = new Vector2(mousePos.x, mousePos.y);
            Vector2 topLeft = new Vector2(center.x - 16, center.y + 16);
            Vector2 topRight = new Vector2(center.x + 16, center.y + 16);
            Vector2 bottomLeft = new Vector2(center.x - 16, center.y - 16);
            Vector2 bottomRight = new Vector2(center.x + 16, center.y - 16);

            Texture2D crosshair = TSingleton<CursorManager>.Instance().GetCursorTexture(CursorType.Crosshair);

            var points = new List<Vector2>();
            points.Add(bottomLeft);
            points.Add(topLeft);
            points.Add(topRight);
            points.Add(bottomRight);

            GLDraw.DrawQuad2D(points, this.m_crossUV, crosshair);
        }

        /// <summary>
        /// Shows the snapping context of the point being placed: a crosshair at it, guide lines to
        /// the adsorb points, and alignment lines through it when a vertex shares its exact screen
        /// x or y.
        /// </summary>
        private void DrawDraggingPoint()
        {
            DropCeilOpera opera = TSingleton<DropCeilOpera>.Instance();
            // PointTolerance is in meters; multiplied by pixels per meter it becomes a pixel
            // length. For example 0.1 m at 100 px/m is 10 px, the amount each guide line
            // overshoots its adsorb point.
            float tolerance = opera.PointTolerance * m_viewModel.GetPixelPerMeter();
            Vector2 vSrc = MeterToScreen(opera.SecondPoint);
            DrawCrossHair(MeterToScreen(opera.SecondPoint));
            vSrc = MeterToScreen(opera.SecondPoint);
            List<OperationVertex> horAdsPoints = opera.HorizontalAdsorbPoints;
            List<OperationVertex> verAdsPoints = opera.VerticalAdsorbPoints;
            List<OperationVertex> adsPoints = new List<OperationVertex>();
            adsPoints.AddRange(horAdsPoints);
            adsPoints.AddRange(verAdsPoints);
            OperationVertex vertex;
            for(int i = 0; i < adsPoints.Count; ++i)
            {
                vertex = adsPoints[i];
                Vector2 vDst = MeterToScreen(vertex.GetVector());
                Vector2 tmp = (vDst - vSrc).normalized;
                // The guide runs from the cursor point through the adsorb point and continues past
                // it by the tolerance, in the same direction.
                GLDraw.DrawLine2D(vSrc, vDst + tmp * tolerance, m_cAdsorbLineColor);
            }

            Vector2 vLastHAdsSrc = CGMath.INVALID_VECTOR2;
            Vector2 vLastHAdsDst = CGMath.INVALID_VECTOR2;
            Vector2 vLastVAdsSrc = CGMath.INVALID_VECTOR2;
            Vector2 vLastVAdsDst = CGMath.INVALID_VECTOR2;
            // Alignment candidates are the layer vertices not on a curve plus the points of the
            // line currently being drawn. The list returned by GetLayerVertexWithoutCurver is
            // appended to in place.
            List<Vector2> cur_room_pts = opera.GetLayerVertexWithoutCurver();
            cur_room_pts.AddRange(opera.GetDraggingPoint());
            for(int j = 0; j < cur_room_pts.Count; ++j)
            {
                Vector2 vDst = MeterToScreen(cur_room_pts[j]);
                // Screen coordinates are compared exactly, so the line appears only when the point
                // sits exactly on a vertex's x or y, as when snapping placed it there. The H pair
                // holds a full-height line at that x and the V pair a full-width line at that y.
                if(vDst.x == vSrc.x)
                {
                    vLastHAdsSrc.x = vDst.x;
                    vLastHAdsDst.x = vDst.x;
                    vLastHAdsSrc.y = 0;
                    vLastHAdsDst.y = Screen.height;
                }
                if(vDst.y == vSrc.y)
                {
                    vLastVAdsSrc.y = vDst.y;
                    vLastVAdsDst.y = vDst.y;
                    vLastVAdsSrc.x = 0;
                    vLastVAdsDst.x = Screen.width;
                }
            }

            // The pairs start as INVALID_VECTOR2 and are only changed by a match, so comparing
            // against the sentinel tells whether any alignment was found.
            if(vLastHAdsSrc != CGMath.INVALID_VECTOR2)
            {
                GLDraw.DrawLine2D(vLastHAdsSrc, vLastHAdsDst, m_cAlignLine);
            }
            if(vLastVAdsSrc != CGMath.INVALID_VECTOR2)
            {
                GLDraw.DrawLine2D(vLastVAdsSrc, vLastVAdsDst, m_cAlignLine);
            }
        }

        /// <summary>
        /// Dashed preview of the segment being drawn, from its first point to the cursor point,
        /// gray inside the selected room and red outside.
        /// </summary>
        private void DrawDraggingLine()
        {
            DropCeilOpera opera = TSingleton<DropCeilOpera>.Instance();
            Vector2 vCenter = MeterToScreen(opera.FirstPoint);
            Vector2 vPos = MeterToScreen(opera.SecondPoint);
            Color color = Color.gray;
            if (!m_bIsHoverSelectedRoom)
            {
                color = Color.red;
            }

            List<Vector2> points = opera.GetDraggingPoint();
            // With at least two placed points, a second dash from the cursor back to the first
            // placed point shows the edge that would close the shape.
            if(null != points && points.Count > 1)
            {
                GLDraw.DrawDashLine2D(vPos, MeterToScreen(points[0]), color, 10f); 
            }

            GLDraw.DrawDashLine2D(vCenter, vPos, color, 10f);
        }

        /// <summary>
        /// Dashed axis-aligned rectangle spanned by the two points. The corner names assume the
        /// first point is bottom-left, but the four edges connect correctly for any drag direction.
        /// </summary>
        private void DrawDraggingRect()
        {
            DropCeilOpera opera = TSingleton<DropCeilOpera>.Instance();
            Vector2 vLeftBottom =  MeterToScreen(opera.FirstPoint);
            Vector2 vRightTop = MeterToScreen(opera.SecondPoint);
            Vector2 vLeftTop = new Vector2(vLeftBottom.x, vRightTop.y);
            Vector2 vRightBottom = new Vector2(vRightTop.x, vLeftBottom.y);
            Color color = Color.gray;
            if (!m_bIsHoverSelectedRoom)
            {
                color = Color.red;
            }

            GLDraw.DrawDashLine2D(vLeftBottom, vRightBottom, color, 10f);
            GLDraw.DrawDashLine2D(vRightBottom, vRightTop, color, 10f);
            GLDraw.DrawDashLine2D(vRightTop, vLeftTop, color, 10f);
            GLDraw.DrawDashLine2D(vLeftTop, vLeftBottom, color, 10f);
        }

        /// <summary>
        /// Preview for a new circle centered on the first point and passing through the second,
        /// with its radius measured in meters for validation and in pixels for drawing.
        /// </summary>
        private void DrawCircle()
        {
            Color color = new Color32(255, 2, 2, 255);
            DropCeilOpera opera = TSingleton<DropCeilOpera>.Instance();
            float fMeterRadius = (opera.FirstPoint - opera.SecondPoint).magnitude;
            Vector2 vCenter = MeterToScreen(opera.FirstPoint);
            Vector2 vPos = MeterToScreen(opera.SecondPoint);
            float fRadius = (vCenter - vPos).magnitude;
            // The 0.07 m dot radius is converted to pixels, so at 100 px/m the center dot is 7 px
            // wide.
            float pointRadius = 0.07f * m_viewModel.GetPixelPerMeter();
            // Red marks an invalid circle. It turns gray only when DropCeilOpera accepts the
            // second point and the radius exceeds m_ValideRadius; for example a 0.3 m radius stays
            // red against the 0.35 m threshold.
            if (TSingleton<DropCeilOpera>.Instance().IsDrawCircle(opera.SecondPoint) && fMeterRadius > m_ValideRadius)
            {
                color = Color.gray;
            }

            // Nothing is drawn until the operation is in its second-click mode, that is, after the
            // center has been placed.
            if (opera.GetCurClickMode() == DropCeilOpera.ClickMode.CM_Second)
            {
                GLDraw.DrawRoundFace2D(vCenter, pointRadius, color);
                GLDraw.DrawDashLine2D(vCenter, vPos, color, 10f);
                GLDraw.DrawCircle2D(vCenter, fRadius, color);
            }
        }

        /// <summary>
        /// Draws an existing curve as a full circle through its control point, gray when the radius
        /// exceeds m_ValideRadius and red otherwise. The center dot is drawn only while the curve
        /// is being dragged.
        /// </summary>
        private void DrawCircle(Curver curver)
        {
            if(curver == null)
            {
                return;
            }
            Color color = new Color32(255, 2, 2, 255);
            float pointRadius = 0.07f * m_viewModel.GetPixelPerMeter();
            Vector2 vCenter = MeterToScreen(curver.CenterPoint);
            Vector2 pos = MeterToScreen(curver.GetControlPoint());
            float radius = (vCenter - pos).magnitude;
            float mRadius = (curver.CenterPoint - curver.GetControlPoint()).magnitude;
            DropCeilOpera opera = TSingleton<DropCeilOpera>.Instance();
            // Same threshold as OnLButtonUp uses to decide whether a curve drag is applied, so the
            // color previews whether releasing will commit.
            if (mRadius > m_ValideRadius)
            {
                color = Color.gray;
            }

            if (opera.GetOpMode() == DropCeilOpera.OpMode.OM_DragCurver)
            {
                GLDraw.DrawRoundFace2D(MeterToScreen(curver.CenterPoint), pointRadius, m_cHoverPointColor);
            }
            GLDraw.DrawDashLine2D(vCenter, pos, color, 10f);
            GLDraw.DrawCircle2D(vCenter, radius, color);
        }

        /// <summary>
        /// Draws the handle of the selected curve: a dot at the control point and a gray dashed
        /// spoke from the center. Both arguments are already in screen space.
        /// </summary>
        private void DrawCurverCtrlPoint(Vector2 point, Vector2 CenterPoint)
        {
            float pointRadius = 0.07f * m_viewModel.GetPixelPerMeter();
            GLDraw.DrawRoundFace2D(point, pointRadius, m_cHoverPointColor);
            GLDraw.DrawDashLine2D(CenterPoint, point, Color.gray, 10f);
        }

        /// <summary>
        /// Connects the points placed so far with dashed lines in the lamp color when IsAttachLamp
        /// is set on the view model, else black. The loop starts at 1, so fewer than two points
        /// draw nothing.
        /// </summary>
        private void DrawDragLine()
        {
            List<Vector2> points = TSingleton<DropCeilOpera>.Instance().GetDraggingPoint();
            Color32 lineColor = Color.black;
            if (m_viewModel.IsAttachLamp)
            {
                lineColor = m_cDropCeilLampSegColor;
            }
            for(int i = 1; i < points.Count; ++i)
            {
                GLDraw.DrawDashLine2D(MeterToScreen(points[i - 1]), MeterToScreen(points[i]), lineColor, 10f);
            }
        }

        /// <summary>
        /// Draws a dot on the hovered vertex by finding it in the edited room's vertex list by
        /// reference. Nothing is drawn when no vertex is hovered.
        /// </summary>
        private void DrawPoint()
        {
            OperationVertex hoverPoint = m_viewModel.GetHoverPoint();
            if(null == hoverPoint)
            {
                return;
            }
            List<OperationVertex> ctrlPoints = m_viewModel.GetCurOpeRoom().GetDropCeilsLayer().GetLayerVertexList();
            float pointRadius = 0.07f * m_viewModel.GetPixelPerMeter();
            for(int i = 0; i < ctrlPoints.Count; ++i)
            {
                if(hoverPoint == ctrlPoints[i])
                {
                    GLDraw.DrawRoundFace2D(MeterToScreen(ctrlPoints[i].GetVector()), pointRadius, m_cHoverPointColor);
                }
            }
        }

        /// <summary>
        /// Draws every drop ceiling of the clicked room, its dimension lines when enabled, and then
        /// the selected line, hovered line and hovered curve segments on top. The order here is the
        /// paint order.
        /// </summary>
        private void DrawDropCeils()
        {
            List<DropCeiling> dropCeils = m_viewModel.GetClickRoom().GetDropCeils();

            
            for(int i = 0; i < dropCeils.Count; ++i)
            {
                Color32 color = m_cDropCeilSegColor;
                DropCeiling dropCeil = dropCeils[i];
                if(null != dropCeil)
                {
                    if(dropCeil != m_viewModel.GetSelectedDropCeil())
                    {
                        if(dropCeil.IsAttachLamp)
                        {
                            color = m_cDropCeilLampSegColor;
                        }
                        List<OperationVertex> dropCeilVerts = dropCeil.GetRing().GetVertexArray();
                        // Only consecutive vertex pairs are joined; no edge is added from the last
                        // vertex back to the first, unlike DrawSelectedAreaBorder.
                        for (int j = 0; j < dropCeilVerts.Count - 1; ++j)
                        {
                            Vector2 vStart = dropCeilVerts[j].GetVector();
                            Vector2 vEnd = dropCeilVerts[j + 1].GetVector();
                            GLDraw.DrawLine2D(MeterToScreen(vStart), MeterToScreen(vEnd), color);
                        }
                    }
                    else
                    {
                        // The selected ceiling is drawn as a filled area with a colored border
                        // instead of a plain outline.
                        DrawSelectedCeil();
                    }
                }
            }
            // A toggle that was never assigned through SetShow counts as on, so dimensions show by
            // default.
            if (this.m_ToggleShowDescribe == null || this.m_ToggleShowDescribe.isOn)
            {
                List<DropCeiling> dropCeilings = m_viewModel.GetClickRoom().GetDropCeils();
                for (int i = 0; i < dropCeilings.Count; i++)
                {
                    TSingleton<DescribeManager>.Instance().ShowDropCeilDescribe(dropCeilings[i]);

                    List<ColorSegment2D> dropCeilLines = TSingleton<DescribeManager>.Instance().GetDropCeilsSegDescript(dropCeilings[i]);
                    if(dropCeilLines != null)
                    {
                        List<ColorSegment2D> lines = new List<ColorSegment2D>();
                        for (int j = 0; j < dropCeilLines.Count; ++j)
                        {
                            // Each dimension segment is copied into a new segment in the describe
                            // color before its ends are converted to screen space.
                            ColorSegment2D seg = new ColorSegment2D(new Segment2D(dropCeilLines[j].Start, dropCeilLines[j].End), m_cDescribeColor);
                            seg.Start = MeterToScreen(seg.Start);
                            seg.End = MeterToScreen(seg.End);
                            lines.Add(seg);
                        }
                        GLDraw.DrawLine2Ds(lines.ToArray());
                    }
                }
            }
            // The selected line, hovered line and hovered curve lines all share one highlight
            // color and are filled from their own draw data.
            MinoLix.Game.HouseManager.Line line = m_viewModel.GetSelectedLine();
            if(line != null)
            {
                Tristrip lineTristrip = line.GetDrawData();
                DrawMeterTristri(lineTristrip, m_cHoverDropCeilBorderColor);
            }

            MinoLix.Game.HouseManager.Line hoverLine = m_viewModel.GetHoverLine();
            if(hoverLine != null)
            {
                Tristrip lineTristrip = hoverLine.GetDrawData();
                DrawMeterTristri(lineTristrip, m_cHoverDropCeilBorderColor);
            }

            List<MinoLix.Game.HouseManager.Line> lines1 = m_viewModel.GetHoverCurverLine();
            if(lines1 != null)
            {
                for(int i = 0; i< lines1.Count; ++i)
                {
                    Tristrip lineTristrip = lines1[i].GetDrawData();
                    DrawMeterTristri(lineTristrip, m_cHoverDropCeilBorderColor);
                }
            }
        }

        /// <summary>
        /// Fills the selected ceiling's draw data and borders its polygon, choosing the lamp or
        /// plain fill and matching border. A missing selection or draw data draws nothing.
        /// </summary>
        private void DrawSelectedCeil()
        {
            DropCeiling selectedCeil = m_viewModel.GetSelectedDropCeil();
            if (null != selectedCeil)
            {
                Tristrip tristrip = selectedCeil.GetDrawData();
                if (null != tristrip)
                {
                    if (selectedCeil.IsAttachLamp)
                    {
                        DrawMeterTristri(tristrip, m_cSeletedLampCeilColor);
                        DrawSelectedAreaBorder(m_cWiredDropCeilBorderColor);

                    }
                    else
                    {
                        DrawMeterTristri(tristrip, m_cSeletedCeilColor);
                        DrawSelectedAreaBorder(m_cWirelessDropCeilBorderColor);

                    }
                }
            }
        }

        /// <summary>
        /// Draws each ring that DropCeilOpera is editing as blue polylines joining consecutive
        /// vertices.
        /// </summary>
        private void DrawDragRect()
        {
            List<Ring> rings = TSingleton<DropCeilOpera>.Instance().GetEditingRings();
            foreach (Ring ring in rings)
            {
                var verts = ring.GetVertexArray();
                for (var i = 1; i < verts.Count; ++i)
                {
                    GLDraw.DrawLine2D(MeterToScreen(verts[i - 1].GetVector()), MeterToScreen(verts[i].GetVector()), Color.blue);
                }
            }
        }

        /// <summary>
        /// Shows or hides the describe labels of each ceiling in the edited room. The height toggle
        /// is checked last, so when it exists and is off it overrides every earlier decision and
        /// hides them.
        /// </summary>
        private void ShowDropCeilDescribe(bool bShow = true)
        {
            List<DropCeiling> dropCeils = m_viewModel.GetCurOpeRoom().GetDropCeils();
            if(null == dropCeils)
            {
                return;
            }

            // Outside edit mode, or while a new line or rectangle is being drawn, the labels are
            // forced visible whatever the caller passed.
            if(Operation.OP_Edit != m_eOper 
                || TSingleton<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DrawNewLine
                || TSingleton<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DrawNewRect)
            {
                bShow = true;
            }

            if(null != m_ToggleShowHeight && !m_ToggleShowHeight.isOn)
            {
                bShow = false;
            }
            foreach(var window in dropCeils)
            {
                TSingleton<DropCeilDescribrMgr>.Instance().ShowDescribe(window, bShow);
            }
        }

        /// <summary>
        /// Drops every selection and hover reference held for ceilings, vertices, lines and curves,
        /// so nothing stale is drawn or acted on after the ceiling list changes.
        /// </summary>
        public void ClearDropCeilsRelatedInfo()
        {
            m_viewModel.SetSelectedDropCeil(null);
            m_viewModel.SetHoverDropCeil(null);
            m_viewModel.SetHoverPoint(null);
            m_viewModel.SetSelectedLine(null);
            m_viewModel.SetHoverLine(null);
            m_viewModel.SetCurver(null);
            m_viewModel.SetSelectedCurver(null);
            m_viewModel.SetSelectedPoint(null);
        }

        /// <summary>
        /// Removes the ceiling labels from both describe managers; callers pair it with
        /// BindDropCeilDescribe or OnRefreshDropCeilSegmentDes to rebuild them.
        /// </summary>
        public void ClearDropCeilingDescibe()
        {
            TSingleton<DescribeManager>.Instance().ClearDropCeilingDescribe();
            TSingleton<DropCeilDescribrMgr>.Instance().Clear();
        }

        /// <summary>
        /// Rebuilds the label set from scratch for the edited room's current ceilings. The Clear
        /// first keeps labels from being added twice for the same ceiling.
        /// </summary>
        public void BindDropCeilDescribe()
        {
            TSingleton<DropCeilDescribrMgr>.Instance().Clear();
            List<DropCeiling> dropCeils = m_viewModel.GetCurOpeRoom().GetDropCeils();
            for(int i = 0; i < dropCeils.Count; i++)
            {
                var dropCeil = dropCeils[i];
                TSingleton<DropCeilDescribrMgr>.Instance().AddDescribe(dropCeil);
            }
        }

        /// <summary>
        /// Fills each floor hole area's polygon in gray so the holes are visible inside the edited
        /// room.
        /// </summary>
        private void DrawFloorHoleAreas()
        {
            List<FloorHoleArea> floorHoleAreas = TSingleton<FloorHoleAreaOperation>.Instance().FloorHoleAreas;
            for(int i = 0; i < floorHoleAreas.Count; i++)
            {
                var polygon = floorHoleAreas[i].GetPolygon();
                DrawMeterTristri(polygon.ToTristrip(), Color.gray);
            }
        }

        private void OnClickDropCeilDesInput(GameObject obj)
        {

        }

        /// <summary>
        /// In the select phase, Cancel either returns to the room edited before ExitToSelectArea,
        /// re-entering edit mode on it, or leaves for the 3D state and re-enables the main bar.
        /// </summary>
        private void OnClickBtnCancel(GameObject obj)
        {
            if(m_bIsComeFromSelectArea)
            {
                m_bIsComeFromSelectArea = false;

                MinoLix.Game.HouseManager.Room room = m_viewModel.GetCurOpeRoom();
                if(room != null)
                {
                    m_viewModel.SetClickRoom(room);
                    OnEnterEditView();
                }
            }
            else
            {
                GotoThreeDState();
                TSingleton<UIController>.Instance().GetView<MinoLix.MainBar.MainBarView>().DisableBtnOrActiveBtn(true);
            }
            ShowFloorDropdown(false);
        }

        /// <summary>
        /// Enter needs a clicked room; without one the click is ignored. Clearing
        /// m_bIsComeFromSelectArea means a later Cancel leaves for 3D instead of returning to an
        /// old room.
        /// </summary>
        private void OnClickBtnEnter(GameObject obj)
        {
            if (null == m_viewModel.GetClickRoom())
            {
                return;
            }
            m_bIsComeFromSelectArea = false;

            OnEnterEditView();
            ShowFloorDropdown(false);
        }

        /// <summary>
        /// Asks the user whether to save when the 2D editor is dirty or the 3D preview has
        /// operations, with OnConfirmExit handling the answer. Otherwise it clears the labels and
        /// leaves at once.
        /// </summary>
        private void OnClickExit(GameObject obj)
        {
            TSingleton<RightMenuImplement>.Instance().HideMenu();
            if (TSingleton<DropCeilOpera>.Instance().IsDirty() 
                || TSingleton<UIController>.Instance().GetView<MinoLix.Edit3D.DropCeilingPreview3DView>().IsOperate())
            {
                TSingleton<UIHelper>.Instance().ShowMessageBox("提示", "数据存在更新，是否保存?", MessageBox.MessageBoxStyle.MB_YESNOCANCEL, OnConfirmExit, true);
            }
            else
            {
                ClearDropCeilingDescibe();
                Exit();
            }
        }

        /// <summary>
        /// Handles the exit prompt by the name of the pressed button. Any other button, such as
        /// cancel, only closes the box and stays in the editor.
        /// </summary>
        private void OnConfirmExit(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().HideMessageBox();
            string name = obj.name;
            switch (name)
            {
                // Keeping changes: the undo history is dropped, both editors are marked clean, and
                // the house is flagged dirty and for recreation so the 3D scene reflects the new
                // ceilings.
                case "YesBtn":
                    {
                        ActionManager.Get(ActionType.AMT_DropCeiling2D).ClearUndoList();
                        TSingleton<DropCeilOpera>.Instance().MarkDirty(false);
                        TSingleton<UIController>.Instance().GetView<MinoLix.Edit3D.DropCeilingPreview3DView>().ActionClear();
                        TSingleton<MinoLix.Game.HouseManager.House>.Instance().MarkDirty();
                        TSingleton<MinoLix.Game.HouseManager.House>.Instance().MarkRecreate();
                        Exit();
                        break;
                    }
                // Discarding changes: RecoverSaveData restores the snapshot taken on entering edit
                // mode, the preview undoes its operations, and the house is rebuilt.
                case "NoBtn":
                    {
                        TSingleton<DropCeilOpera>.Instance().MarkDirty(false);
                        RecoverSaveData();
                        TSingleton<UIController>.Instance().GetView<MinoLix.Edit3D.DropCeilingPreview3DView>().ActionRecover();
                        TSingleton<MinoLix.Game.HouseManager.House>.Instance().MarkRecreate();
                        ClearDropCeilingDescibe();
                        Exit();
                        break;
                    }
            }
        }

        /// <summary>
        /// Common exit path: clears every selection and hover, returns to the 3D state and
        /// re-enables the main bar buttons.
        /// </summary>
        private void Exit()
        {
            ClearDropCeilsRelatedInfo();
            m_viewModel.ClearHover();
            m_viewModel.ClearSelected();
            GotoThreeDState();
            TSingleton<UIController>.Instance().GetView<MinoLix.MainBar.MainBarView>().DisableBtnOrActiveBtn(true);
        }

        /// <summary>
        /// Same save-or-discard handling as OnConfirmExit, but it returns to room selection instead
        /// of leaving the editor.
        /// </summary>
        private void OnConfirmExitToSelectArea(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().HideMessageBox();
            string name = obj.name;
            switch (name)
            {
                case "YesBtn":
                    {
                        ActionManager.Get(ActionType.AMT_DropCeiling2D).ClearUndoList();
                        TSingleton<DropCeilOpera>.Instance().MarkDirty(false);
                        TSingleton<UIController>.Instance().GetView<MinoLix.Edit3D.DropCeilingPreview3DView>().ActionClear();
                        TSingleton<MinoLix.Game.HouseManager.House>.Instance().MarkDirty();
                        TSingleton<MinoLix.Game.HouseManager.House>.Instance().MarkRecreate();
                        ExitToSelectArea();
                        break;
                    }
                case "NoBtn":
                    {
                        TSingleton<DropCeilOpera>.Instance().MarkDirty(false);
                        RecoverSaveData();
                        TSingleton<UIController>.Instance().GetView<MinoLix.Edit3D.DropCeilingPreview3DView>().ActionRecover();
                        TSingleton<MinoLix.Game.HouseManager.House>.Instance().MarkDirty();
                        TSingleton<MinoLix.Game.HouseManager.House>.Instance().MarkRecreate();
                        ExitToSelectArea();
                        break;
                    }
            }
        }

        /// <summary>
        /// Goes back to the select phase without leaving the view. The flag is set before OnShow so
        /// Cancel can return to the room just edited, and OnShow performs the actual reset to
        /// selection.
        /// </summary>
        private void ExitToSelectArea()
        {
            m_bIsComeFromSelectArea = true;
            ClearDropCeilsRelatedInfo();
            m_viewModel.ClearHover();
            m_viewModel.ClearSelected();
            OnShow();
            ClearDropCeilingDescibe();
        }

        private void ProcessDrag(Vector2 pos)
        {
            DragCanvas(pos);
        }

        /// <summary>
        /// Pans by setting the origin to the saved origin plus the total mouse movement since the
        /// middle-button press. A delta larger than the screen on either axis is ignored, which
        /// drops a jump in position.
        /// </summary>
        private void DragCanvas(Vector2 vPos)
        {
            Vector2 delta = vPos - m_vMClick;
            if(Mathf.Abs(delta.x) > Screen.width || Mathf.Abs(delta.y) > Screen.height)
            {
                return;
            }
            m_viewModel.SetCenter(m_vCanvasCenter + delta);
        }

        /// <summary>
        /// The four click handlers below set IsAttachLamp before starting the tool, since
        /// DrawDragLine and the lamp-related colors read it.
        /// </summary>
        public void OnClickDrawLine(GameObject obj)
        {
            m_viewModel.IsAttachLamp = false;
            OnDrawLine(obj);
        }

        public void OnClickDrawLineLamp(GameObject obj)
        {
            m_viewModel.IsAttachLamp = true;
            OnDrawLine(obj);
        }

        public void OnClickDrawRectLamp(GameObject obj)
        {
            m_viewModel.IsAttachLamp = true;
            OnDrawRect(obj);
        }

        public void OnClickDrawRect(GameObject obj)
        {
            m_viewModel.IsAttachLamp = false;
            OnDrawRect(obj);
        }

        /// <summary>
        /// Starts rectangle creation on the clicked room. Capture is turned off first; if there is
        /// no current floor it returns without starting an operation. DropCeilOpera calls
        /// OnFinishDrawDropCeil when the shape completes.
        /// </summary>
        public void OnDrawRect(GameObject obj)
        {
            EnableCapture(false);
            MinoLix.Game.HouseManager.Floor floor = TSingleton<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor();
            if(null == floor)
            {
                return;
            }
            m_eDragModel = DragModel.DM_NewRect;
            TSingleton<DropCeilOpera>.Instance().BeginOperation(floor, m_viewModel.GetClickRoom(), DropCeilOpera.OpMode.OM_DrawNewRect, OnFinishDrawDropCeil);
        }

        public void OnClickDrawCircle(GameObject obj)
        {
            m_viewModel.IsAttachLamp = false;
            ClickDrawCircle(obj);
        }

        public void OnClickDrawCircleLamp(GameObject obj)
        {
            m_viewModel.IsAttachLamp = true;
            ClickDrawCircle(obj);
        }

        /// <summary>
        /// Starts circle creation the same way as rectangles, with DM_NewCircle so Tick leaves the
        /// hover state alone while drawing.
        /// </summary>
        private void ClickDrawCircle(GameObject obj)
        {
            EnableCapture(false);
            MinoLix.Game.HouseManager.Floor floor = TSingleton<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor();
            if (null == floor)
            {
                return;
            }
            m_eDragModel = DragModel.DM_NewCircle;
            TSingleton<DropCeilOpera>.Instance().BeginOperation(floor, m_viewModel.GetClickRoom(), DropCeilOpera.OpMode.OM_DrawCircle, OnFinishDrawDropCeil);
        }

        /// <summary>
        /// Starts polyline creation; unlike the rectangle and circle starters this does not check
        /// the floor for null.
        /// </summary>
        private void OnDrawLine(GameObject obj)
        {
            EnableCapture(false);
            MinoLix.Game.HouseManager.Floor floor = TSingleton<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor();
            m_eDragModel = DragModel.DM_NewLine;
            TSingleton<DropCeilOpera>.Instance().BeginOperation(floor, m_viewModel.GetClickRoom(), DropCeilOpera.OpMode.OM_DrawNewLine, OnFinishDrawDropCeil);
        }

        /// <summary>
        /// Clear shows an informational box when the edited room has no ceilings; otherwise it asks
        /// for confirmation with OnConfirmClear as the handler.
        /// </summary>
        private void OnClickClear(GameObject obj)
        {
            TSingleton<RightMenuImplement>.Instance().HideMenu();
            MinoLix.Game.HouseManager.Room curOpeRoom = m_viewModel.GetCurOpeRoom();
            if(curOpeRoom.GetDropCeils().Count <= 0)
            {
                TSingleton<UIHelper>.Instance().ShowMessageBox("提示", "您还没有创建任何吊顶！", MessageBox.MessageBoxStyle.MB_OK, null);
                return;
            }
            TSingleton<UIHelper>.Instance().ShowMessageBox("提示", "是否清空当前数据?", MessageBox.MessageBoxStyle.MB_YESNOCANCEL, OnConfirmClear, true);
        }

        private void OnEnterClear(GameObject obj)
        {
            Transform imgTran = obj.transform.Find("Image");
            TSingleton<UIHelper>.Instance().ShowAlertImgView(true, imgTran.GetComponent<Image>().sprite, imgTran.position);
        }

        private void OnExitClear(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().ShowAlertImgView(false);
        }

        /// <summary>
        /// On the yes button, removes every ceiling of the edited room as one undoable action; on
        /// any other button, rebuilds the ceiling dimension labels.
        /// </summary>
        private void OnConfirmClear(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().HideMessageBox();
            string name = obj.name;
            switch (name)
            {
                case "YesBtn":
                    {
                        MinoLix.Game.HouseManager.Room curOpeRoom = m_viewModel.GetCurOpeRoom();
                        // The Begin/End pair around the removal records the room's state so the
                        // whole clear can be undone in one step.
                        ActionManager.Get(ActionType.AMT_DropCeiling2D).Begin<DropCeiling2DAction>(curOpeRoom);
                        foreach (DropCeiling dropCeiling in curOpeRoom.GetDropCeils())
                        {
                            // Each ceiling is removed from the CeilingManager and deleted before
                            // the room's list is emptied, because the loop iterates over that same
                            // list.
                            TSingleton<CeilingManager>.Instance().RemoveCeiling(dropCeiling);
                            dropCeiling.DeleteMe();
                        }
                        curOpeRoom.ClearDropCeils();
                        TSingleton<DropCeilOpera>.Instance().MarkDirty(true);
                        ClearDropCeilingDescibe();
                        ClearDropCeilsRelatedInfo();
                        TSingleton<UIHelper>.Instance().ShowLengthInputView(false, MeterToScreen);
                        // End is given the editor view's UpdateUndoRedoBtn, fetched from the UI
                        // controller, so the buttons reflect the new undo count.
                        ActionManager.Get(ActionType.AMT_DropCeiling2D).End(TSingleton<UIController>.Instance().GetView<DropCeilingEditView>().UpdateUndoRedoBtn);
                        break;
                    }
                default:
                    OnRefreshDropCeilSegmentDes();
                    break;
            }
        }

        /// <summary>
        /// Save is a checkpoint within the session: when dirty it marks clean, drops the undo
        /// history, takes a new snapshot so a later discard returns here, and flags the house for
        /// rebuilding. The success message is logged even when nothing was dirty.
        /// </summary>
        public void OnClickDoSave(GameObject obj)
        {
            TSingleton<RightMenuImplement>.Instance().HideMenu();
            if(TSingleton<DropCeilOpera>.Instance().IsDirty())
            {
                TSingleton<DropCeilOpera>.Instance().MarkDirty(false);
                ActionManager.Get(ActionType.AMT_DropCeiling2D).ClearUndoList();
                TempSaveCurrentData();
                TSingleton<MinoLix.Game.HouseManager.House>.Instance().MarkDirty();
                TSingleton<MinoLix.Game.HouseManager.House>.Instance().MarkRecreate();
            }
            TSingleton<UIHelper>.Instance().LogMessage("保存成功", MessageColor.Black);
        }

        private void OnEnterDoSave(GameObject obj)
        {
            Transform imgTran = obj.transform.Find("Image");
            TSingleton<UIHelper>.Instance().ShowAlertImgView(true, imgTran.GetComponent<Image>().sprite, imgTran.position);
        }

        private void OnExitDoSave(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().ShowAlertImgView(false);
        }

        /// <summary>
        /// Undo runs only when the button is enabled, which UpdateUndoRedoBtn keeps in step with
        /// the undo count. Labels and selections are cleared first because they may refer to
        /// ceilings the undo replaces, then rebuilt afterwards.
        /// </summary>
        private void OnClickUndo(GameObject obj)
        {
            if (m_BtnUndo.GetComponent<Button>().interactable)
            {
                TSingleton<UIHelper>.Instance().ShowLengthInputView(false);
                ClearDropCeilingDescibe();
                ClearDropCeilsRelatedInfo();
                Undo();
                OnRefreshDropCeilSegmentDes();
                BindDropCeilDescribe();
            }
        }

        private void OnEnterUndo(GameObject obj)
        {
            Transform imgTran = obj.transform.Find("Image");
            TSingleton<UIHelper>.Instance().ShowAlertImgView(true, imgTran.GetComponent<Image>().sprite, imgTran.position);
        }

        private void OnExitUndo(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().ShowAlertImgView(false);
        }

        /// <summary>
        /// Mirror of OnClickUndo for redo, with the same clear, apply and rebuild order.
        /// </summary>
        private void OnClickRedo(GameObject obj)
        {
            if (m_BtnRedo.GetComponent<Button>().interactable)
            {
                TSingleton<UIHelper>.Instance().ShowLengthInputView(false);
                ClearDropCeilingDescibe();
                ClearDropCeilsRelatedInfo();
                Redo();
                OnRefreshDropCeilSegmentDes();
                BindDropCeilDescribe();
            }
        }

        private void OnEnterRedo(GameObject obj)
        {
            Transform imgTran = obj.transform.Find("Image");
            TSingleton<UIHelper>.Instance().ShowAlertImgView(true, imgTran.GetComponent<Image>().sprite, imgTran.position);
        }

        private void OnExitRedo(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().ShowAlertImgView(false);
        }

        /// <summary>
        /// Hovering the Show button opens its sub-panel in the alert view.
        /// </summary>
        private void OnShowListPanel(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().ShowAlertSubPanelView(true, global::AlertSubPanelView.SubPanelType.DropCeilShow, m_ShowListPanel);
        }

        private void OnHideListPanel(GameObject obj)
        {
            
        }

        /// <summary>
        /// Toggles the visibility of every dimension label of the edited room's ceilings to match
        /// the describe toggle. The ceiling list is read before the room null check, so a null room
        /// would throw before that check.
        /// </summary>
        private void OnClickShowDescribe(GameObject obj)
        {
            MinoLix.Game.HouseManager.Room curOpeRoom = m_viewModel.GetCurOpeRoom();
            List<DropCeiling> dropCeilings = curOpeRoom.GetDropCeils();
            if (null != curOpeRoom)
            {
                for (int i = 0; i < dropCeilings.Count; ++i)
                {
                    List<WallSegmentDescribe> descirbes = TSingleton<DescribeManager>.Instance().GetDropCeiliDescribeWithDropCeil(dropCeilings[i]);

                    if (null != descirbes)
                    {
                        foreach (WallSegmentDescribe descirbe in descirbes)
                        {
                            descirbe.OnShow(m_ToggleShowDescribe.isOn);
                        }
                    }                    
                }
            }
        }

        /// <summary>
        /// Sets m_bIsGotoPreviewMode before switching state so OnHide keeps the undo history and
        /// temporary save. When dirty the house is flagged for rebuilding so the preview shows the
        /// edits; otherwise the labels are cleared.
        /// </summary>
        private void OnClickBtnPreviewMode(GameObject obj)
        {
            TSingleton<RightMenuImplement>.Instance().HideMenu();
            m_bIsGotoPreviewMode = true;

            if (TSingleton<DropCeilOpera>.Instance().IsDirty())
            {
                TSingleton<MinoLix.Game.HouseManager.House>.Instance().MarkDirty(true);
                TSingleton<MinoLix.Game.HouseManager.House>.Instance().MarkRecreate();
            }
            else
            {
                ClearDropCeilingDescibe();
            }
            TSingleton<StateManager>.Instance().GotoStateAsync(typeof(MinoLix.Game.States.DropCeilingPreviewRoamState));
        }

        /// <summary>
        /// Returns to room selection, prompting to save first when either editor has changes. The
        /// queued show callbacks are dropped so OnShow does not jump straight back into edit mode.
        /// </summary>
        private void OnClickSelectDrawArea(GameObject obj)
        {
            TSingleton<RightMenuImplement>.Instance().HideMenu();
            TSingleton<UIHelper>.Instance().ShowLengthInputView(false);
            m_ShowCallBack = null;

            if (TSingleton<DropCeilOpera>.Instance().IsDirty()
                || TSingleton<UIController>.Instance().GetView<MinoLix.Edit3D.DropCeilingPreview3DView>().IsOperate())
            {
                TSingleton<UIHelper>.Instance().ShowMessageBox("提示", "数据存在更新，是否保存?", MessageBox.MessageBoxStyle.MB_YESNOCANCEL, OnConfirmExitToSelectArea, true);
            }
            else
            {
                ActionManager.Get(ActionType.AMT_DropCeiling2D).Clear(UpdateUndoRedoBtn);
                ExitToSelectArea();

            }
        }

        private void OnClickBtnGenerateListing(GameObject obj)
        {
            TSingleton<RightMenuImplement>.Instance().HideMenu();
            TSingleton<UIHelper>.Instance().LogMessage("生成清单功能开发中", MessageColor.Black);
        }

        public void ChangeUndoBtn(bool isInteractable)
        {
           
        }

        public void ChangeRedoBtn(bool isInteractable)
        {
            
        }

        /// <summary>
        /// Applies one undo step when the button is enabled and marks the editor dirty, since the
        /// ceilings now differ from the last save. DescribeManager is cleared before the undo.
        /// </summary>
        private void Undo()
        {
            if (m_BtnUndo.GetComponent<Button>().interactable)
            {
                TSingleton<DescribeManager>.Instance().Clear();
                ActionManager.Get(ActionType.AMT_DropCeiling2D).Undo(UpdateUndoRedoBtn);
                TSingleton<DropCeilOpera>.Instance().MarkDirty(true);
            }
            TSingleton<RightMenuImplement>.Instance().HideMenu();
        }

        /// <summary>
        /// Applies one redo step under the same conditions and side effects as Undo.
        /// </summary>
        private void Redo()
        {
            if (m_BtnRedo.GetComponent<Button>().interactable)
            {
                TSingleton<DescribeManager>.Instance().Clear();
                ActionManager.Get(ActionType.AMT_DropCeiling2D).Redo(UpdateUndoRedoBtn);
                TSingleton<DropCeilOpera>.Instance().MarkDirty(true);

            }
            TSingleton<RightMenuImplement>.Instance().HideMenu();
        }

        /// <summary>
        /// Sets each button's interactable state from the action counts; Undo, Redo and their click
        /// handlers rely on this state rather than reading the counts again.
        /// </summary>
        public void UpdateUndoRedoBtn()
        {
            ActionManager actionManager = ActionManager.Get(ActionType.AMT_DropCeiling2D);
            m_BtnUndo.GetComponent<Button>().interactable = (actionManager.UndoCount > 0);
            m_BtnRedo.GetComponent<Button>().interactable = (actionManager.RedoCount > 0);
        }

        /// <summary>
        /// Completion callback handed to every DropCeilOpera operation. It drops selections, clears
        /// open rings so only closed rings remain, regenerates the room's ceilings from the layer,
        /// and rebuilds their labels.
        /// </summary>
        private void OnFinishDrawDropCeil(OperationLayer layer)
        {
            m_viewModel.ClearHover();
            m_viewModel.SetSelectedDropCeil(null);
            m_viewModel.SetSelectedPoint(null);
            m_viewModel.SetSelectedLine(null);
            layer.ClearOpenRings();
            m_viewModel.GetCurOpeRoom().CreateDropCeiling();
            OnRefreshDropCeilSegmentDes();
            BindDropCeilDescribe();
        }

        public void OnRefreshWallsDes()
        {
        }

        /// <summary>
        /// Rebuilds the dimension labels of each ceiling in the edited room from its ring edges.
        /// Edges that lie on a curve get no label, so arcs are not dimensioned segment by segment.
        /// </summary>
        public void OnRefreshDropCeilSegmentDes()
        {
            MinoLix.Game.HouseManager.Room curRoom = m_viewModel.GetCurOpeRoom();
            if (null != curRoom)
            {
                TSingleton<DescribeManager>.Instance().RemoveAllDropCeilsDescribe();
                List<DropCeiling> ceilings = curRoom.GetDropCeils();
                for (int i = 0; i < ceilings.Count; i++)
                {
                    List<Segment> segs = new List<Segment>();
                    List<OperationVertex> ceilingVertices = ceilings[i].GetRing().GetVertexArray();
                    // Consecutive vertex pairs are looked up as layer segments; a ring of 5
                    // vertices yields 4 candidate edges.
                    for (int j = 0; j < ceilingVertices.Count - 1; ++j)
                    {
                        Segment seg = curRoom.GetDropCeilsLayer().GetSegment(ceilingVertices[j], ceilingVertices[j + 1]);
                        if(!curRoom.IsSegmentOnCurver(seg))
                        {
                            segs.Add(seg);
                        }
                    }

                    List<WallSegmentDescribe> describes = new List<WallSegmentDescribe>();
                    for (int j = 0; j < segs.Count; ++j)
                    {
                        // Each label is centered on its segment, offset by m_fDistance and
                        // positioned through MeterToScreen.
                        WallSegmentDescribe desrcibe = new WallSegmentDescribe(curRoom, segs[j], col, WallDesLineType.Center, m_fDistance, MeterToScreen);
                        describes.Add(desrcibe);
                    }
                    TSingleton<DescribeManager>.Instance().AddDropCeilsDescribe(ceilings[i], describes);

                }
            }
        }

        /// <summary>
        /// Switches from selection to editing the clicked room. It makes that room the edited room,
        /// records its index among the floor's rooms, limits drawing to the room's walls and
        /// openings, and requests a recenter. When not coming from draw mode, it also snapshots the
        /// ceilings and resets undo.
        /// </summary>
        private void OnEnterEditView()
        {
            TSingleton<UIHelper>.Instance().ShowDropCeilWebView(true);
            TSingleton<DropCeilDescribrMgr>.Instance().Initialize(MeterToScreen);
            // The edited room is taken from the clicked room here, so callers must set the clicked
            // room first, as SetOrigionClickRoom does before this runs in the GotoEditView chain.
            m_viewModel.SetCurOpeRoom(m_viewModel.GetClickRoom());
            OnRefreshDropCeilSegmentDes();
            m_eOper = Operation.OP_Edit;
            List<MinoLix.Game.HouseManager.Room> rooms = TSingleton<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor().GetRooms();
            for (int i = 0; i < rooms.Count; ++i)
            {
                if (m_viewModel.GetClickRoom() == rooms[i])
                {
                    m_viewModel.EditRoomIndex = i;
                }
            }
            MinoLix.Game.HouseManager.Room room = m_viewModel.GetCurOpeRoom();
            m_RoomSelectPanel.SetActive(false);
            m_viewModel.SetDrawWindoors(GetDrawWindoors(room));
            m_viewModel.SetDrawWalls(room.GetWalls());
            m_viewModel.SetDrawRooms(new List<MinoLix.Game.HouseManager.Room>() { room });
            OnRefreshDropCeilSegmentDes();
            m_bAdjustToCenter = true;
            m_MenuBarPanel.SetActive(true);

            // Coming from draw mode keeps the existing snapshot and undo history; otherwise the
            // current ceilings become the baseline that a discard restores.
            if (!m_bIsComeFromDrawMode)
            {
                TempSaveCurrentData();
                ActionManager.Get(ActionType.AMT_DropCeiling2D).Clear(UpdateUndoRedoBtn);
                ActionManager.Get(ActionType.AMT_3D).Clear();
            }
            
            BindDropCeilDescribe();
            m_ShowCallBack = null;
            MinoLix.Game.HouseManager.Floor floor = room.GetOwner<MinoLix.Game.HouseManager.Floor>();
            int floorIndex = TSingleton<MinoLix.Game.HouseManager.House>.Instance().GetFloorIndex(floor);
            // The floor hole areas are initialized with the floor's index plus one and the room's
            // floor polygon.
            TSingleton<FloorHoleAreaOperation>.Instance().InitAreas(floorIndex + 1, room.FloorPolygon);
        }

        /// <summary>
        /// Drives in-progress operations from the mouse position in meters. Dragging a line, point
        /// or curve updates only with the left button held inside the selected room; create tools
        /// update on every move. A held right button suppresses all of it.
        /// </summary>
        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if (m_bRPress)
            {
                return true;
            }
            
            if (Operation.OP_Edit == m_eOper)
            {
                if(m_bLPress && m_bIsHoverSelectedRoom && TSingleton<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DragLine)
                {
                   TSingleton<DropCeilOpera>.Instance().Update(ScreenToMeter(pos));
                }
                else if (m_bLPress && m_bIsHoverSelectedRoom && TSingleton<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DragPoint)
                {
                    TSingleton<DropCeilOpera>.Instance().Update(ScreenToMeter(pos));
                }
                else if(m_bLPress && m_bIsHoverSelectedRoom && TSingleton<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DragCurver)
                {
                    TSingleton<DropCeilOpera>.Instance().Update(ScreenToMeter(pos));
                }
                else if (TSingleton<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DrawNewLine
                    || TSingleton<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DrawNewRect
                    || TSingleton<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DrawCircle)
                {
                    TSingleton<DropCeilOpera>.Instance().Update(ScreenToMeter(pos));
                }
                // Panning with the middle button also moves the selected curve, so the length
                // input is given the curve's center and control point again.
                if (m_bMPress)
                {
                    ProcessDrag(pos);
                    Curver curver = m_viewModel.GetSelectedCurver();
                    if(curver != null)
                    {
                        TSingleton<UIController>.Instance().GetView<MinoLix.Draw2D.LengthInputView>().SetVector(curver.CenterPoint, curver.GetControlPoint());
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// In the select phase, a left click on a hovered room makes it the clicked room and
        /// enables Enter. In edit mode with no operation running, it begins the drag that matches
        /// the hover model from the last Tick.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            m_bLPress = true;
            MinoLix.Game.HouseManager.Floor floor = TSingleton<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor();
            if (Operation.OP_Select == m_eOper)
            {
                MinoLix.Game.HouseManager.Room hoverRoom = m_viewModel.GetHoverRoom();
                if (null != hoverRoom)
                {
                    m_viewModel.SetClickRoom(hoverRoom);
                    EnableEnterBtn();
                }
            }
            else if(DropCeilOpera.OpMode.OM_None == TSingleton<DropCeilOpera>.Instance().GetOpMode())
            {
                if (DragModel.DM_Line == m_eDragModel)
                {
                    m_viewModel.SetSelectedLine(m_viewModel.GetHoverLine());
                    m_viewModel.SetSelectedDropCeil(null);
                    m_viewModel.SetSelectedPoint(null);
                    // Dragging a line selects it and clears the ceiling and point selections
                    // before handing the hovered segment to DropCeilOpera.
                    TSingleton<DropCeilOpera>.Instance().BeginDragLine(floor, m_viewModel.GetCurOpeRoom(), m_viewModel.GetHoverLine().GetSegment(), OnFinishDrawDropCeil);
                }
                else if(DragModel.DM_Point == m_eDragModel)
                {
                    m_viewModel.SetSelectedDropCeil(null);
                    m_viewModel.SetSelectedCurver(null);
                    m_viewModel.SetSelectedLine(null);
                    m_viewModel.SetSelectedPoint(m_viewModel.GetHoverPoint());
                    TSingleton<UIHelper>.Instance().ShowLengthInputView(false, MeterToScreen);
                    TSingleton<DropCeilOpera>.Instance().BeginDragPoint(floor, m_viewModel.GetCurOpeRoom(), m_viewModel.GetSelectedPoint(), OnFinishDrawDropCeil);
                }
                else if(DragModel.DM_Curver == m_eDragModel)
                {
                    // A curve drag starts only from its control handle. The undo action begun here
                    // is ended in OnLButtonUp when the resized curve is added back to the layer.
                    if(IsHoverCurverCtrlPoint(pos))
                    {
                        ActionManager.Get(ActionType.AMT_DropCeiling2D).Begin<DropCeiling2DAction>(m_viewModel.GetCurOpeRoom());
                        TSingleton<DropCeilOpera>.Instance().BeginDragCurver(floor, m_viewModel.GetCurOpeRoom(), m_viewModel.GetSelectedCurver(), OnFinishDrawDropCeil);
                    }
                }
                else if(DragModel.DM_DropCeiling == m_eDragModel)
                {
                    // Clicking inside a ceiling selects it and clears the other selections; no
                    // drag operation is started.
                    m_viewModel.SetSelectedDropCeil(m_viewModel.GetHoverDropCeil());
                    m_viewModel.SetSelectedLine(null);
                    m_viewModel.SetSelectedPoint(null);
                    m_viewModel.SetSelectedCurver(null);
                    TSingleton<UIHelper>.Instance().ShowLengthInputView(false, MeterToScreen);
                }
            }
            return true;
        }

        /// <summary>
        /// Records the press point and current origin as the base for DragCanvas.
        /// </summary>
        public override bool OnMButtonDown(Vector3 pos)
        {
            m_bMPress = true;
            m_vMClick = pos;
            m_vCanvasCenter = m_viewModel.GetPixelOrigin();
            return true;
        }

        public override bool OnMButtonUp(Vector3 pos)
        {
            m_bMPress = false;
            return true;
        }

        /// <summary>
        /// Requests a fresh fit on the next render so the drawing follows the new resolution.
        /// </summary>
        public override void OnResolutionChanged(float width, float height)
        {
            m_bAdjustToCenter = true;
        }

        /// <summary>
        /// Zooms only in edit mode and not while panning. A step further past the limits is
        /// rejected with false: at a scale of 0.2 or less scrolling down is refused, and at 2.0 or
        /// more scrolling up is refused, while the opposite direction is still allowed.
        /// </summary>
        public override bool OnMouseScroll(float delta)
        {
            if (Operation.OP_Edit == m_eOper && !m_bMPress)
            {
                if((m_viewModel.GetPixelScale() <= 0.2 && delta < 0
                    || m_viewModel.GetPixelScale() >= 2.0f && delta > 0))
                {
                    return false;
                }

                m_viewModel.ScalePixel(delta);
                
                TSingleton<DropCeilOpera>.Instance().RefreshLengthView();
            }

            return true;
        }

        /// <summary>
        /// Finishes the current operation on release: create tools complete only when released
        /// inside the edited room, line and point drags end, and a curve drag is rebuilt as a new
        /// circle. Releasing over a curve also selects it and opens its radius input.
        /// </summary>
        public override bool OnLButtonUp(Vector3 pos)
        {
            m_bLPress = false;
            if (m_bRPress)
            {
                return true;
            }
            Vector2 vPos = ScreenToMeter(pos);
            if (TSingleton<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DrawNewLine 
                || TSingleton<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DrawNewRect
                || TSingleton<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DrawCircle)
            {
                MinoLix.Game.HouseManager.Room curRoom = m_viewModel.GetCurOpeRoom();
                // The release point is tested with tolerance 0.001; a release outside the room
                // leaves the create operation open.
                if(curRoom != null && curRoom.IsPointInRoom(vPos, 0.001f))
                {
                    TSingleton<DropCeilOpera>.Instance().FinishDragging();
                }
            }
            else if(TSingleton<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DragLine || TSingleton<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DragPoint)
            {
                TSingleton<DropCeilOpera>.Instance().EndOperation();
            }
            else if(TSingleton<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DragCurver)
            {
                MinoLix.Game.HouseManager.Room curRoom = m_viewModel.GetCurOpeRoom();
                Curver curver = m_viewModel.GetSelectedCurver();
                if(curver != null)
                {
                    // The radius is the distance from the center to the dragged control point; at
                    // or below m_ValideRadius the curve is left unchanged and the drag mode stays
                    // active.
                    float mRadius = (curver.CenterPoint - curver.GetControlPoint()).magnitude;
                    if(mRadius > m_ValideRadius)
                    {
                        // The old curve segments are deleted from the layer before the circle is
                        // regenerated, so the new segments do not overlap them.
                        List<Segment> segs = curRoom.GetDropCeilsLayer().GetCurverSegmes(curver);
                        for(int i = 0; i < segs.Count; i++)
                        {
                            curRoom.GetDropCeilsLayer().DeleteSegment(segs[i]);
                        }

                        // The center is widened to a Vector3 for CirclePoints and each result
                        // narrowed back to Vector2, producing 64 points on the circle.
                        Vector3[] arrVertices = CGMath.CirclePoints(curver.CenterPoint, Vector3.right, Vector3.up, mRadius, 64);
                        List<Vector2> points = new List<Vector2>();
                        for (int i = 0; i < arrVertices.Length; ++i)
                        {
                            points.Add(arrVertices[i]);
                        }
                        m_viewModel.GetSelectedCurver().UpdateCurver(points);
                        // The undo action begun in OnLButtonDown is ended only if the curve is
                        // added back successfully.
                        if(curRoom.GetDropCeilsLayer().AddCurver(curver, curRoom.GetDropCeilsLayer().GetDefaultSegmentExtent(), true))
                        {
                            TSingleton<DropCeilOpera>.Instance().PostChange();
                            ActionManager.Get(ActionType.AMT_DropCeiling2D).End(UpdateUndoRedoBtn);
                        }
                        TSingleton<DropCeilOpera>.Instance().SetOpModel(DropCeilOpera.OpMode.OM_None);
                    }
                }
            }

            // After a press on a curve, the hovered curve becomes selected, falling back to the
            // previously selected one, and the model moves to DM_DragCurver.
            if(m_eDragModel == DragModel.DM_Curver)
            {
                Curver originCurver = m_viewModel.GetSelectedCurver();
                Curver hoverCurver = m_viewModel.GetHoveCurver();
                if (hoverCurver != null)
                {
                    m_viewModel.SetSelectedCurver(hoverCurver);
                }
                else
                {
                    m_viewModel.SetSelectedCurver(originCurver);
                }
                m_eDragModel = DragModel.DM_DragCurver;
                TSingleton<UIHelper>.Instance().ShowLengthInputView(true, MeterToScreen);
                TSingleton<UIController>.Instance().GetView<MinoLix.Draw2D.LengthInputView>().SetVector(m_viewModel.GetSelectedCurver().CenterPoint, m_viewModel.GetSelectedCurver().GetControlPoint());
                m_viewModel.SetSelectedDropCeil(null);
                m_viewModel.SetSelectedLine(null);
                m_viewModel.SetSelectedPoint(null);
            }
            return true;
        }

        /// <summary>
        /// In the select phase, a right click on empty space clears the clicked room. In edit mode
        /// it ends or cancels the current step of the active tool; with no tool it selects a
        /// ceiling and opens its context menu, or clears the selection.
        /// </summary>
        public override bool OnRButtonUp(Vector3 pos)
        {
            m_bRPress = false;
            if (Operation.OP_Select == m_eOper)
            {
                MinoLix.Game.HouseManager.Room hoverRoom = m_viewModel.GetHoverRoom();
                if (null == hoverRoom)
                {
                    m_viewModel.SetClickRoom(null);
                    DisableEnterBtn();
                }
            }
            else if (Operation.OP_Edit == m_eOper)
            {
                if (TSingleton<DropCeilOpera>.Instance().IsOperating())
                {
                    if (TSingleton<DropCeilOpera>.Instance().IsDrawNewLine())
                    {
                        if (TSingleton<DropCeilOpera>.Instance().GetCurClickMode() == DropCeilOpera.ClickMode.CM_Second)
                        {
                            TSingleton<DropCeilOpera>.Instance().AddNewLineComplete();
                            TSingleton<DropCeilOpera>.Instance().PostChange();
                            // The undo action is ended only when completing the line raised the
                            // number of closed rings, that is, when it closed a new shape.
                            int closedRingNumber = m_viewModel.GetCurOpeRoom().GetDropCeilsLayer().GetLayerClosedRingList().Count;
                            if (TSingleton<DropCeilOpera>.Instance().OldCloseRingCount < closedRingNumber)
                            {
                                ActionManager.Get(ActionType.AMT_DropCeiling2D).End(UpdateUndoRedoBtn);
                            }
                        }
                        // The placed-point state is reset after a polyline right click whether or
                        // not a segment was completed.
                        TSingleton<DropCeilOpera>.Instance().ResetPointInfo();
                    }
                    else if (TSingleton<DropCeilOpera>.Instance().IsDrawNewRect())
                    {
                        TSingleton<DropCeilOpera>.Instance().ResetPointInfo();
                    }
                    else if (TSingleton<DropCeilOpera>.Instance().IsDrawNewCircle())
                    {
                        TSingleton<DropCeilOpera>.Instance().ResetPointInfo();
                    }
                    else if (TSingleton<DropCeilOpera>.Instance().IsDragCircle())
                    {
                        TSingleton<DropCeilOpera>.Instance().SetOpModel(DropCeilOpera.OpMode.OM_None);
                        TSingleton<DropCeilOpera>.Instance().ResetPointInfo();
                        m_eDragModel = DragModel.None;
                        m_viewModel.SetSelectedCurver(null);
                        TSingleton<UIHelper>.Instance().ShowLengthInputView(false, MeterToScreen);
                    }
                    else
                    {
                        //取消画图操作
                        EnableCapture(true);
                        m_eDragModel = DragModel.None;
                        TSingleton<DropCeilOpera>.Instance().SetOpModel(DropCeilOpera.OpMode.OM_None);
                    }
                }
                else if (DropCeilOpera.OpMode.OM_None == TSingleton<DropCeilOpera>.Instance().GetOpMode())
                {
                    // The hover test is run again here because the right-click position may differ
                    // from the last Tick.
                    if(IsHoverOnDropCeil(pos))
                    {
                        DropCeiling dropceil = m_viewModel.GetHoverDropCeil();
                        m_viewModel.SetSelectedDropCeil(dropceil);
                        ShowDropCeilingRightMenu(dropceil);
                        m_viewModel.SetSelectedCurver(null);
                        TSingleton<UIHelper>.Instance().ShowLengthInputView(false, MeterToScreen);
                    }
                    else if(m_eDragModel == DragModel.DM_Curver)
                    {
                        EnableCapture(true);
                        m_eDragModel = DragModel.None;
                        m_viewModel.SetSelectedCurver(null);
                        TSingleton<UIHelper>.Instance().ShowLengthInputView(false, MeterToScreen);
                    }
                    else
                    {
                        ClearSelectDropInfo();
                    }
                }
                
            }
            return true;
        }

        /// <summary>
        /// Ctrl+Y redoes and Ctrl+Z undoes through the click handlers, which check the button
        /// state. Y and Z are reported as handled even without Ctrl.
        /// </summary>
        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            switch(key)
            {
                case KeyCode.Y:
                    {
                        if (eKeyStat == PressedKey.CTRL_LEFT || eKeyStat == PressedKey.CTRL_RIGHT)
                        {
                            OnClickRedo(null);
                        }
                        return true;
                    }
                case KeyCode.Z:
                    {
                        if(eKeyStat == PressedKey.CTRL_LEFT || eKeyStat == PressedKey.CTRL_RIGHT)
                        {
                            OnClickUndo(null);
                        }
                        return true;
                    }
            }
            return false;
        }

        /// <summary>
        /// Escape drops the selection and any tool mode and restores capture. Delete removes the
        /// selected ceiling if there is one, otherwise DropCeilOpera's current point.
        /// </summary>
        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            switch (key)
            {
                case KeyCode.Escape:
                    {
                        ClearSelectDropInfo();
                        m_eDragModel = DragModel.None;
                        EnableCapture(true);
                        return true;
                    }
                case KeyCode.Delete:
                    {
                        DropCeiling dropCeil = m_viewModel.GetSelectedDropCeil();
                        if(dropCeil != null)
                        {
                            TSingleton<DropCeilOpera>.Instance().DeleteDropCeiling(dropCeil);
                        }
                        else
                        {
                            TSingleton<DropCeilOpera>.Instance().DeleteCurrentPoint();
                        }
                        return true;
                    }
            }
            return false;
        }

        /// <summary>
        /// Sets the flag that makes OnMouseMove and OnLButtonUp return early until the button is
        /// released.
        /// </summary>
        public override bool OnRButtonDown(Vector3 pos)
        {
            m_bRPress = true;
            return true;
        }
            

        /// <summary>
        /// The view's two phases: picking a room, then editing its drop ceilings.
        /// </summary>
        private enum Operation
        {
            OP_Select = 0,
            OP_Edit,
        }

        /// <summary>
        /// What a left press should act on. The New values mean a create tool is active, and Tick
        /// leaves them unchanged while drawing. DM_DragCurver marks a selected curve whose handle
        /// is shown.
        /// </summary>
        enum DragModel
        {
            None = 0,
            DM_Line,
            DM_Curver,
            DM_DragCurver,
            DM_Point,
            DM_DropCeiling,
            DM_Room,
            DM_NewRect,
            DM_NewCircle,
            DM_NewLine,
            DM_Canvas,
        }

        /// <summary>
        /// Sets the selected curve's radius by moving its control point along the same direction
        /// from the center. Example: center (0, 0), control (3, 4), length 10 → direction (0.6,
        /// 0.8) → new control point (6, 8).
        /// </summary>
        private void UpdateRadius(float lengh)
        {
            Curver curver = m_viewModel.GetSelectedCurver();
            if (curver != null)
            {
                Vector2 dir = (curver.GetControlPoint() - curver.CenterPoint).normalized;
                curver.SetControlPoint(curver.CenterPoint + dir * lengh);
            }
        }

        /// <summary>
        /// Opens the right-click menu for a ceiling, passing the ceiling as the menu's user data; a
        /// null ceiling shows nothing.
        /// </summary>
        private void ShowDropCeilingRightMenu(DropCeiling dropCeiling)
        {
            if(dropCeiling != null)
            {
                RightMenuParamter paramter = default(RightMenuParamter);
                paramter.userData = dropCeiling;
                TSingleton<RightMenuImplement>.Instance().ShowMenu(ERightContentType.DropCeiling, paramter, "吊顶");
            }
        }

        /// <summary>
        /// Records the baseline that RecoverSaveData restores: each ceiling with its lamp flag and
        /// thickness in parallel lists, plus a deep copy of the layer so later edits do not change
        /// it.
        /// </summary>
        private void TempSaveCurrentData()
        {
            m_lstDropCeilings.Clear();
            m_lstDropCeilLamp.Clear();
            m_lstDropCeilDesData.Clear();
            List<DropCeiling> dropCeilings = m_viewModel.GetCurOpeRoom().GetDropCeils();
            for(int i = 0; i < dropCeilings.Count; ++i)
            {
                m_lstDropCeilings.Add(dropCeilings[i]);
                m_lstDropCeilLamp.Add(dropCeilings[i].IsAttachLamp);
                m_lstDropCeilDesData.Add(dropCeilings[i].Data.Thickness);
            }
            m_layer = OperationLayer.DeepCopyTo(m_viewModel.GetCurOpeRoom().GetDropCeilsLayer());
        }

        /// <summary>
        /// Puts the snapshot layer back and regenerates the ceilings from it. Thickness and lamp
        /// flags are reapplied only when the ceiling count matches. They are then copied from the
        /// snapshot entry whose ring guid matches.
        /// </summary>
        public void RecoverSaveData()
        {
            // Ceilings are cleared and the snapshot layer installed before PostChanged and
            // CreateDropCeiling, so the regenerated ceilings come from the restored geometry.
            MinoLix.Game.HouseManager.Room room = m_viewModel.GetCurOpeRoom();
            room.ClearDropCeils();
            room.SetDropCeilsLayer(m_layer);
            room.GetDropCeilsLayer().PostChanged();

            // The room's entries in CeilingManager are removed before regeneration so the old
            // ceilings do not remain registered alongside the new ones.
            TSingleton<CeilingManager>.Instance().RemoveCeilingAtRoom(room);
            room.CreateDropCeiling();
            
            List<DropCeiling> dropCeilings = room.GetDropCeils();
            // Properties are restored only when the counts match. Each new ceiling is paired with
            // the snapshot entry whose ring guid is equal, and ceilings without a match keep their
            // regenerated values.
            if(dropCeilings.Count == m_lstDropCeilings.Count)
            {
                for(int i = 0; i < dropCeilings.Count; ++i)
                {
                    int index = SameDropCeiling(dropCeilings[i], m_lstDropCeilings);
                    if(index >= 0)
                    {
                        dropCeilings[i].Data.Thickness = m_lstDropCeilDesData[index];
                        dropCeilings[i].IsAttachLamp = m_lstDropCeilLamp[index];
                    }
                }
            }
        }

        /// <summary>
        /// Index of the first ceiling whose ring has the same guid as the given ceiling's ring, or
        /// -1 when none does.
        /// </summary>
        private int SameDropCeiling(DropCeiling drop, List<DropCeiling> dropCeils)
        {
            for(int i = 0; i < dropCeils.Count; ++i)
            {
                if(dropCeils[i].GetRing().GetGuid().Equals(drop.GetRing().GetGuid()))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Queues SetOrigionClickRoom followed by OnEnterEditView to run at the next OnShow, so the
        /// view opens straight into editing the current room. The order matters because
        /// OnEnterEditView reads the clicked room that the first callback sets.
        /// </summary>
        public void GotoEditView()
        {
            if(null == m_ShowCallBack)
            {
                m_ShowCallBack = SetOrigionClickRoom;
            }
            else
            {
                m_ShowCallBack += SetOrigionClickRoom;
            }
            m_ShowCallBack += OnEnterEditView;
        }

        /// <summary>
        /// Marks the entry as coming from draw mode, so the existing snapshot and undo history are
        /// kept, and makes the edited room the clicked room again.
        /// </summary>
        private void SetOrigionClickRoom()
        {
            m_bIsComeFromDrawMode = true;
            m_viewModel.SetClickRoom(m_viewModel.GetCurOpeRoom());
        }

        /// <summary>
        /// Drops the selected ceiling and curve, hides the length input and label views, and sets
        /// DropCeilOpera back to no operation.
        /// </summary>
        public void ClearSelectDropInfo()
        {
            m_viewModel.SetSelectedDropCeil(null);
            m_viewModel.SetSelectedCurver(null);
            TSingleton<UIHelper>.Instance().ShowLengthInputView(false, MeterToScreen);
            TSingleton<UIHelper>.Instance().ShowLengthLabelView(false);
            TSingleton<DropCeilOpera>.Instance().SetOpModel(DropCeilOpera.OpMode.OM_None);
        }

        /// <summary>
        /// Expects at least two toggles: index 0 controls the height labels, index 1 the dimension
        /// lines, and clicking the second refreshes the dimension visibility.
        /// </summary>
        public void SetShow(Toggle[] tgl)
        {
            m_ToggleShowHeight = tgl[0];
            m_ToggleShowDescribe = tgl[1];
            UIEventListener.Get(m_ToggleShowDescribe.gameObject).onClick = OnClickShowDescribe;
        }

        /// <summary>
        /// Copies anchored positions from the matching entry of the wide or narrow reference array
        /// onto each menu item, index by index.
        /// </summary>
        public void ChangeMenuSpacing(bool isWide)
        {
            for (int i = 0; i < m_ListPanelItems.Length; i++)
            {
                RectTransform itemTransform = m_ListPanelItems[i].GetComponent<RectTransform>();
                if (isWide)
                {
                    itemTransform.anchoredPosition = m_ListPanelItemsPosFullScreen[i].GetComponent<RectTransform>().anchoredPosition;
                }
                else
                {
                    itemTransform.anchoredPosition = m_ListPanelItemsPosNotFull[i].GetComponent<RectTransform>().anchoredPosition;
                }
            }
        }

        private void EnableEnterBtn()
        {
            m_BtnEnter.GetComponent<Button>().interactable = true;
        }

        private void DisableEnterBtn()
        {
            m_BtnEnter.GetComponent<Button>().interactable = false;
        }

        /// <summary>
        /// Draws every contour of the selected ceiling's polygon: each consecutive vertex pair plus
        /// the closing edge from the last vertex back to the first. A null contour is logged and
        /// skipped.
        /// </summary>
        private void DrawSelectedAreaBorder(Color32 col)
        {
            VertexList[] contour = m_viewModel.GetSelectedDropCeil().GetPolygonCopy().Contour;
            if(null == contour)
            {
                Debug.Log("selected dropceil polygon contour is null");
                return;
            }
            for (int j = 0; j < contour.Length; ++j)
            {
                VertexList vlist = contour[j];
                for (int i = 1; i < vlist.arrVertex.Count; ++i)
                {
                    Vector2 vStart = vlist.arrVertex[i].ToVector2();
                    Vector2 vEnd = vlist.arrVertex[i - 1].ToVector2();
                    GLDraw.DrawLine2D(MeterToScreen(vStart), MeterToScreen(vEnd), col);
                }
                Vector2 vTmpStart = vlist.arrVertex[0].ToVector2();
                Vector2 vTmpEnd = vlist.arrVertex[vlist.arrVertex.Count - 1].ToVector2();
                GLDraw.DrawLine2D(MeterToScreen(vTmpStart), MeterToScreen(vTmpEnd), col);
            }
        }

        /// <summary>
        /// Shows the floor dropdown only when asked and while the room-selection panel is active in
        /// the hierarchy; otherwise it is hidden.
        /// </summary>
        private void ShowFloorDropdown(bool show)
        {
            if(show && m_RoomSelectPanel.activeInHierarchy)
            {
                m_FloorDropDown.gameObject.SetActive(true);
            }
            else
            {
                m_FloorDropDown.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// On a floor change the view recenters on the next render, forgets the clicked room and
        /// disables Enter, since that room belonged to the previous floor.
        /// </summary>
        private void InitFloorDropDown()
        {
            m_FloorDropDown.InitFloorDropDown(false, true, () =>
            {
                m_bAdjustToCenter = true;
                m_viewModel.SetClickRoom(null);
                DisableEnterBtn();
            }, null);
        }
    }
}
