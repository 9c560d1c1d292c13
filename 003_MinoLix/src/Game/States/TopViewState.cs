/*
 * Top-down 3D state that, besides the orthographic camera, keeps its own 2D mapping from meters to
 * screen pixels (pixels per meter times m_fPixelScale, offset by m_vCenter) for the wall dimension
 * describes. Enter switches to the top-view camera, shows only the current floor, fits the camera
 * and flags a one-time centering. It skips all of this when returning from a SaveState that was
 * entered from this state. OnRender runs the pending centering and then draws wall lines every
 * frame. Middle-drag pans the camera and shifts m_vCenter by the same screen delta. Scrolling
 * zooms and then refits the scale in WallScroll. Exit restores shadows and clears the describes.
 */
using System.Collections.Generic;
using MinoLix.CameraMgr;
using MinoLix.Core;
using MinoLix.DescribeMgr;
using MinoLix.Draw2D;
using MinoLix.Edit3D;
using MinoLix.Game.HouseManager;
using MinoLix.Game.State;
using MinoLix.Main;
using MinoLix.UIMgr;
using UnityEngine;

namespace MinoLix.Game.States
{
    class TopViewState : ThreeDState, ITopViewStateFloorSelectable
    {
        /// <summary>
        /// Set by InitFloorAndCamera and consumed on the next OnRender, so centering uses the
        /// camera as positioned by InitCameraPos.
        /// </summary>
        bool m_bAdjustToCenter;
        /// <summary>
        /// World point under the cursor at the last middle press or drag step; each pan step is
        /// measured from it.
        /// </summary>
        Vector3 m_vPressedInWorld = Vector3.zero;
        /// <summary>
        /// Screen centre at the last centering; AdjustToHouse shifts m_vCenter by how far the
        /// screen centre has moved since then.
        /// </summary>
        Vector2 m_vOldCenter = Vector2.zero;

        float m_fPixelPerMeter = DefaultProperty.PIXEL_PER_METER;
        /// <summary>
        /// m_fPixelScale multiplies pixels per meter. m_vCenter is the screen position of world
        /// (0,0) in the describe mapping. m_vCanvasCenter is m_vCenter saved at the middle-button
        /// press.
        /// </summary>
        float m_fPixelScale = 1.0f;
        Vector2 m_vCenter = Vector2.zero;
        Vector2 m_vCanvasCenter = Vector2.zero;

        Color32 col = new Color32(127, 127, 127, 255);

        public TopViewState()
        {
        }

        /// <summary>
        /// 进入
        /// </summary>
        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);
            SaveState newPreState = PreState as SaveState;
            // Full setup runs unless the previous state is a SaveState whose own PreState is this
            // state; for example, Top to Save to Top keeps the current camera and mapping.
            if (newPreState == null || newPreState.PreState != this)
            {
                TSingleton<CameraManager>.Instance().SwitchCamera(CameraState.TopView);
                TSingleton<LevelManager>.Instance().ShowLevel(false, true);
                
                
                // Scale and centre are reset here so the deferred AdjustToCenter starts from the
                // identity mapping.
                m_fPixelScale = 1.0f;
                m_vCenter = Vector2.zero;

                var edit3DModel = TSingleton<UIMgr.UIController>.Instance().GetModel<Edit3DView, Edit3DModel>();
                edit3DModel.IsCameraSwitch = true;
                edit3DModel.PostChanged();

                TSingleton<UIMgr.UIController>.Instance().GetView<Edit3DView>().ShowInTopViewState();

                InitFloorAndCamera();

                CloseLightShadow();

                (UserData as StateCallBackFunc)?.Invoke();
            }
            else
            {
                CloseLightShadow();
            }

            // Runs in both branches; AddWallDescribes skips walls already registered, so re-entry
            // does not duplicate them.
            AddWallDescribes();
        }

        /// <summary>
        /// 离开
        /// </summary>
        public override void Exit(BaseState NextState)
        {
            // Shadows are restored and the describes cleared before the base exit runs.
            RecoverLightShadow();
            TSingleton<DescribeManager>.Instance().Clear();
            base.Exit(NextState);
        }

        public override bool OnLButtonDown(Vector3 pos)
        {
            base.OnLButtonDown(pos);
            return true;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            base.OnLButtonUp(pos);
            return true;
        }

        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            base.OnKeyDown(key, eKeyStat);
            return true;
        }

        public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
        {
            // The base class gets the key first; arrow movement runs only when no modifier is
            // held, and the key is reported handled either way.
            if (base.OnKeyHold(key, eKeyStat))
            {
                return true;
            }
            if (PressedKey.none == eKeyStat)
                ArrowMove(key);
            return true;
        }

        /// <summary>
        /// 响应鼠标中键按下消息
        /// </summary>
        /// <param name="pos">屏幕坐标</param>
        /// <returns></returns>
        public override bool OnMButtonDown(Vector3 pos)
        {
            base.OnMButtonDown(pos);
            // The press position and m_vCenter are saved so UpdateCanvasCenter can measure the
            // total drag from the press, not per step.
            m_vCanvasCenter = m_vCenter;
            m_vMidPos = pos;

            TopViewCamera curCamera = TSingleton<CameraManager>.Instance().Current as TopViewCamera;
            // The world press point is only recorded when the current camera is a TopViewCamera;
            // otherwise the press is reported unhandled.
            if (curCamera == null)
            {
                return false;
            }
            m_vPressedInWorld = curCamera.GetCamera().ScreenToWorldPoint(pos);
            return true;
        }

        /// <summary>
        /// 响应鼠标键按下消息
        /// </summary>
        /// <param name="pos">屏幕坐标</param>
        /// <returns></returns>
        public override bool OnMButtonUp(Vector3 pos)
        {
            // A release that ends a drag is consumed here and not passed to the base.
            if (m_bMovingCamera)
            {
                m_bMovingCamera = false;
                return true;
            }
            return base.OnMButtonUp(pos);
        }

        /// <summary>
        /// 响应鼠标移动消息
        /// </summary>
        /// <param name="pos">屏幕坐标</param>
        /// <param name="ePressedKey">当前按下的组合键状态</param>
        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if (base.OnMouseMove(pos, ePressedKey))
            {
                return true;
            }
            if (ePressedKey == PressedKey.mid)
            {
                //中键按下，移动场景
                TopViewCamera curCamera = TSingleton<CameraManager>.Instance().Current as TopViewCamera;
                if (curCamera == null)
                {
                    return false;
                }
                // The difference is the world point under the cursor now minus the one from the
                // last step; its negated x and z are passed as the camera's drag distance.
                Vector3 newPos = curCamera.GetCamera().ScreenToWorldPoint(pos) - m_vPressedInWorld;
                curCamera.SetMoveDistance(new Vector2(-newPos.x, -newPos.z));
                curCamera.CameraPositionMove(CameraMoveState.Drag);
                // Re-read after the camera has moved, so the next step's delta is relative to the
                // new camera position.
                m_vPressedInWorld = curCamera.GetCamera().ScreenToWorldPoint(pos);
                m_bMovingCamera = true;
                UpdateCanvasCenter(pos);
            }
            return true;
        }

        void UpdateCanvasCenter(Vector3 pos)
        {
            // For example, a press at (100,100) with a saved centre of (400,300) and the cursor
            // now at (130,90) gives m_vCenter (430,290).
            Vector2 deltaPos = pos - m_vMidPos;
            m_vCenter = m_vCanvasCenter + deltaPos;
        }

        public override void OnRender()
        {
            base.OnRender();
            // The flag is cleared after one run, so centering happens once per InitFloorAndCamera.
            if (m_bAdjustToCenter)
            {
                AdjustToCenter();
                m_bAdjustToCenter = false;
            }
            DrawDescribes();
        }

        void AddWallDescribes()
        {
            List<Wall> walls = TSingleton<House>.Instance().GetCurrentFloor().GetWalls();
            // Circle-curve walls and walls already known to DescribeManager are skipped. Each new
            // describe gets MeterToScreen as its delegate, so it follows later changes to scale
            // and centre.
            for (int i = 0; i < walls.Count; ++i)
            {
                Wall wall = walls[i];
                if (wall.IsCircleCurve() || TSingleton<DescribeManager>.Instance().ContainsWall(wall))
                {
                    continue;
                }
                WallDescribe wallDes = new WallDescribe(wall, new DelMeterToScreen(MeterToScreen));
                TSingleton<DescribeManager>.Instance().AddWallDescribe(wall, wallDes);
            }
        }

        void DrawDescribes()
        {
            Floor curFolor = TSingleton<House>.Instance().GetCurrentFloor();
            //绘制墙引用线段
            List<Wall> walls = curFolor.GetWalls();
            for (int i = 0; i < walls.Count; ++i)
            {
                Wall wall = walls[i];
                // Only walls whose segment is valid in the floor's operation layer get their
                // coloured segments drawn; wall describes are refreshed after all lines.
                if (curFolor.OpLayer.IsSegmentValid(wall.Segment))
                {
                    GLDraw.DrawLine2Ds(TSingleton<DescribeManager>.Instance().GetWallColorSegments2Ds(wall).ToArray());
                }
            }
            TSingleton<DescribeManager>.Instance().RefreshWallDes();
        }

        /// <summary>
        /// 将地板中心位置移动到屏幕中心
        /// </summary>
        void AdjustToCenter()
        {
            // First refits the scale, then shifts m_vCenter so the floor centre lands on the
            // screen centre; for example, on a 1920x1080 screen a floor centre mapped to (900,600)
            // adds (60,-60).
            Floor floor = TSingleton<House>.Instance().GetCurrentFloor();

            float scrWidth = Screen.width;
            float scrHeight = Screen.height;
            float extent = 0;

            Rect floorRect = floor.GetBound();
            SetScaleSize(floorRect, scrWidth, scrHeight, extent);

            Vector2 scrCenter = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);

            m_vOldCenter = scrCenter;

            Vector2 canvasCenter = MeterToScreen(CGMath.Vector3ToVector2(floor.GetCenter()));
            Vector2 detPos = scrCenter - canvasCenter;
            m_vCenter += detPos;
        }

        /// <summary>
        /// 将旧屏幕中心位置调整到新屏幕中心
        /// </summary>
        public void AdjustToHouse()
        {
            Vector2 old = m_vOldCenter;
            Vector2 scrCenter = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);

            m_vOldCenter = scrCenter;

            // For example, if the width changes from 1920 to 1280, the centre x goes from 960 to
            // 640, m_vCenter.x drops by 320, and WallScroll then refits the scale.
            Vector2 det = scrCenter - old;
            m_vCenter = m_vCenter + det;

            WallScroll();
        }

        /// <summary>
        /// 从米坐标转换为屏幕坐标
        /// </summary>
        Vector2 MeterToScreen(Vector2 vec)
        {
            // Flips y, scales by pixels per meter times m_fPixelScale and adds m_vCenter; with 100
            // pixels per meter, scale 1 and centre (500,400), the point (2,1) maps to (700,300).
            vec.y = -vec.y;
            vec *= (m_fPixelPerMeter * m_fPixelScale);
            return vec + m_vCenter;
        }

        /// <summary>
        /// 根据给定大小缩放地板
        /// </summary>
        void SetScaleSize(Rect floorRect, float fWidth, float fHeight, float fExtent = 0f)
        {
            float newPixelScale = 1f;

            Camera camera = TSingleton<CameraManager>.Instance().GetCtrl(CameraState.TopView).GetCamera();
            // The camera's visible height is orthographicSize*2 world units, turned into pixels at
            // the base pixels-per-meter; the width follows from the aspect.
            float scrHeight = camera.orthographicSize * 2 * m_fPixelPerMeter;
            float scrWidth = scrHeight * camera.aspect;

            // The rect is used only to pick the dominant axis; the new scale is the given size
            // over the camera's pixel extent. For example, with fWidth 1920, size 5, 100 pixels
            // per meter and a 16:9 aspect, 1920/1777.8 gives about 1.08.
            float rx = floorRect.width / fWidth;
            float ry = floorRect.height / fHeight;
            if (rx > ry)
            {
                newPixelScale = fWidth / (scrWidth + fExtent);
            }
            else
            {
                newPixelScale = fHeight / (scrHeight + fExtent);
            }
            // Passed as a difference that ScalePixel adds back, so m_fPixelScale ends equal to
            // newPixelScale.
            float scale = (newPixelScale - m_fPixelScale);
            ScalePixel(scale);
        }

        void ScalePixel(float fScale)
        {
            float newScale = m_fPixelScale + fScale;
            m_fPixelScale = newScale;
        }

        public override bool OnMouseScroll(float delta)
        {
            if (base.OnMouseScroll(delta))
            {
                return true;
            }
            // While any mouse button or modifier key is held, the scroll is consumed without
            // zooming.
            if (TSingleton<InputController>.Instance().GetMouseKeyState() != PressedKey.none
                || TSingleton<InputController>.Instance().GetKeyState() != PressedKey.none)
            {
                return true;
            }
            // Mathf.Sign returns 1 for 0, so a zero delta zooms in.
            if (Mathf.Sign(delta) > 0)
            {
                TSingleton<CameraManager>.Instance().Current.CameraPositionMove(CameraMoveState.ZoomIn);
            }
            else
            {
                TSingleton<CameraManager>.Instance().Current.CameraPositionMove(CameraMoveState.ZoomOut);
            }
            WallScroll();
            return true;
        }

        void WallScroll()
        {
            Camera camera = TSingleton<CameraManager>.Instance().GetCtrl(CameraState.TopView).GetCamera();
            Vector2 destScreenPos = m_vCenter;
            // Trace: det is m_vCenter minus the camera's screen point under the old scale; after
            // refitting, det is scaled by new/old scale around that point. For example, old 1, new
            // 2, camera at (960,540) and m_vCenter (760,540) give (560,540).
            Vector2 srcScreenPos = MeterToScreen(CGMath.Vector3ToVector2(camera.transform.position));
            Vector2 det = (destScreenPos - srcScreenPos);

            float destPixelScale = m_fPixelScale;
            Floor destFloor = TSingleton<House>.Instance().GetCurrentFloor();
            SetScaleSize(destFloor.GetBound(), Screen.width, Screen.height, 0);
            float srcPixelScale = m_fPixelScale;
            Vector2 center = det * (srcPixelScale / destPixelScale) + srcScreenPos;
            m_vCenter = center;
        }

        protected override bool ArrowMove(KeyCode key)
        {
            if (!ValidArrowMove())
            {
                return false;
            }
            var placeType = m_arrowMoveObj.GetSpawnInfo().GetPlaceType();
            // Arrow keys only move objects placed on a drop ceiling or ceiling in this view.
            if (placeType != PlaceType.DropCeiling && placeType != PlaceType.Ceiling)
            {
                return false;
            }
            // The current camera's right and up vectors set the directions, so the arrows move the
            // object along the screen axes.
            Transform trans = TSingleton<CameraManager>.Instance().Current.GetCamera().transform;
            Vector3 dir = trans.right;
            Vector3 up = trans.up;

            Vector3 moveDir = Vector3.zero;
            switch (key)
            {
                case KeyCode.LeftArrow:
                    {
                        moveDir = -dir;
                    }
                    break;
                case KeyCode.RightArrow:
                    {
                        moveDir = dir;
                    }
                    break;
                case KeyCode.UpArrow:
                    {
                        moveDir = up;
                    }
                    break;
                case KeyCode.DownArrow:
                    {
                        moveDir = -up;
                    }
                    break;
                default:
                    return false;
            }
            // The object moves 0.5 units per second, scaled by frame time; at 60 fps, one held
            // frame moves it about 0.0083.
            Vector3 newPos = m_arrowMoveObj.GetPosition() + 0.5f * moveDir * Time.deltaTime;
            m_arrowMoveObj.SetPosition(newPos);
            return true;
        }

        public void InitFloorAndCamera()
        {
            TSingleton<House>.Instance().OnlyShowFloor(TSingleton<House>.Instance().GetCurrentFloor());
            InitCameraPos();
            // Describes are cleared here and re-added by Enter; centering is deferred to the next
            // render.
            TSingleton<DescribeManager>.Instance().Clear();

            m_bAdjustToCenter = true;
        }

        /// <summary>
        /// Does nothing unless the current camera is a TopViewCamera. It uses the only-shown room's
        /// bound, or else the current floor's biggest bound, and sets orthographic size to 0.7
        /// times its larger side; for example, a 10 by 6 bound gives size 7.
        /// </summary>
        public static void InitCameraPos()
        {
            TopViewCamera topViewCamera = TSingleton<CameraManager>.Instance().Current as TopViewCamera;
            if (topViewCamera == null)
            {
                return;
            }
            Camera camera = topViewCamera.GetCamera();
            if (camera != null)
            {
                Rect rt;
                if (TSingleton<House>.Instance().CurrentOnlyShowRoom != null)
                {
                    rt = TSingleton<House>.Instance().CurrentOnlyShowRoom.Bound;
                }
                else
                {
                    rt = TSingleton<House>.Instance().GetCurrentFloor().GetBiggestBound();
                }
                float newOrthographicSize;
                float deltaY = rt.max.y - rt.min.y;
                float deltaX = rt.max.x - rt.min.x;
                if (deltaX <= deltaY)
                {
                    newOrthographicSize = deltaY * 0.7f;
                }
                else
                {
                    newOrthographicSize = deltaX * 0.7f;
                }
                camera.orthographicSize = newOrthographicSize;
                Vector3 newVec = CGMath.Vector2ToVector3(rt.center, 0);
                Floor topFloor = TSingleton<House>.Instance().GetTopFloor();
                // The camera is placed 20 above the top of the top floor, so every floor lies
                // below it.
                newVec.y = topFloor.GetStartHeight() + topFloor.GetHeight() + 20;
                camera.transform.position = newVec;
            }
        }
    }
}
