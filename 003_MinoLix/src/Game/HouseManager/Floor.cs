/*
 * Keeps one storey of a house plan: a CppOperationLayer of vertices, segments and rings, mirrored
 * into Wall objects keyed by segment ID and Room objects keyed by ring ID, along with lists of
 * openings, pillars, flues, stairs, floor holes, furniture, lights and object groups. After
 * drawing or loading, UpdateWalls and UpdateRooms sync those maps with the layer and give each
 * wall an outline polygon built from mitred corner points. UpdateRegions then unions wall and room
 * outlines into region polygons and bounds, and UpdateRoomRegion cuts each room's floor and
 * ceiling by them, so these steps must run in that order. The brush-data methods turn the result
 * into additive and subtractive CSG brushes per element. SerializeOut writes 2D and then 3D data
 * as XML, and the coroutine readers rebuild everything, yielding between stages and converting
 * plans stored in an older layer format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;
using MinoLix;
using MinoLix.Tool;
using MinoLix.Core;
using MinoLix.GPCWrapper;
using MinoLix.DropCeilings;
using MinoLix.CPPOPERATIONLAYER;
using MinoLix.DataMgr;
using MinoLix.Draw2D;
using MinoLix.UIMgr;
using MinoLix.WallFace;
using PritaDex.Utility;
using MinoLix.OM;
using MinoLix.Game;
using MinoLix.Game.WinDoor;
using MinoLix.Game.Stair;
using alteNex.selroRex;
using MinoLix.Game.selroRex;

namespace MinoLix.Game.HouseManager
{
	public class Floor : LogicObject
	{
        /// <summary>
        /// Tolerances passed to CGMath.LineLineIntersection when mitring a wall corner: the first
        /// is used when the wall and its neighbour point the same way (positive dot product), the
        /// second otherwise.
        /// </summary>
        private const float SYNTROPY_PARALLEL_CROSS_TOLERANCE = 0.087f;
        private const float REVERSE_PARALLEL_CROSS_TOLERANCE = 0.259f;

        /// <summary>
        /// Old-format layer held only while a file in that format is read; ConvertToNewRing and
        /// ConvertToNewSegment use it, and ClearLayerConvertData sets it back to null.
        /// </summary>
        protected OperationLayer mOldLayer;
        /// <summary>
        /// Union of every rectangle in mBounds, recomputed by UpdateBounds; it stays a zero
        /// rectangle when mFloorRegion has no outer contour, and TurnOver and GetCenter read its
        /// centre.
        /// </summary>
        protected Rect mBound;
        /// <summary>
        /// Rebuilt by UpdateRegions as the union of all room ring polygons and mWallRegion.
        /// </summary>
        protected GPCWrapper.Polygon mFloorRegion;
        /// <summary>
        /// Union of mMainWallRegion and mSpecialWallRegion, returned by GetWallRegions.
        /// </summary>
        protected GPCWrapper.Polygon mWallRegion;
        /// <summary>
        /// Union of the walls that belong to no ring.
        /// </summary>
        protected GPCWrapper.Polygon mSingleWallRegion;
        /// <summary>
        /// Union of the non-special walls; UpdateRoomRegion cuts this out of both the floor and the
        /// ceiling polygon of each room.
        /// </summary>
        protected GPCWrapper.Polygon mMainWallRegion;
        /// <summary>
        /// Union of walls flagged IsSpecial; cut only from room floors, after the ceiling copy has
        /// been taken.
        /// </summary>
        protected GPCWrapper.Polygon mSpecialWallRegion;

	    /// <summary>
	    /// Builds the wall's outline from the corner points of its segment and stores the two
	    /// corners at the ends of one long face in InterStart and InterEnd. The first start point
	    /// and the last end point lie on the same side; if they are further apart than the centre
	    /// line, the other side's pair is used, so the stored pair is the side no longer than the
	    /// centre line. For a 4 m wall whose one face measures 4.2 m, the code takes the opposite
	    /// pair (for example 3.8 m apart). When either end list has fewer than two points,
	    /// InterStart and InterEnd keep their previous values, but the polygon is still updated.
	    /// </summary>
	    public void CalculateWallPolygon(Wall wall)
	    {
	        List<Vector2> lstStartExpandPoints;
	        List<Vector2> lstEndExpandPoints;
	        var polygon = GetSegmentExpendPoints(wall.Segment, out lstStartExpandPoints, out lstEndExpandPoints);
	        if (lstStartExpandPoints.Count > 1 && lstEndExpandPoints.Count > 1)
	        {
	            Vector2 ex_start = lstStartExpandPoints[0];
	            Vector2 ex_end = lstEndExpandPoints[lstEndExpandPoints.Count - 1];
	            Vector2 start = OpLayer.GetSegmentStartPoint(wall.Segment);
	            Vector2 end = OpLayer.GetSegmentEndPoint(wall.Segment);
	            float dist1 = (ex_start - ex_end).sqrMagnitude;
	            float dist2 = (start - end).sqrMagnitude;
	            if(dist1 > dist2)
	            {
	                ex_start = lstStartExpandPoints[lstStartExpandPoints.Count - 1];
	                ex_end = lstEndExpandPoints[0];
	            }
	            wall.InterStart = ex_start;
	            wall.InterEnd = ex_end;
	        }
	        wall.UpdatePolygon(polygon);
	    }

	    /// <summary>
	    /// Returns the wall outline in walk order: the start cap, one long face, the end cap, then
	    /// the other face back. The start and end point lists are filled in the same order and are
	    /// read by CalculateWallPolygon. The end corners are computed walking from the end back to
	    /// the start with the side flag swapped, so that, for a normal that flips sign with the
	    /// direction, each end point lies on the same side of the segment as the start point with
	    /// the matching name.
	    /// </summary>
	    protected List<Vector2> GetSegmentExpendPoints(CppSegment seg, out List<Vector2> lstStartExpandPoints, out List<Vector2> lstEndExpandPoints)
	    {
	        List<Vector2> lstPoints = new List<Vector2>();
	        lstStartExpandPoints = new List<Vector2>();
	        lstEndExpandPoints = new List<Vector2>();
	        Vector2 start = OpLayer.GetSegmentStartPoint(seg);
	        Vector2 end = OpLayer.GetSegmentEndPoint(seg);
	        Vector2 startExpPntCCW = GetSegmentExpandPoint(seg, true, true);
	        Vector2 startExpPntCW = GetSegmentExpandPoint(seg, true, false);
	        Vector2 endExpPntCCW = GetSegmentExpandPoint(seg, false, false);
	        Vector2 endExpPntCW = GetSegmentExpandPoint(seg, false, true);

	        // A curve's faces follow its sample points, except the first and last, which are the
	        // segment end vertices. Each point is pushed radially by half the wall thickness in
	        // both directions: inner holds the points moved away from the centre and outer those
	        // moved toward it. This needs at least three curve points so that both lists have
	        // entries.
	        if (seg is CppCircleCurve)
	        {
	            CppCircleCurve curve = seg as CppCircleCurve;
	            List<Vector2> inner = new List<Vector2>();
	            List<Vector2> outer = new List<Vector2>();
	            List<Vector2> cur_pts = curve.GetPoints();
	            Vector2 center = OpLayer.GetCircleCurveCenterPoint(curve);
	            float halfwidth = GetSegmentExtent(curve) * 0.5f;
	            for (int i = 1; i < cur_pts.Count - 1; i++)
	            {
	                Vector2 pnt = cur_pts[i];
	                Vector2 vec_nml = (pnt - center).normalized * halfwidth;
	                inner.Add(pnt + vec_nml);
	                outer.Add(pnt - vec_nml);
	            }

	            Vector2 p1 = cur_pts[1];
	            Vector2 p2 = cur_pts[cur_pts.Count - 2];

	            // s_dir and e_dir point from each end vertex to the first sample point inside the
	            // curve; they are used to drop cap corners that would fold back past that point.
	            Vector2 s_dir = (p1 - start).normalized;
	            Vector2 e_dir = (p2 - end).normalized;

	            // True when the centre lies on the VectorNormal side of the first chord. This
	            // picks which radial strip follows the start cap so that the outline goes around
	            // the wall without crossing itself.
	            bool is_ccw_in = Vector2.Dot(CGMath.VectorNormal((p1 - start).normalized), (center - start).normalized) > 0;

	            // A mitred corner is kept only if the first inner sample point lies ahead of it
	            // along s_dir. A corner that has already passed that point would make the outline
	            // double back, so it is left out.
	            if (Vector2.Dot((p1 - startExpPntCCW).normalized, s_dir) > 0)
	            {
	                lstPoints.Add(startExpPntCCW);
	                lstStartExpandPoints.Add(startExpPntCCW);
	            }
	            lstPoints.Add(start);
	            lstStartExpandPoints.Add(start);
	            if (Vector2.Dot((p1 - startExpPntCW).normalized, s_dir) > 0)
	            {
	                lstPoints.Add(startExpPntCW);
	                lstStartExpandPoints.Add(startExpPntCW);
	            }
	            if (is_ccw_in)
	            {
	                lstPoints.AddRange(inner);
	                // If a start corner was dropped, the first point of the face strip takes its
	                // place, so CalculateWallPolygon still gets at least two start points.
	                if (lstStartExpandPoints.Count < 2)
	                {
	                    lstStartExpandPoints.Add(inner[0]);
	                }
	            }
	            else
	            {
	                lstPoints.AddRange(outer);
	                if (lstStartExpandPoints.Count < 2)
	                {
	                    lstStartExpandPoints.Add(outer[0]);
	                }
	            }
	            if (Vector2.Dot((p2 - endExpPntCW).normalized, e_dir) > 0)
	            {
	                lstPoints.Add(endExpPntCW);
	                lstEndExpandPoints.Add(endExpPntCW);
	            }
	            lstPoints.Add(end);
	            lstEndExpandPoints.Add(end);
	            if (Vector2.Dot((p2 - endExpPntCCW).normalized, e_dir) > 0)
	            {
	                lstPoints.Add(endExpPntCCW);
	                lstEndExpandPoints.Add(endExpPntCCW);
	            }
	            // The other strip is reversed so the outline returns from the end to the start.
	            // After Reverse, index 0 is the strip point nearest the end vertex, and it is used
	            // as the fallback end corner.
	            if (is_ccw_in)
	            {
	                outer.Reverse();
	                lstPoints.AddRange(outer);
	                if (lstEndExpandPoints.Count < 2)
	                {
	                    lstEndExpandPoints.Add(outer[0]);
	                }
	            }
	            else
	            {
	                inner.Reverse();
	                lstPoints.AddRange(inner);
	                if (lstEndExpandPoints.Count < 2)
	                {
	                    lstEndExpandPoints.Add(inner[0]);
	                }
	            }
	        }
	        else
	        {
	            // A straight wall always gets all six points: the start corner on one side, the
	            // start vertex, the start corner on the other side, and the same three at the end
	            // in mirrored order.
	            lstPoints.Add(startExpPntCCW);
	            lstPoints.Add(start);
	            lstPoints.Add(startExpPntCW); 
	            lstStartExpandPoints.Add(startExpPntCCW);
	            lstStartExpandPoints.Add(start);
	            lstStartExpandPoints.Add(startExpPntCW);
	            lstPoints.Add(endExpPntCW);
	            lstPoints.Add(end);
	            lstPoints.Add(endExpPntCCW);
	            lstEndExpandPoints.Add(endExpPntCW);
	            lstEndExpandPoints.Add(end);
	            lstEndExpandPoints.Add(endExpPntCCW);
	        }
	        
	        return lstPoints;
	    }

	    /// <summary>
	    /// Computes one outline corner at an end of the segment. bStartToEnd picks which end is the
	    /// corner and which way the wall runs; bCaculateNextLink picks the side of the offset and
	    /// whether the next or the previous linked neighbour is mitred against. The plain offset is
	    /// the vertex moved by half the thickness along VectorNormal of the wall direction. At a
	    /// joint, that offset line is intersected with the neighbour's offset line. As an example,
	    /// take VectorNormal as the quarter turn (x,y)-&gt;(-y,x), a 0.2 m wall from (0,0) to
	    /// (4,0), and a 0.2 m neighbour from (0,0) to (0,3). The plain offset is (0,0.1), the
	    /// neighbour's offset line is x = 0.1, and the corner is (0.1,0.1).
	    /// </summary>
	    protected Vector2 GetSegmentExpandPoint(CppSegment segment, bool bStartToEnd, bool bCaculateNextLink)
	    {
            CppOperationVertex startVert = OpLayer.GetSegmentStart(segment);
            CppOperationVertex endVert = OpLayer.GetSegmentEnd(segment);

	        CppOperationVertex wordStart = startVert;
	        CppOperationVertex wordEnd = endVert;
	        if (!bStartToEnd)
	        {
	            wordStart = endVert;
	            wordEnd = startVert;
	        }

	        Vector2 wordSegStartPos = wordStart.GetPoint();
	        Vector2 wordSegEndPos = wordEnd.GetPoint();

	        Vector2 wordSegDir;
	        CppCircleCurve circle = segment as CppCircleCurve;
	        // For a curve, the direction is taken toward the curve point linked to the vertex,
	        // which gives the tangent at that end. The control vertex stands in as wordEnd because
	        // that is how the curve appears in the vertex's link list, and GetLinkedIndex below
	        // needs it.
	        if (circle != null)
	        {
	            wordSegDir = (circle.GetLinkedPointByVertex(wordStart).TransformToVector2() - wordSegStartPos).normalized;
	            wordEnd = OpLayer.GetVertex(circle.GetCtrlVertexID());
	        }
	        else
	        {
	            wordSegDir = (wordSegEndPos - wordSegStartPos).normalized;
	        }

	        Vector2 extentVal = CGMath.VectorNormal(wordSegDir) * GetSegmentExtent(segment) * 0.5f;
	        if (!bCaculateNextLink)
	        {
	            extentVal = -extentVal;
	        }
	        Vector2 result = wordSegStartPos + extentVal;

	        // A vertex with a single link is a free wall end, so the plain offset is the corner.
	        if (wordStart.GetLinkedVerticesCount() == 1)
	        {
	            return result;
	        }
	        
	        // The neighbour is the linked vertex next to, or before, this wall's entry in the
	        // vertex's ordered link list. A control vertex means the neighbour is a curve; its
	        // direction is then taken from the curve point next to the shared vertex instead of
	        // from the control point.
	        int wordEndIndex = wordStart.GetLinkedIndex(wordEnd);
	        CppOperationVertex startLinkedVert = bCaculateNextLink ? wordStart.GetNextLinked(wordEndIndex) : wordStart.GetPreLinked(wordEndIndex);
	        CppSegment nextSeg;
	        Vector2 linkedPos;
	        if (startLinkedVert.IsCtrlVertex())
	        {
	            nextSeg = OpLayer.GetSegmentByID(startLinkedVert.GetCurveID());
	            linkedPos = (nextSeg as CppCircleCurve).GetLinkedPointByVertex(wordStart).TransformToVector2();
	        }
	        else
	        {
	            nextSeg = OpLayer.GetSegment(wordStart, startLinkedVert);
	            linkedPos = startLinkedVert.GetPoint();
	        }

	        // GetSegmentExtent returns 0 for a segment that has no Wall. Such a neighbour gives no
	        // mitre, and the plain offset is kept.
	        float nextExtent = GetSegmentExtent(nextSeg) * 0.5f;
	        if (nextExtent <= 0)
	        {
	            return result;
	        }
	        Vector2 nextResult = Vector2.zero;

	        // The neighbour's direction points from its far point toward the shared vertex,
	        // opposite to wordSegDir's sense, and its offset is signed the same way as this
	        // wall's. In the example above this gives (0,-1), whose normal side lands on x = +0.1.
	        Vector2 nextSegDir = (wordSegStartPos - linkedPos).normalized;
	        Vector2 nextExtentVal = CGMath.VectorNormal(nextSegDir) * nextExtent;
	        if (!bCaculateNextLink)
	        {
	            nextExtentVal = -nextExtentVal;
	        }

	        float crossTolerance;
	        if (Vector2.Dot(wordSegDir, nextSegDir) > 0)
	        {
	            crossTolerance = SYNTROPY_PARALLEL_CROSS_TOLERANCE;
	        }
	        else
	        {
	            crossTolerance = REVERSE_PARALLEL_CROSS_TOLERANCE;
	            // When a straight wall meets a curve head on, the mitre comes from the curve's
	            // outer offset polyline. Each sample piece from index 2 to Count-3 is pushed out
	            // by the neighbour's half thickness and tested against this wall's offset edge,
	            // which runs from result to the far end's offset. The first crossing (return value
	            // 0) is returned, and a line-line mitre is used only when no piece crosses.
	            if (circle == null && nextSeg is CppCircleCurve)
	            {
	                var nextCircle = nextSeg as CppCircleCurve;
	                var pts = nextCircle.GetPoints();
	                var wordExpandPoint = wordSegEndPos + extentVal;
	                var nextCircleCenter = OpLayer.GetCircleCurveCenterPoint(nextCircle);
	                var start = pts[2];
	                start += (start - nextCircleCenter).normalized*nextExtent;
	                for (var i = 3; i < pts.Count - 2; i++)
	                {
	                    var end = pts[i];
	                    end += (end - nextCircleCenter).normalized*nextExtent;
	                    
	                    if (CGMath.SegmentsIntersection(start,end,result,wordExpandPoint,ref nextResult) == 0)
	                    {
	                        return nextResult;
	                    }  
	                    start = end;
	                }
	            }      
	            
	        }

	        // A negative result means no usable intersection within the tolerance, for example
	        // nearly parallel offset lines, so the plain offset is used instead of a far-away
	        // mitre point.
	        if (CGMath.LineLineIntersection(result, wordSegDir, wordSegStartPos + nextExtentVal, nextSegDir, ref nextResult, crossTolerance) < 0)
	        {
	            nextResult = result;
	        }
	        return nextResult;
	    }
        
	    /// <summary>
	    /// Deletes straight walls that are too short for the thickness of a wall meeting them at a
	    /// right angle. Curves are skipped, and so are walls with both ends free, since no
	    /// neighbour can decide. GetWalls returns a copy, so DeleteWall can remove entries from
	    /// mapWalls during the loop.
	    /// </summary>
	    protected void DeleteUnextentableWall()
	    {
	        List<Wall> walls = GetWalls();
	        for (int i = 0; i < walls.Count; i++)
	        {
	            Wall wall = walls[i];
	            CppSegment seg = wall.Segment;
	            if (seg is CppCircleCurve)
	            {
	                continue;
	            }
	            CppOperationVertex start = OpLayer.GetSegmentStart(seg);
	            CppOperationVertex end = OpLayer.GetSegmentEnd(seg);
	            if(start.GetLinkedVerticesCount() == 1 && end.GetLinkedVerticesCount() == 1)
	            {
	                continue;
	            }
	            if(IsSegmentUnextentable(start, end) || IsSegmentUnextentable(end, start))
	            {
	                DeleteWall(wall);
	            }
	        }
	    }

	    /// <summary>
	    /// Checks each other link of start. For a curve, the direction used is the normal of the
	    /// direction to its centre, which is the curve's tangent at start. When CGMath.IsVertical
	    /// reports that direction as perpendicular to this segment, and the segment is no longer
	    /// than half that neighbour's thickness, the segment counts as unextentable. Example: a
	    /// 0.08 m segment against a 0.2 m perpendicular wall gives 0.08 &lt;= 0.1, so it is
	    /// flagged.
	    /// </summary>
	    protected bool IsSegmentUnextentable(CppOperationVertex start, CppOperationVertex end)
	    {
	        Vector2 a = start.GetPoint();
	        Vector2 b = end.GetPoint();
	        Vector2 norm_ab = (b - a).normalized;
	        float ab_dis = Vector2.Distance(a, b);        
	        
	        CppOperationVertex[] lstLinked = start.GetLinkedVertices();
	        foreach(var linked in lstLinked)
	        {
	            if(linked.Equals(end))
	            {
	                continue;
	            }
	            Vector2 p;
	            CppSegment seg;
	            if(linked.IsCtrlVertex())
	            {
	                seg = OpLayer.GetSegmentByID(linked.GetCurveID());
	                CppCircleCurve circle = seg as CppCircleCurve;
                    p = CGMath.VectorNormal((OpLayer.GetCircleCurveCenterPoint(circle) - a).normalized);
	            }
	            else
	            {
	                seg = OpLayer.GetSegment(start, linked);
	                p = (linked.GetPoint() - a).normalized;
	            }
	            if (CGMath.IsVertical(p, norm_ab))
	            {
	                float extent = GetSegmentExtent(seg);
	                if (ab_dis <= extent * 0.5f)
	                {
	                    return true;
	                }
	            }
	        }
	        return false;
	    }

	    /// <summary>
	    /// Concatenates the rooms' floor brushes, largest floor area first, because GetSortedRooms
	    /// sorts in descending order.
	    /// </summary>
	    public List<BrushData> CreateFloorBrushDatas(float fThickness)
	    {
	        List<BrushData> result = new List<BrushData>();
	        List<Room> rooms = GetSortedRooms();
	        for(int i = 0; i < rooms.Count; i++)
            {
                List<BrushData> brush = rooms[i].CreateFloorBrushDatas(fThickness);
                result.AddRange(brush);
            }
	        return result;
	    }

	    public List<BrushData> CreateCeilingBrushDatas(float fThickness)
	    {
	        List<BrushData> result = new List<BrushData>();
            List<Room> rooms = GetSortedRooms();
	        for (int i = 0; i < rooms.Count; i++)
	        {
	            List<BrushData> brush = rooms[i].CreateCeilingBrushDatas(fThickness);
	            result.AddRange(brush);
	        }
            return result;
	    }

        /// <summary>
        /// Invalid cover pieces are removed first. The top cover starts at the ceiling (start
        /// height plus floor height). The bottom cover starts fDownThickness below the floor's
        /// start height so that its top meets it; for example, start 3.0 and thickness 0.12 give a
        /// base at 2.88.
        /// </summary>
        public List<BrushData> CreateWallCoverBrushDatas(float fUpThickness, float fDownThickness)
        {
	        mUpWallCover.RemoveInvalid();
            mDownWallCover.RemoveInvalid();
            List<BrushData> result = new List<BrushData>();
	        result.AddRange(mUpWallCover.CreateBrushDatas(mStartHeight + mHeight, fUpThickness));
            result.AddRange(mDownWallCover.CreateBrushDatas(mStartHeight - fDownThickness, fDownThickness));
            return result;
        }

        /// <summary>
        /// Collects brushes from every non-null area of every room, passing this floor to each
        /// area.
        /// </summary>
        public List<BrushData> GetAreaBrushDatas()
        {
            List<BrushData> result = new List<BrushData>();
            foreach (KeyValuePair<int, Room> pair in mapRooms)
            {
                List<Area> areas = pair.Value.GetAllArea();
                for (int i = 0; i < areas.Count; i++)
                {
                    Area area = areas[i];
                    if (area != null)
                    {
                        List<BrushData> brush = area.GetBrushDatas(this);
                        result.AddRange(brush);
                    }
                }
            }
            return result;
        }

        public List<BrushData> GetWallHoleBrushDatas()
        {
            List<BrushData> result = new List<BrushData>();
            for (int i = 0; i < mWallHoles.Count; i++)
            {
                result.Add(mWallHoles[i].CreateBrushData());
            }
            return result;
        }

        public List<BrushData> CreateWinDoorBrushDatas()
        {
            List<BrushData> result = new List<BrushData>();
            for (int i = 0; i < mWinDoors.Count; i++)
            {
                result.Add(mWinDoors[i].CreateWallHoleBrushData());
            }
            return result;
        }

        public List<BrushData> CreateRailBrushDatas()
        {
            List<BrushData> result = new List<BrushData>();
            for (int i = 0; i < mRails.Count; i++)
            {
                result.Add(mRails[i].CreateWallHoleBrushData());
            }
            return result;
        }

        public List<BrushData> GetFlueBrushDatas()
        {
            List<BrushData> result = new List<BrushData>();
            for (int i = 0; i < mFlues.Count; i++)
            {
                result.Add(mFlues[i].GetBrushData());
            }
            return result;
        }

        public List<BrushData> GetDropCeilingBrushDatas()
        {
            List<BrushData> result = new List<BrushData>();
            foreach (KeyValuePair<int, Room> pair in mapRooms)
            {
                List<DropCeiling> dropCeils = pair.Value.GetDropCeils();
                for (int i = 0; i < dropCeils.Count; i++)
                {
                    result.AddRange(dropCeils[i].CreateBrushDatas());
                }
            }
            return result;
        }

        public List<BrushData> GetStairBrushDatas()
        {
            List<BrushData> result = new List<BrushData>();
            for (int i = 0; i < mStairBases.Count; i++)
            {
                result.Add(mStairBases[i].GetBrushData());
            }
            return result;
        }

        /// <summary>
        /// Floor-hole brushes are built at this floor's start height minus the house floor spacing.
        /// Areas that return no brush are skipped.
        /// </summary>
        public List<BrushData> CreateFloorHoleBrushDatas()
        {
            float fHeight = mStartHeight - TSingleton<House>.Instance().FloorSpecing;
            List<BrushData> result = new List<BrushData>();
            List<FloorHoleArea> areas = GetFloorHoleAreas();
            for (int i = 0; i < areas.Count; i++)
            {
                BrushData brush = areas[i].CreateBrushData(fHeight);
                if (brush != null)
                {
                    result.Add(brush);
                }
            }
            return result;
        }

        /// <summary>
        /// Makes one additive brush per wall with a valid outline, using only contour 0. Its
        /// footprint lies at the floor's start height and is extruded by the full floor height.
        /// Curved wall points go through CGMath.SortPolygon first. Special walls also get a
        /// subtractive brush that carves away the part above their own height.
        /// </summary>
        public List<BrushData> CreateWallBrushDatas()
        {
            List<BrushData> result = new List<BrushData>();
            foreach (KeyValuePair<int, Wall> pair in mapWalls)
            {
                Wall wall = pair.Value;
                GPCWrapper.Polygon polygon = wall.Polygon;
                if (!polygon.IsValid())
                    continue;

                BrushData brush = new BrushData();
                brush.name = "Wall" + pair.Key;
                brush.m_eCsgMode = BrushType.Additive;
                brush.m_Material = DefaultProperty.WALL_MATERIAL;
                brush.m_objOwner = wall;
                brush.m_eFlag = BrushFlag.Wall;
                brush.m_fThickness = mHeight;
                List<Vector2> points = polygon.Contour[0].ToPoints().ToList();
                if (wall.IsCircleCurve())
                {
                    CGMath.SortPolygon(ref points);
                }
                List<Vector3> facePoints = new List<Vector3>();
                for (int i = 0; i < points.Count; i++)
                {
                    facePoints.Add(CGMath.Vector2ToVector3(points[i], mStartHeight));
                }
                brush.m_FacePoints = facePoints;
                result.Add(brush);
                if (wall.IsSpecial)
                {
                    BrushData subBrush = AddSpecialWallSubBrush(wall);
                    if (subBrush != null)
                    {
                        result.Add(subBrush);
                    }
                }
            }
            return result;
        }

        protected BrushData AddSpecialWallSubBrush(Wall wall)
        {
            // The subtractive part spans from the wall's own height up to the floor height. For
            // example, floor 2.8 and special wall 1.2 give a 1.6 thick brush whose base is 1.2
            // above the start height. Differences within 0.003 produce no brush.
            float heightDis = mHeight - wall.Height;
            if (!wall.Polygon.IsValid() || CGMath.IsZeroFloat(heightDis, 0.003f))
            {
                return null;
            }
            BrushData brush = new BrushData();
            brush.name = wall.GetName() + "_Sub";
            brush.m_eCsgMode = BrushType.Subtractive;
            brush.m_Material = DefaultProperty.WALL_MATERIAL;
            brush.m_objOwner = wall;
            brush.m_eFlag = BrushFlag.Wall;
            brush.m_fThickness = heightDis;
            List<Vector2> points = wall.Polygon.Contour[0].ToPoints().ToList();
            if (wall.IsCircleCurve())
            {
                CGMath.SortPolygon(ref points);
            }
            Vector3[] facePoints = new Vector3[points.Count];
            for (int i = 0; i < points.Count; i++)
            {
                facePoints[i] = CGMath.Vector2ToVector3(points[i], mStartHeight + wall.Height);
            }
            brush.m_FacePoints = facePoints.ToList();
            return brush;
        }

        /// <summary>
        /// The 2D geometry layer that walls, rooms and openings are derived from. The constructor
        /// creates it, and CopyLayer replaces it with a copy.
        /// </summary>
        public MinoLix.CPPOPERATIONLAYER.CppOperationLayer OpLayer { get; set; }

        public LightAppliedType CurrentLightAppliedType { get; set; }

        public LightGroupMgr CurrentHSLightGroupMgr
        {
            get { return m_HSLightGroupMgr; }
        }

        public TurnOverType TurnOverType
        {
            get { return mTurnOverType; }
            set { mTurnOverType = value; }
        }

		/// <summary>
		/// Rooms keyed by the ID of their ring in OpLayer; UpdateRooms keeps it in step with
		/// OpLayer.GetRings.
		/// </summary>
		protected Dictionary<int, Room> mapRooms = new Dictionary<int,Room>();
        /// <summary>
        /// Rooms waiting for DestroyWillDeleteRooms, which force-destroys only those already marked
        /// deleted.
        /// </summary>
        protected List<Room> mWillDeleteRooms = new List<Room>();
        /// <summary>
        /// Walls keyed by their segment's ID. A wall whose segment changes must be re-keyed, as
        /// UpdateWall does, or GetWall and DeleteWall will miss it.
        /// </summary>
        protected Dictionary<int,Wall> mapWalls = new Dictionary<int,Wall>();
        protected List<WinDoorBase> mWinDoors = new List<WinDoorBase>();
        protected List<WallHole> mWallHoles = new List<WallHole>();
        protected List<Pillar> mPillars = new List<Pillar>();
        protected List<Flue> mFlues = new List<Flue>();
        protected List<Rail> mRails = new List<Rail>();
        protected List<StairBase> mStairBases = new List<StairBase>();
        List<FloorHoleArea> mFloorHoleAreas = new List<FloorHoleArea>();
		
		protected List<Furniture> mFurnitures = new List<Furniture>();
		protected List<EmLight> mLights = new List<EmLight>();
		protected List<ObjectGroup> mObjGroups = new List<ObjectGroup>();
		protected List<ObjectGroup> mLightsObjGroup = new List<ObjectGroup>();
		
		protected float mStartHeight;
		/// <summary>
		/// Storey height used for wall extrusion and cover placement; SetHeight rejects values
		/// below DefaultProperty.MIN_FLOOR_HEIGHT minus 0.001.
		/// </summary>
		protected float mHeight = 2.8f;

        protected Texture2D mTexBackground;
        protected string mBackgroundPath = "";
        /// <summary>
        /// Background image scale, written and read as PlottingScale.
        /// </summary>
        protected float mBgPixelPerMeter = 100.0f;

		protected Vector2 mBgCenter = Vector2.zero;
		protected EmMaterial mSkirtingLineMat;
		protected EmMaterial mCeilingLineMat;

        protected TurnOverType mTurnOverType = TurnOverType.None;

        private WallCover mUpWallCover;
        private WallCover mDownWallCover;

        private LightGroupMgr m_HSLightGroupMgr = new LightGroupMgr();

        //This field is not serialized
        public string Name { get; set; } = "1F";

		/// <summary>
		/// Filled by MinimizeOldRings while an old-format layer is read. It maps each old ring to
		/// its polygon with nested rings cut out, and ConvertToNewRing reads it.
		/// </summary>
		protected Dictionary<Ring, GPCWrapper.Polygon> mRingPolyMap = new Dictionary<Ring, GPCWrapper.Polygon>();
        /// <summary>
        /// One rectangle per non-hole contour of mFloorRegion, sorted largest first by
        /// UpdateBounds.
        /// </summary>
        protected List<Rect> mBounds = new List<Rect>();

        public Floor()
        {
            // The layer is built with 0.01f; both wall covers are tied to this floor with their
            // top and bottom brush flags.
            OpLayer = new CppOperationLayer(0.01f);
            mUpWallCover = new WallCover(this, BrushFlag.WallCoverTop);
            mDownWallCover = new WallCover(this, BrushFlag.WallCoverBottom);
        }
		
		/// <summary>
		/// Replaces the layer with a copy of the given one, then rebuilds walls, rooms, regions and
		/// drop ceilings from it through OnLoadFromFile.
		/// </summary>
		public void CopyLayer(CppOperationLayer copyLayer)
		{
			OpLayer = new CppOperationLayer(copyLayer);
            
			OnLoadFromFile();
		}

		public EmMaterial SkirtingLineMat
		{
			get { return mSkirtingLineMat; }
			set { mSkirtingLineMat = value; }
		}
		
		public EmMaterial CeilingLineMat
		{
			get { return mCeilingLineMat; }
			set { mCeilingLineMat = value; }
		}

		/// <summary>
		/// Tears down openings, pillars, furniture, groups, rails, lights, skirting lines, walls,
		/// rooms, stairs and floor holes. SerializeInCoroutine calls it before loading, so a load
		/// starts from empty collections.
		/// </summary>
		public override void ForceDestroy ()
		{
			DestroyWinDoors();
			DestroyWallHoles();
			DestroyPillars();
			DestroyFurnitures();
			DestroyObjGroups();
			DestroyLightObjGroups();
            DestroyRails();
			
			DestroyLights();
			DestroySkirtintLines();
			ClearWalls();
			DestroyRooms();
            ClearStairBases();
            DestroyFloorHoleAreas();
			DestroyCombineObjs();
		}
		
		/// <summary>
		/// Each Destroy* method hands its objects to SpawnManager.Destroy and then empties the
		/// list; the Clear* methods call DeleteMe on each object instead.
		/// </summary>
		public void DestroyWinDoors()
		{
			for(int i=0; i<mWinDoors.Count; i++)
			{
				TSingleton<SpawnManager>.Instance().Destroy(mWinDoors[i]);
			}
			mWinDoors.Clear();
		}
		
		public void DestroyObjGroups()
		{
			for(int i=0; i<mObjGroups.Count; i++)
			{
				TSingleton<SpawnManager>.Instance().Destroy(mObjGroups[i]);
			}
			mObjGroups.Clear();
		}
		
		public void DestroyLightObjGroups()
		{
			for(int i=0; i<mLightsObjGroup.Count; i++)
			{
				TSingleton<SpawnManager>.Instance().Destroy(mLightsObjGroup[i]);
			}
			mLightsObjGroup.Clear();
		}		
		
		public void DestroyFurnitures()
		{
			for(int i=0; i<mFurnitures.Count; i++)
			{				
				TSingleton<SpawnManager>.Instance().Destroy(mFurnitures[i]);
			}
			mFurnitures.Clear();
		}

		public void DestroyLights()
		{
			for(int i=0; i<mLights.Count; i++)
			{
				TSingleton<SpawnManager>.Instance().Destroy(mLights[i]);
			}
			mLights.Clear();
		}

		/// <summary>
		/// Calls DeleteMe on each wall and empties the map; ClearRooms does the same for rooms,
		/// while DestroyRooms uses ForceDestroy.
		/// </summary>
		public void ClearWalls()
		{
			foreach (KeyValuePair<int, Wall> pair in mapWalls)
			{
				pair.Value.DeleteMe();
			}
			mapWalls.Clear(); 
		}

		public void ClearRooms()
		{
			foreach(KeyValuePair<int, Room> pair in mapRooms)
			{
				pair.Value.DeleteMe();
			}
			mapRooms.Clear();
		}
		
		/// <summary>
		/// Also force-destroys pending rooms that are marked deleted and empties that list.
		/// </summary>
		public void DestroyRooms()
		{
			foreach(KeyValuePair<int, Room> pair in mapRooms)
			{
				pair.Value.ForceDestroy();
			}
			mapRooms.Clear();

		    DestroyWillDeleteRooms();
		}

	    public void DestroyCombineObjs()
	    {
	        
	    }

		private void UpdateFloorItems()
		{
			// Walls must be synced before rooms.
			UpdateWalls();
			UpdateRooms();
		}

        /// <summary>
        /// Re-initialises the wall on the new segment and moves its map entry from the old segment
        /// ID to the new one.
        /// </summary>
        public void UpdateWall(Wall wall,CppSegment newSeg)
        {
            int oldId = wall.Segment.GetID();
            wall.Init(newSeg);
            mapWalls.Add(newSeg.GetID(), wall);
            mapWalls.Remove(oldId);
            
        }

		/// <summary>
		/// Syncs walls with the layer in three passes. Walls whose segment is no longer valid are
		/// deleted; segments without a wall get a new one with the thickness from OpVertexManager;
		/// walls too short for their neighbours are removed. Outlines are computed last, after
		/// every wall exists, because each corner reads its neighbours' thickness through
		/// GetSegmentExtent.
		/// </summary>
		public void UpdateWalls()
		{
		    List<Wall> debugWalls = GetWalls();
            for (int i = 0; i < debugWalls.Count; ++i)
            {
                if(!OpLayer.IsSegmentValid(debugWalls[i].Segment))
                    DeleteWall(debugWalls[i]);
            }
            
			CppSegment[] segs = OpLayer.GetSegments();
			for(int i=0;i<segs.Length;++i)
			{	
				if(!mapWalls.ContainsKey(segs[i].GetID()))
				{
					Wall w = new Wall(this);
					w.Init(segs[i]);
                    w.Thickness = TSingleton<OpVertexManager>.Instance().NewWallThickness;
					mapWalls.Add(segs[i].GetID(),w);
				}
			}		

            DeleteUnextentableWall();

            foreach (var pair in mapWalls)
            {
                CalculateWallPolygon(pair.Value);
            }
        }

        /// <summary>
        /// Deletes rooms whose ring is no longer valid in the layer and creates a Room for each
        /// ring ID not yet in the map.
        /// </summary>
        private void UpdateRooms()
		{
		    List<Room> debugRooms = GetRooms();
            for (int i = 0; i < debugRooms.Count; ++i)
            {
                if (!OpLayer.IsRingValid(debugRooms[i].ReleatedRing))
                    DeleteRoom(debugRooms[i]);
            }

			CppRing [] rings = OpLayer.GetRings();
			for(int i=0;i<rings.Length;++i)
			{
				if(!mapRooms.ContainsKey(rings[i].GetID()))
				{
					Room r = new Room(this);
					r.Init(rings[i]);
					mapRooms.Add(rings[i].GetID(),r);
				}
			}
		}
		
		/// <summary>
		/// Moves every furniture item and object group by offset plus tempDis along X, sets
		/// IsNotifyAction from IsNotify before SetPosition, and registers each with the House's
		/// temporary lists.
		/// </summary>
		public void UpdateOwner(Vector3 offset, bool IsNotify, float tempDis = 0.0f)
		{
			Vector3 finalpos = Vector3.zero;
            Vector3 disRight = new Vector3(tempDis, 0, 0); //X轴方向偏移量
            for (int i = mFurnitures.Count - 1; i >= 0; i--)
            {

                finalpos = mFurnitures[i].GetPosition() + offset + disRight;
                mFurnitures[i].IsNotifyAction = IsNotify;
                mFurnitures[i].SetPosition(finalpos);
                TSingleton<House>.Instance().AddTempFurniture(mFurnitures[i]);
            }
			for(int i=mObjGroups.Count - 1; i>=0; i--)
			{
                finalpos = mObjGroups[i].GetPosition() + offset + disRight;
                mObjGroups[i].IsNotifyAction = IsNotify;
				mObjGroups[i].SetPosition(finalpos);
                TSingleton<House>.Instance().AddTempObjGroup(mObjGroups[i]);
            }
		}
		
		/// <summary>
		/// Tears down the plan-side content and all ceilings in CeilingManager, but keeps
		/// furniture, object groups and light groups.
		/// </summary>
		public void DestroyExceptObject3D()
		{
			DestroyWinDoors();
			DestroyWallHoles();
			DestroyLights();
			DestroyPillars();
			DestroyRails();
			ClearWalls();
			DestroyRooms();
		    ClearStairBases();
		    DestroyFloorHoleAreas();
            TSingleton<CeilingManager>.Instance().RemoveAll();
		}
		
		public void AddFurniture(Furniture fur)
		{
			StaticFuncs.ListAddUnique<Furniture>(ref mFurnitures, fur);
		}

        /// <summary>
        /// 无条件创建OBJGROUP
        /// </summary>
        public void AddObjectGroup(ObjectGroup objgrp)
        {
            StaticFuncs.ListAddUnique<ObjectGroup>(ref mObjGroups, objgrp);
        }

        /// <summary>
        /// 无条件创建灯光OBJGROUP
        /// </summary>
        public void AddLightsObjectGroup(ObjectGroup objgrp)
        {
            StaticFuncs.ListAddUnique<ObjectGroup>(ref mLightsObjGroup, objgrp);
        }

        /// <summary>
        /// 获取所有的furniture
        /// </summary>
        public List<Furniture> GetFurnitures()
        {
            List<Furniture> result = new List<Furniture>();
            result.AddRange(mFurnitures);
            return result;
        }
		
		/// <summary>
		/// 获取所有的ObjectGroup
		/// </summary>
		public List<ObjectGroup> GetObjectGroups()
		{
			List<ObjectGroup> result = new List<ObjectGroup>();
			result.AddRange(mObjGroups);
            return result;
		}

        /// <summary>
        /// 获取所有的灯光Objectgroup
        /// </summary>
        public List<ObjectGroup> GetLightObjectGroups()
        {
            List<ObjectGroup> result = new List<ObjectGroup>();
            result.AddRange(mLightsObjGroup);
            return result;
        }

        public void RemoveObjectGroup(ObjectGroup objgrp)
        {
            if (mObjGroups.Contains(objgrp))
            {
                mObjGroups.Remove(objgrp);
            }
        }
		
		public bool DeleteFurniture(Furniture fur)
		{
			if(mFurnitures.Contains(fur) == true)
			{
				mFurnitures.Remove(fur);
				return true;
			}
			return false;
		}
		
		public bool DeleteObjectGroup(ObjectGroup objgrp)
		{
			if(mObjGroups.Contains(objgrp) == true)
			{
				mObjGroups.Remove(objgrp);
				return true;
			}
			return false;
		}

        public bool DeleteLightsObjectGroup(ObjectGroup objgrp)
        {
            if (mLightsObjGroup.Contains(objgrp) == true)
            {
                mLightsObjGroup.Remove(objgrp);
                return true;
            }
            return false;
        }
		
		//Detele All ObjectGroups
		public void ClearAllObjectGroups()
		{
			foreach(ObjectGroup objgrp in mObjGroups)
			{
				objgrp.DeleteMe();
			}
			mObjGroups.Clear();
		}

        public void ClearAllLightsObjectGroups()
        {
            foreach (ObjectGroup objgrp in mLightsObjGroup)
            {
                objgrp.DeleteMe();
            }
            mLightsObjGroup.Clear();
        }
		
		public void DestroySkirtintLines()
		{
			List<Room> lstRoom = GetRooms();
			for(int i=0; i<lstRoom.Count; i++)
			{
				lstRoom[i].DestroySkirtintLines();
			}
		}
		
		/// <summary>
		/// Gathers skirting lines from every room; rooms without a ceiling line are skipped in
		/// GetAllCeilingLine.
		/// </summary>
		public List<SkirtingLine> GetAllSkirtingLine()
		{
			List<SkirtingLine> lstskirtingline = new List<SkirtingLine>();
			List<Room> lstRoom = GetRooms();
			for(int i=0; i<lstRoom.Count; i++)
			{
				lstskirtingline.AddRange(lstRoom[i].GetSkirtingLines());
			}
			return lstskirtingline;
		}
		
		public List<CeilingLine> GetAllCeilingLine()
		{
			List<CeilingLine> lstceilingline = new List<CeilingLine>();
			List<Room> lstRoom = GetRooms();
			for(int i=0; i<lstRoom.Count; i++)
			{
				if(lstRoom[i].IsExistCeilingLine() == false) continue;
				CeilingLine ceilingline = lstRoom[i].GetCeilingLine();
				lstceilingline.Add(ceilingline);
			}
			return lstceilingline;
		}
		
		public void AddLight(EmLight light)
		{
			StaticFuncs.ListAddUnique<EmLight>(ref mLights, light);
		}
		
		public bool DeleteLight(EmLight light)
		{
			if(mLights.Contains(light) == true)
			{
				mLights.Remove(light);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns only groups not marked deleted; a deleted group stays in mObjGroups until it is
		/// removed.
		/// </summary>
		public List<ObjectGroup> GetAllObjGroups()
		{
			List<ObjectGroup> groups = mObjGroups.Where(objgrp => !objgrp.IsDeleted()).ToList();
			if(groups == null)
			{
				return new List<ObjectGroup>();
			}
			return groups;
		}

        public List<ObjectGroup> GetAllLightsObjGroups(bool bIgnoreVisible = false)
        {
            List<ObjectGroup> lightGroups = mLightsObjGroup.Where(objgrp => !objgrp.IsDeleted()).ToList();
            if (lightGroups == null)
            {
                return new List<ObjectGroup>();
            }
            return lightGroups;
        }

        /// <summary>
        /// Marks each non-deleted light as deleted, but leaves them in mLights, where the IsDeleted
        /// filter in GetAllLights hides them.
        /// </summary>
        public void DeleteAllLights()
	    {
	        List<EmLight> lights = GetAllLights();	        
	        for (int i = 0; i < lights.Count; i++)
	        {
	            lights[i].DeleteMe();
	        }
	    }

        /// <summary>
        /// Matches lights by their owning Room reference.
        /// </summary>
        public List<EmLight> GetLightsFromRoom(Room room)
	    {
	        List<EmLight> result = new List<EmLight>();
	        List<EmLight> lights = GetAllLights();
	        for (int i = 0; i < lights.Count; i++)
	        {
	            if (lights[i].GetOwner<Room>() == room)
	            {
	                result.Add(lights[i]);
	            }
	        }
	        return result;
	    }

		//忽略visible
		public List<EmLight> GetAllLights(bool bIgnoreVisible = false)
		{
			List<EmLight> lights = mLights.Where(light=>
				!light.IsDeleted()
			).ToList();
			if(lights == null)
			{
				return new List<EmLight>();
			}
			return lights;
		}

        //忽略visible
        public List<EmLight> GetAllSpotLights(bool bIgnoreVisible = false)
        {
            List<EmLight> lights = mLights.Where(light =>
                !light.IsDeleted() && light.GetLightType() == LightType.Spot
            ).ToList();
            if (lights == null)
            {
                return new List<EmLight>();
            }
            return lights;
        }

        //忽略visible
        public List<EmLight> GetAllAreaLights(bool bIgnoreVisible = false)
        {
            List<EmLight> lights = mLights.Where(light =>
                !light.IsDeleted() && light.GetLightType() == LightType.Area
            ).ToList();
            if (lights == null)
            {
                return new List<EmLight>();
            }
            return lights;
        }

        //忽略visible
        public List<EmLight> GetAllSpotAndPointLights(bool bIgnoreVisible = false)
        {
            List<EmLight> lights = mLights.Where(light =>
                !light.IsDeleted() && (light.GetLightType() == LightType.Spot || light.GetLightType() == LightType.Point)
            ).ToList();
            if (lights == null)
            {
                return new List<EmLight>();
            }
            return lights;
        }

	    /// <summary>
	    /// Copies the House's sun settings into a new parameter object, so later edits to it do not
	    /// touch the House.
	    /// </summary>
	    public UnrealSun.UnrealSunParameters GetCurrentUnrealSunParameters()
	    {
	        UnrealSun data = TSingleton<House>.Instance().UnrealSun;
	        var result = new UnrealSun.UnrealSunParameters()
	        {
	            AngleX = data.AngleX,
	            AngleY = data.AngleY,
	            SunColor = data.SunColor,
                Intensity = data.Intensity,
                Position = data.Postion,
	            IsActive = data.IsLightOn
	        };
	        return result;
	    }

		/// <summary>
		/// Gathers objects for export. Without bOverlook, each kind is filtered only by
		/// IsExportable(bIgnoreVisible). With bOverlook, objects must also be shown, except for
		/// furniture that is placed neither on the floor nor on a wall, which needs only to be
		/// exportable. Windows and doors are filtered by IsShow alone.
		/// </summary>
		public List<Spawn3D> GetExportableMeshes(bool bIgnoreVisible=false, bool bOverlook = false)
		{
			List<Spawn3D> spawnlist = new List<Spawn3D>();
            //Furnitures
            List<Furniture> furnitures = mFurnitures.Where(fur => {
                bool bExportable = fur.IsExportable(bIgnoreVisible);
                if (!bOverlook)  return bExportable;
                // A bitwise test on the place-type flags: any Floor or Wall bit marks the
                // furniture as one whose visibility counts.
                bool bSingle = (fur.GetSpawnInfo().GetPlaceType() & (PlaceType.Floor | PlaceType.Wall)) > 0;
                if (bExportable)
                {
                    if (!bSingle)  return true;
                    return fur.IsShow;
                }
                return false;
            }).ToList();
			for(int i=0; i<furnitures.Count; i++)
			{
				spawnlist.Add(furnitures[i]);
			}
			//WinDoors
            List<WinDoorBase> windoors = mWinDoors.Where(windoor=>windoor.IsShow).ToList();
			for(int i=0; i<windoors.Count; i++)
			{
				spawnlist.Add(windoors[i]);
			}
			//SkirtingLine
			List<SkirtingLine> skirtinglines = GetAllSkirtingLine().Where(skirtingLine=>
				skirtingLine.IsExportable(bIgnoreVisible) && (bOverlook ? skirtingLine.IsShow:true)
			).ToList();
			for(int i=0; i<skirtinglines.Count; i++)
			{
				spawnlist.Add(skirtinglines[i]);
			}
			//Pillar
			List<Pillar> pillars = mPillars.Where(pillar=>
				pillar.IsExportable(bIgnoreVisible) && (bOverlook ? pillar.IsShow:true)
			).ToList();
			for(int i=0; i<pillars.Count; i++)
			{
				spawnlist.Add(pillars[i]);
			}
            //Rail
			List<Rail> rails = mRails.Where(rail=>
                rail.IsExportable(bIgnoreVisible) && (bOverlook ? rail.IsShow:true)
            ).ToList();
			for(int i=0; i<rails.Count; i++)
			{
				spawnlist.Add(rails[i]);
			}
            //CeilingLine
            List<CeilingLine> lstCeilingLine = GetAllCeilingLine();
            lstCeilingLine = lstCeilingLine.Where(cl =>
                cl.IsExportableCeilingLine(bIgnoreVisible) && (bOverlook ? cl.IsShow : true)
            ).ToList();
            for(int i=0; i<lstCeilingLine.Count; i++)
            {
                spawnlist.Add(lstCeilingLine[i]);
            }
		    //Stair
		    List<Spawn3D> lstStair = new List<Spawn3D>();
		    for (int i = 0; i < mStairBases.Count; i++)
		    {
		        StairHandrail handRail = mStairBases[i].Handrail;
		        lstStair.AddRange(
                    handRail.GetAllObject3D().Where(rail=>
                        rail.IsExportable(bIgnoreVisible) && (bOverlook ? rail.IsShow : true)
                    ).ToList());
		    }
		    spawnlist.AddRange(lstStair);
			return spawnlist;
		}

        //根据灯的类型添加户外灯和房间灯
	    public void AutoLights(bool bReset = false)
	    {
	        foreach (KeyValuePair<int, Room> pair in mapRooms)
	        {
	            pair.Value.AutoLights(bReset);
	        }
	    }

		/// <summary>
		/// Rebuild order after an edit: sync walls and rooms, union regions from the new wall
		/// outlines, cut room polygons by those regions, reattach openings to the new walls, then
		/// mark the house dirty and due for recreation.
		/// </summary>
		public void OnFinishDraw()
		{
			UpdateFloorItems();
			UpdateRegions();
			UpdateRoomRegion();
			UpdateValidWinDoor();
			TSingleton<House>.Instance().MarkDirty(true);
			TSingleton<House>.Instance().MarkRecreate();
		}
		
		public List<Room> GetRooms()
		{
			return new List<Room>(mapRooms.Values);
		}

        /// <summary>
        /// 返回按照面积排序的房间列表
        /// </summary>
        public List<Room> GetSortedRooms()
        {
            List<Room> results = GetRooms();
            results.Sort((Room x, Room y) =>
            {
                return y.FloorAcreage.CompareTo(x.FloorAcreage);
            });
            return results;
        }
		
		public Room GetRoom(int ringId)
		{
			if(mapRooms.ContainsKey(ringId))
			{
				return mapRooms[ringId];
			}
			return null;
		}
		
		public List<Wall> GetWalls()
		{
			List<Wall> result = new List<Wall>();
			foreach(KeyValuePair<int, Wall> pair in mapWalls)
			{
				result.Add(pair.Value);
			}
			return result;
		}

		//获取本层的最外围墙体
		public List<Wall> GetOuterWalls()
		{
		    List<Wall> results = new List<Wall>();
		    List<Wall> walls = GetWalls();
		    for (int i = 0; i < walls.Count; i++)
		    {
		        if (walls[i].GetReleatedRingsCount() == 1)
		        {
                    results.Add(walls[i]);
                }

            }
		    return results;
		}

	    /// <summary>
	    /// Collects the walls of the room's outer segments and of every hole's segments; IDs with
	    /// no Wall are skipped.
	    /// </summary>
	    public List<Wall> GetWallsByRoom(Room room)
	    {
	        CppRing ring = room.ReleatedRing;
			List<int> lstSegIndex = new List<int>();
            lstSegIndex.AddRange(ring.GetSegmentIDs());
	        int[][] holeIndex = ring.GetAllHoleSegmentIDs();
	        for (int i = 0; i < holeIndex.Length; i++)
	        {
	            lstSegIndex.AddRange(holeIndex[i]);
	        }

	        List<Wall> result = new List<Wall>();
	        for (int i = 0; i < lstSegIndex.Count; i++)
	        {
	            Wall wall = GetWall(lstSegIndex[i]);
                if(wall != null)
                {
                    result.Add(wall);
                }
	        }
	        return result;
	    }
		
		public float GetStartHeight()
		{
			return mStartHeight;
		}

		//专门用于插入3D物体时根据当前楼层修改新物体的sh值
		internal void SetStartHeight(float fNewStartHeight)
		{
			float heightDis = fNewStartHeight - mStartHeight;
			if(CGMath.IsZeroFloat(heightDis, 0.001f) == false)
			{
				UpdateAllFurnituresPoisition(heightDis);
				mStartHeight = fNewStartHeight;
				UpdateDraggable2DsPosition();
			}
		}

		public float GetHeight()
		{
			return mHeight;
		}
		
		/// <summary>
		/// After the new height is stored, flues, non-special walls, ceiling and wall furniture,
		/// and stair steps are updated from it, and the house is marked for rebuild.
		/// </summary>
		public void SetHeight(float fHeight)
		{
			if(fHeight < DefaultProperty.MIN_FLOOR_HEIGHT - 0.001f)
				return;
			
			float heightDis = fHeight - mHeight;
			mHeight = fHeight;
		    UpdateFlueInfo();
            UpdateWallsHeight();
			UpdateTopFurnituresHeight(heightDis);
		    UpdateStairStepHeight();
            TSingleton<House>.Instance().MarkDirty(true);
			TSingleton<House>.Instance().MarkRecreate();
		}
		
		protected void UpdateWallsHeight()
		{
			List<Wall> lstWall = GetWalls();
			for(int i=0; i<lstWall.Count; i++)
			{
                if(!lstWall[i].IsSpecial)
                    lstWall[i].SetHeight(mHeight);
			}
		}
		
		/// <summary>
		/// Ceiling and drop-ceiling items move by the height change. Wall items move only when the
		/// floor gets lower and they sit above the new height; they are then clamped to it. For
		/// example, a change from 3.0 to 2.6 moves a ceiling item from 3.0 to 2.6 and clamps a wall
		/// item at 2.8 to 2.6. Notifications are turned off during the move and then restored.
		/// </summary>
		protected void UpdateTopFurnituresHeight(float fHeightDis)
		{
			List<Furniture> lstFur = GetFurnitures();
			for(int i=0; i<lstFur.Count; i++)
			{
				Furniture fur = lstFur[i];
                bool bNotifyAction = fur.IsNotifyAction;
                fur.IsNotifyAction = false;
                Vector3 pos = fur.GetPosition();
				PlaceType type = fur.GetSpawnInfo().GetPlaceType();
				if(type == PlaceType.Ceiling || type == PlaceType.DropCeiling)
				{
					pos.y += fHeightDis;
					fur.SetPosition(pos);
				}
				else if(type == PlaceType.Wall)
				{
					if(fHeightDis < 0)
					{
						if(pos.y > mHeight)
						{
							pos.y = mHeight;
							fur.SetPosition(pos);
						}
					}
				}
                fur.IsNotifyAction = bNotifyAction;
            }
        }
		
		//更新高度后重置所有家具坐标
		private void UpdateAllFurnituresPoisition(float fHeightDis)
		{
			List<Spawn3D> lstSpawn = new List<Spawn3D>();
			lstSpawn.AddRange(mFurnitures);
			lstSpawn.AddRange(mLights);
            lstSpawn.AddRange(mObjGroups);
            lstSpawn.AddRange(mLightsObjGroup);
            lstSpawn.AddRange(mPillars);
			
			for(int i=0; i<lstSpawn.Count; i++)
			{
				Spawn3D spawn = lstSpawn[i];			
				if(spawn == null || spawn.IsDeleted())
					continue;

                bool bIsNotifyAction = spawn.IsNotifyAction;
                spawn.IsNotifyAction = false;
                Vector3 pos = spawn.GetPosition();
                pos.y += fHeightDis;
                spawn.SetPosition(pos);
                spawn.IsNotifyAction = bIsNotifyAction;
            }
		}
		
		private void UpdateDraggable2DsPosition()
		{
			for(int i=0; i<mWinDoors.Count; i++)
			{
				mWinDoors[i].UpdatePosition();
			}			
            for (int i = 0; i < mRails.Count; i++)
            {
                mRails[i].UpdatePosition();
            }                   
        }

		/// <summary>
		/// Mirrors the layer and the flues, pillars and stairs across a line through center, then
		/// runs OnFinishDraw so walls, rooms and openings follow the mirrored layer. For Vertical,
		/// pos - 2(pos.y - cy)·up reflects across the horizontal line y = cy; with cy = 2, the
		/// point (1,5) becomes (1,-1).
		/// </summary>
		public void TurnOver2DObj(Vector2 center, TurnOverType type)
		{
			switch(type)
			{
				case TurnOverType.Vertical:
					OpLayer.TurnOverVertical(center);

				    List<Flue> flues = GetFlues();
				    for (int i = 0; i < flues.Count; i++)
				    {
				        Vector2 pos = flues[i].Get2DPos();
				        Vector2 newPos = pos - 2.0f*(pos.y - center.y)*Vector2.up;
				        flues[i].SetvPos(newPos);
				    }
				    List<Pillar> pillars = GetPillars();
                    for (int i = 0; i < pillars.Count; i++)
                    {
                        Vector2 pos = pillars[i].Get2DPos();
                        Vector2 newPos = pos - 2.0f * (pos.y - center.y) * Vector2.up;
                        pillars[i].SetPos(newPos);
                    }  
				    List<StairBase> stairs = GetStairBases();
				    for (int i = 0; i < stairs.Count; i++)
				    {
				        Vector2 pos = stairs[i].Get2DPos();
				        Vector2 newPos = pos - 2.0f * (pos.y - center.y) * Vector2.up;
				        stairs[i].SetvPos(newPos);
				    }
				    break;
				// Horizontal reflects across the vertical line x = cx; with cx = 2, the point
				// (5,1) becomes (-1,1).
				case TurnOverType.Horizontal:
					OpLayer.TurnOverHorizontal(center);

                    List<Flue> flues1 = GetFlues();
				    for (int i = 0; i < flues1.Count; i++)
				    {
				        Vector2 pos = flues1[i].Get2DPos();
				        Vector2 newPos = pos - 2.0f * (pos.x - center.x) * Vector2.right;
				        flues1[i].SetvPos(newPos);
				    }
                    List<Pillar> pillars1 = GetPillars();
                    for (int i = 0; i < pillars1.Count; i++)
                    {
                        Vector2 pos = pillars1[i].Get2DPos();
                        Vector2 newPos = pos - 2.0f * (pos.x - center.x) * Vector2.right;
                        pillars1[i].SetPos(newPos);
                    }
                    List<StairBase> stairs1 = GetStairBases();
                    for (int i = 0; i < stairs1.Count; i++)
                    {
                        Vector2 pos = stairs1[i].Get2DPos();
                        Vector2 newPos = pos - 2.0f * (pos.x - center.x) * Vector2.right;
                        stairs1[i].SetvPos(newPos);
                    }
                    break;
			}
			OnFinishDraw();
		}

		public void TurnOver3DObj(Vector2 center, TurnOverType type)
		{
			switch(type)
			{
				// The plan position is reflected in 2D, and only the z coordinate of its 3D
				// conversion is written back, so x and height are kept.
				case TurnOverType.Vertical:
					for(int i=0; i<mFurnitures.Count; i++)
					{
						Vector3 pos3 = mFurnitures[i].GetPosition();
                        Vector2 pos = CGMath.Vector3ToVector2(pos3);
						Vector2 vReflect = pos - 2.0f * (pos.y - center.y) * Vector2.up;
                        Vector3 vNew = new Vector3(pos3.x, pos3.y, CGMath.Vector2ToVector3(vReflect).z);

                        mFurnitures[i].SetPosition(vNew);
					}
					for(int i=0; i<mLights.Count; i++)
					{
                        Vector3 pos3 = mLights[i].GetPosition();
                        Vector2 pos = CGMath.Vector3ToVector2(pos3);
                        Vector2 vReflect = pos - 2.0f * (pos.y - center.y) * Vector2.up;
                        Vector3 vNew = new Vector3(pos3.x, pos3.y, CGMath.Vector2ToVector3(vReflect).z);
                        mLights[i].SetPosition(vNew);
				    }
					break;
				case TurnOverType.Horizontal:
					for(int i=0; i<mFurnitures.Count; i++)
					{
                        Vector3 pos3 = mFurnitures[i].GetPosition();
                        Vector2 pos = CGMath.Vector3ToVector2(pos3);
                        // Horizontal flip mirrors x in the plan; only the x from the
                        // conversion is written back, and z and height are kept.
                        Vector2 vReflect = pos - 2.0f * (pos.x - center.x) * Vector2.right;
                        Vector3 vNew = new Vector3(CGMath.Vector2ToVector3(vReflect).x, pos3.y, pos3.z);

                        mFurnitures[i].SetPosition(vNew);
					}
					for(int i=0; i<mLights.Count; i++)
					{
                        Vector3 pos3 = mLights[i].GetPosition();
                        Vector2 pos = CGMath.Vector3ToVector2(pos3);
                        Vector2 vReflect = pos - 2.0f * (pos.x - center.x) * Vector2.right;
                        Vector3 vNew = new Vector3(CGMath.Vector2ToVector3(vReflect).x, pos3.y, pos3.z);

                        mLights[i].SetPosition(vNew);
					}
					break;
			}
		}

	    public List<FloorHoleArea> GetFloorHoleAreas()
	    {
	        return new List<FloorHoleArea>(mFloorHoleAreas);
	    }

	    public void AddFloorHoleArea(FloorHoleArea area)
	    {
	        StaticFuncs.ListAddUnique<FloorHoleArea>(ref mFloorHoleAreas, area);
	    }

	    /// <summary>
	    /// Marks the area deleted before removing it from the list.
	    /// </summary>
	    public void DeleteFloorHoleArea(FloorHoleArea area)
	    {
	        area.DeleteMe();
	        mFloorHoleAreas.Remove(area);
        }

	    /// <summary>
	    /// Writes every area under one FloorHole element, each as a FloorHoleArea child; unlike the
	    /// other writers, there is no IsDeleted check.
	    /// </summary>
	    protected void SerializeOutFloorHoleAreas(XmlDocument doc, XmlNode parent)
	    {
	        XmlNode windoorsNode = doc.CreateNode(XmlNodeType.Element, "FloorHole", null);
	        parent.AppendChild(windoorsNode);
	        for (int i = 0; i < mFloorHoleAreas.Count; ++i)
	        {
	            XmlNode node = doc.CreateNode(XmlNodeType.Element, "FloorHoleArea", null);
	            windoorsNode.AppendChild(node);
	            mFloorHoleAreas[i].SerializeOut(doc,node);
	        }
	    }

	    /// <summary>
	    /// Existing areas are deleted first; areas whose SerializeIn fails are not added.
	    /// </summary>
	    protected void SerializeInFloorHoleAreas(XmlDocument doc, XmlNode parent)
	    {
	        DestroyFloorHoleAreas();
	        XmlNode windoorsNode = parent.SelectSingleNode("FloorHole");
	        if (windoorsNode != null)
	        {
	            XmlNodeList list = windoorsNode.SelectNodes("FloorHoleArea");
	            for (int i = 0; i < list.Count; ++i)
	            {
	                FloorHoleArea area = new FloorHoleArea(this);
	                if (area.SerializeIn(doc, list[i]))
	                {
	                    AddFloorHoleArea(area);
	                }
	            }
	        }
	    }

		/// <summary>
		/// Writes the 2D plan data and then the 3D content as siblings under the same parent; the
		/// readers find each section by element name.
		/// </summary>
		override public void SerializeOut(XmlDocument doc, XmlNode parent)
		{
            SerializeOut2DData(doc, parent);
			SerializeOut3DData(doc, parent);
		}
        
        protected void SerializeOut2DData(XmlDocument doc, XmlNode parent)
        {
            SerializeOutStartHeight(doc, parent);
            SerializeOutHeight(doc, parent);
            SerializeOutBgImgPath(doc, parent);
            SerializeOutPlottingScale(doc, parent);
            SerializeOutPlottingBgCenter(doc, parent);
            SerializeOutPlottingTurnOverType(doc, parent);
            //图层
            SerializeOutOperation(doc, parent);
            //rooms
            SerializeOutRooms(doc, parent);
            //walls
            SerializeOutWalls(doc, parent);
            SerializeOutPolygons(doc, parent);
            //窗户
            SerializeOutWinDoors(doc, parent);
            //孔洞
            SerializeOutWallHoles(doc, parent);
            //挡杆
            SerializeOutRails(doc, parent);
            //柱子
            SerializeOutPillars(doc, parent);
            //烟筒
            SerializeOutFlues(doc, parent);
            //楼梯
            SerializeOutStairBases(doc, parent);
            //楼梯孔
            SerializeOutFloorHoleAreas(doc, parent);    
            //墙遮挡
            SerializeOutWallCover(doc, parent);
        }

        protected void SerializeOut3DData(XmlDocument doc, XmlNode parent)
        {
            SerializeOutSkirtingLineMat(doc, parent);

            //家具
            SerializeOutFurnitures(doc, parent);
            //bogroup
            SerializeOutObjGroups(doc, parent);

            //灯光
            m_HSLightGroupMgr.SerializeOutCurrentLightAPPlyType(doc, parent, this);
            m_HSLightGroupMgr.SerializeOutLightGroup(doc, parent);
            m_HSLightGroupMgr.SerializeOutCurrentLightGroup(doc, parent);
        }

        protected void SerializeOutStartHeight(XmlDocument doc, XmlNode parent)
		{
			// "f3" keeps three decimals, so a height of 2.8 is written as 2.800.
			XmlWrapper.CreateNode(doc, parent, "StartHeight", mStartHeight.ToString("f3"));
		}
		protected void SerializeOutHeight(XmlDocument doc, XmlNode parent)
		{
			XmlWrapper.CreateNode(doc, parent, "Height", mHeight.ToString("f3"));
		}

        protected void SerializeOutBgImgPath(XmlDocument doc, XmlNode parent)
        {
            XmlWrapper.CreateNode(doc, parent, "BgImgPath", mBackgroundPath);
        }

        protected void SerializeOutPlottingScale(XmlDocument doc, XmlNode parent)
        {
            XmlWrapper.CreateNode(doc, parent, "PlottingScale", mBgPixelPerMeter.ToString("f3"));
        }
		
		protected void SerializeOutPlottingBgCenter(XmlDocument doc, XmlNode parent)
		{
			XmlWrapper.CreateVector2Node(doc, parent, "PlottingBgCenter", mBgCenter);
		}
        protected void SerializeOutPlottingTurnOverType(XmlDocument doc, XmlNode parent)
        {
            // Writes the enum name, which SerializeInBgTurnOverType compares against the names of
            // Vertical and Horizontal.
            XmlWrapper.CreateNode(doc, parent, "PlottingTurnOverType", mTurnOverType.ToString());
        }

		/// <summary>
		/// No node is written without a material; the reader then leaves the current material in
		/// place.
		/// </summary>
		protected void SerializeOutSkirtingLineMat(XmlDocument doc, XmlNode parent)
		{
			if(mSkirtingLineMat != null)
			{
				XmlWrapper.CreateMaterialNode(doc, parent, "SkirtingLineMat", mSkirtingLineMat);
			}
		}

		protected void SerializeOutOperation(XmlDocument doc, XmlNode parent)
		{
		    XmlNode node = doc.CreateNode(XmlNodeType.Element, "Operation", null);
		    parent.AppendChild(node);
            OpLayer.SerializeOut(doc, node);
		}
		
		/// <summary>
		/// The room, wall and opening writers skip entries already marked deleted.
		/// </summary>
		protected void SerializeOutRooms(XmlDocument doc, XmlNode parent)
		{
		    XmlNode roomsNode = doc.CreateNode(XmlNodeType.Element, "Rooms", null);
		    parent.AppendChild(roomsNode);
		    foreach (KeyValuePair<int, Room> pair in mapRooms)
		    {
		        if (pair.Value.IsDeleted())
		            continue;
		        pair.Value.SerializeOut(doc, roomsNode);
		    }
		}
		
		protected void SerializeOutWalls(XmlDocument doc, XmlNode parent)
		{
            XmlNode wallsNode = doc.CreateNode(XmlNodeType.Element, "Walls", null);
            parent.AppendChild(wallsNode);
            foreach (KeyValuePair<int, Wall> pair in mapWalls)
            {
                if (pair.Value.IsDeleted())
                    continue;
                pair.Value.SerializeOut(doc, wallsNode);
            }
		}

		/// <summary>
		/// The Polygons section holds each room's drop-ceiling polygons, read back by
		/// SerializeInPolygons.
		/// </summary>
		protected void SerializeOutPolygons(XmlDocument doc, XmlNode parent)
		{
            XmlNode polygonsNode = doc.CreateNode(XmlNodeType.Element, "Polygons", null);
            parent.AppendChild(polygonsNode);
            foreach (KeyValuePair<int, Room> pair in mapRooms)
            {
                if (pair.Value.IsDeleted())
                    continue;
                pair.Value.SerializeOutDropCeilingPolygon(doc, polygonsNode);                
            }
		}

	    protected void SerializeOutWinDoors(XmlDocument doc, XmlNode parent)
	    {
	        XmlNode windoorsNode = XmlWrapper.CreateSubNode(doc, parent, "WinDoors");
	        for (int i = 0; i < mWinDoors.Count; ++i)
	        {
	            if (mWinDoors[i].IsDeleted())
	                continue;
	            XmlNode node = XmlWrapper.CreateSubNode(doc, windoorsNode, "WinDoor");
	            mWinDoors[i].SerializeOut(doc, node);
	        }
	    }

	    protected void SerializeOutWallHoles(XmlDocument doc, XmlNode parent)
	    {
	        XmlNode holesNode = XmlWrapper.CreateSubNode(doc, parent, "WallHoles");
	        for (int i = 0; i < mWallHoles.Count; ++i)
	        {
	            if (mWallHoles[i].IsDeleted())
	                continue;
	            XmlNode node = XmlWrapper.CreateSubNode(doc, holesNode, "WallHole");
	            mWallHoles[i].SerializeOut(doc, node);
	        }
	    }

		protected void SerializeOutRails(XmlDocument doc, XmlNode parent)
		{
			XmlNode railsNode = XmlWrapper.CreateSubNode(doc, parent, "Rails");
			for(int i=0; i<mRails.Count; i++)
			{
				if(mRails[i].IsDeleted())
					continue;
				XmlNode railNode = XmlWrapper.CreateSubNode(doc, railsNode, "Rail");
				mRails[i].SerializeOut(doc, railNode);
			}
		}

	    protected void SerializeOutPillars(XmlDocument doc, XmlNode parent)
	    {
	        XmlNode pillarsNode = XmlWrapper.CreateSubNode(doc, parent, "Pillars");
	        for (int i = 0; i < mPillars.Count; ++i)
	        {
	            if (mPillars[i].IsDeleted())
	                continue;
	            XmlNode pillarNode = XmlWrapper.CreateSubNode(doc, pillarsNode, "Pillar");
	            mPillars[i].SerializeOut(doc, pillarNode);
	        }
	    }

        protected void SerializeOutFlues(XmlDocument doc, XmlNode parent)
	    {
	        XmlNode flusNode = XmlWrapper.CreateSubNode(doc, parent, "Flues");
	        for (int i = 0; i < mFlues.Count; ++i)
	        {
	            if (mFlues[i].IsDeleted())
	                continue;
	            XmlNode flueNode = XmlWrapper.CreateSubNode(doc, flusNode, "Flue");
	            mFlues[i].SerializeOut(doc, flueNode);
	        }
	    }

	    protected void SerializeOutStairBases(XmlDocument doc, XmlNode parent)
	    {
	        XmlNode stairNode = XmlWrapper.CreateSubNode(doc, parent, "StairBases");
	        for (int i = 0; i < mStairBases.Count; ++i)
	        {
	            if (mStairBases[i].IsDeleted())
	                continue;
	            XmlNode node = XmlWrapper.CreateSubNode(doc, stairNode, "StairBase");
	            // The stair type name is written as an attribute, so the reader can pick the
	            // subclass before calling its SerializeIn.
	            XmlWrapper.CreateAttribute(doc, node, "Type", mStairBases[i].GetStairType().ToString());
                mStairBases[i].SerializeOut(doc, node);
	        }
        }
		
		protected void SerializeOutFurnitures(XmlDocument doc, XmlNode parent)
		{
			XmlNode furnituresNode = XmlWrapper.CreateSubNode(doc, parent, "Furnitures");
			for(int i=0; i<mFurnitures.Count; i++)
			{
				if(mFurnitures[i].IsDeleted() == true)
					continue;
				
				XmlNode furnitureNode = XmlWrapper.CreateSubNode(doc, furnituresNode, "Furniture");
				mFurnitures[i].SerializeOut(doc, furnitureNode);
            }
		}
		
		protected void SerializeOutObjGroups(XmlDocument doc, XmlNode parent)
		{
			XmlNode objgrpsNode = XmlWrapper.CreateSubNode(doc, parent, "ObjGroups");
			for(int i=0; i<mObjGroups.Count; i++)
			{
				if(mObjGroups[i].IsDeleted() == true)
					continue;
				
				XmlNode objgrpNode = XmlWrapper.CreateSubNode(doc, objgrpsNode, "ObjGroup");
				mObjGroups[i].SerializeOut(doc, objgrpNode);
			}
		}
		protected void SerializeOutWallCover(XmlDocument doc, XmlNode parent)
        {
		    XmlNode node = doc.CreateNode(XmlNodeType.Element, "UpWallCover", null);
		    parent.AppendChild(node);
            mUpWallCover.SerializeOut(doc, node);

            XmlNode node1 = doc.CreateNode(XmlNodeType.Element, "DownWallCover", null);
            parent.AppendChild(node1);
            mDownWallCover.SerializeOut(doc, node1);

        }

		/// <summary>
		/// Clears the floor, then dispatches by the "version" node: a missing or empty version, or
		/// a number up to 1000, loads with the V1000 reader, for example "900". A larger number
		/// such as "1001" throws LoadFloorException, and non-numeric text makes int.Parse throw.
		/// </summary>
		public System.Collections.IEnumerator SerializeInCoroutine(XmlDocument doc, XmlNode parent)
		{
		    ForceDestroy();
            string strVersion = XmlWrapper.GetNodeValue(parent, "version");
		    if (string.IsNullOrEmpty(strVersion)
		        || int.Parse(strVersion) <= 1000)
		    {
		        yield return SerializeInV1000(doc, parent);
		    }
		    else
		    {
		        throw new LoadFloorException("Invaild Floor Version ！" + strVersion);
		    }
		}

        /// <summary>
        /// Same version check, but it does not clear the floor first and loads only the 2D subset.
        /// </summary>
        public System.Collections.IEnumerator SerialzeInForSmartHome(XmlDocument doc, XmlNode parent)
        {
            string strVersion = XmlWrapper.GetNodeValue(parent, "version");
            if (string.IsNullOrEmpty(strVersion)
                || int.Parse(strVersion) <= 1000)
            {
                yield return SerializeInV1000ForSmartHome(doc, parent);
            }
            else
            {
                throw new LoadFloorException("Invaild Floor Version ！" + strVersion);
            }
        }

	    /// <summary>
	    /// When the caller's coroutine runner runs each yielded IEnumerator to completion, the
	    /// whole 2D plan is loaded before any 3D content.
	    /// </summary>
	    private System.Collections.IEnumerator SerializeInV1000(XmlDocument doc, XmlNode parent)
	    {
	        yield return SerializeIn2DData(doc, parent);
	        yield return SerializeIn3DData(doc, parent);
        }

	    protected System.Collections.IEnumerator SerializeInV1000ForSmartHome(XmlDocument doc, XmlNode parent)
        {
	        yield return SerializeIn2DDataForSmartHome(doc, parent);
	    }
		
		/// <summary>
		/// Order matters. The layer is read first and a failure throws. Rooms and walls come next;
		/// drop-ceiling polygons need the rooms to exist, because they refer to them by index.
		/// OnLoadFromFile then rebuilds walls, rooms and regions from the layer, and openings,
		/// which attach to walls, are read only after that.
		/// </summary>
		protected System.Collections.IEnumerator SerializeIn2DData(XmlDocument doc, XmlNode parent)
		{
		    if (!SerializeInOperationLayer(doc, parent))
		    {
		        throw new LoadFloorException("Failed to SerializeInOperationLayer ! ");                
            }

            //hight
            SerializeInFloorStartHeight(parent);
            SerializeInFloorHeight(parent);
            SerializeInBgImgPath(parent);
            SerializeInBgPixelPerMeter(parent);
            SerializeInPlottingBgCenter(parent);
            SerializeInBgTurnOverType(parent);
            yield return 0;
			
			yield return SerializeInRooms(doc, parent);			
			SerializeInWalls(doc, parent);

			yield return 0;//Very important !
			
			SerializeInPolygons(doc, parent);
			OnLoadFromFile();
			yield return 0;//Very important !
			//windoors  这里可能要针对墙做偏移
			SerializeInWinDoors(doc, parent);	
			yield return 0;//Very important !
			SerializeInWallHoles(doc, parent);			
			SerializeInRails(doc, parent);
			SerializeInPillars(doc, parent);
            SerializeInFlues(doc, parent);
			SerializeInStairBases(doc, parent);
		    SerializeInFloorHoleAreas(doc, parent);
            SerializeInWallCover(doc, parent);
            // Clears the old-layer conversion data; mRingPolyMap is left empty for the next load.
            ClearLayerConvertData();
		}

        /// <summary>
        /// A reduced load of the layer, heights, rooms, walls and openings. Unlike
        /// SerializeIn2DData, it runs no OnLoadFromFile rebuild and reads no background, polygons,
        /// holes, stairs or covers.
        /// </summary>
        protected System.Collections.IEnumerator SerializeIn2DDataForSmartHome(XmlDocument doc, XmlNode parent)
        {
            if (!SerializeInOperationLayer(doc, parent))
            {
                throw new LoadFloorException("Failed to SerializeInOperationLayer ! ");
            }

            //hight
            SerializeInFloorStartHeight(parent);
            SerializeInFloorHeight(parent);
            yield return 0;

            yield return SerializeInRoomsForSmartHome(doc, parent);
            SerializeInWalls(doc, parent);

            yield return 0;//Very important !
            //windoors  这里可能要针对墙做偏移
            SerializeInWinDoorsForSmartHome(doc, parent);
            yield return 0;//Very important !
        }

        /// <summary>
        /// Runs only for 3D house types. The content lists are emptied without destroying their
        /// objects, and auto lighting is turned off in every room before furniture, groups and
        /// light groups are read.
        /// </summary>
        protected System.Collections.IEnumerator SerializeIn3DData(XmlDocument doc, XmlNode parent)
        {
            SerializeInSkirtingLineMat(parent);

            HouseType eHouseType = TSingleton<House>.Instance().GetHouseType();
            if (HouseType.e_3DType == eHouseType)
            {
				mFurnitures.Clear();
				mLights.Clear();
                mObjGroups.Clear();
                mLightsObjGroup.Clear();
                foreach (var pair in mapRooms)
                {
					pair.Value.DisableAutoLight();
                }
                yield return 0;
                yield return SerializeInFurnitures(doc, parent);
                SerializedInObjGroups(doc, parent);
                yield return 0;
                m_HSLightGroupMgr.SerializeInCurrentGroupLights(doc, parent);
                m_HSLightGroupMgr.SerializeInGroupLights(doc, parent);                
            }          
        }

        /// <summary>
        /// New-format layers are read directly into OpLayer. Older ones are first read into an
        /// OperationLayer, with nested rings cut out, and then replayed segment by segment into
        /// OpLayer. A missing Operation node logs a warning and returns false.
        /// </summary>
        protected bool SerializeInOperationLayer(XmlDocument doc, XmlNode parent)
        {
            XmlNode layerNode = parent.SelectSingleNode("Operation");
            if (layerNode != null)
            {
                if (TSingleton<House>.Instance().IsNewLayerVersion())
                {
                    OpLayer.SerializeIn(layerNode);
                }
                else
                {
                    if (!SerializeInOldLayer(doc, layerNode))
                    {
                        return false;
                    }
                    InitLayerByOldLayer();
                }
            }
            else
            {
                Debug.LogWarning("OperationNode = null !");
                return false;
            }
            return true;
        }
        /// <summary>
        /// A missing start height loads as 0 and a missing height as
        /// DefaultProperty.MIN_FLOOR_HEIGHT; both otherwise go through float.Parse.
        /// </summary>
        protected void SerializeInFloorStartHeight(XmlNode parent)
        {
            string strStartHeight = XmlWrapper.GetNodeValue(parent, "StartHeight");
            if (string.IsNullOrEmpty(strStartHeight))
            {
                mStartHeight = 0.0f;
            }
            else
            {
                mStartHeight = float.Parse(strStartHeight);
            }
        }

		protected void SerializeInFloorHeight(XmlNode parent)
		{
			string strHeight = XmlWrapper.GetNodeValue(parent, "Height");
			if(string.IsNullOrEmpty(strHeight))
            {
                mHeight = DefaultProperty.MIN_FLOOR_HEIGHT;
            }
            else
            {
                mHeight = float.Parse(strHeight);
            }
		}		

        /// <summary>
        /// Empty values leave the current path and scale in place instead of clearing them.
        /// </summary>
        protected void SerializeInBgImgPath(XmlNode parent)
        {
            string strBgPath = XmlWrapper.GetNodeValue(parent, "BgImgPath");
            if (!string.IsNullOrEmpty(strBgPath))
                mBackgroundPath = strBgPath;
        }

        protected void SerializeInBgPixelPerMeter(XmlNode parent)
        {
            string strGgPixelPerMeter = XmlWrapper.GetNodeValue(parent, "PlottingScale");
            if (!string.IsNullOrEmpty(strGgPixelPerMeter))
                mBgPixelPerMeter = float.Parse(strGgPixelPerMeter);
        }
		
		protected void SerializeInPlottingBgCenter(XmlNode parent)
		{
			Vector2 center;
			if(XmlWrapper.GetVector2(parent, "PlottingBgCenter", out center))
			{
				mBgCenter = center;
			}
		}
        /// <summary>
        /// Any value that is neither Vertical nor Horizontal, including a missing node, resets the
        /// type to None.
        /// </summary>
        protected void SerializeInBgTurnOverType(XmlNode parent)
        {
            string strType = XmlWrapper.GetNodeValue(parent, "PlottingTurnOverType");
            if(strType == TurnOverType.Vertical.ToString())
            {
                mTurnOverType = TurnOverType.Vertical;
            }
            else if(strType == TurnOverType.Horizontal.ToString())
            {
                mTurnOverType = TurnOverType.Horizontal;
            }
            else
            {
                mTurnOverType = TurnOverType.None;
            }                
        }
		
		protected void SerializeInSkirtingLineMat(XmlNode parent)
		{
			EmMaterial material = null;
			if(XmlWrapper.GetMaterial(parent, "SkirtingLineMat", out material))
			{
				mSkirtingLineMat = material;
			}
		}

        /// <summary>
        /// Clears existing rooms, then keys each room that loads by its ring ID. A later room with
        /// the same ring ID replaces an earlier one, and the coroutine yields once after each
        /// loaded room.
        /// </summary>
        protected System.Collections.IEnumerator SerializeInRooms(XmlDocument doc, XmlNode parent)
        {
            ClearRooms();
            XmlNode roomsNode = parent.SelectSingleNode("Rooms");
            if (roomsNode != null)
            {
                XmlNodeList list = roomsNode.SelectNodes("Room");
                if (list != null)
                {
                    foreach (XmlNode node in list)
                    {
                        var newRoom = new Room(this);
                        if (newRoom.SerializeIn(doc, node))
                        {
                            mapRooms[newRoom.ReleatedRing.GetID()] = newRoom;
                            yield return 0;
                        }
                    }
                }
            }
        }

        protected System.Collections.IEnumerator SerializeInRoomsForSmartHome(XmlDocument doc, XmlNode parent)
        {
            ClearRooms();
            XmlNode roomsNode = parent.SelectSingleNode("Rooms");
            if (roomsNode != null)
            {
                XmlNodeList list = roomsNode.SelectNodes("Room");
                if (list != null)
                {
                    foreach (XmlNode node in list)
                    {
                        var newRoom = new Room(this);
                        if (newRoom.SerializeInForSmartHome(doc, node))
                        {
                            mapRooms[newRoom.ReleatedRing.GetID()] = newRoom;
                            yield return 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each wall is read inside its own try block, so a bad wall is logged and skipped while
        /// the rest still load. Walls are keyed by segment ID, and a duplicate ID keeps the last
        /// wall read.
        /// </summary>
        protected void SerializeInWalls(XmlDocument doc, XmlNode parent)
        {
            ClearWalls();//Attention !!!
            XmlNode wallsNode = parent.SelectSingleNode("Walls");
            if (wallsNode != null)
            {
                XmlNodeList list = wallsNode.SelectNodes("Wall");
                if (list != null)
                {
                    foreach (XmlNode node in list)
                    {
                        var newWall = new Wall(this);
                        try
                        {
                            if (newWall.SerializeIn(doc, node))
                            {
                                mapWalls[newWall.Segment.GetID()] = newWall;
                            }
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("[Floor.SerializeIn] get invalid wall data, skip: " + GetName() + ", wall " + newWall.GetName() + "\n" + ex.Message + "\n" + ex.StackTrace);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs only when a Polygons element with Polygon children exists; all ceilings in
        /// CeilingManager are removed first. Only nodes of type DropCeiling are rebuilt, and
        /// ownerIndex is an index into the GetRooms list; text that does not parse leaves index at
        /// 0. A drop ceiling whose AttachRoom ends up null is not added to any room. The house is
        /// marked dirty for each node, and the drop-ceiling rings once at the end.
        /// </summary>
        protected void SerializeInPolygons(XmlDocument doc, XmlNode parent)
        {
            XmlNode polygonsNode = parent.SelectSingleNode("Polygons");
            if (polygonsNode != null)
            {
                XmlNodeList list = polygonsNode.SelectNodes("Polygon");
                if (list != null)
                {
                    TSingleton<CeilingManager>.Instance().RemoveAll();
                    foreach (XmlNode polygonnode in list)
                    {
                        if (XmlWrapper.GetNodeValue(polygonnode, "type") == "DropCeiling")
                        {
                            Room parentroom = null;
                            if (polygonnode.SelectSingleNode("ownerIndex") != null)
                            {
                                int index;
                                int.TryParse(polygonnode.SelectSingleNode("ownerIndex").InnerText, out index);
                                parentroom = GetRooms()[index];
                            }
                            DropCeiling newDropCeils = new DropCeiling(parentroom);
                            newDropCeils.SerializeIn(doc, polygonnode);
                            if (newDropCeils.AttachRoom != null)
                            {
                                newDropCeils.AttachRoom.AddDropCeil(newDropCeils);
                            }
                        }
                            
                        TSingleton<House>.Instance().MarkDirty(true);
                    }
                    TSingleton<DropCeilOpera>.Instance().DropCeilsRingMarkDirty(this);
                }
            }
        }

        /// <summary>
        /// Creates each opening from its "type" attribute through Drag2DInfo.CreateEmpty. Types
        /// that do not produce a WinDoorBase are logged and skipped, the optional "name" attribute
        /// is applied before reading, and only openings that read successfully are added.
        /// </summary>
        protected void SerializeInWinDoors(XmlDocument doc, XmlNode parent)
	    {
	        DestroyWinDoors();
	        XmlNode windoorsNode = parent.SelectSingleNode("WinDoors");
	        if (windoorsNode != null)
	        {
	            XmlNodeList list = windoorsNode.SelectNodes("WinDoor");
	            if (list != null)
	            {
	                foreach (XmlNode windoorNode in list)
	                {
                        WinDoorBase newWindoor = Drag2DInfo.CreateEmpty(windoorNode.Attributes["type"].Value) as WinDoorBase;
                        if (newWindoor == null)
	                    {
	                        Debug.LogWarning("[Floor.SerializeIn] Invalid windoor read!");
	                        continue;
	                    }
	                    if (windoorNode.Attributes["name"] != null)
	                    {
	                        string strName = windoorNode.Attributes["name"].Value;
	                        newWindoor.SetName(strName);
	                    }
	                    if (newWindoor.SerializeIn(doc, windoorNode))
	                    {
	                        AddWinDoor(newWindoor);
	                    }
	                }
	            }
	        }
	    }
        protected void SerializeInWinDoorsForSmartHome(XmlDocument doc, XmlNode parent)
        {
            DestroyWinDoors();
            XmlNode windoorsNode = parent.SelectSingleNode("WinDoors");
            if (windoorsNode != null)
            {
                XmlNodeList list = windoorsNode.SelectNodes("WinDoor");
                if (list != null)
                {
                    foreach (XmlNode windoorNode in list)
                    {
                        WinDoorBase newWindoor = Drag2DInfo.CreateEmpty(windoorNode.Attributes["type"].Value) as WinDoorBase;
                        if (newWindoor == null)
                        {
                            Debug.LogWarning("[Floor.SerializeIn] Invalid windoor read!");
                            continue;
                        }
                        if (windoorNode.Attributes["name"] != null)
                        {
                            string strName = windoorNode.Attributes["name"].Value;
                            newWindoor.SetName(strName);
                        }
                        if (newWindoor.SerializeInForSmartHome(doc, windoorNode, this))
                        {
                            AddWinDoor(newWindoor);
                        }
                    }
                }
            }
        }

	    /// <summary>
	    /// Existing holes are marked deleted through ClearWallHoles rather than destroyed through
	    /// SpawnManager, then holes are built from their type attribute as windows and doors are.
	    /// </summary>
	    protected void SerializeInWallHoles(XmlDocument doc, XmlNode parent)
	    {
            ClearWallHoles();
	        XmlNode wallHolesNode = parent.SelectSingleNode("WallHoles");
	        if (wallHolesNode != null)
	        {
	            XmlNodeList list = wallHolesNode.SelectNodes("WallHole");
	            if (list != null)
	            {
	                foreach (XmlNode windoorNode in list)
	                {
                        WallHole newWallHole = Drag2DInfo.CreateEmpty(windoorNode.Attributes["type"].Value) as WallHole;
                        if (newWallHole == null)
	                    {
	                        Debug.LogWarning("[Floor.SerializeIn] Invalid windoor read!");
	                        continue;
	                    }
	                    if (windoorNode.Attributes["name"] != null)
	                    {
	                        string strName = windoorNode.Attributes["name"].Value;
	                        newWallHole.SetName(strName);
	                    }
	                    if (newWallHole.SerializeIn(doc, windoorNode))
	                    {
	                        AddWallHole(newWallHole);
	                    }
	                }
	            }
	        }
        }

		protected void SerializeInRails(XmlDocument doc, XmlNode parent)
		{
			DestroyRails();
			XmlNode railsNode = parent.SelectSingleNode("Rails");
			if(railsNode != null)
			{
				XmlNodeList list = railsNode.SelectNodes("Rail");
				if(list != null)
				{
					foreach(XmlNode railNode in list)
					{
                        Rail newRail = Drag2DInfo.CreateEmpty(railNode.Attributes["type"].Value) as Rail;
                        if(newRail == null)
						{
							Debug.LogWarning("[Floor.SerializeIn] Invalid Rail read!");
							continue;
						}
						if(railNode.Attributes["name"] != null)
						{
							string strName = railNode.Attributes["name"].Value;
							newRail.SetName(strName);
						}
						if(newRail.SerializeIn(doc, railNode))
						{
							AddRail(newRail);
						}
					}
				}
			}
		}

	    /// <summary>
	    /// Pillars are created empty by PillarOperation for this floor and kept only if they read
	    /// successfully.
	    /// </summary>
	    protected void SerializeInPillars(XmlDocument doc, XmlNode parent)
	    {
	        DestroyPillars();
	        XmlNode pillarsNode = parent.SelectSingleNode("Pillars");
	        if (pillarsNode != null)
	        {
	            XmlNodeList list = pillarsNode.SelectNodes("Pillar");
	            if (list != null)
	            {
	                foreach (XmlNode pillarNode in list)
	                {
						Pillar newPillar = TSingleton<PillarOperation>.Instance().CreateEmptyPillar(this);
						if (newPillar.SerializeIn(doc, pillarNode))
						{
							AddPillar(newPillar);
						}		                    

	                }
	            }
	        }
	    }

        protected void SerializeInFlues(XmlDocument doc, XmlNode parent)
	    {
	        ClearFlues();
	        XmlNode fluesNode = parent.SelectSingleNode("Flues");
	        if (fluesNode != null)
	        {
	            XmlNodeList list = fluesNode.SelectNodes("Flue");
	            if (list != null)
	            {
	                foreach (XmlNode flueNode in list)
	                {
                        Flue newFlue = new Flue(this);
                        if (newFlue.SerializeIn(doc, flueNode))
	                    {
	                        AddFlue(newFlue);
	                    }
	                    
	                }
	            }
	        }
        }

	    /// <summary>
	    /// The stored name "SpiralStair" maps to SteleSpiStair. Any other name goes through
	    /// Enum.Parse, which throws for names not in StairType. Types without their own case here
	    /// load as a plain StairBase.
	    /// </summary>
	    protected void SerializeInStairBases(XmlDocument doc, XmlNode parent)
	    {
            ClearStairBases();
	        XmlNode stairNode = parent.SelectSingleNode("StairBases");
	        if (stairNode != null)
	        {
	            XmlNodeList list = stairNode.SelectNodes("StairBase");
	            if (list != null)
	            {
	                foreach (XmlNode stairbaseNode in list)
	                {
	                    string strType = XmlWrapper.GetAttribute(stairbaseNode, "Type");
	                    StairType eType;
	                    if (strType == "SpiralStair")
	                    {
	                        eType = StairType.SteleSpiStair;
	                    }
	                    else
	                    {
	                        eType = (StairType)Enum.Parse(typeof(StairType), strType);
	                    }
	                    StairBase newStair;
	                    switch (eType)
	                    {
	                        case StairType.LinearStair:
	                            newStair = new LinearStair(this);
	                            break;
	                        case StairType.LTypeStair:
	                            newStair = new LTypeStair(this);
	                            break;
	                        case StairType.UTypeStair:
	                            newStair = new UTypeStair(this);
	                            break;
	                        case StairType.U3TypeStair:
	                            newStair = new U3TypeStair(this);
	                            break;
	                        case StairType.SteleSpiStair:
	                            newStair = new SteleSpiStair(this);
	                            break;
                            case StairType.CavitySpiStair:
                                newStair = new CavitySpiStair(this);
                                break;
                            default:
	                            newStair = new StairBase(this);
	                            break;
	                    }
	                    if (newStair.SerializeIn(doc, stairbaseNode))
	                    {
	                        AddStairBase(newStair);
	                    }
	                }
	            }
	        }
	    }

		/// <summary>
		/// Adds the node count to the load statistics first, and each created item then reports to
		/// them as an observer. The coroutine yields after every tenth furniture that loads, and
		/// once at the end; for example, 25 items yield after the 10th and the 20th, then once
		/// more. Unknown types are logged and skipped.
		/// </summary>
		protected System.Collections.IEnumerator SerializeInFurnitures(XmlDocument doc, XmlNode parent)
		{
            int cnt = 0;
			XmlNode furnituresNode = parent.SelectSingleNode("Furnitures");
			if(furnituresNode != null)
			{
				XmlNodeList list = furnituresNode.SelectNodes("Furniture");
				ResourceLoadStatistical resStatistical = TSingleton<ResourceLoadStatisticalMgr>.Instance().ResStatistical;
				resStatistical.AddResourceCount(list.Count);
                foreach (XmlNode furnitureNode in list)
                {
                    string type = furnitureNode.Attributes["type"].Value;
                    string name = furnitureNode.Attributes["name"].Value;
                    
                    Furniture newFurniture = Furniture.Create(type);
					if(newFurniture == null)
					{
						Debug.LogWarning("[Floor.SerializeIn] Furniture of invalid type found: " + type);
						continue;
                    }
					
					newFurniture.AddObserver(resStatistical);
					
					newFurniture.SetName(name);
					if(newFurniture.SerializeIn(doc, furnitureNode))
					{   
    					AddFurniture(newFurniture);
                        if (++cnt % 10 == 0)
                            yield return 0;
                    }
                }
			}
            yield return 0;
		}
		
		/// <summary>
		/// Each node is read into the shared ObjectGroupTemplate and, on success, an instance is
		/// created from it and registered with the load statistics; this method does not add to
		/// mObjGroups itself.
		/// </summary>
		protected void SerializedInObjGroups(XmlDocument doc, XmlNode parent)
		{
			XmlNode objgrpsNode = parent.SelectSingleNode("ObjGroups");
			if(objgrpsNode != null)
			{
				XmlNodeList list = objgrpsNode.SelectNodes("ObjGroup");
				ResourceLoadStatistical resStatistical = TSingleton<ResourceLoadStatisticalMgr>.Instance().ResStatistical;
				resStatistical.AddResourceCount(list.Count);
				foreach(XmlNode objgrpNode in list)
				{
                    if (ObjectGroupTemplate.Instance.SerializeIn(doc, objgrpNode))
                    {
                        ObjectGroupTemplate.Instantiate().AddObserver(resStatistical);
                    }
				}
			}
		}

        /// <summary>
        /// A missing cover node leaves that cover as it was.
        /// </summary>
        protected void SerializeInWallCover(XmlDocument doc, XmlNode parent)
        {
            XmlNode upNode = parent.SelectSingleNode("UpWallCover");
            if (upNode != null)
            {
                mUpWallCover.SerializeIn(doc, upNode);
            }
            XmlNode downNode = parent.SelectSingleNode("DownWallCover");
            if (downNode != null)
            {
                mDownWallCover.SerializeIn(doc, downNode);
            }
            
        }

        public Wall GetWall(CppSegment seg)
        {
            if(seg == null)
                return null;
            int id = seg.GetID();
            return GetWall(id);
        }

        public Wall GetWall(int segID)
        {
            if (mapWalls.ContainsKey(segID))
            {
                return mapWalls[segID];
            }
            return null;
        }
		
		/// <summary>
		/// Returns walls whose face segment lies on the given span. For a straight wall, the face
		/// is picked by vNormal; for a curved wall, by the span's ends. A wall matches when
		/// CGMath.SegmentOverlapTest reports an overlap with a tolerance under 0.001.
		/// </summary>
		public List<Wall> GetWalls(Vector2 vStart, Vector2 vEnd, Vector2 vNormal)
		{
		    List<Wall> results = new List<Wall>();
            foreach (KeyValuePair<int, Wall> pair in mapWalls)
            {
                Wall value = pair.Value;
                Segment2D segTest;
                if(!value.IsCircleCurve())
                {
                    segTest = value.GetSegment2D(vNormal);
                }
                else
                {
                    segTest = value.GetSegment2D(vStart, vEnd);
                }
                
                if (segTest != null)
                {
                    float tolerance = 0.0f;
                    if (CGMath.SegmentOverlapTest(vStart, vEnd, segTest.Start, segTest.End, out tolerance))
                    {
                        if (tolerance < 0.001f)
                        {
                            results.Add(pair.Value);
                        }
                    }
                }
            }
            return results;
		}

        /// <summary>
        /// 获取本层总面积
        /// </summary>
        /// <param name="bIncludeWall">面积是否包括墙体面积</param>
        public float GetAcreage(bool bIncludeWall = true)
        {
            float fAcreage = 0.0f;
            foreach (var item in mapRooms)
            {
                fAcreage += item.Value.FloorAcreage;                
            }
            if (bIncludeWall)
            {
                foreach (var item in mapWalls)
                {
                    fAcreage += item.Value.Acreage;
                }
            }               
            return fAcreage;
        }

		public bool IsEmpty()
		{
			// True when either rooms or walls are missing, not only when both are.
			return IsRoomsEmpty() || IsWallsEmpty();
		}
		
		public bool IsRoomsEmpty()
		{
			return mapRooms.Count <= 0 ;
		}
		
		public int GetRoomsCount()
		{
			return mapRooms.Count;
		}
		
		public bool IsWallsEmpty()
		{
			return mapWalls.Count <= 0;
		}

		public int GetWallsCount()
		{
			return mapWalls.Count;
		}
		
		/// <summary>
		/// Removes the map entry under the wall's current segment ID, then calls DeleteMe even if
		/// no entry was found.
		/// </summary>
		public void DeleteWall(Wall wall)
		{
            if (mapWalls.ContainsKey(wall.Segment.GetID()))
			{
                mapWalls.Remove(wall.Segment.GetID());
			}
            wall.DeleteMe();
		}
		
		public void DeleteRoom(Room room)
		{
			if(mapRooms.ContainsKey(room.ReleatedRing.GetID()))
			{
                mapRooms.Remove(room.ReleatedRing.GetID());
			}
            room.DeleteMe();
		}
		
		public void AddRoom(Room room)
		{
            if (!mapRooms.ContainsKey(room.ReleatedRing.GetID()))
            {
				mapRooms.Add(room.ReleatedRing.GetID(), room);
			}
		}

        public void AddWillDeleteRoom(Room room)
	    {
	        StaticFuncs.ListAddUnique<Room>(ref mWillDeleteRooms, room);
	    }

        public void RemoveWillDeleteRoom(Room room)
	    {
	        mWillDeleteRooms.Remove(room);
	    }

        public void DestroyWillDeleteRooms()
	    {
	        for (int i = 0; i < mWillDeleteRooms.Count; ++i)
	        {
	            Room item = mWillDeleteRooms[i];
	            if(item == null ) continue;
	            if(item.IsDeleted())
	                item.ForceDestroy();
	        }
	        mWillDeleteRooms.Clear();
	    }

		public void AddWall(Wall wall)
		{
            if (!mapWalls.ContainsKey(wall.Segment.GetID()))
            {
				mapWalls.Add(wall.Segment.GetID(), wall);
			}
		}      
		
		public void UpdateDragInfos()
		{
			for(int i=0; i<mWinDoors.Count; i++)
			{
				mWinDoors[i].GetDragInfo().UpdateDrawData();
				mWinDoors[i].UpdateWithDragInfo();
			}
			for(int i=0; i<mRails.Count; i++)
			{
				mRails[i].GetDragInfo().UpdateDrawData();
				mRails[i].UpdateWithDragInfo();
			}
		}
		
		public void AddWinDoor(WinDoorBase windoor)
		{
			StaticFuncs.ListAddUnique<WinDoorBase>(ref mWinDoors, windoor);
		}
		
        public void AddWallHole(WallHole wallHole)
        {
            StaticFuncs.ListAddUnique<WallHole>(ref mWallHoles, wallHole);
        }		

		public void AddRail(Rail rail)
		{
			StaticFuncs.ListAddUnique<Rail>(ref mRails, rail);
		}
	
		/// <summary>
		/// Each Remove method takes the item out of its list and marks it deleted.
		/// </summary>
		public void RemoveWinDoor(WinDoorBase windoor)
		{
			mWinDoors.Remove(windoor); 
            windoor.DeleteMe();
        }

        public void RemoveWallHole(WallHole hole)
        {
            mWallHoles.Remove(hole);
            hole.DeleteMe();
        }

		public void RemoveRail(Rail rail)
		{
			mRails.Remove(rail); 
            rail.DeleteMe();
        }
		
        /// <summary>
        /// Dispatches on the runtime type, with WinDoorBase tested first; an item of none of the
        /// three types is ignored.
        /// </summary>
        public void RemoveDragItem(Draggable2DItem dragItem)
        {
            if (dragItem == null)
                return;
            if (dragItem is WinDoorBase)
            {
                WinDoorBase windoor = dragItem as WinDoorBase;
                RemoveWinDoor(windoor);
            }
            else if (dragItem is WallHole)
            {
                WallHole hole = dragItem as WallHole;
                RemoveWallHole(hole);
            }
            else if (dragItem is Rail)
            {
                Rail rail = dragItem as Rail;
                RemoveRail(rail);
            }
        }

        /// <summary>
        /// Both branches leave out deleted openings; GetWallHoles and GetRails do not filter
        /// deleted items.
        /// </summary>
        public List<WinDoorBase> GetWinDoors(Wall owner = null)
        {
            List<WinDoorBase> result = null;
            if (owner != null)
            {
	            result = mWinDoors.Where(m => 
	                m.GetOwner<Wall>() == owner && !m.IsDeleted()
	            ).ToList();
            }
            else
            {
                result = mWinDoors.Where(m =>
                    !m.IsDeleted()
                ).ToList();
            }
            return result;
        }

	    public List<WinDoorBase> GetWinDoorsFromRoom(Room room)
	    {
	        List<Wall> walls = GetWallsByRoom(room);
	        List<WinDoorBase> result = new List<WinDoorBase>();
	        for (int i = 0; i < walls.Count; i++)
	        {
	            List<WinDoorBase> doors = GetWinDoors(walls[i]);
	            if (doors != null)
	                result.AddRange(doors);
	        }
            return result;
        }

		public List<WinDoorBase> GetAllWinDoorsByDragType(DragType dragType)
		{
			List<WinDoorBase> result = mWinDoors.Where(m=>
				m.GetDragInfo().m_eType == dragType && !m.IsDeleted()
			).ToList();
			if(result == null)
			{
				return new List<WinDoorBase>();
			}
			return result;
		}

        public List<WallHole> GetWallHoles(Wall owner = null)
        {
            List<WallHole> result = null;
            if (owner != null)
            {
                result = mWallHoles.Where(m => m.GetOwner<Wall>() == owner).ToList();
            }
            else
            {
                result = new List<WallHole>();
                result.AddRange(mWallHoles);
            }
            return result;
        }

		public List<Rail> GetRails(Wall owner = null)
		{
			List<Rail> result = null;
            if(owner != null)
			{
				result = mRails.Where(m => m.GetOwner<Wall>() == owner).ToList();
			}
			else
			{
                result = new List<Rail>(mRails);
			}
			return result;
		}
		
		/// <summary>
		/// A null texture leaves path, texture and scale unchanged.
		/// </summary>
		public void SetBackground(string strPath, Texture2D texture, float fPixelPerMeter)
		{
		    if(texture != null)
		    {
		        mBackgroundPath = strPath;
		        mTexBackground = texture;
		        mBgPixelPerMeter = fPixelPerMeter;
		    }
		}
		
		/// <summary>
		/// Flips around the centre of mBound, first the plan objects and then the 3D ones.
		/// Repeating the same flip sets the stored type back to None; for example, Vertical twice
		/// gives None, and Vertical then Horizontal gives Horizontal.
		/// </summary>
		public void TurnOver(TurnOverType type)
		{
			Vector2 center = GetBound().center;
          	TurnOver2DObj(center, type);
			TurnOver3DObj(center, type);
            mTurnOverType = (mTurnOverType==type)?TurnOverType.None:type;
		}
		
		public string GetBackgroundImgPath()
		{
		    return mBackgroundPath;
		}
        public Texture2D GetBackground()
        {
            return mTexBackground;
        }

        public void SetBackgroundImg(Texture2D texture)
        {
            mTexBackground = texture;
        }
        public void SetBackgroundImgPath(string path)
        {
            mBackgroundPath = path;
        }
        public float GetBgPixelPerMeter()
        {
            return mBgPixelPerMeter;
        }
		
		public Vector2 GetBgCenterPos()
		{
			return mBgCenter;
		}
		public void SetBgCenterPos(Vector2 pos)
		{
			mBgCenter = pos;
		}
		
		/// <summary>
		/// Shows or hides only floor- and wall-placed furniture; ShowCeiling and ShowDropCeiling
		/// cover the ceiling place types.
		/// </summary>
		public void ShowFurnituresExcludeCeiling(bool bShow)
		{
			for(int i=0; i<mFurnitures.Count; i++)
			{
				Furniture fur = mFurnitures[i];
				PlaceType type = fur.GetSpawnInfo().GetPlaceType();
				if(type == PlaceType.Floor || type == PlaceType.Wall)
				{
					fur.ShowMe(bShow);
				}
			}
		}

        public void ShowObjGroups(bool bShow)
        { 
            for(int i = 0;i < mObjGroups.Count;++i)
            {
                mObjGroups[i].ShowMe(bShow);
            }
        }
		
		public void ShowCeiling(bool bShow)
		{
			for(int i=0; i<mFurnitures.Count; i++)
			{
				Furniture fur = mFurnitures[i];
				PlaceType type = fur.GetSpawnInfo().GetPlaceType();
				if(type == PlaceType.Ceiling)
				{
					fur.ShowMe(bShow);
				}
			}
		}

		public void ShowDropCeiling(bool bShow)
		{	
			for(int i=0; i<mFurnitures.Count; i++)
			{
				Furniture fur = mFurnitures[i];
				PlaceType type = fur.GetSpawnInfo().GetPlaceType();
				if(type == PlaceType.DropCeiling)
				{
					fur.ShowMe(bShow);
				}
			}
		}

	    public List<Pillar> GetPillars()
	    {
	        return new List<Pillar>(mPillars);
	    }

        public void AddPillar(Pillar pillar)
        {
            StaticFuncs.ListAddUnique<Pillar>(ref mPillars, pillar);
        }

	    public void DeletePillar(Pillar pillar)
	    {
	        mPillars.Remove(pillar);
	        pillar.DeleteMe();
	    }

        public void DestroyPillars()
        {
            for (int i = 0; i < mPillars.Count; i++)
            {
                TSingleton<SpawnManager>.Instance().Destroy(mPillars[i]);
            }
            mPillars.Clear();
        }

	    public void ClearPillars()
	    {
	        for (int i = 0; i < mPillars.Count; ++i)
	        {
	            mPillars[i].DeleteMe();
	        }
	        mPillars.Clear();
	    }

        public void ClearWallHoles()
        {
            for (int i = 0; i < mWallHoles.Count; i++)
            {                                
                mWallHoles[i].DeleteMe();
            }
            mWallHoles.Clear();
        }

	    public void DestroyWallHoles()
	    {
	        for (int i = 0; i < mWallHoles.Count; i++)
	        {
	            TSingleton<SpawnManager>.Instance().Destroy(mWallHoles[i]);
	        }
	        mWallHoles.Clear();
	    }
		
		public void DestroyRails()
		{
            for (int i = 0; i < mRails.Count; i++)
            {		        
		        TSingleton<SpawnManager>.Instance().Destroy(mRails[i]);
			}
            mRails.Clear();
		}

		public void DestroyFloorHoleAreas()
		{
			for (int i = 0; i < mFloorHoleAreas.Count; i++)
			{		        
				mFloorHoleAreas[i].DeleteMe();
			}
			mFloorHoleAreas.Clear();
		}
		
		public List<Flue> GetFlues()
	    {
	        List<Flue> result = new List<Flue>();
	        result.AddRange(mFlues);
	        return result;
	    }

	    public void UpdateFlueInfo()
	    {
	        for (int i = 0; i < mFlues.Count; ++i)
	        {
	            mFlues[i].UpdateFlueInfo();            
	        }
	    }
        
        public void AddFlue(Flue flue)
        {
            StaticFuncs.ListAddUnique<Flue>(ref mFlues, flue);
        }

        public void DeleteFlue(Flue flue)
        {
            if (mFlues.Contains(flue))
            {
                mFlues.Remove(flue);
                flue.DeleteMe();
            }
        }

        public void ClearFlues()
        {
            for (int i = 0; i < mFlues.Count; i++)
            {
                mFlues[i].DeleteMe();
            }
            mFlues.Clear();
        }

        public List<Area> GetAllFloorAreas()
	    {
	        List<Area> result = new List<Area>();
	        foreach (var pair in mapRooms)
	        {
	            result.AddRange(pair.Value.GetAllArea());
	        }
	        return result;
	    }

        public List<WallFaceArea> GetAllWallFaceAreas()
	    {
	        List<WallFaceArea> result = new List<WallFaceArea>();
	        foreach (KeyValuePair<int, Room> pair in mapRooms)
	        {
                Room room = pair.Value;
	            result.AddRange(room.GetAllWallFaceAreas());
	        }
	        return result;
	    }        

	    public List<StairBase> GetStairBases()
	    {
	        return new List<StairBase> (mStairBases);
	    }

        public void AddStairBase(StairBase stairBase)
        {
            StaticFuncs.ListAddUnique<StairBase>(ref mStairBases, stairBase);
        }

	    public void DeleteStairBase(StairBase stairBase)
	    {
	        if (mStairBases.Contains(stairBase))
	        {
	            mStairBases.Remove(stairBase);
	            stairBase.DeleteMe();
	        }
	    }

        public void ClearStairBases()
        {
            for (int i = 0; i < mStairBases.Count; i++)
            {
                mStairBases[i].DeleteMe();
            }
            mStairBases.Clear();
        }

        public void CreateDropCeiling()
	    {
	        List<Room> rooms = GetRooms();
	        if (rooms == null)
	            return;
	        foreach (Room room in rooms)
	        {
	            room.CreateDropCeiling();
	        }
	    }

		public void RemoveInvalidWallFaceArea()
	    {
	        List<Room> rooms = GetRooms();
	        for (int i = 0; i < rooms.Count; i++)
	        {
	            rooms[i].RemoveInvalidWallFaceAreaGroup();
	        }
	    }

	    /// <summary>
	    /// Walks backwards because DeleteFloorHoleArea removes from the list being indexed. An
	    /// area's test point is the centre of the largest convex polygon of its first non-hole
	    /// contour, and the area is deleted when no room contains that point.
	    /// </summary>
	    public void RemoveInvalidFloorHoleArea()
	    {
	        for (int i = mFloorHoleAreas.Count - 1; i >= 0; i--)
	        {
	            FloorHoleArea area = mFloorHoleAreas[i];
	            Vector2 center = CGMath.GetCenterPoint(CGMath.GetPolygonMaxConvexPoly(area.GetPolygon().GetContourNotHole(0).ToList()));
	            bool isRecall = false;
	            foreach (KeyValuePair<int,Room> pair in mapRooms)
	            {
	                if (pair.Value.IsPointInRoom(center))
	                {
	                    isRecall = true;
	                    break;
	                }
	            }
	            if (!isRecall)
	            {
	                DeleteFloorHoleArea(area);
	            }
	        }
	    }

        /// <summary>
        /// 更改楼层高度之后 需要同步修改楼梯台阶高度
        /// </summary>
	    private void UpdateStairStepHeight()
	    {
	        for (int i = 0; i < mStairBases.Count; i++)
	        {
	            mStairBases[i].InitStepHeight();
	        }
	    }

	    /// <summary>
	    /// Maps the segment's ring IDs to rooms; IDs with no room are skipped.
	    /// </summary>
	    public List<Room> GetOwnerRooms(CppSegment seg)
	    {
	        List<Room> result = new List<Room>();
	        int[] idx = seg.GetReleatedRingIDs();
	        for (int i = 0; i < idx.Length; i++)
	        {
	            Room room = GetRoom(idx[i]);
	            if (room != null)
	            {
	                result.Add(room);
	            }
	        }
	        return result;
	    }

        /// <summary>
        /// Re-homes each window, door, rail and hole after the walls changed. An item with no owner
        /// is logged and removed. If its owner was deleted, it moves to whichever wall now lies
        /// under it, or is removed if there is none. If a different live wall now lies under it and
        /// no window flip is in progress, it is attached to that wall at its old position.
        /// Otherwise it follows its own wall's movement through UpdateWinDoorPosition.
        /// </summary>
        public void UpdateValidWinDoor()
		{
			List<Draggable2DItem> dragItems = GetAllDraggable2DItems();
			for(int i=dragItems.Count - 1; i > -1; i--)
			{
				Draggable2DItem item = dragItems[i];
				Wall oldOwner = item.GetOwner<Wall>();
				if(oldOwner == null)
				{
					Debug.LogError("Draggable2DItem Old Wall Is NULL!!!");
	                RemoveDragItem(item);
					continue;
				}
                Wall newOwner = FindDragItemOwner(item);
                if (oldOwner.IsDeleted())
				{
                    if (newOwner != null)
					{
                        Drag2DInfo dragInfo = item.GetDragInfo();
                        dragInfo.AttachSegment(OpLayer, newOwner.Segment, dragInfo.GetvPos());
						item.UpdateWithDragInfo();
                    }
					else
					{
                        RemoveDragItem(item);
                    }
					continue;
                }
                else if (newOwner != null && oldOwner != newOwner && !TSingleton<UIController>.Instance().GetView<Draw2DView>().IsWindoorTurnOver)
                {
                    Drag2DInfo dragInfo = item.GetDragInfo();
                    Vector2 vOldPos = dragInfo.GetvPos();
                    dragInfo.SetvPos(new Vector2(-9999.0f, -9999.0f));
                    dragInfo.AttachSegment(OpLayer, newOwner.Segment, vOldPos);
					item.UpdateWithDragInfo();
					continue;
				}
				UpdateWinDoorPosition(item, oldOwner);
			}
		}

        public List<Draggable2DItem> GetAllDraggable2DItems()
        {
		    List<Draggable2DItem> result = new List<Draggable2DItem>();
            for(int i = 0;i < mWinDoors.Count; ++i)
            {
                result.Add(mWinDoors[i]);
            } 
                       
            for(int i = 0;i < mRails.Count; ++i )
            {
                result.Add(mRails[i]);
            }

            for(int i = 0;i < mWallHoles.Count; ++i )
            {
                result.Add(mWallHoles[i]);
            }
            return result;
        }

        /// <summary>
        /// Lays the item's length along each wall's direction, centred on its drag position; the
        /// half-length is size.x × |scale.x| × 0.5, so size 0.9 with scale -1 gives 0.45. The first
        /// wall in map order whose segment overlaps that span with a tolerance within 0.001 is
        /// returned, or null if none does.
        /// </summary>
        protected Wall FindDragItemOwner(Draggable2DItem dragItem)
        {
            if (dragItem == null)
                return null;
            Drag2DInfo dragInfo = dragItem.GetDragInfo();
			Vector2 vDragPos = dragInfo.GetvPos();
			float fHolfLength = dragInfo.m_vSize.x * Mathf.Abs(dragInfo.GetScale().x) * 0.5f;
			
			//遍历所有墙，看有哪个墙Segment包含了这个dragItem
			
			foreach(KeyValuePair<int, Wall> pair in mapWalls)
			{
                CppSegment seg = pair.Value.Segment;
				Vector2 v1 = OpLayer.GetSegmentStartPoint(seg);
				Vector2 v2 = OpLayer.GetSegmentEndPoint(seg);
				Vector2 v2_1 = (v2 - v1).normalized;
				Vector2 dragStart = vDragPos - v2_1 * fHolfLength;
				Vector2 dragEnd = vDragPos + v2_1 * fHolfLength;
				
				float fTolerance = 0.0f;
				if(CGMath.SegmentOverlapTest(v1, v2, dragStart, dragEnd, out fTolerance))
				{
					if(CGMath.IsZeroFloat(fTolerance, 0.001f))
					{
						return pair.Value;
					}
				}
			}
			return null;
        }

        /// <summary>
        /// find and update new wall for dragitem
        /// </summary>
        /// <param name="dragItem"></param>
        /// <param name="wall">old wall</param>
        protected void UpdateWinDoorPosition(Draggable2DItem dragItem, Wall wall)
        {
            CppSegment seg = wall.Segment;
            CppOperationLayer opLayer = wall.GetOwner<Floor>().OpLayer;
            
            Vector2 v1 = opLayer.GetSegmentStartPoint(seg);
            Vector2 v2 = opLayer.GetSegmentEndPoint(seg);
            Vector2 v2_1 = (v2 - v1).normalized;

            Vector2 ownerStart = dragItem.GetBelongStart();
            Vector2 ownerEnd = dragItem.GetBelongEnd();
            Vector2 vdragPos = dragItem.GetDragInfo().GetvPos();
            Vector2 vNewDragPos = Vector2.zero;
            if (TSingleton<UIController>.Instance().GetView<Draw2DView>().IsWindoorTurnOver)
			{//如果翻转，重新插入windoor
				float ratio = dragItem.GetRatio();
				float length = Vector2.Distance(v2, v1);
				vNewDragPos = ratio * length * v2_1 + v1;
				if(v2 == v1)
					return;
			}
            else
            {
	            bool bStartOverlap = CGMath.IsSameVector(v1, ownerStart);
                bool bEndOverlap = CGMath.IsSameVector(v2, ownerEnd);
				if(bEndOverlap == false && bStartOverlap == false)
	            {
	                // Projects the old start onto the new wall line; the gap from there to the new
	                // start is the shift applied to the item.
	                Vector2 vTemp = CGMath.ProjectPointToLine(ownerStart, v2_1, v1);
	                Vector2 vDis = v1 - vTemp;//偏移向量算出到AB所在直线的垂直偏移
	                vNewDragPos = vdragPos + vDis;
	            }
	            else if(bEndOverlap == false)
	            {
	                float fDistance = Vector2.Distance(vdragPos, ownerStart);
	                vNewDragPos = v1 + v2_1 * fDistance;
	            }
	            else if(bStartOverlap == false)
	            {
	                float fDistance = Vector2.Distance(vdragPos, ownerEnd);
	                vNewDragPos = v2 - v2_1 * fDistance;
	            }
				else
					return;
            }
	        dragItem.GetDragInfo().AttachSegment(OpLayer, seg, vNewDragPos);
	        dragItem.UpdateWithDragInfo();
        }
		//获取cppwall线段2d法线方向所属房间
		public Room GetWallFaceOwner(Wall wall, Vector3 vNormal)
		{
			Segment2D seg = wall.GetSegment2D(CGMath.Vector3ToVector2(vNormal));
			if (seg == null)
			{
                return null;
            }
            int[] ids = wall.Segment.GetReleatedRingIDs();
            if (ids.Length < 1)
            {
                foreach (var pair in mapRooms)
                {
                    if (pair.Value.TestIfRoomLine(seg.Start, seg.End))
                    {
                        return pair.Value;
                    }
                }
                return null;
            }
			List<Room> rooms = GetRooms();
			for(int i=0; i<ids.Length; i++)
			{
			    Room type = GetRoom(ids[i]);
			    if (type != null && type.TestIfRoomLine(seg.Start, seg.End))
			    {
			        return type;
			    }
			    rooms.Remove(type);
			}
			for(int i = 0; i < rooms.Count; i++)
			{
				if(rooms[i].TestIfRoomLine(seg.Start, seg.End))
				{
					return rooms[i];
				}
			}
			return null;
		}

        /// <summary>
        /// A segment without a Wall has extent 0, which is what stops mitring against it in
        /// GetSegmentExpandPoint.
        /// </summary>
        public float GetSegmentExtent(CppSegment seg)
	    {
	        Wall wall = GetWall(seg);
	        if (wall == null)
	        {
                return 0.0f;
	        }
	        return wall.Thickness;
	    }
		
		/// <summary>
		/// Rebuild after loading: the same sync as OnFinishDraw, but room tiles are not updated,
		/// and drop ceilings are created for every room.
		/// </summary>
		protected void OnLoadFromFile()
		{
			UpdateFloorItems();
			UpdateRegions();
			UpdateRoomRegion(false);
			CreateDropCeiling();
		}

        /// <summary>
        /// Reads the old-format layer and cuts nested rings out of their enclosing rings; a read
        /// failure logs a warning and returns false.
        /// </summary>
        protected bool SerializeInOldLayer(XmlDocument doc, XmlNode parent)
        {
            mOldLayer = new OperationLayer();
            if (!mOldLayer.SerializeIn(doc, parent))
            {
                Debug.LogWarning("[Floor.SerializeIn] Invalid hpack file imported.");
                return false;
            }
            MinimizeOldRings();
            return true;
        }

        /// <summary>
        /// Builds one polygon per closed ring, then, for each pair whose bounds overlap, tests A
        /// minus B and B minus A. If only one difference is empty, the emptied ring lies inside the
        /// other, so it is cut out of the outer one as a hole. For example, a 2×2 ring inside a
        /// 10×10 ring leaves the large ring with a 2×2 hole. poly1 is updated so later inner rings
        /// are cut from the result.
        /// </summary>
        protected void MinimizeOldRings()
        {
            List<Ring> rings = mOldLayer.GetLayerClosedRingList();
            for (int i = 0; i < rings.Count; ++i)
            {
                Ring ring = rings[i];
                var polygon = new GPCWrapper.Polygon();
                polygon.AddContour(new GPCWrapper.VertexList(ring.GetPolyon(false).ToArray()), false);
                mRingPolyMap.Add(ring, polygon);
            }

            List<Rect> bounds = new List<Rect>();
            for (int i = 0; i < rings.Count; ++i)
            {
                bounds.Add(rings[i].GetBound());
            }

            for (int i = 0; i < rings.Count; ++i)
            {
                Ring ring1 = rings[i];
                GPCWrapper.Polygon poly1 = mRingPolyMap[ring1];
                for (int j = i + 1; j < rings.Count; ++j)
                {
                    if (bounds[i].Overlaps(bounds[j]))
                    {
                        Ring ring2 = rings[j];
                        GPCWrapper.Polygon poly2 = mRingPolyMap[ring2];
                        var test1 = GPCWrapper.GpcWrapper.Clip(GPCWrapper.GpcOperation.DIFFERENCE, poly1, poly2);
                        var test2 = GPCWrapper.GpcWrapper.Clip(GPCWrapper.GpcOperation.DIFFERENCE, poly2, poly1);
                        if (test1.IsValid() && (!test2.IsValid()))
                        {
                            poly1 = mRingPolyMap[ring1] = GPCWrapper.GpcWrapper.Clip(GPCWrapper.GpcOperation.DIFFERENCE, poly1, poly2);
                        }
                        else if (!test1.IsValid() && test2.IsValid())
                        {
                            mRingPolyMap[ring2] = GPCWrapper.GpcWrapper.Clip(GPCWrapper.GpcOperation.DIFFERENCE, poly2, poly1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replays each old segment as a line. For a curve, the segment just added is taken as the
        /// last one in GetSegments and turned into a circle curve through the old control point,
        /// with its number of sides from CGMath.CalculateCircleCurveNumSides; a failed conversion
        /// is logged.
        /// </summary>
        protected void InitLayerByOldLayer()
        {
            List<Segment> lines = mOldLayer.GetLayerSegmentList();
            for (int i = 0; i < lines.Count; ++i)
            {
                Segment seg = lines[i];
                Vector2 start = seg.GetStart().GetVector();
                Vector2 end = seg.GetEnd().GetVector();
                OpLayer.AddLine(start, end);
                if (seg.IsCurve())
                {
                    Vector2 ctrl = seg.GetCurve().CtrlPoint;
                    var cppSegs = OpLayer.GetSegments();
                    var cppSeg = cppSegs[cppSegs.Length - 1];
                    int num_sides = (int)CGMath.CalculateCircleCurveNumSides(start, end, ctrl);
                    if (!OpLayer.TurnSegment2CircleCurve(cppSeg, ctrl, num_sides))
                    {
                        Debug.LogError("Covert CircleCurve Error!");
                    }
                }
            }
        }

        protected void ClearLayerConvertData()
        {
            mOldLayer = null;
            mRingPolyMap.Clear();
        }

        /// <summary>
        /// Maps the old ring's reduced outer contour to new vertices found within 0.001 of each
        /// point; points with no match are ignored. Returns the first new ring that contains all
        /// matched vertex IDs, or null when none match or no ring contains them all.
        /// </summary>
        public CppRing ConvertToNewRing(int oldRingIdx)
        {
            Ring oldRing = mOldLayer.GetRing(oldRingIdx);
            Vector2[] oldVertPositions = mRingPolyMap[oldRing].GetContourNotHole(0);
            List<int> newVertIdx = new List<int>();
            for (int i = 0; i < oldVertPositions.Length; ++i)
            {
                CppOperationVertex vert = OpLayer.GetVertex(oldVertPositions[i],0.001f);
                if (vert != null)
                {
                    newVertIdx.Add(vert.GetID());
                }
            }
            if (newVertIdx.Count <= 0)
                return null;
            CppRing[] rings = OpLayer.GetRings();
            foreach (CppRing item in rings)
            {
                bool bContain = true;
                for (int i = 0; i < newVertIdx.Count; ++i)
                {
                    if (!item.Contains(newVertIdx[i]))
                    {
                        bContain = false;

                        break;
                    }
                }
                if (bContain)
                {
                    return item;
                }
            }
            return null;            
        }       
        /// <summary>
        /// Looks up the new segment by the positions of the old start and end vertices, within
        /// 0.001.
        /// </summary>
        public CppSegment ConvertToNewSegment(int oldStartVertexIdx, int oldEndVertexIdx)
        {
            List<OperationVertex> vertList = mOldLayer.GetLayerVertexList();
            Vector2 start = vertList[oldStartVertexIdx].GetVector();
            Vector2 end = vertList[oldEndVertexIdx].GetVector();
            return OpLayer.GetSegment(start, end,0.001f);
        }

        public GPCWrapper.Polygon GetWallRegions()
        {
             return mWallRegion;
        }

	    public Vector3 GetCenter()
		{
			return CGMath.Vector2ToVector3(mBound.center, mStartHeight);
		}

		/// <summary>
		/// mBounds is sorted largest first, so this is the rectangle of the largest outer contour,
		/// or an empty Rect when there are none.
		/// </summary>
		public Rect GetBiggestBound()
		{
			if(mBounds.Count > 0)
				return mBounds[0];
			else
				return new Rect();
		}
		
		public Rect GetBound()
		{
			return mBound;
		}
		
		/// <summary>
		/// Unions wall outlines into the single, special and main regions, then the full wall
		/// region, then adds room rings to form the floor region, and refreshes the bounds. The
		/// fields are reset to empty polygons before the unions, so an exception leaves some
		/// regions empty or partly built; it is logged rather than rethrown.
		/// </summary>
		public void UpdateRegions()
		{
            try
            {
		    mFloorRegion = new GPCWrapper.Polygon();
		    mWallRegion = new GPCWrapper.Polygon();
		    mSingleWallRegion = new GPCWrapper.Polygon();
		    mMainWallRegion = new GPCWrapper.Polygon();
		    mSpecialWallRegion = new GPCWrapper.Polygon();

		    foreach (var pair in mapWalls)
		    {
		        if (pair.Value.GetReleatedRingsCount() < 1)
		        {
		            mSingleWallRegion = GPCWrapper.GpcWrapper.Clip(GPCWrapper.GpcOperation.UNION, mSingleWallRegion, pair.Value.Polygon);
		        }
                if (pair.Value.IsSpecial)
                {
                    mSpecialWallRegion = GPCWrapper.GpcWrapper.Clip(GPCWrapper.GpcOperation.UNION, mSpecialWallRegion, pair.Value.Polygon);
                }
                else
                {
                    mMainWallRegion = GPCWrapper.GpcWrapper.Clip(GPCWrapper.GpcOperation.UNION, mMainWallRegion, pair.Value.Polygon);
                }		        
		    }
            mWallRegion = GPCWrapper.GpcWrapper.Clip(GPCWrapper.GpcOperation.UNION, mMainWallRegion, mSpecialWallRegion);

		    foreach (var pair in mapRooms)
		    {
                mFloorRegion = GPCWrapper.GpcWrapper.Clip(GPCWrapper.GpcOperation.UNION, mFloorRegion, pair.Value.GetRingPolygon());
		    }

            mFloorRegion = GPCWrapper.GpcWrapper.Clip(GPCWrapper.GpcOperation.UNION, mFloorRegion, mWallRegion);
            
            UpdateBounds();

            }
            catch (Exception ex)
            {
                Debug.LogError("[Floor.UpdateRegions] Exception get in combine polygons: " + ex.Message + "\ncallstack: " + ex.StackTrace);
            }
        }
        /// <summary>
        /// Each room's floor is first cut by the main walls, the ceiling is copied at that point,
        /// and then the floor is also cut by special walls. The ceiling therefore excludes only
        /// main walls, while the floor excludes both kinds. bUpdateTile false skips retiling.
        /// </summary>
        public void UpdateRoomRegion(bool bUpdateTile = true)
        {
            foreach (var pair in mapRooms)
            {
                Room room = pair.Value;
                room.UpdateRegion();
                room.FloorPolygonCut(mMainWallRegion);
                room.CeilingPoly = room.FloorPolygon.Copy();
                room.FloorPolygonCut(mSpecialWallRegion);
                room.OnCaculatedPoly();
                if(bUpdateTile)
                    room.UpdateAllTile();
            }
        }

        /// <summary>
        /// Takes one axis-aligned box per non-hole contour of the floor region, starting min and
        /// max at ±1e8 so the first point sets both. The boxes are sorted largest first by the
        /// negated comparison of CGMath.VectorSize of their sizes, and mBound becomes their union.
        /// </summary>
        protected void UpdateBounds()
        {
            mBounds.Clear();
            for (int i = 0; i < mFloorRegion.NofContours; ++i)
            {
                if (!mFloorRegion.ContourIsHole[i])
                {
                    Rect bount = new Rect();
                    Vector2 min = new Vector2(100000000.0f, 100000000.0f);
                    Vector2 max = new Vector2(-100000000.0f, -100000000.0f);
                    Vector2[] pnts = mFloorRegion.Contour[i].ToPoints();
                    for (int j = 0; j < pnts.Length; ++j)
                    {
                        min.x = Mathf.Min(pnts[j].x, min.x);
                        min.y = Mathf.Min(pnts[j].y, min.y);
                        max.x = Mathf.Max(pnts[j].x, max.x);
                        max.y = Mathf.Max(pnts[j].y, max.y);
                    }
                    bount.min = min;
                    bount.max = max;
                    mBounds.Add(bount);
                }
            }

            mBound.min = mBound.max = Vector2.zero;
            if (mBounds.Count > 0)
            {
                if (mBounds.Count > 1)
                {
                    mBounds.Sort((Rect rc1, Rect rc2) =>
                        {
                            return -CGMath.VectorSize(rc1.size).CompareTo(CGMath.VectorSize(rc2.size));
                        });
                }

                Vector2 min = mBounds[0].min;
			    Vector2 max = mBounds[0].max;
			    for(int i = 1; i < mBounds.Count; i++)
			    {
				    min.x = Mathf.Min(mBounds[i].min.x, min.x);
				    min.y = Mathf.Min(mBounds[i].min.y, min.y);
				    max.x = Mathf.Max(mBounds[i].max.x, max.x);
				    max.y = Mathf.Max(mBounds[i].max.y, max.y);
			    }
			    mBound.min = min;
			    mBound.max = max;
            }
        }
	}
}
