/*
 * Wall-face tool viewing state. On entry it switches to the back-look camera, hides the level,
 * ceilings and furniture, turns off door, window and furniture shadows, and frames one or all
 * floors. Framing fills the orbit centre, m_vLookAtPos, and the starting point, m_vStartPos, which
 * the camera handlers then use. Each tick advances spawning and shadows and hides skirting lines
 * for the current camera. Mouse and key handlers orbit, pan and dolly the camera. Every handler
 * returns true, marking the input as handled, and left clicks and key down/up do nothing else.
 */
using MinoLix.Game.State;
using MinoLix.Game.HouseManager;
using UnityEngine;
using MinoLix.CameraMgr;
using MinoLix.UIMgr;
using MinoLix.WallFace;
using MinoLix.Main;
using MinoLix.Tool;
using MinoLix.Core;
using MinoLix.Edit3D;
namespace MinoLix.Game.States
{
    public class WallFaceToolEnterState : BaseState
    {
        public WallFaceToolEnterState()
        {

        }

        /// <summary>
        /// m_vLookAtPos is the orbit and dolly centre. m_vStartPos is the framed start position,
        /// used only to cap downward movement. Both stay zero until InitFloorAndCamera runs in
        /// Enter.
        /// </summary>
        Vector3 m_vLookAtPos = Vector3.zero;
        Vector3 m_vStartPos = Vector3.zero;

        //移动视角参数
        protected Vector2 m_vMidPos = Vector2.zero;

        //旋转视角参数
        protected Vector2 m_vRightPos = Vector3.zero;

        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);
            // The view is given the state this tool was entered from.
            TSingleton<UIController>.Instance().GetView<WallFaceToolEnterView>().SetPreState(PreState);
            TSingleton<CameraManager>.Instance().SwitchCamera(CameraState.BackLook);

            TSingleton<LevelManager>.Instance().ShowLevel(false, true);

            TSingleton<House>.Instance().IsShowDropCeiling = false;
            TSingleton<House>.Instance().IsShowCeiling = false;
            TSingleton<House>.Instance().IsShowFurniture = false;
            // This must run before any input handling, because it sets the look-at and start
            // points the camera handlers depend on.
            InitFloorAndCamera();
            TSingleton<ShadowManager>.Instance().UpdateShadow(new ShadowCommand(ShadowType.WinDoor, false));
            TSingleton<ShadowManager>.Instance().UpdateShadow(new ShadowCommand(ShadowType.Furniture, false));
            TSingleton<UIHelper>.Instance().ShowWallFaceToolEnterView(true);

        }

        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);

            TSingleton<UIController>.Instance().GetView<Edit3DView>().UpdateByShowStates();
            TSingleton<UIHelper>.Instance().ShowWallFaceToolEnterView(false);
        }

        public override void Tick(float deltaTime)
        {
            // The base tick runs first, then spawning, shadows and the skirting-line update.
            base.Tick(deltaTime);

            TSingleton<SpawnManager>.Instance().Tick(deltaTime);
            TSingleton<ShadowManager>.Instance().Tick();
            UpdateSkirtingLine();
        }

        public override bool OnLButtonDown(Vector3 pos)
        {
            return true;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            return true;
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            // Only x and y of the press are kept, as the starting point for right-drag rotation.
            m_vRightPos = pos;
            return true;
        }

        public override bool OnRButtonUp(Vector3 pos)
        {
            return true;
        }

        public override bool OnMButtonDown(Vector3 pos)
        {
            m_vMidPos = pos;
            return true;
        }

        public override bool OnMButtonUp(Vector3 pos)
        {
            return true;
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            // The base handler gets the first chance. If it consumes the move, no camera change
            // happens here.
            if (base.OnMouseMove(pos, ePressedKey))
            {
                return true;
            }
            switch (ePressedKey)
            {
                case PressedKey.RButtonDown:
                    {
                        // Rotation is the pixel delta divided by 50, then times 20. For example, a
                        // 100 px move right gives (2,0) and a rotation input of (40,0) around the
                        // look-at point. The stored point is then advanced so each move applies
                        // only its own delta.
                        Vector2 vClick = ((Vector2)pos - m_vRightPos) / 50f;
                        m_vRightPos = pos;
                        Vector2 rotationSpeed = vClick * 20f;
                        TSingleton<CameraManager>.Instance().Current.CameraRotate(rotationSpeed, m_vLookAtPos);
                    }

                    break;
                case PressedKey.MButtonDown:
                    {
                        // Panning uses the pixel delta divided by 50 in the camera's own space.
                        // For example, 50 px up pans by (0,1).
                        Vector2 vClick = ((Vector2)pos - m_vMidPos) / 50f;
                        m_vMidPos = pos;

                        TSingleton<CameraManager>.Instance().Current.CameraPositionMove(vClick, Space.Self);
                    }

                    break;
                default:
                    break;
            }
            return true;
        }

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
            // Positive scroll moves UP. Zero or negative scroll moves Down, so both still pass the
            // limits in PrivateMoveCamera.
            if (delta > 0)
            {
                PrivateMoveCamera(CameraMoveState.UP);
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

            // Keys act only when no mouse button state is reported, so holding keys while dragging
            // does not also move the camera.
            if (eKeyStat == PressedKey.None)
            {
                switch (key)
                {
                    case KeyCode.W:
                        PrivateMoveCamera(CameraMoveState.UP);
                        break;
                    case KeyCode.S:
                        PrivateMoveCamera(CameraMoveState.Down);
                        break;
                    case KeyCode.A:
                        PrivateMoveCamera(CameraMoveState.Left);
                        break;
                    case KeyCode.D:
                        PrivateMoveCamera(CameraMoveState.RigHT);
                        break;
                    case KeyCode.Q:
                        // Q and E rotate by a fixed -20 or +20 horizontal step around the look-at
                        // point for each held-key call.
                        TSingleton<CameraManager>.Instance().Current.CameraRotate(new Vector2(-20f, 0.0f), m_vLookAtPos);
                        break;
                    case KeyCode.E:
                        TSingleton<CameraManager>.Instance().Current.CameraRotate(new Vector2(20f, 0.0f), m_vLookAtPos);
                        break;
                    default:
                        break;
                }
            }
            return true;
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {

            return true;
        }

        private void PrivateMoveCamera(CameraMoveState state)
        {
            var current = TSingleton<CameraManager>.Instance().Current;
            var position = current.GetPosition();
            var camDirection = current.GetCamera().transform.forward;
            // newDirection points from the camera to the orbit centre. The distances compare how
            // far the camera is now with how far the framed start was.
            var newDirection = (m_vLookAtPos - position).normalized;
            var currentDistance = Vector3.Distance(position, m_vLookAtPos);
            var StartDistance = Vector3.Distance(m_vLookAtPos, m_vStartPos);
            bool bCanMove = false;
            if (state == CameraMoveState.UP)
            {
                // UP is allowed while the camera faces the centre (positive dot product) or sits
                // at or above its height. For example, a camera below the centre and facing away
                // cannot move UP.
                if (Vector3.Dot(camDirection, newDirection) > 0 || position.y >= m_vLookAtPos.y)
                {
                    bCanMove = true;
                }
            }
            else if (state == CameraMoveState.Down)
            {
                // 当摄像机距视线中心点小于（摄像机初始位置与视线中心点距离+1米）的时候，设置摄像机不可向下移动
                if (currentDistance < StartDistance + 1)
                {
                    bCanMove = true;
                }
            }
            else if (state == CameraMoveState.Left || state == CameraMoveState.RigHT)
            {
                // Sideways movement has no limit.
                bCanMove = true;
            }
            if (bCanMove)
                TSingleton<CameraManager>.Instance().Current.CameraPositionMove(state);
        }
        private void InitFloorAndCamera()
        {
            // ForceShowAllFloor decides whether every floor is shown and framed, or only the
            // current one.
            if (TSingleton<House>.Instance().ForceShowAllFloor)
            {
                TSingleton<House>.Instance().ShowAllFloor();
                LookAllFloor();
            }
            else
            {
                var floor = TSingleton<House>.Instance().GetCurrentFloor();
                TSingleton<House>.Instance().OnlyShowFloor(floor);
                LookOneFloor();
            }
            // Outer-wall transparency is refreshed after the visible floors change.
            TSingleton<House>.Instance().UpdateOuterWallTransparency(true);
        }

        public void LookAllFloor()
        {
            // OverlookState's framing helpers write both points through out parameters.
            OverlookState.LookAllFloor(out m_vLookAtPos, out m_vStartPos);
        }

        public void LookOneFloor()
        {
            OverlookState.LookOneFloor(out m_vLookAtPos, out m_vStartPos);
        }

        void UpdateSkirtingLine()
        {
            Camera camera = TSingleton<CameraManager>.Instance().GetCamera();
            // Run each tick, so skirting lines are re-evaluated against the camera as it moves.
            TSingleton<House>.Instance().HideFaceSkirtingLine(camera);
        }
    }
}
