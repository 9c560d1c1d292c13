/*
 * Edits the panel areas and waist-line bands on one wall face by GPC polygon clipping in the
 * face's own 2D coordinates. InitWallFaceData must bind a WallFaceData first, because nearly every
 * method reads its outer polygon, holes, segment, length and area group through m_WallFaceData;
 * ClearWallFaceData unbinds it. A new outline is intersected with the face outline and has the
 * holes subtracted. Existing areas or bands are then cut by it so nothing overlaps, and the rest
 * is turned into WallFaceArea objects by CreateWallFaceAreas. ClipAreas re-fits a whole group to
 * the current face, and the style methods copy tile data and materials onto areas.
 */
using MinoLix.Core;
using MinoLix.DatabaseTableObj;
using MinoLix.FloorTile;
using MinoLix.Game;
using MinoLix.GPCWrapper;
using MinoLix.HUD;
using MinoLix.OM;
using MinoLix.Render;
using MinoLix.TileSpace;
using MinoLix.Tool;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MinoLix.WallFace
{
    /// <summary>
    /// Reached through TSingleton, so the bound face is state shared by all callers.
    /// WallFaceData.SetAreaGroupByCopy binds the face, makes its calls, then clears it.
    /// </summary>
    public class WallFaceAreaMgr : TSingleton<WallFaceAreaMgr>
    {
        /// <summary>
        /// The face being edited. It is null until InitWallFaceData and again after
        /// ClearWallFaceData, and most methods dereference it without a check.
        /// </summary>
        private WallFaceData m_WallFaceData;
        /// <summary>
        /// Style template built on the first GetDefaultTileStyleInfo call and reused afterwards;
        /// only its material data changes between calls.
        /// </summary>
        private TileStyleInfo defaultInfo;


        public void InitWallFaceData(WallFaceData data)
        {
            m_WallFaceData = data;
        }

        public void ClearWallFaceData()
        {
            m_WallFaceData = null;
        }

        /// <summary>
        /// If the drawn outline misses the face entirely, an empty list is returned and nothing
        /// existing is touched. Otherwise existing areas are cut first, and the new areas are
        /// returned without being added to m_WallFaceData.AreaGroup.
        /// </summary>
        public List<WallFaceArea> CreateWallFaceAreaAndClipPolygon(List<Vector2> arrVertex)
        {
            List<WallFaceArea> listArea = new List<WallFaceArea>();
            Polygon polygon = new Polygon();
            polygon.AddContour(new VertexList(arrVertex.ToArray()), false);
            polygon = this.ClipWithWallFaceOuterPolygon(polygon);
            polygon = this.ClipWithWallFaceHolePolygon(polygon);
            if (!polygon.IsValid())
            {
                return listArea;
            }
            // An existing area covered by the clipped outline may lose part of itself, be deleted,
            // or be split into several areas.
            ClipOtherWallFaceAreaByPolygon(polygon);
            listArea = CreateWallFaceAreas(polygon);
            return listArea;
        }

        /// <summary>
        /// Returns null when the outline misses the face, or when no area results. In the second
        /// case the other bands and areas have already been cut. Other waist lines and areas are
        /// cut by the raw srcPolygon, while the new band keeps only the part inside the face
        /// outline; holes are not subtracted here.
        /// </summary>
        public WallFaceWaistLine CreateWallFaceWaistLine(List<Vector2> arrVertex)
        {
            Polygon srcPolygon = new Polygon();
            srcPolygon.AddContour(new VertexList(arrVertex.ToArray()), false);
            Polygon polygon = this.ClipWithWallFaceOuterPolygon(srcPolygon);
            if (!polygon.IsValid())
            {
                return null;
            }
            // Waist lines are cut before areas; both are cut by the unclipped outline.
            this.ClipOtherWaistLineByPolygon(srcPolygon);
            this.ClipOtherWallFaceAreaByPolygon(srcPolygon);
            WallFaceWaistLine waistLine = null;
            List<WallFaceArea> listArea = CreateWallFaceAreas(polygon);
            if (listArea.Count > 0)
            {
                waistLine = new WallFaceWaistLine(m_WallFaceData.Seg2D.Copy(), polygon, listArea);
            }
            return waistLine;
        }

        /// <summary>
        /// Existing waist lines are subtracted from the face outline, and the first outer contour
        /// that contains vPos becomes the band's polygon. The band's areas come from that contour
        /// minus every existing area. Returns null when vPos lies in no free contour or the free
        /// part yields no area, and nothing existing is modified.
        /// </summary>
        public WallFaceWaistLine CreateWallFaceWaistLineOnBlankSpace(Vector2 vPos)
        {
            WallFaceWaistLine findedWaistline = null;
            Polygon outPoly = m_WallFaceData.OuterPolygon.Copy();
            outPoly = this.ClipWithWaistLinePolygon(outPoly);
            for (int i = 0; i < outPoly.NofContours; i++)
            {
                if (!outPoly.ContourIsHole[i])
                {
                    List<Vector2> vecPoints = outPoly.GetContour(i).ToList();
                    if (CGMath.IsPointInPolygonByScanline(vPos, vecPoints))
                    {
                        Polygon newPolygon = new Polygon();
                        newPolygon.AddContour(new VertexList(vecPoints.ToArray()), false);
                        Polygon clippedPoly = newPolygon.Copy();
                        // Only the areas are clipped against existing areas; newPolygon stays
                        // whole as the band outline.
                        clippedPoly = this.ClipWithWallFaceAreasPolygon(clippedPoly);

                        List<WallFaceArea> listArea = CreateWallFaceAreas(clippedPoly);
                        if (listArea.Count <= 0)
                        {
                            break;
                        }
                        findedWaistline = new WallFaceWaistLine(m_WallFaceData.Seg2D.Copy(), newPolygon, listArea);
                        break;
                    }
                }
            }
            return findedWaistline;
        }

        /// <summary>
        /// 把新添加的区域Clip掉
        /// </summary>
        /// <param name="area"></param>
        /// <returns></returns>
        public bool UpdateWallFaceArea(WallFaceArea area)
        {
            // Re-fits an area that is already in the group. Its polygon is limited to the face
            // outline minus holes, and other areas (not this one) are cut by the result. The first
            // outer contour then becomes this area's polygon, and every further contour becomes a
            // new area with the same tile data, added to the group.
            Polygon sourcePoly = area.GetPolygon();
            Polygon minusPoly = this.ClipWithWallFaceOuterPolygon(sourcePoly);
            minusPoly = this.ClipWithWallFaceHolePolygon(minusPoly);

            //切割其它面板区域
            ClipOtherWallFaceAreaByPolygon(minusPoly, area);

            List<Polygon> outPolyList = new List<Polygon>();
            int nCncCount = minusPoly.NofNoHoleContour;
            for (int i = 0; i < nCncCount; i++)
            {
                List<Vector2> points = minusPoly.GetContourNotHole(i).ToList();
                points = CGMath.MergeCollinearPoints(points);
                // A contour left with fewer than three points after merging collinear vertices
                // ends the method with false; contours before it have already been applied.
                if (points.Count < 3)
                {
                    return false;
                }
                Polygon poly = new Polygon();
                poly.AddContour(new VertexList(points.ToArray()), false);
                if (i == 0)
                {
                    area.SetInnerPolygon(poly);
                    area.RefreshTileZone();
                }
                else
                {
                    outPolyList.Add(poly);
                }
            }
            if (outPolyList.Count > 0)
            {
                for (int i = 0; i < outPolyList.Count; i++)
                {
                    List<WallFaceArea> listArea = CreateWallFaceAreas(outPolyList[i]);
                    for (int j = 0; j < listArea.Count; j++)
                    {
                        // TileType is taken from the source area's tile params, so that
                        // CreateCustomModelByTileStyleInfo can parse it into a PaveStyle.
                        TileStyleInfo info = new TileStyleInfo();
                        info.TileData = area.TileData;
                        info.TileType = area.TileData.TileParamsData.Type;
                        CreateCustomModelByTileStyleInfo(listArea[j], info);
                    }
                    m_WallFaceData.AreaGroup.AddWallFaceArea(listArea);
                }
            }
            return true;
        }


        /// <summary>
        /// 切割拷贝过来的腰线
        /// </summary>
        /// <param name="srcWaistline"></param>
        /// <returns></returns>
        public bool UpdateWallFaceWaistLine(WallFaceWaistLine srcWaistline)
        {
            // Rebuilds the band's areas from its outer polygon, then cuts every other waist line
            // by that polygon, skipping this band. It always returns true and does not clip
            // against the face, holes or existing areas.
            List<WallFaceArea> listArea = CreateWallFaceAreas(srcWaistline.GetOuterPolygon());
            srcWaistline.UpdateAreas(listArea);
            ClipOtherWaistLineByPolygon(srcWaistline.GetOuterPolygon(), srcWaistline);
            return true;
        }

        /// <summary>
        /// 根据GPC货到region数组生成WallFaceArea列表（主要是生成区域内轮廓）
        /// </summary>
        /// <param name="polygon"></param>
        /// <returns></returns>
        private List<WallFaceArea> CreateWallFaceAreas(Polygon polygon)
        {
            // Works in two passes. First, each outer contour becomes an area, and contours that
            // collapse are dropped. Then each hole contour is attached to every area whose inner
            // points contain it, so a hole is matched wherever it appears in the contour order.
            List<WallFaceArea> listArea = new List<WallFaceArea>();
            for (int i = 0; i < polygon.NofContours; i++)
            {
                if (!polygon.ContourIsHole[i])
                {
                    List<Vector2> points = polygon.GetContour(i).ToList();
                    WallFaceArea area = CreateWallFaceArea(points);
                    if (area != null)
                    {
                        listArea.Add(area);
                    }
                }
            }
            for (int i = 0; i < polygon.NofContours; i++)
            {
                if (polygon.ContourIsHole[i])
                {
                    List<Vector2> points = polygon.GetContour(i).ToList();
                    for (int j = 0; j < listArea.Count; j++)
                    {
                        WallFaceArea area = listArea[j];
                        if (CGMath.IsPolygonInPolygon(points, area.GetInnerPoints()))
                        {
                            area.AddHoleContour(points);
                        }
                    }
                }
            }
            return listArea;
        }

        /// <summary>
        /// Intersection with the face outline keeps only what lies on the wall face.
        /// </summary>
        private Polygon ClipWithWallFaceOuterPolygon(Polygon polygon)
        {
            return GpcWrapper.Clip(GpcOperation.GPC_INT, m_WallFaceData.OuterPolygon, polygon);
        }

        /// <summary>
        /// Subtracts each hole polygon in turn, including the skirting-line hole that WallFaceData
        /// may add. With no holes the input comes back unclipped.
        /// </summary>
        private Polygon ClipWithWallFaceHolePolygon(Polygon polygon)
        {
            for (int i = 0; i < m_WallFaceData.HoleDatas.Count; i++)
            {
                WallFaceHoleData holeData = m_WallFaceData.HoleDatas[i];
                polygon = GpcWrapper.Clip(GpcOperation.GPC_DIFF, polygon, holeData.Polygon);
            }
            return polygon;
        }

        /// <summary>
        /// Subtracts every existing waist line's outer polygon, leaving only the space no band
        /// occupies.
        /// </summary>
        private Polygon ClipWithWaistLinePolygon(Polygon polygon)
        {
            List<WallFaceWaistLine> listLine = m_WallFaceData.AreaGroup.GetWaistLines();
            for (int i = 0; i < listLine.Count; i++)
            {
                polygon = GpcWrapper.Clip(GpcOperation.GPC_DIFF, polygon, listLine[i].GetOuterPolygon());
            }
            return polygon;
        }

        /// <summary>
        /// Subtracts every existing area's polygon, leaving the space no panel area covers.
        /// </summary>
        private Polygon ClipWithWallFaceAreasPolygon(Polygon polygon)
        {
            List<WallFaceArea> listArea = m_WallFaceData.AreaGroup.GetWallFaceAreas();
            for (int i = 0; i < listArea.Count; i++)
            {
                polygon = GpcWrapper.Clip(GpcOperation.GPC_DIFF, polygon, listArea[i].GetPolygon());
            }
            return polygon;
        }

        /// <summary>
        /// 切割其他的面板区域
        /// </summary>
        /// <param name="polygon"></param>
        private void ClipOtherWallFaceAreaByPolygon(Polygon polygon, WallFaceArea selfArea = null)
        {
            // Subtracts polygon from each area except selfArea and branches on how many outer
            // contours remain. With none, the area is deleted; with one, its polygon is replaced;
            // with several, it is split. Example: a full-height strip drawn across the middle of a
            // wide area leaves two pieces; one stays in the area and the other becomes a new area
            // with copies of its tile and layout data.
            List<WallFaceArea> listArea = m_WallFaceData.AreaGroup.GetWallFaceAreas();
            for (int i = 0; i < listArea.Count; i++)
            {
                WallFaceArea area = listArea[i];
                // Reference comparison; when selfArea is null, no area is skipped.
                if (area == selfArea)
                {
                    continue;
                }
                Polygon minusPoly = GpcWrapper.Clip(GpcOperation.GPC_DIFF, area.GetPolygon(), polygon);
                int nCncCount = minusPoly.NofNoHoleContour;
                if (nCncCount <= 0)
                {
                    area.DeleteMe();
                }
                else if (nCncCount == 1)
                {
                    // The whole clip result is passed, so hole contours it contains stay with the
                    // area.
                    area.SetInnerPolygon(minusPoly);
                    area.RefreshTileZone();
                }
                else if (nCncCount > 1)
                {
                    // SeparatePolygon keeps outer contours only, so the split pieces carry no hole
                    // contours.
                    List<Polygon> listOtherPolygon = SeparatePolygon(minusPoly);
                    area.SetInnerPolygon(listOtherPolygon[0]);
                    area.RefreshTileZone();

                    for (int j = 1; j < listOtherPolygon.Count; j++)
                    {
                        WallFaceArea newArea = CreateWallFaceAreaByPolygon(listOtherPolygon[j]);
                        newArea.CopyTileZone(area.TileData.Copy(), area.LayoutData.Copy());
                        m_WallFaceData.AreaGroup.AddWallFaceArea(newArea);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same scheme to waist lines. Each band except selfWaistline loses srcPoly,
        /// and a band with nothing left is deleted. A remaining piece is widened by UpdateWaistline
        /// back to full face length over its own height range. Additional pieces become new bands,
        /// styled from the original band's base area, if they yield any area.
        /// </summary>
        public void ClipOtherWaistLineByPolygon(Polygon srcPoly, WallFaceWaistLine selfWaistline = null)
        {
            List<WallFaceWaistLine> listWaistLine = m_WallFaceData.AreaGroup.GetWaistLines();
            for (int i = 0; i < listWaistLine.Count; i++)
            {
                WallFaceWaistLine waistLine = listWaistLine[i];
                if (waistLine == selfWaistline)
                {
                    continue;
                }
                Polygon poly = waistLine.GetOuterPolygon();
                Polygon minusPoly = GpcWrapper.Clip(GpcOperation.GPC_DIFF, poly, srcPoly);
                int nCncCount = minusPoly.NofNoHoleContour;
                if (nCncCount < 1)
                {
                    waistLine.DeleteMe();
                }
                else if (nCncCount == 1)
                {
                    Vector2[] outPolys = minusPoly.GetContourNotHole(0);
                    this.UpdateWaistline(waistLine, outPolys);
                }
                else if (nCncCount > 1)
                {
                    // Example: a band spanning y -1.2 to -0.9, cut by a full-width strip from -1.1
                    // to -1.0, leaves two pieces. One reshapes this band and the other becomes a
                    // new band.
                    List<Polygon> listOtherPolygon = SeparatePolygon(minusPoly);
                    this.UpdateWaistline(waistLine, listOtherPolygon[0].GetContourNotHole(0));

                    // Read after UpdateWaistline has rebuilt this band's areas, so the style comes
                    // from the rebuilt set.
                    WallFaceArea baseArea = waistLine.GetBaseArea();
                    for (int j = 1; j < listOtherPolygon.Count; j++)
                    {
                        List<WallFaceArea> listArea = CreateWallFaceAreas(listOtherPolygon[j]);
                        if (listArea.Count > 0)
                        {
                            WallFaceWaistLine newWaistline = new WallFaceWaistLine(m_WallFaceData.Seg2D.Copy(), listOtherPolygon[j], listArea);
                            newWaistline.CopyTileZone(baseArea.TileData.Copy(), baseArea.LayoutData.Copy());
                            m_WallFaceData.AreaGroup.AddWaistLine(newWaistline);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the y range of outPolys is kept, and x spans 0 to the face Length, so a band always
        /// stretches across the whole face. Example: points with y between -1.2 and -0.9 on a face
        /// 3.5 long give (0,-1.2), (0,-0.9), (3.5,-0.9), (3.5,-1.2). outPolys must hold at least
        /// one point. The areas are rebuilt without clipping against the face or holes.
        /// </summary>
        private void UpdateWaistline(WallFaceWaistLine waistline, Vector2[] outPolys)
        {
            float fMinY, fMaxY;
            fMinY = fMaxY = outPolys[0].y;
            for (int j = 1; j < outPolys.Length; j++)
            {
                Vector2 vPoint = outPolys[j];
                fMinY = Mathf.Min(fMinY, vPoint.y);
                fMaxY = Mathf.Max(fMaxY, vPoint.y);
            }
            List<Vector2> arrVertex = new List<Vector2>();
            arrVertex.Add(new Vector2(0, fMinY));
            arrVertex.Add(new Vector2(0, fMaxY));
            arrVertex.Add(new Vector2(m_WallFaceData.Length, fMaxY));
            arrVertex.Add(new Vector2(m_WallFaceData.Length, fMinY));
            waistline.UpdatePolygon(arrVertex);

            List<WallFaceArea> listArea = CreateWallFaceAreas(waistline.GetOuterPolygon());
            waistline.UpdateAreas(listArea);
        }

        /// <summary>
        /// Unlike CreateWallFaceArea, this keeps the polygon as given, holes included, with no
        /// collinear merging and no ring check.
        /// </summary>
        private WallFaceArea CreateWallFaceAreaByPolygon(Polygon polygon)
        {
            WallFaceArea area = new WallFaceArea(m_WallFaceData.Seg2D.Copy());
            area.SetInnerPolygon(polygon);
            area.RefreshTileZone();
            return area;
        }

        /// <summary>
        /// 把连成一块的Polygon分离开
        /// </summary>
        private List<Polygon> SeparatePolygon(Polygon polygon)
        {
            // Each outer contour becomes its own polygon in input order, and hole contours are
            // dropped.
            List<Polygon> listPoly = new List<Polygon>();
            for (int i = 0; i < polygon.NofContours; i++)
            {
                if (!polygon.ContourIsHole[i])
                {
                    Polygon newPoly = new Polygon();
                    newPoly.AddContour(new VertexList(polygon.GetContour(i)), false);
                    listPoly.Add(newPoly);
                }
            }
            return listPoly;
        }

        private WallFaceArea CreateWallFaceArea(List<Vector2> points)
        {
            WallFaceArea newArea = null;
            // Returns null when the contour collapses. After collinear vertices are merged, the
            // first point is appended to close the ring, so Count > 3 needs at least three
            // distinct vertices; a rectangle gives 4 + 1 = 5. The first valid closed ring from the
            // zero-tolerance OperationLayer becomes the area, and any further rings are ignored.
            List<Vector2> videntVertexs = CGMath.MergeCollinearPoints(points);
            videntVertexs.Add(videntVertexs[0]);
            if (videntVertexs.Count > 3)
            {
                OperationLayer operationLayer = new OperationLayer();
                operationLayer.PointTolerance = 0;
                operationLayer.AddPolygon(videntVertexs, 0);
                List<Ring> listRing = operationLayer.GetLayerClosedRingList();
                for (int i = 0; i < listRing.Count; i++)
                {
                    if (listRing[i].IsValid())
                    {
                        List<Vector2> polygon = listRing[i].GetPolyon();
                        newArea = new WallFaceArea(m_WallFaceData.Seg2D.Copy());
                        newArea.Init(polygon);
                        break;
                    }
                }
            }
            return newArea;
        }

        /// <summary>
        /// Rebuilds every band from its outer points, which re-stretches it to the current face
        /// Length. Each area is re-initialised from its inner points alone, so hole contours that
        /// CreateWallFaceAreas attached are not re-added.
        /// </summary>
        public void ClearAreaHoleContours()
        {
            List<WallFaceWaistLine> listLine = m_WallFaceData.AreaGroup.GetWaistLines();
            for (int i = 0; i < listLine.Count; i++)
            {
                WallFaceWaistLine waistLine = listLine[i];
                UpdateWaistline(waistLine, waistLine.GetOuterPoints().ToArray());
            }
            List<WallFaceArea> listArea = m_WallFaceData.AreaGroup.GetWallFaceAreas();
            for (int i = 0; i < listArea.Count; i++)
            {
                WallFaceArea area = listArea[i];
                List<Vector2> points = area.GetInnerPoints();
                area.Init(points);
                area.RefreshTileZone();
            }
        }

        /// <summary>
        /// Re-fits the whole group to the current face. Bands are handled first and are cut by the
        /// areas as they stand before the area pass below. A band keeps the outline-clipped polygon
        /// at 423, while its tile areas use that polygon minus holes and all areas, and a band left
        /// empty is deleted.
        /// </summary>
        public void ClipAreas()
        {
            List<WallFaceArea> allAreas = m_WallFaceData.AreaGroup.GetWallFaceAreas(true);

            List<WallFaceWaistLine> allWaistLines = m_WallFaceData.AreaGroup.GetWaistLines();
            for (int i = 0; i < allWaistLines.Count; i++)
            {
                WallFaceWaistLine wLine = allWaistLines[i];
                Polygon polygon = ClipWithWallFaceOuterPolygon(wLine.GetOuterPolygon());
                Polygon polygonClip = ClipWithWallFaceHolePolygon(polygon);
                for (int j = 0; j < allAreas.Count; j++)
                {
                    polygonClip = GpcWrapper.Clip(GpcOperation.GPC_DIFF, polygonClip, allAreas[j].GetPolygon());
                }
                if (!polygonClip.IsValid())
                {
                    wLine.DeleteMe();
                    continue;
                }
                List<WallFaceArea> listArea = CreateWallFaceAreas(polygonClip);
                wLine.UpdatePolygon(polygon);
                wLine.UpdateAreas(listArea);
                wLine.RefreshTileZone();
                wLine.RebuildTileZoneObj();
            }

            // Each area is intersected with the face outline and then cut by each hole. An area
            // left invalid is deleted, and RemoveDeletedAreas purges deleted areas from the group
            // at the end.
            for (int i = 0; i < allAreas.Count; i++)
            {
                WallFaceArea fArea = allAreas[i];
                fArea.Cut(m_WallFaceData.OuterPolygon, GpcOperation.GPC_INT);
                for (int j = 0; j < m_WallFaceData.HoleDatas.Count; j++)
                {
                    WallFaceHoleData holeData = m_WallFaceData.HoleDatas[j];
                    fArea.Cut(holeData.Polygon);
                }
                // Only later areas are checked. If nothing of area j remains after subtracting
                // fArea, then j lies inside fArea, so fArea gets a hole there and j keeps its
                // tiles. Example: a small panel drawn inside a large one.
                for (int j = i + 1; j < allAreas.Count; j++)
                {
                    WallFaceArea area = allAreas[j];
                    Polygon p = GpcWrapper.Clip(GpcOperation.GPC_DIFF, area.GetPolygon(), fArea.GetPolygon());
                    if (!p.IsValid())
                    {
                        fArea.Cut(area.GetPolygon());
                    }
                }
                if (!fArea.GetPolygon().IsValid())
                {
                    fArea.DeleteMe();
                    continue;
                }
                fArea.RefreshTileZone();
                fArea.RebuildTileZoneObj();
            }
            m_WallFaceData.AreaGroup.RemoveDeletedAreas();
        }

        /// <summary>
        /// TileType must name a PaveStyle value; otherwise a message is logged and false is
        /// returned with the area unchanged. After a successful parse the method always returns
        /// true. Styles other than the three listed leave LayoutWayStyle as it was.
        /// </summary>
        public bool CreateCustomModelByTileStyleInfo(WallFaceArea selectedArea, TileStyleInfo info)
        {
            #region 验证输入正确性
            PaveStyle style;
            try
            {
                style = (PaveStyle)Enum.Parse(typeof(PaveStyle), info.TileType);
            }
            catch
            {
                TSingleton<UIHelper>.Instance().LogMessage("类型出错！", MessageColor.Black);
                return false;
            }
            #endregion

            #region 设置LayoutData参数
            LayoutData layoutData = selectedArea.LayoutData;
            switch (style)
            {
                case PaveStyle.lianxuzhipu:
                    layoutData.LayoutWayStyle = LayoutWayStyle.e_Flat;
                    break;
                case PaveStyle.gongzipu:
                    layoutData.LayoutWayStyle = LayoutWayStyle.e_IShaper;
                    break;
                case PaveStyle.fengchepu:
                    layoutData.LayoutWayStyle = LayoutWayStyle.e_Flat;
                    break;
            }
            #endregion

            TileZone tileZone = selectedArea.TileZone;
            if (tileZone != null)
            {
                // The current side height is written into the caller's info before copying, so the
                // area keeps its existing tile thickness.
                info.TileData.SideData.Height = tileZone.TileData.SideData.Height;
            }
            selectedArea.TileData = info.TileData.Copy();
            //最后创建
            List<MatData.MatInfo> matInfos = selectedArea.TileData.MatData.MatInfos;
            // Materials are applied by slot index. A Guid shorter than five characters is skipped,
            // and that slot keeps whatever material it had.
            for (int i = 0; i < matInfos.Count; i++)
            {
                if (matInfos[i].Guid.Length >= 5)
                {
                    selectedArea.ChangeTileMaterial(new EmMaterial(matInfos[i].Guid), i);
                }
            }
            return true;
        }

        /// <summary>
        /// Applies one style to every area of a band. XScale is forced to 1 and, when
        /// bAutoAdjustYScale is set, YScale becomes the band width; both are written into the
        /// caller's info. &amp;= does not short-circuit, so every area is still styled after a
        /// failure, and false reports any failure.
        /// </summary>
        public bool CreateCustomModel(WallFaceWaistLine waistLine, TileStyleInfo info, bool bAutoAdjustYScale)
        {
            bool bRes = true;
            List<WallFaceArea> listArea = waistLine.GetWaistLineAreas();
            float fHeight = waistLine.GetWidth();
            info.TileData.XScale = 1;
            if (bAutoAdjustYScale)
            {
                info.TileData.YScale = fHeight;
            }
            for (int i = 0; i < listArea.Count; i++)
            {
                bRes &= CreateCustomModelByTileStyleInfo(listArea[i], info);
            }
            return bRes;
        }

        /// <summary>
        /// The template is built once: style lianxuzhipu, scale 1, one unit-square compose cell
        /// using material index 0, four gap segments along the square's edges, and side height
        /// 0.003. Each call then swaps in a single material entry and returns defaultInfo.Copy()
        /// rather than the cached object.
        /// </summary>
        public TileStyleInfo GetDefaultTileStyleInfo(string defaultGuid = null)
        {
            if (defaultInfo == null)
            {
                #region 默认样式
                defaultInfo = new TileStyleInfo();
                defaultInfo.TileType = "lianxuzhipu";
                TileData defaultTileData = new TileData();
                defaultTileData.XScale = 1;
                defaultTileData.YScale = 1;

                TileSpace.ComposeData.SubComposeData generalComposeData = new TileSpace.ComposeData.SubComposeData();
                generalComposeData.MatIdx = 0;
                generalComposeData.Vertices = new Vector2[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
                TileSpace.ComposeData composeData = new TileSpace.ComposeData();
                composeData.SubDatas = new List<TileSpace.ComposeData.SubComposeData>() { generalComposeData };

                defaultTileData.ComposeData = composeData;


                TileSpace.GapData.SubGapData generalGapData1 = new TileSpace.GapData.SubGapData();
                generalGapData1.Start = new Vector2(0, 0);
                generalGapData1.End = new Vector2(0, 1);
                TileSpace.GapData.SubGapData generalGapData2 = new TileSpace.GapData.SubGapData();
                generalGapData2.Start = new Vector2(0, 1);
                generalGapData2.End = new Vector2(1, 1);
                TileSpace.GapData.SubGapData generalGapData3 = new TileSpace.GapData.SubGapData();
                generalGapData3.Start = new Vector2(1, 1);
                generalGapData3.End = new Vector2(1, 0);
                TileSpace.GapData.SubGapData generalGapData4 = new TileSpace.GapData.SubGapData();
                generalGapData4.Start = new Vector2(1, 0);
                generalGapData4.End = new Vector2(0, 0);
                defaultTileData.GapData = new TileSpace.GapData();
                defaultTileData.GapData.SubDatas = new List<TileSpace.GapData.SubGapData>() { generalGapData1, generalGapData2, generalGapData3, generalGapData4 };

                defaultTileData.SideData = new TileSpace.SideData();
                defaultTileData.SideData.MatIdx = 0;
                defaultTileData.SideData.Height = 0.003f;

                defaultTileData.TileParamsData.Type = defaultInfo.TileType;

                defaultInfo.TileData = defaultTileData;
                #endregion
            }
            TileSpace.MatData defaultMatData = new TileSpace.MatData();
            MatData.MatInfo matInfo = new TileSpace.MatData.MatInfo();
            // A null defaultGuid selects the built-in Guid.
            matInfo.Guid = defaultGuid != null ? defaultGuid : "A58F7261-F482-B76E-50F6-F2A5ACBECC62";
            defaultMatData.MatInfos = new List<TileSpace.MatData.MatInfo>() { matInfo };
            defaultInfo.TileData.MatData = defaultMatData;
            return defaultInfo.Copy();
        }
    }
}
