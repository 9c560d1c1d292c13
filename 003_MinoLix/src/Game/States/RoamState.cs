/*
 * Runs the 3D walk-through mode. On entry from another camera it switches to the roaming camera,
 * shows the level, flags the camera switch on the Edit3D model, places the camera in the largest
 * room of the current floor and turns on window/door and furniture shadows. Right-drag rotates the
 * view and W/A/S/D walks; both set m_bMovingCamera. While that flag is set, Tick re-resolves the
 * current floor from the character's height, and the next right-button release counts as the end
 * of a drag instead of opening the ceiling menu. Arrow keys slide a selected wall-mounted object
 * across its wall.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using MinoLix.Core;
using MinoLix.Impl;
using MinoLix.Main;
using MinoLix.HUD;
using MinoLix.UIMgr;
using MinoLix.CameraMgr;
using MinoLix.Edit3D;
using MinoLix.Draw2D;
using MinoLix.Game.HouseManager;
using MinoLix.Game.RightMenu;

namespace MinoLix.Game.States
{
    /// <summary>
    /// 漫游状态机
    /// </summary>
    class RoamState : ThreeDState , States.IRoamStateFloorSelectable
    {
        public RoamState()
            : base()
        {
        }

        public override void Enter(State.BaseState PreState, System.Object UserData)
        {
            base.Enter(PreState, UserData);
            UIController.Instance().GetView<Edit3DView>().ShowInRoamState();

            CameraState eCameraState = CameraManager.Instance().GetCurrentCameraState();
            // Camera placement, floor display and shadows run only when arriving from a
            // non-roaming camera, so re-entering while already roaming keeps the current view
            // position.
            if (eCameraState != CameraState.e_RoamingCamera)
            {
                CameraManager.Instance().SwitchCamera(CameraState.e_RoamingCamera);
                LevelManager.Instance().ShowLevel(true, true);

                Edit3DModel model = UIController.Instance().GetModel<Edit3DView, Edit3DModel>();
                model.IsCameraSwitch = true;
                model.PostChanged();

                InitFloorAndCamera();
                ShadowManager.Instance().UpdateShadow(new ShadowCommand(ShadowType.WinDoor, true));
                ShadowManager.Instance().UpdateShadow(new ShadowCommand(ShadowType.Furniture, true));
            }
            (UserData as StateCallBackFunc)?.Invoke();
        }

        public override bool OnRButtonUp(Vector3 pos)
        {
            // A release that ends a right-drag only clears the flag and consumes the event, so
            // rotating the view never pops the ceiling menu; the flag is also set while W/A/S/D is
            // held, so a release during walking is consumed too.
            if (m_bMovingCamera)
            {
                m_bMovingCamera = false;
                return true;
            }

            // After the ceiling menu is shown, the base handler still runs and its result is
            // returned.
            Room ceilingRoom = HitCeiling();
            if (ceilingRoom != null)
            {
                MinoLix.Game.RightMenu.RightMenuParamter paramter = new MinoLix.Game.RightMenu.RightMenuParamter();
                paramter.userData = ceilingRoom;
                RightMenuImplement.Instance().ShowMenu(MinoLix.Game.RightMenu.ERightContentType.Ceiling, paramter, "顶面");
            }

            return base.OnRButtonUp(pos);
        }

        /// <summary>
        /// Casts a ray from the mouse through the current camera against the default layers. Only a
        /// polygon flagged Ceiling counts; its hit point is flattened to 2D and matched to a room
        /// on the current floor. Returns null when nothing is hit, the hit is not a ceiling, or no
        /// room contains the point.
        /// </summary>
        Room HitCeiling()
        {
            Ray ray = CameraManager.Instance().GetCamera().ScreenPointToRay(Input.mousePosition);
            HitResult result;
            if (HitCheck.HSRaycast(ray, out result, HitCheck.DefaultCheckedLayers))
            {
                if (result.HitPolygon != null && result.HitPolygon.PolyFlag == MinoLix.Game.selroRex.PolygonFlags.Ceiling)
                {
                    Vector2 point = CGMath.Vector3ToVector2(result.HitInfo.point);
                    return GetHoverOnRoom(point);
                }
            }
            return null;
        }

        /// <summary>
        /// Scans the current floor's rooms in list order and returns the first whose outline
        /// contains the point by scan-line test, so where rooms overlap the earlier one wins; null
        /// when none match.
        /// </summary>
        Room GetHoverOnRoom(Vector2 point)
        {
            List<Room> rooms = House.Instance().GetCurrentFloor().GetRooms();
            for (int i = 0; i < rooms.Count; ++i)
            {
                bool result = rooms[i].IsPointInRoomByScanLine(point, false);
                if (result)
                {
                    return rooms[i];
                }
            }
            return null;
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if (base.OnMouseMove(pos, ePressedKey))
            {
                return true;
            }

            // Rotation is driven by the delta from the stored right-button position, which is
            // replaced each move so the next delta starts here; moving from (100,200) to (110,195)
            // gives diff (10,-5,0).
            if (PressedKey.e_MouseRight == ePressedKey)
            {
                Vector3 diff = pos - m_vRightPos;
                m_vRightPos = pos;

                m_bMovingCamera = true;
                CameraManager.Instance().GetCtrl(CameraState.e_RoamingCamera).CameraRotation(diff);
            }

            // Returns true whether or not the right button is held, so the move is always treated
            // as handled.
            return true;
        }

        public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
        {
            if (base.OnKeyHold(key, eKeyStat))
            {
                return true;
            }

            // Walking acts only when the reported key state is e_None; each hold callback moves
            // the roaming camera one step and marks it as moving.
            if (PressedKey.e_None == eKeyStat)
            {
                switch (key)
                {
                    case KeyCode.W:
                        {
                            m_bMovingCamera = true;
                            CameraManager.Instance().GetCtrl(CameraState.e_RoamingCamera).CameraPositionMove(CameraMoveState.ForWard);
                        }
                        break;
                    case KeyCode.S:
                        {
                            m_bMovingCamera = true;
                            CameraManager.Instance().GetCtrl(CameraState.e_RoamingCamera).CameraPositionMove(CameraMoveState.Backward);
                        }
                        break;
                    case KeyCode.A:
                        {
                            m_bMovingCamera = true;
                            CameraManager.Instance().GetCtrl(CameraState.e_RoamingCamera).CameraPositionMove(CameraMoveState.Left);
                        }
                        break;
                    case KeyCode.D:
                        {
                            m_bMovingCamera = true;
                            CameraManager.Instance().GetCtrl(CameraState.e_RoamingCamera).CameraPositionMove(CameraMoveState.Right);
                        }
                        break;
                }

                // Arrow keys pass through the switch untouched and are handled here; W/A/S/D also
                // reach ArrowMove, which returns false for them in its default case.
                ArrowMove(key);

                return true;
            }

            return true;
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            if (base.OnKeyUp(key, eKeyStat))
            {
                return true;
            }

            // Releasing any walking key clears the moving flag, which stops Tick's floor checks; a
            // right-drag flag is cleared by the right-button release instead.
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
            // The floor is re-resolved only while the camera is moving, so an idle view does not
            // scan the floors every frame.
            if (m_bMovingCamera)
            {
                UpdateFloorOnMove();
            }
        }

        /// <summary>
        /// Moves only a valid selected object whose spawn info says it is placed on a wall.
        /// Direction comes from the object's own transform (LeftArrow along +right, RightArrow
        /// along -right, Up/Down along ±up), so it slides within the wall's plane.
        /// </summary>
        protected override bool ArrowMove(KeyCode key)
        {
            if (!ValidArrowMove())
            {
                return false;
            }
            if (m_arrowMoveObj.GetSpawnInfo().GetPlaceType() != PlaceType.Wall)
            {
                return false;
            }

            Vector3 dir = new Vector3();
            switch (key)
            {
                case KeyCode.LeftArrow:
                    dir = m_arrowMoveObj.GetTransform().right;
                    break;
                case KeyCode.RightArrow:
                    dir = -m_arrowMoveObj.GetTransform().right;
                    break;
                case KeyCode.UpArrow:
                    dir = m_arrowMoveObj.GetTransform().up;
                    break;
                case KeyCode.DownArrow:
                    dir = -m_arrowMoveObj.GetTransform().up;
                    break;
                default:
                    return false;
            }

            // Speed is 0.5 units per second scaled by frame time; at 60 fps (deltaTime about
            // 0.0167) one held frame moves about 0.0083 units.
            Vector3 pos = m_arrowMoveObj.GetPosition() + 0.5f * dir * Time.deltaTime;
            m_arrowMoveObj.SetPosition(pos);

            return true;
        }

        public void InitFloorAndCamera()
        {
            // InitCameraInfo reads CameraManager.Current, so this must run after the roaming
            // camera has been made current, as Enter does.
            InitCameraInfo();
            House.Instance().ShowAllFloor();

            House.Instance().UpdateOuterWallTransparency(false);
        }

        /// <summary>
        /// Picks the largest-area room on the current floor (ties keep the earlier room), takes its
        /// first non-hole contour, removes collinear and duplicate points within 0.001, then picks
        /// a corner. The camera is placed 1 unit from that corner along the bisector of its two
        /// edges, at the floor's start height, facing into the room.
        /// </summary>
        public static void InitCameraInfo(object camElevation = null)
        {
            RoamCamera rc = CameraManager.Instance().Current as RoamCamera;
            if (rc == null)
            {
                UnityEngine.Debug.LogWarning("[Roam.InitCameraInfo] can not find roam camera.");
                return;
            }

            Floor f = House.Instance().GetCurrentFloor();
            List<Room> rooms = f.GetRooms();
            Room room = rooms[0];
            float max = room.FloorAcreage;
            // rooms[0] seeds the maximum, so the current floor needs at least one room.
            for (int i = 1; i < rooms.Count; ++i)
            {
                float check = rooms[i].FloorAcreage;
                if (check > max)
                {
                    room = rooms[i];
                    max = check;
                }
            }

            GPCWrapper.Polygon bound = room.FloorPolygon;
            Vector2[] bp = null;
            for (int i = 0; i < bound.NofContours; ++i)
            {
                if (!bound.ContourIsHole[i])
                {
                    bp = bound.GetContour(i);
                    break;
                }
            }
            List<Vector2> verts = CGMath.MergeCollinearPoints(bp.ToList(), 0.001f);
            CGMath.MergeSamePoints(ref verts, 0.001f);
            // With fewer than three vertices there is no usable outline, so the camera is left
            // where it is.
            if (verts.Count < 3)
            {
                UnityEngine.Debug.LogWarning("[Roam.InitCameraInfo] can not location avater's position.");
                return;
            }

            // Keeps the vertex with the largest cross product of its next and previous edges among
            // those above 0.001. minAngle starts at -10 so the first qualifying vertex is taken.
            // If none qualify, vertex 0 is used with the default right/down directions.
            float minAngle = -10f;
            Vector2 preDir = Vector2.right, folDir = Vector2.down;
            int index = 0;
            for (int i = 0; i < verts.Count; ++i)
            {
                int last = i == 0 ? verts.Count - 1 : i - 1;
                int next = (i + 1) % verts.Count;
                Vector2 nextDir = verts[next] - verts[i];
                Vector2 lastDir = verts[last] - verts[i];
                float flag = CGMath.VectorCross(nextDir, lastDir);
                if (flag > 0.001f && flag > minAngle)
                {
                    minAngle = flag;
                    preDir = nextDir;
                    folDir = lastDir;
                    index = i;
                }
            }

            // Adding the two edge vectors points between them. For edges (2,0) and (0,2) the sum
            // (2,2) normalizes to (0.707,0.707), so the camera sits about 0.707 units along each
            // axis from the corner.
            Vector2 heading = (folDir + preDir).normalized;
            float offset = 1;
            Vector3 center = CGMath.Vector2ToVector3(verts[index] + heading.normalized * offset, f.GetStartHeight());
            rc.SetPosition(center);
            Quaternion rot = Quaternion.LookRotation(CGMath.Vector2ToVector3(heading, 0), Vector3.up);
            // A boxed float in camElevation replaces only the pitch (x Euler angle) and keeps the
            // yaw; null or any other type leaves the rotation level.
            if (camElevation is float)
            {
                Vector3 rotation = rot.eulerAngles;
                rotation.x = (float)camElevation;
                rc.SetEulerRotation(rotation);
            }
            else
            {
                rc.SetEulerRotation(rot.eulerAngles);
            }
        }

        /// <summary>
        /// 漫游中根据虚拟人位置更新当前楼层
        /// </summary>
        public static void UpdateFloorOnMove(Action onChange = null)
        {
            CharacterController cc = (CameraManager.Instance().GetCtrl(CameraState.e_RoamingCamera) as RoamCamera).GetCharacterController();
            // Height is the transform's y minus half the controller height; a y of 1.8 with height
            // 1.6 gives 1.0.
            float height = cc.transform.position.y - cc.height * 0.5f;
            List<Floor> floors = House.Instance().GetFloors();
            int current = House.Instance().GetCurrentFloorIndex();
            // Each floor covers the half-open range [start, start + height), and the first match
            // wins. If no floor matches, the current index is kept, so moving above or below every
            // floor changes nothing.
            for (int i = 0; i < floors.Count; ++i)
            {
                Floor flo = floors[i];
                if (height >= flo.GetStartHeight() && height < flo.GetStartHeight() + flo.GetHeight())
                {
                    current = i;
                    break;
                }
            }
            // Only a real change updates House, switches the minimap and calls onChange.
            if (House.Instance().GetCurrentFloorIndex() != current)
            {
                House.Instance().SetCurrentFloor(floors[current]);
                UIController.Instance().GetView<MiniMapView>().SwitchFloor(floors[current]);
                onChange?.Invoke();
            }
        }
    }
}
