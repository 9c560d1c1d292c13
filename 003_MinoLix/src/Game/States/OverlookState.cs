/*
 * Provides a free-orbit 3D view of the whole house or of one floor. Entry frames the camera with
 * LookAllFloor or LookOneFloor, which store a look-at point and a start position in two fields.
 * Right drag and Q/E orbit around the look-at point, middle drag and A/D pan, and the wheel or W/S
 * zoom through PrivateMoveCamera, whose limits also use those fields. m_bMovingCamera marks drags
 * and held keys, so button-up and key-up handlers can consume the release. Light shadows are
 * closed while in this state and recovered on exit.
 */
using MinoLix.CameraMgr;
using MinoLix.Core;
using MinoLix.Edit3D;
using MinoLix.Game.HouseManager;
using MinoLix.Game.State;
using MinoLix.Main;
using MinoLix.UIMgr;
using MinoLix.WebPage;
using UnityEngine;

namespace MinoLix.Game.States
{
    internal class OverlookState : ThreeDState, IOverlookFloorSelectable
    {
        /// <summary>
        /// Point the camera orbits around and the reference for zoom limits; set only by the
        /// framing methods.
        /// </summary>
        private Vector3 m_vLookAtPos = Vector3.zero;
        /// <summary>
        /// Camera position chosen by framing; zooming out stops 5 units beyond this position's
        /// distance from the look-at point.
        /// </summary>
        private Vector3 m_vStartPos = Vector3.zero;

        public OverlookState() : base()
        {
        }

        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);

            SaveState preState = PreState as SaveState;
            // A return from a SaveState entered from here skips camera, floor and
            // model-replacement setup and only closes light shadows again, since Exit recovered
            // them.
            if (preState == null || preState.PreState != this)
            {
                TSingleton<CameraMgr.CameraManager>.Instance().SwitchCamera(CameraState.OverlookCamera);
                TSingleton<LevelManager>.Instance().ShowLevel(false);

                // Flags the Edit3D model that the camera changed and posts the change.
                var model = TSingleton<UIController>.Instance().GetModel<Edit3DView, Edit3DModel>();
                model.IsCameraSwitch = true;
                model.PostChanged();

                TSingleton<UIController>.Instance().GetView<Edit3DView>().ShowInOverlookState();
                InitFloorAndCamera();

                CloseLightShadow();

                (UserData as StateCallBackFunc)?.Invoke();

                // After a model replacement load, the replacement is finished, the house model web
                // view is closed and the flag is cleared, so the next entry does not repeat it.
                if (TSingleton<House>.Instance().IsReplaceHouseModel)
                {
                    Debug.Log("IsReplaceHouseModel true");
                    TSingleton<House>.Instance().OnFinishReplaceModel();
                    TSingleton<UIController>.Instance().GetView<HouseModelWebView>().Close();

                    TSingleton<House>.Instance().IsReplaceHouseModel = false;
                }
            }
            else
            {
                CloseLightShadow();
            }
        }

        public override void Exit(BaseState NextState)
        {
            // Shadows are recovered before the base exit runs.
            RecoverLightShadow();
            base.Exit(NextState);
        }

        public override bool OnRButtonUp(Vector3 pos)
        {
            // A release that ends a camera drag is consumed and clears the flag, so the base class
            // does not treat it as a click.
            if (m_bMovingCamera)
            {
                m_bMovingCamera = false;
                return true;
            }
            
            return base.OnRButtonUp(pos);
        }

        public override bool OnMButtonUp(Vector3 pos)
        {
            if (m_bMovingCamera)
            {
                m_bMovingCamera = false;
                return true;
            }

            return base.OnMButtonUp(pos);
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if (base.OnMouseMove(pos, ePressedKey))
                return true;

            switch (ePressedKey)
            {
                case PressedKey.MOUSE_RIGHT:
                    {
                        // Per-event offset: dividing by 50 and then scaling by 20 gives 0.4 per
                        // pixel, so a 5-pixel step gives a rotation offset of 2.
                        Vector3 vMouseOffset = (pos - m_vRightPos) / 50f;
                        m_vRightPos = pos;

                        m_bMovingCamera = true;

                        Vector2 rotateOffset = vMouseOffset * 20f;
                        // Once orbiting has started, every later step orbits around the look-at
                        // point without a threshold.
                        if (m_bRotate)
                        {
                            TSingleton<CameraManager>.Instance().Current.CameraRotate(rotateOffset, m_vLookAtPos);
                        }
                        else if (null != m_RDownHit.HitObject3D)
                        {
                            // A right press that hit a 3D object starts orbiting only when a step
                            // exceeds 1 on either axis, i.e. more than 2.5 pixels. Smaller steps
                            // clear m_bMovingCamera, so the release can still reach the base
                            // handler.
                            if (Mathf.Abs(rotateOffset.x) > 1f ||
                                Mathf.Abs(rotateOffset.y) > 1f)
                            {
                                TSingleton<CameraManager>.Instance().Current.CameraRotate(rotateOffset, m_vLookAtPos);
                                m_bRotate = true;
                            }
                            else
                                m_bMovingCamera = false;
                        }
                        else
                        {
                            // A press on empty space orbits at once.
                            TSingleton<CameraManager>.Instance().Current.CameraRotate(rotateOffset, m_vLookAtPos);
                            m_bRotate = true;
                        }
                    }
                    break;
                case PressedKey.MOUSE_MIDDLE:
                    {
                        // Middle drag pans in the camera's own space by 1/50 of the pixel offset,
                        // so 50 pixels move 1 unit.
                        Vector3 vMouseOffset = (pos - m_vMidPos) / 50f;
                        m_vMidPos = pos;

                        m_bMovingCamera = true;

                        TSingleton<CameraManager>.Instance().Current.CameraPositionMove(vMouseOffset, Space.Self);
                    }
                    break;
            }

            return true;
        }

        public override bool OnMouseScroll(float delta)
        {
            if (base.OnMouseScroll(delta))
                return true;
            
            // Any non-positive delta, including zero, zooms out.
            if (delta > 0)
                PrivateMoveCamera(CameraMoveState.ZoomIn);
            else
                PrivateMoveCamera(CameraMoveState.ZoomOut);

            return true;
        }

        public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
        {
            if (base.OnKeyHold(key, eKeyStat))
                return true;

            // Camera keys act only when no mouse button is held; the event is consumed either way.
            if (eKeyStat == PressedKey.NULL)
            {
                switch (key)
                {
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
                        // Q and E orbit horizontally by a fixed 20 per held-key call around the
                        // look-at point, not scaled by frame time.
                        TSingleton<CameraManager>.Instance().Current.CameraRotate(new Vector2(-20f, 0), m_vLookAtPos);
                        break;
                    case KeyCode.E:

                        m_bMovingCamera = true;
                        TSingleton<CameraManager>.Instance().Current.CameraRotate(new Vector2(20f, 0), m_vLookAtPos);
                        break;
                    case KeyCode.W:
                        m_bMovingCamera = true;
                        PrivateMoveCamera(CameraMoveState.ZoomIn);
                        break;
                    case KeyCode.S:
                        m_bMovingCamera = true;
                        PrivateMoveCamera(CameraMoveState.ZoomOut);
                        break;
                }
                // Runs for every held key; ArrowMove returns false for keys other than the four
                // arrows.
                ArrowMove(key);
                return true;
            }

            return true;
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            if (base.OnKeyUp(key, eKeyStat))
                return true;

            // Releasing any camera key clears the move flag, even while another is still held.
            switch (key)
            {
                case KeyCode.A:
                case KeyCode.D:
                case KeyCode.Q:
                case KeyCode.E:
                case KeyCode.W:
                case KeyCode.S:

                    m_bMovingCamera = false;
                    break;
            }

            return true;
        }

        protected override bool ArrowMove(KeyCode key)
        {
            // Arrow movement applies only to a valid selected object placed on a wall.
            if (!ValidArrowMove())
                return false;

            if (m_arrowMoveObj.GetSpawnInfo().GetPlaceType() != PlaceType.Wall)
                return false;


            Vector3 pos = new Vector3();

            switch (key)
            {
                // Left arrow moves along the object's right axis and right arrow against it; up
                // and down follow its up axis.
                case KeyCode.LeftArrow:
                    pos = m_arrowMoveObj.GetTransform().right;
                    break;
                case KeyCode.RightArrow:
                    pos = -m_arrowMoveObj.GetTransform().right;
                    break;
                case KeyCode.UpArrow:
                    pos = m_arrowMoveObj.GetTransform().up;
                    break;
                case KeyCode.DownArrow:
                    pos = -m_arrowMoveObj.GetTransform().up;
                    break;
                default:
                    return false;
            }

            // Speed is 0.5 units per second along the chosen axis; at a deltaTime of 0.02 that is
            // 0.01 units per call.
            Vector3 newPos = m_arrowMoveObj.GetPosition() + pos * 0.5f * Time.deltaTime;
            m_arrowMoveObj.SetPosition(newPos);

            return true;
        }

        private void PrivateMoveCamera(CameraMoveState state)
        {
            CameraController cameraController = TSingleton<CameraManager>.Instance().Current;
            Vector3 cameraPos = cameraController.GetPosition();
            Vector3 camForward = cameraController.GetCamera().transform.forward;
            // Unit direction from the camera to the look-at point.
            Vector3 r2c = (m_vLookAtPos - cameraPos).normalized;
            float curDis = Vector3.Distance(cameraPos, m_vLookAtPos);
            float startDis = Vector3.Distance(m_vLookAtPos, m_vStartPos);

            bool bCanMove = false;
            if (state == CameraMoveState.ZoomIn)
            {
                //正方向
                if (Vector3.Dot(camForward, r2c) > 0 || cameraPos.y >= m_vLookAtPos.y)
                {
                    // Zoom in is allowed while the camera faces the look-at point (positive dot
                    // product) or sits at or above its height; the jump skips the remaining
                    // checks.
                    bCanMove = true;
                    goto EXIT;
                }
            }

            // Zoom out is allowed only while the camera is closer than its start distance plus 5:
            // with a start distance of 10, 14.9 still moves and 15 stops. Left and right are never
            // limited. A blocked zoom in matches nothing here and leaves bCanMove false.
            if (state == CameraMoveState.ZoomOut && curDis < startDis + 5f)
                bCanMove = true;
            else if (state == CameraMoveState.Right || state == CameraMoveState.Left)
                bCanMove = true;

            EXIT:
            if (bCanMove)
                TSingleton<CameraManager>.Instance().Current.CameraPositionMove(state);
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            // Skirting line visibility is refreshed every frame against the current camera.
            UpdateSkirtingLine();
        }

        private void UpdateSkirtingLine()
        {
            var camera = TSingleton<CameraManager>.Instance().GetCamera();
            House.Instance().HideFaceSkirtingLine(camera);
        }

        private void InitFloorAndCamera()
        {
            // In the single-floor branch, framing runs before floor visibility is set; both
            // branches then update outer wall transparency.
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

            House.Instance().UpdateOuterWallTransparency(true);
        }

        public void LookAllFloor()
        {
            // These instance wrappers store the framing results in the fields that orbit and zoom
            // read.
            LookAllFloor(out m_vLookAtPos, out m_vStartPos);
        }

        public void LookOneFloor()
        {
            LookOneFloor(out m_vLookAtPos, out m_vStartPos);
        }

        public static void LookAllFloor(out Vector3 lookAtPos, out Vector3 startPos)
        {
            var listFloor = TSingleton<HouseManager.House>.Instance().GetFloors();
            // With one floor or none, this falls back to single-floor framing.
            if (listFloor.Count <= 1)
            {
                LookOneFloor(out lookAtPos, out startPos);
                return;
            }

            // Bounds of all floors are merged into one 2D rectangle; starting from the first floor
            // means the loop re-adds it with no effect.
            Rect rect = listFloor[0].GetBound();
            Vector2 min = rect.min;
            Vector2 max = rect.max;
            for (int i = 0; i < listFloor.Count; i++)
            {
                Rect r = listFloor[i].GetBound();
                min.x = Mathf.Min(r.min.x, min.x);
                min.y = Mathf.Min(r.min.y, min.y);
                max.x = Mathf.Max(r.max.x, max.x);
                max.y = Mathf.Max(r.max.y, max.y);
            }

            rect.min = min;
            rect.max = max;

            var pBottom = listFloor[listFloor.Count - 1];
            var pTop = listFloor[0];

            // Vertical span from the first floor's start height to the top of the last floor, i.e.
            // the last floor's start plus its height.
            float height = pBottom.GetStartHeight() - pTop.GetStartHeight() + pBottom.GetHeight();

            // The horizontal target is the centre of the middle floor by index (index 1 of 3);
            // vertically it sits halfway through the span.
            HouseManager.Floor pCurFloor = listFloor[listFloor.Count / 2];
            lookAtPos = CGMath.Vector2ToVector3(pCurFloor.GetBound().center, pTop.GetStartHeight() + height * 0.5f);

            // heightPer is the span's share of span plus width. The distance blends a 30-degree
            // term for height, a 45-degree term for width and a constant. Example: height 6 and
            // width 10 give heightPer 0.375, hyp 0.875 and length about 2.61 + 7.81 + 3.5 = 13.92.
            float heightPer = height / (height + rect.width);
            float hyp = Mathf.Abs(1.0f - Mathf.Abs(heightPer - 0.5f));

            float length = Mathf.Abs(height * 0.5f) / (float)Mathf.Tan(Mathf.Deg2Rad * 30) * heightPer * 1.34f
                           + Mathf.Abs(rect.width * 0.5f) / (float)Mathf.Tan(Mathf.Deg2Rad * 45) * (1 - (heightPer)) * 2.5f + 4 * hyp;

            // The camera sits length units toward -z and 0.2 of the span above the look-at point,
            // e.g. 1.2 higher for a span of 6.
            startPos = lookAtPos + Vector3.back * length;
            startPos.y = lookAtPos.y + height * 0.2f;

            // Position and a pitch of 10 times heightPer (3.75 in the example) are applied only
            // when the current camera is an OverlookCamera; the out values are set either way.
            if (TSingleton<CameraManager>.Instance().Current is OverlookCamera camera)
            {
                camera.SetPosition(startPos);

                var eulerAngles = new Vector3(10 * heightPer, 0, 0);
                camera.SetEulerRotation(eulerAngles);
            }
        }

        public static void LookOneFloor(out Vector3 lookAtPos, out Vector3 startPos)
        {
            var floor = TSingleton<HouseManager.House>.Instance().GetCurrentFloor();
            Rect rect;
            // A room isolated for display takes priority over the floor's biggest bound.
            if (TSingleton<HouseManager.House>.Instance().CurrentOnlyShowRoom != null)
                rect = TSingleton<HouseManager.House>.Instance().CurrentOnlyShowRoom.Bound;
            else
                rect = floor.GetBiggestBound();

            lookAtPos = CGMath.Vector2ToVector3(rect.center, floor.GetStartHeight());
            
            // Distance is twice the rectangle's height, used both backward and upward, which gives
            // a 45-degree downward view: a rectangle 8 tall puts the camera 16 back and 16 above
            // the floor start.
            float length = rect.size.y * 2;
            startPos = lookAtPos + Vector3.back * length;
            startPos.y = floor.GetStartHeight() + length;

            Vector3 floorForward = (lookAtPos - startPos).normalized;
            // Crossing the forward direction with world right gives an up vector perpendicular to
            // it and tilted upward, so LookRotation yields a pure pitch with no roll.
            Vector3 floorUp = Vector3.Cross(floorForward, Vector3.right);
            Vector3 eulerAngles = Quaternion.LookRotation(floorForward, floorUp).eulerAngles;
            
            // Unlike LookAllFloor, this applies to whatever camera is current.
            TSingleton<CameraManager>.Instance().Current.SetPosition(startPos);
            TSingleton<CameraManager>.Instance().Current.SetEulerRotation(eulerAngles);
        }
    }
}
