/*
 * Drives an overhead orbit camera for the drop-ceiling preview, layered on the shared preview
 * input handling. Each handler calls the base first and acts only when the base leaves the event
 * unhandled. Right drags and Q/E orbit around m_vLookAtPos, middle drags pan, and W/A/S/D and the
 * scroll wheel move the camera within limits set by PrivateMoveCamera. The look-at point and
 * starting camera position come from OverlookState when the floors are framed, and those limits
 * reuse them. Arrow keys nudge wall-placed selections along their own axes, while the base nudges
 * floor-placed ones.
 */
using MinoLix.CameraMgr;
using MinoLix.Core;
using MinoLix.Edit3D;
using MinoLix.Game.HouseManager;
using MinoLix.Game.State;
using MinoLix.HSAction;
using MinoLix.Main;
using UnityEngine;

namespace MinoLix.Game.States
{
    public class DropCeilingPreviewOverLookState : DropCeilingPreview3DState, IOverlookFloorSelectable
    {
        /// <summary>
        /// Pivot for orbiting, and the reference point for the forward and backward limits.
        /// </summary>
        private Vector3 m_vLookAtPos = Vector3.zero;
        /// <summary>
        /// Camera position when the floors were framed; its distance to the look-at point sets how
        /// far the camera may back off.
        /// </summary>
        private Vector3 m_vStartPos = Vector3.zero;

        public DropCeilingPreviewOverLookState()
        {
        }

        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);
            SaveState sPreState = PreState as SaveState;
            // Returning from a SaveState whose previous state was this one keeps the camera and
            // floors as they were. Any other entry switches to the overlook camera and reframes.
            if (sPreState == null || sPreState.PreState != this)
            {
                TSingleton<CameraManager>.Instance().SwitchCamera(CameraState.OverLook);
                InitFloorAndCamera();
                TSingleton<LevelManager>.Instance().ShowLevel(false, true);
                TSingleton<MinoLix.UIMgr.UIController>.Instance().GetView<DropCeilingPreview3DView>().ResetShowListing();
                TSingleton<MinoLix.UIMgr.UIController>.Instance().GetView<MiniMapView>().InitFloorDropDown();
            }
        }
        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);
        }


        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            // Drag modes and the gizmo take precedence over camera control.
            if (base.OnMouseMove(pos, ePressedKey))
            {
                return true;
            }

            switch (ePressedKey)
            {
                case PressedKey.MK_RButton: // 右鍵---旋轉
                    {
                        // Scales pixels by 20/50: a 100-pixel drag gives an offset of 2, which
                        // becomes a rotation step of 40 around the look-at point.
                        Vector2 offsetVec = ((Vector2)pos - m_vRightPos) / 50.0f;
                        m_vRightPos = pos;
                        m_bMovingCamera = true;
                        Vector2 offsetVec2 = offsetVec * 20.0f;
                        TSingleton<CameraManager>.Instance().Current.CameraRotate(new Vector3(offsetVec2.x, offsetVec2.y, 0.0f), m_vLookAtPos);
                    }
                    break;

                case PressedKey.MK_MButton: // 中鍵---平移
                    {
                        // Pans in camera space by pixels/50, so a 100-pixel drag moves the camera
                        // 2 units.
                        Vector2 offsetVec = ((Vector2)pos - m_vMidPos) / 50.0f;
                        m_vMidPos = pos;
                        m_bMovingCamera = true;
                        TSingleton<CameraManager>.Instance().Current.CameraPositionMove(offsetVec, Space.Self);
                    }
                    break;
            }

            // Every move is reported as handled, whether or not a camera button was held.
            return true;
        }

        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            // The base call counts arrow presses; returning false leaves the key to other
            // handlers.
            base.OnKeyDown(key, eKeyStat);
            return false;
        }

        public override bool OnMouseScroll(float delta)
        {
            if (base.OnMouseScroll(delta))
            {
                return true;
            }

            // Positive deltas move forward; zero and negative deltas move backward. Both go
            // through PrivateMoveCamera's limits.
            if (delta > 0.0f)
            {
                PrivateMoveCamera(CameraMoveState.Forward);
            }
            else
            {
                PrivateMoveCamera(CameraMoveState.Backward);
            }

            return true;
        }

        public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
        {
            // Only a Shift hold returns true from the base, and that skips the camera keys.
            if (base.OnKeyHold(key, eKeyStat))
            {
                return true;
            }

            // Camera keys act only when the key state is eUnknown; Q and E orbit by a fixed 20
            // around the look-at point.
            if (eKeyStat == PressedKey.eUnknown)
            {
                switch (key)
                {
                    case KeyCode.W:
                        {
                            m_bMovingCamera = true;
                            PrivateMoveCamera(CameraMoveState.Forward);
                            break;
                        }
                    case KeyCode.S:
                        {
                            m_bMovingCamera = true;
                            PrivateMoveCamera(CameraMoveState.Backward);
                            break;
                        }
                    case KeyCode.D:
                        {
                            m_bMovingCamera = true;
                            PrivateMoveCamera(CameraMoveState.Right);
                            break;
                        }
                    case KeyCode.A:
                        {
                            m_bMovingCamera = true;
                            PrivateMoveCamera(CameraMoveState.Left);
                            break;
                        }

                    case KeyCode.Q:
                        m_bMovingCamera = true;
                        TSingleton<CameraManager>.Instance().Current.CameraRotate(new Vector2(-20, 0.0f), m_vLookAtPos);
                        break;
                    case KeyCode.E:
                        m_bMovingCamera = true;
                        TSingleton<CameraManager>.Instance().Current.CameraRotate(new Vector2(20, 0.0f), m_vLookAtPos);
                        break;
                    default:
                        break;
                }
                // Runs for every held key; ArrowMove ignores non-arrow keys and objects not placed
                // on a wall.
                ArrowMove(key);
                return true;
            }

            // Holds are reported as handled in both branches.
            return true;

        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            // The base always returns false after clearing Shift, so the release handling below
            // always runs.
            if (base.OnKeyUp(key, eKeyStat))
            {
                return true;
            }

            switch (key)
            {
                case KeyCode.W:
                case KeyCode.S:
                case KeyCode.D:
                case KeyCode.A:
                case KeyCode.Q:
                case KeyCode.E:
                    {
                        // Releasing any one camera key clears the moving flag, even while another
                        // camera key is still held.
                        m_bMovingCamera = false;
                        break;
                    }
            }

            return true;
        }

        protected override bool ArrowMove(KeyCode key)
        {
            if (!ValidArrowMove())
            {
                return false;
            }

            // Only wall-placed objects move here. They move along their own right and up axes, so
            // they slide across the wall face.
            if (m_arrowMoveObj.GetSpawnInfo().GetPlaceType() != PlaceType.Wall)
            {
                return false;
            }

            Vector3 direction = new Vector3();
            switch (key)
            {
                case KeyCode.LeftArrow:
                    direction = m_arrowMoveObj.GetTransform().right;
                    break;
                case KeyCode.RightArrow:
                    direction = -m_arrowMoveObj.GetTransform().right;
                    break;
                case KeyCode.UpArrow:
                    direction = m_arrowMoveObj.GetTransform().up;
                    break;
                case KeyCode.DownArrow:
                    direction = -m_arrowMoveObj.GetTransform().up;
                    break;
                default:
                    return false;
            }

            // Uses the same rate as the floor case: 0.5 units per second of hold.
            Vector3 point = m_arrowMoveObj.GetPosition() + direction * 0.5f * Time.deltaTime;
            m_arrowMoveObj.SetPosition(point);

            return true;
        }

        private void PrivateMoveCamera(CameraMoveState state)
        {
            //檢查是否走上限。如果朝著天空。
            //檢查是否走下限。如果是地下...
            CameraController c = TSingleton<CameraManager>.Instance().Current;
            Vector3 currPos = c.GetPosition();
            Vector3 currForward = c.GetCamera().transform.forward;

            Vector3 normalizeToLookAt = (m_vLookAtPos - currPos).normalized;


            float distanceByLook = Vector3.Distance(currPos, m_vLookAtPos);
            float distanceByStart = Vector3.Distance(m_vLookAtPos, m_vStartPos);

            bool isCanMove = false;
            if (state == CameraMoveState.Forward)
            {
                // Forward is blocked only when the camera is below the look-at height and also
                // faces away from it.
                if(Vector3.Dot(currForward, normalizeToLookAt) > 0.0f || currPos.y >= m_vLookAtPos.y)
                {
                    isCanMove = true;
                }
            }
            else if (state == CameraMoveState.Backward && distanceByLook < (distanceByStart + 5.0f))
            {
                isCanMove = true;
            }
            else if (state == CameraMoveState.Right || state == CameraMoveState.Left)
            {
                // Sideways moves are never limited; any other move state is ignored.
                isCanMove = true;
            }
            if (isCanMove)
            {
                TSingleton<CameraManager>.Instance().Current.CameraPositionMove(state);
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            // Skirting-line visibility is refreshed every frame from the current camera.
            UpdateSkirtingLine();
        }

        private void InitFloorAndCamera()
        {
            // With ForceShowAllFloor, every floor is shown and framed; otherwise only the current
            // floor is framed and shown. Either way, outer walls then get transparency true.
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

            TSingleton<House>.Instance().UpdateOuterWallTransparency(true);
        }
        private void UpdateSkirtingLine()
        {
            Camera camera = TSingleton<CameraManager>.Instance().GetCamera();
            TSingleton<House>.Instance().HideFaceSkirtingLine(camera);
        }
        public void LookAllFloor()
        {
            // Recomputes both the pivot and the start position, which also resets the backward
            // limit.
            OverlookState.LookAllFloor(out m_vLookAtPos, out m_vStartPos);
        }
        public void LookOneFloor()
        {
            OverlookState.LookOneFloor(out m_vLookAtPos, out m_vStartPos);
        }
    }
}
