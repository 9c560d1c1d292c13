/*
 * Builds the ceiling molding layout for a room as a CeilingLineData list stored back on the room,
 * and rebuilds every flagged room when marked dirty. CreateCeilingLineDatasByRoom walks each inner
 * contour vertex and looks up the wall under each edge. It raycasts against temporary box
 * colliders placed on that wall's openings to split the edge into free spans. Each span becomes a
 * straight piece, trimmed where a convex or concave corner piece sits at a right-angled vertex.
 * m_curOperRoom is shared state and must be set, as CreateCeilingLineDatasByRoom does first,
 * before the wall lookup and height helpers run.
 */
using UnityEngine;
using System.Collections.Generic;
using MinoLix;
using MinoLix.Core;
using MinoLix.Core.IO;

namespace MinoLix.Game
{
    public class CeilingLineOperation : TSingleton<CeilingLineOperation>
    {
        /// <summary>
        /// Set by MarkDirty and cleared only at the end of a rebuild in AutoCreateAllCeilingLines,
        /// so several marks before one rebuild cause a single pass.
        /// </summary>
        bool m_bDirty = false;
        /// <summary>
        /// Resolved lazily by GetAssetPath and stays null until the first call.
        /// </summary>
        string m_AssetPath = null;

        /// <summary>
        /// The three size fields are copied from DefaultProperty and have no setters here. In the
        /// layout code x serves as the molding width and corner extent, z as a corner's other
        /// extent, and y as the molding height.
        /// </summary>
        Vector3 m_CeilingLineSize = DefaultProperty.CEILING_LINESIZE;
        public Vector3 CeilingLineSize { get { return m_CeilingLineSize; } }

        Vector3 m_CeilingConcaveSize = DefaultProperty.CEILING_CONCAVESIZE;
        public Vector3 CeilingConcaveSize { get { return m_CeilingConcaveSize; } }

        Vector3 m_CeilingConvexSize = DefaultProperty.CEILING_CONVEXSIZE;
        public Vector3 CeilingConvexSize { get { return m_CeilingConvexSize; } }

        /// <summary>
        /// Room currently being laid out. GetWallBySeg2D and GetCeilingLineStartPositionY read its
        /// owning floor, so it must be set before they run.
        /// </summary>
        HouseManager.Room m_curOperRoom = null;

        public void MarkDirty()
        {
            m_bDirty = true;
        }

        /// <summary>
        /// Caches the streaming-asset path on first use; an empty result is resolved again on the
        /// next call.
        /// </summary>
        public string GetAssetPath()
        {
            if(string.IsNullOrEmpty(m_AssetPath))
            {
                m_AssetPath = MinoLix.Core.IO.PathHelper.GetStreamAssetPath(DefaultProperty.CEILINGLINE_PATH);
            }

            return m_AssetPath;
        }
        /// <summary>
        /// Fixed submesh load names, paired with GetAssetPath when CeilingLine spawns each piece
        /// kind.
        /// </summary>
        public string GetStaightPath()
        {
            return "Line_submesh_0";
        }
        public string GetConvexPath()
        {
            return "convex_submesh_0";
        }
        public string GetConcavePath()
        {
            return "Concave_submesh_0";
        }
        /// <summary>
        /// Does nothing unless MarkDirty was called. It rebuilds the molding of each room on each
        /// floor that reports IsCreateCeilingLine, deleting the old line before creating the new
        /// one so the two never coexist. The flag is cleared afterwards.
        /// </summary>
        public void AutoCreateAllCeilingLines()
        {
            if (m_bDirty)
            {
                List<HouseManager.Floor> lstFloor = TSingleton<HouseManager.House>.Instance().GetFloors();
                for (int i = 0; i < lstFloor.Count; ++i)
                {
                    List<HouseManager.Room> rooms = lstFloor[i].GetRooms();

                    for (int j = 0; j < rooms.Count; ++j)
                    {
                        HouseManager.Room curRoom = rooms[j];

                        if(curRoom.IsCreateCeilingLine())
                        {
                            curRoom.DeleteCeilingLine();
                            curRoom.CreateCeilingLine();
                        }
                    }
                }

                m_bDirty = false;
            }
        }

        /// <summary>
        /// Returns false when the room has no inner contours, leaving the room's stored data as it
        /// was. Otherwise it replaces the room's data, possibly with an empty list. Each vertex j
        /// yields the straight pieces of the edge from j to the next vertex, plus one corner piece
        /// at j when allowed. A corner at the far end only shortens the straight.
        /// </summary>
        public bool CreateCeilingLineDatasByRoom(HouseManager.Room room)
        {
            m_curOperRoom = room;
            List<List<Vector2>> lstinnerCountourPoints = room.GetInnerContourPoints();

            if (lstinnerCountourPoints == null || lstinnerCountourPoints.Count <= 0)
                return false;
            List<CeilingLineData> datas = new List<CeilingLineData>();
            // Hit-span cache keyed by vertex position; each entry is the free-span list of the
            // edge leaving that vertex. It is shared by all contours of the room, so a position
            // repeated in another contour reuses the first result.
            Dictionary<Vector2,List<Vector2>> dicHitPoints = new Dictionary<Vector2, List<Vector2>>();
            for (int i = 0; i < lstinnerCountourPoints.Count; ++i)
            {
                List<Vector2> lstInnerCountourPoint = lstinnerCountourPoints[i];
                if (lstInnerCountourPoint != null && lstInnerCountourPoint.Count > 0)
                {
                    for (int j = 0; j < lstInnerCountourPoint.Count; ++j)
                    {
                        //取出当前点和下一个点
                        int lastPoint = j == 0 ? lstInnerCountourPoint.Count - 1 : j - 1;
                        // Both neighbour indices wrap around, so the contour is treated as closed.
                        // For a 4-point contour, j = 0 uses 3 and 1, and j = 3 uses 2 and 0.
                        int nextPoint = j == lstInnerCountourPoint.Count - 1 ? 0 : j + 1;

                        //获取当前点到上一个点的方向向量和当前点到下一个点的方向向量
                        Vector2 currentPoint = lstInnerCountourPoint[j];
                        Vector2 vDir1 = lstInnerCountourPoint[lastPoint] - currentPoint;
                        Vector2 vDir2 = lstInnerCountourPoint[nextPoint] - currentPoint;
            
                        //获取归一化向量
                        Vector3 vDir1nor = CGMath.Vector2ToVector3(vDir1,0f).normalized;
                        Vector3 vDir2nor = CGMath.Vector2ToVector3(vDir2,0f).normalized;

                        //是否创建拐角并记录拐角类型
                        bool bIsCreateCorner1 = true;
                        bool bIsCreateCorner2 = true;
                        // Tests the turn at the next vertex from its incoming edge reversed and
                        // its outgoing edge, so the straight can be shortened for a convex corner
                        // there.
                        bool nextIsConvex = CurrentPointIsConvex((currentPoint - lstInnerCountourPoint[nextPoint]),(lstInnerCountourPoint[(nextPoint + 1)%lstInnerCountourPoint.Count] - lstInnerCountourPoint[nextPoint]));

                        //获取当前点到下一个点的线段
                        Segment2D currentSeg2D = new Segment2D(currentPoint, lstInnerCountourPoint[nextPoint]);
                        HouseManager.Wall wall = GetWallBySeg2D(currentSeg2D);
                        // Edges on a special wall produce nothing: neither a straight nor the
                        // corner at j.
                        if (wall == null || !wall.IsSpecial)
                        {
                            //当前线段的长度
                            float length = currentSeg2D.GetLength();

                            //当前点的世界坐标
                            Vector3 currentPointPos = CGMath.Vector2ToVector3(currentPoint, GetCeilingLineStartPositionY());

                            //判断当前点的需要镂空的线段
                            List<Vector2> lstCurrentPointHitPoints = new List<Vector2>();
                            // The next vertex's entry holds the span list of its own outgoing
                            // edge, so filling it here gives the same result the following
                            // iteration would compute.
                            if (!dicHitPoints.ContainsKey(lstInnerCountourPoint[j]))
                            {
                                lstCurrentPointHitPoints = GetAllHitPointsWithSeg2D(lstInnerCountourPoint[j], lstInnerCountourPoint[nextPoint]);
                                dicHitPoints.Add(lstInnerCountourPoint[j], lstCurrentPointHitPoints);
                            }
                            else
                            {
                                dicHitPoints.TryGetValue(lstInnerCountourPoint[j], out lstCurrentPointHitPoints);
                            }

                            //判断下个点需要又添加镂空的线段
                            List<Vector2> lstNextPointHitPoints = new List<Vector2>();
                            if (!dicHitPoints.ContainsKey(lstInnerCountourPoint[nextPoint]))
                            {
                                lstNextPointHitPoints = GetAllHitPointsWithSeg2D(lstInnerCountourPoint[nextPoint], lstInnerCountourPoint[(nextPoint + 1)%lstInnerCountourPoint.Count]);
                                dicHitPoints.Add(lstInnerCountourPoint[nextPoint], lstNextPointHitPoints);
                            }
                            else
                            {
                                dicHitPoints.TryGetValue(lstInnerCountourPoint[nextPoint], out lstNextPointHitPoints);
                            }

                            //当前点是否可以创建凸拐角
                            bIsCreateCorner1 = IsPointCanCreateCorner(lstCurrentPointHitPoints,lstInnerCountourPoint[j], lstInnerCountourPoint[lastPoint], lstInnerCountourPoint[nextPoint]);

                            //当前点的下一个点是否可以创建凸拐角
                            bIsCreateCorner2 = IsPointCanCreateCorner(lstNextPointHitPoints, lstInnerCountourPoint[nextPoint],lstInnerCountourPoint[j], lstInnerCountourPoint[(nextPoint + 1) % lstInnerCountourPoint.Count]);

                            //是否可以创建拐角
                            if (CGMath.IsVertical(vDir1, vDir2,0.01f))
                            {
                                // A right-angled vertex counts as convex when vDir1 has a positive
                                // dot product with CGMath.VectorNormal of vDir2. The straight then
                                // starts one molding width past the vertex and is shortened by
                                // that width.
                                if (Vector2.Dot(vDir1,CGMath.VectorNormal(vDir2)) > 0)
                                {
                                    float offsetLength = m_CeilingLineSize.x;
                                    float offsetpos = m_CeilingLineSize.x;
                                    CreateLineAndCreateCornerDatas(true,lstCurrentPointHitPoints, bIsCreateCorner1, bIsCreateCorner2, nextIsConvex, vDir1nor, vDir2nor, currentPointPos, offsetLength, offsetpos, length, datas);
                                }
                                else
                                {
                                    // Concave corner: the straight loses the part of the corner
                                    // piece that extends beyond the molding width. With a 0.3 wide
                                    // corner and 0.1 molding, offsetLength is 0.2 and offsetpos is
                                    // 0.15 - 0.2 = -0.05.
                                    float offsetLength = m_CeilingConcaveSize.x - m_CeilingLineSize.x;
                                    float offsetpos = ((m_CeilingConcaveSize.x * 0.5f) - offsetLength);
                                    CreateLineAndCreateCornerDatas(false,lstCurrentPointHitPoints, bIsCreateCorner1, bIsCreateCorner2, nextIsConvex, vDir1nor, vDir2nor, currentPointPos, offsetLength, offsetpos, length, datas);
                                }
                            }
                            else 
                            {
                                // A vertex that is not a right angle gets no corner, so false is
                                // passed for the start corner and the straight is trimmed only at
                                // the far end.
                                float offsetLength = m_CeilingLineSize.x;
                                float offsetpos = m_CeilingLineSize.x;
                                CreateLineAndCreateCornerDatas(false, lstCurrentPointHitPoints, false, bIsCreateCorner2, nextIsConvex, vDir1nor, vDir2nor, currentPointPos, offsetLength, offsetpos, length, datas);
                            }
                        }
                    }
                }

            }

            room.SetCeilingLineDatas(datas);
            
            return true;
        }

        /// <summary>
        /// Appends the straight pieces for one edge, then adds the corner piece at its start vertex
        /// when bIsCreateCorner is set. With free spans, lstPoints holds start/end pairs and each
        /// pair becomes its own straight; otherwise one straight covers the whole edge from
        /// currentPointPos. Example without spans: length 3 with a convex start corner, a convex
        /// next corner and 0.1 molding gives offset 0.1 and length 3 - 0.1 - 0.1 = 2.8.
        /// </summary>
        private void CreateLineAndCreateCornerDatas(bool isConvex,List<Vector2> lstPoints,bool bIsCreateCorner, bool haveNextCorner,bool nextIsConvex ,Vector3 vDir1nor, Vector3 vDir2nor, Vector3 currentPointPos, float offsetLength,float offsetPos,float length,List<CeilingLineData> datas)
        {
            if (lstPoints != null && lstPoints.Count > 0)
            {        
                // Steps two at a time over the pairs; with an odd count the last unpaired point is
                // not used.
                for (int i = 0; i < lstPoints.Count - 1; i += 2)
                {
                    Segment2D seg = new Segment2D(lstPoints[i], lstPoints[i + 1]);

                    float newOffsetpos = 0f;
                    float newLength = seg.GetLength();

                    // Only the first span is trimmed for the start corner and only the last for
                    // the next corner. The branches are exclusive, so a single span that qualifies
                    // for both gets only the start trim.
                    if (i == 0 && bIsCreateCorner)
                    {
                        newOffsetpos = offsetPos;
                        newLength -= offsetLength;
                    }
                    else if (i == lstPoints.Count - 2 && haveNextCorner)
                    {
                        if (nextIsConvex)
                        {
                            // The far-end trim is at least one molding width: a concave
                            // offsetLength of 0.2 with width 0.1 stays 0.2, while a smaller value
                            // is raised to the width.
                            if(offsetLength < m_CeilingLineSize.x)
                            {
                                offsetLength = m_CeilingLineSize.x;
                            }
                            newLength -= offsetLength;
                        }
                    }

                    // Each span is placed from its own first point at molding height, not from the
                    // vertex.
                    Vector3 newCurrentPointPos = CGMath.Vector2ToVector3(lstPoints[i], GetCeilingLineStartPositionY());
                    CeilingLineData data = CreateStraightData(newLength, vDir2nor, newCurrentPointPos, newOffsetpos);
                    datas.Add(data);
                }
            }
            else
            {
                float offsetpos = 0f;
                float newLength = length;
                if (bIsCreateCorner)
                {
                    offsetpos = offsetPos;
                    newLength -= offsetLength;
                }
                if (haveNextCorner)
                {
                    if (nextIsConvex)
                    {
                        if (offsetLength < m_CeilingLineSize.x)
                        {
                            offsetLength = m_CeilingLineSize.x;
                        }
                        newLength -= offsetLength;
                    }
                }
                CeilingLineData lineData = CreateStraightData(newLength, vDir2nor, currentPointPos, offsetpos);
                datas.Add(lineData);
            }
            // The corner is added after the straights, at the vertex itself. Its kind follows
            // isConvex, which is true only on the convex right-angle branch.
            if (bIsCreateCorner)
            {
                if (isConvex)
                {
                    CeilingLineData convexData = CreateConvexData(vDir1nor, vDir2nor, currentPointPos);
                    datas.Add(convexData);
                }
                else
                {
                    CeilingLineData concaveData = CreateConcaveData(vDir1nor, vDir2nor, currentPointPos);
                    datas.Add(concaveData);
                }
            }
        }

        /// <summary>
        /// Takes the last hit in the sorted list, which is the one nearest seg.End. Returns true
        /// when the direction from seg.End to that hit differs from the direction back to seg.Start
        /// under Unity's tolerant Vector2 equality, for example when the hit lies exactly on
        /// seg.End. No wall or no hits gives false.
        /// </summary>
        private bool HaveLastObstacles(HouseManager.Wall wall,Segment2D seg)
        {
            Vector2 vDir = (seg.Start - seg.End).normalized;
            List<Vector2> lstHitPoints = GetSeg2DHitPointsByWall(wall, seg);
            if(lstHitPoints != null && lstHitPoints.Count > 0)
            {
                Vector2 vHitDir = (lstHitPoints[lstHitPoints.Count - 1] - seg.End).normalized;
                if (vHitDir != vDir)
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Decides whether a corner piece may sit at currentPoint. It fails when the edges are not
        /// judged perpendicular (tolerance 0.01), when the outgoing edge is on a special wall, or
        /// when the incoming edge is special, has an obstacle reaching the vertex, or is shorter
        /// than a convex corner. Every free span must also be long enough for the corner kind, and
        /// the first span must start at the vertex.
        /// </summary>
        private bool IsPointCanCreateCorner(List<Vector2> lstPoints,Vector2 currentPoint,Vector2 lastPoint,Vector2 nextPoint)
        {
            Vector2 vDirCur2Last = (lastPoint - currentPoint).normalized;
            Vector2 vDirCurr2Next = (nextPoint - currentPoint).normalized;

            bool bConvex = CurrentPointIsConvex(vDirCur2Last, vDirCurr2Next);

            Segment2D seg1 = new Segment2D(lastPoint, currentPoint);
            HouseManager.Wall wall1 = GetWallBySeg2D(seg1);
            
            Segment2D seg2 = new Segment2D(currentPoint, nextPoint);
            HouseManager.Wall wall2 = GetWallBySeg2D(seg2);

            Vector3 currentPointPos = CGMath.Vector2ToVector3(currentPoint, GetCeilingLineStartPositionY());

            if (!CGMath.IsVertical(vDirCur2Last, vDirCurr2Next, 0.01f))
                return false;

            if (wall2 != null && wall2.IsSpecial)
                return false;

            if (wall1 != null)
            {
                if (wall1.IsSpecial ||HaveLastObstacles(wall1,seg1))
                {
                    return false;
                }
            }

            // The incoming edge is measured against the convex corner size, whatever the corner
            // kind.
            if (seg1.GetLength() < m_CeilingConvexSize.x)
                return false;

            if (lstPoints != null && lstPoints.Count > 0)
            {

                for (int i = 0; i < lstPoints.Count - 1; i += 2)
                {
                    Segment2D seg = new Segment2D(lstPoints[i], lstPoints[i + 1]);
                    float length = seg.GetLength();

                    // If the first span starts anywhere but the vertex, the edge is blocked at the
                    // vertex, so no corner is placed there.
                    if (i == 0 && CGMath.Vector3ToVector2(currentPointPos) != lstPoints[i])
                        return false;

                    // With a 0.2 convex corner, a 0.15 span rejects a convex corner. For a concave
                    // corner the minimum span is the concave width minus the molding width.
                    if (length < m_CeilingConvexSize.x && bConvex)
                        return false;
                    if (length < m_CeilingConcaveSize.x - m_CeilingLineSize.x && !bConvex)
                        return false;
                }
            }

            return true;
        }
        /// <summary>
        /// True when the dot product of the first direction with CGMath.VectorNormal of the second
        /// is positive; a zero or negative result counts as not convex.
        /// </summary>
        private bool CurrentPointIsConvex(Vector2 vDir1nor, Vector2 vDir2nor)
        {
            if (Vector2.Dot(vDir1nor, CGMath.VectorNormal(vDir2nor)) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Turns the wall hits along an edge into start/end pairs for the parts not covered by
        /// openings. An edge from (0,0) to (4,0) with hits at x = 1 and 2 gives spans 0..1 and
        /// 2..4. Hits at 1, 2, 3 and 3.5 give spans 0..1, 2..3 and 3.5..4. No wall or no hits
        /// yields an empty list.
        /// </summary>
        private List<Vector2> GetAllHitPointsWithSeg2D(Vector2 currentPoint,Vector2 nextPoint)
        {
            Segment2D currentSeg2D = new Segment2D(currentPoint, nextPoint);
            HouseManager.Wall wall = GetWallBySeg2D(currentSeg2D);

            //获取当前点到下一个点的方向
            Vector3 vDirCurrent2Next = CGMath.Vector2ToVector3(nextPoint - currentPoint,0f).normalized;
            List<Vector2> lstPoints = GetSeg2DHitPointsByWall(wall, currentSeg2D);
            List<Vector2> hitPoints = new List<Vector2>();
            if(lstPoints!= null && lstPoints.Count > 0)
            {
                // Adds a leading span only when the first hit lies ahead of Start; a hit exactly
                // at Start normalises to zero and adds none.
                if (CGMath.Vector2ToVector3((currentSeg2D.Start - lstPoints[0]), 0f).normalized == -vDirCurrent2Next)
                {
                    hitPoints.Add(currentSeg2D.Start);
                    hitPoints.Add(lstPoints[0]);
                }
                
                if (lstPoints.Count > 0)
                {
                    // Inner hits are added unchanged, keeping the alternating pair layout between
                    // the leading and trailing spans.
                    for (int i = 1; i < lstPoints.Count-1; ++i)
                    {
                        hitPoints.Add(lstPoints[i]);
                    }
                }


                // Likewise, a trailing span is added only when End lies beyond the last hit.
                if (CGMath.Vector2ToVector3((currentSeg2D.End - lstPoints[lstPoints.Count - 1]),0f).normalized == vDirCurrent2Next)
                {
                    hitPoints.Add(lstPoints[lstPoints.Count - 1]);
                    hitPoints.Add(currentSeg2D.End);
                }
            }

            return hitPoints;
        }

        /// <summary>
        /// Offsets a convex corner piece from the vertex by half its x and z extents, signed by the
        /// edge directions, and faces it along vDir1nor. With vDir1nor (1,0,0), vDir2nor (0,0,1)
        /// and a 0.2 by 0.2 piece, only the first branch fires, giving vertex + (0.1, 0, 0.1).
        /// </summary>
        private CeilingLineData CreateConvexData(Vector3 vDir1nor,Vector3 vDir2nor,Vector3 currentPointPos)
        {
            Vector3 vConvexPos = new Vector3(m_CeilingConvexSize.x * 0.5f, 0f, m_CeilingConvexSize.z * 0.5f);

            Vector3 vpos = Vector3.zero;
            Vector3 vpos2 = Vector3.zero;
            CeilingLineData convexData = new CeilingLineData();
            convexData.LineType = CeilingLineType.Convex;
            // Each branch fires only when vDir1nor has a component above 0.001 on that axis, so an
            // axis-aligned edge picks exactly one of them.
            if (!CGMath.IsZeroFloat(vDir1nor.x, 0.001f))
            {
                vpos = new Vector3(vConvexPos.x * vDir1nor.x, vConvexPos.y, vConvexPos.z * vDir2nor.z);
            }
            if (!CGMath.IsZeroFloat(vDir1nor.z, 0.001f))
            {
                vpos2 = new Vector3(vConvexPos.z * vDir2nor.x, vConvexPos.y, vConvexPos.x * vDir1nor.z);
            }

            Vector3 roomorigin = currentPointPos + vpos + vpos2;
            convexData.Pos = roomorigin;
            convexData.Direction = vDir1nor;

            return convexData;
        }

        /// <summary>
        /// Centres a straight halfway along its length plus offsetPos, measured from
        /// currentPointPos along vDir2nor, then shifts it half a molding width sideways along
        /// (dir.z, -dir.x). With vDir2nor (1,0,0), length 2.9, offset 0.1 and width 0.1, the result
        /// is vertex + (1.55, 0, -0.05). fextent shortens the centre distance and lengthens the
        /// piece at both ends; callers here leave it at 0.
        /// </summary>
        private CeilingLineData CreateStraightData(float newLength, Vector3 vDir2nor, Vector3 currentPointPos, float offsetPos = 0f,float fextent = 0f)
        {
            Vector3 vpos = Vector3.zero;
            CeilingLineData lineData = new CeilingLineData();
            lineData.LineType = CeilingLineType.Line;

            vpos = new Vector3(vDir2nor.x * ((newLength * 0.5f + offsetPos) - fextent)+ vDir2nor.z * m_CeilingLineSize.x * 0.5f, 0, ((m_CeilingLineSize.x * 0.5f) * -vDir2nor.x) + ((newLength * 0.5f + offsetPos) - fextent) * vDir2nor.z);

            lineData.Direction = vDir2nor;

            // Scale z carries the length, and CeilingLinePart.Spawn aligns local z with Direction.
            lineData.Scale = new Vector3(1,1,newLength + fextent * 2);

            //当前点到下一个点的世界坐标
            Vector3 linePos = currentPointPos + vpos;
            lineData.Pos = linePos;

            return lineData;
        }

        /// <summary>
        /// Works like CreateConvexData, but each half extent is reduced by how far the corner
        /// exceeds the molding width, the signs are flipped, and the piece faces vDir2nor. A 0.3 by
        /// 0.3 corner with 0.1 molding gives 0.15 - 0.2 = -0.05 per axis. With vDir1nor (1,0,0) and
        /// vDir2nor (0,0,1), that places it at vertex + (0.05, 0, 0.05).
        /// </summary>
        private CeilingLineData CreateConcaveData(Vector3 vDir1nor,Vector3 vDir2nor,Vector3 currentPointPos)
        {
            Vector3 vCenPaveSize = new Vector3(m_CeilingConcaveSize.x * 0.5f, 0f, m_CeilingConcaveSize.z * 0.5f);

            Vector3 vpos = Vector3.zero;
            Vector3 vpos2 = Vector3.zero;
            CeilingLineData concaveData = new CeilingLineData();
            concaveData.LineType = CeilingLineType.Concave;
            float dis = m_CeilingConcaveSize.x - m_CeilingLineSize.x;
            float dis2 = m_CeilingConcaveSize.z - m_CeilingLineSize.x;

            if (!CGMath.IsZeroFloat(vDir1nor.x, 0.001f))
            {
                vpos = new Vector3((vCenPaveSize.x - dis) * -vDir1nor.x, vCenPaveSize.y, (vCenPaveSize.z - dis2) * -vDir2nor.z);
            }
            if (!CGMath.IsZeroFloat(vDir1nor.z, 0.001f))
            {
                vpos2 = new Vector3((vCenPaveSize.z - dis2) * -vDir2nor.x, vCenPaveSize.y, (vCenPaveSize.x - dis) * -vDir1nor.z);
            }
            Vector3 roomorigin = currentPointPos + vpos + vpos2;
            concaveData.Pos = roomorigin;
            concaveData.Direction = vDir2nor;

            return concaveData;
        }

        /// <summary>
        /// Asks the floor of m_curOperRoom for walls matching the segment's ends and normal, and
        /// takes the first. No match returns null, which callers treat as an ordinary, non-special
        /// edge.
        /// </summary>
        private HouseManager.Wall GetWallBySeg2D(Segment2D seg2D)
        {
            List<HouseManager.Wall> lstWalls = m_curOperRoom.GetOwner<HouseManager.Floor>().GetWalls(seg2D.Start,seg2D.End,seg2D.GetNormal());

            if(lstWalls.Count > 0)
            {
                return lstWalls[0];
            }
            return null;
        }

        /// <summary>
        /// Colliders for this wall's openings are switched on before the raycast and off
        /// afterwards, so the check sees only this wall's openings and the boxes do not stay
        /// active. A null wall returns null; a null seg returns an empty list.
        /// </summary>
        private List<Vector2> GetSeg2DHitPointsByWall(HouseManager.Wall wall, Segment2D seg)
        {
            if (wall == null)
                return null;
        
            List<Vector2> lstPoints = new List<Vector2>();

            ObjectsOnWall objsOnWall = new ObjectsOnWall(wall);
            CreateObjsOnWallTempBox(objsOnWall);
            if (seg != null)
            {
                lstPoints = GetSeg2DHitPoints(seg, objsOnWall);
            }

            ClearObjsOnWallTempBox(objsOnWall);


            return lstPoints;
        }
        private List<Vector2> GetSeg2DHitPoints(Segment2D seg2D,ObjectsOnWall objsOnWall)
        {
            List<Vector2> lstPoints = null;


            // Raycasts only when winDoorBases or wallHoles is non-empty; otherwise it returns
            // null, which callers handle like an empty list.
            if (objsOnWall.winDoorBases.Count > 0 || objsOnWall.wallHoles.Count > 0)
            {
                lstPoints = RayTest(CGMath.Vector2ToVector3(seg2D.Start, GetCeilingLineStartPositionY()), CGMath.Vector2ToVector3(seg2D.End, GetCeilingLineStartPositionY()));
            }

            return lstPoints;
        }

        /// <summary>
        /// Mirrors CreateObjsOnWallTempBox with the same IsConvex filter, so exactly the boxes
        /// enabled there are disabled here. The collider components remain and are reused next
        /// time.
        /// </summary>
        private void ClearObjsOnWallTempBox(ObjectsOnWall objsOnWall)
        {
            if (objsOnWall.winDoorBases.Count > 0)
            {
                for (int i = 0; i < objsOnWall.winDoorBases.Count; ++i)
                {
                    CloseBoxCollider(objsOnWall.winDoorBases[i]);
                }
            }
            if (objsOnWall.wallHoles.Count > 0)
            {
                for (int i = 0; i < objsOnWall.wallHoles.Count; ++i)
                {
                    if (!objsOnWall.wallHoles[i].IsConvex())
                    {
                        CloseBoxCollider(objsOnWall.wallHoles[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Disables the root's BoxCollider rather than removing it.
        /// </summary>
        private void CloseBoxCollider(Spawn3D obj)
        {
            if(obj != null)
            {
               GameObject root = obj.GetRoot();

               // Logs a null root and skips this object.
               if(root == null)
                {
                    Debug.LogError(obj.GetName() + " Root is Null!");
                    return;
                }

               BoxCollider collider = root.GetComponent<BoxCollider>();
               if(collider != null)
                {
                    collider.enabled = false;
                }
            }
        }
        private void CreateObjsOnWallTempBox(ObjectsOnWall objsOnWall)
        {
            if (objsOnWall.winDoorBases.Count > 0 )
            {
                for (int i = 0; i < objsOnWall.winDoorBases.Count; ++i)
                {
                    CreateTempBoxCollider(objsOnWall.wall.Thickness,objsOnWall.winDoorBases[i]);
                }
            }
            if (objsOnWall.wallHoles.Count > 0)
            {
                for (int i = 0; i < objsOnWall.wallHoles.Count; ++i)
                {
                    if (!objsOnWall.wallHoles[i].IsConvex())
                    {
                        CreateTempBoxCollider(objsOnWall.wall.Thickness,objsOnWall.wallHoles[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Reuses or adds a BoxCollider on the object's root, sized to the object and as deep as
        /// the wall plus 0.1, so rays along the molding line cross it.
        /// </summary>
        private void CreateTempBoxCollider(float wallThickness,Spawn3D obj)
        {
            if(obj != null&& obj.GetSpawnInfo()!= null && obj.GetRoot() != null)
            {
                GameObject root = obj.GetRoot();
                BoxCollider collider = root.GetComponent<BoxCollider>();
                if(collider == null)
                {
                    collider = root.AddComponent<BoxCollider>();
                }

                SpawnInfo info = obj.GetSpawnInfo();
                Vector3 size = info.GetSize();
                Vector3 curScale = info.GetScale();

                // Depth is divided by the spawn scale z so the scaled depth comes out as wall
                // thickness + 0.1. For example, thickness 0.24 with scale z 2 gives 0.17 locally
                // and 0.34 after scaling.
                collider.size = new Vector3(size.x,size.y, (wallThickness + 0.1f) / curScale.z);
                // Centred at half height, so the box runs from the root's origin up to size.y.
                collider.center = new Vector3(0f, size.y / 2, 0f);

                collider.enabled = true;
            }
        }
        /// <summary>
        /// Finds where a segment at molding height enters and leaves the opening boxes on layer
        /// SkirtingLineCheck. One ray runs from Start towards End and one from End towards Start,
        /// each beginning 0.15 beyond its end point, because a ray that begins inside a collider
        /// does not report it. For one box spanning 1..2 on a 4-long edge, the forward hit is at 1
        /// and the backward hit at 2.
        /// </summary>
        private List<Vector2> RayTest(Vector3 vStart,Vector3 vEnd)
        {
            Vector3 vDir = (vStart - vEnd).normalized;
            vDir = vDir * 0.15f;
            RaycastHit[] startHits = Physics.RaycastAll(new Ray(vStart + vDir,vEnd - (vStart + vDir)), Vector3.Distance((vStart + vDir),vEnd), LayerMask.GetMask("SkirtingLineCheck"));
            RaycastHit[] endHits = Physics.RaycastAll(new Ray(vEnd - vDir, vStart - (vEnd - vDir)), Vector3.Distance(vStart, vEnd - vDir), LayerMask.GetMask("SkirtingLineCheck"));

            List<Vector2> lstPoints = new List<Vector2>();
            // Hits count only when both directions see the same number of boxes; otherwise the
            // result is empty and the edge is treated as free.
            if (startHits.Length == endHits.Length && startHits.Length != 0)
            {
                for(int i = 0;i < startHits.Length; ++i)
                {
                    lstPoints.Add(CGMath.Vector3ToVector2(startHits[i].point));
                    lstPoints.Add(CGMath.Vector3ToVector2(endHits[i].point));
                }

                // RaycastAll returns hits in no fixed order, so the points are sorted by distance
                // from Start, giving the alternating enter/leave order that callers pair up.
                lstPoints.Sort(delegate (Vector2 v1, Vector2 v2) { return Vector2.Distance(CGMath.Vector3ToVector2(vStart), v1).CompareTo(Vector2.Distance(CGMath.Vector3ToVector2(vStart), v2)); });
            }

            return lstPoints;
        }

        /// <summary>
        /// Places the molding centre half its height below the operated room's floor ceiling. Example:
        /// start 0, height 2.8, line height 0.1 gives 2.75.
        /// </summary>
        private float GetCeilingLineStartPositionY()
        {
            HouseManager.Floor floor = m_curOperRoom.GetOwner<HouseManager.Floor>();

            return floor.GetStartHeight() + floor.GetHeight() - m_CeilingLineSize.y * 0.5f;
        }
    }
}
