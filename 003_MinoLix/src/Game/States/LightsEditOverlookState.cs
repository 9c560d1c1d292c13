/*
 * Runs light editing from an overhead orbit camera, adding camera controls on top of the light
 * selection and gizmo handling inherited from LightsEditState. Each input handler first offers the
 * event to the base class and only uses it for the camera when the base returns false. Right drag
 * orbits around m_vLookAtPos, middle drag pans, and scroll or held W/S/A/D/Q/E zoom, strafe and
 * turn. Enter frames either every floor or the current one, which fills m_vLookAtPos and
 * m_vStartPos, and PrivateMoveCamera later uses both to limit zooming. Coming back from a save
 * that was opened from this state skips the camera and floor setup.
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

    class LightsEditOverlookState : LightsEditState, IOverlookFloorSelectable
    {
        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);
            // A SaveState whose PreState is this object means the user is returning from a save
            // begun here, so camera, level visibility and floor framing are left as they were.
            // GlobalShowLight below is still set on every entry.
            if (!(PreState is SaveState saveState && saveState.PreState == this))
            {
                CameraManager.Instance().SwitchCamera(CameraState.OverlookState);
                LevelManager.Instance().ShowLevel(false);
                UIController.Instance().GetView<LightsEditView>().ShowInOverlookState();
                // Fills m_vLookAtPos and m_vStartPos, which every orbit and zoom check below
                // depends on. Until this runs, both are zero.
                InitFloorAndCamera();
                // Window and door shadows are turned off (false) in this view, whereas the roam
                // state uses the command's default. Furniture shadows use the default here too.
                ShadowManager.Instance().UpdateShadow(new ShadowCommand(ShadowType.WinDoor, false));
                ShadowManager.Instance().UpdateShadow(new ShadowCommand(ShadowType.Furniture));
                (UserData as StateCallBackFunc)?.Invoke();
                UIController.Instance().GetView<MiniMapView>().InitFloorDropDown();
            }
            SpawnManager.GlobalShowLight = true;
        }

        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);
        }
        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            // The base class, which holds the move gizmo, wins. Only a move it leaves unhandled
            // reaches the camera, and the method reports true either way.
            switch (base.OnMouseMove(pos, ePressedKey))
            {
                case true:
                    return true;
                default:
                    switch (ePressedKey)
                    {
                        case PressedKey.Right:
                            {
                                // The pixel delta since the last event is divided by 50 and then
                                // multiplied by 20, which is 0.4 per pixel. A 100-pixel horizontal
                                // drag gives moveDelta (2, 0) and rotation (40, 0). m_vRightPos is
                                // first seeded in OnRButtonDown.
                                var moveDelta = ((Vector2)pos - m_vRightPos) / 50f;
                                m_vRightPos = pos;
                                m_bMovingCamera = true;
                                var rotation = moveDelta * 20f;
                                // m_bRotate stays set once orbiting starts, so the rest of the
                                // drag rotates without the threshold check. OnRButtonUp clears it.
                                if (m_bRotate)
                                {
                                    CameraManager.Instance().Current.CameraRotate(rotation, m_vLookAtPos);
                                }
                                else
                                {
                                    if (m_bRButtonSelect)
                                    {
                                        // With m_bRButtonSelect set, orbiting begins only when a
                                        // component exceeds 1.0, which needs more than 2.5 pixels
                                        // in one event (2.5 / 50 * 20 = 1.0). m_vRightPos has
                                        // already been updated, so smaller movement is dropped
                                        // rather than accumulated.
                                        if (Mathf.Abs(rotation.x) > 1.0f || Mathf.Abs(rotation.y) > 1.0f)
                                        {
                                            CameraManager.Instance().Current.CameraRotate(rotation, m_vLookAtPos);
                                            m_bRotate = true;
                                        }
                                        else
                                        {
                                            m_bMovingCamera = false;
                                        }
                                    }
                                    else
                                    {
                                        {
                                            CameraManager.Instance().Current.CameraRotate(rotation, m_vLookAtPos);
                                            m_bRotate = true;
                                        }
                                    }
                                }
                            }
                            break;
                        case PressedKey.Middle:
                            {
                                // Middle drag pans in camera-local space by 1/50 of the pixel
                                // delta. m_vMidPos is seeded by OnMButtonDown and cleared of
                                // motion in OnMButtonUp.
                                var moveDelta = ((Vector2)pos - m_vMidPos) / 50f;
                                m_vMidPos = pos;
                                m_bMovingCamera = true;
                                CameraManager.Instance().Current.CameraPositionMove(moveDelta, Space.Self);
                            }
                            break;
                    }
                    return true;
            }
        }

        /// <summary>
        /// Adds no keys of its own. Delete and Ctrl+Y/Ctrl+Z come from LightsEditState, and the
        /// base result is passed straight through.
        /// </summary>
        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            switch (base.OnKeyDown(key, eKeyStat))
            {
                case true:
                    return true;
                default:
                    break;
            }
            return false;
        }

        public override bool OnMouseScroll(float delta)
        {
            // LightsEditState has no scroll handler, so this is BaseState's. A positive delta
            // zooms in, and zero or negative zooms out, both still subject to PrivateMoveCamera's
            // limits.
            switch (base.OnMouseScroll(delta))
            {
                case true:
                    return true;
                default:
                    if (delta > 0.0f)
                    {
                        PrivateMoveCamera(CameraMoveState.In);
                    }
                    else
                    {
                        PrivateMoveCamera(CameraMoveState.Out);
                    }
                    break;
            }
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
            // Only unmodified holds move the camera, so Ctrl combinations never also pan or zoom.
            if (eKeyStat == PressedKey.None)
            {
                switch (key)
                {
                    case KeyCode.W:
                        m_bMovingCamera = true;
                        PrivateMoveCamera(CameraMoveState.In);
                        break;
                    case KeyCode.S:
                        m_bMovingCamera = true;
                        PrivateMoveCamera(CameraMoveState.Out);
                        break;
                    case KeyCode.A:
                        m_bMovingCamera = true;
                        PrivateMoveCamera(CameraMoveState.Left);
                        break;
                    case KeyCode.D:
                        m_bMovingCamera = true;
                        PrivateMoveCamera(CameraMoveState.Right);
                        break;
                    case KeyCode.Q:
                        m_bMovingCamera = true;
                        // Q and E orbit by a fixed 20 around the same look-at point that right
                        // drag uses.
                        CameraManager.Instance().Current.CameraRotate(new Vector2(-20.0f, 0.0f), m_vLookAtPos);
                        break;
                    case KeyCode.E:
                        m_bMovingCamera = true;
                        CameraManager.Instance().Current.CameraRotate(new Vector2(20.0f, 0.0f), m_vLookAtPos);
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// Decides whether a requested move is allowed before handing it to the current camera
        /// controller. Scroll and W/S/A/D go through here, while Q/E and drags call the controller
        /// directly.
        /// </summary>
        private void PrivateMoveCamera(CameraMoveState state)
        {
            var ctl = CameraManager.Instance().Current;
            var pos = ctl.GetPosition();
            var getForward = ctl.GetCamera().transform.forward;
            var toLookAtPos = (m_vLookAtPos - pos).normalized;
            var distance = Vector3.Distance(pos, m_vLookAtPos);
            // This is the look-at-to-start distance from the last framing, and it serves as the
            // reference for the zoom-out limit.
            var distanceFromTarget = Vector3.Distance(m_vLookAtPos, m_vStartPos);
            bool move = false;
            if (state == CameraMoveState.In)
            {
                // Zooming in is refused only when the camera is both below the look-at point and
                // facing away from it (dot product not positive).
                if (Vector3.Dot(getForward, toLookAtPos) > 0 || pos.y >= m_vLookAtPos.y)
                {
                    move = true;
                }
            }
            else if (state == CameraMoveState.Out && distance < distanceFromTarget + 5f)
            {
                // Zoom-out stops 5 units past the framing distance. If the start point is 20 units
                // from the look-at point, zooming out works until the camera is 25 away.
                move = true;
            }
            else if (state == CameraMoveState.Left || state == CameraMoveState.Right)
            {
                move = true;
            }

            // Any move state not matched above leaves move false and is dropped.
            if (move)
            {
                CameraManager.Instance().Current.CameraPositionMove(state);
            }
        }
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            // Skirting lines facing the camera are recomputed every frame, because which faces
            // point at the camera changes as it orbits.
            UpdateSkirtingLine();
        }
        private void InitFloorAndCamera()
        {
            // ForceShowAllFloor frames the whole house. Otherwise only the current floor is framed
            // and shown.
            if (House.Instance().ForceShowAllFloor)
            {
                House.Instance().ShowAllFloor();
                LookAllFloor();
            }
            else
            {
                LookOneFloor();
                House.Instance().OnlyShowFloor(House.Instance().GetCurrentFloor());
            }
            // Outer walls are made transparent (true) for the overhead view, while the roam state
            // passes false.
            House.Instance().UpdateOuterWallTransparency(true);
        }

        private void UpdateSkirtingLine()
        {
            var mainCamera = CameraManager.Instance().GetCamera();
            House.Instance().HideFaceSkirtingLine(mainCamera);
        }

        public void LookAllFloor()
        {
            // Public. Each call replaces both the orbit pivot and the zoom-out reference at once.
            OverlookState.LookAllFloor(out m_vLookAtPos, out m_vStartPos);
        }

        public void LookOneFloor()
        {
            OverlookState.LookOneFloor(out m_vLookAtPos, out m_vStartPos);
        }

        /// <summary>
        /// Pivot for right-drag and Q/E orbiting and the target for the zoom checks. It is zero
        /// until InitFloorAndCamera or a Look call sets it.
        /// </summary>
        private Vector3 m_vLookAtPos = Vector3.zero;
        /// <summary>
        /// Start point of the last framing. Its distance to m_vLookAtPos plus 5 caps how far the
        /// camera can zoom out.
        /// </summary>
        private Vector3 m_vStartPos = Vector3.zero;
    }
}
