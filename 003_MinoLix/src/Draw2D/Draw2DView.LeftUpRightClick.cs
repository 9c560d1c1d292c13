/*
 * Handles mouse-button presses and releases in the 2D plan view. Left release resets the press
 * flags and then finishes a vertex operation. After that it handles a plain click on the canvas or
 * a room and passes control to one window/door, pillar, flue or stair handler. Left-press helpers
 * for draggable wall items and walls either toggle multi-selection or start a copy or drag.
 * Starting a copy or drag turns off capture for this view and the main bar, and the matching
 * release or right-click handler turns it back on. Right release ends or restarts the active
 * operation, or opens a context menu when none is running. The handlers share state through
 * Draw2DModel's hover and selection fields and the fields m_bMouseMoved, m_eDragMode and
 * m_IsPressControl.
 */
using UnityEngine;
using MinoLix.Core;
using MinoLix.UIMgr;
using MinoLix.OM;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.WinDoor;
using MinoLix.MainBar;
using MinoLix.Setting;
using MinoLix.Tool;
using MinoLix.CursorMgr;
using MinoLix.Game.Stair;
using MinoLix.Game.RightMenu;

namespace MinoLix.Draw2D
{
    public partial class Draw2DView : ViewPresenter
    {
        #region pulic method
        public override bool OnLButtonUp(Vector3 pos)
        {
            // Clears the multi-select flag at the very start, so it is reset even when one of the
            // early returns below is taken.
            m_bIsMultipleSelected = false;
            // Converts the pixel position to meter coordinates; the vertex and room branches use
            // this value, while the item handlers below receive the raw screen position.
            Vector2 vPos = ScreenToMeter(pos);
            //restore mouse flag
            m_vClick = Vector2.zero;
            // Clearing the left flag before any early return lets OnRButtonDown and OnRButtonUp
            // stop treating the left button as held.
            m_bLeftPressed = false;

            // With no multiple objects gathered and Control released, the operation type drops
            // back to None, so the next right-click in ShowRightMenu does not open the
            // multi-select menu.
            if (!TSingleton<Draw2DMultipleSelectedOperation>.Instance().HasMultipleObj() && !m_IsPressControl)
            {
                TSingleton<Draw2DMultipleSelectedOperation>.Instance().OperationType = Draw2DMultipleSelectedOperation.MultipleOperationType.None;
            }

            // A background-image drag takes the whole release; the flag is cleared so the next
            // release is handled normally.
            if (m_IsDragBgImage)
            {
                m_IsDragBgImage = false;
                return true;
            }

            // If the right or middle button is still down, the release is ignored; the press flags
            // above have already been reset.
            if (m_bRightPressed || m_bMiddlePressed)
            {
                return true;
            }

            // Returns true without acting when the position is rejected, so the event still counts
            // as handled.
            if (!IsMouseEventCanProcess(pos))
            {
                return true;
            }

            // This does not return, so the plain-click and item branches below are still checked
            // after the vertex handler runs.
            if (TSingleton<OpVertexManager>.Instance().IsOperating())
            {
                OnLClickUpOpVertexOperation(vPos);
            }
            // Canvas and room clicks count only when no object operation is active and the mouse
            // did not move between press and release, so a drag never selects a room.
            if (!TSingleton<PillarOperation>.Instance().IsOperating() && !TSingleton<WinDoorOperation>.Instance().IsOperating() &&
                !TSingleton<OpVertexManager>.Instance().IsOperating() &&
                !TSingleton<FlueOperation>.Instance().IsOperating() && !TSingleton<StairOperation>.Instance().IsOperating() &&
                !m_bMouseMoved)
            {
                switch (m_eDragMode)
                {
                    case DragMode.Canvas:
                        // A click on empty canvas resets the right menu to the None flag.
                        RightMenuCtrl(View2DFlag.None);
                        break;
                    case DragMode.Room:
                        // A null result means the click fell outside every room, and nothing
                        // happens.
                        Room hoverRoom = GetHoverOnRoom(vPos);
                        if (null != hoverRoom)
                        {
                            OnLClickUpRoomOperation(hoverRoom);
                        }
                        break;
                }
            }
            // Only the first active operation in this chain is handled, in the order window/door,
            // pillar, flue, stair. Each branch clears the selection of the other object kinds it
            // lists before running its handler. For example, the pillar branch clears flue and
            // stair selections but leaves the pillar selection alone.
            if (TSingleton<WinDoorOperation>.Instance().IsOperating())
            {
                TSingleton<FlueOperation>.Instance().ClearSelected();
                TSingleton<StairOperation>.Instance().ClearSelected();
                TSingleton<PillarOperation>.Instance().ClearSelected();
                OnLClickUpWinDoorOperation(pos);
            }
            else if (TSingleton<PillarOperation>.Instance().IsOperating())
            {
                TSingleton<FlueOperation>.Instance().ClearSelected();
                TSingleton<StairOperation>.Instance().ClearSelected();
                OnLClickUpPillarOperation(pos);
            }
            else if (TSingleton<FlueOperation>.Instance().IsOperating())
            {
                TSingleton<StairOperation>.Instance().ClearSelected();
                TSingleton<PillarOperation>.Instance().ClearSelected();
                OnLClickUpFlueOperation(pos);
            }
            else if (TSingleton<StairOperation>.Instance().IsOperating())
            {
                TSingleton<FlueOperation>.Instance().ClearSelected();
                TSingleton<PillarOperation>.Instance().ClearSelected();
                OnLClickUpStairBaseOperation(pos);
            }
            // Always reports the event as handled.
            return true;
        }

        /// <summary>
        /// Callback given to BeginDragLine; it turns capture back on for this view and the main bar
        /// after OnLClickDownWallOperation turned it off.
        /// </summary>
        private void OnFinishOpVertexOperation()
        {
            EnableCapture(true);
            TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(true);
        }

        /// <summary>
        /// Left press on the hovered window/door, wall hole or rail. Control toggles the item's
        /// selection, Shift starts a copy, and no modifier starts a drag from vMeterPos.
        /// </summary>
        private void OnLClickDownWinDoorOperation(Vector2 vMeterPos)
        {
            // The model selection is cleared before any branch runs, including the Control toggle
            // branch.
            Draw2DModel.ClearSelected();

            // The hovered wall hole is stored as the drag hole whatever modifier is held.
            if (Draw2DModel.HoverDragItem is WallHole)
            {
                Draw2DModel.DragWallHole = Draw2DModel.HoverDragItem as WallHole;
            }

            // In Control mode, deselecting an item asks the multi-select operation to recompute
            // its state, and selecting one sets the type to Multiple. The method then returns
            // without starting a drag and without turning off capture.
            if (m_IsPressControl)
            {
                if (Draw2DModel.HoverDragItem is WinDoorBase)
                {
                    WinDoorBase winDoor = Draw2DModel.HoverDragItem as WinDoorBase;
                    if (winDoor.IsSelected)
                    {
                        winDoor.IsSelected = false;
                        TSingleton<Draw2DMultipleSelectedOperation>.Instance().UpdateMultipleSelectedState();
                    }
                    else
                    {
                        winDoor.IsSelected = true;
                        TSingleton<Draw2DMultipleSelectedOperation>.Instance().OperationType = Draw2DMultipleSelectedOperation.MultipleOperationType.Multiple;
                    }
                }
                else if (Draw2DModel.HoverDragItem is WallHole)
                {
                    WallHole wallHole = Draw2DModel.HoverDragItem as WallHole;
                    if (wallHole.IsSelected)
                    {
                        wallHole.IsSelected = false;
                        TSingleton<Draw2DMultipleSelectedOperation>.Instance().UpdateMultipleSelectedState();
                    }
                    else
                    {
                        wallHole.IsSelected = true;
                        TSingleton<Draw2DMultipleSelectedOperation>.Instance().OperationType = Draw2DMultipleSelectedOperation.MultipleOperationType.Multiple;
                    }
                }
                else if (Draw2DModel.HoverDragItem is Rail)
                {
                    Rail rail = Draw2DModel.HoverDragItem as Rail;
                    if (rail.IsSelected)
                    {
                        rail.IsSelected = false;
                        TSingleton<Draw2DMultipleSelectedOperation>.Instance().UpdateMultipleSelectedState();
                    }
                    else
                    {
                        rail.IsSelected = true;
                        TSingleton<Draw2DMultipleSelectedOperation>.Instance().OperationType = Draw2DMultipleSelectedOperation.MultipleOperationType.Multiple;
                    }
                }
                // Runs for every hover type, including an item that is none of the three kinds
                // above.
                ClearSelectState();
                return;
            }

            // Shift copies the item. A window/door is passed as an object. A wall hole or rail is
            // passed as drag info plus its floor, with the hole adding its convex flag and the
            // rail adding its up-wall height.
            if (m_IsPressShift)
            {
                if (Draw2DModel.HoverDragItem is WinDoorBase)
                {
                    WinDoorBase winDoor = Draw2DModel.HoverDragItem as WinDoorBase;
                    TSingleton<WinDoorOperation>.Instance().BeginCopyWindoor(winDoor);
                }
                else if (Draw2DModel.HoverDragItem is WallHole)
                {
                    WallHole wallHole = Draw2DModel.HoverDragItem as WallHole;
                    Drag2DInfo copyInfo = wallHole.GetDragInfo();
                    copyInfo.m_bConvex = wallHole.IsConvex();
                    // The floor is reached through the owner chain, from the item to its Wall and
                    // then to that wall's Floor.
                    Floor floor = wallHole.GetOwner<Wall>().GetOwner<Floor>();
                    TSingleton<WinDoorOperation>.Instance().BeginCopyDraggableItem(copyInfo, floor);
                }
                else if (Draw2DModel.HoverDragItem is Rail)
                {
                    Rail rail = Draw2DModel.HoverDragItem as Rail;
                    Drag2DInfo copyInfo = rail.GetDragInfo();
                    Floor floor = rail.GetOwner<Wall>().GetOwner<Floor>();
                    copyInfo.m_upWallHeight = rail.GetUpWallHeight();
                    TSingleton<WinDoorOperation>.Instance().BeginCopyDraggableItem(copyInfo, floor);
                }
                // Capture stays off during the copy until OnLClickUpWinDoorOperation or
                // OnRClickUpWinDoorOperation turns it back on.
                EnableCapture(false);
                TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(false);
                return;
            }

            // With no modifier, the hovered item is dragged from the press point; capture is
            // turned off in the same way as for a copy.
            TSingleton<WinDoorOperation>.Instance().BeginDragDraggableItem(Draw2DModel.HoverDragItem, vMeterPos);
            EnableCapture(false);
            TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(false);
        }

        /// <summary>
        /// Left press on Draw2DModel.HoverWall, which both branches dereference, so it must be set
        /// when this runs.
        /// </summary>
        private void OnLClickDownWallOperation()
        {
            Draw2DModel.ClearSelected();
            // Control toggles the wall's selection in the same way as the window/door toggle, and
            // returns before any drag starts.
            if (m_IsPressControl)
            {
                if (Draw2DModel.HoverWall.IsSelected)
                {
                    Draw2DModel.HoverWall.IsSelected = false;
                    TSingleton<Draw2DMultipleSelectedOperation>.Instance().UpdateMultipleSelectedState();
                }
                else
                {
                    Draw2DModel.HoverWall.IsSelected = true;
                    TSingleton<Draw2DMultipleSelectedOperation>.Instance().OperationType = Draw2DMultipleSelectedOperation.MultipleOperationType.Multiple;
                }
                ClearSelectState();
                return;
            }

            TSingleton<House>.Instance().GetCurrentFloor();
            // Starts dragging the wall's segment and passes OnFinishOpVertexOperation as the
            // callback that later turns capture back on.
            TSingleton<OpVertexManager>.Instance().BeginDragLine(Draw2DModel.HoverWall.Segment, OnFinishOpVertexOperation);

            EnableCapture(false);
            TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(false);
        }

        /// <summary>
        /// Selection changes only when the create mode is None; in every create mode this method
        /// just finishes dragging.
        /// </summary>
        private void OnLClickUpOpVertexOperation(Vector2 vMeterPos)
        {
            if (TSingleton<OpVertexManager>.Instance().OpCreateMode == OpVertexManager.CreateMode.None)
            {
                // Without mouse movement the release is a click. In Corner drag mode it selects
                // the hovered vertex and resets the menu. In any other drag mode it selects the
                // hovered wall and opens the wall menu.
                if (!m_bMouseMoved)
                {
                    //node is selected
                    if (m_eDragMode == DragMode.Corner)
                    {
                        RightMenuCtrl(View2DFlag.None);
                        Draw2DModel.SelectedVertex = Draw2DModel.HoverVertex;
                    }
                    //wall is selected
                    else
                    {
                        // Clears flue, stair and pillar selections so that only the wall stays
                        // selected alongside its menu.
                        TSingleton<FlueOperation>.Instance().ClearSelected();
                        TSingleton<StairOperation>.Instance().ClearSelected();
                        TSingleton<PillarOperation>.Instance().ClearSelected();
                        Draw2DModel.SelectedWall = Draw2DModel.HoverWall;
                        RightMenuCtrl(View2DFlag.Wall);
                        RightMenuShow(true);
                    }
                }
                else if (Draw2DModel.HoverWall == null || Draw2DModel.SelectedWall != Draw2DModel.HoverWall)
                {
                    RightMenuCtrl(View2DFlag.None);
                }
            }
            // Called on every path, so the vertex manager's drag always ends on release.
            TSingleton<OpVertexManager>.Instance().FinishDragging();
        }

        /// <summary>
        /// Ends a window/door operation on left release. Take dragging = true and moved = false:
        /// the first test fails, and !true || false is false, so the third branch runs. That branch
        /// treats the release as a click, selects the hovered item, shows its panel and ends with
        /// true. With dragging = false, the second branch always runs.
        /// </summary>
        private void OnLClickUpWinDoorOperation(Vector2 pos)
        {
            if (TSingleton<WinDoorOperation>.Instance().IsDragginItem() && m_bMouseMoved)
            {
                // A moved drag is ended with false, and the hovered item becomes the selection
                // whose panel opens.
                TSingleton<WinDoorOperation>.Instance().EndOperation(false);
                RightMenuCtrl(View2DFlag.None);
                Draw2DModel.SelectedDragItem = Draw2DModel.HoverDragItem;
                ShowWindoorRightPanel(pos);

            }
            else if (!TSingleton<WinDoorOperation>.Instance().IsDragginItem() || m_bMouseMoved)
            {
                TSingleton<WinDoorOperation>.Instance().EndOperation(false);
                // Placing or copying may leave no new item; if so, nothing is selected and no
                // panel opens.
                var item = TSingleton<WinDoorOperation>.Instance().GetNewDragItem();
                if (item != null)
                {
                    Draw2DModel.SelectedDragItem = item;
                    ShowWindoorRightPanel(pos);
                }
            }
            else if (TSingleton<WinDoorOperation>.Instance().IsDragginItem())
            {
                Draw2DModel.SelectedDragItem = Draw2DModel.HoverDragItem;
                ShowWindoorRightPanel(pos);
                TSingleton<WinDoorOperation>.Instance().EndOperation(true);
            }
            else
            {
                TSingleton<WinDoorOperation>.Instance().EndOperation(true);
            }
            // Capture comes back on in every branch, matching the turn-off in
            // OnLClickDownWinDoorOperation.
            EnableCapture(true);
            TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(true);
        }

        /// <summary>
        /// Picks the panel from the runtime type of the selected item; any other type, or null,
        /// opens nothing.
        /// </summary>
        private void ShowWindoorRightPanel(Vector2 pos)
        {
            Draggable2DItem item = Draw2DModel.SelectedDragItem;
            if (item is WinDoorBase)
            {
                ShowWinDoorEditPanel(pos);
            }
            else if (item is WallHole)
            {
                ShowWallHoleEditPanel(pos);
            }
            else if (item is Rail)
            {
                ShowRailEditPanel(pos);
            }
        }

        /// <summary>
        /// The menu anchors to the item's own drag-info position converted to screen pixels, not to
        /// the click point.
        /// </summary>
        private void ShowWinDoorEditPanel(Vector2 vPos)
        {
            RightMenuCtrl(View2DFlag.WinDoor);
            RightMenuShow(true);
            WinDoorBase winDoor = Draw2DModel.SelectedDragItem as WinDoorBase;
            Vector2 screenPos = MeterToScreen(winDoor.GetDragInfo().GetvPos());
            TSingleton<UIHelper>.Instance().ShowDraw2DMenuView(true, screenPos, winDoor);
        }

        private void ShowWallHoleEditPanel(Vector2 vPos)
        {
            // Also stores the selected hole as the drag hole, so later wall-hole actions act on
            // the hole whose panel is shown.
            Draw2DModel.DragWallHole = Draw2DModel.SelectedDragItem as WallHole;
            RightMenuCtrl(View2DFlag.WallHole);
            RightMenuShow(true);
            Vector2 screenPos = MeterToScreen(Draw2DModel.DragWallHole.GetDragInfo().GetvPos());
            TSingleton<UIHelper>.Instance().ShowDraw2DMenuView(true, screenPos, Draw2DModel.DragWallHole);
        }

        private void ShowRailEditPanel(Vector2 vPos)
        {
            RightMenuCtrl(View2DFlag.Rail);
            RightMenuShow(true);
            Rail rail = Draw2DModel.SelectedDragItem as Rail;
            Vector2 screenPos = MeterToScreen(rail.GetDragInfo().GetvPos());
            TSingleton<UIHelper>.Instance().ShowDraw2DMenuView(true, screenPos, rail);
        }

        /// <summary>
        /// InitData on the pillar edit view runs before the menu view opens. The pillar comes from
        /// PillarOperation's current pillar, not from Draw2DModel.
        /// </summary>
        private void ShowPillarEditPanel(Vector2 vPos)
        {
            RightMenuCtrl(View2DFlag.Pillar);
            RightMenuShow(true);
            TSingleton<UIController>.Instance().GetView<PillarEditView>().InitData();
            Pillar pillar = TSingleton<PillarOperation>.Instance().GetCurrentPillar();
            Vector2 screenPos = MeterToScreen(pillar.Get2DPos());
            TSingleton<UIHelper>.Instance().ShowDraw2DMenuView(true, screenPos, pillar);
        }

        /// <summary>
        /// The edit panel opens only while a pillar is being dragged, and EndOperation receives the
        /// movement flag. Capture is turned back on either way.
        /// </summary>
        private void OnLClickUpPillarOperation(Vector2 vPos)
        {
            if (TSingleton<PillarOperation>.Instance().IsDragginItem())
            {
                ShowPillarEditPanel(vPos);
                TSingleton<PillarOperation>.Instance().EndOperation(true, m_bMouseMoved);
            }

            EnableCapture(true);
            TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(true);
        }

        /// <summary>
        /// The flue comes from FlueOperation's current flue, which the create path in
        /// OnLClickUpFlueOperation selects just before calling this.
        /// </summary>
        private void ShowFlueEditPanel(Vector2 vPos)
        {
            RightMenuCtrl(View2DFlag.Flue);
            RightMenuShow(true);
            Flue flue = TSingleton<FlueOperation>.Instance().GetCurrentFlue();
            Vector2 screenPos = MeterToScreen(flue.Get2DPos());
            TSingleton<UIHelper>.Instance().ShowDraw2DMenuView(true, screenPos, flue);
        }

        /// <summary>
        /// There are three cases. If a flue is being created, creation ends and the new flue is
        /// selected and shown. In Flue drag mode only the current step ends and the panel reopens.
        /// Otherwise the operation ends, and the menu is reset only if it currently shows the Flue
        /// flag, so other menus stay open.
        /// </summary>
        private void OnLClickUpFlueOperation(Vector2 vPos)
        {
            if (TSingleton<FlueOperation>.Instance().OnCreateFlue())
            {
                Flue flue = TSingleton<FlueOperation>.Instance().EndCreateOperation();
                TSingleton<FlueOperation>.Instance().SelectFlue(flue);
                ShowFlueEditPanel(vPos);
            }
            else if (m_eDragMode == DragMode.Flue)
            {
                TSingleton<FlueOperation>.Instance().EndOpeStep();
                ShowFlueEditPanel(vPos);
            }
            else
            {
                TSingleton<FlueOperation>.Instance().EndOperation();
                if (m_canvasViewFlag == View2DFlag.Flue)
                    RightMenuCtrl(View2DFlag.None);
            }

            EnableCapture(true);
            TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(true);
        }

        /// <summary>
        /// The stair base comes from StairOperation's current stair base, which the create path
        /// selects first.
        /// </summary>
        private void ShowStairBaseEditPanel(Vector2 vPos)
        {
            RightMenuCtrl(View2DFlag.StairBase);
            RightMenuShow(true);
            StairBase stairBase = TSingleton<StairOperation>.Instance().GetCurrentStairBase();
            Vector2 screenPos = MeterToScreen(stairBase.Get2DPos());
            TSingleton<UIHelper>.Instance().ShowDraw2DMenuView(true, screenPos, stairBase);
        }

        /// <summary>
        /// Follows the same three cases as the flue handler. The step branch also runs when
        /// StairOperation reports a stair-base drag, even if the drag mode is not StairBase.
        /// </summary>
        private void OnLClickUpStairBaseOperation(Vector2 vPos)
        {
            if (TSingleton<StairOperation>.Instance().OnCreateStairBase())
            {
                StairBase stairBase = TSingleton<StairOperation>.Instance().EndCreateOperation();
                TSingleton<StairOperation>.Instance().SelectStairBase(stairBase);
                ShowStairBaseEditPanel(vPos);
            }
            else if ((m_eDragMode == DragMode.StairBase) || TSingleton<StairOperation>.Instance().OnDragStairBase())
            {
                TSingleton<StairOperation>.Instance().EndOpeStep();
                ShowStairBaseEditPanel(vPos);
            }
            else
            {
                TSingleton<StairOperation>.Instance().EndOperation();
                if (m_canvasViewFlag == View2DFlag.StairBase)
                    RightMenuCtrl(View2DFlag.None);
            }

            EnableCapture(true);
            TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(true);
        }

        /// <summary>
        /// With Control held, the room's selection is toggled as for other items. Without it, the
        /// room becomes the selected room, the house setting view is filled from it and the room
        /// menu opens.
        /// </summary>
        private void OnLClickUpRoomOperation(Room room)
        {
            if (m_IsPressControl)
            {
                if (room.IsSelected)
                {
                    room.IsSelected = false;
                    TSingleton<Draw2DMultipleSelectedOperation>.Instance().UpdateMultipleSelectedState();
                    return;
                }
                room.IsSelected = true;
                TSingleton<Draw2DMultipleSelectedOperation>.Instance().OperationType = Draw2DMultipleSelectedOperation.MultipleOperationType.Multiple;
                return;
            }
            Draw2DModel.SelectedRoom = room;
            TSingleton<UIController>.Instance().GetView<HouseSettingView>().InitData(room);
            RightMenuCtrl(View2DFlag.Room);
            RightMenuShow(true);
            room.IsSelected = true;
        }

        /// <summary>
        /// Ignored while the left or middle button is held. The start position and the canvas pixel
        /// origin are saved for the movement that follows, and the moved flag is reset so the
        /// release can tell a click from a drag.
        /// </summary>
        public override bool OnRButtonDown(Vector3 pos)
        {
            if (m_bLeftPressed || m_bMiddlePressed)
            {
                return true;
            }
            m_bMouseMoved = false;
            m_bRightPressed = true;
            m_vClick = pos;
            m_vCanvasCenter = Draw2DModel.GetPixelOrigin();
            return true;
        }

        /// <summary>
        /// Right release. It ends or restarts the active operation, or opens a context menu after a
        /// still click.
        /// </summary>
        public override bool OnRButtonUp(Vector3 pos)
        {
            m_bIsMultipleSelected = false;
            if (m_bLeftPressed || m_bMiddlePressed)
            {
                return true;
            }

            // In Wall drag mode the hovered wall becomes the selected wall and the wall edit view
            // is reset; this happens before any dispatch and whether or not the mouse moved.
            if (m_eDragMode == DragMode.Wall)
            {
                if (Draw2DModel.SelectedWall != Draw2DModel.HoverWall)
                {
                    Draw2DModel.SelectedWall = Draw2DModel.HoverWall;
                    TSingleton<UIController>.Instance().GetView<WallEditView>().ResetData();
                }
            }

            m_bRightPressed = false;
            m_vClick = Vector3.zero;

            Vector2 vPos = ScreenToMeter(pos);
            // The cursor is reset to normal on every release that gets past the guard; the vertex
            // handler may set it again.
            TSingleton<CursorManager>.Instance().SetCursorType(CursorType.Normal, CursorTexturePos.Center);

            // The flue check stands alone. The chain after it handles stair, vertex, window/door
            // and pillar operations, with window/door handled only when no item is being dragged.
            // The context menu opens only when none of the chain applies and the mouse did not
            // move, so a right drag opens no menu.
            if (TSingleton<FlueOperation>.Instance().IsOperating())
            {
                OnRClickUpFlueOperation();
            }
            if (TSingleton<StairOperation>.Instance().IsOperating())
            {
                OnRClickUpStairBaseOperation();
            }
            else if (TSingleton<OpVertexManager>.Instance().IsOperating())
            {
                OnRClickUpOpVertexOperation();
            }
            else if (TSingleton<WinDoorOperation>.Instance().IsOperating() && !TSingleton<WinDoorOperation>.Instance().IsDragginItem())
            {
                OnRClickUpWinDoorOperation();
            }
            else if (TSingleton<PillarOperation>.Instance().IsOperating())
            {
                OnRClickUpPillarOperation();
            }
            else if (!m_bMouseMoved)
            {
                ShowRightMenu(vPos);
            }
            // Resets the moved flag for the next press.
            m_bMouseMoved = false;
            return true;
        }

        /// <summary>
        /// When creating and past the first click, the operation restarts instead of ending. In
        /// Measure mode the measure cursor is set again, because OnRButtonUp has just set the
        /// normal cursor. Otherwise creation finishes, the rectangle model box is hidden and
        /// capture comes back on.
        /// </summary>
        private void OnRClickUpOpVertexOperation()
        {
            if (TSingleton<OpVertexManager>.Instance().OpCreateMode != OpVertexManager.CreateMode.None &&
                TSingleton<OpVertexManager>.Instance().OpClickMode > OpVertexManager.ClickMode.First)
            {
                TSingleton<OpVertexManager>.Instance().RestartOperation();
                if (TSingleton<OpVertexManager>.Instance().OpCreateMode == OpVertexManager.CreateMode.Measure)
                {
                    TSingleton<CursorManager>.Instance().SetCursorType(CursorType.Measure, CursorTexturePos.BottomLeft);
                }
            }
            else
            {
                TSingleton<CursorManager>.Instance().SetCursorType(CursorType.Normal, CursorTexturePos.Center);
                TSingleton<OpVertexManager>.Instance().FinishCrateOperation();
                TSingleton<UIHelper>.Instance().ShowDrawRectModelBox(false);
                EnableCapture(true);
                TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(true);
            }
        }

        /// <summary>
        /// Ends the window/door operation with true and turns capture back on, matching the
        /// turn-off at left press.
        /// </summary>
        private void OnRClickUpWinDoorOperation()
        {
            TSingleton<WinDoorOperation>.Instance().EndOperation(true);
            EnableCapture(true);
            TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(true);
        }

        /// <summary>
        /// Turns capture back on first, then ends the pillar operation with false.
        /// </summary>
        private void OnRClickUpPillarOperation()
        {
            EnableCapture(true);
            TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(true);
            TSingleton<PillarOperation>.Instance().EndOperation(false);
        }

        /// <summary>
        /// Ends the flue operation, turns capture back on and resets the right menu to None.
        /// </summary>
        private void OnRClickUpFlueOperation()
        {
            EnableCapture(true);
            TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(true);
            TSingleton<FlueOperation>.Instance().EndOperation();
            RightMenuCtrl(View2DFlag.None);
        }

        /// <summary>
        /// Ends the stair operation, turns capture back on and resets the right menu to None.
        /// </summary>
        private void OnRClickUpStairBaseOperation()
        {
            EnableCapture(true);
            TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(true);
            TSingleton<StairOperation>.Instance().EndOperation();
            RightMenuCtrl(View2DFlag.None);
        }

        /// <summary>
        /// Multi-selection takes priority. After it, object menus win over structure menus, and
        /// structure menus go in the order previous-floor stair, corner, wall, room. A hovered
        /// door or window, wall hole, rail, pillar or flue opens its own menu; a stair none.
        /// </summary>
        private void ShowRightMenu(Vector2 vMeterPos)
        {
            // The Multiple type is set by the Control-click handlers above and reset to None on
            // left release when nothing is gathered.
            if (TSingleton<Draw2DMultipleSelectedOperation>.Instance().OperationType == Draw2DMultipleSelectedOperation.MultipleOperationType.Multiple)
            {
                ShowMultipleSelectMenu(vMeterPos);
                return;
            }
            if (IsHoverOnDragItemWindoor(vMeterPos))
            {
                ShowWinDoorRightMenu(vMeterPos);
            }
            else if (IsHoverOnDragItemWallHole(vMeterPos))
            {
                ShowWallHoleRightMenu(vMeterPos);
            }
            else if (IsHoverOnDragItemRail(vMeterPos))
            {
                ShowRailRightMenu(vMeterPos);
            }
            else if (IsHoverOnPillar(vMeterPos))
            {
                ShowPillarRightMenu(vMeterPos);
            }
            else if (IsHoverOnFlue(vMeterPos))
            {
                ShowFlueRightMenu(vMeterPos);
            }
            else if (!IsHoverOnStairBase(vMeterPos))
            {
                if (IsHoverOnPreFloorStair(vMeterPos))
                {
                    ShowVirtualStairRightMenu(vMeterPos);
                }
                else if (IsHoverOnCorner(vMeterPos))
                {
                    ShowCornerRightMenu(vMeterPos);
                }
                else if (IsHoverOnWall(vMeterPos))
                {
                    ShowWallRightMenu(vMeterPos);
                }
                else if (IsHoverOnRoom(vMeterPos))
                {
                    ShowRoomRightMenu(vMeterPos);
                }
            }
        }

        private void ShowMultipleSelectMenu(Vector2 vMeterPos)
        {
            // The menu receives a new multi-select object and the click point in meters, with the
            // Common content type.
            RightMenuParamter paramter = new RightMenuParamter();
            MultipleSelectedOperationObj data = new MultipleSelectedOperationObj();
            paramter.userData = data;

            paramter.mousePos2D = vMeterPos;

            TSingleton<RightMenuImplement>.Instance().ShowMenu(ERightContentType.Common, paramter, "多选操作");
        }

        /// <summary>
        /// This menu and the wall hole, rail, pillar and flue menus below all use the WinDoor2D
        /// content type; only the user data and the title differ.
        /// </summary>
        private void ShowWinDoorRightMenu(Vector2 vMeterPos)
        {
            RightMenuParamter paramter = new RightMenuParamter();
            // The user data is the hovered drag item cast to WinDoorBase.
            WinDoorBase data = Draw2DModel.HoverDragItem as WinDoorBase;
            paramter.userData = data;

            paramter.mousePos2D = vMeterPos;

            TSingleton<RightMenuImplement>.Instance().ShowMenu(ERightContentType.WinDoor2D, paramter, "门窗");
        }

        private void ShowWallHoleRightMenu(Vector2 vMeterPos)
        {
            RightMenuParamter paramter = new RightMenuParamter();
            // The user data is the hovered drag item cast to WallHole.
            WallHole data = Draw2DModel.HoverDragItem as WallHole;
            paramter.userData = data;

            paramter.mousePos2D = vMeterPos;

            TSingleton<RightMenuImplement>.Instance().ShowMenu(ERightContentType.WinDoor2D, paramter, "墙洞");
        }

        private void ShowRailRightMenu(Vector2 vMeterPos)
        {
            RightMenuParamter paramter = new RightMenuParamter();
            // The user data is the hovered drag item cast to Rail.
            Rail data = Draw2DModel.HoverDragItem as Rail;
            paramter.userData = data;

            paramter.mousePos2D = vMeterPos;

            TSingleton<RightMenuImplement>.Instance().ShowMenu(ERightContentType.WinDoor2D, paramter, "栏杆");
        }

        private void ShowPillarRightMenu(Vector2 vMeterPos)
        {
            RightMenuParamter paramter = new RightMenuParamter();
            // The user data is PillarOperation's current pillar rather than a hovered object.
            Pillar data = TSingleton<PillarOperation>.Instance().GetCurrentPillar();
            paramter.userData = data;

            paramter.mousePos2D = vMeterPos;

            TSingleton<RightMenuImplement>.Instance().ShowMenu(ERightContentType.WinDoor2D, paramter, "柱子");
        }

        private void ShowFlueRightMenu(Vector2 vMeterPos)
        {
            RightMenuParamter paramter = new RightMenuParamter();
            // The flue comes from HoverObj; if it is not a Flue, no menu opens.
            Flue data = Draw2DModel.HoverObj as Flue;
            if (data != null)
            {
                // The flue is selected before the menu opens, so that it becomes FlueOperation's
                // current flue.
                TSingleton<FlueOperation>.Instance().SelectFlue(data);
                paramter.userData = data;

                paramter.mousePos2D = vMeterPos;

                TSingleton<RightMenuImplement>.Instance().ShowMenu(ERightContentType.WinDoor2D, paramter, "烟道");
            }
        }
        #endregion
    }
}
