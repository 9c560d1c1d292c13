/*
 * Shows the drop-ceiling preview from an orthographic top-view camera and draws gray wall outlines
 * over it in screen space. MeterToScreen maps floor coordinates in meters to pixels using
 * m_fPixelPerMeter, m_fPixelScale and the offset m_vCenter. SetScaleSize ties that scale to the
 * camera's orthographic size, and AdjustToCenter places the floor at the screen center once after
 * Enter. The middle-drag, scroll and resize handlers pan or rescale the camera and then move
 * m_vCenter so the outlines stay over the rendered walls. Arrow keys nudge a selected ceiling or
 * drop-ceiling object.
 */
using MinoLix.CameraMgr;
using MinoLix.Core;
using MinoLix.DescribeMgr;
using MinoLix.Draw2D;
using MinoLix.Edit3D;
using MinoLix.Game.Event;
using MinoLix.Game.HouseManager;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.Main;
using MinoLix.UIMgr;
using MinoLix.Tool;
using UnityEngine;
using System.Collections.Generic;
using MinoLix.Game.AreaOpe;

namespace MinoLix.Game.States
{
    public class DropCeilingPreviewTopViewState : DropCeilingPreview3DState, ITopViewStateFloorSelectable
    {
        /// <summary>
        /// Set by Init so that the next OnRender fits and centers the overlay once, after the
        /// camera has been set up.
        /// </summary>
        bool m_bAdjustToCenter = false;
        /// <summary>
        /// World point under the cursor at the last middle-button sample; each drag step pans the
        /// camera by how far that point moved.
        /// </summary>
        Vector3 m_vPressedInWorld = Vector3.zero;

        float m_fPixelPerMeter = DefaultProperty.PIXEL_PER_METER;                                           //默认的固定像素平均每米
        float m_fPixelScale = 1f;                                                                  //像素平均每米的缩放倍数
        Vector2 m_vCenter = Vector2.zero;                                                          //缩放中心
        /// <summary>
        /// m_vCenter at the moment the middle button went down; drag steps offset the overlay from
        /// this value, not from the moving current center.
        /// </summary>
        Vector2 m_vCanvasCenter = Vector2.zero;
        /// <summary>
        /// Screen center recorded by AdjustToCenter or AdjustToHouse, used to shift the overlay
        /// when the screen size changes.
        /// </summary>
        Vector2 m_vOldCenter = Vector2.zero;
        Color32 col = new Color32(127, 127, 127, 255);

        public DropCeilingPreviewTopViewState()
        {
        }

        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);

            // Returning from a SaveState that was entered from this state keeps the current camera
            // and overlay; any other previous state resets the view and the floor display.
            SaveState ss = PreState as SaveState;
            if (ss == null || ss.PreState != this)
            {
                TSingleton<CameraManager>.Instance().SwitchCamera(CameraState.TopViewCamera);
                InitFloorAndCamera();
                Init();

                TSingleton<LevelManager>.Instance().ShowLevel(false, true);

                TSingleton<House>.Instance().UpdateOuterWallTransparency(false);
                TSingleton<UIController>.Instance().GetView<DropCeilingPreview3DView>().ResetShowListing();
                TSingleton<UIController>.Instance().GetView<MiniMapView>().InitFloorDropDown();
            }
        }

        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);

            // Hides the wall describes that DrawDescribes registers while this state renders.
            TSingleton<DescribeManager>.Instance().ShowWallDescribes(false);
        }

        public override void OnRender()
        {
            base.OnRender();

            // Centering waits for the first render after Enter and runs only once; later view
            // changes go through WallScroll and AdjustToHouse.
            if (m_bAdjustToCenter)
            {
                AdjustToCenter();
                m_bAdjustToCenter = false;
            }
            DrawDescribes();
        }

        void AdjustToCenter()
        {
            Floor oCurFloor = TSingleton<House>.Instance().GetCurrentFloor();
            float fWidth = Screen.width;
            float fHeight = Screen.height;
            float fExtent = 0f;
            Rect floorRect = oCurFloor.GetBound();
            // The scale is set before the floor center is mapped, because MeterToScreen depends on
            // m_fPixelScale.
            SetScaleSize(floorRect, fWidth, fHeight, fExtent);

            Vector2 oldCenter = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            m_vOldCenter = oldCenter;
            // The floor center is mapped with the new scale and m_vCenter is shifted by its
            // distance from the screen center, which puts that point in the middle of the screen;
            // if it maps to (300, 200) on an 800×600 screen, m_vCenter moves by (100, 100).
            Vector2 houseCenter = MeterToScreen(CGMath.Vector3ToVector2(oCurFloor.GetCenter()));

            Vector2 offset = oldCenter - houseCenter;
            m_vCenter = m_vCenter + offset;
        }

        public void AdjustToHouse()
        {
            // The overlay is shifted by how far the screen center moved, e.g. from (400, 300) to
            // (500, 350) adds (100, 50), and WallScroll then rescales it to the camera.
            Vector2 old = this.m_vOldCenter;
            Vector2 newCenter = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            this.m_vOldCenter = newCenter;
            Vector2 offset = newCenter - old;
            this.m_vCenter += offset;
            WallScroll();
        }



        void SetScaleSize(Rect floorRect, float fWidth, float fHeight, float fExtent = 0f)
        {
            float fFloorWidth, fFloorHeight;
            float fScale = 1f;

            // fFloorHeight and fFloorWidth are the camera's visible extent in pixels at the base
            // pixel-per-meter, since orthographicSize is half the visible height; with size 5 and
            // 50 pixels per meter the height is 500, and a 1000-pixel screen then gives fScale 2.
            Camera oTopCamera = TSingleton<CameraManager>.Instance().GetCtrl(CameraState.TopViewCamera).GetCamera();

            fFloorHeight = oTopCamera.orthographicSize * 2 * m_fPixelPerMeter;

            fFloorWidth = fFloorHeight * oTopCamera.aspect;

            float fWidthScale = floorRect.width / fWidth;
            float fHeightScale = floorRect.height / fHeight;

            // The axis on which the floor bound is relatively larger against the screen decides
            // which visible extent is matched to the screen; fExtent widens that extent as a
            // margin.
            if (fWidthScale > fHeightScale)
            {
                fScale = fWidth / (fFloorWidth + fExtent);
            }
            else
            {
                fScale = fHeight / (fFloorHeight + fExtent);
            }

            // ScalePixel adds this difference back, so m_fPixelScale ends equal to fScale.
            float fIncrement = fScale - m_fPixelScale;

            ScalePixel(fIncrement);
        }

        void ScalePixel(float fScale)
        {
            float fPixelScale = m_fPixelScale + fScale;
            m_fPixelScale = fPixelScale;
        }


        void DrawDescribes()
        {
            // Runs on every render: registers a describe for each new straight wall and redraws
            // all current wall segments.
            List<Wall> walls = TSingleton<House>.Instance().GetCurrentFloor().GetWalls();

            for (int i = 0; i < walls.Count; i++)
            {
                Wall wall = walls[i];
                // Circle-curve walls get no describe, and a wall already held by the
                // DescribeManager is not added twice.
                if (!wall.IsCircleCurve() && !TSingleton<DescribeManager>.Instance().ContainsWall(wall))
                {
                    WallDescribe wd = new WallDescribe(wall, MeterToScreen);
                    TSingleton<DescribeManager>.Instance().AddWallDescribe(wall, wd);
                }
                List<ColorSegment2D> colorsegments = TSingleton<DescribeManager>.Instance().GetWallColorSegments2Ds(wall);

                // Segments come back in meters; new gray segments are built and converted so the
                // returned ones are not moved into screen space.
                List<ColorSegment2D> tmpcolor2ds = new List<ColorSegment2D>();
                for (int j = 0; j < colorsegments.Count; j++)
                {
                    ColorSegment2D color2d = new ColorSegment2D(new Segment2D(colorsegments[j].Start, colorsegments[j].End), Color.gray);
                    color2d.Start = MeterToScreen(color2d.Start);
                    color2d.End = MeterToScreen(color2d.End);
                    tmpcolor2ds.Add(color2d);
                }
                GLDraw.DrawLine2Ds(tmpcolor2ds.ToArray());
            }
        }

        Vector2 MeterToScreen(Vector2 vec)
        {
            // World y and screen y grow in opposite directions, so y is flipped before scaling;
            // (2, 3) at 50 pixels per meter, scale 1 and center (400, 300) maps to (2, -3) × 50 +
            // (400, 300) = (500, 150).
            vec.y = -vec.y;
            vec *= m_fPixelPerMeter * m_fPixelScale;
            return vec + m_vCenter;
        }

        public override bool OnLButtonDown(Vector3 pos)
        {
            // Left-button events go to the base state and are then reported as handled.
            base.OnLButtonDown(pos);
            return true;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            base.OnLButtonUp(pos);
            return true;
        }

        public override bool OnMButtonDown(Vector3 pos)
        {
            base.OnMButtonDown(pos);
            m_bMidButtonDown = true;
            // The overlay center and press position are stored before the camera check, so
            // UpdateCanvasCenter has a start point for the drag.
            m_vCanvasCenter = m_vCenter;
            m_vMidPos = pos;

            TopViewCamera camera = TSingleton<CameraManager>.Instance().Current as TopViewCamera;
            if (camera == null) return false;
            m_vPressedInWorld = camera.GetCamera().ScreenToWorldPoint(pos);
            return true;
        }

        public override bool OnMButtonUp(Vector3 pos)
        {
            base.OnMButtonUp(pos);
            m_bMidButtonDown = false;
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
                // Moving the camera by the negative of the cursor's world displacement keeps the
                // pressed point under the cursor; x and z are used because the top camera looks
                // down along y.
                Vector3 offset = camera.GetCamera().ScreenToWorldPoint(pos) - m_vPressedInWorld;
                camera.SetMoveDistance(new Vector2(-offset.x, -offset.z));

                camera.CameraPositionMove(CameraMoveState.CameraMoveTo);
                // Re-sampling after the move makes the next step use only the new displacement.
                m_vPressedInWorld = camera.GetCamera().ScreenToWorldPoint(pos);
                m_bMovingCamera = true;
                // The overlay follows the cursor's total screen offset from where the drag began.
                UpdateCanvasCenter(pos);
            }
            return true;
        }
        public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
        {
            if (base.OnKeyHold(key, eKeyStat))
            {
                return true;
            }
            // Arrow keys move objects only when no key state is reported; the event counts as
            // handled either way.
            if (eKeyStat == PressedKey.Null)
            {
                ArrowMove(key);
                return true;
            }
            return true;
        }

        protected override bool ArrowMove(KeyCode key)
        {
            if (!ValidArrowMove())
            {
                return false;
            }

            // Only ceiling and drop-ceiling objects can be moved here.
            PlaceType placeType = m_arrowMoveObj.GetSpawnInfo().GetPlaceType();
            if (placeType != PlaceType.DropCeiling && placeType != PlaceType.Ceiling)
            {
                return false;
            }
            Vector3 right = TSingleton<CameraManager>.Instance().Current.GetCamera().transform.right;
            Vector3 up = TSingleton<CameraManager>.Instance().Current.GetCamera().transform.up;
            Vector3 dir = new Vector3();

            switch (key)
            {
                case KeyCode.LeftArrow: dir = -right; break;
                case KeyCode.RightArrow: dir = right; break;
                case KeyCode.UpArrow: dir = up; break;
                case KeyCode.DownArrow: dir = -up; break;
                default: return false;
            }

            Vector3 oldPos = m_arrowMoveObj.GetPosition();
            // Moves 0.5 units per second along the camera's right and up axes; at 60 frames per
            // second that is about 0.0083 per frame.
            Vector3 pos = oldPos + 0.5f * dir * Time.deltaTime;
            m_arrowMoveObj.SetPosition(pos);

            return true;
        }

        void UpdateCanvasCenter(Vector2 pos)
        {
            Vector2 offset = pos - m_vMidPos;
            m_vCenter = m_vCanvasCenter + offset;
        }

        public override bool OnMouseScroll(float delta)
        {

            if (base.OnMouseScroll(delta))
            {
                return true;
            }
            // Scrolling is ignored while any mouse button is held, so the zoom cannot change
            // during a drag.
            if (m_bRightButtonDown || m_bLeftButtonDown || m_bMidButtonDown)
            {
                return true;
            }
            if (Mathf.Sign(delta) > 0f)
            {
                TSingleton<CameraManager>.Instance().Current.CameraPositionMove(CameraMoveState.MoveCameraDown);
            }
            else
            {
                TSingleton<CameraManager>.Instance().Current.CameraPositionMove(CameraMoveState.MoveCameraUp);
            }

            // After the camera changes, WallScroll rescales the overlay to match.
            WallScroll();

            return true;
        }
        void WallScroll()
        {
            Camera oTopViewCamera = TSingleton<CameraManager>.Instance().GetCtrl(CameraState.TopViewCamera).GetCamera();
            Vector2 newCtrlCenter = m_vCenter;

            // preCenter is the camera position mapped with the old scale; the overlay center keeps
            // its offset from it, scaled by new over old pixel scale, so with scales 1 then 2 an
            // offset of (10, 0) becomes (20, 0).
            Vector2 preCenter = MeterToScreen(CGMath.Vector3ToVector2(oTopViewCamera.transform.position));
            Vector2 diff = newCtrlCenter - preCenter;

            // Holds the scale from before SetScaleSize recomputes it from the camera's new
            // orthographic size.
            float fNewPixel = m_fPixelScale;
            Floor oCurFloor = TSingleton<House>.Instance().GetCurrentFloor();
            SetScaleSize(oCurFloor.GetBound(), Screen.width, Screen.height);

            float fCurPixel = m_fPixelScale;
            Vector2 newPos = diff * (fCurPixel / fNewPixel) + preCenter;
            m_vCenter = newPos;
        }
  

        void Init()
        {
            // These values are replaced by AdjustToCenter on the next render.
            m_fPixelScale = 1f;
            m_vCenter = Vector2.zero;
            m_bAdjustToCenter = true;
        }

        public void InitFloorAndCamera()
        {
            // Positions the top camera, then hides every floor but the current one.
            TopViewState.InitCameraPos();
            Floor oCurFloor = TSingleton<House>.Instance().GetCurrentFloor();
            TSingleton<House>.Instance().OnlyShowFloor(oCurFloor);
        }
    }
}
