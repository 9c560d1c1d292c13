/*
 * Runs light editing from the walk-through roam camera, reusing the selection, gizmo and undo
 * handling of LightsEditState and adding first-person camera control. Base handlers see each event
 * first; only unhandled right drags turn the camera, and only unmodified W/A/S/D holds move it.
 * Those moves set m_bMovingCamera, which Tick reads to keep the current floor in step with the
 * camera until the key or button is released. As in the overlook state, coming back from a save
 * started here skips the camera and floor setup.
 */
namespace MinoLix.Game.States
{
    using UnityEngine;
    using MinoLix.Core;
    using MinoLix.Game.State;
    using MinoLix.CameraMgr;
    using MinoLix.Main;
    using MinoLix.Game.HouseManager;
    using MinoLix.UIMgr;
    using MinoLix.LightsEdit;
    using MinoLix.Edit3D;

    class LightsEditRoamState : LightsEditState, IRoamStateFloorSelectable
    {
        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);
            // Unlike the overlook state, the UserData callback is not invoked again in this
            // branch; base.Enter already invokes it.
            if (!(PreState is SaveState saveState && saveState.PreState == this))
            {
                CameraManager.Instance().SwitchCamera(CameraState.RoamState);
                // The level is shown (true) in roam view. Window and door shadows use the command
                // default, where the overlook state turns them off.
                LevelManager.Instance().ShowLevel(true);
                UIController.Instance().GetView<LightsEditView>().ShowInRoamState();
                InitFloorAndCamera();
                ShadowManager.Instance().UpdateShadow(new ShadowCommand(ShadowType.WinDoor));
                ShadowManager.Instance().UpdateShadow(new ShadowCommand(ShadowType.Furniture));
                UIController.Instance().GetView<MiniMapView>().InitFloorDropDown();
            }
            SpawnManager.GlobalShowLight = true;
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            switch (base.OnMouseMove(pos, ePressedKey))
            {
                case true:
                    return true;
                default:
                    break;
            }
            switch (ePressedKey)
            {
                case PressedKey.Right:
                    {
                        // The raw pixel delta goes to the roam controller with no scaling.
                        // m_vRightPos is seeded in OnRButtonDown, and OnRButtonUp clears
                        // m_bMovingCamera.
                        Vector2 v2 = (Vector2)pos - m_vRightPos;
                        m_vRightPos = pos;
                        m_bMovingCamera = true;
                        CameraManager.Instance().GetCtrl(CameraState.RoamState).CameraRotation(v2);
                    }
                    break;
            }
            return true;
        }
        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            // The base result is ignored and true is always returned. The base still performs
            // Delete, Ctrl+Y and Ctrl+Z before that.
            base.OnKeyDown(key, eKeyStat);
            return true;
        }

        public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
        {
            switch (base.OnKeyHold(key, eKeyStat))
            {
                case true:
                    return true;
                default:
                    break;
            }
            if (eKeyStat == PressedKey.None)
            {
                switch (key)
                {
                    // Key holds move the camera and set m_bMovingCamera, so the floor update in
                    // Tick runs until the key is released.
                    case KeyCode.W:
                        {
                            m_bMovingCamera = true;
                            CameraManager.Instance().GetCtrl(CameraState.RoamState).CameraPositionMove(CameraMoveState.In);
                        }
                        break;
                    case KeyCode.S:
                        {
                            m_bMovingCamera = true;
                            CameraManager.Instance().GetCtrl(CameraState.RoamState).CameraPositionMove(CameraMoveState.Out);
                        }
                        break;
                    case KeyCode.A:
                        {
                            m_bMovingCamera = true;
                            CameraManager.Instance().GetCtrl(CameraState.RoamState).CameraPositionMove(CameraMoveState.Left);
                        }
                        break;
                    case KeyCode.D:
                        {
                            m_bMovingCamera = true;
                            CameraManager.Instance().GetCtrl(CameraState.RoamState).CameraPositionMove(CameraMoveState.Right);
                        }
                        break;
                }
            }
            return true;
        }
        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            // Releasing W, A, S or D ends the floor tracking that Tick runs while m_bMovingCamera
            // is true.
            switch (base.OnKeyUp(key, eKeyStat))
            {
                case true:
                    return true;
                default:
                    switch (key)
                    {
                        case KeyCode.A:
                        case KeyCode.D:
                        case KeyCode.S:
                        case KeyCode.W:
                            {
                                m_bMovingCamera = false;
                            }
                            break;
                    }
                    break;
            }
            return true;
        }
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            // The floor follows the camera only while it is being moved. A right drag also sets
            // the flag until OnRButtonUp.
            if (m_bMovingCamera)
            {
                RoamState.UpdateFloorOnMove();
            }
        }

        /// <summary>
        /// Public. Resets the roam camera information, shows every floor and passes false for
        /// outer-wall transparency, where the overlook state passes true.
        /// </summary>
        public void InitFloorAndCamera()
        {
            RoamState.InitCameraInfo();
            House.Instance().ShowAllFloor();
            House.Instance().UpdateOuterWallTransparency(false);
        }
    }
}
