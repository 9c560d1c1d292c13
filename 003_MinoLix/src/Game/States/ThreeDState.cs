/*
 * Runs the 3D editing state: it is entered and exited from other states, ticks the 3D managers
 * each frame, and turns mouse and keyboard input into selection, context menus, grouping,
 * deletion, copying and moving of placed objects. Each input handler first offers the event to the
 * OperationManager created in the constructor, then usually to the Axis3D gizmo, and only then
 * applies this state's own logic. Some flags are set in one handler and read in another, such as
 * the left-button and modifier flags or the right-button hit that is compared on release. Changes
 * go through the AMT_3D action manager so they can be undone, and the undo/redo buttons of the 3D
 * edit view are refreshed after each one. Several static methods marked Console report or change
 * scene data for debugging.
 */
using MinoLix.CameraMgr;
using MinoLix.Core;
using MinoLix.Game.Main;
using MinoLix.Main;
using MinoLix.Game.HouseManager;
using MinoLix.Game.State;
using MinoLix.GoodsContextMenu;
using MinoLix.HSAction;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.Utility;
using MinoLix.OM;
using MinoLix.SidePanel;
using PritaDex.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
// 3D 状态
namespace MinoLix.Game.States
{
    public class ThreeDState : BaseState
    {
        #region Field
        protected Vector3 m_vMidPos = Vector2.zero;
        protected Vector3 m_vRightPos = Vector3.zero;
        protected bool m_bMovingCamera;
        protected bool m_bRotate;
        /// <summary>
        /// Set on left press and cleared on release, so OnKeyUp can tell whether a Ctrl release
        /// happens while the button is still held.
        /// </summary>
        protected bool m_bLDown = false;

        private OM.OperationManager m_OperateMgr;
        protected OperationManager OperateMgr
        {
            get { return m_OperateMgr; }
            set { m_OperateMgr = value; }
        }

        /// <summary>
        /// Set during OnLButtonDown and read in OnLButtonUp to decide whether the selection should
        /// be kept when the button is released.
        /// </summary>
        bool m_bMultiSelected;
        bool m_bObjGroupSelected;

        /// <summary>
        /// Raycast results from right press and right release, compared in OnRButtonUp so a menu
        /// opens only when both land on the same object.
        /// </summary>
        protected HitResult m_RDownHit;
        protected HitResult m_RUpHit;

        /// <summary>
        /// Modifier flags set while keys are held in OnKeyHold and cleared on any key release in
        /// OnKeyUp.
        /// </summary>
        protected bool m_IsPressCtrlAndShift = false;
        protected bool m_IsPressShift = false;

        /// <summary>
        /// Object moved by the arrow keys, picked fresh by ValidArrowMove each time it succeeds.
        /// </summary>
        protected MovableObject m_arrowMoveObj;
        /// <summary>
        /// Counter raised by ArrowMoveBegin and lowered, never below zero, by ArrowMoveEnd; arrow
        /// movement happens only while it is above zero.
        /// </summary>
        protected int m_nArrowCmd;
        /// <summary>
        /// Which side panel (goods menu, group menu or door/window list) RightMenuSwitch last
        /// recorded, so the earlier one can be closed when another is chosen.
        /// </summary>
        private View3DFlag m_CanvasViewFlag;

        /// <summary>
        /// Only changed through the rspeed console command, which resets it to 10 when given a
        /// value near zero.
        /// </summary>
        private static float s_fRotateAngle = 10f;
        #endregion

        public ThreeDState()
        {
            // The operation manager gets this state as its owner and sees every input event before
            // the rest of this class.
            OperateMgr = new OperationManager(this);
        }

        #region Function
        /// <summary>
        /// Sets up the 3D scene according to the state that came before, and runs the optional
        /// callback passed in UserData as the last step.
        /// </summary>
        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);
            // The waiting indicator is pushed here and popped just before the callback, so it
            // stays visible while floors are clipped and the scene is rebuilt.
            TSingleton<WaitingViewMgr>.Instance().PushWaitingStack();
            TSingleton<UIHelper>.Instance().ShowUserCenterWebView(false);
            TSingleton<UIController>.Instance().GetView<MainBar.SystemOperationView>().StateCtrl();

            TSingleton<Axis3D>.Instance().UpdateUndoRedo = TSingleton<UIController>.Instance().GetView<Edit3D.Edit3DView>().UpdateUndoRedo;

            TSingleton<House>.Instance().UnrealSun.SetSunActive(false);

            // Coming from the dimension switch, every floor first drops invalid wall-face and
            // floor-hole areas and then has its floor areas clipped again.
            if (PreState is DimensionSwitchState)
            {
                var arrayFloor = TSingleton<House>.Instance().GetFloors();

                for (int i = 0; i < arrayFloor.Count; i++)
                {
                    var room = arrayFloor[i];
                    room.RemoveInvalidWallFaceArea();
                    room.RemoveInvalidFloorHoleArea();
                    TSingleton<Game.AreaOpe.AreaOperation>.Instance().ClipFloorAreas(room);
                }
            }
            else if (PreState is FloorTileEditState || PreState is LoadHpackState)
            {
                // Coming from floor-tile editing or package loading, the floor areas are clipped
                // again but the invalid-area cleanup is skipped.
                var arrayFloor = TSingleton<House>.Instance().GetFloors();
                for (int i = 0; i < arrayFloor.Count; i++)
                {
                    TSingleton<Game.AreaOpe.AreaOperation>.Instance().ClipFloorAreas(arrayFloor[i]);
                }
            }
            // Rebuilding the scene is skipped when re-entering from another 3D state.
            if ((PreState is ThreeDState) == false)
            {
                // It is also skipped when returning from a SaveState that was itself entered from
                // 3D, since the scene was not torn down on the way out; returning from a save
                // begun in any other state still rebuilds.
                if ((PreState is SaveState) == false || (((PreState is SaveState) == true) && ((PreState as SaveState).PreState is ThreeDState) == false))
                {
                    MainGameLoop.Get().UpdateMapTexture();
                    OutDoorType outDoorType = TSingleton<House>.Instance().GetOutDoorType();
                    // Outdoor scenery is loaded for the house's outdoor type, and the house is
                    // recreated only when it reports it is marked for recreation, before ceiling
                    // lines are generated and the 3D panels are shown.
                    TSingleton<LevelManager>.Instance().LoadOutDoor(outDoorType);
                    if (TSingleton<House>.Instance().IsWillRecreate())
                    {
                        TSingleton<House>.Instance().Create();
                    }
                    TSingleton<CeilingLineOperation>.Instance().AutoCreateAllCeilingLines();
                    TSingleton<UIHelper>.Instance().Show3DSidePanelCtrlView(true);
                    TSingleton<UIHelper>.Instance().ShowEdit3D(true);
                    TSingleton<UIHelper>.Instance().ShowMainBarBackground(false);
                    TSingleton<SidePanelMgr>.Instance().OnEnterEdit3DState();
                }
            }
            if (PreState is DimensionSwitchState)
            {
                // Works on a copy of the house info: the old file guid becomes both the source and
                // house guid, the current house id becomes the file guid, and the type is set to
                // 3D before the copy is stored back.
                var houseInfo = TSingleton<House>.Instance().GetHouseInfoCopy();
                houseInfo.m_strFromGuid = houseInfo.m_strFileGuid;
                houseInfo.m_strHouseGuid = houseInfo.m_strFileGuid;
                houseInfo.m_strFileGuid = TSingleton<House>.Instance().GetHouseId();
                houseInfo.m_eHouseType = HouseType.e_3DType;
                TSingleton<House>.Instance().SetHouseInfo(houseInfo, true);
            }
            TSingleton<WaitingViewMgr>.Instance().PopWaitingStack();
            (UserData as StateCallBackFunc)?.Invoke();
        }

        /// <summary>
        /// Tears down 3D editing unless the next state is another 3D state or a save, and clears
        /// the 3D undo history when going to the dimension switch or the desktop.
        /// </summary>
        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);

            // The selection is cleared on every exit, including exits into a save or another 3D
            // state.
            TSingleton<SelectionManager>.Instance().Clear();

            // UI and lights are left in place for ThreeDState and SaveState, which matches Enter
            // skipping the rebuild when it comes back from these.
            if ((NextState is ThreeDState) == false && (NextState is SaveState) == false)
            {
                Exit3D(NextState);
                TSingleton<UIController>.Instance().GetView<Edit3D.Edit3DView>().ExitLights();
            }

            // Clearing the AMT_3D actions here keeps undo steps made in this session from being
            // replayed after leaving for these two states; the edit view callback refreshes the
            // buttons.
            if ((NextState is DimensionSwitchState) || (NextState is DeskTopState))
            {
                ActionManager.Get(MinoLix.ActionType.AMT_3D).Clear(TSingleton<UIController>.Instance().GetView<Edit3D.Edit3DView>().UpdateUndoRedo);
            }
        }

        /// <summary>
        /// Per-frame update order: spawned objects, the axis gizmo, the current operation, shadows
        /// and then the drag-assist axes.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            TSingleton<SpawnManager>.Instance().Tick(deltaTime);
            TSingleton<Axis3D>.Instance().Tick(deltaTime);
            OperateMgr.Tick(deltaTime);
            TSingleton<ShadowManager>.Instance().Tick();
            TSingleton<MoveObjAxisManager>.Instance().Tick();
        }

        /// <summary>
        /// Closes the panel belonging to the current flag before recording the new one; it does not
        /// open the new panel, which is left to the caller.
        /// </summary>
        public void RightMenuSwitch(View3DFlag vFlag)
        {
            // Asking for the flag that is already set does nothing, so the open panel is not
            // closed and reopened.
            if (m_CanvasViewFlag == vFlag) return;
            if (m_CanvasViewFlag == View3DFlag.GoodsContextMenuView)
            {
                (TSingleton<UIController>.Instance().GetModel<GoodsContextMenuView>() as GoodsContextMenuModel).ClearSelected();
                TSingleton<UIHelper>.Instance().ShowGoodsContextMenu(false);
            }
            else if (m_CanvasViewFlag == View3DFlag.GroupContextMenuView)
            {
                TSingleton<UIHelper>.Instance().ShowGroupContextMenu(false);
            }
            else if (m_CanvasViewFlag == View3DFlag.WindoorListView)
            {
                TSingleton<UIHelper>.Instance().ShowWindoorList(false);
            }
            // Any flag not listed above, such as None, closes nothing and is simply stored.
            m_CanvasViewFlag = vFlag;
        }

        /// <summary>
        /// Handles held keys in priority order; the first handler that takes the key ends the
        /// search.
        /// </summary>
        public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
        {
            if (OperateMgr.OnKeyHold(key, eKeyStat))
            {
                return true;
            }
            // Ctrl together with Shift is checked before Shift alone, so the combined flag is set
            // and the single Shift flag is left as it was.
            if (eKeyStat == PressedKey.LCtrl_LShift || eKeyStat == PressedKey.LCtrl_RShift)
            {
                this.m_IsPressCtrlAndShift = true;
                return true;
            }
            // Holding Shift returns before ArrowMove3D is reached, so arrow movement does not run
            // while Shift is the held key.
            if (key == KeyCode.RightShift || key == KeyCode.LeftShift)
            {
                this.m_IsPressShift = true;
                return true;
            }
            // Arrow movement happens only after OnKeyDown has raised the arrow counter and a
            // movable object is selected.
            if (ArrowMove3D(key))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Starts selection, move or Shift-copy of the object under the cursor.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            // Set before the operation manager is asked, so the flag is correct even if the
            // current operation takes the press.
            m_bLDown = true;
            if (OperateMgr.OnLButtonDown(pos))
            {
                return true;
            }

            // Continues only when the left button alone is pressed; any other button combination
            // returns false without touching the selection flags.
            if (TSingleton<InputController>.Instance().GetMouseKeyState() != PressedKey.LButton)
            {
                return false;
            }

            m_bMultiSelected = false;
            m_bObjGroupSelected = false;

            // A press on the axis gizmo is handled there and does not change the selection.
            if (TSingleton<Axis3D>.Instance().OnLButtonDown(pos))
            {
                return true;
            }

            Ray ray = TSingleton<CameraManager>.Instance().GetCamera().ScreenPointToRay(pos);
            // Both the raycast and the selection call must succeed; a press on empty space or on
            // something that cannot be selected does nothing more here.
            if (HitCheck.HSRaycast(ray, out HitResult vOut, HitCheck.DefaultCheckedLayers) && TSingleton<SelectionManager>.Instance().Select(vOut.HitObject3D))
            {
                // Multi-selection and group items are recorded in the flags so OnLButtonUp does
                // not clear the selection; a group item also swaps the goods menu for the group
                // menu.
                if (TSingleton<SelectionManager>.Instance().HasMultiSelected)
                {
                    TSingleton<UIHelper>.Instance().ShowGroupContextMenu(false);
                    m_bMultiSelected = true;
                }
                else if (ObjectGroupTemplate.IsObjectGroupItem(vOut.HitObject3D))
                {
                    TSingleton<UIHelper>.Instance().ShowGoodsContextMenu(false);
                    TSingleton<UIHelper>.Instance().ShowGroupContextMenu(true);
                    m_bObjGroupSelected = true;
                }

                // Shift plus a click on a single ordinary object records a copy action at once,
                // then a coroutine waits for the copy to load before selecting it and starting the
                // move.
                if (m_IsPressShift && m_bMultiSelected == false && m_bObjGroupSelected == false)
                {
                    var am = ActionManager.Get(MinoLix.ActionType.AMT_3D);
                    Spawn3DCopyAction copyAction = am.Begin<Spawn3DCopyAction>(vOut.HitObject3D);
                    am.End((TSingleton<UIController>.Instance().StateMainView as Edit3D.Edit3DView).UpdateUndoRedo);
                    TSingletonComponent<SystemManager>.Instance().StartCoroutine(CopyInstanceLoad(copyAction, ray, vOut.HitInfo.point));
                }
                else
                {
                    // Without Shift, a movable selected object goes straight into the 3D move
                    // mode, starting from the cursor ray and the hit point.
                    MovableObject movableObj = TSingleton<SelectionManager>.Instance().Selected0 as MovableObject;
                    if (movableObj != null)
                    {
                        OperateMgr.Goto(new MovableObjMode3D(movableObj, ray, vOut.HitInfo.point, TSingleton<UIController>.Instance().GetView<Edit3D.Edit3DView>().UpdateUndoRedo));
                    }
                }
            }

            // Returns false even when a move or copy was started above.
            return false;
        }

        /// <summary>
        /// Mouse movement goes only to the current operation and then the axis gizmo; this state
        /// adds nothing of its own.
        /// </summary>
        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if (OperateMgr.OnMouseMove(pos, ePressedKey))
            {
                return true;
            }

            if (TSingleton<Axis3D>.Instance().OnMouseMove(pos, ePressedKey))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Ends the current operation or gizmo drag and decides whether the selection survives the
        /// release.
        /// </summary>
        public override bool OnLButtonUp(Vector3 pos)
        {
            m_bLDown = false;
            if (OperateMgr.OnLButtonUp(pos))
            {
                // When the operation takes the release, the operation mode is reset to none,
                // ending the move started on press.
                OperateMgr.Goto(null);
                return true;
            }
            if (TSingleton<Axis3D>.Instance().OnLButtonUp(pos))
            {
                return true;
            }
            //特殊物品：吊顶家具
            if (TSingleton<SelectionManager>.Instance().HasSingleSelected && TSingleton<SelectionManager>.Instance().Selected0 is DropCeilingFurniture)
            {
                // For drop-ceiling furniture, releasing over the same object opens its side menu;
                // releasing anywhere else clears the selection.
                Ray ray = TSingleton<CameraManager>.Instance().GetCamera().ScreenPointToRay(pos);
                if (HitCheck.HSRaycast(ray, out HitResult vOut, HitCheck.DefaultCheckedLayers) && vOut.HitObject3D == TSingleton<SelectionManager>.Instance().Selected0)
                {
                    ShowRightMenu(vOut.HitObject3D);
                }
                else
                {
                    TSingleton<SelectionManager>.Instance().Clear();
                }
                
            }
            else if (TSingleton<MoveObjAxisManager>.Instance().IsReleaseDragAssistAxis())
            {
                // Releasing the drag-assist axis keeps the selection as it is.
                return true;
            }
            else if (m_bMultiSelected == false && m_bObjGroupSelected == false)
            {
                // A plain click that was not a multi or group selection clears the selection, and
                // the flags are reset for the next press.
                TSingleton<SelectionManager>.Instance().Clear();
                m_bMultiSelected = false;
                m_bObjGroupSelected = false;
            }

            return true;
        }

        /// <summary>
        /// Records where the right button went down and what it hit, for comparison in OnRButtonUp.
        /// </summary>
        public override bool OnRButtonDown(Vector3 pos)
        {
            if (OperateMgr.OnRButtonDown(pos))
            {
                return true;
            }
            if (TSingleton<InputController>.Instance().GetMouseKeyState() != PressedKey.RButton)
            {
                return false;
            }
            // Stored only after the operation manager declined the press and the right button
            // alone is down.
            m_vRightPos = pos;
            Ray ray = TSingleton<CameraManager>.Instance().GetCamera().ScreenPointToRay(pos);

            // The hit result is written even when nothing is hit; true is returned only for a real
            // hit.
            if (HitCheck.HSRaycast(ray, out m_RDownHit, HitCheck.DefaultCheckedLayers))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Chooses which context menu opens on right release, based on what is under the cursor and
        /// what was hit on press, and always returns true.
        /// </summary>
        public override bool OnRButtonUp(Vector3 pos)
        {
            if (OperateMgr.OnRButtonUp(pos))
            {
                // If the current operation took the release, the mode is reset to none and no menu
                // is shown.
                OperateMgr.Goto(null);
                return true;
            }
            Ray ray = TSingleton<CameraManager>.Instance().GetCamera().ScreenPointToRay(pos);
            // A release that hits nothing clears the selection in the outer else branch.
            if (HitCheck.HSRaycast(ray, out m_RUpHit, HitCheck.DefaultCheckedLayers))
            {
                if (m_RUpHit.HitObject3D != null)
                {
                    if ((m_RUpHit.HitObject3D is Furniture))
                    {
                        // Furniture hit on its blue-box layer gets the material-update menu, and
                        // for a group item the menu data is the object it is attached to instead
                        // of the item itself.
                        if (m_RUpHit.HitInfo.collider.gameObject.layer == LayerMask.NameToLayer("FurnitureBlueBox"))
                        {
                            TSingleton<SelectionManager>.Instance().Select(m_RUpHit.HitObject3D);
                            RightMenu.RightMenuParamter para = new RightMenu.RightMenuParamter();

                            // Example: right-clicking the blue box of a chair inside a group
                            // selects the chair but passes its attached owner to the menu.
                            Spawn3D sp = ObjectGroupTemplate.IsObjectGroupItem(m_RUpHit.HitObject3D) ? m_RUpHit.HitObject3D.GetAttached() : m_RUpHit.HitObject3D;
                            para.userData = sp;
                            TSingleton<Game.RightMenu.RightMenuImplement>.Instance().ShowMenu(RightMenu.ERightContentType.FurnitureBlueBox3D, para, "更新材质");
                        }
                        else if (ObjectGroupTemplate.IsObjectGroupItem(m_RUpHit.HitObject3D))
                        {
                            // Group items open the group menu with the attached owner as data;
                            // unlike the next cases, press and release need not land on the same
                            // object.
                            RightMenu.RightMenuParamter para = new RightMenu.RightMenuParamter();
                            TSingleton<SelectionManager>.Instance().Select(m_RUpHit.HitObject3D);
                            Spawn3D sp = m_RUpHit.HitObject3D.GetAttached();
                            para.userData = sp;
                            TSingleton<Game.RightMenu.RightMenuImplement>.Instance().ShowMenu(RightMenu.ERightContentType.ObjectGroup, para, "打组菜单");
                        }
                        else if (TSingleton<SelectionManager>.Instance().HasMultiSelected)
                        {
                            // With several objects selected, the multi menu receives the whole
                            // selection list.
                            RightMenu.RightMenuParamter Para = new RightMenu.RightMenuParamter();
                            Para.userData = TSingleton<SelectionManager>.Instance().Selected;
                            TSingleton<Game.RightMenu.RightMenuImplement>.Instance().ShowMenu(RightMenu.ERightContentType.MultiMenu, Para, "多选菜单");
                        }
                        else if (m_RDownHit.HitObject3D == m_RUpHit.HitObject3D)
                        {
                            // Selects only when the object is not already the single selection, so
                            // an existing single selection is not selected again.
                            if (!(TSingleton<SelectionManager>.Instance().HasSingleSelected && TSingleton<SelectionManager>.Instance().Selected0 == m_RUpHit.HitObject3D))
                            {
                                TSingleton<SelectionManager>.Instance().Select(m_RUpHit.HitObject3D);
                            }
                            RightMenu.RightMenuParamter paramter = new RightMenu.RightMenuParamter();
                            paramter.userData = m_RUpHit.HitObject3D;
                            TSingleton<Game.RightMenu.RightMenuImplement>.Instance().ShowMenu(RightMenu.ERightContentType.Object3D, paramter, "家具");
                        }
                        else
                        {
                            TSingleton<SelectionManager>.Instance().Clear();
                        }
                    }
                    else if ((m_RUpHit.HitObject3D is WinDoor.WinDoorBase))
                    {
                        // Doors and windows open their menu only when press and release hit the
                        // same one; otherwise the selection is cleared.
                        if (m_RDownHit.HitObject3D == m_RUpHit.HitObject3D)
                        {
                            TSingleton<SelectionManager>.Instance().Select(m_RUpHit.HitObject3D);
                            RightMenu.RightMenuParamter Para = new RightMenu.RightMenuParamter();
                            Para.userData = m_RUpHit.HitObject3D;
                            TSingleton<Game.RightMenu.RightMenuImplement>.Instance().ShowMenu(RightMenu.ERightContentType.WinDoor3D, Para, "门窗");
                        }
                        else
                        {
                            TSingleton<SelectionManager>.Instance().Clear();
                        }
                    }
                    else
                    {
                        TSingleton<SelectionManager>.Instance().Clear();
                    }
                }
                else if (m_RUpHit.HitPolygon != null)
                {
                    RightMenu.RightMenuParamter Para = new RightMenu.RightMenuParamter();


                    // A hit floor polygon whose material is still the loading material opens the
                    // material-update menu; any other polygon clears the selection.
                    if (m_RUpHit.HitPolygon.EmMaterial.material == EmMaterial.LOADING_MATERIAL)
                    {
                        Para.userData = m_RUpHit.HitPolygon;
                        TSingleton<Game.RightMenu.RightMenuImplement>.Instance().ShowMenu(RightMenu.ERightContentType.FloorBlueBox3D, Para, "更新材质");
                    }
                    else
                    {
                        TSingleton<SelectionManager>.Instance().Clear();
                    }
                }
            }
            else
            {
                TSingleton<SelectionManager>.Instance().Clear();
            }
            return true;
        }

        /// <summary>
        /// Middle press just records the position after the operation manager and the button check.
        /// </summary>
        public override bool OnMButtonDown(Vector3 pos)
        {
            if (OperateMgr.OnMButtonDown(pos))
            {
                return true;
            }
            if (TSingleton<InputController>.Instance().GetMouseKeyState() != PressedKey.MButton)
            {
                return false;
            }
            // Stored for later middle-button handling; returns true only when the middle button
            // alone is down.
            m_vMidPos = pos;
            return true;
        }
        /// <summary>
        /// Returns true whether or not the current operation took the release; only when it did is
        /// the mode reset to none.
        /// </summary>
        public override bool OnMButtonUp(Vector3 pos)
        {
            if (OperateMgr.OnMButtonUp(pos))
            {
                OperateMgr.Goto(null);
                return true;
            }
            return true;
        }

        /// <summary>
        /// Handles key presses after the current operation and the axis gizmo decline them.
        /// </summary>
        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            if (OperateMgr.OnKeyDown(key, eKeyStat))
            {
                return true;
            }

            if (TSingleton<Axis3D>.Instance().OnKeyDown(key, eKeyStat))
            {
                return true;
            }

            switch (key)
            {
                case KeyCode.G:
                    // Ctrl+Shift+G unpacks the selected object if it is a group; Ctrl+G groups the
                    // current multi-selection.
                    if (m_IsPressCtrlAndShift)
                    {
                        if (TSingleton<SelectionManager>.Instance().Selected0 is ObjectGroup group)
                        {
                            TSingleton<GroupActionMgr>.Instance().UnPack(group);
                        }
                    }
                    else if (eKeyStat == PressedKey.LCtrl || eKeyStat == PressedKey.RCtrl)
                    {
                        if (TSingleton<SelectionManager>.Instance().HasMultiSelected)
                        {
                            TSingleton<GroupActionMgr>.Instance().Group(TSingleton<SelectionManager>.Instance().Selected);
                        }
                    }
                    // G is always reported as handled, even when no group or multi-selection was
                    // there to act on.
                    return true;
                case KeyCode.UpArrow:
                case KeyCode.DownArrow:
                case KeyCode.LeftArrow:
                case KeyCode.RightArrow:
                    // ArrowMoveBegin always returns true, so each arrow press raises the counter
                    // and is taken here.
                    if (ArrowMoveBegin())
                    {
                        return true;
                    }
                    break;
                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// Handles key releases: modifier flags, ending Ctrl-started operations, and deleting the
        /// selection.
        /// </summary>
        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            // Both flags are cleared on every key release, not only on Shift or Ctrl.
            m_IsPressCtrlAndShift = false;
            m_IsPressShift = false;

            if (OperateMgr.OnKeyUp(key, eKeyStat))
            {
                // When the operation takes a Ctrl release, the mode is reset only if the left
                // button is up; during a drag the operation carries on.
                if (key == KeyCode.RightControl || key == KeyCode.LeftControl)
                {
                    if (m_bLDown == false)
                    {
                        OperateMgr.Goto(null);
                    }
                }
                return true;
            }

            if (TSingleton<Axis3D>.Instance().OnKeyUp(key, eKeyStat))
            {
                return true;
            }

            if (key == KeyCode.Delete)
            {
                Spawn3D selected = TSingleton<SelectionManager>.Instance().Selected0;
                ActionBase action = null;
                // A selected group that is not a template is deleted as a group through a one-item
                // list; anything else, templates included, goes through the delete action for the
                // whole selection.
                if (selected is ObjectGroup && (selected is ObjectGroupTemplate) == false)
                {
                    ActionManager AM = ActionManager.Get(MinoLix.ActionType.AMT_3D);
                    List<ObjectGroup> deleteList = new List<ObjectGroup>(); deleteList.Add(selected as ObjectGroup);
                    action = AM.Begin<ObjGroupDeleteAction>(deleteList);
                }
                else
                {
                    action = ActionManager.Get(MinoLix.ActionType.AMT_3D).Begin<Spawn3DDeleteAction>(TSingleton<SelectionManager>.Instance().Selected);
                }
       
                // The action begun above is ended either way; only a successful execute passes the
                // edit view's undo/redo refresh and returns true.
                if(action.Execute())
                {
                    ActionManager.Get(MinoLix.ActionType.AMT_3D).End(false, (TSingleton<UIController>.Instance().StateMainView as Edit3D.Edit3DView).UpdateUndoRedo);
                    return true;
                }
                else
                {
                    // A failed delete ends the action with true and no refresh, and the key falls
                    // through to return false.
                    ActionManager.Get(MinoLix.ActionType.AMT_3D).End(true, null);
                }
            }
            return false;
        }

        /// <summary>
        /// Turns sun shadows off; nothing happens if the house has no sun object.
        /// </summary>
        protected virtual void CloseLightShadow()
        {
            GameObject go = TSingleton<House>.Instance().UnrealSun.GetSun();
            if (go != null)
            {
                Light light = go.GetComponent<Light>();
                light.shadows = LightShadows.None;
            }
        }
        /// <summary>
        /// Turns sun shadows back on as soft shadows, again only when a sun object exists.
        /// </summary>
        protected virtual void RecoverLightShadow()
        {
            GameObject go = TSingleton<House>.Instance().UnrealSun.GetSun();
            if (go != null)
            {
                Light light = go.GetComponent<Light>();
                light.shadows = LightShadows.Soft;
            }
        }

        /// <summary>
        /// Console command that sets the static rotate angle.
        /// </summary>
        [Console]
        static void rspeed(float fAngles)
        {
            // Values within 0.001 of zero reset the angle to 10: rspeed(0) gives 10, rspeed(15)
            // gives 15, rspeed(-5) gives -5.
            if (fAngles >= -0.001f && fAngles <= 0.001f)
            {
                s_fRotateAngle = 10;
            }
            else
            {
                s_fRotateAngle = fAngles;
            }
        }

        public override bool OnMouseScroll(float delta)
        {
            if (OperateMgr.OnMouseScroll(delta))
            {
                return true;
            }
            return false;
        }

        public override void OnRender()
        {
            base.OnRender();
            TSingleton<Axis3D>.Instance().OnRender();
            OperateMgr.OnRender();
        }

        /// <summary>
        /// Hides the 3D editing views and web views; static so it can be called without a
        /// ThreeDState instance.
        /// </summary>
        public static void Exit3D(BaseState NextState)
        {
            TSingleton<UIHelper>.Instance().ShowEdit3D(false);
            TSingleton<UIHelper>.Instance().ShowEdit3DSeting(false);
            // The 3D side panel control stays visible when going to the render state and is hidden
            // for every other next state.
            if ((NextState is RenderState) == false)
            {
                TSingleton<UIHelper>.Instance().Show3DSidePanelCtrlView(false);
            }
            TSingleton<UIHelper>.Instance().ShowUserCenterWebView(false);
            TSingleton<UIHelper>.Instance().ShowPanoramaListWebView(false);
            TSingleton<UIHelper>.Instance().ShowHouseQuotationWebView(false);
        }

        /// <summary>
        /// Called with a newly copied object: selects it, shows the move gizmo on it and, if a side
        /// panel was open, opens the matching one for the copy.
        /// </summary>
        public void AfterCopyObj(Spawn3D obj3D)
        {
            TSingleton<SelectionManager>.Instance().Select(obj3D);
            TSingleton<Axis3D>.Instance().ShowAxis(obj3D, Axis3D.EAxisType.AT_Move);

            if (m_CanvasViewFlag != View3DFlag.None)
            {
                ShowRightMenu(obj3D);
            }
        }

        /// <summary>
        /// Opens the side panel that fits the object type and records it through RightMenuSwitch;
        /// objects that are neither furniture nor door/window are ignored.
        /// </summary>
        public virtual void ShowRightMenu(Spawn3D obj)
        {
            // Ordinary furniture gets the goods menu with its earlier selection cleared first.
            if (obj is Furniture)
            {
                if (!ObjectGroupTemplate.IsObjectGroupItem(obj))
                {
                    Furniture furniture = obj as Furniture;
                    RightMenuSwitch(View3DFlag.GoodsContextMenuView);
                    GoodsContextMenuModel model = TSingleton<UIController>.Instance().GetModel<GoodsContextMenuView, GoodsContextMenuModel>();
                    if (model != null)
                    {
                        model.ClearSelected();
                    }
                    // This runs only for furniture that is not a group item, so the goods menu
                    // is shown from this path.
                    if (!ObjectGroupTemplate.IsObjectGroupItem(furniture))
                    {
                        TSingleton<UIHelper>.Instance().ShowGoodsContextMenu(true, furniture);
                    }
                }
                else
                {
                    // Group items only record the group flag, which closes any other panel; the
                    // group menu itself is opened in OnLButtonDown.
                    RightMenuSwitch(View3DFlag.GroupContextMenuView);
                }
                   
            }
            else if (obj is WinDoor.WinDoorBase)
            {
                (TSingleton<UIController>.Instance().GetModel<WebPage.WindoorWebView, Edit3D.WindoorListModel>()).SelectObj = obj;
                // The door/window list model is given the object before the flag switch and before
                // the list is shown.
                RightMenuSwitch(View3DFlag.WindoorListView);
                TSingleton<UIHelper>.Instance().ShowWindoorList(true, obj);
            }
        }

        /// <summary>
        /// Console command that logs triangle, vertex, material and light counts for the whole
        /// scene and can swap shaders on actor meshes.
        /// </summary>
        [Console]
        public static void TriCount(int nChangeMat = 0)
        {
            MeshFilter[] findAllMesh = UnityEngine.Object.FindObjectsOfType<MeshFilter>();
            long cTriangles = 0;
            long cVertexs = 0;

            foreach (MeshFilter filter in findAllMesh)
            {
                if (filter.sharedMesh != null)
                {
                    // triangles holds three indices per triangle, so the index total is divided by
                    // 3 when logged: meshes with 36 and 6 indices give 42 / 3 = 14 triangles.
                    cTriangles += filter.sharedMesh.triangles.Length;
                    cVertexs += filter.sharedMesh.vertexCount;
                }
            }

            MeshRenderer[] findAllMeshRenderer = UnityEngine.Object.FindObjectsOfType<MeshRenderer>();
            List<Material> materialList = new List<Material>();
            foreach (MeshRenderer meshRenderer in findAllMeshRenderer)
            {
                Material[] materials = meshRenderer.materials;
                foreach (Material mat in materials)
                {
                    StaticFuncs.ListAddUnique(ref materialList, mat);
                }

                // Shader swapping applies only to renderers under a MonoActor: 1 sets
                // "Custom/TextureColor", 2 sets "Standard", and any other value leaves materials
                // alone.
                if (meshRenderer.gameObject.GetComponentInParent<MonoActor>() != null)
                {
                    if (nChangeMat == 1)
                    {
                        Material[] mks = meshRenderer.materials;
                        foreach (Material mk in mks)
                        {
                            mk.shader = Shader.Find("Custom/TextureColor");
                        }
                        meshRenderer.materials = mks;
                    }
                    else if (nChangeMat == 2)
                    {
                        Material[] mks = meshRenderer.materials;
                        foreach (Material mk in mks)
                        {
                            mk.shader = Shader.Find("Standard");
                        }
                        meshRenderer.materials = mks;
                    }
                }
            }

            Light[] allLight = UnityEngine.Object.FindObjectsOfType<Light>();

            // The material count uses the unique list built above, so a material shared by several
            // renderers is counted once.
            TSingleton<UIHelper>.Instance().LogMessage(("Total triangle count: " + cTriangles / 3));
            TSingleton<UIHelper>.Instance().LogMessage(("Total vertex cont: " + cVertexs));
            TSingleton<UIHelper>.Instance().LogMessage(("Total material count: " + materialList.Count));
            TSingleton<UIHelper>.Instance().LogMessage(("Light count: " + allLight.Length));
        }

        /// <summary>
        /// Console command that sets shadow casting and receiving on the first MeshRenderer under
        /// each MonoActor.
        /// </summary>
        [Console]
        public static void ShadowTest(int nType, int nReceiveShadow)
        {
            foreach (MonoActor ma in UnityEngine.Object.FindObjectsOfType<MonoActor>())
            {
                MeshRenderer mr = ma.gameObject.GetComponentInChildren<MeshRenderer>();
                if (mr != null)
                {
                    // nType is cast straight to Unity's ShadowCastingMode, and shadows are
                    // received only when nReceiveShadow is 1.
                    mr.shadowCastingMode = (UnityEngine.Rendering.ShadowCastingMode)nType;
                    mr.receiveShadows = nReceiveShadow == 1 ? true : false;
                }
            }
        }

        /// <summary>
        /// Console command that writes the name, guid and place type of each selected object to a
        /// text file the user picks.
        /// </summary>
        [Console]
        public static void GetSelectedInfo()
        {
            List<Spawn3D> selected = TSingleton<SelectionManager>.Instance().Selected;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < selected.Count; i++)
            {
                var spawnInfo = selected[i].GetSpawnInfo();
                var resource = spawnInfo.GetUserData() as MinoLix.DatabaseTableObj.Resource; ;
                // Objects whose spawn user data is not a Resource are skipped and leave no line in
                // the file.
                if (resource != null)
                {
                    string guid = resource.Guid;
                    string name = resource.Name;
                    string placeType = spawnInfo.GetPlaceType().ToString();
                    sb.AppendLine("Name : " + name + "\t Guid : " + guid + " \t PlaceType : " + placeType);
                }
            }

            string path = null;
            // A dialog result of 0 returns before anything is written.
            if (StaticFuncs.DisplaySaveDialog(PcWindowsSetting.ParentHandle, "保存为", "", "", "txt", "txt文件|*.txt", ref path) == 0)
            {
                return;
            }
            if (!string.IsNullOrEmpty(path))
            {
                // Any existing file at the path is deleted before the new text is written.
                MinoLix.Core.IO.FileHelper.DeleteFile(path);
                File.WriteAllText(path, sb.ToString());
            }
        }

        /// <summary>
        /// Raises the arrow counter on each arrow key press; always returns true.
        /// </summary>
        bool ArrowMoveBegin()
        {
            m_nArrowCmd++;
            return true;
        }

        /// <summary>
        /// Lowers the arrow counter and clamps it at zero so extra releases cannot make it
        /// negative.
        /// </summary>
        bool ArrowMoveEnd()
        {
            m_nArrowCmd--;
            if (m_nArrowCmd < 0)
            {
                m_nArrowCmd = 0;
            }
            return true;
        }
        /// <summary>
        /// Arrow movement needs a raised counter and a movable first selected object, which is
        /// stored in m_arrowMoveObj for the caller.
        /// </summary>
        protected bool ValidArrowMove()
        {
            if (m_nArrowCmd == 0 || TSingleton<SelectionManager>.Instance().NoneObjectSelected)
            {
                return false;
            }
            MovableObject movableObj = TSingleton<SelectionManager>.Instance().Selected0 as MovableObject;
            if (movableObj == null)
            {
                return false;
            }
            m_arrowMoveObj = movableObj;
            return true;
        }
        /// <summary>
        /// Moves the selected floor-placed object across the floor relative to the camera while an
        /// arrow key is held.
        /// </summary>
        bool ArrowMove3D(KeyCode key)
        {
            if (!ValidArrowMove())
            {
                return false;
            }
            // Only objects placed on the floor move with the arrows; wall or ceiling objects
            // return false.
            if (m_arrowMoveObj.GetSpawnInfo().GetPlaceType() != PlaceType.Floor)
            {
                return false;
            }

            Vector3 normalized = default;
            // Directions come from the camera's right vector flattened onto the floor, so movement
            // follows the view.
            var carTran = TSingleton<CameraManager>.Instance().Current.GetCamera().transform;
            Vector3 carRight = carTran.right;


            switch (key)
            {
                case KeyCode.UpArrow:
                    {
                        // Up and Down use the flattened right vector turned a quarter turn in the
                        // floor plane, with Down the negative.
                        normalized = FloorPlaceNormalizedForword(FloorPlaceNormalizedRight(carRight)); ;
                    }
                    break;
                case KeyCode.RightArrow:
                    {
                        normalized = FloorPlaceNormalizedRight(carRight);
                    }
                    break;
                case KeyCode.LeftArrow:
                    {
                        normalized = -FloorPlaceNormalizedRight(carRight);
                    }
                    break;
                case KeyCode.DownArrow:
                    {
                        normalized = -FloorPlaceNormalizedForword(FloorPlaceNormalizedRight(carRight)); ;
                    }
                    break;
                default:
                    return false;
            }


            // Moves 0.5 units per second scaled by the frame time: at 0.02 s per frame that is
            // 0.01 units along the chosen direction.
            Vector3 new_p = m_arrowMoveObj.GetPosition() + 0.5f * normalized * Time.deltaTime;
            ActionManager.Get(MinoLix.ActionType.AMT_3D).Begin<Spawn3DMoveAction>(m_arrowMoveObj);
            m_arrowMoveObj.SetPosition(new_p);
            // Begins and ends an undo step for every frame of movement and refreshes the undo/redo
            // buttons through the 3D edit view.
            ActionManager.Get(MinoLix.ActionType.AMT_3D).End(TSingleton<UIController>.Instance().GetView<Edit3D.Edit3DView>().UpdateUndoRedo);
            return true;
        }
        /// <summary>
        /// Base hook for arrow movement that does nothing and returns false; derived states can
        /// override it.
        /// </summary>
        protected virtual bool ArrowMove(KeyCode key)
        {
            return false;
        }

        /// <summary>
        /// Waits for the copy action's instancing coroutine to finish before selecting the copy,
        /// since the copy is not ready until then.
        /// </summary>
        IEnumerator CopyInstanceLoad(Spawn3DCopyAction action, Ray ray, Vector3 point)
        {
            // Selection and move mode use the ray and hit point of the original press, so the copy
            // starts moving from where the user clicked.
            yield return action.InstanceCorutine();
            TSingleton<SelectionManager>.Instance().Select(action.Copied);
            if (TSingleton<SelectionManager>.Instance().Selected0 is MovableObject createdMovable)
            {
                OperateMgr.Goto(new MovableObjMode3D(createdMovable, ray, point, TSingleton<UIController>.Instance().GetView<Edit3D.Edit3DView>().UpdateUndoRedo));
            }
        }

        /// <summary>
        /// Drops the vertical part of the camera right vector and normalizes it: (0.8, 0.6, 0)
        /// becomes (0.8, 0, 0) and then (1, 0, 0).
        /// </summary>
        Vector3 FloorPlaceNormalizedRight(Vector3 carRight)
        {
            Vector3 dirRight = carRight;
            dirRight.y = 0;
            return dirRight.normalized;
        }
        /// <summary>
        /// Turns a flat right vector a quarter turn in the floor plane to get the forward
        /// direction.
        /// </summary>
        Vector3 FloorPlaceNormalizedForword(Vector3 norimalizeRight)
        {
            // (x, 0, z) becomes (-z, 0, x): a right vector of (1, 0, 0) gives forward (0, 0, 1),
            // and (0, 0, 1) gives (-1, 0, 0).
            return new Vector3(-norimalizeRight.z, 0, norimalizeRight.x);
        }
        #endregion
    }
}
