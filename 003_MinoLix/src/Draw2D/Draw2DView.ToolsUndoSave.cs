/*
 * Handles the 2D floor-plan editor's toolbar actions, its save, undo and leave flows, and the
 * helpers that draw rooms, walls and placed items. Each tool button first calls DisableOtherUI,
 * which clears the selection and turns off capture for this view and the main bar, and then starts
 * an operation on a singleton at the current mouse position. Geometry edits such as clearing the
 * canvas or deleting a vertex are wrapped between FloorBaseStructureChangeAction.Begin and End.
 * UpdateUndoRedo mirrors the 2D ActionManager's undo and redo counts onto the two buttons.
 * OnFinishFloorDraw runs after the floor changes and rebuilds the room and wall describes. The
 * draw helpers convert meter geometry to screen space with MeterToScreen before making GLDraw
 * calls, and leaving or saving goes through StateManager.GotoStateAsync.
 */
using UnityEngine;
using MinoLix.UIMgr;
using System.Collections.Generic;
using MinoLix.Core;
using MinoLix.CPPOPERATIONLAYER;
using MinoLix.GPCWrapper;
using UnityEngine.UI;

namespace MinoLix.Draw2D
{
    public partial class Draw2DView : ViewPresenter
    {
        /// <summary>
        /// Starts drag placement of a bay window on the current floor, using the same three steps
        /// as the French window, wall opening and rail tools, which differ only in the DragType
        /// they pass.
        /// </summary>
        private void ClickAddBayWindow(GameObject obj)
        {
            DisableOtherUI();

            Game.HouseManager.Floor floor = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor();
            TSingleton<Game.WinDoor.WinDoorOperation>.Instance().BeginAddDraggableItem(Game.WinDoor.DragType.BayWindow, floor);
            // Feeds the new operation the cursor position once, at the start, converted from
            // screen pixels to meters, so the item has a position at the cursor from the
            // beginning.
            TSingleton<Game.WinDoor.WinDoorOperation>.Instance().Update(ScreenToMeter(TSingleton<InputController>.Instance().GetMousePos()));

            UpdateEnabledToggle(obj);
        }

        private void OnAddFrenchWindow(GameObject obj)
        {
            ClickAddFrenchWindow(obj);
        }


        private void ClickAddFrenchWindow(GameObject obj)
        {
            DisableOtherUI();

            var floor = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor();
            TSingleton<Game.WinDoor.WinDoorOperation>.Instance().BeginAddDraggableItem(Game.WinDoor.DragType.FrenchWindow, floor);
            TSingleton<Game.WinDoor.WinDoorOperation>.Instance().Update(ScreenToMeter(TSingleton<InputController>.Instance().GetMousePos()));

            UpdateEnabledToggle(obj);
        }

        private void OnAddWallOpening(GameObject obj)
        {
            ClickAddWallOpening(obj);
        }

        private void ClickAddWallOpening(GameObject obj)
        {
            DisableOtherUI();

            Game.HouseManager.Floor floor = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor();
            // Wall openings are created with DragType.WallHole.
            TSingleton<Game.WinDoor.WinDoorOperation>.Instance().BeginAddDraggableItem(Game.WinDoor.DragType.WallHole, floor);
            TSingleton<Game.WinDoor.WinDoorOperation>.Instance().Update(ScreenToMeter(TSingleton<InputController>.Instance().GetMousePos()));

            UpdateEnabledToggle(obj);
        }

        private void OnAddPillar(GameObject obj)
        {
            ClickAddPillar(obj);
        }

        private void ClickAddPillar(GameObject obj)
        {
            DisableOtherUI();

            // Unlike the window and door tools, the pillar operation receives the raw screen mouse
            // position, not a position converted to meters.
            TSingleton<Game.PillarOperation>.Instance().Begin(Game.EStructure2DOperation.Add, TSingleton<InputController>.Instance().GetMousePos());

            UpdateEnabledToggle(obj);
        }

        private void OnAddFlue(GameObject obj)
        {
            DisableOtherUI();

            // The flue tool also receives the screen position unconverted and has no separate
            // Click method.
            TSingleton<Game.FlueOperation>.Instance().BeginCreateFlue(TSingleton<InputController>.Instance().GetMousePos());

            UpdateEnabledToggle(obj);
        }




        private void OnAddRail(GameObject obj)
        {
            DisableOtherUI();

            var floor = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor();
            TSingleton<Game.WinDoor.WinDoorOperation>.Instance().BeginAddDraggableItem(Game.WinDoor.DragType.Rail, floor);
            TSingleton<Game.WinDoor.WinDoorOperation>.Instance().Update(ScreenToMeter(TSingleton<InputController>.Instance().GetMousePos()));

            UpdateEnabledToggle(obj);
        }   






        private void OnAddLinearStair(GameObject obj)
        {
            DisableOtherUI();

            // The stair buttons differ only in the StairType they pass; all of them start the
            // stair base at the raw screen mouse position.
            TSingleton<Game.StairOperation>.Instance().BeginCreateStairBase(TSingleton<InputController>.Instance().GetMousePos(), Game.Stair.StairType.LinearStair);

            UpdateEnabledToggle(obj);
        }

        private void OnAddLStyleStair(GameObject obj)
        {
            DisableOtherUI();

            TSingleton<Game.StairOperation>.Instance().BeginCreateStairBase(TSingleton<InputController>.Instance().GetMousePos(), Game.Stair.StairType.LTypeStair);

            UpdateEnabledToggle(obj);
        }

        private void OnAddUStyleStair(GameObject obj)
        {
            DisableOtherUI();

            TSingleton<Game.StairOperation>.Instance().BeginCreateStairBase(TSingleton<InputController>.Instance().GetMousePos(), Game.Stair.StairType.UTypeStair);

            UpdateEnabledToggle(obj);
        }

        private void OnAddThreeTurnStair(GameObject obj)
        {
            DisableOtherUI();

            TSingleton<Game.StairOperation>.Instance().BeginCreateStairBase(TSingleton<InputController>.Instance().GetMousePos(), Game.Stair.StairType.U3TypeStair);

            UpdateEnabledToggle(obj);
        }

        private void OnAddSteleSpiStair(GameObject obj)
        {
            DisableOtherUI();

            TSingleton<Game.StairOperation>.Instance().BeginCreateStairBase(TSingleton<InputController>.Instance().GetMousePos(), Game.Stair.StairType.SteleSpiStair);

            UpdateEnabledToggle(obj);
        }

        private void OnAddCavitySpiStair(GameObject obj)
        {
            DisableOtherUI();

            TSingleton<Game.StairOperation>.Instance().BeginCreateStairBase(TSingleton<InputController>.Instance().GetMousePos(), Game.Stair.StairType.CavitySpiStair);

            UpdateEnabledToggle(obj);
        }

        /// <summary>
        /// Shared first step of every add tool: the selection is cleared, and then this view and
        /// the main bar both stop capturing input while the tool operation runs.
        /// </summary>
        private void DisableOtherUI()
        {
            ClearSelectState();

            EnableCapture(false);
            TSingleton<UIController>.Instance().GetView<MainBar.MainBarView>().EnableCapture(false);
        }

        private void EnterDoorModelBtn(GameObject obj)
        {
            // Hover handler: the house-model sub buttons are shown only while the pointer is over
            // this button.
            m_btnHouseModelSub.SetActive(true);
        }

        private void ExitDoorModelBtn(GameObject obj)
        {
            m_btnHouseModelSub.SetActive(false);
        }



        private void EnterParameterBtn(GameObject obj)
        {
            m_ContentPanel.SetActive(true);
        }

        private void ExitParameterBtn(GameObject obj)
        {
            // Leaving the parameter button hides the sub panel too, so no sub panel is left open
            // without its parent.
            m_ContentPanel.SetActive(false);
            m_SubPanel.SetActive(false);
        }

        /// <summary>
        /// Callback for the save prompt opened by ClickCreateBtn, which dispatches on the clicked
        /// button's GameObject name. Any name other than YesBtn or NoBtn, such as the cancel button
        /// of the three-button box, only hides the box and stays in the editor.
        /// </summary>
        private void OnConfirmCreate(GameObject obj)
        {
            TSingleton<Tool.UIHelper>.Instance().HideMessageBox();

            switch (obj.name)
            {
                case "YesBtn":
                    {
                        // Saves with an empty file path as a 2D house and then goes on to
                        // DeskTopState, with OnCreateCallBack passed in the options.
                        TSingleton<Game.State.StateManager>.Instance().GotoStateAsync(typeof(Game.States.SaveState), new Game.SavingOptions(typeof(Game.States.DeskTopState),
                            Game.HouseManager.HouseType.e_2DType, "", false, OnCreateCallBack));
                    }
                    break;
                case "NoBtn":
                    {
                        // Discards unsaved changes and goes straight to the desktop.
                        TSingleton<Game.State.StateManager>.Instance().GotoStateAsync(typeof(Game.States.DeskTopState), new Game.States.StateCallBackFunc(OnCreateCallBack));
                    }
                    break;
            }
        }

        private void OnCreateCallBack()
        {
            // Passed as the completion callback of the state changes below, so the web view is
            // shown only after the desktop state has been entered.
            TSingleton<Tool.UIHelper>.Instance().ShowDesignNavWebView(true);
        }


        private void ClickCreateBtn(GameObject obj)
        {
            // An empty floor has nothing to save, so the editor leaves without asking.
            if (TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor().IsEmpty())
            {
                TSingleton<Game.State.StateManager>.Instance().GotoStateAsync(typeof(Game.States.DeskTopState), new Game.States.StateCallBackFunc(OnCreateCallBack));
                return;
            }

            // Asks whether to save only when the house is dirty; a clean house leaves directly.
            if (TSingleton<Game.HouseManager.House>.Instance().IsDirty())
            {
                TSingleton<Tool.UIHelper>.Instance().ShowMessageBox("提示", "是否保存户型?", MessageBox.MessageBoxStyle.MB_YESNOCANCEL, OnConfirmCreate);
            }
            else
            {
                TSingleton<Game.State.StateManager>.Instance().GotoStateAsync(typeof(Game.States.DeskTopState), new Game.States.StateCallBackFunc(OnCreateCallBack));
            }
        }

        /// <summary>
        /// Enables each button only when its stack has entries. For example, after the only
        /// recorded action is undone, UndoCount is 0 and RedoCount is 1, so undo turns off and redo
        /// turns on. Undo and Redo pass this method as their callback, so the buttons are refreshed
        /// after each step.
        /// </summary>
        public void UpdateUndoRedo()
        {
            HSAction.ActionManager manager = HSAction.ActionManager.Get(ActionType.AMT_2D);
            m_UndoBtn.GetComponent<Button>().interactable = manager.UndoCount > 0;
            m_RecoverBtn.GetComponent<Button>().interactable = manager.RedoCount > 0;
        }

        #region  Logic

        public void OnFinishFloorDraw()
        {
            Game.HouseManager.Floor floor = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor();

            // Without a current floor only an error is logged, and neither describes nor the
            // global view are updated.
            if (floor == null)
            {
                Debug.LogError(" OnFinishFloorDraw,    floor  is  Empty");
            }
            else
            {
                floor.OnFinishDraw();

                // The one-time tip waits until the floor actually has a room. If a draw finishes
                // with zero rooms, the flag stays set and the tip can still appear after a later
                // draw.
                if (m_bFirstCreatedHouse)
                {
                    if (floor.GetRoomsCount() > 0)
                    {
                        m_bFirstCreatedHouse = false;
                        //设置为只提示一次
                        TipsOnlyOnce("按下 H 键可以隐藏房间");
                    }
                }

                // Describes are synced after floor.OnFinishDraw so that they see the rooms and
                // walls it produced.
                AddDescribes(floor);
                TSingleton<UIController>.Instance().GetView<Draw2DGlobalView>().UpdateUI();
            }
        }

        public void AddDescribes(Game.HouseManager.Floor floor)
        {
            // While the show-line toggle is on, nothing is added, and invalid describes are not
            // removed either.
            if (m_tglShowLine.GetComponent<Toggle>().isOn)
            {
                return;
            }
            // Names and areas are enabled only for 2D-type houses. These flags are read only when
            // a describe is created; describes that already exist keep the flags they were given.
            bool displayAreaName = this.ShowName && TSingleton<Game.HouseManager.House>.Instance().GetHouseType() == Game.HouseManager.HouseType.e_2DType;
            bool displayAreaSize = this.ShowProportion && TSingleton<Game.HouseManager.House>.Instance().GetHouseType() == Game.HouseManager.HouseType.e_2DType; ;

            var rooms = floor.GetRooms();
            for (int i = 0; i < rooms.Count; i++)
            {
                Game.HouseManager.Room room = rooms[i];
                // Only rooms without a describe get a new one, so calling this after every draw
                // adds no duplicates.
                if (!TSingleton<DescribeMgr.DescribeManager>.Instance().ContainsArea(room))
                {
                    DescribeMgr.AreaDescribe des = new DescribeMgr.AreaDescribe(room, displayAreaName, displayAreaSize, MeterToScreen);
                    TSingleton<DescribeMgr.DescribeManager>.Instance().AddAreaDescribe(room, des);
                }
            }
            // Removal runs after the new describes are added, so describes of rooms that no longer
            // exist are dropped in the same pass.
            TSingleton<DescribeMgr.DescribeManager>.Instance().RemoveInvalidAreaDescribe();

            var walls = floor.GetWalls();
            for (int i = 0; i < walls.Count; ++i)
            {
                Game.HouseManager.Wall wall = walls[i];
                // Circular curve walls get no wall describe.
                if (!wall.IsCircleCurve())
                {
                    if (!TSingleton<DescribeMgr.DescribeManager>.Instance().ContainsWall(wall))
                    {
                        DescribeMgr.WallDescribe des = new DescribeMgr.WallDescribe(wall, MeterToScreen);
                        TSingleton<DescribeMgr.DescribeManager>.Instance().AddWallDescribe(wall, des);
                    }
                }
            }

            TSingleton<DescribeMgr.DescribeManager>.Instance().RemoveInvalidWallDescribe();
        }

        public void SetWallColor(Color32 color)
        {
            // Sets the default fill that DrawWalls uses for walls that are neither main, special,
            // hovered nor selected.
            m_cNormalWallColor = color;
        }

        /// <summary>
        /// Disables capture for this view and the main bar, shows the draw-line mode box, and
        /// starts vertex creation. The create mode follows Draw2DModel.DragDrawLineModel:
        /// centre-line drawing uses NewLine and inner-line drawing uses NewInnerLine. For any other
        /// schema no create operation starts.
        /// </summary>
        public void BeginOperation()
        {
            EnableCapture(false);
            TSingleton<UIController>.Instance().GetView<MainBar.MainBarView>().EnableCapture(false);
            TSingleton<Tool.UIHelper>.Instance().ShowDrawLineModelBox(true);

            if (Draw2DModel.DragDrawLineModel == DrawLineModelView.DrawLineSchema.DrawLineCenter)
            {
                TSingleton<OM.OpVertexManager>.Instance().BeginCreateOperation(OM.OpVertexManager.CreateMode.NewLine, OnFinishOpVertexOperation);
            }
            else if (Draw2DModel.DragDrawLineModel == DrawLineModelView.DrawLineSchema.DrawLineInner)
            {
                TSingleton<OM.OpVertexManager>.Instance().BeginCreateOperation(OM.OpVertexManager.CreateMode.NewInnerLine, OnFinishOpVertexOperation);
            }
        }

        private void OnClickUndoBtn(GameObject obj)
        {
            Undo();
        }

        private void OnClickRecoverBtn(GameObject obj)
        {
            Redo();
        }

        private void OnEnterAlert(GameObject obj)
        {
            // Precondition: obj needs a child named "Image" with an Image component, whose sprite
            // and world position are passed to the alert view.
            Transform trans = obj.transform.Find("Image");
            TSingleton<Tool.UIHelper>.Instance().ShowAlertImgView(true, trans.GetComponent<Image>().sprite, trans.position);
        }

        private void OnExitAlert(GameObject obj)
        {
            TSingleton<Tool.UIHelper>.Instance().ShowAlertImgView(false, null, Vector2.zero);
        }

        private void Undo()
        {
            // The button's interactable state, kept current by UpdateUndoRedo, is the only guard
            // against undoing with an empty stack.
            if (m_UndoBtn.GetComponent<Button>().interactable)
            {
                HSAction.ActionManager.Get(ActionType.AMT_2D).Undo(UpdateUndoRedo);
            }

            // Selection is cleared and the right menu hidden even when nothing was undone.
            ClearSelectState();
            TSingleton<Game.RightMenu.RightMenuImplement>.Instance().HideMenu();
        }

        private void Redo()
        {
            // Same guard as Undo, using the recover button.
            if (m_RecoverBtn.GetComponent<Button>().interactable)
            {
                HSAction.ActionManager.Get(ActionType.AMT_2D).Redo(UpdateUndoRedo);
            }

            ClearSelectState();
            TSingleton<Game.RightMenu.RightMenuImplement>.Instance().HideMenu();
        }

        #endregion

        private void ClickFinishBtn(GameObject obj)
        {
            // Checks for rooms rather than IsEmpty, so a floor that has walls but no closed room
            // still cannot be finished.
            if (TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor().IsRoomsEmpty())
            {
                TSingleton<Tool.UIHelper>.Instance().ShowMessageBox("错误", "您还没有创建任何房间.", MessageBox.MessageBoxStyle.MB_OK, null);
            }
            else
            {
                // Before switching to DimensionSwitchState, a default living room is set, the
                // multiple selection is cleared and the right menu is reset with View2DFlag.None.
                SetDefaultLivingRoom();

                TSingleton<Draw2DMultipleSelectedOperation>.Instance().ClearMultipleSelecteOperation();

                RightMenuCtrl(View2DFlag.None);

                TSingleton<Game.State.StateManager>.Instance().GotoStateAsync(typeof(Game.States.DimensionSwitchState));
            }
        }

        private void OnClickHouseInfoBtn(GameObject obj)
        {
            // Null is registered for both exit callbacks before the house info editor is opened
            // from here.
            TSingleton<UIController>.Instance().GetView<HouseInfoEditorView>().RegistSuccessExitCallBack(null);
            TSingleton<UIController>.Instance().GetView<HouseInfoEditorView>().RegistCancelExitCallBack(null);
            TSingleton<Tool.UIHelper>.Instance().ShowHouseInfoEditorView(true);
        }

        private void DoClearCanvas()
        {
            ClearSelectState();
            // Begin is called on the current floor before anything is removed, and End after the
            // clear, the same bracket that OnDeletePoint uses for a vertex deletion.
            HSAction.FloorBaseStructureChangeAction.Begin(TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor());
            ClearCurrentFloor();
            HSAction.FloorBaseStructureChangeAction.End(false);
        }

        /// <summary>
        /// Removes flues, stair bases, pillars, lights and floor hole areas, then clears the
        /// operation layer's geometry. OnFinishFloorDraw runs last so the describes and the global
        /// view are resynced against the emptied floor.
        /// </summary>
        public void ClearCurrentFloor()
        {
            var floor = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor();
            floor.ClearFlues();
            floor.ClearStairBases();
            floor.ClearPillars();
            floor.DeleteAllLights();
            floor.DestroyFloorHoleAreas();
            floor.OpLayer.Clear();
            OnFinishFloorDraw();
        }

        /// <summary>
        /// Confirmation callback for OnClearCanvas: YesBtn clears the canvas; NoBtn, or any other
        /// button, only closes the box.
        /// </summary>
        private void OnClearCallBack(GameObject obj)
        {
            TSingleton<Tool.UIHelper>.Instance().HideMessageBox();
            switch (obj.name)
            {
                case "YesBtn":
                    DoClearCanvas();
                    break;

                case "NoBtn":
                    break;
            }
        }


        private void OnClearCanvas(GameObject obj)
        {
            TSingleton<Game.RightMenu.RightMenuImplement>.Instance().HideMenu();

            // An already empty floor gets an informational box instead of the clear confirmation.
            if (TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor().IsEmpty())
            {
                TSingleton<Tool.UIHelper>.Instance().ShowMessageBox("提示",
                    "当前户型已为空！", MessageBox.MessageBoxStyle.MB_OK, null);
            }
            else
            {
                TSingleton<Tool.UIHelper>.Instance().ShowMessageBox("警告",
                    "确定要清空画布?",
                    MessageBox.MessageBoxStyle.MB_YESNO, OnClearCallBack);
            }
        }

        private void OnSaveBtn(GameObject obj)
        {
            SaveIn2DState();
        }

        /// <summary>
        /// An empty floor only logs a message. A clean house does nothing, and so does an empty
        /// cache path.
        /// </summary>
        public void SaveIn2DState()
        {
            if (TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor().IsEmpty())
            {
                TSingleton<Tool.UIHelper>.Instance().LogMessage(
                    "空户型不能保存.", HUD.MessageColor.Black);
            }
            else
            {
                if (TSingleton<Game.HouseManager.House>.Instance().IsDirty())
                {
                    string filepath = TSingleton<Tool.UserHelper>.Instance().GenerateCacheFilePath();
                    if (!string.IsNullOrEmpty(filepath))
                    {
                        // Deletes any existing file at the cache path and resets the autosave
                        // timer before entering SaveState, which writes to that path and returns
                        // to Draw2DState with no callback.
                        Core.IO.FileHelper.DeleteFile(filepath);
                        TSingleton<Setting.SettingOperation>.Instance().ResetAutoSaveTime();
                        TSingleton<Game.State.StateManager>.Instance().GotoStateAsync(typeof(Game.States.SaveState), new Game.SavingOptions(typeof(Game.States.Draw2DState),
                            Game.HouseManager.HouseType.e_2DType, filepath, false, null));
                    }
                }
            }
        }

        private void OnDeletePoint(CppOperationVertex obj)
        {
            // A null vertex is ignored; otherwise the deletion is wrapped in the floor change
            // bracket and the selection is cleared afterwards.
            if (obj != null)
            {
                HSAction.FloorBaseStructureChangeAction.Begin(TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor());
                TSingleton<OM.OpVertexManager>.Instance().DeleteVertex(obj);
                HSAction.FloorBaseStructureChangeAction.End(false);
                ClearSelectState();
            }
        }

        private void ClickHouseModelPic(GameObject obj)
        {
            string filepath = null;
            // Opens the native file dialog filtered to jpg and png files; a result of 0 returns
            // without doing anything.
            int result = PritaDex.Utility.StaticFuncs.DisplayFileSelect(Utility.PcWindowsSetting.ParentHandle, "选择户型图", "图片文件(*.jpg *.png)|*.jpg;*.png||", ref filepath);
            if (result == 0)
            {
                return;
            }
            //把用户选择的图片复制到临时目录下
            if (!string.IsNullOrEmpty(filepath) && System.IO.File.Exists(filepath))
            {
                // The copy keeps the source extension, so picking plan.png gives the temp floor
                // image path with ".png" appended. Any earlier copy at that exact path is deleted
                // first, and the area-select view then opens on the copy, not on the user's
                // original file.
                string dest = Game.HouseManager.House.GetTempFloorImagePath();
                dest += System.IO.Path.GetExtension(filepath);
                Core.IO.FileHelper.DeleteFile(dest); //先删除原来缓存目录下的图片
                Core.IO.FileHelper.CopyFile(filepath, dest, true);
                TSingleton<Tool.UIHelper>.Instance().ShowHouseImgAreaSelectView(true, dest);
            }
        }

        /// <summary>
        /// Ignores bEnable: on every call, whether enabling or disabling, the remembered toggle is
        /// switched off and forgotten.
        /// </summary>
        protected override void OnEnableCapture(bool bEnable)
        {
            if (m_EnableToggle != null)
            {
                m_EnableToggle.isOn = false;
                m_EnableToggle = null;
            }
        }

        private void DrawGrid()
        {
            // Draws m_DrawLines as they are, with no meter-to-screen conversion here.
            GLDraw.DrawLine2Ds(m_DrawLines);
        }

        /// <summary>
        /// Each strip is drawn separately in one colour. Its points are converted in place from
        /// meters to screen coordinates in the array returned by ToPoints before drawing.
        /// </summary>
        private void DrawMeterTristri(Tristrip tristrip, Color clor)
        {
            for (int i = 0; i < tristrip.NofStrips; ++i)
            {
                Vector2[] vectors = tristrip.Strip[i].ToPoints();
                for (int j = 0; j < vectors.Length; ++j)
                {
                    vectors[j] = MeterToScreen(vectors[j]);
                }
                GLDraw.DrawTritrip2D(vectors, clor);
            }
        }

        private void DrawRooms(bool includeTrans = true)
        {
            List<Game.HouseManager.Room> rooms = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor().GetRooms();
            for (int i = 0; i < rooms.Count; ++i)
            {
                Game.HouseManager.Room room = rooms[i];
                // Rooms with no floor polygon or no DrawData are skipped, and nothing is drawn
                // while m_bRoomState is false.
                if (room.FloorPolygon != null)
                {
                    Tristrip tri = room.DrawData;
                    if ((tri != null) && m_bRoomState)
                    {
                        // Draws the floor material first and then, only when includeTrans is true,
                        // the selection colour over it. A room counts as selected if its
                        // IsSelected flag is set or it is Draw2DModel.SelectedRoom.
                        DrawMeterTristri(tri, room.UvBase, room.FloorMaterial.material, includeTrans);

                        if ((room.IsSelected || room == Draw2DModel.SelectedRoom) && includeTrans)
                        {
                            DrawMeterTristri(tri, m_IsSelectedColor);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pushes the current ShowName and ShowProportion settings to every room's describe; unlike
        /// AddDescribes, this does not check the house type.
        /// </summary>
        private void RefreshDescribes()
        {
            List<Game.HouseManager.Room> rooms = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor().GetRooms();
            for (int i = 0; i < rooms.Count; ++i)
            {
                Game.HouseManager.Room room = rooms[i];
                TSingleton<DescribeMgr.DescribeManager>.Instance().ShowAreaName(room, ShowName);
                TSingleton<DescribeMgr.DescribeManager>.Instance().ShowAreaAcreage(room, ShowProportion);
            }
            TSingleton<DescribeMgr.DescribeManager>.Instance().RefreshAreas();
            TSingleton<DescribeMgr.DescribeManager>.Instance().RefreshWallDes();
        }


        /// <summary>
        /// Picks a fill colour for each wall. In map mode every wall is black. Otherwise the normal
        /// colour is replaced by the main or special colour, and, when no screenshot is being
        /// taken, by the hover colour or, failing that, the selection colour. Hover and
        /// SelectedWall take priority over wall.IsSelected.
        /// </summary>
        private void DrawWalls(bool bMap = false)
        {
            Game.HouseManager.Floor floor = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor();
            List<Game.HouseManager.Wall> walls = floor.GetWalls();
            Game.HouseManager.Wall hoverWall = Draw2DModel.HoverWall;
            Game.HouseManager.Wall selectedWall = Draw2DModel.SelectedWall;
            for (int i = 0; i < walls.Count; ++i)
            {
                Game.HouseManager.Wall wall = walls[i];
                Tristrip tri = wall.DrawData;
                Color color = m_cNormalWallColor;
                if (bMap)
                {
                    color = Color.black;
                }
                else
                {
                    if (wall.IsMain)
                    {
                        color = m_cMainWallColor;
                    }
                    else if (wall.IsSpecial)
                    {
                        color = m_cSpecialWallColor;
                    }

                    if (!InScreenShoot)
                    { 
                        if (selectedWall == wall || hoverWall == wall)
                        {
                            color = m_cHoverWallColor;
                        }
                        else if (wall.IsSelected)
                        {
                            color = m_IsSelectedColor;
                        }
                    }
                }

                // Opacity is applied in every mode, including map mode: a transparency of 0.3
                // gives alpha 0.7.
                color.a = 1 - m_fWallTransparentValue;
                DrawMeterTristri(tri, color);

                List<Segment2D> segments = wall.DrawLines;
                // Outline segments are copied, converted from meters to screen coordinates and
                // drawn in m_cWallLineColor.
                List<ColorSegment2D> colorSegments = new List<ColorSegment2D>();
                for (int j = 0; j < segments.Count; ++j)
                {
                    ColorSegment2D seg = new ColorSegment2D(segments[j], m_cWallLineColor);
                    seg.Start = MeterToScreen(seg.Start);
                    seg.End = MeterToScreen(seg.End);
                    colorSegments.Add(seg);
                }
                GLDraw.DrawLine2Ds(colorSegments.ToArray());
            }

            // Dimension lines are drawn only when the show-line toggle is off and no screenshot is
            // being taken, and only for walls whose segment the operation layer reports as valid.
            // Map mode does not suppress them.
            if (!m_tglShowLine.GetComponent<Toggle>().isOn && InScreenShoot == false)
            {
                for (int i = 0; i < walls.Count; i++)
                {
                    Game.HouseManager.Wall wall = walls[i];
                    if (floor.OpLayer.IsSegmentValid(wall.Segment))
                    {
                        GLDraw.DrawLine2Ds(TSingleton<DescribeMgr.DescribeManager>.Instance().GetWallColorSegments2Ds(wall).ToArray());
                    }
                }
            }
        }

        private void DrawCirlceAssistLine()
        {
            Game.HouseManager.Floor floor = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor();

            CppCircleCurve circle = null;

            // A selected arc wall takes priority; otherwise the arc comes from a control vertex
            // that is being dragged.
            if (Draw2DModel.SelectedWall != null && Draw2DModel.SelectedWall.IsCircleCurve())
            {
                circle = Draw2DModel.SelectedWall.Segment as CppCircleCurve;
            }
            else if (TSingleton<OM.OpVertexManager>.Instance().OpDragMode == OM.OpVertexManager.DragMode.DragPoint)
            {
                CppOperationVertex vert = TSingleton<OM.OpVertexManager>.Instance().DraggingPoint;
                if (vert != null && vert.IsCtrlVertex())
                {
                    circle = floor.OpLayer.GetSegmentByID(vert.GetCurveID()) as CppCircleCurve;
                }
            }

            if (circle != null)
            {
                // The marker radius is scaled from meters to pixels. For example, a POINT_RADIUS
                // of 0.05 at 100 pixels per meter gives a 5-pixel disc.
                float radius = OM.OpVertexManager.POINT_RADIUS * Draw2DModel.GetPixelPerMeter();
                Vector2 center = MeterToScreen(floor.OpLayer.GetCircleCurveCenterPoint(circle));
                Vector2 leftpoint = MeterToScreen(floor.OpLayer.GetCircleCurveCtrlPoint(circle));
                Vector2 spoint = MeterToScreen(floor.OpLayer.GetSegmentStartPoint(circle));
                Vector2 epoint = MeterToScreen(floor.OpLayer.GetSegmentEndPoint(circle));

                // Draws a filled disc at the arc centre, with dashed lines from the centre to the
                // start, end and control points.
                GLDraw.DrawRoundFace2D(center, radius, m_cAdsorbLineColor);
                GLDraw.DrawDashLine2D(spoint, center, m_cAdsorbLineColor, 10);
                GLDraw.DrawDashLine2D(epoint, center, m_cAdsorbLineColor, 10);
                GLDraw.DrawDashLine2D(center, leftpoint, m_cAdsorbLineColor, 10);
            }
        }

        private void DrawWinDoors()
        {
            List<Game.WinDoor.WinDoorBase> winDoors = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor().GetWinDoors();
            // The items are copied into a List<Draggable2DItem> because C# List<T> is not
            // covariant, so the typed list cannot be passed to DrawDragItem directly; DrawWallHole
            // and DrawRail do the same.
            List<Draggable2DItem> list = new List<Draggable2DItem>();
            for (int i = 0; i < winDoors.Count; ++i)
            {
                list.Add(winDoors[i]);
            }
            DrawDragItem(list);
        }

        private void DrawWallHole()
        {
            List<Game.HouseManager.WallHole> wallHoles = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor().GetWallHoles();
            List<Draggable2DItem> list = new List<Draggable2DItem>();
            for (int i = 0; i < wallHoles.Count; ++i)
            {
                list.Add(wallHoles[i]);
            }
            DrawDragItem(list);
        }

        private void DrawRail()
        {
            List<Game.Rail> rails = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor().GetRails();
            List<Draggable2DItem> list = new List<Draggable2DItem>();
            for (int i = 0; i < rails.Count; ++i)
            {
                list.Add(rails[i]);
            }
            DrawDragItem(list);
        }
    }
}
