/*
 * Runs the top-down view of the lights editing mode. On a fresh entry it switches to the top-view
 * camera and hides the level. It then shows only the current floor, turns off window/door and
 * furniture shadows, and runs an optional callback; a return from a save opened here skips that
 * setup. Mouse clicks are swallowed. The middle button drags the view so the grabbed world point
 * stays under the cursor, and the wheel zooms unless a button is held.
 */
using MinoLix.CameraMgr;
using MinoLix.Core;
using MinoLix.Game.HouseManager;
using MinoLix.Game.State;
using MinoLix.LightsEdit;
using MinoLix.Main;
using MinoLix.Tool;
using MinoLix.UIMgr;
using UnityEngine;

namespace MinoLix.Game.States
{
    internal class LightsEditTopViewState : LightsEditState, ITopViewStateFloorSelectable
    {
        /// <summary>
        /// World point under the cursor at the last middle-button press or drag step; each drag
        /// step measures its offset from here and then resets it, so offsets never accumulate.
        /// </summary>
        private Vector3 m_vPressedInWorld = Vector3.zero;

        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);

            // A SaveState whose PreState is this state means the user saved from here and is
            // coming back, so camera, floor and shadow setup are left as they were.
            var preState = PreState as SaveState;
            if (preState == null || preState.PreState != this)
            {
                TSingleton<CameraManager>.Instance().SwitchCamera(CameraState.TopViewCamera);
                TSingleton<LevelManager>.Instance().ShowLevel(false);

                UIController.Instance().GetView<LightsEditView>().ShowInTopViewState();
                InitFloorAndCamera();

                TSingleton<ShadowManager>.Instance().UpdateShadow(new ShadowCommand(ShadowType.WinDoor, false));
                TSingleton<ShadowManager>.Instance().UpdateShadow(new ShadowCommand(ShadowType.Furniture, false));

                (UserData as StateCallBackFunc)?.Invoke();
            }

            // Runs on every entry, including returns from saving; Exit hides the same view again.
            TSingleton<UIHelper>.Instance().ShowLightsEditTopView(true);
            UIController.Instance().GetView<Edit3D.MiniMapView>().InitFloorDropDown();
        }

        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);
            TSingleton<UIHelper>.Instance().ShowLightsEditTopView(false);
        }

        /// <summary>
        /// All four click handlers consume the event without calling the base class, so clicks
        /// never reach base handling in this view.
        /// </summary>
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
            return true;
        }

        public override bool OnRButtonUp(Vector3 pos)
        {
            return true;
        }

        public override bool OnMButtonDown(Vector3 pos)
        {
            base.OnMButtonDown(pos);

            TopViewCamera camera = TSingleton<CameraManager>.Instance().Current as TopViewCamera;
            if (camera == null)
                return false;

            m_vPressedInWorld = camera.GetCamera().ScreenToWorldPoint(pos);

            return true;
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if (base.OnMouseMove(pos, ePressedKey))
                return true;

            if (ePressedKey == PressedKey.MOUSE_MIDDLE)
            {
                TopViewCamera camera = TSingleton<CameraManager>.Instance().Current as TopViewCamera;
                if (camera == null)
                    return false;

                var worldPosition = camera.GetCamera().ScreenToWorldPoint(pos);
                // Offset from the previous step's world point; moving the camera by its negation
                // in x and z keeps the grabbed point under the cursor, e.g. dragging 2 units
                // toward +x shifts the camera 2 units toward -x.
                Vector3 offset = worldPosition - m_vPressedInWorld;
                camera.SetMoveDistance(new Vector2(-offset.x, -offset.z));
                camera.CameraPositionMove(CameraMoveState.Relative);


                // Sampled again after the move, because the camera has shifted and the same screen
                // point now maps to a different world point.
                m_vPressedInWorld = camera.GetCamera().ScreenToWorldPoint(pos);
                m_bMovingCamera = true;
            }

            return true;
        }

        public override bool OnMouseScroll(float delta)
        {
            if (base.OnMouseScroll(delta))
                return true;

            // Zoom is ignored while any mouse button is held, so it never mixes with a drag.
            if (m_bRightButtonDown || m_bLeftButtonDown || m_bMidButtonDown)
                return true;


            // Mathf.Sign returns 1 for zero, so a zero delta zooms in.
            if (Mathf.Sign(delta) > 0)
                TSingleton<CameraManager>.Instance().Current.CameraPositionMove(CameraMoveState.ZoomIn);
            else
                TSingleton<CameraManager>.Instance().Current.CameraPositionMove(CameraMoveState.ZoomOut);
            return true;
        }

        public void InitFloorAndCamera()
        {
            // Camera position comes from TopViewState's shared initialiser before the current
            // floor is isolated and the lights view is refreshed for it.
            TopViewState.InitCameraPos();

            Floor currFloor = TSingleton<House>.Instance().GetCurrentFloor();
            TSingleton<House>.Instance().OnlyShowFloor(currFloor);
            UIController.Instance().GetView<LightsEditView>().UpdateUIByFloor(currFloor);
        }
    }
}
