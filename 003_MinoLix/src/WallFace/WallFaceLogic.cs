/*
 * Builds and edits dimension labels for the selected wall-face area or waistline. WallFaceHoleData
 * turns one opening into a rectangle in wall-face coordinates, where x runs along the wall and y
 * goes downward as negative height. The WallFaceDistanceManager singleton gives each segment of
 * the selected layer a self label. For axis-aligned segments it also adds an "other" label,
 * measured from the segment's midpoint to the nearest parallel obstacle: the wall outline, holes,
 * other areas or other waistlines. When a label's text is edited, the code moves vertices and then
 * calls WallFaceOperation.EndDrag on the next frame. Call Init and SetOperationLayer before
 * ResetDescribe, and call ResetDescribe before BeginEdit, because BeginEdit indexes the labels
 * that ResetDescribe creates.
 */
using MinoLix.Core;
using MinoLix.OM;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MinoLix.GPCWrapper;
using MinoLix.Game;
using MinoLix.UIMgr;
using MinoLix.DescribeMgr;
using MinoLix.Draw2D;
using Direction = MinoLix.FloorTile.Direction;

namespace MinoLix.WallFace
{
    /// <summary>
    /// One opening in a wall: its plan segment, the height its bottom edge starts at, and its
    /// vertical size. Polygon stays null until InitPolygon builds it.
    /// </summary>
    public class WallFaceHoleData
    {
        private Segment2D Seg2D;
        public Polygon Polygon;
        private float Height;
        private float StartHeight;
        public bool IsSkirtingLine = false;

        public WallFaceHoleData(Segment2D seg, float fStartHeight, float height)
        {
            Seg2D = seg;
            Height = height;
            StartHeight = fStartHeight;
        }

        /// <summary>
        /// Runs only while Polygon is null. Both ends of Seg2D are projected onto the base line and
        /// written back into Seg2D. The rectangle's left x is the distance from baseSeg.Start to
        /// the nearer end. For example, base start (0,0) with direction (1,0), segment (2,0)-(3,0),
        /// StartHeight 0.9 and Height 1.2 give the corners (2,-0.9), (2,-2.1), (3,-2.1) and
        /// (3,-0.9).
        /// </summary>
        public void InitPolygon(Segment2D baseSeg)
        {
            if (Polygon == null)
            {
                var p0 = baseSeg.Start;
                Seg2D.Start = CGMath.ProjectPointToLine(p0, baseSeg.Direction(), Seg2D.Start);
                Seg2D.End = CGMath.ProjectPointToLine(p0, baseSeg.Direction(), Seg2D.End);
                var d = Vector2.Distance(p0, Seg2D.Start);
                var d2 = Vector2.Distance(p0, Seg2D.End);
                var offset = d < d2 ? d : d2;
                var ltP = new Vector2(offset, -StartHeight);
                var rtP = new Vector2(ltP.x + Seg2D.GetLength(), -StartHeight);
                var lbP = new Vector2(ltP.x, ltP.y - Height);
                var rbP = new Vector2(rtP.x, rtP.y - Height);
                var points = new Vector2[] { ltP, lbP, rbP, rtP };
                var outerVertex = new VertexList(points);
                Polygon = new Polygon();
                Polygon.AddContour(outerVertex, false);
            }
        }

        /// <summary>
        /// Reads contour 0, so InitPolygon must have run first; before that, Polygon is null.
        /// </summary>
        public List<Vector2> GetOuterPoints()
        {
            var vertexList = Polygon.GetContourNotHole(0);
            return vertexList.ToList();
        }

        /// <summary>
        /// Uses the current Seg2D length, which after InitPolygon is the length projected onto the
        /// base line.
        /// </summary>
        public float GetAcreage()
        {
            return Height * Seg2D.GetLength();
        }
    }

    /// <summary>
    /// Singleton that owns the dimension labels for the layer being edited and applies the edits
    /// typed into them.
    /// </summary>
    public class WallFaceDistanceManager : TSingleton<WallFaceDistanceManager>
    {
        Color32 caliberRule = new Color32(179, 179, 179, 255);
        /// <summary>
        /// Built in the same order as the layer's segment list, so index i here labels segment i.
        /// BeginEdit and BeginEditWaistlineWidthSeg depend on this match.
        /// </summary>
        List<SegmentDescribe> m_lstSelfSegDes = new List<SegmentDescribe>();
        private List<SegmentDescribe> m_lstOtherSegDes = new List<SegmentDescribe>();
        /// <summary>
        /// Converts meters to screen units; it is passed to every label this class creates.
        /// </summary>
        DelMeterToScreen m_delMeterToScreen;

        WallFaceData m_WallFaceData;
        WallFaceArea m_SelectedArea;
        WallFaceWaistLine m_SelectedWaistLine;
        OperationLayer m_SelectedObjLayer;
        /// <summary>
        /// Lazy caches of the wall outline and hole edges. They are filled when first empty and
        /// cleared only by Init.
        /// </summary>
        List<Segment2D> m_WallFaceOuterSegs = new List<Segment2D>();
        List<Segment2D> m_WallFaceHoleSegs = new List<Segment2D>();
        /// <summary>
        /// Obstacle edges for the current selection, rebuilt on each ResetDescribe.
        /// </summary>
        List<Segment2D> m_DetectedSegs = new List<Segment2D>();

        /// <summary>
        /// Neighbour segments and labels for the base-line edit, set by BeginEdit and cleared by
        /// ClearSegDescribes.
        /// </summary>
        Segment m_SelectedSeg;
        Segment m_LastSeg;
        Segment m_NextSeg;
        SegmentDescribe m_LastDes;
        SegmentDescribe m_NextDes;

        /// <summary>
        /// Clears the outline and hole caches because they belong to the previous wall face.
        /// </summary>
        public void Init(WallFaceData wallFaceData, DelMeterToScreen delMeterToScreen)
        {
            m_WallFaceData = wallFaceData;
            m_delMeterToScreen = delMeterToScreen;
            m_WallFaceOuterSegs.Clear();
            m_WallFaceHoleSegs.Clear();
        }

        /// <summary>
        /// Sets only the area and layer; a waistline set earlier stays until ClearSelected.
        /// </summary>
        public void SetOperationLayer(WallFaceArea area, OperationLayer opeLayer)
        {
            m_SelectedArea = area;
            m_SelectedObjLayer = opeLayer;
        }

        public void SetOperationLayer(WallFaceWaistLine waistline, OperationLayer opeLayer)
        {
            m_SelectedWaistLine = waistline;
            m_SelectedObjLayer = opeLayer;
        }

        /// <summary>
        /// Rebuilds every label from scratch. Each segment of the layer gets a self label. For a
        /// waistline, a segment whose length equals the waistline width within 0.001 becomes the
        /// editable width label and gets no distance label. Every other segment gets a distance
        /// label only if GetOtherSegByLine finds an obstacle.
        /// </summary>
        public void ResetDescribe()
        {
            ClearSegDescribes();
            if (m_SelectedObjLayer != null)
            {
                InitDetectedSegs();
                List<Segment> selfLst = m_SelectedObjLayer.GetLayerSegmentList();
                for (int i = 0; i < selfLst.Count; i++)
                {
                    Segment selfLine = selfLst[i];
                    AddSelfDescribe(selfLine);
                    if (m_SelectedWaistLine != null &&  CGMath.IsZeroFloat(selfLine.Length - m_SelectedWaistLine.GetWidth(), 0.001f))
                    {
                        BeginEditWaistlineWidthSeg(selfLine);
                        continue;
                    }
                    Segment otherLine = GetOtherSegByLine(selfLine);
                    if (otherLine != null)
                    {
                        SegmentDescribe otherDes = AddOtherDescribe(otherLine);
                        OnEndEditDelegate(otherDes, otherLine.Length, selfLine);
                    }
                }
            }
        }

        #region Distance editor

        /// <summary>
        /// If an entered value is rejected, the label text is refreshed so it shows the old
        /// distance again.
        /// </summary>
        private void OnEndEditDelegate(SegmentDescribe segDes, float fOtherSegLength, Segment selfline)
        {
            segDes.BeginEdit((string strValue)=> {
                if(!OnSetOtherSegLength(strValue, fOtherSegLength, selfline))
                {
                    segDes.OnRefreshText();
                }
            });
        }

        private bool OnSetOtherSegLength(string strValue, float fOtherSegLength, Segment selfline)
        {
            float fValue = 0;
            if (float.TryParse(((object) strValue).ToString(), out fValue) &&
                fValue < (10.0f * DefaultProperty.UNIT_RATIO) && 
                fValue >= 0.0f)
            {
                fValue /= DefaultProperty.UNIT_RATIO;
                if (CGMath.IsZeroFloat(fValue - fOtherSegLength, 0.001f))
                {
                    return true;
                }

                var delt = -selfline.GetNormal() * (fOtherSegLength - fValue);
                
                // For a waistline, the start vertex of every layer segment is shifted by the same
                // offset; otherwise only the measured line's two vertices move.
                if(m_SelectedWaistLine != null)
                {
                    var arrSeg = m_SelectedObjLayer.GetLayerSegmentList();
                    for(int i = 0; i < arrSeg.Count; i++)
                    {
                        var newStart = arrSeg[i].GetStart().GetVector() + delt;
                        arrSeg[i].GetStart().SetVector(newStart);
                    }
                }
                else
                {
                    var newStart = selfline.GetStart().GetVector() + delt;
                    var newEnd = selfline.GetEnd().GetVector() + delt;
                    selfline.GetStart().SetVector(newStart);
                    selfline.GetEnd().SetVector(newEnd);
                }

                // Returns true straight away; EndDrag runs later through the coroutine.
                SystemManager.Instance().StartCoroutine(OnEndEdit());
                return true;
            }
            return false;
        }

        /// <summary>
        /// The outline and other waistlines are always obstacles. Holes and other areas count only
        /// when an area, not a waistline, is selected.
        /// </summary>
        private void InitDetectedSegs()
        {
            m_DetectedSegs.Clear();
            m_DetectedSegs.AddRange(GetWallFaceOuterSeg2d());
            if (m_SelectedWaistLine == null)
            {
                m_DetectedSegs.AddRange(GetWallFaceHoleSegs2d());
                m_DetectedSegs.AddRange(GetAllOtherAreaSegs2d());
            }
            m_DetectedSegs.AddRange(GetAllOtherWaistlineSegs2d());
        }

        /// <summary>
        /// Works only for lines pointing exactly up, down, left or right; any other line returns
        /// null. The search looks at obstacle edges parallel or opposite to the line whose
        /// extension holds the midpoint's projection inside the edge. An edge at zero distance wins
        /// at once, without the side or crossing checks. Otherwise the nearest edge on the -normal
        /// side that the measurement can reach without crossing the layer's own segments wins. For
        /// example, midpoint (1,0) with normal (0,1) and an edge along y=-1 gives (1,0)-(1,-1).
        /// </summary>
        private Segment GetOtherSegByLine(Segment line)
        {
            Vector2 LineDir = line.GetDir();
            if(GetDir(LineDir) != Direction.None)
            {
                Vector2 lineStart = line.GetStart().GetVector();
                Vector2 lineEnd = line.GetEnd().GetVector();
                bool bFind = false; 
                // Sentinel distance larger than any expected offset.
                float fMinOffset = 9999;
                Vector2 lineMid = (lineStart + lineEnd) * 0.5f;
                Vector2 newEnd = Vector2.zero;
                for (int i = 0; i < m_DetectedSegs.Count; i++)
                {
                    Segment2D seg = m_DetectedSegs[i];
                    Vector2 segDir = seg.Direction();
                    if (CGMath.IsZeroVector2(segDir + LineDir, 0.001f) || CGMath.IsZeroVector2(segDir - LineDir, 0.001f))
                    {
                        Vector2 projectP = CGMath.ProjectPointToLine(seg.Start, seg.Direction(), lineMid);
                        if(CGMath.IsPointOnSegmentByDistance(seg.Start, seg.End, projectP, 0.001f))
                        {
                            var offset = Vector2.Distance(lineMid, projectP);
                            if (CGMath.IsZeroFloat(offset, 0.001f))
                            {
                                newEnd = projectP;
                                bFind = true;
                                break;
                            }
                            if(offset < fMinOffset)
                            {
                                var dir = (projectP - lineMid).normalized;
                                if (CGMath.IsZeroVector2((dir + line.GetNormal()), 0.001f) && !IsSegmentIntersectWithSelf(lineMid, projectP, line))
                                {
                                    fMinOffset = offset;
                                    newEnd = projectP;
                                    bFind = true;
                                }
                            }
                        }
                    }
                }

                if (bFind)
                {
                    return new Segment(new OperationVertex(lineMid, false), new OperationVertex(newEnd, false), 0.12f);
                }

            }
            return null;
        }

        /// <summary>
        /// Tests the candidate measurement against every other segment of the layer; only a
        /// RESULT.IN_SEGMENT hit counts.
        /// </summary>
        private bool IsSegmentIntersectWithSelf(Vector2 vStart, Vector2 vEnd, Segment exceptLine)
        {
            var arrSeg = m_SelectedObjLayer.GetLayerSegmentList();
            for(int i = 0; i < arrSeg.Count; i ++)
            {
                var seg = arrSeg[i];
                if(seg != exceptLine)
                {
                    Vector2 intersectP = Vector2.zero;
                    int result = CGMath.SegmentsIntersection(vStart, vEnd, seg.GetStart().GetVector(),
                        seg.GetEnd().GetVector(), ref intersectP, 0.0f, 0.0001f);
                    if(result == (int)RESULT.IN_SEGMENT)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region Base line editor

        /// <summary>
        /// Stops earlier edits, then opens the two neighbouring labels for editing, with
        /// wrap-around. With 4 segments, index 0 gives last 3 and next 1, and index 3 gives last 2
        /// and next 0. A segment not in the list gives index -1, which picks the last and first
        /// segments.
        /// </summary>
        public void BeginEdit(Segment selectedSeg)
        {
            EndEdit();
            if (selectedSeg != null)
            {
                m_SelectedSeg = selectedSeg;
                var arrSeg = m_SelectedObjLayer.GetLayerSegmentList();
                int index = arrSeg.IndexOf(selectedSeg);
                int lastIndex = (index <= 0 ? (arrSeg.Count - 1) : index - 1);
                int nextIndex = (index >= (arrSeg.Count - 1) ? 0 : index + 1);
                m_LastSeg = arrSeg[lastIndex];
                m_NextSeg = arrSeg[nextIndex];
                m_LastDes = m_lstSelfSegDes[lastIndex];
                m_NextDes = m_lstSelfSegDes[nextIndex];
                m_LastDes.BeginEdit(OnEditLastLine);
                m_NextDes.BeginEdit(OnEditNextLine);
            }
        }

        /// <summary>
        /// Makes the width label editable; the index matches because labels are kept in segment
        /// order.
        /// </summary>
        private void BeginEditWaistlineWidthSeg(Segment seg)
        {
            if(seg != null)
            {
                var arrSeg = m_SelectedObjLayer.GetLayerSegmentList();
                int index = arrSeg.IndexOf(seg);
                m_lstSelfSegDes[index].BeginEdit(OnEditWaistLineWidthLine);
            }
        }

        /// <summary>
        /// Closes editing on self labels only; distance labels keep their callbacks.
        /// </summary>
        private void EndEdit()
        {
            for (int i = 0; i < m_lstSelfSegDes.Count; i++)
            {
                m_lstSelfSegDes[i].EndEdit();
            }
        }

        /// <summary>
        /// The value is converted to model units by dividing by UNIT_RATIO, and minimum height plus
        /// the new width must not exceed the wall height. Start vertices lying below -minHeight are
        /// moved to the new bottom, so the top edge stays put. For example, min height 0.8 and
        /// width 0.1 put the lower vertices at y=-0.9. Any rejection refreshes every self label.
        /// </summary>
        private void OnEditWaistLineWidthLine(string strValue)
        {
            float fValue = 0;
            if (float.TryParse(((object)strValue).ToString(), out fValue) && fValue * DefaultProperty.UNIT_RATIO > 0.01f)
            {
                fValue /= DefaultProperty.UNIT_RATIO;
                float height1 = m_SelectedWaistLine.GetMinHeight();
                float height2 = m_WallFaceData.Height;
                if(height1 + fValue <= height2)
                {
                    var arrSeg = m_SelectedObjLayer.GetLayerSegmentList();
                    for (int i = 0; i < arrSeg.Count; i++)
                    {
                        var startVertex = arrSeg[i].GetStart();
                        var point = startVertex.GetVector();
                        if (point.y < -height1 - 0.001f)
                        {
                            point.y = -(height1 + fValue);
                            startVertex.SetVector(point);
                        }
                    }
                    SystemManager.Instance().StartCoroutine(OnEndEdit());
                    return;
                }
            }
            RefreshSelfSegDesText();
        }

        /// <summary>
        /// Accepts a new length for the previous segment above 0.01 and below its length plus 10,
        /// in model units. The selected segment keeps its direction: its start moves to the new end
        /// of the previous segment, and its end is where its line meets the next segment's line.
        /// For example, last (0,0)-(0,2), selected (0,2)-(3,2), next (3,2)-(3,0) and new length 3
        /// give (0,3) and (3,3).
        /// </summary>
        private void OnEditLastLine(string strValue)
        {
            var start = m_LastSeg.GetStart().GetVector();
            var length = m_LastSeg.Length;
            float fValue = 0;
            if (float.TryParse(((object)strValue).ToString(), out fValue) && 
                fValue < (length + 10.0f) * DefaultProperty.UNIT_RATIO && 
                fValue > (0.01f * DefaultProperty.UNIT_RATIO))
            {
                fValue /= DefaultProperty.UNIT_RATIO;
                if (CGMath.IsZeroFloat(fValue - length, 0.001f))
                {
                    return;
                }
                //修改m_LastSeg的end，得到m_SelectedSeg的start，再得到m_NextSeg的start，调整m_SelectedSeg的end，m_NextSeg的end
                var dir1 = m_LastSeg.GetDir();
                Vector2 selStart = start + dir1 * fValue;
                var end3 = m_NextSeg.GetEnd().GetVector();
                var dir3 = -m_NextSeg.GetDir();
                var dir2 = m_SelectedSeg.GetDir();
                Vector2 intersectP = Vector2.zero;
                // Rejects parallel lines and results that would leave the selected or next segment
                // 0.01 long or less.
                if (CGMath.LineLineIntersection(selStart, dir2, end3, dir3, ref intersectP, 0.0001f) == (int) RESULT.INTERSECT &&
                    Vector2.Distance(selStart, intersectP) > 0.01f && 
                    Vector2.Distance(intersectP, end3) > 0.01f)
                {
                    m_SelectedSeg.GetStart().SetVector(selStart);
                    m_SelectedSeg.GetEnd().SetVector(intersectP);
                    m_LastSeg.GetEnd().SetVector(selStart);
                    m_NextSeg.GetStart().SetVector(intersectP);
                    SystemManager.Instance().StartCoroutine(OnEndEdit());
                    return;
                }
            }
            // Restores the label text when the value is rejected.
            m_LastDes.OnRefreshText();
        }

        /// <summary>
        /// Mirror of OnEditLastLine: the next segment's start moves back from its fixed end by the
        /// new length. The selected segment's start is then where its line meets the previous
        /// segment's line. For example, next (3,2)-(3,0) with length 3 gives selEnd (3,3), and the
        /// previous segment's line x=0 gives (0,3).
        /// </summary>
        private void OnEditNextLine(string strValue)
        {
            var end = m_NextSeg.GetEnd().GetVector();
            var length = m_NextSeg.Length;
            float fValue = 0;
            if (float.TryParse(((object)strValue).ToString(), out fValue) &&
                fValue < (length + 10.0f) * DefaultProperty.UNIT_RATIO &&
                fValue > (0.01f * DefaultProperty.UNIT_RATIO))
            {
                fValue /= DefaultProperty.UNIT_RATIO;
                if (CGMath.IsZeroFloat(fValue - length, 0.001f))
                {
                    return;
                }
                //修改m_NextSeg的start，得到m_SelectedSeg的end，再得到m_LastSeg的end，调整m_SelectedSeg的start，m_LastSeg的end
                var dir3 = -m_NextSeg.GetDir();
                Vector2 selEnd = end + dir3 * fValue;
                var start3 = m_LastSeg.GetStart().GetVector();
                var dir1 = m_LastSeg.GetDir();
                var dir2 = m_SelectedSeg.GetDir();
                Vector2 intersectP = Vector2.zero;
                if (CGMath.LineLineIntersection(selEnd, -dir2, start3, dir1, ref intersectP, 0.0001f) == (int) RESULT.INTERSECT &&
                    Vector2.Distance(intersectP, selEnd) > 0.01f &&
                    Vector2.Distance(start3, intersectP) > 0.01f)
                {
                    m_SelectedSeg.GetStart().SetVector(intersectP);
                    m_SelectedSeg.GetEnd().SetVector(selEnd);
                    m_NextSeg.GetStart().SetVector(selEnd);
                    m_LastSeg.GetEnd().SetVector(intersectP);
                    SystemManager.Instance().StartCoroutine(OnEndEdit());
                    return;
                }
            }
            m_NextDes.OnRefreshText();
        }

        /// <summary>
        /// yield return 0 waits one frame, so EndDrag runs after the label callback has returned.
        /// </summary>
        private IEnumerator OnEndEdit()
        {
            yield return 0;
            TSingleton<WallFaceOperation>.Instance().EndDrag();
        }

        private void RefreshSelfSegDesText()
        {
            for (int i = 0; i < m_lstSelfSegDes.Count; i++)
            {
                m_lstSelfSegDes[i].OnRefreshText();
            }
        }
        #endregion

        #region Init occlusion area
        /// <summary>
        /// Takes the inner-point outlines of all areas except the selected one.
        /// </summary>
        private List<Segment2D> GetAllOtherAreaSegs2d()
        {
            var segLst = new List<Segment2D>();
            var areaLst = m_WallFaceData.AreaGroup.GetWallFaceAreas(false);
            for (int i = 0; i < areaLst.Count; i++)
            {
                var area = areaLst[i];
                if (area != m_SelectedArea)
                {
                    segLst.AddRange(GetAreaSegment2d(area));
                }
            }
            return segLst;
        }

        private List<Segment2D> GetAllOtherWaistlineSegs2d()
        {
            var segLst = new List<Segment2D>();
            var waistlines = m_WallFaceData.AreaGroup.GetWaistLines(false);
            for (int i = 0; i < waistlines.Count; i++)
            {
                var waistline = waistlines[i];
                if(waistline != m_SelectedWaistLine)
                {
                    segLst.AddRange(GetWaistlineSegment2d(waistline));
                }
            }
            return segLst;
        }

        /// <summary>
        /// Appends the first point again to close the loop, so n points give n edges.
        /// </summary>
        private List<Segment2D> GetAreaSegment2d(WallFaceArea area)
        {
            var segLst = new List<Segment2D>();
            var vertexLst = area.GetInnerPoints();
            vertexLst.Add(vertexLst[0]);
            for (int i = 0; i < vertexLst.Count - 1; i++)
            {
                segLst.Add(new Segment2D(vertexLst[i], vertexLst[i + 1]));
            }
            return segLst;
        }

        private List<Segment2D> GetWaistlineSegment2d(WallFaceWaistLine waistline)
        {
            var segLst = new List<Segment2D>();
            var vertexLst = waistline.GetOuterPoints();
            vertexLst.Add(vertexLst[0]);
            for (int i = 0; i < vertexLst.Count - 1; i++)
            {
                segLst.Add(new Segment2D(vertexLst[i], vertexLst[i + 1]));
            }
            return segLst;
        }

        /// <summary>
        /// Starts with the edge from the last vertex to the first, so n vertices give n edges.
        /// Computed once per Init.
        /// </summary>
        private List<Segment2D> GetWallFaceOuterSeg2d()
        {
            if (m_WallFaceOuterSegs.Count <= 0)
            {
                var vertices = m_WallFaceData.GetOuterPoints();
                Vector2 lastP = vertices[vertices.Count - 1];
                for (int i = 0; i < vertices.Count; i++)
                {
                    Vector2 p = vertices[i];
                    Segment2D seg2D = new Segment2D(lastP, p);
                    m_WallFaceOuterSegs.Add(seg2D);
                    lastP = p;
                }
            }
            return m_WallFaceOuterSegs;
        }

        /// <summary>
        /// Skirting lines are skipped. Each hole's GetOuterPoints needs its polygon to have been
        /// built by InitPolygon.
        /// </summary>
        private List<Segment2D> GetWallFaceHoleSegs2d()
        {
            if (m_WallFaceHoleSegs.Count <= 0)
            {
                var holeDatas = m_WallFaceData.HoleDatas;
                for (int i = 0; i < holeDatas.Count; i++)
                {
                    var data = holeDatas[i];
                    if(data.IsSkirtingLine)
                    {
                        continue;
                    }
                    var vertices = data.GetOuterPoints();
                    Vector2 lastP = vertices[vertices.Count - 1];
                    for (int j = 0; j < vertices.Count; j++)
                    {
                        Vector2 p = vertices[j];
                        Segment2D seg2D = new Segment2D(lastP, p);
                        m_WallFaceHoleSegs.Add(seg2D);
                        lastP = p;
                    }
                }
            }
            return m_WallFaceHoleSegs;
        }
        #endregion

        /// <summary>
        /// Self labels must be added in segment order to keep indexes matching the layer.
        /// </summary>
        private void AddSelfDescribe(Segment seg)
        {
            SegmentDescribe des = new SegmentDescribe(GetSelectedObj(), seg, caliberRule, 
                0.1f, m_delMeterToScreen);
            m_lstSelfSegDes.Add(des);
        }

        /// <summary>
        /// Distance labels hide one side and draw at once; they are kept apart from self labels so
        /// they can be shown or hidden separately.
        /// </summary>
        private SegmentDescribe AddOtherDescribe(Segment seg)
        {
            SegmentDescribe des = new SegmentDescribe(GetSelectedObj(), seg, caliberRule, 0.0f, m_delMeterToScreen);
            des.HideSide();
            des.OnRefresh();
            m_lstOtherSegDes.Add(des);
            return des;
        }

        /// <summary>
        /// Prefers the area when both are set; returns null when neither is.
        /// </summary>
        private LogicObject GetSelectedObj()
        {
            if(m_SelectedArea != null)
            {
                return m_SelectedArea;
            }

            return m_SelectedWaistLine;
        }

        #region export
        /// <summary>
        /// Flattens every self label's coloured segments into one list for drawing.
        /// </summary>
        public List<ColorSegment2D> GetSelfColSeg2DList()
        {
            List<ColorSegment2D> colorSegments = new List<ColorSegment2D>();
            for (int i = 0; i < m_lstSelfSegDes.Count; i++)
            {
                colorSegments.AddRange(m_lstSelfSegDes[i].GetColorSegment2D());
            }
            return colorSegments;
        }

        /// <summary>
        /// The same for distance labels.
        /// </summary>
        public List<ColorSegment2D> GetOtherColSeg2DList()
        {
            List<ColorSegment2D> colorSegments = new List<ColorSegment2D>();
            for (int i = 0; i < m_lstOtherSegDes.Count; i++)
            {
                colorSegments.AddRange(m_lstOtherSegDes[i].GetColorSegment2D());
            }
            return colorSegments;
        }
        #endregion

        #region helper

        /// <summary>
        /// Destroys all labels and clears the edit state, but keeps the selection and the outline
        /// and hole caches.
        /// </summary>
        public void ClearSegDescribes()
        {
            for (int i = 0; i < m_lstSelfSegDes.Count; i++)
            {
                m_lstSelfSegDes[i].OnDestroy();
            }

            for (int i = 0; i < m_lstOtherSegDes.Count; i++)
            {
                m_lstOtherSegDes[i].OnDestroy();
            }
            m_DetectedSegs.Clear();
            m_lstSelfSegDes.Clear();
            m_lstOtherSegDes.Clear();
            m_SelectedSeg = null;
            m_LastSeg = null;
            m_NextSeg = null;
            m_LastDes = null;
            m_NextDes = null;
        }

        /// <summary>
        /// Resets all three selection fields at once, since each SetOperationLayer overload sets
        /// only its own field.
        /// </summary>
        public void ClearSelected()
        {
            m_SelectedArea = null;
            m_SelectedObjLayer = null;
            m_SelectedWaistLine = null;
        }

        /// <summary>
        /// Show and hide act on each label list separately.
        /// </summary>
        public void OnShowSelfSeg()
        {
            for (int i = 0; i < m_lstSelfSegDes.Count; i++)
            {
                m_lstSelfSegDes[i].OnShow();
            }
        }

        public void OnShowOtherSeg()
        {
            for (int i = 0; i < m_lstOtherSegDes.Count; i++)
            {
                m_lstOtherSegDes[i].OnShow();
            }
        }

        public void OnHideSelfSeg()
        {
            for (int i = 0; i < m_lstSelfSegDes.Count; i++)
            {
                m_lstSelfSegDes[i].OnHide();
            }
        }

        public void OnHideOtherSeg()
        {
            for (int i = 0; i < m_lstOtherSegDes.Count; i++)
            {
                m_lstOtherSegDes[i].OnHide();
            }
        }

        /// <summary>
        /// Matches only unit axis vectors within 0.001, so a diagonal such as (0.7071,0.7071) or a
        /// non-unit vector gives None.
        /// </summary>
        Direction GetDir(Vector2 vDir)
        {
            Direction dir = Direction.None;
            if (CGMath.IsZeroVector2(vDir - Vector2.up, 0.001f))
            {
                dir = Direction.Up;
            }
            else if (CGMath.IsZeroVector2(vDir - Vector2.down, 0.001f))
            {
                dir = Direction.Down;
            }
            else if (CGMath.IsZeroVector2(vDir - Vector2.left, 0.001f))
            {
                dir = Direction.Left;
            }
            else if (CGMath.IsZeroVector2(vDir - Vector2.right, 0.001f))
            {
                dir = Direction.Right;
            }
            return dir;
        }
        #endregion

    }
}
