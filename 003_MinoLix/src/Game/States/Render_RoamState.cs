/*
 * Walk-through render view. Each entry turns ceilings, drop ceilings and furniture on. Only when
 * the roaming camera is not already active does it switch to that camera, reset the camera and
 * floors, and enable level and shadow display. Right-drag rotates the roaming camera by the raw
 * pixel delta and W/S/A/D move it, each setting m_bMovingCamera. While that flag is set, Tick asks
 * RoamState to update the floor, and the callback raises BMoveFloor. The next InitFloorAndCamera
 * consumes that flag to choose which camera-setting UI initialization runs.
 */
using UnityEngine;
using MinoLix.Game.State;
using MinoLix.UIMgr;
using MinoLix.RenderView;
using MinoLix.Main;
using MinoLix.Core;
using MinoLix.CameraMgr;
using MinoLix.Game.HouseManager;

namespace MinoLix.Game.States
{
    class Render_RoamState : RenderState,IRoamStateFloorSelectable
    {
        /// <summary>
        /// Raised by the floor-update callback in Tick and cleared in InitFloorAndCamera.
        /// </summary>
        private bool m_bMoveFloor = false;
        public bool BMoveFloor
        {
            get { return m_bMoveFloor; }
            set { m_bMoveFloor = value; }
        }
        public Render_RoamState()
        {
        }

        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);
            TSingleton<House>.Instance().IsShowDropCeiling = true;
            TSingleton<House>.Instance().IsShowCeiling = true;
            TSingleton<House>.Instance().IsShowFurniture = true;

            // This checks the active camera rather than PreState, so entering while already
            // roaming keeps the camera position and floor state.
            if (TSingleton<CameraManager>.Instance().GetCurrentCameraState()
                     != CameraState.RoamingCamera)
            {
                TSingleton<CameraManager>.Instance().SwitchCamera(CameraState.RoamingCamera);
                InitFloorAndCamera();
                TSingleton<LevelManager>.Instance().ShowLevel(true);
                TSingleton<ShadowManager>.Instance().UpdateShadow(new ShadowCommand(ShadowType.WinDoor, true));
                TSingleton<ShadowManager>.Instance().UpdateShadow(new ShadowCommand(ShadowType.Furniture, true));
            }
            // Runs on every entry so the show buttons match the visibility flags set above.
            TSingleton<UIController>.Instance().GetView<RenderIn3DView>().UpdateShowBtnsState();
        }

        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            // Unlike the overlook view, this handler does not consult base.OnMouseMove and uses
            // the drag without scaling: a 10-pixel move right passes (10, 0) to CameraRotation.
            if (ePressedKey == PressedKey.RButton)
            {
                Vector2 delta = ((Vector2)pos - m_vRightPos);
                m_vRightPos = (Vector2)pos;
                m_bMovingCamera = true;
                TSingleton<CameraManager>.Instance().GetCtrl(CameraState.RoamingCamera)
                                                .CameraRotation(delta);
            }
            return true;
        }


        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            return true;
        }

        public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
        {
            if (base.OnKeyHold(key, eKeyStat))
            {
                return true;
            }
            // Only unmodified keys move the camera; Q and E do nothing in this view.
            if (eKeyStat == PressedKey.None)
            {
                switch (key)
                {
                    case KeyCode.W:
                        TSingleton<CameraManager>.Instance().GetCtrl(CameraState.RoamingCamera).CameraPositionMove(CameraMoveState.Up);
                        m_bMovingCamera = true;
                        break;
                    case KeyCode.S:
                        TSingleton<CameraManager>.Instance().GetCtrl(CameraState.RoamingCamera).CameraPositionMove(CameraMoveState.Down);
                        m_bMovingCamera = true;
                        break;
                    case KeyCode.A:
                        TSingleton<CameraManager>.Instance().GetCtrl(CameraState.RoamingCamera).CameraPositionMove(CameraMoveState.Left);
                        m_bMovingCamera = true;
                        break;
                    case KeyCode.D:
                        TSingleton<CameraManager>.Instance().GetCtrl(CameraState.RoamingCamera).CameraPositionMove(CameraMoveState.Right);
                        m_bMovingCamera = true;
                        break;
                }

            }
            return true;
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            if (base.OnKeyUp(key, eKeyStat))
            {
                return true;
            }
            // Releasing any one movement key clears the flag, which stops the floor update in Tick
            // even if another movement key is still held.
            switch (key)
            {
                case KeyCode.W:
                case KeyCode.S:
                case KeyCode.A:
                case KeyCode.D:
                    m_bMovingCamera = false;
                    break;
            }

            return true;
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            // Floor checks run only while the camera is flagged as moving.
            if (m_bMovingCamera)
            {
                // The callback only marks that the floor changed; the camera-setting UI responds
                // on the next InitFloorAndCamera.
                RoamState.UpdateFloorOnMove(()=> {
                    BMoveFloor = true;
                });
            }
        }

        public void InitFloorAndCamera()
        {
            // Camera info is initialized first; then every floor is shown and the outer-wall
            // transparency update gets false.
            RoamState.InitCameraInfo(null);
            TSingleton<House>.Instance().ShowAllFloor();
            TSingleton<House>.Instance().UpdateOuterWallTransparency(false);
         
            RenderCameraSettingView view = TSingleton<UIController>.Instance().GetView<RenderCameraSettingView>();//init ui max value
            // After a floor change the camera-setting view recomputes its maximum values;
            // otherwise only the camera height control is refreshed. The flag is cleared so the
            // next call takes the height-only path.
            if (BMoveFloor)
            {   
                view.InitUIMaxValue();
                BMoveFloor = false;
            }
            else
            {
                view.InitCameraHeightUI();
            }
        }
    }
}
