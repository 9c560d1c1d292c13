/*
 * Top-down render view. On entry it switches to the top-view camera, hides the level, shadows and
 * ceilings, shows only the current floor, and initializes and shows every render camera flag. It
 * skips this setup when returning from a SaveState whose previous state was this instance. Tick
 * drives Axis3D and Exit hides its axis. Middle-drag pans by comparing world points under the
 * cursor between events. The scroll wheel steps the camera Up or Down unless a mouse-button flag
 * is set.
 */
using MinoLix.CameraMgr;
using MinoLix.DescribeMgr;
using MinoLix.Game.HouseManager;
using MinoLix.Game.State;
using MinoLix.Main;
using MinoLix.RenderView;
using MinoLix.UIMgr;
using MinoLix.Tool;
using UnityEngine;
using MinoLix.Core;

namespace MinoLix.Game.States
{
    class Render_TopView : RenderState, ITopViewStateFloorSelectable
    {
        /// <summary>
        /// World point under the cursor at the last middle-button event, used as the anchor for
        /// panning.
        /// </summary>
        private Vector3 m_vPressedInWorld = Vector3.zero;
        public Render_TopView()
        {
            
        }

        public override void Enter(BaseState PreState, object UserData)
        {
            
            base.Enter(PreState, UserData);
            SaveState state = PreState as SaveState;
            // Same save-return check as the overlook view: only a SaveState entered from this
            // instance skips setup.
            if (state == null || state.PreState != this)
            {
                TSingleton<CameraManager>.Instance().SwitchCamera(CameraState.TopViewCamera);
                TSingleton<LevelManager>.Instance().ShowLevel(false);
                TSingleton<ShadowManager>.Instance().UpdateShadow(new ShadowCommand(ShadowType.WinDoor, false));
                TSingleton<ShadowManager>.Instance().UpdateShadow(new ShadowCommand(ShadowType.Furniture, false));
                TSingleton<House>.Instance().IsShowDropCeiling = false;
                TSingleton<House>.Instance().IsShowCeiling = false;
                TSingleton<House>.Instance().IsShowFurniture = true;

                TSingleton<UIController>.Instance().GetView<RenderIn3DView>().UpdateShowBtnsState();
                InitFloorAndCamera();
                // Flags are initialized before they are shown, and the disabled-flag button is
                // refreshed after both steps.
                TSingleton<RenderCameraFlagMgr>.Instance().InitCameraFlag();
                TSingleton<RenderCameraFlagMgr>.Instance().ShowAllCameraFlag();

                TSingleton<UIController>.Instance().GetView<RenderIn3DView>().RefreshDisableCameraFlagButton();
            }

        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            TSingleton<Axis3D>.Instance().Tick(deltaTime);
        }

        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);   
            TSingleton<Axis3D>.Instance().HideAxis();
        }


        public override bool OnLButtonDown(Vector3 pos)
        {
            base.OnLButtonDown(pos);
            return true;
        }


        public override bool OnLButtonUp(Vector3 pos)
        {
            base.OnLButtonUp(pos);
            return true;
        }
        
        public override bool OnMButtonDown(Vector3 pos)
        {
            base.OnMButtonDown(pos);
            // If the active controller is not a TopViewCamera, returns false so the event counts
            // as unhandled.
            TopViewCamera ctrl = TSingleton<CameraManager>.Instance().Current as TopViewCamera;
            if (ctrl == null)
            {
                return false;
            }
            m_vPressedInWorld = ctrl.GetCamera().ScreenToWorldPoint(pos);
            return true;
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if (base.OnMouseMove(pos, ePressedKey))
            {
                return true;
            }
            if (ePressedKey == PressedKey.MButton)
            {
                TopViewCamera ctrl = TSingleton<CameraManager>.Instance().Current as TopViewCamera;
                if (ctrl == null)
                {
                    return false;
                }
                // Only x and z of the world drag are used, and they are negated. Example: if the
                // point under the cursor moved +2 in x and +1 in z, the camera is given (-2, -1),
                // moving it opposite to the drag.
                Vector3 delta = ctrl.GetCamera().ScreenToWorldPoint(pos) -
                          m_vPressedInWorld;

                ctrl.SetMoveDistance(new Vector2(-delta.x, -delta.z));
                // The distance is set before the move call, and the anchor is re-read after it,
                // because after the camera moves the same screen point maps to a different world
                // point.
                ctrl.CameraPositionMove(CameraMoveState.None);
                m_vPressedInWorld = ctrl.GetCamera().ScreenToWorldPoint(pos);
                m_bMovingCamera = true;
            }
            return true;
        }

        public override bool OnMouseScroll(float delta)
        {
            if (base.OnMouseScroll(delta))
            {
                return true;
            }
            // Zoom is ignored while any button flag is set, but the event is still consumed.
            if (m_bRightButtonDown || m_bLeftButtonDown || m_bMidButtonDown)
            {
                return true;
            }
            // Mathf.Sign returns 1 for zero, so a zero delta counts as Up.
            if (Mathf.Sign(delta) > 0)
            {
                TSingleton<CameraManager>.Instance().Current.CameraPositionMove(CameraMoveState.Up);
            }
            else
            {
                TSingleton<CameraManager>.Instance().Current.CameraPositionMove(CameraMoveState.Down);
            }
            return true;
        }

        public void InitFloorAndCamera()
        {
            Floor currentFloor = TSingleton<House>.Instance().GetCurrentFloor();
            TSingleton<House>.Instance().OnlyShowFloor(currentFloor);
            TSingleton<House>.Instance().UpdateOuterWallTransparency(false);
            // The camera position is set only after the current floor has been isolated, and the
            // DescribeManager is cleared afterward.
            TopViewState.InitCameraPos();
            TSingleton<DescribeManager>.Instance().Clear();
        }
    }
}
