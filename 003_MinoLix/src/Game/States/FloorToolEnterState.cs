/*
 * Sets up a top-down view of the current floor for the floor tool and handles its camera input.
 * Enter either applies the result of a tile edit, when coming back from FloorTileEditState, or
 * records the state to return to. It then switches to the top camera, hides ceilings, drop
 * ceilings and furniture, frames the floor with InitCameraPos and turns off window/door and
 * furniture shadows. Middle-drag pans and the scroll wheel moves the camera, while left clicks are
 * swallowed.
 */
using MinoLix.CameraMgr;
using MinoLix.Core;
using MinoLix.Game.AreaOpe;
using MinoLix.Game.HouseManager;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.Main;
using MinoLix.Tool;
using MinoLix.FloorTile;
using MinoLix.UIMgr;
using UnityEngine;

namespace MinoLix.Game.States
{
    class FloorToolEnterState : BaseState
    {
        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);

            // Coming back from tile editing, the current floor's areas are clipped and the house
            // rebuilt; from any other state both views are given the previous state instead.
            if (PreState is FloorTileEditState)
            {
                TSingleton<AreaOperation>.Instance().ClipFloorAreas(
                    TSingleton<House>.Instance().GetCurrentFloor());
                TSingleton<House>.Instance().Create();

            }
            else
            {
                TSingleton<UIController>.Instance().GetView<FloorToolEnterView>().SetPreState(PreState);
                TSingleton<UIController>.Instance().GetView<FloorTileEditView>().SetPreState(PreState);
            }

            TSingleton<CameraManager>.Instance().SwitchCamera(CameraState.TopViewCamera);
            TSingleton<LevelManager>.Instance().ShowLevel(false, true);

            TSingleton<House>.Instance().IsShowDropCeiling = false;
            TSingleton<House>.Instance().IsShowCeiling = false;
            TSingleton<House>.Instance().IsShowFurniture = false;

            // Called after SwitchCamera because InitCameraPos only acts when the current camera is
            // a TopViewCamera.
            InitCameraPos();

            TSingleton<ShadowManager>.Instance().UpdateShadow(new ShadowCommand(ShadowType.WinDoor, false));
            TSingleton<ShadowManager>.Instance().UpdateShadow(new ShadowCommand(ShadowType.Furniture, false));

            TSingleton<UIHelper>.Instance().ShowFloorToolEnterView(true);
        }

        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);
            TSingleton<UIHelper>.Instance().ShowFloorToolEnterView(false);
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            // Spawn and shadow updates run every frame while this state is active.
            TSingleton<SpawnManager>.Instance().Tick(deltaTime);
            TSingleton<ShadowManager>.Instance().Tick();
        }

        public override bool OnLButtonDown(Vector3 pos)
        {
            // Left clicks are consumed without reaching the base state.
            return true;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            return true;
        }

        public override bool OnMButtonDown(Vector3 pos)
        {
            TopViewCamera camera = TSingleton<CameraManager>.Instance().Current as TopViewCamera;
            if (camera == null) return false;
            // Stores the world point under the cursor as the anchor for middle-button panning in
            // OnMouseMove.
            m_vPressedInWorld = camera.GetCamera().ScreenToWorldPoint(pos);
            return true;
        }
        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if (base.OnMouseMove(pos, ePressedKey))
            {
                return true;
            }
            if (ePressedKey == PressedKey.Middle)
            {
                TopViewCamera camera = TSingleton<CameraManager>.Instance().Current as TopViewCamera;
                if (camera == null) return false;
                // Panning by the negative world offset keeps the grabbed point under the cursor;
                // the anchor is then re-sampled so each move applies only the new offset.
                Vector3 offset = camera.GetCamera().ScreenToWorldPoint(pos) - m_vPressedInWorld;
                camera.SetMoveDistance(new Vector2(-offset.x, -offset.z));

                camera.CameraPositionMove(CameraMoveState.CameraMoveTo);
                m_vPressedInWorld = camera.GetCamera().ScreenToWorldPoint(pos);
            }
            return true;
        }

        protected Vector3 m_vPressedInWorld = Vector3.zero;
        public override bool OnMouseScroll(float delta)
        {
            // The base state is not consulted here; a positive delta moves the camera down and any
            // other value moves it up.
            if (Mathf.Sign(delta) > 0f)
            {
                TSingleton<CameraManager>.Instance().Current.CameraPositionMove(CameraMoveState.MoveCameraDown);
            }
            else
            {
                TSingleton<CameraManager>.Instance().Current.CameraPositionMove(CameraMoveState.MoveCameraUp);
            }
            return true;
        }
        public void InitCameraPos()
        {
            TopViewCamera camera = TSingleton<CameraManager>.Instance().Current as TopViewCamera;
            if (camera == null) return;

            Camera oCamera = camera.GetCamera();
            if (oCamera != null)
            {
                Floor currentFloor = TSingleton<House>.Instance().GetCurrentFloor();
                TSingleton<House>.Instance().OnlyShowFloor(currentFloor);

                Rect rect = currentFloor.GetBound();

                // The larger of the bound's y and x extents sets the zoom; orthographicSize is
                // half the visible height, so 0.7 of the side shows 1.4 times it, and an 8 × 12
                // bound gives size 8.4.
                float longestXY = rect.max.y - rect.min.y;
                float shortestXY = rect.max.x - rect.min.x;

                if (shortestXY <= longestXY)
                {
                    oCamera.orthographicSize = longestXY * 0.7f;
                }
                else
                {
                    oCamera.orthographicSize = shortestXY * 0.7f;
                }
                Vector3 Pos = CGMath.Vector2ToVector3(rect.center, 0f);

                // The camera sits 10 units above the top of the floor; a floor starting at 0 with
                // height 2.8 puts it at 12.8.
                float posy = currentFloor.GetStartHeight() + currentFloor.GetHeight() + 10f;
                oCamera.transform.position = new Vector3(Pos.x, posy, Pos.z);
            }
        }
    }
}
