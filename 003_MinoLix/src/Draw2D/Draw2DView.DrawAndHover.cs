/*
 * Draws the current floor's 2D plan with immediate-mode GLDraw calls and tests which plan element
 * lies under a point. The drawing methods read floor contents from the House singleton and hover
 * or selection state from Draw2DModel to pick textures and colours. They convert meter-space
 * positions to screen pixels through MeterToScreen. The hit-test methods take a meter-space point
 * and scan one floor list in order; the ones that record hover state write the first match into a
 * Draw2DModel hover field and return true, and they leave that field untouched on a miss.
 * ScreenToMeter and MeterToScreen are exact inverses built on the same pixel origin and
 * pixels-per-meter scale, with y flipped between the two spaces.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using MinoLix.Game.HouseManager;
using MinoLix.GPCWrapper;
using MinoLix.Game;
using MinoLix.Game.Stair;
using MinoLix.OM;
using MinoLix.CursorMgr;
using System.Linq;
using MinoLix.Game.WinDoor;
using MinoLix.Core;
using MinoLix.Main;
using MinoLix.UIMgr;
using MinoLix.CPPOPERATIONLAYER;

namespace MinoLix.Draw2D
{
    public partial class Draw2DView : UIMgr.ViewPresenter
    {
        /// <summary>
        /// 绘制立柱
        /// </summary>
        private void DrawPillars()
        {
            List<Pillar> vecPillars = House.Instance().GetCurrentFloor().GetPillars();

            for (int nPillar = 0; nPillar < vecPillars.Count; nPillar++)
            {
                Pillar hoveringPillar = vecPillars[nPillar];

                // The z and x components of the pillar's real size give four vectors that are
                // passed with its 2D position to build the quad, so the returned list must hold at
                // least four entries.
                List<Vector2> vecPillarSize = PillarOperation.Instance().GetQuad2DSize(vecPillars[nPillar].GetSpawnInfo().GetRealSize().z,
                    vecPillars[nPillar].GetSpawnInfo().GetRealSize().x);
                Quad2D pillarQuad = new Quad2D(vecPillars[nPillar].Get2DPos(), vecPillarSize[0], vecPillarSize[1], vecPillarSize[2], vecPillarSize[3]);

                List<Vector2> vertices = null;
                List<Vector2> uvCoords = null;
                // GetRenderData receives MeterToScreen as a converter, so the quad stays in meters
                // and only the emitted vertices are in pixels.
                pillarQuad.GetRenderData(out vertices, out uvCoords, MeterToScreen);

                // Texture precedence starts from error versus normal image by validity; the hover
                // image then overrides both, so an invalid pillar that is the current pillar still
                // draws with the hover image.
                Texture2D texture = (hoveringPillar.IsValid == false) ?
                    PillarOperation.Instance().GetErrorImage() : PillarOperation.Instance().GetImage();
                // During a screenshot the selected-and-valid highlight is skipped, but the
                // current-pillar test and the hover test below still apply.
                if ((hoveringPillar.IsSelected && hoveringPillar.IsValid && !InScreenShoot) ||
                    (hoveringPillar == PillarOperation.Instance().GetCurrentPillar()))
                {
                    texture = PillarOperation.Instance().GetHoverImage();
                }
                else if (Draw2DModel.HoverObj is Pillar &&
                    Draw2DModel.HoverObj as Pillar == hoveringPillar)
                {
                    texture = PillarOperation.Instance().GetHoverImage();
                }
                GLDraw.DrawQuad2D(vertices, uvCoords, texture);
            }
        }

        /// <summary>
        /// 绘制烟道
        /// </summary>
        private void DrawFlues()
        {
            List<Flue> vecFlues = House.Instance().GetCurrentFloor().GetFlues();
            for (int nFlue = 0; nFlue < vecFlues.Count; nFlue++)
            {
                // Each flue draws itself through FlueOperation with the same meter-to-screen
                // converter.
                FlueOperation.Instance().DrawFlue(vecFlues[nFlue], MeterToScreen);
            }
        }

        /// <summary>
        /// 绘制楼梯底盘
        /// </summary>
        private void DrawStairBases()
        {
            Floor hoveredFloor = House.Instance().GetCurrentFloor();
            LogicObject selectedObject = Draw2DModel.HoverObj;

            List<StairBase> vecStairBases = hoveredFloor.GetStairBases();

            for (int nStairBase = 0; nStairBase < vecStairBases.Count; nStairBase++)
            {
                vecStairBases[nStairBase].DrawStairBase(MeterToScreen);
            }
        }

        /// <summary>
        /// Draws the previous floor's stair bases over the current plan, but only while the stair
        /// toggle is on and a previous floor exists.
        /// </summary>
        private void DrawPreStairs()
        {
            if (!m_tglShowStair.GetComponent<Toggle>().isOn)
            {
                return;
            }

            Floor preFloor = House.Instance().GetPreFloor();
            if (preFloor == null)
            {
                return;
            }

            List<StairBase> vecStairBases = preFloor.GetStairBases();
            for (int i = 0; i < vecStairBases.Count; ++i)
            {
                // The extra true argument separates these calls from the current-floor calls in
                // DrawStairBases, which pass only the converter.
                vecStairBases[i].DrawStairBase(MeterToScreen, true);
            }
        }

        /// <summary>
        /// 传入三角带结构时，依此绘制每个Strip
        /// </summary>
        /// <param name="tristrip"></param>
        /// <param name="uvBase"></param>
        /// <param name="mat"></param>
        /// <param name="includeTrans"></param>
        /// <param name="quaternion"></param>
        /// <param name="uvScale"></param>
        private void DrawMeterTristri(Tristrip tristrip, Vector2 uvBase, Material mat,
            bool includeTrans = true, Quaternion quaternion = new Quaternion(), Vector2 uvScale = new Vector2())
        {
            // With no source material nothing is drawn.
            if (null == mat)
            {
                return;
            }

            // The pooled drag-UI material is set up with this call's texture, colour and texture
            // scale before drawing; the source material is only read, never changed.
            Material m_DragUIMatToDraw = MaterialPool.Instance().GetMaterial(DefaultProperty.DRAGUI_MATERIAL);
            m_DragUIMatToDraw.SetTexture("_MainTex", mat.mainTexture);

            // With includeTrans the alpha is 1 minus the floor transparency, so a transparency of
            // 0.3 draws at alpha 0.7; without it the fill is opaque, and the RGB always comes from
            // the source material.
            float fTrans = includeTrans ? 1.0f - m_fFloorTransparency : 1.0f;
            Color loadColor = mat.color;
            loadColor.a = fTrans;
            m_DragUIMatToDraw.SetColor("_Color", loadColor);
            m_DragUIMatToDraw.mainTextureScale = mat.mainTextureScale;

            List<Vector3> pointsToScreenList = new List<Vector3>();

            // Each strip is drawn separately from its own meter-space points.
            for (int nStrip = 0; nStrip < tristrip.NofStrips; nStrip++)
            {
                Vector2[] vertices = tristrip.Strip[nStrip].ToPoints();
                Vector2[] uvs = new Vector2[vertices.Length];
                Vector3[] pointsToScreen = new Vector3[vertices.Length];
                Vector3 uvBasePoint = new Vector3(uvBase.x, uvBase.y, 0.0f);

                for (int i = 0; i < vertices.Length; i++)
                {
                    // The UV is computed from the meter position before the vertex is overwritten
                    // with its screen position, so the texture is anchored to the plan and does
                    // not shift when the view is zoomed or panned; swapping these steps would tie
                    // the UVs to screen pixels.
                    uvs[i] = CalculateUV(uvBasePoint, vertices[i], quaternion);
                    // The default uvScale is (0,0), which means "no scaling", so an all-zero scale
                    // can't be applied on purpose; (2,0.5), for example, doubles u and halves v.
                    if (!uvScale.Equals(new Vector2()))
                    {
                        uvs[i].x *= uvScale.x;
                        uvs[i].y *= uvScale.y;
                    }
                    vertices[i] = MeterToScreen(vertices[i]);
                    pointsToScreen[i] = vertices[i];
                }

                // Untextured materials take the shorter DrawTexture2D overload, while textured
                // ones pass the extra argument 1.
                if (null == mat.mainTexture)
                {
                    GLDraw.DrawTexture2D(pointsToScreen, uvs, m_DragUIMatToDraw);
                }
                else
                {
                    Vector3[] ScrToViewPos = new Vector3[pointsToScreen.Length];
                    for (int i = 0; i < pointsToScreen.Length; i++)
                    {
                        Vector3 s = Camera.main.ScreenToViewportPoint(pointsToScreen[i]);
                        ScrToViewPos[i] = Camera.main.projectionMatrix.MultiplyPoint(s);
                    }
                    pointsToScreenList.AddRange(pointsToScreen);
                    GLDraw.DrawTexture2D(pointsToScreen, uvs, m_DragUIMatToDraw, 1);
                }
            }
        }

        /// <summary>
        /// 根据起始点、纹理旋转及终止点计算UV坐标
        /// </summary>
        /// <param name="basePoint"></param>
        /// <param name="to"></param>
        /// <param name="quaternion"></param>
        /// <returns></returns>
        private Vector2 CalculateUV(Vector2 basePoint, Vector2 to, Quaternion quaternion = new Quaternion())
        {
            // XAxis is (0,1) and the cross product of up with back gives (-1,0,0), so YAxis is
            // (-1,0).
            Vector2 XAxis = Vector2.up;
            Vector2 vecUV = Vector2.zero;
            Vector3 viewDirection = Vector3.back;
            Vector2 YAxis = (Vector2)Vector3.Cross(XAxis, viewDirection);

            // The offset from basePoint becomes UV as u = -(dx) and v = dy; for example, base
            // (0,0) and to (2,3) give (-2,3) before rotation. A zero offset gives (0,0), because a
            // zero vector normalizes to zero.
            float fDistance = Vector3.Distance((Vector3)to, (Vector3)basePoint);
            Vector3 direction = (Vector3)(to - basePoint).normalized;

            vecUV.x = fDistance * Vector3.Dot(direction, (Vector3)YAxis);
            vecUV.y = fDistance * Vector3.Dot(direction, (Vector3)XAxis);
            // The UV is widened to a Vector3 with z = 0, rotated, and cut back to 2D. In Unity's
            // rotation operator the default all-zero quaternion leaves the vector unchanged.
            Vector2 value = quaternion * vecUV;
            return value;
        }

        /// <summary>
        /// 绘制拖拉控件
        /// </summary>
        /// <param name="windoors"></param>
        private void DrawDragItem(List<Draggable2DItem> windoors)
        {
            Draggable2DItem hoverItem = Draw2DModel.HoverDragItem;
            Draggable2DItem selItem = Draw2DModel.SelectedDragItem;

            // 绘制所有墙洞及轨道
            if (!InScreenShoot)
            {
                // The hover and selected items are removed from the caller's list so they can be
                // drawn after every other item. The list passed in is changed permanently, and
                // removing null or an absent item has no effect.
                windoors.Remove(hoverItem);
                windoors.Remove(selItem);
            }

            for (int nWinDoor = 0; nWinDoor < windoors.Count; nWinDoor++)
            {
                Drag2DInfo windoor = windoors[nWinDoor].GetDragInfo();
                DrawDragWinDoor(windoor, windoors[nWinDoor]);
            }

            // During a screenshot those items stay in the list and draw in list order, with no
            // separate pass.
            if (!InScreenShoot)
            {
                // 绘制拖动获得的选择对象
                if (hoverItem is LogicObject && !(hoverItem as LogicObject).IsDeleted())
                {
                    Drag2DInfo windoor = hoverItem.GetDragInfo();
                    DrawDragWinDoor(windoor, hoverItem);
                }

                if (selItem is LogicObject && !(selItem as LogicObject).IsDeleted())
                {
                    Drag2DInfo windoor = selItem.GetDragInfo();
                    DrawDragWinDoor(windoor, selItem);
                }
            }
        }

        /// <summary>
        /// 绘制端点
        /// </summary>
        private void DrawDraggedPoints()
        {
            CppOperationVertex[] vertices = House.Instance().GetCurrentFloor().OpLayer.GetVertices();
            CppOperationVertex hoverVertex = Draw2DModel.HoverVertex;
            CppOperationVertex selVertex = Draw2DModel.SelectedVertex;

            // POINT_RADIUS is in meters and is scaled to pixels here; at 50 px per meter a 0.1 m
            // radius draws as 5 px. IsHoverOnCorner tests against the same radius in meters, so
            // the hit area matches the drawn dot.
            float fCircleRadius = OpVertexManager.POINT_RADIUS * Draw2DModel.GetPixelPerMeter();

            for (int i = 0; i < vertices.Length; i++)
            {
                CppOperationVertex current = vertices[i];
                Color fillColor = m_cNormalPointColor;
                // A vertex that is either selected or hovered gets the hover colour.
                if ((selVertex != null && selVertex.Equals(current)) ||
                    (hoverVertex != null && hoverVertex.Equals(current)))
                {
                    fillColor = m_cHoverPointColor;
                }

                GLDraw.DrawRoundFace2D(MeterToScreen(current.GetPoint()), fCircleRadius, fillColor);
            }
        }

        /// <summary>
        /// 绘制创建新增端点时的线段
        /// </summary>
        private void DrawNewPoints()
        {
            OpVertexManager manager = OpVertexManager.Instance();
            // Outside any create mode neither the preview nor the crosshair is drawn.
            if (manager.OpCreateMode == OpVertexManager.CreateMode.None)
            {
                return;
            }

            Vector2 dragPoint = Vector2.zero;
            // After the first click only the crosshair is shown, at the first point. In later
            // click modes the crosshair sits at the second point and the shape preview for the
            // create mode is drawn. In ClickMode.None dragPoint stays at Vector2.zero.
            if (manager.OpClickMode == OpVertexManager.ClickMode.First)
            {
                dragPoint = MeterToScreen(manager.FirstClickPoint);
            }
            else if (manager.OpClickMode != OpVertexManager.ClickMode.None)
            {
                dragPoint = MeterToScreen(manager.SecondClickPoint);

                switch (manager.OpCreateMode)
                {
                    case OpVertexManager.CreateMode.NewLine:
                        DrawNewLine();
                        break;
                    // The dashed inner-wall line is always drawn; the filled thickness polygon is
                    // added only in the Temp and ConfirmInnerLineNormal click modes.
                    case OpVertexManager.CreateMode.NewInnerLine:
                        DrawNewLine();
                        if (manager.OpClickMode == OpVertexManager.ClickMode.Temp ||
                            manager.OpClickMode == OpVertexManager.ClickMode.ConfirmInnerLineNormal)
                        {
                            DrawNewInnerLinePoly();
                        }
                        break;
                    case OpVertexManager.CreateMode.NewRectangle:
                        DrawNewRect();
                        break;
                    default:
                        break;
                }
            }

            // 绘制光标
            if (manager.OpCreateMode != OpVertexManager.CreateMode.Measure)
            {
                DrawCrossHair(dragPoint);
            }
        }

        /// <summary>
        /// 绘制光标
        /// </summary>
        /// <param name="dragPoint"></param>
        private void DrawCrossHair(Vector2 dragPoint)
        {
            // The four corners span 16 px each side of dragPoint, giving a 32 px square centred on
            // it; for example, (100,200) yields x from 84 to 116 and y from 184 to 216.
            Vector2 p1 = new Vector2(dragPoint.x - 16, dragPoint.y + 16);
            Vector2 p2 = new Vector2(dragPoint.x + 16, dragPoint.y + 16);
            Vector2 p3 = new Vector2(dragPoint.x - 16, dragPoint.y - 16);
            Vector2 p4 = new Vector2(dragPoint.x + 16, dragPoint.y - 16);

            Vector2 v1 = new Vector2(0, 0);
            Vector2 v2 = new Vector2(0, 1);
            Vector2 v3 = new Vector2(1, 1);
            Vector2 v4 = new Vector2(1, 0);
            
            Texture2D image = TSingleton<CursorManager>.Instance().GetCursorTexture(CursorType.Crosshair);

            // The corner order bottom-left, top-left, top-right, bottom-right lines up with UVs
            // (0,0), (0,1), (1,1), (1,0), so the cursor texture is drawn unflipped.
            List<Vector2> vertices = new List<Vector2>()
            {
                p3, p1, p2, p4
            };

            List<Vector2> uvCoordinate = new List<Vector2>()
            {
                v1, v2, v3, v4
            };

            GLDraw.DrawQuad2D(vertices, uvCoordinate, image);
        }

        /// <summary>
        /// 拖拽窗门及栏杆时绘制
        /// </summary>
        private void DrawDraggingWinDoor()
        {
            // The new item is drawn only when IsDragginItem reports false and a drag info exists;
            // the item that goes with it comes from GetNewDragItem.
            if (!WinDoorOperation.Instance().IsDragginItem())
            {
                Drag2DInfo dragWindoor = WinDoorOperation.Instance().GetDragInfo();
                if (dragWindoor != null)
                {
                    DrawDragWinDoor(dragWindoor, WinDoorOperation.Instance().GetNewDragItem());
                }
            }
        }

        /// <summary>
        /// 绘制窗门及栏杆
        /// </summary>
        /// <param name="windoor"></param>
        /// <param name="item"></param>
        private void DrawDragWinDoor(Drag2DInfo windoor, Draggable2DItem item)
        {
            // Without drag info or a draw quad nothing is drawn.
            if (windoor == null)
            {
                return;
            }

            Quad2D drawQuad = windoor.GetDrawQuad();
            if (drawQuad != null)
            {
                List<Vector2> vertices = null;
                List<Vector2> uvCoords = null;
                drawQuad.GetRenderData(out vertices, out uvCoords, MeterToScreen);
                // The selected item is checked first; its drag info must be the same reference as
                // windoor. The item argument is consulted only for the Spawn3D selection test
                // below.
                Draggable2DItem hoverItem = Draw2DModel.SelectedDragItem;

                Texture2D texture = windoor.GetImage();
                bool bIsShowCorner = false;
                // An invalid window or door always keeps GetImage, whatever its hover or selection
                // state.
                if (windoor.IsValid())
                {
                    // Outside screenshots, the selected item gets the selected image and corner
                    // handles. Otherwise a hovered item, or a selected Spawn3D, gets the hover
                    // image.
                    if (hoverItem != null && hoverItem.GetDragInfo() == windoor && !InScreenShoot)
                    {
                        texture = windoor.GetSelectedImage();
                        bIsShowCorner = true;
                    }
                    else
                    {
                        hoverItem = Draw2DModel.HoverDragItem;
                        if (hoverItem != null && hoverItem.GetDragInfo() == windoor)
                        {
                            texture = windoor.GetHoverImage();
                        }

                        if (item is Spawn3D && (item as Spawn3D).IsSelected)
                        {
                            texture = windoor.GetHoverImage();
                        }
                    }
                }
                
                GLDraw.DrawQuad2D(vertices, uvCoords, texture);

                // The corner circles are drawn after the quad, at both drag ends, with the
                // per-item radius converted from meters to pixels.
                if (bIsShowCorner)
                {
                    float fCircleRadius = GetWinDoorPointRadius(windoor) * Draw2DModel.GetPixelPerMeter();

                    GLDraw.DrawRoundFace2D(MeterToScreen(windoor.DragStart.Point), fCircleRadius, m_cHoverPointColor);
                    GLDraw.DrawRoundFace2D(MeterToScreen(windoor.DragEnd.Point), fCircleRadius, m_cHoverPointColor);
                }
            }
        }

        /// <summary>
        /// 拖拽立柱时绘制
        /// </summary>
        private void DrawDraggingPillar()
        {
            Quad2D pillarQuad = PillarOperation.Instance().GetDrawQuad();
            if (pillarQuad != null)
            {
                List<Vector2> vertices = null;
                List<Vector2> uvCoords = null;
                pillarQuad.GetRenderData(out vertices, out uvCoords, MeterToScreen);

                // When GetDrawQuad returns a quad, GetCurrentPillar must be non-null, since its
                // validity picks the error or normal image.
                Texture2D texture = (PillarOperation.Instance().GetCurrentPillar().IsValid == false) ?
                    PillarOperation.Instance().GetErrorImage() : PillarOperation.Instance().GetImage();
                GLDraw.DrawQuad2D(vertices, uvCoords, texture);
            }
        }

        /// <summary>
        /// 绘制楼层墙基线（起点拖拽中）
        /// </summary>
        private void DrawNewLine()
        {
            OpVertexManager manager = OpVertexManager.Instance();

            // Both click points are converted to pixels before the dashed line is drawn between
            // them.
            Vector2 vPoint2 = MeterToScreen(manager.FirstClickPoint);
            Vector2 vPoint1 = MeterToScreen(manager.SecondClickPoint);

            GLDraw.DrawDashLine2D(vPoint2, vPoint1, m_cDraggingLineNormalColor, 10);
        }

        /// <summary>
        /// 绘制内墙时绘制的多边形
        /// </summary>
        private void DrawNewInnerLinePoly()
        {
            OpVertexManager manager = OpVertexManager.Instance();

            // The polygon offsets the clicked segment along InnerLineNormal by the wall thickness.
            // With clicks (0,0) and (4,0), normal (0,1) and thickness 0.2, the corners are (0,0),
            // (0,0.2), (4,0.2) and (4,0), all still in meters.
            Vector2 vForward = manager.InnerLineNormal * manager.NewWallThickness;
            Vector2[] vertices = new Vector2[4];
            vertices[0] = manager.FirstClickPoint;
            vertices[1] = manager.FirstClickPoint + vForward; 
            vertices[2] = manager.SecondClickPoint + vForward;
            vertices[3] = manager.SecondClickPoint;
            Polygon polygon = new Polygon();
            polygon.AddContour(new VertexList(vertices));
            // The contour is triangulated into strips, and the drawing step does the
            // meter-to-screen conversion.
            DrawMeterTristri(polygon.ToTristrip(), m_cInnerLineColor);
        }

        /// <summary>
        /// 绘制节点吸附线
        /// </summary>
        private void DrawAdsorbLine()
        {
            // Adsorb line endpoints go to DrawLine2D without MeterToScreen, so they are used as
            // screen positions.
            AdsorbLine hLine = OpVertexManager.Instance().HorizontalAdsorbLine;
            if (hLine.Valid)
            {
                GLDraw.DrawLine2D(hLine.Start, hLine.End, m_cAdsorbLineColor);
            }

            AdsorbLine vLine = OpVertexManager.Instance().VerticalAdsorbLine;
            if (vLine.Valid)
            {
                GLDraw.DrawLine2D(vLine.Start, vLine.End, m_cAdsorbLineColor);
            }
        }

        /// <summary>
        /// 绘制创建矩形墙体时的墙基线及填充色
        /// </summary>
        private void DrawNewRect()
        {
            OpVertexManager manager = OpVertexManager.Instance();

            Color baseColor = m_cDraggingLineNormalColor;

            // The two clicks are opposite corners, and the other two corners are built from their
            // crossed coordinates. Screen (100,100) and (300,250) give (100,250) and (300,100),
            // which keeps the rectangle axis-aligned because the conversion only scales and flips.
            Vector2 vPoint0 = MeterToScreen(manager.FirstClickPoint);
            Vector2 vPoint2 = MeterToScreen(manager.SecondClickPoint);
            Vector2 vPoint1 = new Vector2(vPoint0.x, vPoint2.y);
            Vector2 vPoint3 = new Vector2(vPoint2.x, vPoint0.y);
            // The edges go 0→3→2→1→0, closing the outline.
            GLDraw.DrawDashLine2D(vPoint0, vPoint3, baseColor, 10);
            GLDraw.DrawDashLine2D(vPoint3, vPoint2, baseColor, 10);
            GLDraw.DrawDashLine2D(vPoint2, vPoint1, baseColor, 10);
            GLDraw.DrawDashLine2D(vPoint1, vPoint0, baseColor, 10);
        }

        /// <summary>
        /// 绘制底层房间效果
        /// </summary>
        /// <param name="fTransparency"></param>
        private void DrawBackground(float fTransparency)
        {
            Floor backgroundFloor = House.Instance().GetCurrentFloor();
            Texture2D backgroundTexture = backgroundFloor.GetBackground();
            if (backgroundTexture != null)
            {
                float fPixelsPerMeter = backgroundFloor.GetBgPixelPerMeter();
                
                Vector2 vBgImgCenterPos = backgroundFloor.GetBgCenterPos();
                // The image extent in meters is its pixel size over the background's own pixels
                // per meter. A 1000×800 image at 100 px/m gives half sizes 5 and -4; the height is
                // negated, so the first corner lands at centre + (-5, 4).
                float fHalfWidth = backgroundTexture.width * 0.5f / fPixelsPerMeter;
                float fHalfHeight = -backgroundTexture.height * 0.5f / fPixelsPerMeter;
                // The meter-space corners are kept in m_lstBgImgRect after the call, refreshed on
                // every draw.
                m_lstBgImgRect.Clear();
                m_lstBgImgRect.Add(vBgImgCenterPos + new Vector2(-fHalfWidth, -fHalfHeight));
                m_lstBgImgRect.Add(vBgImgCenterPos + new Vector2(-fHalfWidth, fHalfHeight));
                m_lstBgImgRect.Add(vBgImgCenterPos + new Vector2(fHalfWidth, fHalfHeight));
                m_lstBgImgRect.Add(vBgImgCenterPos + new Vector2(fHalfWidth, -fHalfHeight));

                List<Vector2> bgImgVertices = new List<Vector2>();
                for (int i = 0; i < m_lstBgImgRect.Count; i++)
                {
                    bgImgVertices.Add(MeterToScreen(m_lstBgImgRect[i]));
                }

                Vector2[] uvCoordinates;
                // Against the None mapping, Horizontal swaps u between 0 and 1 (a left-right
                // mirror) and Vertical swaps v (an up-down mirror), with corners in the same
                // order.
                switch (backgroundFloor.TurnOverType)
                {
                    case TurnOverType.Horizontal:
                        {
                            uvCoordinates = new Vector2[] { Vector2.right, Vector2.one, Vector2.up, Vector2.zero };
                        }
                        break;
                    case TurnOverType.Vertical:
                        {
                            uvCoordinates = new Vector2[] { Vector2.up, Vector2.zero, Vector2.right, Vector2.one };
                        }
                        break;
                    case TurnOverType.None:
                    default:
                        {
                            uvCoordinates = new Vector2[] { Vector2.zero, Vector2.up, Vector2.one, Vector2.right };
                        }
                        break;
                }

                Material m_DragUIMatToDraw = MaterialPool.Instance().GetMaterial(DefaultProperty.DRAGUI_MATERIAL);
                m_DragUIMatToDraw.SetTexture("_MainTex", backgroundTexture);
                // The background is tinted white, with alpha 1 minus the given transparency.
                m_DragUIMatToDraw.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, 1.0f - fTransparency));
                GLDraw.DrawQuad2D(bgImgVertices, uvCoordinates.ToList(), m_DragUIMatToDraw, 1);
            }
        }

        public Vector2 ScreenToMeter(Vector2 ptInScreen)
        {
            // With origin (400,300) and 50 px per meter, screen (500,200) gives (100,-100),
            // flipped to (100,100) and then (2,2) meters. MeterToScreen reverses these steps in
            // the opposite order.
            Vector2 ptInMeter = ptInScreen - Draw2DModel.GetPixelOrigin();
            ptInMeter.y = -ptInMeter.y;
            ptInMeter /= Draw2DModel.GetPixelPerMeter();
            return ptInMeter;
        }

        public Vector2 MeterToScreen(Vector2 ptInOpLayer)
        {
            ptInOpLayer.y = -ptInOpLayer.y;
            ptInOpLayer *= Draw2DModel.GetPixelPerMeter();
            return ptInOpLayer + Draw2DModel.GetPixelOrigin();
        }

        private bool IsMouseEventCanProcess(Vector2 vPoint)
        {
            // A point counts only if it is inside the drawing area and not over the info or tool
            // panel while that panel is active. Panel areas outside the drawing area don't matter,
            // because the result is already false there.
            bool bIsEffectArea = ViewPresenter.ScreenPointTest(m_rcDrawBg, vPoint);

            // 消除工具栏或者信息栏的区域的响应事件
            if (bIsEffectArea)
            {
                // 信息栏弹出的情况下
                if (m_InfoBG.activeSelf && (ViewPresenter.ScreenPointTest(m_rcInfoBg, vPoint)))
                {
                    return false;
                }
                // 工具栏弹出的情况下
                if (m_ToolBG.activeSelf && (ViewPresenter.ScreenPointTest(m_rcToolBg, vPoint)))
                {
                    return false;
                }
            }
            
            return bIsEffectArea;
        }

        private bool IsHoverOnWall(Vector2 vMeterPos)
        {
            List<Wall> walls = House.Instance().GetCurrentFloor().GetWalls();
            for (int i = 0; i < walls.Count; i++)
            {
                Wall current = walls[i];
                // The first wall whose polygon contains the point, within a tolerance of 0.001,
                // becomes HoverWall.
                if (current.Polygon.PointTest(vMeterPos, 0.001f, false))
                {
                    Draw2DModel.HoverWall = current;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first room containing the point, or null, and leaves Draw2DModel unchanged.
        /// </summary>
        private Room GetHoverOnRoom(Vector2 vMeterPos)
        {
            List<Room> vecRooms = House.Instance().GetCurrentFloor().GetRooms();
            for (int nRoom = 0; nRoom < vecRooms.Count(); nRoom++)
            {
                if (vecRooms[nRoom].IsPointInRoomByScanLine(vMeterPos))
                {
                    return vecRooms[nRoom];
                }
            }
            return null;
        }

        private bool IsHoverOnWinDoorCorner(Vector2 vMeterPos)
        {
            // Only the selected drag item's two end handles are tested, and a missing end returns
            // false.
            if (Draw2DModel.SelectedDragItem != null)
            {
                Drag2DInfo windoor = Draw2DModel.SelectedDragItem.GetDragInfo();
                if (windoor.DragStart == null || windoor.DragEnd == null)
                {
                    return false;
                }
                float fCornerRadius = GetWinDoorPointRadius(windoor);
                Vector2 start = windoor.DragStart.Point;
                Vector2 end = windoor.DragEnd.Point;
                // Besides testing, this method draws both handle circles.
                GLDraw.DrawRoundFace2D(MeterToScreen(start), fCornerRadius, m_cHoverPointColor);
                GLDraw.DrawRoundFace2D(MeterToScreen(end), fCornerRadius, m_cHoverPointColor);
                // The test is a strict less-than on meter distance, and the start is checked
                // first, so where the circles overlap the start handle wins.
                if (CGMath.VectorSize(vMeterPos - start) < fCornerRadius)
                {
                    Draw2DModel.HoverWinDoorPoint = windoor.DragStart;
                    return true;
                }
                if (CGMath.VectorSize(vMeterPos - end) < fCornerRadius)
                {
                    Draw2DModel.HoverWinDoorPoint = windoor.DragEnd;
                    return true;
                }
            }
            return false;
        }

        private bool IsHoverOnPillar(Vector2 vMeterPos)
        {
            // Pillars, flues and stair bases are tested in list order, and the first HitTest2D
            // success becomes HoverObj.
            List<Pillar> vecPillars = House.Instance().GetCurrentFloor().GetPillars();

            for (int i = 0; i < vecPillars.Count(); i++)
            {
                Pillar current = vecPillars[i];
                if (current.HitTest2D(vMeterPos))
                {
                    Draw2DModel.HoverObj = current;
                    return true;
                }
            }
            return false;
        }

        private bool IsHoverOnFlue(Vector2 vMeterPos)
        {
            List<Flue> vecFlues = House.Instance().GetCurrentFloor().GetFlues();

            for (int i = 0; i < vecFlues.Count(); i++)
            {
                Flue current = vecFlues[i];
                if (current.HitTest2D(vMeterPos))
                {
                    Draw2DModel.HoverObj = current;
                    return true;
                }
            }
            return false;
        }

        private bool IsHoverOnStairBase(Vector2 vMeterPos)
        {
            List<StairBase> vecStairBases = House.Instance().GetCurrentFloor().GetStairBases();

            for (int i = 0; i < vecStairBases.Count(); i++)
            {
                StairBase current = vecStairBases[i];
                if (current.HitTest2D(vMeterPos))
                {
                    Draw2DModel.HoverObj = current;
                    return true;
                }
            }
            return false;
        }

        private bool IsHoverOnPreFloorStair(Vector2 vMeterPos)
        {
            Floor preFloor = House.Instance().GetPreFloor();

            if (preFloor == null)
            {
                return false;
            }

            List<StairBase> vecStairBases = preFloor.GetStairBases();

            for (int i = 0; i < vecStairBases.Count(); i++)
            {
                StairBase current = vecStairBases[i];
                // A stair base from the previous floor can end up in HoverObj, so HoverObj may
                // hold an object that isn't in the current floor's lists.
                if (current.HitTest2D(vMeterPos))
                {
                    Draw2DModel.HoverObj = current;
                    return true;
                }
            }
            return false;
        }

        private bool IsHoverOnCorner(Vector2 vMeterPos)
        {
            CppOperationVertex[] vertices = House.Instance().GetCurrentFloor().OpLayer.GetVertices();
            float fRadius = OpVertexManager.POINT_RADIUS;
            for (int i = 0; i < vertices.Length; i++)
            {
                if (CGMath.VectorSize(vMeterPos - vertices[i].GetPoint()) < fRadius)
                {
                    Draw2DModel.HoverVertex = vertices[i];
                    return true;
                }
            }
            return false;
        }

        private bool IsHoverOnRoom(Vector2 vMeterPos)
        {
            Floor hoverFloor = House.Instance().GetCurrentFloor();
            List<Room> vecRooms = hoverFloor.GetRooms();

            // The loop runs to GetRoomsCount rather than the list's Count, so that count must not
            // exceed the list length. This test records no hover state.
            for (int i = 0; i < hoverFloor.GetRoomsCount(); i++)
            {
                if (vecRooms[i].IsPointInRoomByScanLine(vMeterPos))
                {
                    return true;
                }
            }
            return false;
        }

        private bool IsHoverOnDragItemWindoor(Vector2 vMeterPos)
        {
            List<WinDoorBase> windoors = House.Instance().GetCurrentFloor().GetWinDoors();

            for (int i = 0; i < windoors.Count; i++)
            {
                Drag2DInfo dragInfo = windoors[i].GetDragInfo();
                // Items without drag info or a draw quad are skipped, and containment is tested
                // against the quad's vertices in meters.
                Quad2D quad = dragInfo != null ? dragInfo.GetDrawQuad() : null;
                if (quad != null && CGMath.IsPointInPolygonByScanline(vMeterPos, quad.GetVertices()))
                {
                    Draw2DModel.HoverDragItem = windoors[i];
                    return true;
                }
            }
            return false;
        }

        private bool IsHoverOnDragItemWallHole(Vector2 vMeterPos)
        {
            List<WallHole> wallHoles = House.Instance().GetCurrentFloor().GetWallHoles();

            for (int i = 0; i < wallHoles.Count; i++)
            {
                Drag2DInfo dragInfo = wallHoles[i].GetDragInfo();
                Quad2D quad = dragInfo != null ? dragInfo.GetDrawQuad() : null;
                if (quad != null && CGMath.IsPointInPolygonByScanline(vMeterPos, quad.GetVertices()))
                {
                    Draw2DModel.HoverDragItem = wallHoles[i];
                    return true;
                }
            }
            return false;
        }

        private bool IsHoverOnDragItemRail(Vector2 vMeterPos)
        {
            List<Rail> rails = House.Instance().GetCurrentFloor().GetRails();

            for (int i = 0; i < rails.Count; i++)
            {
                Drag2DInfo dragInfo = rails[i].GetDragInfo();
                Quad2D quad = dragInfo != null ? dragInfo.GetDrawQuad() : null;
                if (quad != null && CGMath.IsPointInPolygonByScanline(vMeterPos, quad.GetVertices()))
                {
                    Draw2DModel.HoverDragItem = rails[i];
                    return true;
                }
            }
            return false;
        }

        private void ProcessDrag(Vector2 pos)
        {
            // Dragging pans the canvas in Canvas or Room drag mode, or while the vertex manager is
            // operating, and shows the drag cursor.
            if (m_eDragMode == DragMode.Canvas || m_eDragMode == DragMode.Room || OpVertexManager.Instance().IsOperating())
            {
                TSingleton<CursorManager>.Instance().SetCursorType(CursorType.Drag, CursorTexturePos.Center);
                DragCanvas(pos);
            }
        }

        private void DragCanvas(Vector2 vPos)
        {
            // The offset is measured from m_vClick and applied to m_vCanvasCenter, so each frame
            // sets an absolute centre instead of adding up per-frame deltas; a click at (100,100)
            // with the mouse now at (130,90) gives the start centre plus (30,-10).
            Vector2 vDistance = vPos - m_vClick;

            if ((Mathf.Abs(vDistance.x) > Screen.width) || (Mathf.Abs(vDistance.y) > Screen.height))
            {
                return;  // 当拖动距离超过屏幕大小时，禁止该次拖动（可能早期单击处理错误）
            }
            
            Draw2DModel.SetCenter(m_vCanvasCenter + vDistance);
        }

        /// <summary>
        /// 刷新启用按钮相关数据
        /// </summary>
        /// <param name="obj"></param>
        void UpdateEnabledToggle(GameObject obj)
        {
            // obj must carry a Toggle component. Setting isOn through the property raises the
            // toggle's onValueChanged listeners when the value actually changes.
            Toggle toggle = obj.GetComponent<Toggle>();
            toggle.isOn = true;

            // Both the Toggle component and its GameObject are stored, in separate fields.
            m_EnableToggle = toggle;
            m_CurrentSelectToggle = obj;
        }
    }
}
