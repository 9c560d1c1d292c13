/*
 * Handles mouse and keyboard input for the drop-ceiling 3D preview and is the shared base for its
 * overlook and roam camera variants. Each input callback offers the event first to the active drag
 * mode in m_OperateMgr and to the Axis3D gizmo. Only then does it fall back to selection, context
 * menus, Shift-click copying or arrow-key nudging. A left press selects an object and starts a
 * MovableObjMode3D drag, which ends with Goto(null) once a release is consumed by the mode. The
 * right press and right release hits are compared to decide whether to open the furniture menu.
 * Subclasses call these handlers first and use a false result to run their own camera control.
 */
using MinoLix.CameraMgr;
using MinoLix.Core;
using MinoLix.Edit3D;
using MinoLix.Game.HouseManager;
using MinoLix.Game.State;
using MinoLix.HSAction;
using MinoLix.Main;
using MinoLix.OM;
using MinoLix.Tool;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace MinoLix.Game.States
{
    public class DropCeilingPreview3DState : BaseState
    {
        // 攝影機是否正在移動
        protected bool m_bMovingCamera;
        // Mid下側按鍵是否仍被持續按下...
        protected bool m_bMidButtonDown;
        // Left下側按鍵是否仍被持續按下...
        protected bool m_bLeftButtonDown;
        // Right下側按鍵是否仍被持續按下...
        protected bool m_bRightButtonDown;
        //移動攝影機頭部(攝影機Roate的意思)
        protected bool m_bRotate;
        // 鍵盤是否按下左CTRL鍵
        protected bool m_bLeftCtrlIsHold;
        // 表示移動多物件
        bool m_bMultiSelected;
        /// <summary>
        /// Set when the last left press selected a member of an object group. Like
        /// m_bMultiSelected, it keeps the selection on left release and blocks Shift-copy.
        /// </summary>
        bool m_bObjGroupSelected;

        protected Vector2 m_vMidPos = Vector2.zero;                //記錄上一次滑鼠位置
        protected Vector2 m_vLeftPos = Vector2.zero;
        protected Vector2 m_vRightPos = Vector2.zero;
        /// <summary>
        /// Holds the active drag mode: Goto installs a mode, and Goto(null) ends it after the mode
        /// consumes a button release.
        /// </summary>
        private MinoLix.OM.OperationManager m_OperateMgr;
        /// <summary>
        /// Hit under the last right press, compared in OnRButtonUp with the hit at release so the
        /// menu opens only when both land on the same object.
        /// </summary>
        private HitResult m_RDownHit;
        private HitResult m_RUpHit;

        protected MovableObject m_arrowMoveObj;
        /// <summary>
        /// Count of arrow key presses recorded by OnKeyDown; ValidArrowMove refuses to nudge while
        /// it is zero, and ArrowMoveEnd lowers it.
        /// </summary>
        protected int m_nArrowCmd;
        /// <summary>
        /// True once a Shift hold has been seen since the last key release; OnKeyUp clears it on
        /// any key, so the next Shift hold event must set it again.
        /// </summary>
        protected bool m_IsPressShift;
        public DropCeilingPreview3DState()
        {
            m_OperateMgr = new OperationManager(this);
        }

        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);
            // Drops the gizmo's undo/redo callback and clears the selection, so nothing chosen in
            // the previous state stays selected.
            TSingleton<Axis3D>.Instance().UpdateUndoRedo = null;
            TSingleton<SelectionManager>.Instance().Clear();
            // Any DropCeilingPreview3DState subclass counts as the same mode, so switching between
            // overlook and roam keeps the panels and shadow settings and only swaps the camera.
            if (!(PreState is DropCeilingPreview3DState))
            {
                TSingleton<UIHelper>.Instance().Show3DSidePanelCtrlView(true);
                TSingleton<UIHelper>.Instance().ShowDropCeilingPreview3DView(true);
                // The house is rebuilt only when it reports a pending recreate; afterwards false
                // shadow commands are sent for windows/doors and for furniture.
                if (TSingleton<House>.Instance().IsWillRecreate())
                {
                    TSingleton<House>.Instance().Create(); 
                }

                TSingleton<ShadowManager>.Instance().UpdateShadow(new ShadowCommand(ShadowType.WinDoor, false));
                TSingleton<ShadowManager>.Instance().UpdateShadow(new ShadowCommand(ShadowType.Furniture, false));
            }

            // Runs on every entry, including switches between preview variants, so the mini-map
            // state button matches whichever variant is now active.
            TSingleton<MinoLix.UIMgr.UIController>.Instance().GetView<MinoLix.Edit3D.MiniMapView>()
                    .SetStateBtnSprite();
        }

        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);
            // Menus and panels are torn down, and the roam field of view reset to DEFAULT_FOV,
            // only when leaving the preview family entirely.
            if (!(NextState is DropCeilingPreview3DState))
            {
                TSingleton<MinoLix.CameraMgr.CameraManager>.Instance().UpdateRoamCameraFOV(DefaultProperty.DEFAULT_FOV);
                TSingleton<UIHelper>.Instance().ShowGoodsContextMenu(false, null);
                TSingleton<UIHelper>.Instance().ShowGroupContextMenu(false);
                TSingleton<UIHelper>.Instance().Show3DSidePanelCtrlView(false);
                TSingleton<UIHelper>.Instance().ShowDropCeilingPreview3DView(false);
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            // The gizmo and SpawnManager are ticked every frame while any preview variant is
            // active, since the subclasses call this base Tick.
            TSingleton<Axis3D>.Instance().Tick(deltaTime);
            TSingleton<SpawnManager>.Instance().Tick(deltaTime);
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            m_vRightPos = pos;
            Ray ray = TSingleton<CameraManager>.Instance().GetCamera().ScreenPointToRay(pos);
            // The out hit is stored even on a miss; a true result only reports that the press
            // landed on something.
            if (HitCheck.HSRaycast(ray, out m_RDownHit, HitCheck.DefaultCheckedLayers))
            {
                return true;
            }

            return false;
        }

        public override bool OnLButtonDown(Vector3 pos)
        {
            m_vLeftPos = pos;
            m_bLeftButtonDown = true;
            // The gizmo gets the press first, so grabbing an axis never changes the selection.
            if (TSingleton<Axis3D>.Instance().OnLButtonDown(pos))
            {
                return true;
            }

            // Continues only when the reported mouse state is the left button alone; any other
            // combination leaves the selection untouched.
            if (TSingleton<InputController>.Instance().GetMouseKeyState() != PressedKey.MK_LButton)
            {
                return false;
            }

            // Both flags are reset on every press and recomputed from this click's selection;
            // OnLButtonUp reads them to decide whether to clear the selection.
            m_bMultiSelected = false;
            m_bObjGroupSelected = false;

            Ray leftMouseDownRay = TSingleton<CameraManager>.Instance().GetCamera().ScreenPointToRay(pos);
            if (HitCheck.HSRaycast(leftMouseDownRay, out HitResult hit, HitCheck.DefaultCheckedLayers))
            {
                if (TSingleton<SelectionManager>.Instance().Select(hit.HitObject3D))
                {
                    if (TSingleton<SelectionManager>.Instance().HasMultiSelected)
                    {
                        TSingleton<UIHelper>.Instance().ShowGroupContextMenu(false);
                        m_bMultiSelected = true;
                    }
                    else if (ObjectGroupTemplate.IsObjectGroupItem(hit.HitObject3D))
                    {
                        TSingleton<UIHelper>.Instance().ShowGoodsContextMenu(false, null);
                        TSingleton<UIHelper>.Instance().ShowGroupContextMenu(true);
                        m_bObjGroupSelected = true;
                    }

                    // Shift-click on a single, ungrouped object records a copy action and closes
                    // it with the view's undo/redo refresh. It then loads the copy in a coroutine
                    // that starts dragging it from the same ray and hit point.
                    if (m_IsPressShift && !m_bMultiSelected && !m_bObjGroupSelected)
                    {
                        ActionManager AM = ActionManager.Get(ActionType.AMT_3D);
                        Spawn3DCopyAction copyAction = AM.Begin<Spawn3DCopyAction>(hit.HitObject3D);
                        AM.End((TSingleton<MinoLix.UIMgr.UIController>.Instance().StateMainView as MinoLix.Edit3D.DropCeilingPreview3DView).UpdateUndoRedo);
                        TSingletonComponent<SystemManager>.Instance().StartCoroutine(CopyInstanceLoad(copyAction, leftMouseDownRay, hit.HitInfo.point));
                    }
                    else
                    {
                        // Otherwise the first selected object, if it is movable, enters a drag
                        // mode anchored at the clicked point.
                        MovableObject moveObj = TSingleton<SelectionManager>.Instance().Selected0 as MovableObject;
                        if (moveObj != null)
                        {
                            var view = TSingleton<MinoLix.UIMgr.UIController>.Instance().GetView<MinoLix.Edit3D.DropCeilingPreview3DView>();
                            m_OperateMgr.Goto(new MovableObjMode3D(moveObj, leftMouseDownRay, hit.HitInfo.point, view.UpdateUndoRedo));
                        }
                    }
                }
            }

            // Returns false even after selecting, so subclasses still see the press.
            return false;
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            // The drag mode and gizmo get the move first; a false result lets the overlook and
            // roam subclasses use it for camera control.
            if (m_OperateMgr.OnMouseMove(pos, ePressedKey))
            {
                return true;
            }

            if (TSingleton<Axis3D>.Instance().OnMouseMove(pos, ePressedKey))
            {
                return true;
            }

            return false;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            m_bLeftButtonDown = false;
            // A release consumed by the drag mode also ends the mode, so the next press starts
            // fresh.
            if (m_OperateMgr.OnLButtonUp(pos))
            {
                m_OperateMgr.Goto(null);
                return true;
            }

            if (TSingleton<Axis3D>.Instance().OnLButtonUp(pos))
            {
                return true;
            }

            if (TSingleton<MoveObjAxisManager>.Instance().IsReleaseDragAssistAxis())
            {
                return true;
            }

            // A click that no handler consumed clears the selection, unless the press selected
            // several objects or a group member.
            if (!m_bMultiSelected && !m_bObjGroupSelected)
            {
                TSingleton<SelectionManager>.Instance().Clear();
            }

            return false;
        }

        public override bool OnRButtonUp(Vector3 pos)
        {
            if (m_OperateMgr.OnRButtonUp(pos))
            {
                m_OperateMgr.Goto(null);
                return true;
            }

            if (HitCheck.HSRaycast(TSingleton<CameraManager>.Instance().GetCamera().ScreenPointToRay(pos), out m_RUpHit, HitCheck.DefaultCheckedLayers) && m_RUpHit.HitObject3D != null)
            {
                // Exact runtime type comparison: only Furniture and DropCeilingFurniture
                // themselves qualify, not types derived from them.
                if (m_RUpHit.HitObject3D.GetType() == typeof(Furniture) || m_RUpHit.HitObject3D.GetType() == typeof(DropCeilingFurniture))
                {
                    if (!ObjectGroupTemplate.IsObjectGroupItem(m_RUpHit.HitObject3D) && !TSingleton<SelectionManager>.Instance().HasMultiSelected)
                    {
                        // Press and release must hit the same object; a right drag that ends on a
                        // different object clears the selection instead.
                        if (m_RDownHit.HitObject3D == m_RUpHit.HitObject3D)
                        {
                            // Selects the object only when it is not already the single selection,
                            // so reopening the menu does not reselect it.
                            if (!TSingleton<SelectionManager>.Instance().HasSingleSelected || TSingleton<SelectionManager>.Instance().Selected0 != m_RUpHit.HitObject3D)
                            {
                                TSingleton<SelectionManager>.Instance().Select(m_RUpHit.HitObject3D);
                            }
                            MinoLix.Game.RightMenu.RightMenuParamter rightMenuParamter = new Game.RightMenu.RightMenuParamter();
                            rightMenuParamter.userData = m_RUpHit.HitObject3D;
                            TSingleton<MinoLix.Game.RightMenu.RightMenuImplement>.Instance().ShowMenu(MinoLix.Game.RightMenu.ERightContentType.DropCeilingPreview3D, rightMenuParamter, "家具");
                        }
                        else
                        {
                            TSingleton<SelectionManager>.Instance().Clear();
                        }
                    }
                }
            }
            else
            {
                // A miss, or a hit with no object, clears the selection; hits on other types or on
                // grouped items leave the selection as it is.
                TSingleton<SelectionManager>.Instance().Clear();
            }

            // Every right release is reported as handled, whichever branch ran.
            return true;
        }

        public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
        {
            // ArrowMove3D returns false even after moving an object, so the hold continues on to
            // the Shift check and to the subclass handlers.
            if (ArrowMove3D(key))
            {
                return true;
            }

            if (key == KeyCode.LeftShift || key == KeyCode.RightShift)
            {
                m_IsPressShift = true;
                return true;
            }

            return false;
        }

        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            // Each arrow press raises the count that ValidArrowMove requires before any nudge; the
            // key is still reported as handled.
            if (key == KeyCode.UpArrow || key == KeyCode.DownArrow || key == KeyCode.LeftArrow || key == KeyCode.RightArrow)
            {
                bool result = ArrowMoveBegin();
                return result;
            }

            return false;
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            // Any key release clears the Shift flag and returns false, so the subclasses still
            // handle the key.
            m_IsPressShift = false;
            return false;
        }



        public override bool OnMButtonDown(Vector3 pos)
        {
            m_vMidPos = pos;
            return true;
        }


        private bool ArrowMoveBegin()
        {
            ++m_nArrowCmd;
            return true;
        }

        /// <summary>
        /// Lowers the arrow count, clamped at zero so extra calls cannot make it negative.
        /// </summary>
        private bool ArrowMoveEnd()
        {
            --m_nArrowCmd;
            if(m_nArrowCmd < 0)
            {
                m_nArrowCmd = 0;
            }
            return true;
        }

        /// <summary>
        /// Succeeds only with a nonzero arrow count and a movable first selection, which it caches
        /// in m_arrowMoveObj for the caller.
        /// </summary>
        protected bool ValidArrowMove()
        {
            if (m_nArrowCmd == 0 || TSingleton<SelectionManager>.Instance().NoneObjectSelected)
            {
                return false;
            }

            if (!(TSingleton<SelectionManager>.Instance().Selected0 is MovableObject moveObj))
            {
                return false;
            }
            m_arrowMoveObj = moveObj;
            return true;
        }

        private IEnumerator CopyInstanceLoad(Spawn3DCopyAction action, Ray ray, Vector3 point)
        {
            // The copy is selected only after its instantiation coroutine finishes, because Copied
            // is read after that point.
            yield return action.InstanceCorutine();
            TSingleton<SelectionManager>.Instance().Select(action.Copied);
            MovableObject moveObj = TSingleton<SelectionManager>.Instance().Selected0 as MovableObject;
            if (moveObj != null)
            {
                // Reuses the original click's ray and hit point, so the copy is dragged from where
                // the original was grabbed.
                m_OperateMgr.Goto(new MovableObjMode3D(moveObj, ray, point, TSingleton<MinoLix.UIMgr.UIController>.Instance().GetView<MinoLix.Edit3D.DropCeilingPreview3DView>().UpdateUndoRedo));
            }
        }

        private bool ArrowMove3D(KeyCode key)
        {
            if (!ValidArrowMove())
            {
                return false;
            }

            // Only floor-placed objects move here; wall-placed ones go through the subclasses'
            // ArrowMove.
            if (m_arrowMoveObj.GetSpawnInfo().GetPlaceType() != PlaceType.Floor)
            {
                return false;
            }

            Vector3 direction = new Vector3();
            // Directions are derived from the camera's right vector, so the arrows move the object
            // relative to the view rather than along world axes.
            Vector3 cameraRight = TSingleton<CameraManager>.Instance().Current.GetCamera().transform.right;

            switch (key)
            {
                case KeyCode.LeftArrow:
                    // 左---放平的話就是再Y軸轉。有能就是攝影機在右邊，圖也會往右邊移。
                    direction = -FloorPlaceNormalizedRight(cameraRight);
                    break;
                case KeyCode.RightArrow:
                    // 右
                    direction = FloorPlaceNormalizedRight(cameraRight);
                    break;
                case KeyCode.UpArrow:
                    // 上
                    direction = FloorPlaceNormalizedForword(FloorPlaceNormalizedRight(cameraRight));
                    break;
                case KeyCode.DownArrow:
                    // 下
                    direction = -FloorPlaceNormalizedForword(FloorPlaceNormalizedRight(cameraRight));
                    break;
                default:
                    return false;
            }

            // Moves 0.5 units per second of hold; at 60 fps each call adds about 0.0083 in the
            // chosen direction.
            Vector3 point = m_arrowMoveObj.GetPosition() + direction * 0.5f * Time.deltaTime;
            m_arrowMoveObj.SetPosition(point);
            // After each step, passes the view's UpdateUndoRedo to End on the AMT_3D action
            // manager.
            ActionManager.Get(MinoLix.ActionType.AMT_3D).End(TSingleton<MinoLix.UIMgr.UIController>.Instance().GetView<MinoLix.Edit3D.DropCeilingPreview3DView>().UpdateUndoRedo);

            return false;

        }

        private Vector3 FloorPlaceNormalizedRight(Vector3 carRight)
        {
            // Drops the vertical part before normalizing, so a tilted camera still gives a
            // horizontal unit vector. A camera right with no horizontal part normalizes to zero,
            // and the object stays put.
            Vector3 normalize1 = carRight;
            normalize1.y = 0;
            return normalize1.normalized;
        }

        private Vector3 FloorPlaceNormalizedForword(Vector3 norimalizeRight)
        {
            // Rotates the flattened right a quarter turn about Y, mapping (x, 0, z) to (-z, 0, x);
            // for example, right (1,0,0) gives forward (0,0,1) and right (0,0,-1) gives (1,0,0).
            return new Vector3(-norimalizeRight.z, 0.0f, norimalizeRight.x);
        }

        /// <summary>
        /// The base version moves nothing; the overlook and roam states override it to nudge
        /// wall-placed objects.
        /// </summary>
        protected virtual bool ArrowMove(KeyCode key)
        {
            return false;
        }

       


        public override void OnRender()
        {
            base.OnRender();
            // Draws the gizmo first, then the active drag mode's overlay.
            TSingleton<Axis3D>.Instance().OnRender();
            m_OperateMgr.OnRender();
        }

        /// <summary>
        /// Selects a freshly copied object and shows the move gizmo on it.
        /// </summary>
        public void AfterCopyObj(Spawn3D obj3D)
        {
            TSingleton<SelectionManager>.Instance().Select(obj3D);
            TSingleton<Axis3D>.Instance().ShowAxis(obj3D, Axis3D.EAxisType.AT_Move);
        }
    }
}
