/*
 * Runs the 2D floor-plan view's toolbar toggles, show and hide lifecycle, per-frame drawing and
 * left-button-down handling. OnShow sets up the OpVertexManager singleton with this view's
 * ScreenToMeter and MeterToScreen converters, clears the 2D undo history and fills the area and
 * wall descriptions. OnHide clears selection, undo history and those managers again. OnRender
 * draws the layers back to front and then the preview of the first running operation.
 * OnLButtonDown records the press in fields such as m_bLeftPressed and m_vClick, then sends the
 * click to a handler chosen by m_eDragMode. Each handler starts a singleton operation and turns
 * off input capture on this view and on MainBarView.
 */
using MinoLix.Core;
using MinoLix.DescribeMgr;
using MinoLix.Setting;
using MinoLix.UIMgr;
using MinoLix.HSAction;
using MinoLix.OM;
using MinoLix.Tool;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.States;
using MinoLix.Game.Stair;
using MinoLix.Game.WinDoor;
using System.Collections;
using System.Collections.Generic;
using MinoLix.Game.State;
using MinoLix.HUD;
using MinoLix.MainBar;
using MinoLix.UI;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.Draw2D
{
    public partial class Draw2DView : ViewPresenter
    {
        #region On Value Change For Toggle
        /// <summary>
        /// Each handler in this region gets the toggle's new isOn value. It hides the toggle's
        /// child Image named "Background" while the toggle is on and shows it again when it is off,
        /// so the child must keep that exact name.
        /// </summary>
        private void OnAddWindowToggleValueChange(bool isChanged)
        {
            // The child is looked up by name on every change rather than cached.
            var Image_Background = m_tglAddWindow.transform.Find("Background").GetComponent<UnityEngine.UI.Image>();

            if (isChanged)
            {
                Image_Background.enabled = false;
            }
            else
            {
                Image_Background.enabled = true;
            }
        }

        private void OnAddBayWindowToggleValueChange(bool isChanged)
        {
            var Image_Background = m_tglAddBayWindow.transform.Find("Background").GetComponent<UnityEngine.UI.Image>();

            if (isChanged)
            {
                Image_Background.enabled = false;
            }
            else
            {
                Image_Background.enabled = true;
            }
        }

        private void OnAddFrenchWindowToggleValueChange(bool isChanged)
        {
            var Image_Background = m_tglAddFrenchWindow.transform.Find("Background").GetComponent<UnityEngine.UI.Image>();

            if (isChanged)
            {
                Image_Background.enabled = false;
            }
            else
            {
                Image_Background.enabled = true;
            }
        }

        private void OnAddWallOpeningToggleValueChange(bool isChanged)
        {
            var Image_Background = m_tglAddWallOpening.transform.Find("Background").GetComponent<UnityEngine.UI.Image>();

            if (isChanged)
            {
                Image_Background.enabled = false;
            }
            else
            {
                Image_Background.enabled = true;
            }
        }

        private void OnAddPillarToggleValueChange(bool isChanged)
        {
            var Image_Background = m_tglAddPillar.transform.Find("Background").GetComponent<UnityEngine.UI.Image>();

            if (isChanged)
            {
                Image_Background.enabled = false;
            }
            else
            {
                Image_Background.enabled = true;
            }
        }

        private void OnAddFlueToggleValueChange(bool isChanged)
        {
            var Image_Background = m_tglAddFlue.transform.Find("Background").GetComponent<UnityEngine.UI.Image>();

            if (isChanged)
            {
                Image_Background.enabled = false;
            }
            else
            {
                Image_Background.enabled = true;
            }
        }

        private void OnAddRailingToggleValueChange(bool isChanged)
        {
            var Image_Background = m_tglAddRailing.transform.Find("Background").GetComponent<UnityEngine.UI.Image>();

            if (isChanged)
            {
                Image_Background.enabled = false;
            }
            else
            {
                Image_Background.enabled = true;
            }
        }

        private void OnAddLinearStairToggleValueChange(bool isChanged)
        {
            var Image_Background = m_tglAddLinearStair.transform.Find("Background").GetComponent<UnityEngine.UI.Image>();

            if (isChanged)
            {
                Image_Background.enabled = false;
            }
            else
            {
                Image_Background.enabled = true;
            }
        }

        private void OnAddLStyleStairToggleValueChange(bool isChanged)
        {
            var Image_Background = m_tglAddLStyleStair.transform.Find("Background").GetComponent<UnityEngine.UI.Image>();

            if (isChanged)
            {
                Image_Background.enabled = false;
            }
            else
            {
                Image_Background.enabled = true;
            }
        }

        private void OnAddUStyleStairToggleValueChange(bool isChanged)
        {
            var Image_Background = m_tglAddUStyleStair.transform.Find("Background").GetComponent<UnityEngine.UI.Image>();

            if (isChanged)
            {
                Image_Background.enabled = false;
            }
            else
            {
                Image_Background.enabled = true;
            }
        }

        private void OnAddThreeTurnStairToggleValueChange(bool isChanged)
        {
            var Image_Background = m_tglAddThreeTurnStair.transform.Find("Background").GetComponent<UnityEngine.UI.Image>();

            if (isChanged)
            {
                Image_Background.enabled = false;
            }
            else
            {
                Image_Background.enabled = true;
            }
        }

        private void OnAddSteleSpiStairToggleValueChange(bool isChanged)
        {
            var Image_Background = m_tglAddSteleSpiStair.transform.Find("Background").GetComponent<UnityEngine.UI.Image>();

            if (isChanged)
            {
                Image_Background.enabled = false;
            }
            else
            {
                Image_Background.enabled = true;
            }
        }

        private void OnAddCavitySpiStairToggleValueChange(bool isChanged)
        {
            var Image_Background = m_tglAddCavitySpiStair.transform.Find("Background").GetComponent<UnityEngine.UI.Image>();

            if (isChanged)
            {
                Image_Background.enabled = false;
            }
            else
            {
                Image_Background.enabled = true;
            }
        }
        #endregion

        #region Turn Over


        /// <summary>
        /// An empty current floor is skipped, so no structure-change action is opened for it.
        /// </summary>
        public void OnClickTurnOverHorizontal(GameObject obj)
        {
            var floor = TSingleton<House>.Instance().GetCurrentFloor();
            if (!floor.IsEmpty())
                TurnOver(TurnOverType.Horizontal);
        }

        /// <summary>
        /// Wraps the flip in FloorBaseStructureChangeAction.Begin and End so the change is recorded
        /// as one 2D action. The two calls must stay paired around the whole sequence.
        /// </summary>
        private void TurnOver(TurnOverType type)
        {
            var floor = TSingleton<House>.Instance().GetCurrentFloor();
            FloorBaseStructureChangeAction.Begin(floor);

            // IsWindoorTurnOver is true only while floor.TurnOver runs and is reset right after
            // it.
            IsWindoorTurnOver = true;

            floor.TurnOver(type);

            IsWindoorTurnOver = false;
            //窗户绘制点更新
            var allWinDoor = floor.GetWinDoors(null);

            for (int i = 0; i < allWinDoor.Count; ++i)
            {
                WinDoorBase winDoor = allWinDoor[i];
                winDoor.GetDragInfo().UpdateDrawData();
            }
            // Closes the action opened at the start of TurnOver.
            FloorBaseStructureChangeAction.End(false);
        }
        #endregion

        #region OnClickProportion
        public void OnClickProportion(GameObject obj)
        {
            // The flag is the source of truth. The toggle's isOn is set from it afterwards, so the
            // UI always mirrors the new state.
            ShowProportion = !ShowProportion;
            TSingleton<DescribeManager>.Instance().ShowAreaAcreages(ShowProportion);
            m_tglProportion.GetComponent<Toggle>().isOn = ShowProportion;
        }
        #endregion

        #region OnClickName
        public void OnClickName(GameObject obj)
        {
            // Same pattern as OnClickProportion: flip the flag, show or hide area names, then sync
            // the toggle.
            ShowName = !ShowName;
            if (ShowName)
            {
                TSingleton<DescribeManager>.Instance().OnShowAreaNames();
            }
            else
            {
                TSingleton<DescribeManager>.Instance().OnHideAreaNames();
            }
            m_tglName.GetComponent<Toggle>().isOn = ShowName;
        }
        #endregion

        #region On Click Functions
        private void OnClickShowStair(GameObject obj)
        {
            // Flips the toggle itself, so any onValueChanged listeners on it run as usual.
            m_tglShowStair.GetComponent<Toggle>().isOn = !m_tglShowStair.GetComponent<Toggle>().isOn;
        }
        #endregion

        #region 设置户型线条规则
        private void EnterLineRuleItem(GameObject obj)
        {
            // Shown on pointer enter and hidden on exit by ExitLineRuleItem.
            m_SubPanel.SetActive(true);
        }

        private void ExitLineRuleItem(GameObject obj)
        {
            m_SubPanel.SetActive(false);
        }
        #endregion
        #region 监听进入/关闭户型复制编辑面板

        //进入户型复制编辑按钮
        private void OnEnterCopyingPanelBtn(GameObject go)
        {
            m_HouseImgPanel.SetActive(true);
            // Opening the copy-edit panel also resets m_timerEditAuto to zero.
            m_timerEditAuto = 0;
        }
        //关闭户型复制编辑面板
        private void OnCloseCopyingPanelBtn(GameObject go)
        {
            m_HouseImgPanel.SetActive(false);
        }
        #endregion

        protected override void OnShow()
        {
            base.OnShow();
            // Showing the view restarts the auto-save countdown.
            TSingleton<SettingOperation>.Instance().ResetAutoSaveTime();
            // Menu spacing depends on screen pixel width. For example, 1920 takes the wide layout,
            // while exactly 1680 takes the narrow one.
            if (Screen.width > 1680)
            {
                ChangeMenuSpacing(true);
            }
            else
            {
                ChangeMenuSpacing(false);
            }

            TSingleton<UIHelper>.Instance().Show2DSidePanelCtrlView(true);
            TSingleton<UIHelper>.Instance().ShowDraw2DGlobalView(true);

            this.m_bRoomState = true;

            // Either recentres the canvas (with 7f passed to AdjustToCenter) or puts the model
            // origin at the screen point of the viewport centre (0.5, 0.5).
            if (Draw2DModel.IsAdjust2Center())
            {
                AdjustToCenter(false, 7f); 
            }
            else
            {
                Draw2DModel.Init(this.ViewportToScreen(new Vector2(0.5f, 0.5f)));
            }

            m_TipsCalledCount = 0;
            var curFloor = TSingleton<House>.Instance().GetCurrentFloor();
            // OpVertexManager must be given the current floor and both coordinate converters here,
            // before any vertex drag starts in OnLClickDownCornerOperation.
            TSingleton<OpVertexManager>.Instance().Init(
                    curFloor,
                    new DelScreenToMeter(ScreenToMeter),
                    new DelMeterToScreen(MeterToScreen));

            // m_bFirstCreatedHouse is only ever set to true here, when the floor has no rooms.
            if (curFloor.GetRoomsCount() == 0)
            {
                m_bFirstCreatedHouse = true;
            }
            SetWallColor();

            m_TipsShowTime = Time.time;

            // Clearing the 2D history on show means actions from an earlier session of this view
            // cannot be undone.
            ActionManager.Get(ActionType.AMT_2D).Clear(UpdateUndoRedo);

            // When the house info is incomplete, the description setup in the else branch is
            // skipped. The warning is logged only when the previous state was LoadHpackState.
            if (!TSingleton<House>.Instance().GetHouseInfoCopy().IsValid())
            {
                if (TSingleton<StateManager>.Instance().GetPreState() is LoadHpackState)
                    TSingleton<UIHelper>.Instance().LogMessage("此户型信息不全，请补充户型社区信息等，方可正常打开", MessageColor.Black);

                // Cancelling the info editor leaves for DeskTopState rather than staying in the 2D
                // view.
                TSingleton<UIController>.Instance().GetView<HouseInfoEditorView>().RegistCancelExitCallBack(() => 
                {
                    TSingleton<StateManager>.Instance().GotoStateAsync(typeof(DeskTopState),null);
                });

                // The editor is opened through a coroutine, so it appears a frame after OnShow
                // returns.
                StartCoroutine(ShowHouseInfoEditorView());
            }
            else
            {
                // An on show-line toggle means wall descriptions are hidden (see OnClickShowLine).
                // Descriptions are only added and area descriptions only shown when it is off.
                if (!m_tglShowLine.GetComponent<Toggle>().isOn)
                {
                    AddDescribes(curFloor);
                    TSingleton<DescribeManager>.Instance().ShowAreaDescribes(true);
                }
            }
        }

        /// <summary>
        /// Undoes what OnShow set up: panels, undo history, the vertex manager and descriptions.
        /// </summary>
        protected override void OnHide()
        {
            base.OnHide();

            ClearSelectState();

            TSingleton<UIHelper>.Instance().ShowDraw2DGlobalView(false);
            TSingleton<UIHelper>.Instance().Show2DSidePanelCtrlView(false);
            TSingleton<UIHelper>.Instance().ShowAlertImgView(false);
            ActionManager.Get(ActionType.AMT_2D).Clear(UpdateUndoRedo);

            // Rooms marked for deletion are destroyed on every floor, not just the current one.
            List<Floor> floors = TSingleton<House>.Instance().GetFloors();
            for (int i = 0; i < floors.Count; ++i)
            {
                floors[i].DestroyWillDeleteRooms();
            }


            TSingleton<OpVertexManager>.Instance().Clear();
            TSingleton<DescribeManager>.Instance().Clear();
        }

        private IEnumerator ShowHouseInfoEditorView()
        {
            // Waits one frame before showing the house info editor.
            yield return null;
            TSingleton<UIHelper>.Instance().ShowHouseInfoEditorView(true);
        }

        /// <summary>
        /// The three wall-line-type handlers act as a radio group. Each one turns on its own
        /// toggle, turns off the other two and the show-line toggle, then tells DescribeManager
        /// which wall line to measure.
        /// </summary>
        public void OnClickCenterWallLine(GameObject obj)
        {
            m_tglCenter.GetComponent<Toggle>().isOn = true;
            m_tglInter.GetComponent<Toggle>().isOn = false;
            m_tglDivide.GetComponent<Toggle>().isOn = false;
            m_tglShowLine.GetComponent<Toggle>().isOn = false;
            TSingleton<DescribeManager>.Instance().UpdateWallDesByType(WallDesLineType.Center);
        }

        public void OnClickInterWallLine(GameObject obj)
        {
            m_tglCenter.GetComponent<Toggle>().isOn = false;
            m_tglInter.GetComponent<Toggle>().isOn = true;
            m_tglDivide.GetComponent<Toggle>().isOn = false;
            m_tglShowLine.GetComponent<Toggle>().isOn = false;
            TSingleton<DescribeManager>.Instance().UpdateWallDesByType(WallDesLineType.Inter);
        }

        public void OnClickDivideWallLine(GameObject obj)
        {
            m_tglCenter.GetComponent<Toggle>().isOn = false;
            m_tglInter.GetComponent<Toggle>().isOn = false;
            m_tglDivide.GetComponent<Toggle>().isOn = true;
            m_tglShowLine.GetComponent<Toggle>().isOn = false;
            TSingleton<DescribeManager>.Instance().UpdateWallDesByType(WallDesLineType.Divide);
        }

        public void OnClickShowLine(GameObject obj)
        {
            // The new state is the negation of the toggle's current isOn value. For example, off
            // becomes curState true, which clears all three line-type toggles and hides wall
            // descriptions.
            bool curState = m_tglShowLine.GetComponent<Toggle>().isOn;
            curState = !curState;
            if (curState) //显示
            {
                m_tglCenter.GetComponent<Toggle>().isOn = false;
                m_tglInter.GetComponent<Toggle>().isOn = false;
                m_tglDivide.GetComponent<Toggle>().isOn = false;
            }
            else
            {
                // When turning off, descriptions are rebuilt and the line-type toggles are
                // restored from DescribeManager's remembered type, so exactly one matches that
                // type.
                var curFloor = TSingleton<House>.Instance().GetCurrentFloor();
                AddDescribes(curFloor);
                WallDesLineType type = TSingleton<DescribeManager>.Instance().WallDesLineType;
                m_tglCenter.GetComponent<Toggle>().isOn = type == WallDesLineType.Center;
                m_tglInter.GetComponent<Toggle>().isOn = type == WallDesLineType.Inter;
                m_tglDivide.GetComponent<Toggle>().isOn = type == WallDesLineType.Divide;
            }
            m_tglShowLine.GetComponent<Toggle>().isOn = curState;
            // The inverse is intended: an on show-line toggle means wall descriptions are hidden.
            TSingleton<DescribeManager>.Instance().ShowWallDescribes(!curState);
        }

        public override void OnRender()
        {
            // Nothing is drawn until m_Canvas is assigned.
            if (null == m_Canvas)
            {
                return;
            }

            // In screenshot mode only DrawPure runs. The grid, background, dragged points and
            // operation previews are left out.
            if (InScreenShoot)
            {
                DrawPure();
                return;
            }

            // The grid is drawn only after ApplyModelChanged has filled m_DrawLines.
            if (m_bGridInited)
            {
                DrawGrid();
            }

            // The call order is the layering order: grid, background, rooms, walls, then openings
            // and fixtures, with drag aids drawn last on top.
            DrawBackground(m_fTransparency);

            RefreshDescribes();

            DrawRooms(true);

            DrawWalls(false);

            DrawWinDoors();

            DrawWallHole();

            DrawRail();

            DrawPillars();

            DrawFlues();

            DrawPreStairs();

            DrawStairBases();

            DrawDraggedPoints();

            DrawCirlceAssistLine();

            // Only one operation preview is drawn per frame, checked in this priority order:
            // vertex editing, window or door, pillar, flue creation, then stair base creation.
            if (TSingleton<OpVertexManager>.Instance().IsOperating())
            {
                DrawAdsorbLine();
                DrawNewPoints();
            }
            else if (TSingleton<WinDoorOperation>.Instance().IsOperating())
            {
                DrawDraggingWinDoor();
            }
            else if(TSingleton<PillarOperation>.Instance().IsOperating())
            {
                DrawDraggingPillar();
            }
            else if (TSingleton<FlueOperation>.Instance().OnCreateFlue())
            {
                TSingleton<FlueOperation>.Instance().DrawCreatingFlue(MeterToScreen);
            }
            else if(TSingleton<StairOperation>.Instance().OnCreateStairBase())
            {
                TSingleton<StairOperation>.Instance().DrawCreatingStairBase(MeterToScreen);
            }

            // Runs every frame after drawing, whatever operation is active.
            MultipleOperation();
        }

        public void ShowRoom(bool bShow)
        {
            // The room state only flips when the request differs from it and no window or door
            // operation, vertex operation or left press is active. A request made during those is
            // dropped, not queued.
            if (bShow != m_bRoomState && !TSingleton<WinDoorOperation>.Instance().IsOperating()
                && !TSingleton<OpVertexManager>.Instance().IsOperating() && !m_bLeftPressed)
            {
                m_bRoomState = !m_bRoomState;
            }
        }

        public void GoToCurRoomState()
        {
            // Re-applies m_bShowRoom through ShowRoom, so the same guards apply.
            ShowRoom(m_bShowRoom);
        }

        public void DrawPure(bool bMap = false)
        {
            // Both description layers are hidden during the draw and then set visible again. They
            // end up visible even if they were hidden before this call.
            TSingleton<DescribeManager>.Instance().ShowAreaDescribes(false);
            TSingleton<DescribeManager>.Instance().ShowWallDescribes(false);
            // Rooms are drawn with false here, unlike the true used in OnRender, and bMap is
            // passed on to DrawWalls.
            DrawRooms(false);
            DrawWalls(bMap);
            DrawWinDoors();
            DrawWallHole();
            DrawRail();
            DrawPillars();
            DrawFlues();
            DrawStairBases();
            TSingleton<DescribeManager>.Instance().ShowAreaDescribes(true);
            TSingleton<DescribeManager>.Instance().ShowWallDescribes(true);
        }

        public override void OnResolutionChanged(float width, float height)
        {
            // Does not redraw here. It only posts a change on the model.
            this.m_Model.PostChanged();
        }

        /// <summary>
        /// Rebuilds the grid segments in m_DrawLines around the model's pixel origin. LeftUp to
        /// RightUp is the horizontal axis and LeftDown to RightDown the vertical axis, each
        /// reaching LINECOUNT cells to either side.
        /// </summary>
        public override void ApplyModelChanged()
        {
            float pixelPerGrid = Draw2DModel.GetPixelPerGrid();
            float intervalInPixel = LINECOUNT * pixelPerGrid;
            Vector2 pixelCenter = this.Draw2DModel.GetPixelOrigin();

            var dx = new Vector2(pixelPerGrid, 0);
            var dy = new Vector2(0, pixelPerGrid);
            var inv_dx = new Vector2(intervalInPixel, 0);
            var inv_dy = new Vector2(0, intervalInPixel);

            var LeftUp = pixelCenter - inv_dx;
            var LeftDown = pixelCenter + inv_dy;
            var RightUp = pixelCenter + inv_dx;
            var RightDown = pixelCenter - inv_dy;

            // The two axes through the origin sit at slots LINECOUNT*4 and LINECOUNT*4+1 and use
            // the mid-grid colour.
            m_DrawLines[LINECOUNT * 4 + 0] = new ColorSegment2D(LeftUp, RightUp, m_cMidGridColor);
            m_DrawLines[LINECOUNT * 4 + 1] = new ColorSegment2D(LeftDown, RightDown, m_cMidGridColor);
            // Horizontal lines go in slots 0 to 49 (shifted one way by offsetY) and LINECOUNT to
            // LINECOUNT+49 (shifted the other way). For example, with pixelPerGrid 10, i = 0 gives
            // an offset of 10 px and i = 49 gives 500 px from the axis.
            for (var i = 0; i < 50; ++i)
            {
                Vector2 offsetY = dy * (i + 1);
                int index0 = i;
                int index1 = i + LINECOUNT;
                m_DrawLines[index0] = new ColorSegment2D(LeftUp + offsetY, RightUp + offsetY, m_cGridColor);
                m_DrawLines[index1] = new ColorSegment2D(LeftUp - offsetY, RightUp - offsetY, m_cGridColor);
            }
            int nEndIndexY = 100;
            // Vertical lines start at slot 100 and at slot 100+LINECOUNT, shifted left and right
            // of the vertical axis by (i+1)*pixelPerGrid.
            for (var i = 0; i < 50; ++i)
            {
                Vector2 offsetX = dx * (i + 1);
                int index0 = i + nEndIndexY;
                int index1 = index0 + LINECOUNT;
                m_DrawLines[index0] = new ColorSegment2D(LeftDown - offsetX, RightDown - offsetX, m_cGridColor);
                m_DrawLines[index1] = new ColorSegment2D(LeftDown + offsetX, RightDown + offsetX, m_cGridColor);
            }
            // Lets OnRender start drawing the grid.
            m_bGridInited = true;
        }


        public void OpenMask()
        {
            m_MaskPanel.SetActive(true);
        }

        public void CloseMask()
        {
            m_MaskPanel.SetActive(false);
        }

        public void OnTransparencyChangeValue(float value)
        {
            // Slider values are scaled by 0.01, so 50 becomes 0.5. OnRender passes this value to
            // DrawBackground.
            m_fTransparency = value * 0.01f;
        }

        public void OnFloorTransparencyChangeValue(float value)
        {
            m_fFloorTransparency = value * 0.01f;
        }

        public override bool OnLButtonDown(Vector3 pos)
        {
            // A left press is ignored while the right or middle button is held, but still reports
            // true as handled.
            if (m_bRightPressed || m_bMiddlePressed)
                return true;

            m_bMouseMoved = false;
            // The press state, click point and canvas origin are recorded before the
            // processability check, so m_bLeftPressed is true even when the event is then
            // rejected.
            m_bLeftPressed = true;
            m_vClick = pos;
            m_vCanvasCenter = Draw2DModel.GetPixelOrigin();

            Vector2 vMeterPos = ScreenToMeter(pos);

            if (!IsMouseEventCanProcess(pos)) return true;

            //户型复制编辑
            if(TSingleton<UIController>.Instance().GetView<Draw2DGlobalView>().IsCopyingEdit)
            {
                OnLClickDownBackgroundOperation(vMeterPos);
                return true;
            }

            // A new click action starts only when no structural operation is running. The handler
            // is chosen by m_eDragMode, which reflects what is under the cursor.
            if (!TSingleton<WinDoorOperation>.Instance().IsOperating()
                && !TSingleton<OpVertexManager>.Instance().IsOperating()
                && !TSingleton<PillarOperation>.Instance().IsOperating()
                && !TSingleton<FlueOperation>.Instance().IsOperating()
                && !TSingleton<StairOperation>.Instance().IsOperating())
            {
                #region 点击
                if (DragMode.Pillar == this.m_eDragMode)
                {
                    OnLClickDownPillarOperation(vMeterPos);
                }
                else if (DragMode.Flue == this.m_eDragMode)
                {
                    OnLClickDownFlueOperation(vMeterPos);
                }else if(DragMode.StairBase == this.m_eDragMode)
                {
                    OnLClickDownStairBaseOperation(vMeterPos);
                }
                else if (DragMode.DragItemCorner == this.m_eDragMode)
                {
                    OnLClickDownDragItemCornerOperation();

                }
                else if (DragMode.Corner == this.m_eDragMode)
                {
                    OnLClickDownCornerOperation();
                }
                else if (DragMode.WallHole == this.m_eDragMode || DragMode.Rail == this.m_eDragMode || DragMode.WinDoor == this.m_eDragMode)
                {
                    OnLClickDownWinDoorOperation(vMeterPos);
                }
                else if (DragMode.Wall == this.m_eDragMode)
                {
                    OnLClickDownWallOperation();
                }
                else
                {
                    // With no mode matched, the selection is cleared and m_bIsMultipleSelected is
                    // set for a multiple selection.
                    ClearSelectState();
                    m_bIsMultipleSelected = true;
                }
            }
            #endregion 点击为空
            // Runs even when an operation was already running. Without Ctrl, any click outside
            // Room mode drops the existing multiple selection.
            if (!m_IsPressControl && this.m_eDragMode != DragMode.Room)
            {
                TSingleton<Draw2DMultipleSelectedOperation>.Instance().ClearMultipleSelecteOperation();
            }
            return true;
        }

        #region 户型编辑底图设置

        private void OnLClickDownBackgroundOperation(Vector2 vMeterPos)
        {
            Draw2DModel.ClearSelected();

            Floor floor = TSingleton<House>.Instance().GetCurrentFloor();

            // Dragging needs both a current floor and a background image, otherwise the click does
            // nothing after clearing the selection.
            if(floor == null)
            {
                return;
            }

            if(floor.GetBackground() == null)
            {
                return;
            }
            if (IsPointInArea(vMeterPos))
            {
                // Stores the offset from the click to the image centre so the image keeps its
                // position relative to the cursor. For example, centre (3,2) clicked at (1,1)
                // gives (2,1).
                m_vBgImageOffset = floor.GetBgCenterPos() - vMeterPos;
                // m_IsDragBgImage is set only when the click lands inside the image area.
                m_IsDragBgImage = true;
            }
        }

        private bool IsPointInArea(Vector2 vMeterPos)
        {
            // The polygon test uses metres, while the panel and UI tests need the screen position
            // converted back from metres.
            Vector2 screenPos = MeterToScreen(vMeterPos);
            RectTransform maskPanelRect = TSingleton<UIController>.Instance().GetView<Draw2DGlobalView>().GetGlobalPanelRect();
            // A point counts only when it is inside m_lstBgImgRect, outside the global panel rect
            // and not over UI.
            if (CGMath.IsPointInPolygon(vMeterPos,m_lstBgImgRect) && !ScreenPointTest(maskPanelRect, screenPos) && !IsMousePointOnUI(screenPos))
            {
                return true;
            }
            return false;
        }
        #endregion

        #region 柱子 左键按下操作
        private void OnLClickDownPillarOperation(Vector2 vMeterPos)
        {
            Draw2DModel.ClearSelected();

            // Ctrl toggles the hovered pillar's selection. Deselecting refreshes the
            // multiple-selection state, and selecting switches it to Multiple. ClearSelectState
            // then runs and no drag starts.
            if (m_IsPressControl)
            {
                var pillar = this.Draw2DModel.HoverObj as Pillar;
                if (pillar.IsSelected)
                {
                    pillar.IsSelected = false;
                    TSingleton<Draw2DMultipleSelectedOperation>.Instance().UpdateMultipleSelectedState();
                }
                else
                {
                    pillar.IsSelected = true;
                    TSingleton<Draw2DMultipleSelectedOperation>.Instance().OperationType =
                        Draw2DMultipleSelectedOperation.MultipleOperationType.Multiple;
                }
                ClearSelectState();
                return;
            }

            // Shift starts a copy from the hovered pillar instead of a move.
            if (m_IsPressShift)
            {
                var cop = this.Draw2DModel.HoverObj as Pillar;
                TSingleton<PillarOperation>.Instance().BeginCopy(vMeterPos,cop);
                EnableCapture(false);
                TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(false);
                return;
            }


            // Without modifiers the pillar is moved from the click point. Input capture is then
            // turned off on this view and on MainBarView.
            TSingleton<PillarOperation>.Instance().Begin(EStructure2DOperation.Move, vMeterPos);
            EnableCapture(false);
            TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(false);
        }
        #endregion

        #region 烟井 左键按下操作
        private void OnLClickDownFlueOperation(Vector2 vMeterPos)
        {
            Draw2DModel.ClearSelected();

            Flue flue = this.Draw2DModel.HoverObj as Flue;
            // Unlike the pillar handler, a click whose hovered object is not a Flue does nothing
            // after clearing the selection.
            if (flue != null)
            {
                // Same Ctrl-toggle, Shift-copy and plain-drag order as for pillars, applied to the
                // hovered flue.
                if (m_IsPressControl)
                {
                    if (flue.IsSelected)
                    {
                        flue.IsSelected = false;
                        TSingleton<Draw2DMultipleSelectedOperation>.Instance().UpdateMultipleSelectedState();
                    }
                    else
                    {
                        flue.IsSelected = true;
                        TSingleton<Draw2DMultipleSelectedOperation>.Instance().OperationType =
                            Draw2DMultipleSelectedOperation.MultipleOperationType.Multiple;
                    }
                    ClearSelectState();
                    return;
                }

                if (m_IsPressShift)
                {
                    TSingleton<FlueOperation>.Instance().BeginCopy(vMeterPos, flue);
                    EnableCapture(false);
                    TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(false);
                    return;
                }

                TSingleton<FlueOperation>.Instance().BeginDragFlue(flue, vMeterPos);

                EnableCapture(false);
                TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(false);
            }
        }
        #endregion

        #region 台阶基座左键按下
        private void OnLClickDownStairBaseOperation(Vector2 vMeterPos)
        {
            Draw2DModel.ClearSelected();
            StairBase stairBase = this.Draw2DModel.HoverObj as StairBase;
            // Only a hovered StairBase reacts, using the same Ctrl, Shift and plain-drag order as
            // flues.
            if (stairBase != null)
            {
                if (m_IsPressControl)
                {
                    if (stairBase.IsSelected)
                    {
                        stairBase.IsSelected = false;
                        TSingleton<Draw2DMultipleSelectedOperation>.Instance().UpdateMultipleSelectedState();
                    }
                    else
                    {
                        stairBase.IsSelected = true;
                        TSingleton<Draw2DMultipleSelectedOperation>.Instance().OperationType =
                            Draw2DMultipleSelectedOperation.MultipleOperationType.Multiple;
                    }
                    ClearSelectState();
                    return;
                }

                if (m_IsPressShift)
                {
                    TSingleton<StairOperation>.Instance().BeginCopy(vMeterPos, stairBase);
                    EnableCapture(false);
                    TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(false);
                    return;
                }

                TSingleton<StairOperation>.Instance().BeginDragStairBase(stairBase, vMeterPos);

                EnableCapture(false);
                TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(false);
            }
        }
        #endregion
        #region 设置点在门窗上平移左键按下


        private void OnLClickDownDragItemCornerOperation()
        {
            // Starts dragging the selected item's point under the cursor. The model selection is
            // not cleared first, unlike the other handlers.
            TSingleton<WinDoorOperation>.Instance().BeginDragItemPoint(this.Draw2DModel.SelectedDragItem, this.Draw2DModel.HoverWinDoorPoint);

            EnableCapture(false);
            TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(false);
        }
        #endregion

        #region OnLClickDownCornerOperation
        private void OnLClickDownCornerOperation()
        {
            Floor floor = TSingleton<House>.Instance().GetCurrentFloor();

            Draw2DModel.ClearSelected();
            // The selection is cleared before the vertex drag begins. OnFinishOpVertexOperation is
            // handed to OpVertexManager as the finish callback for this drag.
            TSingleton<OpVertexManager>.Instance().BeginDragPoint(this.Draw2DModel.HoverVertex, OnFinishOpVertexOperation);
            EnableCapture(false);
            TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(false);
        }
        #endregion
    }
}
