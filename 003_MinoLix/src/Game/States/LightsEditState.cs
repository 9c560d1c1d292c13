/*
 * Holds the input, rendering and lifecycle handling shared by the light-editing states; the
 * overlook and roam states derive from it and add camera control. Mouse and key events go first to
 * the Axis3D gizmo, then to raycast selection of EmLight objects, which feeds SelectionManager,
 * LightsEditOperation and the move gizmo; right clicks open context menus. A left press on a
 * single light begins a Spawn3DMoveAction on the Light2D action manager and the next left release
 * ends it, and Ctrl+Z/Ctrl+Y undo and redo on that same history. Enter and Exit treat a move
 * between light-edit states, directly or through a SaveState, as staying in the mode, and skip the
 * full setup and teardown then. Protected fields carry button and drag state to subclasses.
 */
using MinoLix.HSAction;
namespace MinoLix.Game.States
{
    using UnityEngine;
    using HSAction;
    using MinoLix.Core;
    using MinoLix.Game.State;
    using MinoLix.UIMgr;
    using MinoLix.LightsEdit;
    using MinoLix.Game.RightMenu;
    using MinoLix.Tool;
    using MinoLix.Game.Main;
    using MinoLix.Main;
    using MinoLix.CameraMgr;
    using MinoLix.Edit3D;
    using MinoLix.Game.HouseManager;

    public class LightsEditState : BaseState
    {
        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);
            // The waiting view is pushed here and popped near the end, so the setup in between
            // runs behind it. The push and the pop must stay paired.
            WaitingViewMgr.Instance().PushWaitingStack();
            UIHelper.Instance().ShowMainBarBackground(false);
            UIHelper.Instance().ShowLightsEdit(true);
            UIController.Instance().GetView<MiniMapView>().SetStateBtnSprite();
            // Gizmo edits refresh the view's undo/redo buttons through this callback.
            Axis3D.Instance().UpdateUndoRedo = UIController.Instance().GetView<LightsEditView>().UpdateRedoUndo;
            var s = PreState as SaveState;
            // The full reload runs only when arriving from outside the mode: not from another
            // light-edit state, nor from a SaveState whose own PreState was one. For example, Roam
            // → Save → Overlook skips it, while a non-light state → Save → Overlook runs it.
            if (!(PreState is LightsEditState))
            {
                if (s == null || !(s.PreState is LightsEditState))
                {
                    MainGameLoop.Get().UpdateMapTexture();
                    // The house is rebuilt only when it is flagged for recreation.
                    if (House.Instance().IsWillRecreate())
                    {
                        House.Instance().Create();
                    }
                    // When arriving through a save, the state before the save is recorded, so the
                    // view stores the state the user came from rather than the SaveState.
                    if (s != null)
                    {
                        UIController.Instance().GetView<LightsEditView>().SetPreState(s.PreState);
                    }
                    else
                    {
                        UIController.Instance().GetView<LightsEditView>().SetPreState(PreState);
                    }
                }
            }

            if (House.Instance().UnrealSun.IsLightOn)
            {
                House.Instance().UnrealSun.GetSun().SetActive(true);
            }
            WaitingViewMgr.Instance().PopWaitingStack();
            (UserData as StateCallBackFunc)?.Invoke();
        }

        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);
            // Teardown runs only when leaving the mode, so switching among light-edit states keeps
            // the selection, gizmo and UI. A SaveState is not a light-edit state, so entering one
            // runs this teardown.
            if (!(NextState is LightsEditState))
            {
                UIHelper.Instance().ShowLightsEdit(false);
                // Clearing GlobalShowLight also stops OnRender from drawing the gizmo.
                SpawnManager.GlobalShowLight = false;
                Axis3D.Instance().HideAxis();
                LightsEditOperation.Instance().SelectLight(null);
                LightsEditOperation.Instance().SelectLightGroup(null);
                UIHelper.Instance().ShowSunLightEditPanelView(false);
                SelectionManager.Instance().Clear();
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            // The spawn manager, gizmo and shadows advance every frame in any light-edit state.
            // Both subclasses call base.Tick first.
            SpawnManager.Instance().Tick(deltaTime);
            Axis3D.Instance().Tick(deltaTime);
            ShadowManager.Instance().Tick();
        }

        public override void OnRender()
        {
            House.Instance().DrawLights();
            // The gizmo is drawn only while lights are shown, and both subclasses set that flag on
            // entry.
            if (SpawnManager.GlobalShowLight)
            {
                Axis3D.Instance().OnRender();
            }
            if (SelectionManager.Instance().HasSingleSelected)
            {
                var group = SelectionManager.Instance().Selected0 as ObjectGroup;
                var directionState = StateManager.Instance().GetCurState();
                // A single selected group gets its bounds drawn, except while the current state is
                // LightsEditTopViewState.
                if ((group != null) && !(directionState is LightsEditTopViewState))
                {
                    group.DrawBounds();
                }
            }
        }

        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            // The gizmo gets keys first, and when it consumes one nothing else here runs.
            if (Axis3D.Instance().OnKeyDown(key, eKeyStat))
            {
                return true;
            }
            if (eKeyStat == PressedKey.Ctrl)
            {
                switch (key)
                {
                    case KeyCode.Y:
                        {
                            // Redo and undo act on the Light2D history and pass the view's
                            // refresh, so the undo/redo buttons reflect the new position in it.
                            ActionManager.Get(ActionType.AMT_Light2D).Redo(UIController.Instance().GetView<LightsEditView>().UpdateRedoUndo);
                            break;
                        }
                    case KeyCode.Z:
                        {
                            ActionManager.Get(ActionType.AMT_Light2D).Undo(UIController.Instance().GetView<LightsEditView>().UpdateRedoUndo);
                            break;
                        }
                }
            }
            else if (eKeyStat == PressedKey.None)
            {
                switch (key)
                {
                    case KeyCode.Delete:
                        {
                            var group = SelectionManager.Instance().Selected0 as ObjectGroup;
                            // A real light group is deleted as a group. The temporary
                            // ObjectGroupTemplate used for multi-selection, and plain lights, go
                            // to OnDeleteLight with the whole selection.
                            bool isTemplate = SelectionManager.Instance().Selected0 is ObjectGroupTemplate;
                            if (!isTemplate && group != null)
                            {
                                LightsEditOperation.Instance().OnDeleteLightGroup(group);
                            }
                            else
                            {
                                var objs = SelectionManager.Instance().Selected;
                                LightsEditOperation.Instance().OnDeleteLight(objs);
                            }
                        }
                        break;
                }
            }
            // Returns false even after undo, redo or delete, so subclass handlers still run their
            // own key logic.
            return false;
        }
        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            if (Axis3D.Instance().OnKeyUp(key, eKeyStat))
            {
                return true;
            }
            return false;
        }
        public override bool OnLButtonDown(Vector3 pos)
        {
            m_bLeftButtonDown = true;
            if (Axis3D.Instance().OnLButtonDown(pos))
            {
                return true;
            }
            // The ray comes from Input.mousePosition, not from the pos argument, and is limited to
            // the default checked layers.
            if (HitCheck.HSRaycast(CameraManager.Instance().GetCamera().ScreenPointToRay(Input.mousePosition), out var result, HitCheck.OnlyDefaultCheckedLayer))
            {
                var light = result.HitObject3D as EmLight;
                // Lights in the fixed layer fall to the else branch below, which clears the
                // selection unless Ctrl is held, the same as clicking a non-light.
                if (light != null && !LightsEditOperation.Instance().IsInFixedLayer(light))
                {
                    if (SelectionManager.Instance().Select(result.HitObject3D))
                    {
                        if (SelectionManager.Instance().HasMultiSelected)
                        {
                            // With several items selected, a temporary group template wraps them
                            // so that one move gizmo drives all of them. MultiSelect is set and
                            // the single-light selection is cleared.
                            var pGroup = ObjectGroupTemplate.QuickInstance(SelectionManager.Instance().Selected);
                            Axis3D.Instance().ShowAxis(pGroup, Axis3D.EAxisType.AT_Move);

                            LightsEditOperation.Instance().MultiSelect = true;
                            LightsEditOperation.Instance().SelectLight(null);
                        }
                        else if (ObjectGroupTemplate.IsObjectGroupItem(light))
                        {
                            // A light that belongs to a group selects the whole group and puts the
                            // move gizmo on it.
                            var pGroup = light.GetAttached() as ObjectGroup;
                            Axis3D.Instance().ShowAxis(pGroup, Axis3D.EAxisType.AT_Move);
                            LightsEditOperation.Instance().SelectLightGroup(pGroup);
                        }
                        else
                        {
                            //选中单个物品
                            if (!SelectionManager.Instance().NoneObjectSelected)
                            {
                                Axis3D.Instance().ShowAxis(light, Axis3D.EAxisType.AT_Move);
                                // Only this single-light path begins a move action, and
                                // OnLButtonUp ends it.
                                OnMoveDown(SelectionManager.Instance().Selected);
                                LightsEditOperation.Instance().SelectLight(SelectionManager.Instance().Selected[0] as EmLight);
                            }
                        }
                    }
                }
                else
                {
                    // Holding Ctrl preserves the current selection. Otherwise the light, the group
                    // and the selection are all cleared, and any multi-select template is
                    // unpacked.
                    if (InputController.Instance().GetKeyState() != PressedKey.Ctrl)
                    {
                        LightsEditOperation.Instance().SelectLight(null);
                        LightsEditOperation.Instance().SelectLightGroup(null);
                        SelectionManager.Instance().Clear();
                        ObjectGroupTemplate.Instance.Unpack();
                    }
                }
            }
            else
            {
                // The same clearing happens when the ray hits nothing at all.
                if (InputController.Instance().GetKeyState() != PressedKey.Ctrl)
                {
                    LightsEditOperation.Instance().SelectLight(null);
                    LightsEditOperation.Instance().SelectLightGroup(null);
                    SelectionManager.Instance().Clear();
                    ObjectGroupTemplate.Instance.Unpack();
                }
            }
            return false;
        }
        public override bool OnLButtonUp(Vector3 pos)
        {
            m_bLeftButtonDown = false;
            // Ends the move action before the gizmo handles the release, and refreshes the
            // undo/redo buttons.
            OnMoveUp(SelectionManager.Instance().Selected);
            if (Axis3D.Instance().OnLButtonUp(pos))
            {
                return true;
            }
            return false;
        }

        public override bool OnMButtonDown(Vector3 pos)
        {
            m_bMidButtonDown = true;
            // Baseline for middle-drag pan deltas in subclasses, which update it on each move.
            m_vMidPos = pos;
            return false;
        }

        public override bool OnMButtonUp(Vector3 pos)
        {
            // Ends camera motion, which also stops floor tracking in the roam state.
            m_bMovingCamera = false;
            m_bMidButtonDown = false;
            return false;
        }
        public override bool OnRButtonDown(Vector3 pos)
        {
            m_bRightButtonDown = true;
            // Baseline for right-drag rotation deltas, which subclasses update on each move.
            m_vRightPos = pos;
            if (HitCheck.HSRaycast(CameraManager.Instance().GetCamera().ScreenPointToRay(Input.mousePosition), out var result, HitCheck.OnlyDefaultCheckedLayer))
            {
                var light = result.HitObject3D as EmLight;
                if (light != null)
                {
                    // A grouped light opens the group menu and consumes the click. A plain light
                    // is selected first and opens its own menu, but the click still returns false.
                    if (ObjectGroupTemplate.IsObjectGroupItem(light))
                    {
                        var pGroup = light.GetAttached() as ObjectGroup;
                        Core.TSingleton<RightMenuImplement>.Instance().MousePosOnShow = pos;
                        ShowGroupLightRightMenu(pGroup);
                        return true;
                    }
                    else if (SelectionManager.Instance().Select(light))
                    {
                        Core.TSingleton<RightMenuImplement>.Instance().MousePosOnShow = pos;
                        ShowLightRightMenu(light);
                    }
                }
            }
            return false;
        }
        public override bool OnRButtonUp(Vector3 pos)
        {
            m_bRightButtonDown = false;
            // Resets the orbit latch, so the next right drag starts with the overlook threshold
            // check again.
            m_bRotate = false;
            m_bMovingCamera = false;
            return false;
        }
        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if (Axis3D.Instance().OnMouseMove(pos, ePressedKey))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Selects the light, then opens the Light2D context menu with the light as userData. The
        /// title depends on LightType, and any type not listed keeps the generic title.
        /// </summary>
        private void ShowLightRightMenu(EmLight light)
        {
            if (light != null)
            {
                LightsEditOperation.Instance().SelectLight(light);
                string name = "灯光";
                switch (light.LightType)
                {
                    case LightType.Area:
                        name = "面光";
                        break;
                    case LightType.Point:
                        name = "点光";
                        break;
                    case LightType.Spot:
                        name = "聚光灯";
                        break;
                }

                RightMenuParamter p = new RightMenuParamter()
                {
                    userData = light,
                };
                Core.TSingleton<RightMenuImplement>.Instance().ShowMenu(ERightContentType.Light2D, p, name);
            }
        }

        private void ShowGroupLightRightMenu(ObjectGroup obj)
        {
            // Uses the same menu content type as a single light, but userData is the group and the
            // title is the group one, so menu actions receive an ObjectGroup.
            if (obj != null)
            {
                string name = "灯光打组";
                RightMenuParamter p = new RightMenuParamter()
                {
                    userData = obj,
                };
                Core.TSingleton<RightMenuImplement>.Instance().ShowMenu(ERightContentType.Light2D, p, name);
            }
        }

        private void OnMoveDown(object light)
        {
            if (light != null)
            {
                // Starts recording a Spawn3DMoveAction for the given selection with no extra
                // arguments. OnMoveUp's End commits it.
                ActionManager.Get(ActionType.AMT_Light2D).Begin<Spawn3DMoveAction>(light, new object[] { });
            }
        }
        private void OnMoveUp(object light)
        {
            if (light != null)
            {
                // End receives the view's refresh, so the undo/redo buttons update once the move
                // is recorded.
                ActionManager.Get(ActionType.AMT_Light2D).End(UIController.Instance().GetView<LightsEditView>().UpdateRedoUndo);
            }
        }

        /// <summary>
        /// Console command. The integer is cast unchecked to LightsLayoutType, so the default 0
        /// picks that enum's zero value, and the layout is applied with AppliedRenderServer.
        /// </summary>
        [ConsoleAttribute]
        public static void SpawnLights(int types = 0)
        {
            LightsAutoLayout.Instance().AutoLightsTest((LightsAutoLayout.LightsLayoutType)types, LightAppliedType.AppliedRenderServer);
        }

        /// <summary>
        /// Last middle-button position, from which pan deltas are measured.
        /// </summary>
        protected Vector2 m_vMidPos = Vector2.zero;
        protected Vector2 m_vLeftPos = Vector2.zero;
        /// <summary>
        /// Last right-button position, from which rotation deltas are measured.
        /// </summary>
        protected Vector2 m_vRightPos = Vector2.zero;
        /// <summary>
        /// True while a drag or key hold is moving the camera. It is cleared on the matching button
        /// or key release.
        /// </summary>
        protected bool m_bMovingCamera = false;
        protected bool m_bMidButtonDown = false;
        protected bool m_bLeftButtonDown = false;
        protected bool m_bRightButtonDown = false;
        /// <summary>
        /// When true, a right drag starts orbiting only after passing a small movement threshold in
        /// the overlook state.
        /// </summary>
        protected bool m_bRButtonSelect = false;
        /// <summary>
        /// Set once an orbit begins and cleared in OnRButtonUp.
        /// </summary>
        protected bool m_bRotate = false;
    }
}
