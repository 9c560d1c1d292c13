/*
 * Overhead orbit view for rendering. On entry it switches to the overlook camera, hides ceilings,
 * shows furniture, frames all floors or the current floor, and sets shadows. It skips this setup
 * when returning from a SaveState whose previous state was this same instance. Framing fills a
 * look-at point and a start position through OverlookState, and PrivateMoveCamera uses both to
 * bound zooming. Moving in is allowed while the camera faces the look-at point or is not below it,
 * and moving out only while the camera stays within one unit beyond the start distance. Right-drag
 * and Q/E orbit around the look-at point, middle-drag pans, and W/S/A/D and the scroll wheel step
 * the camera.
 */
using MinoLix.Main;
using MinoLix.Core;
using MinoLix.Game.State;
using UnityEngine;
using MinoLix.Game.HouseManager;
using MinoLix.RenderView;
using MinoLix.UIMgr;
using MinoLix.CameraMgr;

namespace MinoLix.Game.States
{
    class Render_OverlookState : RenderState,IOverlookFloorSelectable
    {

        /// <summary>
        /// Point the camera orbits around and measures zoom distance from. LookAllFloor or
        /// LookOneFloor sets it.
        /// </summary>
        private Vector3 m_vLookAtPos = Vector3.zero;

        /// <summary>
        /// Camera start position from the last framing. Its distance to m_vLookAtPos is the
        /// zoom-out limit.
        /// </summary>
        private Vector3 m_vStartPos = Vector3.zero;

        public Render_OverlookState()
        {
            
        }

        public override void Enter(BaseState PreState, object UserData)
        {
          
            base.Enter(PreState, UserData);
            SaveState state = PreState as SaveState;
            // Returning from saving this very state keeps the current camera and visibility. Any
            // other predecessor gets the full setup, including a SaveState entered from a
            // different state.
            if (state == null || state.PreState != this)
            {
                TSingleton<CameraManager>.Instance().SwitchCamera(CameraState.OverlookCamera);
                TSingleton<House>.Instance().IsShowDropCeiling = false;
                TSingleton<House>.Instance().IsShowCeiling = false;
                TSingleton<House>.Instance().IsShowFurniture = true;
                TSingleton<UIController>.Instance().GetView<RenderIn3DView>().UpdateShowBtnsState();
                InitFloorAndCamera();
                TSingleton<LevelManager>.Instance().ShowLevel(false);
                TSingleton<ShadowManager>.Instance().UpdateShadow(new ShadowCommand(ShadowType.WinDoor, false));
                TSingleton<ShadowManager>.Instance().UpdateShadow(new ShadowCommand(ShadowType.Furniture, true));
            }
        }

        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);
        }


        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {

            if (base.OnMouseMove(pos, ePressedKey))
            {
                return true;
            }
            switch (ePressedKey)
            {
                case PressedKey.RButton: //move camera rotation
                    // The pixel drag is divided by 50 and then multiplied by 20, so a 100-pixel
                    // move right becomes a delta of 2 and a rotate input of 40. Storing the new
                    // position makes each call use only the movement since the previous event.
                    Vector2 delta = (((Vector2)pos) - m_vRightPos) / 50f;
                    m_vRightPos = (Vector2)pos;
                    m_bMovingCamera = true;
                    TSingleton<CameraManager>.Instance().Current.CameraRotate(
                                    delta * 20, m_vLookAtPos);

                    break;
                case PressedKey.MButton: //move by middle button-
                    // Middle-drag pans in the camera's own space. The same division by 50 turns a
                    // 100-pixel drag into an input of 2.
                    Vector2 deltaa = (((Vector2)pos) - m_vMidPos) / 50f;
                    m_vMidPos = (Vector2)pos;
                    m_bMovingCamera = true;
                    TSingleton<CameraManager>.Instance().Current.CameraPositionMove(deltaa, Space.Self);



                    break;
            }
            return true;
        }


        /// <summary>
        /// Consumes every key press; movement is handled in OnKeyHold instead.
        /// </summary>
        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            return true;
        }

        public override bool OnMouseScroll(float delta)
        {
            if (base.OnMouseScroll(delta))
            {
                return true;
            }
            // A zero delta falls into the else branch and steps the camera Down.
            if (delta > 0)
            {
                PrivateMoveCamera(CameraMoveState.Up);
            }
            else
            {
                PrivateMoveCamera(CameraMoveState.Down);
            }
            return true;
        }

        public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
        {

            if (base.OnKeyHold(key, eKeyStat))
            {
                return true;
            }
            // Only unmodified keys move the camera. With a modifier in eKeyStat the key is still
            // consumed but ignored.
            if (eKeyStat == PressedKey.None)
            {
                switch (key)
                {
                    case KeyCode.W:
                        m_bMovingCamera = true;
                        PrivateMoveCamera(CameraMoveState.Up);
                        break;
                    case KeyCode.S:
                        m_bMovingCamera = true;
                        PrivateMoveCamera(CameraMoveState.Down);
                        break;
                    case KeyCode.Q:
                        m_bMovingCamera = true;
                        // Q and E orbit by a fixed 20 around the look-at point on each hold call.
                        TSingleton<CameraManager>.Instance().Current.CameraRotate(new Vector2(-20, 0), m_vLookAtPos);
                        break;
                    case KeyCode.E:
                        m_bMovingCamera = true;
                        TSingleton<CameraManager>.Instance().Current.CameraRotate(new Vector2(20, 0), m_vLookAtPos);
                        break;
                    case KeyCode.A:
                        m_bMovingCamera = true;
                        PrivateMoveCamera(CameraMoveState.Left);
                        break;
                    case KeyCode.D:
                        m_bMovingCamera = true;
                        PrivateMoveCamera(CameraMoveState.Right);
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
            // Releasing any movement key clears the moving flag, even while another movement key
            // is still held.
            switch (key)
            {
                case KeyCode.W:
                case KeyCode.S:
                case KeyCode.Q:
                case KeyCode.E:
                case KeyCode.A:
                case KeyCode.D:
                    m_bMovingCamera = false;
                    break;
            }

            return true;
        }

        /// <summary>
        /// Applies a step only if it keeps the camera in range. Example: the start position is 10
        /// from the look-at point and the camera is now 10.5 away. Down is allowed because 10.5
        /// &lt; 11, but at 11 or more it is refused. Left and Right are never restricted.
        /// </summary>
        private void PrivateMoveCamera(CameraMoveState state)
        {
            CameraController cameraController = TSingleton<CameraManager>.Instance().Current;
            var vCameraPos = cameraController.GetPosition();
            var currentLookAtDir = cameraController.GetCamera().transform.forward;
            var posToLookAt = (m_vLookAtPos - vCameraPos).normalized;
            var distanceToLookPos = Vector3.Distance(vCameraPos, m_vLookAtPos);
            var maxDistanceToLookpos = Vector3.Distance(m_vLookAtPos, m_vStartPos);

            var bCanMove = false;

            if (state == CameraMoveState.Up)
            {
                // A positive dot product means the camera's forward vector still points toward the
                // look-at point. Being at or above the look-at height also permits moving Up.
                if (Vector3.Dot(currentLookAtDir, posToLookAt) > 0 || vCameraPos.y >= m_vLookAtPos.y)
                    bCanMove = true;
            }
            else if (state == CameraMoveState.Down && distanceToLookPos < maxDistanceToLookpos + 1)// 1.0 距离的偏差值
            {
                bCanMove = true;
            }
            else if (state == CameraMoveState.Left || state == CameraMoveState.Right)
            {
                bCanMove = true;
            }


            if (bCanMove)
                TSingleton<CameraManager>.Instance().Current.CameraPositionMove(state);
        }


        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            // The skirting-line update runs on every tick, so it follows every orbit or pan.
            UpdateSkirtingLine();
        }
        /// <summary>
        ///  update the skirtingline
        /// </summary>

        void UpdateSkirtingLine()
        {
            // Passes the current camera so HideFaceSkirtingLine works from its present view.
            Camera currentCamera = TSingleton<CameraManager>.Instance().GetCamera();
            TSingleton<House>.Instance().HideFaceSkirtingLine(currentCamera);
           
        }

    

        private void InitFloorAndCamera()
        {
            // ForceShowAllFloor chooses between framing the whole house and isolating the current
            // floor. In the single-floor branch the framing is computed before the other floors
            // are hidden.
            if (TSingleton<House>.Instance().ForceShowAllFloor)
            {
                TSingleton<House>.Instance().ShowAllFloor();
                LookAllFloor();
            }
            else
            {
                LookOneFloor();
                TSingleton<House>.Instance().OnlyShowFloor(TSingleton<House>.Instance().GetCurrentFloor());
            }
            // The overlook view passes true here, whereas the roam and top views pass false.
            TSingleton<House>.Instance().UpdateOuterWallTransparency(true);

        }
        #region look at

        public void LookAllFloor()
        {
            // Recomputes both the look-at point and the start position, which also resets the
            // zoom-out limit used by PrivateMoveCamera.
            OverlookState.LookAllFloor(out m_vLookAtPos, out m_vStartPos);
        }

        public void LookOneFloor()
        {
            OverlookState.LookOneFloor(out m_vLookAtPos, out m_vStartPos);
        }

        #endregion
    }
}
