/*
 * Drives a walk-through camera for the drop-ceiling preview, layered on the shared preview input
 * handling. Right drags turn the roam camera by raw pixel offsets, and W/A/S/D move it with no
 * limits. Arrow keys nudge wall-placed selections along their own axes. Entering frames the camera
 * at a fixed pitch and shows every floor.
 */
using MinoLix.CameraMgr;
using MinoLix.Core;
using MinoLix.Edit3D;
using MinoLix.Game.HouseManager;
using MinoLix.Game.State;
using MinoLix.HSAction;
using MinoLix.Main;

namespace MinoLix.Game.States
{
    public class DropCeilingPreviewRoamState : DropCeilingPreview3DState, IRoamStateFloorSelectable
    {
        /// <summary>
        /// Pitch passed to RoamState.InitCameraInfo whenever the camera is reframed on entry.
        /// </summary>
        private float m_fInitPitchingAngel = -30.0f;
        public DropCeilingPreviewRoamState()
        {
        }

        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);
            SaveState sPreState = PreState as SaveState;
            // Same SaveState check as the overlook state: coming back from a save started in this
            // state keeps the camera as it was.
            if (sPreState == null || sPreState.PreState != this)
            {
                TSingleton<CameraManager>.Instance().SwitchCamera(CameraState.Roam);
                TSingleton<LevelManager>.Instance().ShowLevel(true, true);
                InitFloorAndCamera();
                TSingleton<MinoLix.UIMgr.UIController>.Instance().GetView<DropCeilingPreview3DView>().ResetShowListing();
                TSingleton<MinoLix.UIMgr.UIController>.Instance().GetView<MiniMapView>().InitFloorDropDown();
            }
        }
        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);
        }

        public override bool OnMouseMove(UnityEngine.Vector3 pos, PressedKey ePressedKey)
        {
            // The base result is ignored, so a right drag still turns the camera while a drag mode
            // or the gizmo is active.
            base.OnMouseMove(pos, ePressedKey);
            if (ePressedKey == PressedKey.MK_RButton) // 右鍵---攝影機
            {
                // Unlike the overlook state, the pixel offset is passed on unscaled.
                UnityEngine.Vector2 offsetVec = (UnityEngine.Vector2)pos - m_vRightPos;
                m_vRightPos = pos;
                m_bMovingCamera = true;
                TSingleton<CameraManager>.Instance().GetCtrl(CameraState.Roam).CameraRotation(offsetVec);
            }

            return true;
        }

        public override bool OnKeyDown(UnityEngine.KeyCode key, PressedKey eKeyStat)
        {
            // Returns false after the base has counted arrow presses.
            base.OnKeyDown(key, eKeyStat);
            return false;
        }

        public override bool OnKeyHold(UnityEngine.KeyCode key, PressedKey eKeyStat)
        {
            if (base.OnKeyHold(key, eKeyStat))
            {
                return true;
            }

            // Only the eUnknown key state moves the camera; each of W/A/S/D returns as soon as the
            // roam controller has moved.
            if (eKeyStat == PressedKey.eUnknown)
            {
                switch (key)
                {
                    case UnityEngine.KeyCode.W:
                        {
                            m_bMovingCamera = true;
                            TSingleton<CameraManager>.Instance().GetCtrl(CameraState.Roam).CameraPositionMove(CameraMoveState.Forward);
                        }
                        return true;
                    case UnityEngine.KeyCode.S:
                        {
                            m_bMovingCamera = true;
                            TSingleton<CameraManager>.Instance().GetCtrl(CameraState.Roam).CameraPositionMove(CameraMoveState.Backward);
                        }
                        return true;
                    case UnityEngine.KeyCode.D:
                        {
                            m_bMovingCamera = true;
                            TSingleton<CameraManager>.Instance().GetCtrl(CameraState.Roam).CameraPositionMove(CameraMoveState.Right);
                        }
                        return true;
                    case UnityEngine.KeyCode.A:
                        {
                            m_bMovingCamera = true;
                            TSingleton<CameraManager>.Instance().GetCtrl(CameraState.Roam).CameraPositionMove(CameraMoveState.Left);
                        }
                        return true;
                    default:
                        break;
                }

                // Other keys fall through to the wall nudge, whose result becomes the return
                // value.
                if (ArrowMove(key))
                {
                    return true;
                }

                return false;
            }

            // Any other key state leaves the hold unhandled.
            return false;

        }

        public override bool OnKeyUp(UnityEngine.KeyCode key, PressedKey eKeyStat)
        {
            if (base.OnKeyUp(key, eKeyStat))
            {
                return true;
            }

            switch (key)
            {
                case UnityEngine.KeyCode.W:
                case UnityEngine.KeyCode.S:
                case UnityEngine.KeyCode.D:
                case UnityEngine.KeyCode.A:
                    // Only a W/A/S/D release clears the moving flag, so after a right drag the
                    // flag stays set until one of these keys is released.
                    m_bMovingCamera = false;
                    break;
                default:
                    break;
            }

            return true;
        }


        protected override bool ArrowMove(UnityEngine.KeyCode key)
        {
            if (!ValidArrowMove())
            {
                return false;
            }

            // Same wall-only nudge as in the overlook state: 0.5 units per second along the
            // object's own right and up axes.
            if (m_arrowMoveObj.GetSpawnInfo().GetPlaceType() != PlaceType.Wall)
            {
                return false;
            }

            UnityEngine.Vector3 direction = new UnityEngine.Vector3();
            switch (key)
            {
                case UnityEngine.KeyCode.LeftArrow:
                    direction = m_arrowMoveObj.GetTransform().right;
                    break;
                case UnityEngine.KeyCode.RightArrow:
                    direction = -m_arrowMoveObj.GetTransform().right;
                    break;
                case UnityEngine.KeyCode.UpArrow:
                    direction = m_arrowMoveObj.GetTransform().up;
                    break;
                case UnityEngine.KeyCode.DownArrow:
                    direction = -m_arrowMoveObj.GetTransform().up;
                    break;
                default:
                    return false;
            }

            UnityEngine.Vector3 point = m_arrowMoveObj.GetPosition() + direction * 0.5f * UnityEngine.Time.deltaTime;
            m_arrowMoveObj.SetPosition(point);

            return true;
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            // The floor is recalculated only while m_bMovingCamera is set. Mouse rotation and WASD
            // set it, and a key release clears it.
            if (m_bMovingCamera)
            {
                RoamState.UpdateFloorOnMove(null);
            }
        }

        public void InitFloorAndCamera()
        {
            // Applies the -30 pitch and shows every floor. It passes false to
            // UpdateOuterWallTransparency, where the overlook state passes true.
            RoamState.InitCameraInfo(m_fInitPitchingAngel);
            TSingleton<House>.Instance().ShowAllFloor();
            TSingleton<House>.Instance().UpdateOuterWallTransparency(false);
        }
    }
}
