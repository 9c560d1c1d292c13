/*
 * Builds dimension labels for a tile area in a room and turns typed lengths into new tile
 * geometry. Init sets the room and the meter-to-screen delegate and marks the cached room outline
 * stale. ShowDescribe reads the current AreaOperation layer's segments and gives each one a "self"
 * length label. For each axis-aligned segment it finds the nearest parallel edge of another
 * sub-tile and, unless the tile sits inside another tile, the nearest opposite-facing room edge;
 * each gets an editable distance label that moves the whole segment. BeginEdit makes a selected
 * segment's two neighbour labels editable; they slide that segment along its neighbours. Accepted
 * edits rebuild the tile from the layer's vertices through RecreateTile, which sets NewTile and
 * HasRecreate.
 */
using MinoLix.Core;
using MinoLix.DescribeMgr;
using MinoLix.Draw2D;
using MinoLix.Game;
using MinoLix.Game.AreaOpe;
using MinoLix.Game.HouseManager;
using MinoLix.OM;
using MinoLix.Tool;
using MinoLix.GPCWrapper;
using MinoLix.UIMgr;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MinoLix.FloorTile
{
    public class TileDistanceManager : TSingleton<TileDistanceManager>
    {
        /// <summary>
        /// Passed to every SegmentDescribe created here.
        /// </summary>
        private DelMeterToScreen m_delMeterToScreen = null;

        private Room m_CurrentRoom = null;
        private TileArea m_SelectedTile = null;
        /// <summary>
        /// True when the selected tile lies inside another sub-tile; room-boundary distances are
        /// then skipped.
        /// </summary>
        private bool m_bSurrounded = false;
        /// <summary>
        /// Label colour shared by all SegmentDescribe instances created here.
        /// </summary>
        private Color32 caliberRule = new Color32(179, 179, 179, 255);
        /// <summary>
        /// Segment chosen in BeginEdit; the neighbour callbacks move its two endpoints.
        /// </summary>
        private Segment m_SelectedSeg = null;
        /// <summary>
        /// Filled in the same order as the layer segment list, so index i labels segment i;
        /// BeginEdit relies on this.
        /// </summary>
        private List<SegmentDescribe> m_lstSelfSegDes = new List<SegmentDescribe>();
        private List<SegmentDescribe> m_lstOtherSegDes = new List<SegmentDescribe>();
        /// <summary>
        /// Rebuilt for each layer segment; holds at most two helper segments, one from another tile
        /// and one from the room outline.
        /// </summary>
        private List<Segment> m_lstOtherSegs = new List<Segment>();
        /// <summary>
        /// Neighbours of m_SelectedSeg in the layer list, with wrap-around; their labels are below.
        /// </summary>
        private Segment m_LastSeg = null;
        private Segment m_NextSeg = null;
        private SegmentDescribe m_LastDes = null;
        private SegmentDescribe m_NextDes = null;

        /// <summary>
        /// Cached room outline as closed edge loops; hole contours are stored reversed.
        /// </summary>
        private List<Segment> m_RoomOuterSegs = new List<Segment>();
        private List<Segment> m_RoomHoleSegs = new List<Segment>();
        /// <summary>
        /// Set by Init so the next SetRoomSegs rebuilds the cache for the new room.
        /// </summary>
        private bool m_bChangeRoom = false;

        /// <summary>
        /// Set true by RecreateTile; never reset in this class.
        /// </summary>
        public bool HasRecreate { get; set; }

        public TileArea NewTile { get; set; }

        public TileDistanceManager()
        {

        }

        public void Init(Room room, DelMeterToScreen delMeterToScreen)
        {
            m_CurrentRoom = room;
            m_delMeterToScreen = delMeterToScreen;
            m_bChangeRoom = true;
        }

        public void SetRoomSegs()
        {
            // The cache is rebuilt when it is empty or after Init changed the room; otherwise the
            // existing segments are reused.
            if (m_RoomOuterSegs.Count <= 0 || m_bChangeRoom)
            {
                m_RoomOuterSegs.Clear();
                m_RoomHoleSegs.Clear();

                Polygon polygon = m_CurrentRoom.FloorPolygon;
                for (int i = 0; i < polygon.NofContours; i++)
                {
                    bool bIsHole = polygon.ContourIsHole[i];
                    List<Vector2> lstPoints = polygon.GetContour(i).ToList();
                    if (bIsHole == true)
                    {
                        // Holes are reversed so their edges run opposite to the order GetContour
                        // returns.
                        lstPoints.Reverse();
                    }

                    // Starting from the last point includes the closing edge: points A, B, C give
                    // C→A, A→B, B→C.
                    Vector2 vTempStart = lstPoints[lstPoints.Count - 1];
                    foreach (Vector2 vTempEnd in lstPoints)
                    {
                        Segment seg = new Segment(new OperationVertex(vTempStart, false), new OperationVertex(vTempEnd, false), 0.12f);
                        if (bIsHole == true)
                        {
                            m_RoomHoleSegs.Add(seg);
                        }
                        else
                        {
                            m_RoomOuterSegs.Add(seg);
                        }
                        
                        vTempStart = vTempEnd;
                    }
                }

                m_bChangeRoom = false;
            }
        }

        public void ShowDescribe(TileArea tile)
        {
            // Clear destroys the old labels and nulls m_SelectedTile, so a null tile or room
            // leaves nothing shown.
            Clear();

            if (m_CurrentRoom != null && tile != null)
            {
                m_SelectedTile = tile;
                m_bSurrounded = IsSurroundedByTile();

                List<Segment> lstSegments = TSingleton<AreaOperation>.Instance().CurrentLayer.GetLayerSegmentList();
                for (int i = 0; i < lstSegments.Count; i++)
                {
                    Segment line = lstSegments[i];
                    
                    // The self label is added before any "other" labels so the self list stays
                    // index-aligned with lstSegments.
                    SetSelfDescribe(line);
                    SetOtherSegList(line);
                    
                    for (int j = 0; j < m_lstOtherSegs.Count; j++)
                    {
                        Segment seg = m_lstOtherSegs[j];
                        SegmentDescribe segDes = SetOtherDescribe(seg);

                        // line and seg are declared inside the loops, so each callback keeps its
                        // own pair.
                        segDes.BeginEdit((string strValue) =>
                        {
                            float fLength = 0.0f;
                            // Input is in UNIT_RATIO-scaled units; after dividing by UNIT_RATIO it
                            // must be at least 0 and below 10.
                            if (float.TryParse(strValue.ToString(), out fLength) == true && fLength < 10.0f * DefaultProperty.UNIT_RATIO && fLength >= 0.0f)
                            {
                                fLength /= DefaultProperty.UNIT_RATIO;

                                float fOldLength = seg.Length;
                                // A value within 0.001 of the current distance returns without a
                                // refresh or message.
                                if (CGMath.IsZeroFloat(fLength - fOldLength, 0.001f) == true)
                                {
                                    return;
                                }

                                // TempDir is the edge normal, and the helper runs from the tile
                                // edge toward the other edge, against that normal. Example: old
                                // 2.0, new 1.5 gives an offset of 0.5 against the normal, moving
                                // the edge 0.5 closer.
                                Vector2 vOffset = -seg.TempDir * (fOldLength - fLength);
                                Vector2 vOldStart = line.GetStart().GetVector();
                                Vector2 vOldEnd = line.GetEnd().GetVector();

                                Vector2 vNewStart = vOldStart + vOffset;
                                Vector2 vNewEnd = vOldEnd + vOffset;

                                // && binds tighter than ||, so growing the distance needs both
                                // moved endpoints inside the room, while shrinking is accepted
                                // without that check.
                                if (fLength > fOldLength && m_CurrentRoom.IsPointInRoom(vNewStart) == true && m_CurrentRoom.IsPointInRoom(vNewEnd) == true || fLength < fOldLength)
                                {
                                    line.GetStart().SetVector(vNewStart);
                                    line.GetEnd().SetVector(vNewEnd);

                                    RecreateTile();
                                    return;
                                }
                            }

                            // Rejected or unparsable input restores the label text and logs a
                            // message.
                            segDes.OnRefreshText();
                            TSingleton<UIHelper>.Instance().LogMessage("该长度将会导致错误，请重新设置！", HUD.MessageColor.Black);
                        });
                    }
                }
            }
        }

        private void SetSelfDescribe(Segment seg)
        {
            SegmentDescribe segDes = new SegmentDescribe(m_SelectedTile, seg, caliberRule, 0.15f, m_delMeterToScreen);
            m_lstSelfSegDes.Add(segDes);
        }

        private SegmentDescribe SetOtherDescribe(Segment seg)
        {
            SegmentDescribe segDes = new SegmentDescribe(m_SelectedTile, seg, caliberRule, 0.0f, m_delMeterToScreen);
            // Distance labels are hidden on one side and refreshed right away, unlike self labels.
            segDes.HideSide();
            segDes.OnRefresh();
            m_lstOtherSegDes.Add(segDes);

            return segDes;
        }

        public void BeginEdit(Segment selectedSeg)
        {
            // Editing on all self labels is ended first, so only the neighbours of the newest
            // selection stay editable.
            EndEdit();

            if (selectedSeg != null && m_SelectedTile != null)
            {
                // The room's main tile never gets editable neighbour labels.
                if (m_CurrentRoom.MainTile == m_SelectedTile)
                {
                    return;
                }

                m_SelectedSeg = selectedSeg;

                List<Segment> lstSegments = TSingleton<AreaOperation>.Instance().CurrentLayer.GetLayerSegmentList();
                // Indices wrap: with 4 segments, nCur 0 gives last 3 and next 1, and nCur 3 gives
                // last 2 and next 0. A missing segment (-1) is handled like 0.
                int nCur = lstSegments.IndexOf(selectedSeg);
                int nLast = nCur <= 0 ? lstSegments.Count - 1 : nCur - 1;
                int nNext = nCur >= lstSegments.Count - 1 ? 0 : nCur + 1;
                m_LastSeg = lstSegments[nLast];
                m_NextSeg = lstSegments[nNext];

                // m_lstSelfSegDes must have been built by ShowDescribe from this same list, or
                // these indices point at the wrong labels.
                m_LastDes = m_lstSelfSegDes[nLast];
                m_NextDes = m_lstSelfSegDes[nNext];

                m_LastDes.BeginEdit(OnEditLastLine);
                m_NextDes.BeginEdit(OnEditNextLine);
            }
        }

        public void EndEdit()
        {
            for (int i = 0; i < m_lstSelfSegDes.Count; i++)
            {
                m_lstSelfSegDes[i].EndEdit();
            }
        }

        private void SetOtherSegList(Segment line)
        {
            m_lstOtherSegs.Clear();

            // The main tile gets no distance labels.
            if (m_CurrentRoom.MainTile == m_SelectedTile)
            {
                return;
            }

            Vector2 vDir = line.GetDir();
            Direction dir = GetDir(vDir);

            // Only edges pointing exactly up, down, left or right, within 0.001, get distance
            // helpers.
            if (dir != Direction.None)
            {
                SetOtherTileSegDes(line, dir);

                if (m_bSurrounded == false)
                {
                    SetRoomSegDes(line, dir);
                }
            }
        }

        /// <summary>
        /// 选中的瓦块是否被另外瓦块包裹
        /// </summary>
        private bool IsSurroundedByTile()
        {
            // Only contour 0 of each OuterPoly is compared.
            List<Vector2> lstVertsInSelectedTile = m_SelectedTile.OuterPoly.GetContour(0).ToList();
            List<TileArea> lstSubTiles = m_CurrentRoom.GetSubTiles();
            for (int i = 0; i < lstSubTiles.Count; i++)
            {
                TileArea tileArea = lstSubTiles[i];
                if (tileArea != m_SelectedTile)
                {
                    List<Vector2> lstVertsInCurTile = tileArea.OuterPoly.GetContour(0).ToList();
                    if (CGMath.IsPolygonInPolygonByScanline(lstVertsInSelectedTile, lstVertsInCurTile) == true)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void SetOtherTileSegDes(Segment line, Direction dir)
        {
            Vector2 vStart = line.GetStart().GetVector();
            Vector2 vEnd = line.GetEnd().GetVector();
            Vector2 vDir = line.GetDir();

            // The tile's own edge, passed as an ignore line when checking for crossings.
            Segment2D segLine = new Segment2D(vStart, vEnd);

            // Other edges count only if they lie at or beyond this edge against its normal; see
            // IsPointInPointDir.
            Direction dirNormal = GetDir(line.GetNormal());
            bool bIsHit = false;

            // Sentinel: a candidate must be nearer than 9999 to be chosen.
            float fMinDistance = 9999f;
            Vector2 vClosestStart = Vector2.zero;
            Vector2 vClosestEnd = Vector2.zero;

            List<Vector2> lstVertsInSelectedTile = m_SelectedTile.OuterPoly.GetContour(0).ToList();
            List<TileArea> lstSubTiles = m_CurrentRoom.GetSubTiles();
            for (int i = 0; i < lstSubTiles.Count; i++)
            {
                TileArea tileArea = lstSubTiles[i];
                if (tileArea != m_SelectedTile)
                {
                    // Tiles lying inside the selected tile are skipped.
                    if (CGMath.IsPolygonInPolygonByScanline(tileArea.OuterPoly.GetContour(0).ToList(), lstVertsInSelectedTile))
                    {
                        continue;
                    }

                    List<Segment2D> lstSegments = tileArea.GetOuterLines();
                    for (int j = 0; j < lstSegments.Count; j++)
                    {
                        Segment2D segOther = lstSegments[j];
                        Vector2 vStartOther = segOther.Start;
                        Vector2 vEndOther = segOther.End;

                        Vector2 vDirOther = segOther.Direction();
                        // Parallel and antiparallel edges are both accepted.
                        if (CGMath.IsZeroVector2(vDirOther + vDir, 0.001f) || CGMath.IsZeroVector2(vDirOther - vDir, 0.001f))
                        {
                            if (IsPointInPointDir(vStartOther, vStart, dirNormal) == true)
                            {
                                float fCenter = 0f;
                                if (dir == Direction.Up || dir == Direction.Down)
                                {
                                    // For a vertical edge, the spans along y must overlap.
                                    // Example: edge x=2, y 0..4, and other edge x=5, y 1..6,
                                    // overlap at 1..4; center 2.5 and distance 3 give a helper
                                    // from (2,2.5) to (5,2.5).
                                    if (TestIntersection(vStart.y, vEnd.y, vStartOther.y, vEndOther.y, out fCenter) == true)
                                    {
                                        float fCurDistance = Math.Abs(vStartOther.x - vStart.x);
                                        if (fCurDistance < fMinDistance)
                                        {
                                            Vector2 vNewPoint1 = new Vector2(vStart.x, fCenter);
                                            Vector2 vNewPoint2 = new Vector2(vStartOther.x, fCenter);
                                            // A candidate is dropped if its connecting line
                                            // crosses another tile edge or a room hole; the two
                                            // edges being measured are ignored.
                                            if (IsSegBreakedByOtherSegment(vNewPoint1, vNewPoint2, segLine, segOther) == false)
                                            {
                                                fMinDistance = fCurDistance;
                                                vClosestStart = vNewPoint1;
                                                vClosestEnd = vNewPoint2;
                                                bIsHit = true;
                                            }
                                        }
                                    }
                                }
                                else if (dir == Direction.Left || dir == Direction.Right)
                                {
                                    if (TestIntersection(vStart.x, vEnd.x, vStartOther.x, vEndOther.x, out fCenter) == true)
                                    {
                                        float fCurDistance = Math.Abs(vStartOther.y - vStart.y);
                                        if (fCurDistance < fMinDistance)
                                        {
                                            Vector2 vNewPoint1 = new Vector2(fCenter, vStart.y);
                                            Vector2 vNewPoint2 = new Vector2(fCenter, vStartOther.y);
                                            if (IsSegBreakedByOtherSegment(vNewPoint1, vNewPoint2, segLine, segOther) == false)
                                            {
                                                fMinDistance = fCurDistance;
                                                vClosestStart = vNewPoint1;
                                                vClosestEnd = vNewPoint2;
                                                bIsHit = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (bIsHit == true)
            {
                Segment segmentNew = new Segment(new OperationVertex(vClosestStart, false), new OperationVertex(vClosestEnd, false), 0.12f);
                // The normal is kept on the helper so the edit callback in ShowDescribe knows
                // which way to move the edge.
                segmentNew.TempDir = line.GetNormal();
                m_lstOtherSegs.Add(segmentNew);
            }
        }

        private void SetRoomSegDes(Segment line, Direction dir)
        {
            // Makes sure the room outline cache exists before it is searched.
            SetRoomSegs();

            Vector2 vStart = line.GetStart().GetVector();
            Vector2 vEnd = line.GetEnd().GetVector();
            Vector2 vDir = line.GetDir();

            Segment2D segLine = new Segment2D(vStart, vEnd);

            bool bIsHit = false;

            float fMinDistance = 9999f;
            Vector2 vClosestStart = Vector2.zero;
            Vector2 vClosestEnd = Vector2.zero;

            List<Segment> lstSegments = m_RoomOuterSegs;
            lstSegments.AddRange(m_RoomHoleSegs);
            for (int i = 0; i < lstSegments.Count; i++)
            {
                Segment line2 = lstSegments[i];
                Vector2 vStart2 = line2.GetStart().GetVector();
                Vector2 vEnd2 = line2.GetEnd().GetVector();
                // Only room edges antiparallel to the tile edge (direction sum near zero) are
                // considered; there is no side test as for tiles.
                if (CGMath.IsZeroVector2(line2.GetDir() + vDir, 0.001f) == false)
                {
                    continue;
                }

                if (dir == Direction.Up || dir == Direction.Down)
                {
                    // The distance is measured at the tile edge's midpoint, and the room edge must
                    // strictly straddle it; an edge ending exactly there is skipped.
                    float fCenterHeight = (vStart.y + vEnd.y) / 2;
                    if (!(vStart2.y < fCenterHeight && vEnd2.y > fCenterHeight || vEnd2.y < fCenterHeight && vStart2.y > fCenterHeight))
                    {
                        continue;
                    }

                    float fCurDistance = Mathf.Abs(vStart2.x - vStart.x);
                    if (fCurDistance < fMinDistance)
                    {
                        Vector2 vNewPoint1 = new Vector2(vStart.x, fCenterHeight);
                        Vector2 vNewPoint2 = new Vector2(vStart2.x, fCenterHeight);
                        // Only the tile's own edge is ignored here, so any other tile edge in
                        // between blocks the room distance.
                        if (IsSegBreakedByOtherSegment(vNewPoint1, vNewPoint2, segLine) == false)
                        {
                            fMinDistance = fCurDistance;
                            vClosestStart = vNewPoint1;
                            vClosestEnd = vNewPoint2;
                            bIsHit = true;
                        }
                    }
                }
                else if (dir == Direction.Left || dir == Direction.Right)
                {
                    float fCenterWidth = (vStart.x + vEnd.x) / 2;
                    if (!(vStart2.x < fCenterWidth && vEnd2.x > fCenterWidth || vEnd2.x < fCenterWidth && vStart2.x > fCenterWidth))
                    {
                        continue;
                    }

                    float fCurDistance = Mathf.Abs(vStart2.y - vStart.y);
                    if (fCurDistance < fMinDistance)
                    {
                        Vector2 vNewPoint1 = new Vector2(fCenterWidth, vStart.y);
                        Vector2 vNewPoint2 = new Vector2(fCenterWidth, vStart2.y);
                        if (IsSegBreakedByOtherSegment(vNewPoint1, vNewPoint2, segLine) == false)
                        {
                            fMinDistance = fCurDistance;
                            vClosestStart = vNewPoint1;
                            vClosestEnd = vNewPoint2;
                            bIsHit = true;
                        }
                    }
                }
            }

            if (bIsHit == true)
            {
                Segment segmentNew = new Segment(new OperationVertex(vClosestStart, false), new OperationVertex(vClosestEnd, false), 0.12f);
                segmentNew.TempDir = line.GetNormal();
                m_lstOtherSegs.Add(segmentNew);
            }
        }

        /// <summary>
        /// Keeps the previous segment's start fixed and gives it the typed length. The selected
        /// segment keeps its direction through the new end and is cut against the next segment's
        /// line. Example: last (0,0)→(0,2), selected (0,2)→(3,2), next (3,2)→(3,0); length 3 gives
        /// end (0,3), intersection (3,3), and selected (0,3)→(3,3).
        /// </summary>
        private void OnEditLastLine(string strValue)
        {
            Vector2 vStart = m_LastSeg.GetStart().GetVector();
            float fOldLength = m_LastSeg.Length;

            float fLength = 0.0f;
            // After scaling, the new length must be above 0.1 and below the old length plus 10.
            if (float.TryParse(strValue.ToString(), out fLength) == true && fLength < (fOldLength + 10.0f) * DefaultProperty.UNIT_RATIO && fLength > 0.1f * DefaultProperty.UNIT_RATIO)
            {
                fLength /= DefaultProperty.UNIT_RATIO;

                if (CGMath.IsZeroFloat(fLength - fOldLength, 0.001f) == true)
                {
                    return;
                }

                Vector2 vDirLast = m_LastSeg.GetDir();

                Vector2 vEnd = vStart + vDirLast * fLength;
                if (m_CurrentRoom.IsPointInRoom(vEnd) == true)
                {
                    Vector2 vStartLast = m_NextSeg.GetEnd().GetVector();
                    Vector2 vDirN = -m_NextSeg.GetDir();

                    Vector2 vDirSelf = m_SelectedSeg.GetDir();

                    Vector2 intersection = new Vector2();
                    // A return of 0 is taken as "lines intersect"; parallel or other results fall
                    // through to the error message.
                    if (CGMath.LineLineIntersection(vEnd, vDirSelf, vStartLast, vDirN, ref intersection) == 0)
                    {
                        // The intersection must be in the room, and both shortened pieces must
                        // stay longer than 0.1.
                        if (m_CurrentRoom.IsPointInRoom(intersection) == true && Vector2.Distance(vEnd,intersection) > 0.1f && Vector2.Distance(intersection ,vStartLast) > 0.1f)
                        {
                            // All four shared corners are moved so the three segments stay joined.
                            m_SelectedSeg.GetStart().SetVector(vEnd);
                            m_SelectedSeg.GetEnd().SetVector(intersection);

                            m_LastSeg.GetEnd().SetVector(vEnd);
                            m_NextSeg.GetStart().SetVector(intersection);

                            RecreateTile();
                            return;
                        }
                    }
                }
            }

            m_LastDes.OnRefreshText();
            TSingleton<UIHelper>.Instance().LogMessage("该长度将会导致错误，请重新设置！", HUD.MessageColor.Black);
        }

        /// <summary>
        /// Mirror of OnEditLastLine: the next segment's end stays fixed and its start moves back
        /// along it by the typed length. The selected line through that point, run backwards, is
        /// cut against the previous segment's line through its start.
        /// </summary>
        private void OnEditNextLine(string strValue)
        {
            Vector2 vEnd = m_NextSeg.GetEnd().GetVector();
            float fOldLength = m_NextSeg.Length;

            float fLength = 0.0f;
            if (float.TryParse(strValue.ToString(), out fLength) == true && fLength < (fOldLength + 10.0f) * DefaultProperty.UNIT_RATIO && fLength > 0.1f * DefaultProperty.UNIT_RATIO)
            {
                fLength /= DefaultProperty.UNIT_RATIO;

                if (CGMath.IsZeroFloat(fLength - fOldLength, 0.001f) == true)
                {
                    return;
                }

                Vector2 vDirN = -m_NextSeg.GetDir();

                Vector2 vStart = vEnd + vDirN * fLength;
                if (m_CurrentRoom.IsPointInRoom(vStart) == true)
                {
                    Vector2 vEndSelf = m_LastSeg.GetStart().GetVector();
                    Vector2 vDirLast = m_LastSeg.GetDir();

                    Vector2 vDirSelf = m_SelectedSeg.GetDir();

                    Vector2 intersection = new Vector2();
                    if (CGMath.LineLineIntersection(vStart, -vDirSelf, vEndSelf, vDirLast, ref intersection) == 0)
                    {
                        if (m_CurrentRoom.IsPointInRoom(intersection) == true && Vector2.Distance(intersection, vStart) > 0.1f && Vector2.Distance(vEndSelf, intersection) > 0.1f)
                        {
                            m_SelectedSeg.GetStart().SetVector(intersection);
                            m_SelectedSeg.GetEnd().SetVector(vStart);

                            m_NextSeg.GetStart().SetVector(vStart);
                            m_LastSeg.GetEnd().SetVector(intersection);

                            RecreateTile();
                            return;
                        }
                    }
                }
            }

            m_NextDes.OnRefreshText();
            TSingleton<UIHelper>.Instance().LogMessage("该长度将会导致错误，请重新设置！", HUD.MessageColor.Black);
        }

        private void RecreateTile()
        {
            // The tile outline is rebuilt from the layer's vertices in list order, as one non-hole
            // contour.
            List<OperationVertex> lstVertex = TSingleton<AreaOperation>.Instance().CurrentLayer.GetLayerVertexList();
            List<Vector2> lstVert = new List<Vector2>();
            for (int i = 0; i < lstVertex.Count; i++)
            {
                lstVert.Add(lstVertex[i].GetVector());
            }
            VertexList list = new VertexList(lstVert.ToArray());
            Polygon polygon = new Polygon();
            polygon.AddContour(list, false);

            m_SelectedTile.OuterPoly = polygon;
            // The room returns the rebuilt tile; callers read it through NewTile once HasRecreate
            // is true.
            NewTile = m_CurrentRoom.RecreateTile(m_SelectedTile);
            HasRecreate = true;
            TSingleton<AreaOperation>.Instance().TempSave();
        }

        public void Clear()
        {
            // Labels are destroyed before the lists are cleared; the room, room cache and
            // neighbour fields are left as they are.
            for (int i = 0; i < m_lstSelfSegDes.Count; i++)
            {
                m_lstSelfSegDes[i].OnDestroy();
            }

            for (int i = 0; i < m_lstOtherSegDes.Count; i++)
            {
                m_lstOtherSegDes[i].OnDestroy();
            }

            m_lstSelfSegDes.Clear();
            m_lstOtherSegDes.Clear();

            m_SelectedTile = null;
            m_SelectedSeg = null;
        }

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

        public Segment GetSelectedSeg()
        {
            return m_SelectedSeg;
        }

        public List<ColorSegment2D> GetSelfColSeg2DList()
        {
            // A new list is built on every call, concatenating each label's drawing segments in
            // label order.
            List<ColorSegment2D> lstColSegments = new List<ColorSegment2D>();
            for (int i = 0; i < m_lstSelfSegDes.Count; i++)
            {
                lstColSegments.AddRange(m_lstSelfSegDes[i].GetColorSegment2D());
            }
            return lstColSegments;
        }

        public List<ColorSegment2D> GetOtherColSeg2DList()
        {
            List<ColorSegment2D> lstColSegments = new List<ColorSegment2D>();
            for (int i = 0; i < m_lstOtherSegDes.Count; i++)
            {
                lstColSegments.AddRange(m_lstOtherSegDes[i].GetColorSegment2D());
            }
            return lstColSegments;
        }

        /// <summary>
        /// Returns whether two 1D intervals overlap with positive length, and the midpoint of that
        /// overlap. Example: [0,4] and [1,6] give 2.5; [0,2] and [2,5] only touch and return false
        /// with vCenter 0.
        /// </summary>
        private bool TestIntersection(float a1, float a2, float b1, float b2, out float vCenter)
        {
            vCenter = 0f;

            float fMinA = a1 < a2 ? a1 : a2;
            float fMinB = b1 < b2 ? b1 : b2;

            float fMaxA = a1 > a2 ? a1 : a2;
            float fMaxB = b1 > b2 ? b1 : b2;

            if (fMinB >= fMaxA || fMaxB <= fMinA)
            {
                return false;
            }

            float fMin = fMinA > fMinB ? fMinA : fMinB;
            float fMax = fMaxA < fMaxB ? fMaxA : fMaxB;

            vCenter = (fMin + fMax) / 2;

            return true;
        }

        /// <summary>
        /// Maps a vector to an axis direction when it matches a unit axis vector within 0.001;
        /// diagonal or non-unit vectors give None.
        /// </summary>
        private Direction GetDir(Vector2 vDir)
        {
            Direction dir = Direction.None;
            if ((vDir - Vector2.up).IsZeroVector2(0.001f) == true)
            {
                dir = Direction.Up;
            }
            else if ((vDir - Vector2.down).IsZeroVector2(0.001f) == true)
            {
                dir = Direction.Down;
            }
            else if ((vDir - Vector2.left).IsZeroVector2(0.001f) == true)
            {
                dir = Direction.Left;
            }
            else if ((vDir - Vector2.right).IsZeroVector2(0.001f) == true)
            {
                dir = Direction.Right;
            }

            return dir;
        }

        /// <summary>
        /// True when point2 lies at or beyond point1 in the dirNormal direction; ties count as
        /// true, and None always gives false.
        /// </summary>
        private bool IsPointInPointDir(Vector2 point1, Vector2 point2, Direction dirNormal)
        {
            if (dirNormal == Direction.Up)
            {
                if (point2.y >= point1.y)
                {
                    return true;
                }
            }
            else if (dirNormal == Direction.Down)
            {
                if (point2.y <= point1.y)
                {
                    return true;
                }
            }
            else if (dirNormal == Direction.Left)
            {
                if (point2.x <= point1.x)
                {
                    return true;
                }
            }
            else if (dirNormal == Direction.Right)
            {
                if (point2.x >= point1.x)
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsSegBreakedByOtherSegment(Vector2 vStart, Vector2 vEnd, params Segment2D[] ignoreLines)
        {
            bool bReturn = false;

            // The end is pulled back 0.001 toward the start, so a helper that ends exactly on its
            // target edge does not count as crossing it.
            vEnd += (vStart - vEnd).normalized * 0.001f;
            List<TileArea> lstTileArea = m_CurrentRoom.GetSubTiles();
            for (int i = 0; i < lstTileArea.Count; i++)
            {
                TileArea tileArea = lstTileArea[i];
                if (m_SelectedTile != tileArea)
                {
                    List<Segment2D> lstSeg = tileArea.GetOuterLines();
                    for (int j = 0; j < lstSeg.Count; j++)
                    {
                        Segment2D seg = lstSeg[j];

                        bool bIsBaseLine = false;
                        for (int k = 0; k < ignoreLines.Length; k++)
                        {
                            // Edges equal to an ignore line within tolerance are skipped, which
                            // stops the measured edges from blocking their own distance.
                            if (seg.EqualsWithTolerance(ignoreLines[k]))
                            {
                                bIsBaseLine = true;
                                break;
                            }
                        }

                        if (bIsBaseLine == false)
                        {
                            Vector2 vIntersection = new Vector2();
                            // A return of 0 is taken as a crossing; the break leaves only this
                            // tile's loop, but the result stays true.
                            if (CGMath.SegmentsIntersection(vStart, vEnd, seg.Start, seg.End, ref vIntersection) == 0)
                            {
                                bReturn = true;
                                break;
                            }
                        }
                    }
                }
            }

            // Holes are read from the cache SetRoomSegs fills; outer room edges are not tested.
            for (int i = 0; i < m_RoomHoleSegs.Count; i++)
            {
                Segment seg = m_RoomHoleSegs[i];
                Vector2 vSegStart = seg.GetStart().GetVector();
                Vector2 vSegEnd = seg.GetEnd().GetVector();
                Vector2 vIntersection = new Vector2();
                if (CGMath.SegmentsIntersection(vStart, vEnd, vSegStart, vSegEnd, ref vIntersection) == 0)
                {
                    bReturn = true;
                    break;
                }
            }

            return bReturn;
        }
    }
}
