/*
 * Keeps an editable planar graph of vertices, segments and closed rings consistent while lines,
 * rectangles, polygons and curve outlines are inserted, split, dragged, thickened, merged or
 * deleted. Every insert goes through InsertLine, which tests the new line against each existing
 * segment. When breaking is on, BreakupSegments then splits the segments it hit, and
 * CombineOpenRings turns open segments that now close a path into new rings. Vertex adjacency
 * lists, segment-to-ring links, the open-segment list and the overlap and containment maps are
 * shared state that each edit updates, and dirty flags record what changed. After an edit the
 * caller runs PostChanged, which rebuilds the ring relations and then notifies each ring and
 * segment. Layers can also be copied shallowly, deep-copied through XML or by GUID lookup, and
 * saved to or loaded from XML.
 */
using System;
using System.Xml;
using System.Linq;
using System.Collections.Generic;
using PritaDex.Utility;
using UnityEngine;
using MinoLix.UI;
using MinoLix.GPCWrapper;
using MinoLix.Core;
using MinoLix.DataMgr;

namespace MinoLix.OM
{	
	/// <summary>
	/// Most public edit methods end with CombineOpenRings, so an open segment that now closes a
	/// path becomes a ring. PostChanged is left to the caller, and TestRingOverlap and
	/// TestRingContain only reflect an edit after it has run.
	/// </summary>
	public class OperationLayer
	{
        /// <summary>
        /// Callback that PostChanged and Reset invoke with this layer once their own work is done.
        /// </summary>
        public delegate void OnEndOperation(OperationLayer layer);
        /// <summary>
        /// Setting this directly leaves m_fPointRadius unchanged. SetPointRadius, by contrast,
        /// recomputes the tolerance from the radius.
        /// </summary>
        public float PointTolerance
        {
            get { return m_fPointTolerance; }
            set { m_fPointTolerance = value; }
        }

        #region Protected Defination
        /// <summary>
        /// Each ring's vertex array repeats its first vertex as the last entry, so the loops over
        /// it here stop one short of the end.
        /// </summary>
        protected List<Ring> m_arrClosedRing = new List<Ring>();
        /// <summary>
        /// Rebuilt from scratch by UpdateOverlapRings. AddContainRing also writes to it, recording
        /// each pair in both directions, and MarkRingDirty uses it to spread dirty flags to partner
        /// rings.
        /// </summary>
        protected Dictionary<Ring, List<Ring>> m_mapOverlapRings = new Dictionary<Ring, List<Ring>>();
        /// <summary>
        /// Keyed by the second argument of AddContainRing, with the first arguments listed. An
        /// intersection ring made by GetRingIntersections is a key whose list holds both source
        /// rings.
        /// </summary>
        protected Dictionary<Ring, List<Ring>> m_mapContainRings = new Dictionary<Ring, List<Ring>>();
        /// <summary>
        /// Segments that belong to no closed ring; CombineOpenRings looks for a path that closes
        /// each one into a ring.
        /// </summary>
        protected List<Segment> m_arrOpenRing = new List<Segment>();
        /// <summary>
        /// Integer keys in the break maps returned by InsertLine are indices into this list, so its
        /// order must not change between InsertLine and BreakupSegments.
        /// </summary>
        protected List<Segment> m_arrSegment = new List<Segment>();
        protected GuidVertexMap m_mapVertex = new GuidVertexMap();

        /// <summary>
        /// With the default radius the default tolerance below follows SetPointRadius's formula: 2
        /// * 0.06 + 0.001 = 0.121.
        /// </summary>
        protected float m_fPointRadius = 0.06f;
        /// <summary>
        /// Snap distance: points closer than this are treated as one vertex when lines are
        /// inserted, and edges shorter than this are skipped.
        /// </summary>
        protected float m_fPointTolerance = 0.121f;
        #endregion

        #region Curver Data
        /// <summary>
        /// Curve outlines stored beside the segment graph; GetCurverSegmes and GetAllCurverSegmes
        /// match their point pairs back to layer segments.
        /// </summary>
        protected List<Curver> m_arrCurver = new List<Curver>();
        #endregion

        #region Protected Const Defination
        /// <summary>
        /// Dot products of unit directions above this value count as too sharp a corner in the
        /// validity and move tests. SetMaxCosine keeps it within 0..1.
        /// </summary>
        protected float m_fMaxCornerCosine = 0.966f;
        /// <summary>
        /// GetDragLineStartInfo compares dot products against this value to decide whether a
        /// neighbouring segment is nearly perpendicular to the drag normal.
        /// </summary>
        protected float COS_INTERVAL_15ON90 = 0.258819f;

        /// <summary>
        /// Caps the length returned by GetSegmentMinMaxLength and sets how far its probe ray
        /// reaches.
        /// </summary>
        protected float m_fMaxSegmentLength = 20.0f;

        /// <summary>
        /// Thickness of the pieces that MakeNewSegment and SplitCurver create when a line is
        /// inserted with breaking on.
        /// </summary>
        protected float m_fDefaultSegmentExtent = 0.12f;

        /// <summary>
        /// Tolerance for treating two positions as exactly the same point, much smaller than
        /// m_fPointTolerance.
        /// </summary>
        protected float m_fPointEqualTolerance = 0.001f;
        #endregion

        #region Constructor and Copy
        
        public OperationLayer()
        {

        }
        //浅copy构造
        public OperationLayer(OperationLayer layer)
        {
            // Delegates to Copy, so the new layer shares every Ring, Segment and Curver object
            // with the source.
            Copy(layer);
        }
        //浅copy
        public void Copy(OperationLayer layer)
        {
            // Each collection is a new container holding the same Ring, Segment and Curver
            // objects. Adding or removing entries in one layer leaves the other untouched, but
            // changes to the objects show in both.
            m_arrClosedRing = new List<Ring>(layer.m_arrClosedRing);
            m_mapOverlapRings = new Dictionary<Ring, List<Ring>>(layer.m_mapOverlapRings);
            m_mapContainRings = new Dictionary<Ring, List<Ring>>(layer.m_mapContainRings);
            m_arrOpenRing = new List<Segment>(layer.m_arrOpenRing);
            m_arrSegment = new List<Segment>(layer.m_arrSegment);
            m_mapVertex = new GuidVertexMap(layer.m_mapVertex);
            m_arrCurver = new List<Curver>(layer.m_arrCurver);
        }
        //从xml节点读入新 xml转移后用
        public static OperationLayer DeepCopy(OperationLayer layer)
        {
            // The copy starts with default tolerances and corner limits, because only the graph
            // passes through XML. DeepCopyTo copies those settings.
            OperationLayer copy = new OperationLayer();
            XmlDocument doc = new XmlDocument();
            XmlNode root = doc.CreateNode(XmlNodeType.Element, "Root", null);
            doc.AppendChild(root);
            //Transload
            XmlNode node = doc.CreateNode(XmlNodeType.Element, "Operation", null); // 添加xml定义
            root.AppendChild(node);

            // SerializeOut writes the VertexList, CloseRings, Rings, Segments and Curvers nodes
            // directly under root, and SerializeIn reads the same names from root. The copy is
            // therefore rebuilt from vertex indices with fresh objects.
            layer.SerializeOut(doc, root);
            copy.SerializeIn(doc, root);

            return copy;
        }

        /// <summary>
        /// Copies object by object instead of going through XML, then rewires every reference to
        /// the copies by matching GUIDs, and finally copies the tuning values.
        /// </summary>
        public static OperationLayer DeepCopyTo(OperationLayer layer)
        {
            OperationLayer copy = new OperationLayer();
            // The vertex map is copied first so that it can be passed to Ring.DeepCopy and
            // Segment.DeepCopy below.
            copy.m_mapVertex = GuidVertexMap.DeepCopy(layer.m_mapVertex);
         
            //Rings
            int ringCount = layer.m_arrClosedRing.Count;
            for (int i = 0; i < ringCount; i++)
            {
                // Rings must be copied before the relation maps and segments, because both are
                // rebuilt by finding rings by GUID in copy.m_arrClosedRing. That only works if
                // Ring.DeepCopy keeps each ring's GUID.
                copy.m_arrClosedRing.Add(Ring.DeepCopy(layer.m_arrClosedRing[i], copy.m_mapVertex));
            }

            #region Overlap Contain

            foreach (var overlapRing in layer.m_mapOverlapRings)
            {
                //找到key对应在新图层的ring
                Ring key = layer.GetRingWithGuidFromNewLayer(overlapRing.Key.GetGuid(), copy.m_arrClosedRing);

                // A source key with no copy of the same GUID is dropped together with its whole
                // list.
                if (key != null)
                {
                    List<Ring> list = new List<Ring>();

                    for (int i = 0; i < overlapRing.Value.Count; i++)
                    {
                        //找到overlapRing.Value[i]对应在新图层的ring
                        Ring value = layer.GetRingWithGuidFromNewLayer(overlapRing.Value[i].GetGuid(), copy.m_arrClosedRing);

                        if (value != null)
                        {
                            list.Add(value);
                        }
                    }

                    // The new list keeps the source order and drops any ring that had no match.
                    copy.m_mapOverlapRings[key] = list;
                }

            }

            // The containment map is remapped the same way as the overlap map.
            foreach (var containRing in layer.m_mapContainRings)
            {
                Ring key = layer.GetRingWithGuidFromNewLayer(containRing.Key.GetGuid(), copy.m_arrClosedRing);

                if (key != null)
                {
                    List<Ring> list = new List<Ring>();

                    for (int i = 0; i < containRing.Value.Count; i++)
                    {
                        Ring value = layer.GetRingWithGuidFromNewLayer(containRing.Value[i].GetGuid(), copy.m_arrClosedRing);
                        if (value != null)
                        {
                            list.Add(value);
                        }
                    }

                    copy.m_mapContainRings[key] = list;
                }

            }

            #endregion

            //m_arrSegment
            int segmentCount = layer.m_arrSegment.Count;
            for (int i = 0; i < segmentCount; i++)
            {
                List<Ring> arrRings = new List<Ring>();

                // The source segment's ring links are translated to the new layer before the
                // segment is copied.
                List<Ring> releatedRings = layer.m_arrSegment[i].GetReleatedRings();
                for (int j = 0; j < releatedRings.Count; j++)
                {
                    // Each related ring is swapped for the copy that has the same GUID, so the new
                    // segment refers to rings of the new layer.
                    arrRings.Add(layer.GetRingWithGuidFromNewLayer(releatedRings[j].GetGuid(), copy.m_arrClosedRing));
                }

                // The copied segment is handed the new vertex map and the translated rings.
                Segment seg = Segment.DeepCopy(layer.m_arrSegment[i], copy.m_mapVertex, arrRings);
                copy.m_arrSegment.Add(seg);
            }

            //m_arrOpenRing 
            int OpenRingCount = layer.m_arrOpenRing.Count;
            for (int i = 0; i < OpenRingCount; i++)
            {
                // Open entries are resolved to the segments just copied, again by GUID, so this
                // relies on Segment.DeepCopy keeping GUIDs.
                Segment seg = layer.GetSegmentWithGuidFormNewLayer(layer.m_arrOpenRing[i].GetGuid(), copy.m_arrSegment);
                copy.m_arrOpenRing.Add(seg);
            }

            //Curver
            int curverCount = layer.m_arrCurver.Count;
            for (int i = 0; i < curverCount; i++)
            {
                // Curves are copied independently; they hold no references into the graph here.
                copy.m_arrCurver.Add(Curver.DeepCopy(layer.m_arrCurver[i]));
            }
            
            //Others
            copy.m_fMaxCornerCosine = layer.m_fMaxCornerCosine;
            copy.COS_INTERVAL_15ON90 = layer.COS_INTERVAL_15ON90;
            copy.m_fMaxSegmentLength = layer.m_fMaxSegmentLength;
            copy.m_fDefaultSegmentExtent = layer.m_fDefaultSegmentExtent;
            copy.m_fPointRadius = layer.m_fPointRadius;
            copy.m_fPointTolerance = layer.m_fPointTolerance;

            return copy;
        }

        /// <summary>
        /// 从新的ClosedRing中找出其guid相同的Ring
        /// </summary>
        private Ring GetRingWithGuidFromNewLayer(System.Guid guid, List<Ring> closedRing)
        {
            // Linear scan that returns null when no ring has the GUID. DeepCopyTo calls it once
            // per map entry and related ring, so copy cost grows with the square of the ring
            // count.
            for (int i = 0; i < closedRing.Count; i++)
            {
                if (closedRing[i].GetGuid() == guid)
                {
                    return closedRing[i];
                }
            }
            return null;
        }

        private Segment GetSegmentWithGuidFormNewLayer(System.Guid guid, List<Segment> allSegment)
        {
            // Same linear GUID scan as for rings, over the given segment list.
            for (int i = 0; i < allSegment.Count; i++)
            {
                if (allSegment[i].GetGuid() == guid)
                {
                    return allSegment[i];
                }
            }
            return null;
        }
        #endregion
        /// <summary>
        /// Compares with Equals rather than by reference; returns -1 when the ring is not in the
        /// closed list.
        /// </summary>
        public int GetRingIndex(Ring ring)
        {
            for (int i = 0; i < m_arrClosedRing.Count; ++i)
            {
                if (ring.Equals(m_arrClosedRing[i]))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns null when index is at or past the count.
        /// </summary>
        public Ring GetRing(int index)
        {
            if (m_arrClosedRing.Count > index)
            {
                return m_arrClosedRing[index];
            }

            return null;
        }

        /// <summary>
        /// Compares with Equals; -1 when absent.
        /// </summary>
        public int GetSegmentIndex(Segment seg)
        {
            for (int i = 0; i < m_arrSegment.Count; ++i)
            {
                if (seg.Equals(m_arrSegment[i]))
                {
                    return i;
                }
            }

            return -1;
        }

        public int GetVertexIndex(Vector2 vPoint, float fTolerance = 0.001f)
        {
            return m_mapVertex.GetVertexIndex(vPoint, m_fPointTolerance);
        }
        
        public List<Vector2> GetVectors()
        {
            return m_mapVertex.GetVectors();
        }

        /// <summary>
        /// 操作完成之后应该执行该函数 用于更新数据 确定Seg等对象 以创建对应的实体LineROam
        /// </summary>
        public void PostChanged(OnEndOperation delegateOnEndOp = null)
        {
            // Rebuilding the overlap and containment maps comes first, since it can delete
            // duplicate rings and add intersection rings that the callback and the notifications
            // below should see.
            UpdateOverlapRings();

            if (delegateOnEndOp != null)
            {
                delegateOnEndOp(this);
            }
                      
            //仅当Ring数据改变后 句柄才更新 否则不更新
            for (int i = 0; i < m_arrClosedRing.Count; ++i)
            {
                m_arrClosedRing[i].PostChanged();
            }

            for (int i = 0; i < m_arrSegment.Count; ++i)
            {
                m_arrSegment[i].PostChanged();
            }
        }

        /// <summary>
        /// Clears the segment graph and vertices. The curve list and the overlap and containment
        /// maps are not touched here.
        /// </summary>
        public void Reset(OnEndOperation delegateOnEndOp = null)
        {
            for (int i = 0; i < m_arrSegment.Count; ++i)
            {
                // Delete is called before the lists are cleared, so objects still referenced
                // elsewhere report IsDelete afterwards.
                m_arrSegment[i].Delete();
            }

            for (int i = 0; i < m_arrClosedRing.Count; ++i)
            {
                m_arrClosedRing[i].Delete();
            }
            
            m_arrOpenRing.Clear();
            m_arrSegment.Clear();
            m_arrClosedRing.Clear();
            m_mapVertex.Clear();

            if (delegateOnEndOp != null)
            {
                delegateOnEndOp(this);
            }
        }

        /// <summary>
        /// Returns -1 when the two points are within the point tolerance, 1 when vEnd landed on an
        /// existing vertex, and 0 otherwise.
        /// </summary>
        public int AddLine(Vector2 vStart, Vector2 vEnd, bool bBreakSeg = true)
        {          
            // With the default tolerance 0.121, a start (0,0) and end (0.1,0) are treated as one
            // point and nothing is inserted.
            if (CGMath.IsSameVector(vEnd, vStart, m_fPointTolerance))
            {
                return -1;
            }

            // The lookup must run before AddNewLine, because the insert adds vEnd to the map and a
            // later lookup would then always find it.
            int nPointIndex = m_mapVertex.GetVertexIndex(vEnd, m_fPointTolerance);
        
            // With bBreakSeg false the line goes in as a single open segment with no crossing
            // checks, and no ring search is run.
            AddNewLine(vStart, vEnd, bBreakSeg);
            

            if (-1 != nPointIndex)
            {                
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Draws an axis-aligned rectangle from two opposite corners as four edges of thickness
        /// 0.12, each inserted and broken before the next.
        /// </summary>
        public bool AddPolygon(Vector2 vLTCorner, Vector2 vRBCorner)
        {            
            // The tolerance is scaled for a diagonal distance. With the default 0.121, corners
            // closer than about 0.171 apart are rejected.
            if (CGMath.IsSameVector(vLTCorner, vRBCorner, m_fPointTolerance * 1.414f))
            {
                return false;
            }

            // The edges run LT to TR, TR to RB, RB to BL and BL back to LT, so the outline closes
            // on the vertex of the first corner.
            Vector2 vTopRight = new Vector2(vRBCorner.x, vLTCorner.y);
            Vector2 vBottomLeft = new Vector2(vLTCorner.x, vRBCorner.y);

            List<Segment> segList = null;
            // Breaking the hit segments after each edge matters, because the next edge's crossing
            // tests must see the already split segments.
            var breakSegList = InsertLine(vLTCorner, vTopRight, out segList, true, 0.12f);
            if (null != breakSegList)
                BreakupSegments(breakSegList);

            breakSegList = InsertLine(vTopRight, vRBCorner, out segList, true, 0.12f);
            if (null != breakSegList)
                BreakupSegments(breakSegList);

            breakSegList = InsertLine(vRBCorner, vBottomLeft, out segList, true, 0.12f);
            if (null != breakSegList)
                BreakupSegments(breakSegList);

            breakSegList = InsertLine(vBottomLeft, vLTCorner, out segList, true, 0.12f);
            if (null != breakSegList)
                BreakupSegments(breakSegList);

            // A single ring search after all four edges lets the closed outline become one ring.
            CombineOpenRings();
            return true;
        }

        public bool AddPolygon(List<Vector2> arrVertex, float thickness = 0.12f, bool bBreakSeg = true)
        {
            // The outline is made clockwise by reversing the caller's list in place.
            if (CGMath.IsPolygonInClockOrder(arrVertex))
            {
                arrVertex.Reverse();
            }
            // Only consecutive pairs are inserted and no edge from the last point back to the
            // first is added, so a closed outline needs its first point repeated at the end.
            for (int i = 0, size = arrVertex.Count - 1; i < size; ++i)
            {
                // Edges whose points lie within the point tolerance of each other are skipped, so
                // near-duplicate points do not produce tiny segments.
                if (!CGMath.IsSameVector(arrVertex[i + 1], arrVertex[i], m_fPointTolerance))
                {
                    List<Segment> segList = null;
                    // When bBreakSeg is false, InsertLine adds the edge unbroken and returns null,
                    // so BreakupSegments is skipped for it.
                    var breakSegList = InsertLine(arrVertex[i], arrVertex[i + 1], out segList, bBreakSeg, thickness);
                    if (null != breakSegList)
                        BreakupSegments(breakSegList);
                }
            }
        
            // Rings are searched once after the whole outline is in place.
            CombineOpenRings();
            return true;
        }

        /// <summary>
        /// Inserts a curve outline edge by edge and rebuilds the curver's point lists from what
        /// each insert reports. If the result splits, it is stored as several curvers.
        /// </summary>
        public bool AddCurver(Curver curver, float thickness = 0.12f, bool bBreakSeg = true)
        {
            // The reversal below works on this copy, so the curver's own list is not reordered
            // here, unlike the list passed to AddPolygon.
            List<Vector2> arrVertex = new List<Vector2>(curver.CurverPoints);
            if (CGMath.IsPolygonInClockOrder(arrVertex))
            {
                arrVertex.Reverse();
            }

            // Cleared so it can be refilled with the positions that SplitCurver reports for each
            // inserted edge, including any crossing points found on the way.
            curver.CurverPoints.Clear();

            int size = arrVertex.Count - 1;
            // With no crossings, each edge contributes only its start point. Crossing points add
            // extra entries to both CurverPoints and SplitPoints.
            for (int i = 0; i < size; ++i)
            {
                if (!CGMath.IsSameVector(arrVertex[i + 1], arrVertex[i], m_fPointTolerance))
                {
                    List<Vector2> cPoints = null;
                    List<Vector2> sPoints = null;
                    // The curve overload of InsertLine returns the piece positions in cPoints and
                    // the crossing positions in sPoints.
                    var breakSegList = InsertLine(arrVertex[i], arrVertex[i + 1], out cPoints, out sPoints, bBreakSeg, thickness);

                    if (null != cPoints)
                        curver.CurverPoints.AddRange(cPoints);
                    if (null != sPoints)
                        curver.SplitPoints.AddRange(sPoints);

                    if (null != breakSegList)
                        BreakupSegments(breakSegList);
                }
            }

            // When Split yields several point lists, each becomes its own Curver and the original
            // is not stored; otherwise the original object is stored.
            List<List<Vector2>> newPointsList = curver.Split();
            if (newPointsList.Count > 1)
            {
                for (int i = 0; i < newPointsList.Count; ++i)
                {
                    Curver c = new Curver(newPointsList[i]);
                    AddCurverToList(c);
                }
            }
            else
            {
                AddCurverToList(curver);
            }

            // A single ring search after the curve's edges are all in place.
            CombineOpenRings();
            return true;
        }

        /// <summary>
        /// Merges src into dest. Every segment ending at src is rewired to dest, rings swap src for
        /// dest, and src leaves the vertex map.
        /// </summary>
        public void CombinePoints(OperationVertex dest, OperationVertex src)
        {
            // Does nothing for nulls, for the same object, or when the two vertices do not compare
            // Equal. Callers such as MoveSegmentPoint set src's position first so that the
            // comparison passes.
            if (dest == null || src == null || (dest == src) || (!dest.Equals(src)))
                return;
                       
            // Each segment can touch src at one end only. The other end is the connect point whose
            // adjacency moves from src to dest.
            for (int i = 0; i < m_arrSegment.Count; ++i)
            {
                OperationVertex connectPoint = null;

                if (m_arrSegment[i].GetStart() == src)
                {
                    m_arrSegment[i].SetStart(dest);
                    connectPoint = m_arrSegment[i].GetEnd();
                }
                else if (m_arrSegment[i].GetEnd() != src)
                {
                    // Segments not touching src are left alone.
                    continue;
                }
                else
                {
                    m_arrSegment[i].SetEnd(dest);
                    connectPoint = m_arrSegment[i].GetStart();
                }

                // The neighbour drops src and is then linked to dest in both directions, so the
                // adjacency stays symmetric.
                connectPoint.PopLinked(src);
                LinkPoints(dest, connectPoint);
                LinkPoints(connectPoint, dest);
                MarkSegmentDirty(m_arrSegment[i]);
            }

            // Rings are updated after the segments, so each ring's vertex list names dest wherever
            // it named src.
            for (int i = 0; i < m_arrClosedRing.Count; ++i)
            {
                m_arrClosedRing[i].ReplacePoint(src, dest);
            }

            m_mapVertex.RemoveVertex(src);

            // Merging two vertices can make a ring pass through one vertex twice, so such rings
            // are split before open segments are searched for new rings.
            SplitSelfIntersectedRings();
            CombineOpenRings();
        }

        /// <summary>
        /// Runs SplitSelfIntersectedRing on every closed ring and appends the extra rings at the
        /// end.
        /// </summary>
        public void SplitSelfIntersectedRings()
        {
            // New rings are gathered separately and added after the loop, so this pass does not
            // visit rings it has just created.
            List<Ring> tempNewRings = new List<Ring>();
            for (int i = 0; i < m_arrClosedRing.Count; ++i)
            {
                List<Ring> destRings = new List<Ring>();
                SplitSelfIntersectedRing(m_arrClosedRing[i], destRings);
                // destRings always contains the original ring, which has been reshaped in place,
                // so it is removed before the new pieces are kept.
                if (destRings.Count > 1)
                {
                    destRings.Remove(m_arrClosedRing[i]);
                    tempNewRings.AddRange(destRings);
                }
            }
            m_arrClosedRing.AddRange(tempNewRings);
        }

        /// <summary>
        /// 把资源Ring进行一次切分 尽可能的将自相关切成小Ring
        /// </summary>
        /// <param name="resRing"></param>
        protected void SplitSelfIntersectedRing(Ring resRing, List<Ring> destRings)
        {
            // Splits a ring that visits the same vertex twice into two rings, then repeats on the
            // reshaped original until no vertex repeats.
            List<OperationVertex> vertexList = resRing.GetVertexArray();

            // Arrays of five entries or fewer, which is four distinct vertices plus the closing
            // copy, are taken as they are.
            if (vertexList.Count <= 5)
            {
                destRings.Add(resRing);
                return;       
            }

            // The closing copy of the first vertex is dropped so it is not mistaken for a repeat.
            vertexList.RemoveAt(vertexList.Count - 1);
            // Runs backwards so RemoveAt does not shift entries that are still to be compared;
            // adjacent duplicates collapse to one.
            for (int i = vertexList.Count - 1; i > 0; --i)
            {
                if (vertexList[i] == vertexList[i - 1])
                {
                    vertexList.RemoveAt(i);
                }
            }
            // Example: A B C A D E gives size 5. At i = 0, j searches down from 5 and finds A at
            // 3.
            int size = vertexList.Count - 1;
            bool needSplit = false;
            for (int i = 0; i < size; ++i)
            {
                OperationVertex startPoint = vertexList[i];
                for (int j = size; j > i; --j)
                {
                    OperationVertex endPoint = vertexList[j];
                    if (startPoint == endPoint)
                    {
                        // The stretch from the first occurrence up to but not including the
                        // second, A B C in the example, becomes the reshaped original ring.
                        List<OperationVertex> overlapVertices = vertexList.GetRange(i, j - i);

                        resRing.Recreate(overlapVertices, false);

                        // Removing that stretch leaves A D E, which becomes the new ring.
                        vertexList.RemoveRange(i, j - i);

                        Ring newRing = Ring.Create(vertexList, false);
                        // The segments on the new ring's edges, including the wrap from last to
                        // first, move their ring link from the original to the new ring.
                        destRings.Add(newRing);

                        //原先相关段需要去掉对原Ring的引用 并添加新Ring的引用
                        UpdateSegmentRings(vertexList, resRing, newRing);
                        needSplit = true;
                        break;
                    }
                }
                if (needSplit)
                    break;
            }
            // Only the reshaped original is checked again; recursion ends when no vertex repeats
            // or its array is small enough.
            if (needSplit)
            {
                SplitSelfIntersectedRing(resRing, destRings);
            }
            else
            {
                destRings.Add(resRing);
            }
        }
      
        private void UpdateSegmentRings(List<OperationVertex> verts, Ring oldRing, Ring newRing)
        {
            for (int i = 0; i < verts.Count; ++i)
            {
                // The modulo closes the loop, so the edge from the last vertex back to the first
                // is also relinked.
                int nextIndex = (i + 1) % verts.Count;
                Segment seg = GetSegment(verts[i], verts[nextIndex]);
                if (seg != null)
                {                    
                    seg.RemoveRing(oldRing);
                    seg.AddReleatedRing(newRing);
                }
            }
        }

        /// <summary>
        /// Splits seg at an existing vertex into two segments of thickness 0.12 that inherit seg's
        /// rings, then updates those rings and searches for new rings.
        /// </summary>
        public void SplitSegmentWithPoint(Segment seg, OperationVertex point)
        {
            // The old link between seg's ends must go, because the two ends are now joined only
            // through point.
            UnlinkPoints(seg.GetStart(), seg.GetEnd());

            // Both halves take seg's rings, so AddNewSegment links them to those rings instead of
            // putting them in the open list.
            AddNewSegment(new Segment(seg.GetStart(), point, 0.12f), seg.GetReleatedRings());
            AddNewSegment(new Segment(seg.GetEnd(), point, 0.12f), seg.GetReleatedRings());
            // seg is marked deleted and removed, but its ring list is still read below to update
            // those rings.
            seg.Delete();
            m_arrSegment.Remove(seg);
            List<OperationVertex> newPoint = new List<OperationVertex>();
            newPoint.Add(point);
            List<Ring> relatedRings = seg.GetReleatedRings();
            for (int i = 0; i < relatedRings.Count; ++i)
            {
                // Each ring is told that point now lies inside seg, so its vertex sequence can
                // include the new vertex.
                relatedRings[i].BreakupSegment(newPoint, seg);
            }

            // Rings that the split made dirty may now be cut by chords, so they are split before
            // open segments are searched for rings.
            SplitRings(relatedRings);
            CombineOpenRings();
        }

        /// <summary>
        /// Removing a segment also deletes every ring it bordered, so the ring search afterwards
        /// rebuilds whichever rings still close.
        /// </summary>
        public void DeleteSegment(Segment segment)
        {
            PrivateDeleteSegment(segment);
            CombineOpenRings();
        }

        /// <summary>
        /// The ring search runs afterwards so that rings lost with the point's segments are rebuilt
        /// where the remaining segments still close.
        /// </summary>
        public void DeletePoint(OperationVertex point)
        {
            PrivateDeletePoint(point);
            CombineOpenRings();
        }

        /// <summary>
        /// True only for a vertex with exactly two neighbours, whose two segments have equal
        /// thickness and run straight through it. Such a point can be removed by merging the two
        /// segments into one.
        /// </summary>
        public bool IsDeletePointOnly(OperationVertex point)
        {
            // Vertices with more or fewer than two neighbours fall straight through to false.
            List<OperationVertex> linkedPoints = point.GetLinkedVertices();
            if (linkedPoints.Count == 2)
            {                
                Segment forward = GetSegment(linkedPoints[0], point);
                Segment back = GetSegment(linkedPoints[1], point);
                if (forward == null || back == null)
                {
                    Debug.LogError("Seg == null!");
                    return false;
                }
                else
                {
                    // Thicknesses must match within 0.001, since the merged segment takes a single
                    // thickness.
                    if (!CGMath.IsZeroFloat(forward.GetExtent() - back.GetExtent(), 0.001f))
                    {
                        return false;
                    }
                }

                // Example: neighbours (0,0) and (2,0) around (1,0) give directions (-1,0) and
                // (1,0). The dot product is -1, so the point lies on a straight line.
                Vector2 dir0 = (linkedPoints[0].GetVector() - point.GetVector()).normalized;
                Vector2 dir1 = (linkedPoints[1].GetVector() - point.GetVector()).normalized;
                if (Vector2.Dot(dir0, dir1) < -0.999f)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A segment can be stretched when at least one end is dangling, meaning that end has a
        /// single neighbour.
        /// </summary>
        public bool IsSegmentStretchable(Segment seg)
        {
            OperationVertex start = seg.GetStart();
            OperationVertex end = seg.GetEnd();
            return start.GetLinkedCount() == 1 || end.GetLinkedCount() == 1;
        }

        /// <summary>
        /// Returns false for a segment with no dangling end. Otherwise it reports how far the
        /// dangling end may move along the segment's line before coming near another segment.
        /// </summary>
        public bool GetSegmentMinMaxLength(Segment seg, out float fMin, out float fMax)
        {
            // The lower bound is the point tolerance and the upper bound starts effectively
            // unlimited; both are set even when false is returned.
            fMin = m_fPointTolerance;
            fMax = 9999.0f;

            if (!IsSegmentStretchable(seg))
                return false;

            OperationVertex start = seg.GetStart();
            OperationVertex end = seg.GetEnd();

            OperationVertex fixPoint = null;
            OperationVertex movePoint = null;
            // The end prefers to move when both ends dangle, and the other end stays fixed.
            if (end.GetLinkedCount() == 1)
            {
                movePoint = end;
                fixPoint = start;
            }
            else
            {
                movePoint = start;
                fixPoint = end;
            }

            Vector2 fix = fixPoint.GetVector();
            Vector2 move = movePoint.GetVector();
            // The probe runs from the moving end outward along the fixed-to-move direction for
            // m_fMaxSegmentLength.
            Vector2 dir = (move - fix).normalized;
            Vector2 newMove = move + dir * m_fMaxSegmentLength;
            Vector2 interV = Vector2.zero;

            // Only the nearest crossing among all other segments limits the length.
            for (int i = 0; i < m_arrSegment.Count; ++i)
            {
                Segment inter = m_arrSegment[i];
                if (inter != seg)
                {
                    // A return of 0 means the two segments cross at a point within both.
                    int nInter = CGMath.SegmentsIntersection(inter.GetStart().GetVector(), inter.GetEnd().GetVector(), move, newMove, ref interV, 0f, 0.0001f);
                    if (0 == nInter)
                    {
                        // Example: fixed (0,0), crossing at (5,0) and tolerance 0.121 give 5 -
                        // 0.1815 = 4.8185. The margin keeps the end from landing on the other
                        // segment.
                        float length = Vector2.Distance(interV, fix) - m_fPointTolerance * 1.5f;
                        if (length < fMax)
                        {
                            fMax = length;
                        }
                    }
                }
            }

            // With no crossing, fMax stays 9999 and is capped to 20 here.
            if (fMax > m_fMaxSegmentLength)
            {
                fMax = m_fMaxSegmentLength;
            }
            else if (fMax < fMin + 0.001f)
            {
                // A limit below the minimum is raised to the minimum, so fMax is never smaller
                // than fMin.
                fMax = fMin;
            }
            
            return true;
        }

        /// <summary> 更改Point坐标 并将其与邻接点推进列队</summary>
        public void UpdatePointPosition(OperationVertex point, Vector2 vPos)
        {
            // Neighbours are refreshed as well, because moving this point changes the angles of
            // segments seen from them too.
            point.SetVector(vPos);
            UpdateLinked(point);

            List<OperationVertex> linked = point.GetLinkedVertices();

            for (int i = 0; i < linked.Count; ++i)
            {
                OperationVertex lk = linked[i];
                UpdateLinked(lk);
            }
        }

        /// <summary>
        /// Refreshes the adjacency order and dirty flags at both ends after a segment's own data
        /// changed.
        /// </summary>
        public void UpdateSegmentStruct(Segment seg)
        {
            UpdateLinked(seg.GetStart());
            UpdateLinked(seg.GetEnd());
        }
        #region Get Or Set
        public List<OperationVertex> GetLayerVertexList()
        {
            return m_mapVertex.GetVertexList();
        }
        /// <summary>
        /// Returns a new list, so callers may add or remove entries freely, but the Segment objects
        /// are shared with the layer.
        /// </summary>
        public List<Segment> GetLayerSegmentList()
        {
            List<Segment> tmp = new List<Segment>();
            tmp.AddRange(m_arrSegment);
            return tmp;
        }
        public List<Ring> GetLayerClosedRingList()
        {
            List<Ring> tmp = new List<Ring>();
            tmp.AddRange(m_arrClosedRing);
            return tmp;
        }
        public List<Segment> GetLayerOpenRingList()
        {
            List<Segment> tmp = new List<Segment>();
            tmp.AddRange(m_arrOpenRing);
            return tmp;
        }


        public void SetPointRadius(float fRadius)
        {
            // Radii below 0.0005 are raised to it.
            if (fRadius < 0.0005f)
                fRadius = 0.0005f;
            m_fPointRadius = fRadius;
            // Example: radius 0.06 gives 2 * 0.06 + 0.001 = 0.121.
            m_fPointTolerance = 2.0f * m_fPointRadius + m_fPointEqualTolerance;
        }

        public float GetPointRadius()
        {
            return m_fPointRadius;
        }

        public float GetPointTolerace()
        {
            return m_fPointTolerance;
        }

        /// <summary>小于0 or 大于1 返回</summary>
        public void SetMaxCosine(float fCornerCosine)
        {
            // Values outside 0..1 are ignored and the old value stays.
            if (fCornerCosine < 0.0f || fCornerCosine > 1.0f)
                return;
            m_fMaxCornerCosine = fCornerCosine;
        }

        /// <summary>小于0 返回 距离不改变</summary>
        public void SetDefaultExtent(float fExtent)
        {
            // Only values below -0.001 are refused, so tiny negative extents pass.
            if (fExtent < -0.001f)
                return;
            m_fDefaultSegmentExtent = fExtent;
        }

        public float GetDefaultSegmentExtent()
        {
            return m_fDefaultSegmentExtent;
        }

        /// <summary>
        /// Builds the ring's outline as positions. Straight edges add their start vertex and curved
        /// edges add their sampled middle points.
        /// </summary>
        public List<Vector2> GetPolyon(Ring ring)
        {
            List<OperationVertex> arrOperPoint = ring.GetVertexArray();
            int size = arrOperPoint.Count;
            List<Vector2> arrPoint = new List<Vector2>();
            // The last array entry is the closing copy, so j stops one short of it and each j, j +
            // 1 pair is one ring edge.
            for (int i = size - 1, j = 0; j < i; ++j)
            {
                // Because j stays below size - 1, ii is always j + 1 here and the modulo never
                // wraps.
                int ii = (j + 1) % arrOperPoint.Count;

                Segment seg = GetSegment(arrOperPoint[j], arrOperPoint[ii]);
                // A segment must exist for every ring edge, since the result is used without a
                // null check.
                if (seg.IsStraight())
                {
                    arrPoint.Add(arrOperPoint[j].GetVector());
                }
                else
                {
                    List<Vector2> arrCirclePoint = seg.GetCurve().GetCirclePoints(CircleSide.Middle);
                    // The arc samples are flipped when they do not start at this edge's start
                    // vertex, so the outline keeps the ring's direction.
                    if (!CGMath.IsZeroVector2(arrCirclePoint[0] - arrOperPoint[j].GetVector(), 0.001f))
                    {
                        arrCirclePoint.Reverse();
                    }
                    arrPoint.AddRange(arrCirclePoint);
                }
            }
            return arrPoint;
        }
        #endregion
        /// <summary>
        /// Applies the transform to the standalone curvers, which are not part of the segment
        /// graph.
        /// </summary>
        private void TurnOverPureCurves(Func<Vector2, Vector2> cbChange)
        {
            for (int i = 0; i < m_arrCurver.Count; ++i)
            {
                m_arrCurver[i].TurnOver(cbChange);
            }
        }

        /// <summary>
        /// Each segment is marked dirty even if straight, since its endpoints have moved.
        /// </summary>
        private void TurnOverCurveDatas(Func<Vector2, Vector2> cbChange)
        {
            for (int i = 0; i < m_arrSegment.Count; ++i)
            {
                Segment seg = m_arrSegment[i];
                if (seg.IsCurve())
                {
                    seg.GetCurve().TurnOver(cbChange);
                }
                seg.MarkDirty();
            }
        }

        /// <summary>
        /// Applies cbChange to the whole layer: vertices, standalone curves, ring direction and
        /// segment curve data.
        /// </summary>
        public void TurnOver(Func<Vector2, Vector2> cbChange)
        {
            // Vertices move first, so the segment curve data transformed last already sits on
            // moved endpoints.
            m_mapVertex.TurnOver(cbChange);
            TurnOverPureCurves(cbChange);
            // Each ring's vertex order is reversed as part of the transform.
            ReverseRing();
            TurnOverCurveDatas(cbChange);
        }

        private void ReverseRing()
        {
            for (int i = 0; i < m_arrClosedRing.Count; ++i)
            {
                m_arrClosedRing[i].Reverse();
            }
        }

        /// <summary>
        /// A layer counts as valid once it has at least one closed ring.
        /// </summary>
        public bool IsValid()
        {
            return m_arrClosedRing.Count > 0;
        }

        /// <summary>
        /// Returns -1 when the two vertices have no segment between them.
        /// </summary>
        public float GetLineExtent(OperationVertex Start, OperationVertex End)
        {
            Segment seg = GetSegment(Start, End);
            if (seg != null)
            {
                return seg.GetExtent();
            }
            return -1.0f;
        }

        #region Adsorb
        /// <summary>
        /// Snaps vPoint to line up horizontally or vertically with an existing vertex, or onto a
        /// nearby segment. It returns what was snapped to. vPoint is changed in place.
        /// </summary>
        public AdsorbInfo AdjustPoint(Vector2 vFixed, ref Vector2 vPoint, bool bFixed, bool bIgnoreFixed = false)
        {
            // Positions are in the same order as m_mapVertex.GetVertexList(), so an index found
            // here names a vertex in that list as well.
            List<Vector2> arrVector = m_mapVertex.GetVectors();
            int nFixedIndex = -1;
            // When bFixed is set, the fixed point (the other end of the line being drawn) takes
            // part in alignment even if it is not yet a vertex.
            if (bFixed)
            {
                // The fixed point is looked up with a 0.01 tolerance. When not found it is
                // appended, giving it an index past the real vertices; that index is later cleared
                // or marks the result invalid.
                nFixedIndex = m_mapVertex.GetVertexIndex(vFixed, 0.01f);
                if (-1 == nFixedIndex)
                {
                    // Appending to arrVector here only makes the fixed point a candidate for the
                    // search below.
                    arrVector.Add(vFixed);
                    nFixedIndex = arrVector.Count - 1;
                }
            }

            // Each axis keeps searching until it finds a match closer than the point tolerance,
            // then stops.
            bool bSearchHor = true;
            int nHorIndex = -1;
            float fHorDist = 1e8f;
            bool bSearchVer = true;
            int nVerIndex = -1;
            float fVerDist = 1e8f;

            for (int i = 0; i < arrVector.Count; ++i)
            {
                // With bIgnoreFixed the fixed point itself never becomes a snap target.
                if (bFixed && bIgnoreFixed && CGMath.IsZeroVector2(arrVector[i] - vFixed, m_fPointEqualTolerance))
                {
                    continue;
                }

                // Example: vPoint (1.05, 3.0) and a vertex at (1.0, 0.0) give dx 0.05 and dy 3.0.
                // With tolerance 0.121 that vertex is a vertical-alignment candidate.
                float fDx = Mathf.Abs(arrVector[i].x - vPoint.x);
                float fDy = Mathf.Abs(arrVector[i].y - vPoint.y);
                // A vertex must share x or y within the tolerance to matter; all others are
                // skipped.
                bool bSameX = fDx <= m_fPointTolerance;
                bool bSameY = fDy <= m_fPointTolerance;
                if (!bSameX && !bSameY)
                {
                    continue;
                }

                //竖直方向对齐
                if (bSearchVer && bSameX && fDy < fVerDist)
                {
                    nVerIndex = i;
                    fVerDist = fDy;
                    // A vertical match closer than the tolerance in y is as close as it can get,
                    // so that axis stops searching.
                    if (CGMath.IsZeroFloat(fVerDist, m_fPointTolerance))
                    {
                        bSearchVer = false;
                    }
                }

                //水平方向对齐
                if (bSearchHor && bSameY && fDx < fHorDist)
                {
                    nHorIndex = i;
                    fHorDist = fDx;
                    if (CGMath.IsZeroFloat(fHorDist, m_fPointTolerance))
                    {
                        bSearchHor = false;
                    }
                }

                // The loop ends early once both axes have found such close matches.
                if (!bSearchHor && !bSearchVer)
                {
                    break;
                }
            }

            return GetAdsorbInfo(vFixed, ref vPoint, bFixed, bIgnoreFixed, nFixedIndex, nHorIndex, nVerIndex, arrVector);
        }

        /// <summary>
        /// Turns the alignment indices into a final position and an AdsorbInfo. It tries segment
        /// snapping, then axis alignment, then the checks against the fixed point.
        /// </summary>
        public AdsorbInfo GetAdsorbInfo(Vector2 vFixed, ref Vector2 vPoint, bool bFixed, bool bIgnoreFixed, int nFixedIndex, int nHorAdsorbIndex, int nVerAdsorbIndex, List<Vector2> vList)
        {
            Segment adsorbSeg = null;

            // A segment is searched for when nothing aligned, or when the two axes matched
            // different vertices or only one axis matched. When both axes matched the same vertex,
            // vPoint just lands on that vertex below.
            if ((-1 == nHorAdsorbIndex && -1 == nVerAdsorbIndex) || nHorAdsorbIndex != nVerAdsorbIndex)
            {
                float fMinDist = 1e8f;
                int nSegIndex = -1;
                Vector2 vNearest = Vector2.zero;
                // The nearest qualifying segment wins.
                for (int i = 0; i < m_arrSegment.Count; ++i)
                {
                    Vector2 vSegStart = m_arrSegment[i].GetStart().GetVector();
                    Vector2 vSegEnd = m_arrSegment[i].GetEnd().GetVector();
                    // Segments touching the fixed point are skipped when it is ignored, so a line
                    // cannot snap onto its own starting segments.
                    if (bFixed && bIgnoreFixed && (CGMath.IsSameVector(vSegStart, vFixed, m_fPointTolerance) || CGMath.IsSameVector(vSegEnd, vFixed, m_fPointTolerance)))
                    {
                        continue;
                    }

                    Vector2 vProject = Vector2.zero;
                    // vProject receives the foot of the perpendicular from vPoint onto the
                    // segment's line.
                    float fDist = CGMath.PointDistToLine(vSegStart, vSegEnd - vSegStart, vPoint, ref vProject);
                    float fHalfExtent = m_arrSegment[i].GetExtent() * 0.5f;
                    // The point must be within half the segment's thickness plus the point radius
                    // and equality tolerance. The foot must also lie between the segment's ends,
                    // which the dot product of the two end vectors being negative ensures.
                    if (CGMath.IsZeroFloat(fDist, fHalfExtent + m_fPointRadius + m_fPointEqualTolerance)
                        && Vector2.Dot(vSegStart - (Vector2)vProject, vSegEnd - (Vector2)vProject) < 0.001f
                        && fDist < fMinDist)
                    {
                        fMinDist = fDist;
                        nSegIndex = i;
                        vNearest = vProject;
                    }
                }

                // vPoint is pulled onto the segment first, and may be moved along it below.
                if (nSegIndex != -1)
                {
                    vPoint = vNearest;
                    Vector2 vInter = Vector2.zero;
                    adsorbSeg = m_arrSegment[nSegIndex];
                    // When the fixed point is the vertex aligned on an axis, vPoint becomes the
                    // crossing of the segment's line with the line through the fixed point on that
                    // axis.
                    if (nHorAdsorbIndex >= 0 && vList.Count > nHorAdsorbIndex && vList[nHorAdsorbIndex] == vFixed)
                    {
                        CGMath.LineLineIntersection(adsorbSeg.GetStart().GetVector(), adsorbSeg.GetEnd().GetVector() - adsorbSeg.GetStart().GetVector(), vFixed, Vector2.right, ref vInter, 0.0001f);
                    }
                    else if (nVerAdsorbIndex >= 0 && vList.Count > nVerAdsorbIndex && vList[nVerAdsorbIndex] == vFixed)
                    {
                        CGMath.LineLineIntersection(adsorbSeg.GetStart().GetVector(), adsorbSeg.GetEnd().GetVector() - adsorbSeg.GetStart().GetVector(), vFixed, Vector2.up, ref vInter, 0.0001f);
                    }

                    // A zero result is taken as no crossing found, and the projection is kept.
                    if (vInter != Vector2.zero)
                    {
                        vPoint = vInter;
                    }
                }
            }

            Vector2 vHorInter = Vector2.zero;
            // Horizontal alignment makes vPoint share the matched vertex's y.
            if (nHorAdsorbIndex >= 0 && vList.Count > nHorAdsorbIndex)
            {
                if (adsorbSeg != null)
                {
                    // On a segment, vPoint slides along it to that y, except when the segment is
                    // itself horizontal.
                    if (!CGMath.IsZeroFloat(Mathf.Abs(Vector2.Dot(adsorbSeg.GetDir(), Vector2.right)) - 1.0f, 0.001f)
                        && CGMath.LineLineIntersection(adsorbSeg.GetStart().GetVector(), adsorbSeg.GetEnd().GetVector() - adsorbSeg.GetStart().GetVector(), new Vector2(vPoint.x, vList[nHorAdsorbIndex].y), Vector2.right, ref vHorInter, 0.0001f) == 0)
                    {
                        vPoint = vHorInter;
                    }
                }
                else
                {
                    // Without a segment, only y changes.
                    vPoint.y = vList[nHorAdsorbIndex].y;
                }
            }

            Vector2 vVerInter = Vector2.zero;
            // Vertical alignment works the same way on x.
            if (nVerAdsorbIndex >= 0 && vList.Count > nVerAdsorbIndex)
            {
                if (adsorbSeg != null)
                {
                    if (!CGMath.IsZeroFloat(Mathf.Abs(Vector2.Dot(adsorbSeg.GetDir(), Vector2.up)) - 1.0f, 0.001f)
                        && CGMath.LineLineIntersection(adsorbSeg.GetStart().GetVector(), adsorbSeg.GetEnd().GetVector() - adsorbSeg.GetStart().GetVector(), new Vector2(vList[nVerAdsorbIndex].x, vPoint.y), Vector2.up, ref vVerInter, 0.0001f) == 0)
                    {
                        vPoint = vVerInter;
                    }
                }
                else
                {
                    vPoint.x = vList[nVerAdsorbIndex].x;
                }
            }

            // The validity checks apply only when a fixed point exists and is not ignored.
            bool bValid = true;
            if (bFixed && !bIgnoreFixed)
            {
                // If both axes matched the fixed point, vPoint sits on the fixed point and the
                // result is marked invalid.
                if (nHorAdsorbIndex == nFixedIndex && nHorAdsorbIndex == nVerAdsorbIndex)
                {
                    bValid = false;
                }
                else
                {
                    // Otherwise a match on the fixed point is dropped, so it is not reported as a
                    // snap vertex.
                    if (nHorAdsorbIndex == nFixedIndex)
                    {
                        nHorAdsorbIndex = -1;
                    }
                    if (nVerAdsorbIndex == nFixedIndex)
                    {
                        nVerAdsorbIndex = -1;
                    }
                }
            }

            OperationVertex horVertex = null;
            OperationVertex verVertex = null;
            if (bValid)
            {
                // The indices are shared with the position list taken at the start, so they pick
                // the matching vertex objects here.
                List<OperationVertex> vertices = m_mapVertex.GetVertexList();
                if (nHorAdsorbIndex >= 0 && vList.Count > nHorAdsorbIndex)
                {
                    horVertex = vertices[nHorAdsorbIndex];
                }
                if (nVerAdsorbIndex >= 0 && vList.Count > nVerAdsorbIndex)
                {
                    verVertex = vertices[nVerAdsorbIndex];
                }
            }

            // Example: a fixed point and a vertical match at index 3 of a different vertex gives
            // an AdsorbInfo with that vertex as verVertex, no segment, and valid true.
            return new AdsorbInfo(adsorbSeg, horVertex, verVertex, bValid);
        }

        /// <summary>
        /// While a segment is dragged by vMoveDir, adjusts the move so the segment catches on a
        /// nearby vertex or lines up with a thicker parallel segment. A caught vertex is returned.
        /// </summary>
        public OperationVertex AdjustLine(Segment segment, ref Vector2 vMoveDir, ref bool bNeedTest, bool bIsCeilOpera = false)
        {
            if (segment == null)
            {
                return null;
            }

            OperationVertex vStart = segment.GetStart();
            OperationVertex vEnd = segment.GetEnd();
            // Endpoints and centre are computed at the proposed position; vNewCenter - vMoveDir is
            // therefore the centre before the move.
            Vector2 vNewStart = vStart.GetVector() + vMoveDir;
            Vector2 vNewEnd = vEnd.GetVector() + vMoveDir;
            Vector2 vNewCenter = (vNewStart + vNewEnd) * 0.5f;
            // A vertex counts as close when it is within half the thickness plus the point radius
            // and equality tolerance.
            float fAdsorbDist = segment.GetExtent() * 0.5f + m_fPointRadius + m_fPointEqualTolerance;

            List<OperationVertex> vertices = m_mapVertex.GetVertexList();
            // The first close vertex wins, and the segment's own endpoints are never candidates.
            for (int i = 0; i < vertices.Count; ++i)
            {
                if (vStart != vertices[i] && vEnd != vertices[i]
                    && CGMath.IsZeroFloat(CGMath.PointDistToLine(vNewStart, vNewEnd - vNewStart, vertices[i].GetVector()), fAdsorbDist))
                {
                    // The vertex is projected onto the line through the new centre along the move
                    // direction.
                    Vector2 vProject = CGMath.ProjectPointToLine(vNewCenter, vMoveDir, vertices[i].GetVector());
                    // The move becomes the vector from the old centre to that projection, so the
                    // segment's centre line passes through the vertex.
                    vMoveDir = vProject - (vNewCenter - vMoveDir);
                    bNeedTest = false;
                    return vertices[i];
                }
            }

            // Ceiling operations skip the thickness alignment below.
            if (!bIsCeilOpera)
            {
                Vector2 vNormal = segment.GetNormal();
                for (int i = 0; i < m_arrSegment.Count; ++i)
                {
                    if (segment.Equals(m_arrSegment[i]))
                    {
                        continue;
                    }

                    Vector2 vOtherNormal = m_arrSegment[i].GetNormal();
                    // Only two axis-aligned segments on the same axis are compared: both normals
                    // vertical or both horizontal.
                    if ((CGMath.IsZeroFloat(vNormal.x, 0.001f) && CGMath.IsZeroFloat(vOtherNormal.x, 0.001f))
                        || (CGMath.IsZeroFloat(vNormal.y, 0.001f) && CGMath.IsZeroFloat(vOtherNormal.y, 0.001f)))
                    {
                        Vector2 vOtherStart = m_arrSegment[i].GetStart().GetVector();
                        float fOtherExtent = m_arrSegment[i].GetExtent();
                        // fGap is half the other's thickness minus the distance from its start to
                        // the moved line.
                        float fGap = fOtherExtent * 0.5f - CGMath.PointDistToLine(vNewStart, vNewEnd - vNewStart, vOtherStart);
                        // Only a thicker neighbour gives a positive half difference and triggers
                        // alignment.
                        float fHalfDiff = (fOtherExtent - segment.GetExtent()) * 0.5f;
                        // Example: other thickness 0.24, own 0.12 and distance 0.05 give fHalfDiff
                        // 0.06 and fGap 0.07, which is inside the window.
                        if (fHalfDiff > 0.0f && fGap >= -0.07f && fGap < 0.15f)
                        {
                            Vector2 vProject = CGMath.ProjectPointToLine(vNewCenter, vMoveDir, vOtherStart);
                            // The moved centre lands fHalfDiff past the other's line in the move
                            // direction. In the example the faces then meet: 0.06 + 0.06 = 0.12 =
                            // half of 0.24.
                            vMoveDir = vProject + vMoveDir.normalized * fHalfDiff - (vNewCenter - vMoveDir);
                            bNeedTest = false;
                            return null;
                        }
                    }
                }
            }

            return null;
        }
        #endregion

        #region Line Valid
        /// <summary>
        /// Checks a line about to be drawn from vStart. It is rejected when it crosses the body of
        /// a curved segment or leaves a segment it starts on at too shallow an angle.
        /// </summary>
        public bool IsNewLineValid(Vector2 vStart, Vector2 vEnd)
        {
            List<Segment> startSegs = new List<Segment>();
            for (int i = 0; i < m_arrSegment.Count; ++i)
            {
                Segment seg = m_arrSegment[i];
                Vector2 vInter = Vector2.zero;
                // Curve pieces from index 1 to Count - 3 are tested, so the end pieces, where the
                // line may meet the curve at its ends, are skipped.
                if (seg.IsCurve())
                {
                    List<Vector2> arrCirclePoints = seg.GetCurve().GetCirclePoints(CircleSide.Middle);
                    // A return of 0 means the line and the curve piece cross at a point within
                    // both.
                    for (int k = 1; k < arrCirclePoints.Count - 2; ++k)
                    {
                        int nNext = k + 1;
                        if (CGMath.SegmentsIntersection(arrCirclePoints[k], arrCirclePoints[nNext], vStart, vEnd, ref vInter, m_fPointEqualTolerance, 0.0001f) == 0)
                        {
                            return false;
                        }
                    }
                }

                Vector2 vSegStart = seg.GetStart().GetVector();
                Vector2 vSegEnd = seg.GetEnd().GetVector();
                // Segments passing through vStart are collected for the angle checks below.
                if (CGMath.IsPointOnSegment(vSegStart, vSegEnd, vStart, 0.001f))
                {
                    startSegs.Add(seg);
                }
            }

            // Every segment at the start is checked, and any one can reject the line.
            foreach (Segment seg in startSegs)
            {
                Vector2 vSegStart = seg.GetStart().GetVector();
                Vector2 vSegEnd = seg.GetEnd().GetVector();
                // vSegDir points from the segment end farther from vStart toward the nearer end.
                Vector2 vSegDir = Vector2.Distance(vSegStart, vStart) >= Vector2.Distance(vSegEnd, vStart) ? vSegEnd - vSegStart : vSegStart - vSegEnd;
                Vector2 vProject = CGMath.ProjectPointToLine(vSegStart, vSegDir, vEnd);
                Vector2 vRef;
                // With a single segment, the reference depends on whether vStart is at an end or
                // in the middle of it.
                if (startSegs.Count == 1)
                {
                    // At the segment's start, the reference points from its end out past the
                    // start. Example: segment (0,0)-(2,0) and vStart (0,0) give reference (-2,0),
                    // and a line to (1,0.1) gives about 5.7 degrees and is rejected.
                    if (CGMath.IsZeroVector2(vStart - vSegStart, m_fPointEqualTolerance))
                    {
                        vRef = vStart - vSegEnd;
                    }
                    else if (CGMath.IsZeroVector2(vStart - vSegEnd, m_fPointEqualTolerance))
                    {
                        vRef = vStart - vSegStart;
                    }
                    else
                    {
                        // A line leaving the middle of a segment perpendicular to it is always
                        // accepted.
                        if (CGMath.IsZeroVector2(vStart - vProject, m_fPointEqualTolerance))
                        {
                            return true;
                        }
                        vRef = vStart - vProject;
                    }
                }
                else
                {
                    // When several segments meet at vStart, each one's own direction is the
                    // reference.
                    vRef = vSegDir;
                }

                // Angles below 15 degrees mean the new line folds back too closely onto the
                // segment.
                float fAngle = Vector2.Angle((vStart - vEnd).normalized, vRef);
                if (fAngle < 15.0f || fAngle > 345.0f)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks a candidate line against all segments. It rejects sharp corners at shared points
        /// and endpoints that sit near another line without touching it.
        /// </summary>
        public bool IsLineValid(Vector2 vStart, Vector2 vEnd)
        {
            // Bounding boxes are compared before the exact test, so far-away segments are skipped
            // cheaply.
            Rect lineBound = new Segment2D(vStart, vEnd).GetBound();
            Vector2 vLineDir = (vEnd - vStart).normalized;
            for (int i = 0; i < m_arrSegment.Count; ++i)
            {
                Segment seg = m_arrSegment[i];
                Vector2 vInter = Vector2.zero;
                if (seg.IsCurve())
                {
                    List<Vector2> arrCirclePoints = seg.GetCurve().GetCirclePoints(CircleSide.Middle);
                    for (int k = 1; k < arrCirclePoints.Count - 2; ++k)
                    {
                        int nNext = k + 1;
                        if (CGMath.SegmentsIntersection(arrCirclePoints[k], arrCirclePoints[nNext], vStart, vEnd, ref vInter, m_fPointEqualTolerance, 0.0001f) == 0)
                        {
                            return false;
                        }
                    }
                }

                Vector2 vSegStart = seg.GetStart().GetVector();
                Vector2 vSegEnd = seg.GetEnd().GetVector();
                Vector2 vSegDir = (vSegEnd - vSegStart).normalized;
                Rect segBound = new Segment2D(vSegStart, vSegEnd).GetBound();
                if (segBound.min.x > lineBound.max.x || segBound.max.x < lineBound.min.x
                    || segBound.min.y > lineBound.max.y || segBound.max.y < lineBound.min.y)
                {
                    continue;
                }

                // 0 means a crossing within both segments; -1 is taken below as the parallel case.
                int nInter = CGMath.SegmentsIntersection(vSegStart, vSegEnd, vStart, vEnd, ref vInter, m_fPointEqualTolerance, 0.0001f);
                // Distances between this and the point tolerance form the band that is rejected.
                // With the defaults that band is 0.061 to 0.121.
                float fMinDist = m_fPointRadius + 0.001f;
                if (0 == nInter)
                {
                    // A crossing at an endpoint of either line is a shared corner, so only its
                    // angle is checked.
                    if (CGMath.IsZeroVector2(vInter - vSegStart, m_fPointEqualTolerance) || CGMath.IsZeroVector2(vInter - vSegEnd, m_fPointEqualTolerance)
                        || CGMath.IsZeroVector2(vInter - vStart, m_fPointEqualTolerance) || CGMath.IsZeroVector2(vInter - vEnd, m_fPointEqualTolerance))
                    {
                        // The direction from vEnd to vStart is compared with the segment's
                        // direction, and a dot product above the corner limit is too sharp.
                        if (Vector2.Dot((vStart - vEnd).normalized, vSegDir) > m_fMaxCornerCosine)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // For an interior crossing, both halves of the new line are compared with
                        // the half of the segment that runs toward its start.
                        Vector2 vInterDir = (vSegStart - vInter).normalized;
                        float fStartDot = Vector2.Dot((vStart - vInter).normalized, vInterDir);
                        float fEndDot = Vector2.Dot((vEnd - vInter).normalized, vInterDir);
                        if (fStartDot > m_fMaxCornerCosine || fEndDot > m_fMaxCornerCosine)
                        {
                            return false;
                        }

                        // Each endpoint of one line is then measured against the other line.
                        // Example: an endpoint 0.09 from the other line falls in the band 0.061 to
                        // 0.121 and is rejected, while 0 or 0.2 pass.
                        float fDist = CGMath.PointDistToLine(vStart, vLineDir, vSegStart);
                        if (fDist > fMinDist && fDist < m_fPointTolerance)
                        {
                            return false;
                        }
                        fDist = CGMath.PointDistToLine(vStart, vLineDir, vSegEnd);
                        if (fDist > fMinDist && fDist < m_fPointTolerance)
                        {
                            return false;
                        }
                        fDist = CGMath.PointDistToLine(vSegStart, vSegDir, vStart);
                        if (fDist > fMinDist && fDist < m_fPointTolerance)
                        {
                            return false;
                        }
                        fDist = CGMath.PointDistToLine(vSegStart, vSegDir, vEnd);
                        if (fDist > fMinDist && fDist < m_fPointTolerance)
                        {
                            return false;
                        }
                    }
                }
                else if (-1 == nInter && CGMath.IsZeroFloat(CGMath.PointDistToLine(vSegStart, vSegDir, vStart), m_fPointEqualTolerance))
                {
                    // For collinear lines through vStart, endpoint-to-endpoint distances in the
                    // same band are rejected.
                    float fDist = CGMath.VectorSize(vSegStart - vStart);
                    if (fDist > fMinDist && fDist < m_fPointTolerance)
                    {
                        return false;
                    }
                    fDist = CGMath.VectorSize(vSegEnd - vStart);
                    if (fDist > fMinDist && fDist < m_fPointTolerance)
                    {
                        return false;
                    }
                    fDist = CGMath.VectorSize(vSegStart - vEnd);
                    if (fDist > fMinDist && fDist < m_fPointTolerance)
                    {
                        return false;
                    }
                    fDist = CGMath.VectorSize(vSegEnd - vEnd);
                    if (fDist > fMinDist && fDist < m_fPointTolerance)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        #endregion

        #region Private Defines
        /// <summary>
        /// Finds the segment joining two vertices in either order. With bSetStart a reversed match
        /// is flipped in place, so vPoint1 becomes its start.
        /// </summary>
        public Segment GetSegment(OperationVertex vPoint1, OperationVertex vPoint2, bool bSetStart = false)
        {
            int index = m_arrSegment.FindIndex((Segment seg) => 
            {
                if ((seg.GetStart() == vPoint1 && seg.GetEnd() == vPoint2))
                {
                    return true;
                }
                else if ((seg.GetEnd() == vPoint1 && seg.GetStart() == vPoint2))
                {
                    // The flip happens inside the search predicate, but FindIndex stops at the
                    // first true, so only the returned segment is changed.
                    if (bSetStart)
                    {
                        seg.Revert();
                    }
                    return true;
                }
                return false;
            });
            
            if (index < 0)
            {
                return null;
            }

            return m_arrSegment[index];
        }

        /// <summary>
        /// Finds the first segment that overlaps the given span by position, within fTolerance
        /// distance.
        /// </summary>
        public Segment GetSegment(Vector2 vPoint1, Vector2 vPoint2, float fTolerance)
        {
            int index = m_arrSegment.FindIndex((Segment seg) =>
            {
                Vector2 vSegStart = seg.GetStart().GetVector();
                Vector2 vSegEnd = seg.GetEnd().GetVector();
                float fDist;
                // The overlap test must succeed and the reported distance must be below
                // fTolerance.
                if (CGMath.SegmentOverlapTest(vSegStart, vSegEnd, vPoint1, vPoint2, out fDist) && fDist < fTolerance)
                {
                    return true;
                }
                return false;
            });

            if (index < 0)
            {
                return null;
            }

            return m_arrSegment[index];
        }

        #endregion

        #region Serialized
        /// <summary>
        /// Writes the layer to XML, with rings and open segments stored as indices into the vertex
        /// list written first.
        /// </summary>
        public void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            #region Output Point List
            // Vertex order here defines the indices used by every later section and by
            // SerializeIn.
            List<Vector2> Points = m_mapVertex.GetVectors();
            XmlNode Vertex = doc.CreateNode(XmlNodeType.Element, "VertexList", null);
            parent.AppendChild(Vertex);
            for (int i = 0; i < Points.Count; i++)
            {
                XmlNode VertexNode = doc.CreateNode(XmlNodeType.Element, "Vertex", null);
                Vertex.AppendChild(VertexNode);
                XmlWrapper.CreateNode(doc, VertexNode, "x", Points[i].x.ToString());
                XmlWrapper.CreateNode(doc, VertexNode, "y", Points[i].y.ToString());
            }
            #endregion
            #region Output ClosedRing List
            // Each closed ring becomes a Ring node with one child per vertex index; child names
            // are VI0, VI1 and so on, but the reader only uses their text.
            XmlNode CloseRings = doc.CreateNode(XmlNodeType.Element, "CloseRings", null);
            parent.AppendChild(CloseRings);
            for (int i = 0; i < m_arrClosedRing.Count; i++)
            {
                XmlNode RingNode = doc.CreateNode(XmlNodeType.Element, "Ring", null);
                CloseRings.AppendChild(RingNode);
                List<OperationVertex> v = m_arrClosedRing[i].GetVertexArray();
                for (int j = 0; j < v.Count - 1; j++)//最后一个是第一个的拷贝 不能存取
                {
                    //将运算结构的vector坐标转化为 vertexlist中对应的顺序
                    int index = m_mapVertex.GetVertexIndex(v[j].GetVector(), m_fPointEqualTolerance);
                    if (-1 != index)
                    {
                        XmlNode VertexNode = doc.CreateNode(XmlNodeType.Element, "Vertex", null);
                        RingNode.AppendChild(VertexNode);
                        // A vertex whose position is not found with the equality tolerance is
                        // logged and left out of the ring.
                        XmlWrapper.CreateNode(doc, VertexNode, "VI" + j.ToString(), index.ToString());
                    }
                    else
                    {
                        Debug.LogError(" ~~~~ m_arrClosedRing      index  == -1 ~~~~");
                    }
                }
            }
            #endregion
            #region Output OpenSegment List
            // Each open segment becomes a Ring node holding two children, the start and end vertex
            // indices, both named after the open-segment position.
            XmlNode Rings = doc.CreateNode(XmlNodeType.Element, "Rings", null);
            parent.AppendChild(Rings);
            for (int i = 0; i < m_arrOpenRing.Count; i++)
            {
                XmlNode RingNode = doc.CreateNode(XmlNodeType.Element, "Ring", null);
                Rings.AppendChild(RingNode);

                //将运算结构的vector坐标转化为 vertexlist中对应的顺序
                int index = m_mapVertex.GetVertexIndex(m_arrOpenRing[i].GetStart().GetVector(), 0.0001f);
    
                if (-1 != index)
                {
                    // The end index is written only when the start was found.
                    XmlWrapper.CreateNode(doc, RingNode, "VI" + i.ToString(), index.ToString());
                    //将运算结构的vector坐标转化为 vertexlist中对应的顺序
                    index = m_mapVertex.GetVertexIndex(m_arrOpenRing[i].GetEnd().GetVector(), 0.0001f);
                    XmlWrapper.CreateNode(doc, RingNode, "VI" + i.ToString(), index.ToString());
                }
                else
                {
                    Debug.LogError(" ~~~~ m_arrOpenRing      index  == -1 ~~~~");
                }
            }
            #endregion
            // Segment data and curvers are written after the index-based sections; SerializeIn
            // reads them in the same order.
            SerializeOutSegments(doc, parent);
            SerializeOutCurvers(doc, parent);
        }

        /// <summary>
        /// Rebuilds the layer from the nodes under parent and returns true when at least one closed
        /// ring was loaded.
        /// </summary>
        public bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            XmlNode Node = parent;
            if (null != Node)
            {
                // Existing vertices are dropped, so indices in the file are resolved against the
                // freshly loaded list.
                m_mapVertex.Clear();

                XmlNodeList List = Node.SelectSingleNode("VertexList").SelectNodes("Vertex");
                if (null != List)
                {
                    foreach (XmlNode child in List)
                    {
                        string x = XmlWrapper.GetNodeValue(child, "x");
                        string y = XmlWrapper.GetNodeValue(child, "y");
                        if (x != "" && y != "")
                        {
                            Vector2 vPointPos = new Vector2(float.Parse(x), float.Parse(y));
                            // Vertices are added in file order, so their positions in the map
                            // match the indices written by SerializeOut.
                            m_mapVertex.PrivateAddVertex(vPointPos);
                        }
                        else
                        {
                            // A vertex missing x or y aborts the whole load and resets the layer.
                            Debug.LogError("Invalid operation point.");
                            Reset();
                            return false;
                        }
                    }
                }
                
                // Closed rings are replaced only when a CloseRings node exists.
                XmlNode closeRings = parent.SelectSingleNode("CloseRings");
                if (null != closeRings)
                {
                    m_arrClosedRing.Clear();

                    XmlNodeList rings = closeRings.SelectNodes("Ring");
                    if (null != rings)
                    {
                        foreach (XmlNode ringNode in rings)
                        {
                            List<OperationVertex> arrVertex = new List<OperationVertex>();
                            bool bError = false;
                            foreach (var op in ringNode.ChildNodes)
                            {
                                string s = (op as XmlNode).InnerText;
                                int value = 0;
                                // An index is valid only within 0 to vertex count - 1; the first
                                // bad one skips the whole ring.
                                if (int.TryParse(s, out value) && value > -1 && value < m_mapVertex.GetVertexList().Count)
                                {
                                    arrVertex.Add(m_mapVertex[value]);
                                }
                                else
                                {
                                    Debug.LogWarning("Invalid ring point index: " + s);
                                    bError = true;
                                    break;
                                }
                            }
                            if (bError)
                            {
                                Debug.LogWarning("Invalid closed ring found, skipped.");
                                continue;
                            }

                            // Invalid rings are logged and skipped; valid ones are linked to their
                            // edge segments below.
                            Ring newRing = Ring.Create(arrVertex, true);

                            if (!newRing.IsValid())
                            {
                                Debug.LogWarning("Invalid closed ring found, skipped.");
                            }
                            else
                            {
                                m_arrClosedRing.Add(newRing);

                                // The modulo includes the closing edge from the last vertex back
                                // to the first, since the file holds no closing copy.
                                for (int i = 0; i < arrVertex.Count; ++i)
                                {
                                    int nxetIndex = (i + 1) % arrVertex.Count;

						            // An edge shared by two rings reuses the segment made for the
						            // first ring and gains a second ring link.
						            Segment segTemp = GetSegment(arrVertex[i], arrVertex[nxetIndex]);
						            if (segTemp != null)
						            {
                                        segTemp.AddReleatedRing(newRing);
						            }
						            else
						            {
							            // Missing edges are created with thickness 0.12;
							            // SerializeInAndSortSegments can then restore their saved
							            // data.
							            Segment seg = new Segment(arrVertex[i], arrVertex[nxetIndex], 0.12f);
                                        List<Ring> arrRing = new List<Ring>();
                                        arrRing.Add(newRing);
                                        AddNewSegment(seg, arrRing);
						            }
                                }
                            }
                        }
                    }
                }
                
                // Open segments are loaded after the rings, so AddNewSegment skips any whose ends
                // were already linked by a ring edge.
                XmlNode openRings = parent.SelectSingleNode("Rings");
                if (null != openRings)
                {
                    m_arrOpenRing.Clear();

                    XmlNodeList rings = openRings.SelectNodes("Ring");
                    if (null != rings)
                    {
                        foreach (XmlNode ringNode in rings)
                        {
                            List<OperationVertex> arrVertex = new List<OperationVertex>();
                            bool bError = false;
                            foreach (var op in ringNode.ChildNodes)
                            {
                                string s = (op as XmlNode).InnerText;
                                int value = 0;
                                if (int.TryParse(s, out value) && value > -1 && value < m_mapVertex.GetVertexList().Count)
                                {
                                    arrVertex.Add(m_mapVertex[value]);
                                }
                                else
                                {
                                    Debug.LogWarning("Invalid segment point index: " + s);
                                    bError = true;
                                    break;
                                }
                            }
                            if (bError)
                            {
                                Debug.LogWarning("Invalid segment points.");
                                continue;
                            }
                                                        
                            // Exactly two indices make an open segment; other counts are logged
                            // and skipped.
                            if (arrVertex.Count != 2)
                            {
                                Debug.LogWarning("Invalid segment found, count is not 2, skipped.");
                            }
                            else
                            {
                                // Passing no rings puts the segment into m_arrOpenRing as well.
                                Segment seg = new Segment(arrVertex[0], arrVertex[1], 0.12f);
                                AddNewSegment(seg, null);
                            }
                        }
                    }
                }
                // Must run after rings and open segments exist, because it matches saved segment
                // data to those segments.
                SerializeInAndSortSegments(doc, parent);
                SerializeInCurvers(doc, parent);
            }
            
            // The result reflects only whether closed rings exist, even when no CloseRings node
            // was present.
            return m_arrClosedRing.Count > 0;
        }

        /// <summary>
        /// Restores each segment's saved data and, when every segment is accounted for, reorders
        /// m_arrSegment to the saved order.
        /// </summary>
        private void SerializeInAndSortSegments(XmlDocument doc, XmlNode parent)
        {
            XmlNode segments = parent.SelectSingleNode("Segments");
            if (null != segments)
            {
                XmlNodeList nodeList = segments.SelectNodes("Segment");
                if (null != nodeList)
                {
                    // Segments matched so far, in file order.
                    List<Segment> oldSegs = new List<Segment>();
                    // Snapshot of the current order, used if the file does not cover all segments.
                    List<Segment> allSegs = new List<Segment>(m_arrSegment);
                    for (int i = 0; i < nodeList.Count; ++i)
                    {
                        XmlNode node = nodeList[i];
                        Vector2 vStart;
                        XmlWrapper.GetVector2(node, "Start", out vStart);
                        Vector2 vEnd;
                        XmlWrapper.GetVector2(node, "End", out vEnd);
                        
                        // A throwaway segment with fresh vertices at the saved positions, used
                        // only to find the real segment by Equals.
                        Segment testSeg = new Segment(new OperationVertex(vStart, false), new OperationVertex(vEnd, false), 0.12f);
                        Segment oldSeg = m_arrSegment.Find((s) => { return s.Equals(testSeg); });
                        // The first saved segment without a match stops the scan.
                        if(oldSeg == null)
                        {
                            //若出现解析数组错误，则跳出循环
                            break;
                        }
                        // Matched segments take their saved data even if the reorder is abandoned
                        // later.
                        oldSeg.SerializeIn(doc, node);
                        oldSegs.Add(oldSeg);
                        // Removing matches means an empty list at the end proves every segment was
                        // matched.
                        m_arrSegment.Remove(oldSeg);
                    }
                    //若解析出现成功则将m_arrSegment置为经解析之后的数组
                    if (m_arrSegment.Count <= 0)
                    {
                        // All matched: the list takes the file order, so indices line up with the
                        // saved layer.
                        m_arrSegment = oldSegs;
                    }
                    else
                    {
                        // Otherwise the previous order is kept.
                        m_arrSegment = allSegs;
                    }
                }
            }
        }

        /// <summary>
        /// Curvers from the file are appended to m_arrCurver.
        /// </summary>
        private void SerializeInCurvers(XmlDocument doc, XmlNode parent)
        {
            XmlNode curversNode = parent.SelectSingleNode("Curvers");
            if (null != curversNode)
            {
                XmlNodeList nodeList = curversNode.SelectNodes("Curver");
                if (null != nodeList)
                {
                    for (int i = 0; i < nodeList.Count; ++i)
                    {
                        Curver curver = new Curver();
                        curver.SerializeIn(doc, nodeList[i]);
                        m_arrCurver.Add(curver);
                    }
                }
            }
        }

        /// <summary>
        /// Each segment writes its own data under a Segment node; the reader finds it again from
        /// its Start and End positions.
        /// </summary>
        private void SerializeOutSegments(XmlDocument doc, XmlNode parent)
        {
            XmlNode segments = doc.CreateNode(XmlNodeType.Element, "Segments", null);
            parent.AppendChild(segments);
            for (int i = 0; i < m_arrSegment.Count; i++)
            {
                XmlNode segmentNode = XmlWrapper.CreateSubNode(doc, segments, "Segment");
                m_arrSegment[i].SerializeOut(doc, segmentNode);
            }
        }
        
        private void SerializeOutCurvers(XmlDocument doc, XmlNode parent)
        {
            XmlNode curversNode = doc.CreateNode(XmlNodeType.Element, "Curvers", null);
            parent.AppendChild(curversNode);
            for (int i = 0; i < m_arrCurver.Count; i++)
            {
                XmlNode curverNode = XmlWrapper.CreateSubNode(doc, curversNode, "Curver");
                m_arrCurver[i].SerializeOut(doc, curverNode);
            }
        }
        #endregion

        #region Public test
        /// <summary>
        /// Reads the map built by the last PostChanged; false when src has no overlap entry.
        /// </summary>
        public bool TestRingOverlap(Ring src, Ring test)
        {
            if (m_mapOverlapRings.ContainsKey(src))
            {
                return m_mapOverlapRings[src].Contains(test);
            }
            return false;
        }

        /// <summary>
        /// Reads the containment map built by the last PostChanged; false for nulls or when src is
        /// no key.
        /// </summary>
        public bool TestRingContain(Ring src, Ring test)
        {
            if (src == null || test == null) return false;
            if (m_mapContainRings.ContainsKey(src))
            {
                return m_mapContainRings[src].Contains(test);
            }
            return false;
        }
        #endregion

        #region Public Operations
        /// <summary>
        /// Splits seg at the point of it nearest vPos and returns the two halves in segList.
        /// segList stays empty when a vertex already sits there.
        /// </summary>
        public void BreakSegment(Segment seg, Vector2 vPos, out List<Segment> segList)
        {
            OperationVertex vBegin = seg.GetStart();
            OperationVertex vEnd = seg.GetEnd();

            // Straight segments project onto their line, and curved ones onto their circle.
            if (seg.IsStraight())
            {
                vPos = CGMath.ProjectPointToLine(vBegin.GetVector(), seg.GetDir(), vPos);
            }
            else
            {
                CGMath.PointProjectToCircle(vPos, seg.GetCurve().CenterPoint, seg.GetCurve().Radius, ref vPos);
            }
            
            segList = new List<Segment>();

            // When the projected point lies within tolerance of an existing vertex, nothing
            // changes.
            if (m_mapVertex.GetVertexIndex(vPos, m_fPointTolerance) >= 0)
            {
                return;
            }

            // Splitting a segment into two always creates a new vertex here.
            OperationVertex vNew = m_mapVertex.AddVertex(vPos);


            // The old segment is marked deleted and leaves both the segment and open lists.
            seg.Delete();

            m_arrSegment.Remove(seg);
            m_arrOpenRing.Remove(seg);



            // The ends are unlinked before the halves are added, so AddNewSegment does not see
            // them as already linked.
            UnlinkPoints(vBegin, vEnd);
            // Both halves keep the original thickness and share the new vertex as their end.
            Segment newSegment0 = new Segment(vBegin, vNew, seg.GetExtent());
            Segment newSegment1 = new Segment(vEnd, vNew, seg.GetExtent());

            // Curved halves get a control point at the middle of their arc.
            if (seg.IsCurve())
            {
                Vector2 vCenter = seg.GetCurve().CenterPoint;
                float fRadius = seg.GetCurve().Radius;
                // Example: centre (0,0), radius 1, begin (1,0) and new point (0,1) give chord
                // midpoint (0.5,0.5). Normalised and scaled, the control point is (0.707,0.707),
                // halfway along the arc.
                Vector2 v1 = ((vBegin + vNew) * 0.5f - vCenter).normalized;
                Vector2 v2 = ((vEnd + vNew) * 0.5f - vCenter).normalized;
                Vector2 ctrlPoint1 = vCenter + v1 * fRadius;
                Vector2 ctrlPoint2 = vCenter + v2 * fRadius;

                newSegment0.SwitchCurve(true);
                newSegment0.UpdateCtrlPoint(ctrlPoint1);

                newSegment1.SwitchCurve(true);
                newSegment1.UpdateCtrlPoint(ctrlPoint2);
            }

            
            // The halves inherit the original rings, so they go into those rings rather than into
            // the open list.
            List<Ring> rings = seg.GetReleatedRings();
            AddNewSegment(newSegment0, rings);
            AddNewSegment(newSegment1, rings);


            // Each ring gets the new vertex between the two original ends, so its vertex sequence
            // matches the two halves.
            for (int i = 0; i < rings.Count; ++i)
            {
                rings[i].InsertPoint(vBegin, vEnd, vNew);
            }

            segList.Add(newSegment0);
            segList.Add(newSegment1);
        }
        #endregion
        #region Protected Operations

        /// <summary>
        /// Splits the segment at nIndex at Vertex by shortening the existing segment to end at
        /// Vertex. The remainder is added as a new segment, which BreakupSegments then addresses as
        /// the last list entry.
        /// </summary>
        protected void SplitSegment(int nIndex, OperationVertex Vertex)
        {
            // Out-of-range indices and splits at an endpoint are ignored.
            if (nIndex < 0 || nIndex >= m_arrSegment.Count)
            {
                return;
            }

            Segment seg = m_arrSegment[nIndex];
            if (seg.GetStart() == Vertex || seg.GetEnd() == Vertex)
            {
                return;
            }

            // The old start-to-end link goes first, since both pieces now pass through Vertex.
            UnlinkPoints(seg.GetStart(), seg.GetEnd());
            
      
            // The Vertex-to-end piece is added only when those two are not already joined, and it
            // inherits the segment's rings.
            if (!Vertex.IsLinked(seg.GetEnd()))
            {
                AddNewSegment(new Segment(Vertex, seg.GetEnd(), seg.Extent), seg.GetReleatedRings());
            }

            // When Vertex is already joined to the start, that piece already exists, so the
            // original is only marked deleted. BreakupSegments removes it later.
            if (Vertex.IsLinked(seg.GetStart()))
            {
                seg.Delete();
                return;
            }
            
            // Otherwise the segment object is reused as the start-to-Vertex piece and linked in
            // both directions.
            seg.MarkDirty();
            seg.SetEnd(Vertex);
            LinkPoints(seg.GetStart(), seg.GetEnd());
            LinkPoints(seg.GetEnd(), seg.GetStart());
        }

        /// <summary>
        /// break up segments by point dict.
        /// </summary>
        /// <param name="mapBreakSegs">m_arrSegment index, split position.</param>
        protected void BreakupSegments(Dictionary<int, List<OperationVertex>> mapBreakSegs)
        {
            // Rings touched by single-point breaks, split afterwards in one pass.
            List<Ring> rings = new List<Ring>();
            
            // Keys index m_arrSegment. They stay valid during this loop because SplitSegment only
            // appends and marks deletions, and deleted segments are swept out after the loop.
            foreach (var p in mapBreakSegs)
            {
                // A single point cuts the segment in two.
                if (p.Value.Count < 2)
                {
                    for (int i = 0; i < m_arrClosedRing.Count; ++i)
                    {
                        if (m_arrClosedRing[i].BreakupSegment(p.Value, m_arrSegment[p.Key]))
                        {
                            if (!rings.Contains(m_arrClosedRing[i]))
                            {
                                rings.Add(m_arrClosedRing[i]);
                            }
                        }
                    }

                    // The rings are told about the break before the segment is split, while
                    // m_arrSegment[p.Key] still spans the whole length.
                    SplitSegment(p.Key, p.Value[0]);
                }
                else
                {
                    // Two points arise when a new line lies inside an existing segment, so the
                    // segment is cut twice.
                    List<Ring> contains = new List<Ring>();
                    for (int i = 0; i < m_arrClosedRing.Count; ++i)
                    {
                        if (m_arrClosedRing[i].BreakupSegment(p.Value, m_arrSegment[p.Key]))
                        {
                            contains.Add(m_arrClosedRing[i]);
                        }
                    }

                    // v points from the first point back to the segment's start, and v1 points
                    // from the first point to the second.
                    Vector2 v = m_arrSegment[p.Key].GetStart() - p.Value[0];
                    Vector2 v1 = p.Value[1] - p.Value[0];
                    // A negative dot means the first point is nearer the start, so it is cut there
                    // first. Example: segment (0,0)-(10,0) with points (3,0) and (7,0) gives -12,
                    // so it splits at 3 and then the appended remainder at 7.
                    if (Vector2.Dot(v, v1) < 0)
                    {
                        SplitSegment(p.Key, p.Value[0]);
                        SplitSegment(m_arrSegment.Count - 1, p.Value[1]);
                    }
                    else
                    {
                        SplitSegment(p.Key, p.Value[1]);
                        SplitSegment(m_arrSegment.Count - 1, p.Value[0]);
                    }

                    // Rings along a double break only gain their new segment links; they are not
                    // split.
                    for (int i = 0; i < contains.Count; ++ i)
                    {
                        UpdateSegmentInfo(contains[i]);
                    }
                }
            }
            
            List<Segment> deleteSegment = new List<Segment>();
            // Runs backwards so RemoveAt does not skip entries.
            for (int i = m_arrSegment.Count - 1; i > -1; --i)
            {
                if (m_arrSegment[i].IsDelete())
                {
                    deleteSegment.Add(m_arrSegment[i]);
                    m_arrSegment.RemoveAt(i);
                }
            }

            // Deleted segments must also leave the open list, or CombineOpenRings would still try
            // to close them.
            for (int i = 0; i < deleteSegment.Count; ++i)
            {
                m_arrOpenRing.Remove(deleteSegment[i]);
            }

	        // Rings are split only now, once all segments are final.
	        SplitRings(rings);
        }

        /// <summary>
        /// Splits an untouched ring into a series of rings.
        /// </summary>
        /// <returns><c>false</c>, if ring is split, <c>true</c> otherwise.</returns>
        /// <param name="ring">Ring.</param>
        /// <param name="NewRings">New rings.</param>
        protected bool SplitClosedRing(Ring ring, ref List<Ring> NewRings)
        {
            // Returns false only when NewRings is null. In every other case it returns true and
            // adds the resulting rings to NewRings.
            if (null == NewRings)
            {
                return false;
            }

            // A ring that a segment cuts across between two of its non-neighbouring vertices is
            // split along that chord into two rings, each split again recursively.
            List<OperationVertex> vertices = ring.GetVertexArray();
            for (int i = vertices.Count - 1, j = 0; j < i; ++j)//遍历Ring 一个Ring由首尾相连的线段组成
            {
                // For the first vertex, the last real vertex is its neighbour through the wrap, so
                // the range stops before it.
                int end = j == 0 ? i - 1 : i;//最后一个是第一个的拷贝，不能作为链接点
                for (int k = j + 2; k < end; ++k)//k = j + 2(相邻的线段肯定相连 无论有无断裂) 不需要检测
                {
                    // Adjacent vertices are always linked, so only vertices two or more steps
                    // apart are tested.
                    if (vertices[j].IsLinked(vertices[k]))//重合在Ring中出现了两次。将相应的段切成两段
                    {
                        List<OperationVertex> newVertices = new List<OperationVertex>();
                        for (int t = j; t <= k; ++t)//去出相同点到后的那一段
                        {
                            newVertices.Add(vertices[t]);
                        }

                        // The part from j through k, closed by the chord, is split further if
                        // valid.
                        Ring newRing = Ring.Create(newVertices, false);

                        if (newRing.IsValid())
                        {
                            SplitClosedRing(newRing, ref NewRings);
                        }

                        // The list is reused for the rest of the ring: the vertices up to j, then
                        // from k on.
                        newVertices.Clear();

                        //取原Ring的前段和后段
                        for (int t = 0; t <= j; ++t)
                        {
                            newVertices.Add(vertices[t]);
                        }
                        for (int t = k; t < end; ++t)
                        {
                            newVertices.Add(vertices[t]);
                        }

                        // The remaining part is also split further if valid.
                        Ring cntRing = Ring.Create(newVertices, false);
                        if (null != cntRing && cntRing.IsValid())
                        {
                            SplitClosedRing(cntRing, ref NewRings);
                        }
                        // After the first chord the original ring is not added; only the pieces
                        // from the recursion are.
                        return true;
                    }
                }
            }

            // A ring with no chord is a leaf and is collected as it is.
            NewRings.Add(ring);
            return true;
        }

        /// <summary>
        /// Replaces ring inside OldRings by the first new ring and appends the others; nothing
        /// happens when ring is absent or NewRings is empty.
        /// </summary>
        protected void UpdateRings(ref List<Ring> OldRings, Ring ring, List<Ring> NewRings)
        {
            int nIndex = OldRings.FindIndex((item) => { return item == ring; });
            if (nIndex < 0 || nIndex >= OldRings.Count || NewRings.Count < 1)
            {
                return;
            }

            // The old ring is deleted before its slot is overwritten.
            OldRings[nIndex].Delete();
            OldRings[nIndex] = NewRings[0];

            for (int i = 1; i < NewRings.Count; ++i)
            {
                OldRings.Add(NewRings[i]);
            }
        }

        /// <summary>不断的进行诸如把原Ring进行自切合</summary>
        protected void SplitRings(List<Ring> ClosedRings)
        {
            // Only dirty rings are examined, since only edits can have added chords.
            for (int i = 0; i < ClosedRings.Count; ++i)
            {
                Ring oReleatedRing = ClosedRings[i];
                if (oReleatedRing.IsDirty())
                {
                    List<Ring> NewRings = new List<Ring>();
                
                    if (SplitClosedRing(oReleatedRing, ref NewRings))
                    {
                        // A single result is the ring itself and needs no replacement.
                        if (NewRings.Count > 1)
                        {
                            UpdateRings(ref m_arrClosedRing, ClosedRings[i], NewRings);
                            for (int j = 0; j < NewRings.Count; ++j)
                            {
                                UpdateSegmentInfo(NewRings[j]);
                            }
                        }
                    }        
                }
            }
        }

        /// <summary>
        /// Drops open segments that have since become part of a ring or been deleted.
        /// </summary>
        protected void UpdateOpenRings()
        {
            List<Segment> deleteList = new List<Segment>();
            // Entries are collected before removal, so the list is not changed while it is walked.
            for (int i = 0; i < m_arrOpenRing.Count; ++i)
            {
                if (m_arrOpenRing[i].IsInClosedRing() || m_arrOpenRing[i].IsDelete())
                {
                    deleteList.Add(m_arrOpenRing[i]);
                }
            }

            for (int i = 0; i < deleteList.Count; ++i)
            {
                m_arrOpenRing.Remove(deleteList[i]);
            }
        }

        /// <summary>
        /// Adds seg to the graph and links its ends. It goes into the open list when it has no
        /// rings, otherwise it takes the ring links.
        /// </summary>
        public void AddNewSegment(Segment seg, List<Ring> ReleatedClosedRings)
        {
            OperationVertex vStart = seg.GetStart();
            OperationVertex vEnd = seg.GetEnd();

            // Already linked ends mean a segment between them exists, so duplicates are refused
            // here; a zero-length segment is refused too.
            if (vStart.IsLinked(vEnd) || vStart == vEnd)
            {
                return;
            }

            // The new segment goes at the end of the list, which SplitSegment and BreakupSegments
            // rely on.
            StaticFuncs.ListAdd(ref m_arrSegment, seg);
            seg.MarkAsNew();
            // Links go both ways, since each vertex keeps its own neighbour list. LinkPoints may
            // mark nearby segments dirty.
            LinkPoints(vStart, vEnd);
            LinkPoints(vEnd, vStart);
            // A segment with no rings is open and waits for CombineOpenRings.
            if (null == ReleatedClosedRings || ReleatedClosedRings.Count == 0)
            {
                m_arrOpenRing.Add(seg);
                return;
            }
            else
            {
                for (int i = 0; i < ReleatedClosedRings.Count; ++i)
                {
                    seg.AddReleatedRing(ReleatedClosedRings[i]);
                }
            }
        }

        #region Curver Function
        public void AddCurverToList(Curver curver)
        {
            m_arrCurver.Add(curver);
        }

        /// <summary>
        /// Returns a new list; the Curver objects are shared.
        /// </summary>
        public List<Curver> GetCurvers()
        {
            List<Curver> temp = new List<Curver>();
            temp.AddRange(m_arrCurver);
            return temp;
        }

        public void RemoveCurver(Curver curver)
        {
            if (m_arrCurver.Contains(curver))
            {
                m_arrCurver.Remove(curver);
            }
        }

        /// <summary>
        /// Collects the layer segments that lie between consecutive curve points, wrapping from the
        /// last point to the first, without duplicates.
        /// </summary>
        public List<Segment> GetCurverSegmes(Curver curver)
        {
            List<Segment> ret = new List<Segment>();
            int num = curver.CurverPoints.Count;
            for (int i = 0; i < num; i++)
            {
                int j = (i + 1) % num;
                // A throwaway segment on fresh vertices is built only so Equals can find the real
                // one.
                Segment cSeg = new Segment(new OperationVertex(curver.CurverPoints[i], false), new OperationVertex(curver.CurverPoints[j], false), 0.12f);
                for (int k = 0; k < m_arrSegment.Count; k++)
                {
                    if (m_arrSegment[k].Equals(cSeg))
                    {
                        // The duplicate check keeps a segment matched by two point pairs from
                        // appearing twice.
                        if (ret.Contains(m_arrSegment[k]) == false)
                        {
                            ret.Add(m_arrSegment[k]);
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Same matching as GetCurverSegmes, over every stored curver, with one result list for all
        /// of them.
        /// </summary>
        public List<Segment> GetAllCurverSegmes()
        {
            List<Segment> ret = new List<Segment>();
            for (int m = 0; m < m_arrCurver.Count; m++)
            {
                int num = m_arrCurver[m].CurverPoints.Count;
                for (int i = 0; i < num; i++)
                {
                    int j = (i + 1) % num;
                    Segment cSeg = new Segment(new OperationVertex(m_arrCurver[m].CurverPoints[i], false), new OperationVertex(m_arrCurver[m].CurverPoints[j], false), 0.12f);
                    for (int k = 0; k < m_arrSegment.Count; k++)
                    {
                        if (m_arrSegment[k].Equals(cSeg))
                        {
                            if (ret.Contains(m_arrSegment[k]) == false)
                            {
                                ret.Add(m_arrSegment[k]);
                            }
                        }
                    }
                }
            }

            return ret;
        }

        #endregion
        /// <summary>
        /// Removes every open segment from the segment list and unlinks its ends; the segments are
        /// not marked deleted and their vertices remain in the map.
        /// </summary>
        public void ClearOpenRings()
        {
            if (null == m_arrOpenRing || m_arrOpenRing.Count == 0)
            {
                return;
            }

            for (int i = 0; i < m_arrOpenRing.Count; ++i)
            {
                Segment openSeg = m_arrOpenRing[i];
                for (int j = 0; j < m_arrSegment.Count; ++j)
                {
                    if (openSeg == m_arrSegment[j])
                    {
                        // Only the first list entry for the segment is removed, and then the
                        // search moves on to the next open segment.
                        UnlinkPoints(openSeg.GetStart(), openSeg.GetEnd());
                        m_arrSegment.RemoveAt(j);
                        break;
                    }
                }
            }

            m_arrOpenRing.Clear();
        }

        /// <summary>
        /// Builds the chain of open segments for an inserted line, from its start through its split
        /// points to its end, using the default thickness.
        /// </summary>
        protected void MakeNewSegment(SegmentSplitInfo SplitInfo, out List<Segment> lstSeg)
        {
            lstSeg = new List<Segment>();

            // No crossings: one segment from start to end.
            if (SplitInfo.m_arrSegmentPoint.Count == 0)
            {
                Segment newSegment = new Segment(SplitInfo.m_Start, SplitInfo.m_End, m_fDefaultSegmentExtent);
                lstSeg.Add(newSegment);
                AddNewSegment(newSegment, null);
                return;
            }

            // One crossing: two segments that meet at it.
            if (SplitInfo.m_arrSegmentPoint.Count == 1)
            {
                Segment newSegment = new Segment(SplitInfo.m_Start, SplitInfo.m_arrSegmentPoint[0], m_fDefaultSegmentExtent);
                lstSeg.Add(newSegment);
                AddNewSegment(newSegment, null);

                newSegment = new Segment(SplitInfo.m_arrSegmentPoint[0], SplitInfo.m_End, m_fDefaultSegmentExtent);
                lstSeg.Add(newSegment);
                AddNewSegment(newSegment, null);

                return;
            }

            // Several crossings are sorted first so the chain runs in order from start to end.
            SplitInfo.SortSplitPoints();
            Segment topSeg = new Segment(SplitInfo.m_Start, SplitInfo.m_arrSegmentPoint[0], m_fDefaultSegmentExtent);
            lstSeg.Add(topSeg);
            AddNewSegment(topSeg, null);
            
            // Example: start S and points P1, P2 give S-P1, P1-P2 and P2-E. lstSeg lists each
            // piece even when AddNewSegment refused it because its ends were already linked.
            for (int i = 1; i < SplitInfo.m_arrSegmentPoint.Count; ++i)
            {
                Segment newSegment = new Segment(SplitInfo.m_arrSegmentPoint[i - 1], SplitInfo.m_arrSegmentPoint[i], m_fDefaultSegmentExtent);
                lstSeg.Add(newSegment);
                AddNewSegment(newSegment, null);
            }

            int last = SplitInfo.m_arrSegmentPoint.Count - 1;
            Segment bottomSeg = new Segment(SplitInfo.m_arrSegmentPoint[last], SplitInfo.m_End, m_fDefaultSegmentExtent);
            lstSeg.Add(bottomSeg);
            AddNewSegment(bottomSeg, null);
        }

        /// <summary>
        /// Builds the same chain as MakeNewSegment and also reports positions for the curve: piece
        /// positions in lstVec2 and crossings in splitPoints.
        /// </summary>
        protected void SplitCurver(SegmentSplitInfo SplitInfo, out List<Vector2> lstVec2, out List<Vector2> splitPoints)
        {
            lstVec2 = new List<Vector2>();
            splitPoints = new List<Vector2>();
            // With no crossing, only the start is reported; the next edge's start supplies the
            // following position.
            if (SplitInfo.m_arrSegmentPoint.Count == 0)
            {
                Segment newSegment = new Segment(SplitInfo.m_Start, SplitInfo.m_End, m_fDefaultSegmentExtent);
                AddNewSegment(newSegment, null);
                // The segment itself is still added to the graph.
                lstVec2.Add(SplitInfo.m_Start.GetVector());

                return;
            }

            // Example: one crossing P gives lstVec2 S, P, E and splitPoints P.
            if (SplitInfo.m_arrSegmentPoint.Count == 1)
            {
                Segment newSegment = new Segment(SplitInfo.m_Start, SplitInfo.m_arrSegmentPoint[0], m_fDefaultSegmentExtent);
                AddNewSegment(newSegment, null);
                lstVec2.Add(SplitInfo.m_Start.GetVector());
                lstVec2.Add(SplitInfo.m_arrSegmentPoint[0].GetVector());

                newSegment = new Segment(SplitInfo.m_arrSegmentPoint[0], SplitInfo.m_End, m_fDefaultSegmentExtent);
                AddNewSegment(newSegment, null);
                lstVec2.Add(SplitInfo.m_End.GetVector());

                splitPoints.Add(SplitInfo.m_arrSegmentPoint[0].GetVector());
                return;
            }

            // With crossings P0 and P1, lstVec2 becomes S, P0, P0, P1, E and splitPoints becomes
            // P0, P0, P1, since each middle piece adds both of its ends.
            SplitInfo.SortSplitPoints();
            Segment topSeg = new Segment(SplitInfo.m_Start, SplitInfo.m_arrSegmentPoint[0], m_fDefaultSegmentExtent);
            AddNewSegment(topSeg, null);
            lstVec2.Add(SplitInfo.m_Start.GetVector());
            lstVec2.Add(SplitInfo.m_arrSegmentPoint[0].GetVector());
            splitPoints.Add(SplitInfo.m_arrSegmentPoint[0].GetVector());

            for (int i = 1; i < SplitInfo.m_arrSegmentPoint.Count; ++i)
            {
                Segment newSegment = new Segment(SplitInfo.m_arrSegmentPoint[i - 1], SplitInfo.m_arrSegmentPoint[i], m_fDefaultSegmentExtent);
                AddNewSegment(newSegment, null);
                lstVec2.Add(SplitInfo.m_arrSegmentPoint[i - 1].GetVector());
                lstVec2.Add(SplitInfo.m_arrSegmentPoint[i].GetVector());
                splitPoints.Add(SplitInfo.m_arrSegmentPoint[i - 1].GetVector());
                splitPoints.Add(SplitInfo.m_arrSegmentPoint[i].GetVector());
            }

            lstVec2.Add(SplitInfo.m_End.GetVector());
            int last = SplitInfo.m_arrSegmentPoint.Count - 1;
            Segment bottomSeg = new Segment(SplitInfo.m_arrSegmentPoint[last], SplitInfo.m_End, m_fDefaultSegmentExtent);
            AddNewSegment(bottomSeg, null);
        }

        /// <summary>
        /// Repeatedly closes open segments into rings until a full pass finds none.
        /// </summary>
        protected void CombineOpenRings()
        {
            bool ringIsValid = true;
            // Each new ring changes which segments are open, so the scan restarts from a fresh
            // open list after every ring.
            while (ringIsValid)
            {
                // Segments now inside rings or deleted are dropped before each pass.
                UpdateOpenRings();
                ringIsValid = false;
                for (int i = 0; i < m_arrOpenRing.Count; ++i)
                {
                    OperationVertex Start = m_arrOpenRing[i].GetStart();
                    OperationVertex End = m_arrOpenRing[i].GetEnd();

                    //寻找当前开链的path 如果长度大于2个顶点 则生成闭环
                    List<OperationVertex> Path = m_mapVertex.GetShortestPath(Start, End);

                    // A path of two or fewer vertices makes no ring.
                    if (Path.Count > 2)
                    {
                        Ring newRing = Ring.Create(Path, false);

                        // Only valid rings are kept; an invalid one leaves the segment open and
                        // the scan moves on.
                        if (newRing.IsValid())
                        {
                            m_arrClosedRing.Add(newRing);
                            UpdateSegmentInfo(newRing);
                            ringIsValid = true;
                            // Restarting stops iteration over a list that UpdateOpenRings will
                            // change.
                            break;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Links ring to the segment on each of its edges; edges without a segment are skipped.
        /// </summary>
        protected void UpdateSegmentInfo(Ring ring)
        {
            List<OperationVertex> arrOperPoint = ring.GetVertexArray();
            // Pairs j, j + 1 up to the closing copy cover every edge once.
            for (int i = arrOperPoint.Count - 1, j = 0; j < i; ++j)
            {
                Segment seg = GetSegment(arrOperPoint[j], arrOperPoint[j + 1]);

                if (seg != null)
                {
                    seg.AddReleatedRing(ring);
                }
            }
        }

        /// <summary>
        /// With breaking on, inserts the line, splits whatever it hit and searches for rings.
        /// Without it the segment stays open and no ring search is run here.
        /// </summary>
        protected void AddNewLine(Vector2 vStart, Vector2 vEnd, bool bBreakSeg = true)
        {
            List<Segment> lstSeg = null;
            var breakSegList = InsertLine(vStart, vEnd, out lstSeg, bBreakSeg);
            if (bBreakSeg)
            {
                if (null != breakSegList)
                    BreakupSegments(breakSegList);

                CombineOpenRings();
            }

        }

        #region 插入新线
        /// <summary>
        /// Inserts a straight line and returns, keyed by segment index, the existing segments that
        /// must be broken and where. New pieces go in through MakeNewSegment.
        /// </summary>
        protected Dictionary<int, List<OperationVertex>> InsertLine(Vector2 vStart, Vector2 vEnd, out List<Segment> lstSeg, 
            bool bBreakSeg = true, float thickness = 0.12f)
        {
            lstSeg = null;
            // Zero-length lines are refused before any vertex is added.
            if (CGMath.IsZeroVector(vStart - vEnd, 0.001f))
            {
                return null;
            }

            // Endpoints are added to the vertex map. vBegin and vFinish below are read back from
            // the vertices, not from the arguments.
            OperationVertex vStartVertex = m_mapVertex.AddVertex(vStart);
            OperationVertex vEndVertex = m_mapVertex.AddVertex(vEnd);


            // An existing segment between the two vertices makes the insert a no-op.
            if (GetSegment(vStartVertex, vEndVertex) != null)
            {
                return null;
            }

            Vector2 vBegin = vStartVertex.GetVector();
            Vector2 vFinish = vEndVertex.GetVector();

            // Without breaking, one segment of the given thickness goes in with no crossing
            // checks. thickness is used only on this path; split pieces take
            // m_fDefaultSegmentExtent.
            if (!bBreakSeg)
            {
                AddNewSegment(new Segment(vStartVertex, vEndVertex, thickness), null);
                return null;
            }

            SegmentSplitInfo SplitInfo = new SegmentSplitInfo(vStartVertex, vEndVertex);
            Dictionary<int, List<OperationVertex>> mapBreakSegs = new Dictionary<int, List<OperationVertex>>();

            // Every existing segment is compared with the new line; the checks below can move the
            // new line's ends.
            for (int i = 0; i < m_arrSegment.Count; ++i)
            {
                Segment seg = m_arrSegment[i];

                Vector2 vInter = new Vector2();
                // 0: a crossing within both segments; -1: parallel.
                int nInter = CGMath.SegmentsIntersection(seg.GetStart().GetVector(), seg.GetEnd().GetVector(), vBegin, vFinish, ref vInter, m_fPointEqualTolerance, 0.0001f);

                if (0 == nInter)//两线段 交点落在两线段上
                {
                    // The crossing position is looked up as an existing vertex.
                    OperationVertex point = m_mapVertex[vInter];
                    //交点不存在
                    if (null == point)
                    {
                        // No vertex there but close to the segment's start or end: the new line
                        // splits at that end and the segment stays whole.
                        if (CGMath.IsSameVector(vInter, seg.GetStart().GetVector(), m_fPointTolerance))//交点与线段重合
                        {
                            SplitInfo.AddSplitPoint(seg.GetStart());
                        }
                        else if (CGMath.IsSameVector(vInter, seg.GetEnd().GetVector(), m_fPointTolerance))//交点与线段重合
                        {
                            SplitInfo.AddSplitPoint(seg.GetEnd());
                        }
                        else//交点为新点 需要切断线段生成新线段
                        {
                            // A truly new crossing adds a vertex, breaks the existing segment
                            // there and splits the new line there too.
                            OperationVertex interPoint = m_mapVertex.AddVertex(vInter);
                            mapBreakSegs[i] = new List<OperationVertex>() { interPoint };
                            SplitInfo.AddSplitPoint(interPoint);
                        }
                    }
                    else if (point != vStartVertex && point != vEndVertex
                        && point != seg.GetStart() && point != seg.GetEnd())
                    {
                        // An existing vertex that is none of the four endpoints already lies on
                        // the segment, so only the new line splits there.
                        SplitInfo.AddSplitPoint(point);
                    }
                    else if (vStartVertex != seg.GetStart() && vStartVertex != seg.GetEnd() && vEndVertex != seg.GetStart() && vEndVertex != seg.GetEnd())
                    {
                        // The crossing is an endpoint while the two lines share none, which is a
                        // T-junction.
                        OperationVertex check = point;
                        if (check == vEndVertex) //交点与新插入线段重合
                        {
                            // The new line ends on the segment's body, so the segment is broken at
                            // the new end.
                            mapBreakSegs[i] = new List<OperationVertex> { vEndVertex };
                        }
                        else if (check == seg.GetStart())//交点与线段重合
                        {
                            SplitInfo.AddSplitPoint(seg.GetStart());
                        }
                        else if (check == seg.GetEnd())//交点与线段重合
                        {
                            SplitInfo.AddSplitPoint(seg.GetEnd());
                        }
                        else//交点为已存在的端点 需要切割已存在的线段
                        {
                            // The remaining case is the new start on the segment's body, so the
                            // segment is broken there.
                            mapBreakSegs[i] = new List<OperationVertex>() { vStartVertex };
                        }
                    }
                }
                else if (-1 == nInter)//两线段 重合
                {
                    // Parallel lines matter only when the new start lies on the segment's line,
                    // meaning they are collinear.
                    Vector2 newSeg = vFinish - vBegin;
                    Vector2 vSegStart = seg.GetStart().GetVector();
                    Vector2 vSegEnd = seg.GetEnd().GetVector();

                    if ((CGMath.IsZeroFloat(CGMath.PointDistToLine(vSegStart, vSegEnd - vSegStart, vBegin), m_fPointEqualTolerance)))
                    {
                        Vector2 edge = vSegEnd - vSegStart;
                        bool revert = false;
                        // The segment's ends are swapped locally so it runs the same way as the
                        // new line; revert records this for picking the real vertices.
                        if (Vector2.Dot(newSeg, edge) < 0)
                        {
                            edge = vSegStart;
                            vSegStart = vSegEnd;
                            vSegEnd = edge;
                            revert = true;
                        }

                        // Lines that only meet end to start, with no overlap, need no handling.
                        if (!CGMath.IsZeroVector2(vBegin - vSegEnd, m_fPointEqualTolerance) && !CGMath.IsZeroVector2(vFinish - vSegStart, m_fPointEqualTolerance))
                        {
                            // Same start: example segment (0,0)-(4,0) with a new line to (2,0)
                            // gives a product of -4, so the segment is broken at (2,0) and nothing
                            // new is added.
                            if (CGMath.IsZeroVector2(vBegin - vSegStart, m_fPointEqualTolerance))
                            {
                                if (Vector2.Dot(vSegStart - vFinish, vSegEnd - vFinish) < 0)
                                {
                                    mapBreakSegs[i] = new List<OperationVertex> { vEndVertex };
                                    return mapBreakSegs;
                                }

                                // A new line to (6,0) instead starts over at (4,0), so only the
                                // part beyond the segment is added.
                                vStartVertex = revert ? seg.GetStart() : seg.GetEnd();
                                vBegin = vStartVertex.GetVector();
                                SplitInfo.SetStart(vStartVertex);
                            }
                            else if (CGMath.IsZeroVector2(vFinish - vSegEnd, m_fPointEqualTolerance))
                            {
                                // Same end: handled like the same-start case, from the other side.
                                if (Vector2.Dot(vSegStart - vBegin, vSegEnd - vBegin) < 0)
                                {
                                    mapBreakSegs[i] = new List<OperationVertex> { vStartVertex };
                                    return mapBreakSegs;
                                }
                                vEndVertex = revert ? seg.GetEnd() : seg.GetStart();
                                vFinish = vEndVertex.GetVector();
                                SplitInfo.SetEnd(vEndVertex);
                            }
                            else
                            {
                                // A negative product means that end of the new line lies strictly
                                // inside the segment.
                                float vStartDot = Vector2.Dot(vSegStart - vFinish, vSegEnd - vFinish);
                                float vEndDot = Vector2.Dot(vSegStart - vBegin, vSegEnd - vBegin);

                                // Both ends inside: the segment is broken at both and nothing new
                                // is added.
                                if (vStartDot < -0.001f && vEndDot < -0.001f)
                                {
                                    mapBreakSegs[i] = new List<OperationVertex> { vStartVertex, vEndVertex };
                                    return mapBreakSegs;
                                }

                                // Both ends outside: if the segment lies between them, its ends
                                // become split points of the new line.
                                if (vStartDot > 0.001f && vEndDot > 0.001f)
                                {
                                    //新的段包含现存段
                                    if (Vector2.Dot(vBegin - vSegStart, vFinish - vSegStart) < 0)
                                    {
                                        SplitInfo.AddSplitPoint(seg.GetStart());
                                        SplitInfo.AddSplitPoint(seg.GetEnd());
                                    }
                                }
                                else if (vEndDot < -0.001f)
                                {
                                    // Only the start inside: the segment is broken there and the
                                    // new line restarts at the segment's far end.
                                    mapBreakSegs[i] = new List<OperationVertex> { vStartVertex };
                                    vStartVertex = revert ? seg.GetStart() : seg.GetEnd();
                                    vBegin = vStartVertex.GetVector();
                                    SplitInfo.SetStart(vStartVertex);
                                }
                                else if (vEndDot > 0.001f)
                                {
                                    // Only the end inside: the segment is broken there and the new
                                    // line now ends at the segment's near end.
                                    mapBreakSegs[i] = new List<OperationVertex> { vEndVertex };
                                    vEndVertex = revert ? seg.GetEnd() : seg.GetStart();
                                    vFinish = vEndVertex.GetVector();
                                    SplitInfo.SetEnd(vEndVertex);
                                }
                                else
                                {
                                    // The remaining near-zero products make the split info
                                    // invalid, so no new line is added.
                                    SplitInfo.SetEnd(SplitInfo.m_Start);
                                }

                                // Once nothing is left to add, the remaining segments are not
                                // checked.
                                if (!SplitInfo.IsValid())
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // New pieces are made only if something is still left to add after all adjustments.
            if (SplitInfo.IsValid()) //此处过滤重合 过滤点在线上 过滤点在端点
            {
                MakeNewSegment(SplitInfo, out lstSeg);
            }

            return mapBreakSegs;
        }

        /// <summary>
        /// Mirrors the straight-line InsertLine case by case. It builds the pieces with SplitCurver
        /// so that piece and crossing positions are reported back to AddCurver, which already skips
        /// coincident endpoints before calling.
        /// </summary>
        protected Dictionary<int, List<OperationVertex>> InsertLine(Vector2 vStart, Vector2 vEnd, 
            out List<Vector2> curverPoints, out List<Vector2> splitPoints , bool bBreakSeg = true, float thickness = 0.12f)
        {
            curverPoints = null;
            splitPoints = null;

            // Endpoints are added or found exactly as in the straight version.
            OperationVertex vStartVertex = m_mapVertex.AddVertex(vStart);
            OperationVertex vEndVertex = m_mapVertex.AddVertex(vEnd);
            

            // An existing segment between the two vertices makes the insert a no-op, with both
            // outputs null.
            if (GetSegment(vStartVertex, vEndVertex) != null)
            {
                return null;
            }

            Vector2 vBegin = vStartVertex.GetVector();
            Vector2 vFinish = vEndVertex.GetVector();

            if (!bBreakSeg)
            {
                AddNewSegment(new Segment(vStartVertex, vEndVertex, thickness), null);
                return null;
            }

            // From here the crossing and overlap cases follow the straight version step for step.
            SegmentSplitInfo SplitInfo = new SegmentSplitInfo(vStartVertex, vEndVertex);
            Dictionary<int, List<OperationVertex>> mapBreakSegs = new Dictionary<int, List<OperationVertex>>();

            for (int i = 0; i < m_arrSegment.Count; ++i)
            {
                Segment seg = m_arrSegment[i];

                Vector2 vInter = new Vector2();
                int nInter = CGMath.SegmentsIntersection(seg.GetStart().GetVector(), seg.GetEnd().GetVector(), vBegin, vFinish, ref vInter, m_fPointEqualTolerance, 0.0001f);

                // Same crossing cases as the straight version.
                if (0 == nInter)//两线段 交点落在两线段上
                {
                    OperationVertex point = m_mapVertex[vInter];
                    //交点不存在
                    if (null == point)
                    {
                        if (CGMath.IsSameVector(vInter, seg.GetStart().GetVector(), m_fPointTolerance))//交点与线段重合
                        {
                            SplitInfo.AddSplitPoint(seg.GetStart());
                        }
                        else if (CGMath.IsSameVector(vInter, seg.GetEnd().GetVector(), m_fPointTolerance))//交点与线段重合
                        {
                            SplitInfo.AddSplitPoint(seg.GetEnd());
                        }
                        else//交点为新点 需要切断线段生成新线段
                        {
                            OperationVertex interPoint = m_mapVertex.AddVertex(vInter);
                            mapBreakSegs[i] = new List<OperationVertex>() { interPoint };
                            SplitInfo.AddSplitPoint(interPoint);
                        }
                    }
                    else if (point != vStartVertex && point != vEndVertex
                        && point != seg.GetStart() && point != seg.GetEnd())
                    {
                        SplitInfo.AddSplitPoint(point);
                    }
                    else if (vStartVertex != seg.GetStart() && vStartVertex != seg.GetEnd() && vEndVertex != seg.GetStart() && vEndVertex != seg.GetEnd())
                    {
                        OperationVertex check = point;
                        if (check == vEndVertex) //交点与新插入线段重合
                        {
                            mapBreakSegs[i] = new List<OperationVertex> { vEndVertex };
                        }
                        else if (check == seg.GetStart())//交点与线段重合
                        {
                            SplitInfo.AddSplitPoint(seg.GetStart());
                        }
                        else if (check == seg.GetEnd())//交点与线段重合
                        {
                            SplitInfo.AddSplitPoint(seg.GetEnd());
                        }
                        else//交点为已存在的端点 需要切割已存在的线段
                        {
                            mapBreakSegs[i] = new List<OperationVertex>() { vStartVertex };
                        }
                    }
                }
                else if (-1 == nInter)//两线段 重合
                {
                    // Same collinear overlap cases as the straight version.
                    Vector2 newSeg = vFinish - vBegin;
                    Vector2 vSegStart = seg.GetStart().GetVector();
                    Vector2 vSegEnd = seg.GetEnd().GetVector();

                    if ((CGMath.IsZeroFloat(CGMath.PointDistToLine(vSegStart, vSegEnd - vSegStart, vBegin), m_fPointEqualTolerance)))
                    {
                        Vector2 edge = vSegEnd - vSegStart;
                        bool revert = false;
                        if (Vector2.Dot(newSeg, edge) < 0)
                        {
                            edge = vSegStart;
                            vSegStart = vSegEnd;
                            vSegEnd = edge;
                            revert = true;
                        }

                        if (!CGMath.IsZeroVector2(vBegin - vSegEnd, m_fPointEqualTolerance) && !CGMath.IsZeroVector2(vFinish - vSegStart, m_fPointEqualTolerance))
                        {
                            if (CGMath.IsZeroVector2(vBegin - vSegStart, m_fPointEqualTolerance))
                            {
                                if (Vector2.Dot(vSegStart - vFinish, vSegEnd - vFinish) < 0)
                                {
                                    mapBreakSegs[i] = new List<OperationVertex> { vEndVertex };
                                    return mapBreakSegs;
                                }

                                vStartVertex = revert ? seg.GetStart() : seg.GetEnd();
                                vBegin = vStartVertex.GetVector();
                                SplitInfo.SetStart(vStartVertex);
                            }
                            else if (CGMath.IsZeroVector2(vFinish - vSegEnd, m_fPointEqualTolerance))
                            {
                                if (Vector2.Dot(vSegStart - vBegin, vSegEnd - vBegin) < 0)
                                {
                                    mapBreakSegs[i] = new List<OperationVertex> { vStartVertex };
                                    return mapBreakSegs;
                                }
                                vEndVertex = revert ? seg.GetEnd() : seg.GetStart();
                                vFinish = vEndVertex.GetVector();
                                SplitInfo.SetEnd(vEndVertex);
                            }
                            else
                            {
                                float vStartDot = Vector2.Dot(vSegStart - vFinish, vSegEnd - vFinish);
                                float vEndDot = Vector2.Dot(vSegStart - vBegin, vSegEnd - vBegin);

                                if (vStartDot < -0.001f && vEndDot < -0.001f)
                                {
                                    mapBreakSegs[i] = new List<OperationVertex> { vStartVertex, vEndVertex };
                                    return mapBreakSegs;
                                }

                                if (vStartDot > 0.001f && vEndDot > 0.001f)
                                {
                                    //新的段包含现存段
                                    if (Vector2.Dot(vBegin - vSegStart, vFinish - vSegStart) < 0)
                                    {
                                        SplitInfo.AddSplitPoint(seg.GetStart());
                                        SplitInfo.AddSplitPoint(seg.GetEnd());
                                    }
                                }
                                else if (vEndDot < -0.001f)
                                {
                                    mapBreakSegs[i] = new List<OperationVertex> { vStartVertex };
                                    vStartVertex = revert ? seg.GetStart() : seg.GetEnd();
                                    vBegin = vStartVertex.GetVector();
                                    SplitInfo.SetStart(vStartVertex);
                                }
                                else if (vEndDot > 0.001f)
                                {
                                    mapBreakSegs[i] = new List<OperationVertex> { vEndVertex };
                                    vEndVertex = revert ? seg.GetEnd() : seg.GetStart();
                                    vFinish = vEndVertex.GetVector();
                                    SplitInfo.SetEnd(vEndVertex);
                                }
                                else
                                {
                                    SplitInfo.SetEnd(SplitInfo.m_Start);
                                }

                                if (!SplitInfo.IsValid())
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // SplitCurver adds the pieces and fills the outputs; both stay null when nothing was
            // left to add.
            if (SplitInfo.IsValid()) //此处过滤重合 过滤点在线上 过滤点在端点
            {
                SplitCurver(SplitInfo, out curverPoints, out splitPoints);
            }

            return mapBreakSegs;
        }
        #endregion
		#region Link
        /// <summary>
        /// Adds vLinked to vSrc's neighbour list only. Callers call it twice, once per direction,
        /// to keep adjacency symmetric.
        /// </summary>
        public void LinkPoints(OperationVertex vSrc, OperationVertex vLinked)
        {
            //IndexPoint的调用 在添加新点
            int Index0 = vSrc.PushLinked(vLinked);//添加新的Index的链接点 并返回添加插入的Index
            // When the insert position is not 0, the segments to the neighbours either side of it
            // are marked dirty, since their corner at vSrc changes.
            if (Index0 != 0)
			{
                OperationVertex vIndex1 = vSrc.GetPreLinked(Index0); //当前Index0插入的位置的前一点
                OperationVertex vIndex2 = vSrc.GetNextLinked(Index0); //当前Index0插入的位置的后一点

                // Both neighbouring segments must exist here, since they are marked without a null
                // check.
                Segment seg0 = GetSegment(vIndex1, vSrc);
                Segment seg1 = GetSegment(vIndex2, vSrc);

                seg0.MarkDirty();
                seg1.MarkDirty();
            }
        }

        /// <summary>
        /// Removes the link in both directions.
        /// </summary>
        public void UnlinkPoints(OperationVertex left, OperationVertex right)
        {
            left.PopLinked(right);
            right.PopLinked(left);
        }

        /// <summary>
        /// Re-sorts a vertex's neighbours and marks every segment at it dirty, along with their
        /// rings; a vertex with no neighbours is skipped.
        /// </summary>
        private void UpdateLinked(OperationVertex point)
        {
            List<OperationVertex> linked = point.GetLinkedVertices();

            if (linked.Count < 1)
            {
                return;
            }

            // Sorting comes before marking, so Pre/Next lookups done later see the new order.
            point.Sort();

            for(int i = 0; i < linked.Count; ++i)
            {
                Segment seg = GetSegment(point, linked[i]);

                if (seg != null)
                {
                    MarkSegmentDirty(seg);
                }
            }
        }
        #endregion 
		#region MoveStuff
        /// <summary>
        /// For one endpoint of a dragged segment, chooses for each side whether it slides along a
        /// neighbouring segment or moves along the drag normal. That neighbouring segment is
        /// returned with Start as its start.
        /// </summary>
        private void GetDragLineStartInfo(OperationVertex Start, OperationVertex End, Vector2 vSegNormal, out Segment MoveForward, out Segment MoveBack, out Vector2 vForward, out Vector2 vBack)
        {
            // The neighbours before and after End in Start's list are the candidates on each side.
            int Index = Start.GetLinkedIndex(End);

            OperationVertex vIndex1 = Start.GetPreLinked(Index);
            OperationVertex vIndex2 = Start.GetNextLinked(Index);

            // Equal neighbours mean Start has at most one other neighbour.
            if (vIndex1 == vIndex2)
            {
                if (vIndex1 == End)//路线上的两个点的连接是通的
                {
                    MoveForward = null;
                    MoveBack = null;
                    vForward = vSegNormal;
                    vBack = -vSegNormal;
                    return;
                }

                // With one other neighbour, its direction is compared with the normal.
                Vector2 vLineDir = (vIndex2 - Start).normalized;
                float fDot = Vector2.Dot(vLineDir, vSegNormal);

                if (CGMath.IsZeroFloat(fDot, COS_INTERVAL_15ON90))//夹角出在15到90之间
                {
                    MoveForward = null;
                    MoveBack = null;
                    vForward = vSegNormal;
                    vBack = -vSegNormal;
                    return;
                }

                // A neighbour pointing along the drag makes Start slide along it, and GetSegment
                // flips that segment so Start is its start.
                if (fDot > COS_INTERVAL_15ON90)//夹角出在0到15之间
                {
                    // The flip matters: CreateDragLinePoint reads GetEnd() as the far vertex of
                    // this segment.
                    MoveForward = GetSegment(Start, vIndex2, true);
                    MoveBack = null;
                    vForward = vLineDir;
                    vBack = -vLineDir;
                }
                else//夹角在90到180之间
                {
                    // A neighbour pointing against the drag is the back segment, and the move
                    // directions are reversed.
                    MoveForward = null;
                    MoveBack = GetSegment(Start, vIndex1, true);
                    vForward = -vLineDir;
                    vBack = vLineDir;
                }
            }
            else
            {
                // With two other neighbours, each side is decided on its own.
                vForward = (vIndex2 - Start).normalized;
                vBack = (vIndex1 - Start).normalized;

                float fVF = Vector2.Dot(vForward, vSegNormal);
                float fVB = Vector2.Dot(vBack, vSegNormal);
                if (CGMath.IsZeroFloat(fVF, COS_INTERVAL_15ON90))
                {
                    vForward = vSegNormal;
                    MoveForward = null;
                }
                else
                {
                    // The forward side slides only when its neighbour points along the drag;
                    // otherwise its direction is flipped and it does not slide.
                    if (fVF > COS_INTERVAL_15ON90)
                    {
                        MoveForward = GetSegment(Start, vIndex2, true);
                    }
                    else
                    {
                        MoveForward = null;
                        vForward = -vForward;
                    }
                }

                if (CGMath.IsZeroFloat(fVB, COS_INTERVAL_15ON90))
                {
                    vBack = -vSegNormal;
                    MoveBack = null;
                }
                else
                {
                    // The back side slides only when its neighbour points against the drag.
                    if (fVB > COS_INTERVAL_15ON90)
                    {
                        MoveBack = null;
                        vBack = -vBack;
                    }
                    else
                    {
                        MoveBack = GetSegment(Start, vIndex1, true);
                    }
                }
            }
        }

        /// <summary>
        /// Decides which vertex a dragged endpoint becomes at vNewPoint: the point itself moved, an
        /// existing vertex reused, or a new vertex that leaves the old corner in place.
        /// </summary>
        private OperationVertex CreateDragLinePoint(OperationVertex point, Vector2 vNewPoint, Segment ForwardSegment, Segment BackSegment)
        {
            if (null != ForwardSegment)
            {
                // Reaching the forward segment's far end returns that vertex, so the endpoint
                // merges into it.
                OperationVertex vAnother = ForwardSegment.GetEnd();
                //判断当前夹角是否可移动
                if (CGMath.IsSameVector(vNewPoint, vAnother.GetVector(), m_fPointTolerance))//无夹角
                {
                    return vAnother;
                }

                // A point with fewer than three neighbours is simply moved.
                if (point.GetLinkedCount() < 3)//该节点不是转折点 
                {
                    point.SetVector(vNewPoint);
                    return point;
                }
                //夹角是直角转折点时
                if (null != BackSegment && point.GetLinkedCount() == 3 && CGMath.IsZeroFloat(CGMath.VectorCross(BackSegment.GetDir(), ForwardSegment.GetDir()), 0.001f))
                {
                    point.SetVector(vNewPoint);
                    return point;
                }
                // Other junctions stay where they are and a new vertex is created at the target.
                return m_mapVertex.AddVertex(vNewPoint);
            }
            else
            {
                // A corner of exactly two neighbours with nothing to slide along keeps its place,
                // and a new vertex is created.
                if (null == BackSegment && point.GetLinkedCount() == 2)//不需要移动 原点存在夹角
                {
                    return m_mapVertex.AddVertex(vNewPoint);
                }

                // A vertex already within tolerance of the target is reused.
                List<OperationVertex> vPList = m_mapVertex.GetVertexList();
                vPList.Remove(point);
                int index = vPList.FindIndex((OperationVertex test) =>
                {
                    return CGMath.IsSameVector(vNewPoint, test.GetVector(), m_fPointTolerance);
                });
                if (index != -1)
                {
                    return vPList[index];
                }

                // Junctions of more than two neighbours stay where they are; any other point
                // moves.
                if (point.GetLinkedCount() > 2)
                {
                    return m_mapVertex.AddVertex(vNewPoint);
                }
                point.SetVector(vNewPoint);
                return point;
            }
        }

        /// <summary>
        /// Applies one endpoint's move. It rewires the segment to ptNew and, depending on the
        /// forward segment, shortens, deletes or extends neighbouring segments and patches the
        /// rings.
        /// </summary>
        protected void MoveSegmentPoint(Segment segment, OperationVertex ptNew, Segment segForward, Segment segBack, bool bMoveStart)
        {
            OperationVertex vStart = segment.GetStart();
            OperationVertex vEnd = segment.GetEnd();
            OperationVertex ptOld = bMoveStart ? segment.GetStart() : segment.GetEnd();
            // Stays true unless the old point is a junction whose neighbours either side of the
            // other endpoint do not lie in line with it.
            bool isWidAndVlh = true;
            
            // Only junctions of three or more neighbours can lose the flag.
            if(ptOld.GetLinkedCount() > 2)
            {
                OperationVertex otherPoint = bMoveStart ? vEnd : vStart;
                int linkedIndex = ptOld.GetLinkedIndex(otherPoint);
                if (linkedIndex >= 0)
                {
                    OperationVertex prePoint = ptOld.GetPreLinked(linkedIndex);
                    OperationVertex nextPoint = ptOld.GetNextLinked(linkedIndex);
                    if (prePoint != null && nextPoint != null)
                    {
                        List<Vector2> arrPoints = new List<Vector2>();
                        arrPoints.Add(prePoint.GetVector());
                        arrPoints.Add(ptOld.GetVector());
                        arrPoints.Add(nextPoint.GetVector());

                        if (!CGMath.IsVerticesCollinear(arrPoints))
                        {
                            isWidAndVlh = false;
                        }
                    }
                }
            }

            // The point was moved in place, so only its adjacency order and flags need refreshing.
            if (ptNew == ptOld)
            {
                UpdateLinked(ptNew);
                return;
            }
            // A fresh vertex, or any move along a forward segment, rewires the segment itself.
            if (ptNew.GetLinkedCount() == 0 || null != segForward)
            {
                // The old link is removed before the new end is linked both ways.
                UnlinkPoints(segment.GetEnd(), segment.GetStart());

                if (bMoveStart)
                {
                    segment.SetStart(ptNew);
                    LinkPoints(ptNew, segment.GetEnd());
                    LinkPoints(segment.GetEnd(), ptNew);
                }
                else
                {
                    segment.SetEnd(ptNew);
                    LinkPoints(segment.GetStart(), ptNew);
                    LinkPoints(ptNew, segment.GetStart());
                }
                MarkSegmentDirty(segment);

                // A forward segment means the endpoint slid along it.
                if (null != segForward)
                {
                    OperationVertex vForwardStart = segForward.GetStart();
                    OperationVertex vForwardEnd = segForward.GetEnd();


                    // The endpoint reached the forward segment's far end.
                    if (segForward.GetEnd() == ptNew)
                    {
                        if (isWidAndVlh)
                        {
                            // When the corner is in line, the forward segment is swallowed: it is
                            // unlinked and removed.
                            UnlinkPoints(ptOld, segForward.GetEnd());
                            segForward.Delete();
                            m_arrSegment.Remove(segForward);
                            // A back segment parallel to the removed one is moved to start at
                            // ptNew, so the line continues straight.
                            if (null != segBack && CGMath.IsZeroFloat(CGMath.VectorCross(segBack.GetDir(), segForward.GetDir()), 0.001f))
                            {
                                UnlinkPoints(segBack.GetEnd(), segBack.GetStart());
                                segBack.SetStart(ptNew);
                                LinkPoints(ptNew, segBack.GetEnd());
                                LinkPoints(segBack.GetEnd(), ptNew);
                                MarkSegmentDirty(segBack);
                            }
                            // Rings of both the moved and the removed segment are visited once
                            // each.
                            List<Ring> segRings = segment.GetReleatedRings();
                            List<Ring> forwaRings = segForward.GetReleatedRings();

                            List<Ring> processedRings = new List<Ring>();
                            processedRings.AddRange(segRings);
                            for (int i = 0; i < forwaRings.Count; ++i)
                            {
                                StaticFuncs.ListAddUnique(ref processedRings, forwaRings[i]);
                            }

                            // Rings along the removed edge drop the old point, and rings along
                            // only the moved segment swap it for the far vertex.
                            for (int i = 0; i < processedRings.Count; ++i)
                            {
                                Ring ring = processedRings[i];
                                if (ring.Contains(vForwardStart, vForwardEnd))
                                {
                                    processedRings[i].RemovePoint(ptOld);
                                    MarkRingDirty(processedRings[i]);
                                }
                                else if (ring.Contains(vStart, vEnd))
                                {
                                    processedRings[i].ReplacePoint(ptOld, vForwardEnd);
                                    MarkRingDirty(processedRings[i]);
                                }
                            }
                            // The old point leaves the map once no ring refers to it.
                            m_mapVertex.RemoveVertex(ptOld);
                        }
                        else
                        {
                            // A point that is not in line keeps its segments, and only adjacency
                            // is refreshed.
                            UpdateLinked(ptNew);
                            UpdateLinked(ptOld);
                        }
                    }
                    else
                    {
                        // Partway along the forward segment, it is shortened to start at ptNew.
                        UnlinkPoints(segForward.GetStart(), segForward.GetEnd());
                        // An extension covers the gap from the old start to ptNew with the forward
                        // segment's thickness.
                        Segment extend = new Segment(segForward.GetStart(), ptNew, 0.12f);
                        AddNewSegment(extend, null);
                        extend.SetExtent(segForward.GetExtent());

                        OperationVertex pOld = segForward.GetStart();

                        // The forward segment's start moves to ptNew and is linked both ways.
                        segForward.SetStart(ptNew);
                        LinkPoints(ptNew, segForward.GetEnd());
                        LinkPoints(segForward.GetEnd(), ptNew);
                        UpdateLinked(pOld);

                        List<Ring> segRings = segment.GetReleatedRings();
                        List<Ring> forwaRings = segForward.GetReleatedRings();

                        List<Ring> processedRings = new List<Ring>();
                        processedRings.AddRange(segRings);
                        for (int i = 0; i < forwaRings.Count; ++i)
                        {
                            StaticFuncs.ListAddUnique(ref processedRings, forwaRings[i]);
                        }

                        // Rings along both edges swap the old start for ptNew, while rings along
                        // one edge gain ptNew and the extension's link.
                        for (int i = 0; i < processedRings.Count; ++i)
                        {
                            Ring ring = processedRings[i];
                            bool s1 = ring.Contains(vStart, vEnd);
                            bool s2 = ring.Contains(vForwardStart, vForwardEnd);
                            if (s1 && s2)
                            {
                                processedRings[i].ReplacePoint(vForwardStart, ptNew);
                                MarkRingDirty(processedRings[i]);
                            }
                            else if(s1)
                            {
                                processedRings[i].InsertPoint(vEnd, vStart, ptNew);
								extend.AddReleatedRing(processedRings[i]);
                                MarkRingDirty(processedRings[i]);
                            }
                            else if(s2)
                            {
                                processedRings[i].InsertPoint(vForwardStart, vForwardEnd, ptNew);
								extend.AddReleatedRing(processedRings[i]);
                                MarkRingDirty(processedRings[i]);
                            }
                        }
                    }
                    UpdateOpenRings();
                }
                else
                {
                    // Without a forward segment, a new extension links the old point to the fresh
                    // vertex, keeping the moved segment's thickness.
                    Segment extend = new Segment(ptOld, ptNew, segment.Extent);
                    AddNewSegment(extend, null);
                    List<Ring> ReleatedRings = segment.GetReleatedRings();
                    if (ReleatedRings.Count > 0)
                    {
                        for (int i = 0; i < ReleatedRings.Count; ++i)
                        {
                            ReleatedRings[i].InsertPoint(vEnd, vStart, ptNew);
							extend.AddReleatedRing(ReleatedRings[i]);
                            MarkRingDirty(ReleatedRings[i]);
                        }
                    }
                    // The extension may close a new ring.
                    CombineOpenRings();
                }
                UpdateLinked(ptNew);
            }
            else
            {                        
               // Placed at ptNew's position first, since CombinePoints returns early unless the
               // two vertices compare Equal.
               ptOld.SetVector(ptNew.GetVector());                
               CombinePoints(ptNew, ptOld);
            }
        }

        /// <summary>
        /// Half a segment's thickness; with no segment, the point radius is used.
        /// </summary>
        protected float GetSegmentTolerance(Segment seg)
        {
            if (null == seg)
            {
                return m_fPointRadius;
            }
            return seg.GetExtent() * 0.5f;
        }

        /// <summary>
        /// Rejects a drag when both endpoints, each sliding along a side segment, would reach the
        /// segment that joins the far ends of those sides.
        /// </summary>
        protected bool TestSegmentCanMoveToSegment(Segment moveSeg, Segment StartAlongSeg, Segment EndAlongSeg, Vector2 vNewStart, Vector2 vStartMoveDir, Vector2 vNewEnd, Vector2 vEndMoveDir)
        {
            if (null == moveSeg)
            {
                return false;
            }

            // Without two sliding sides there is nothing to collapse into, so the move is allowed.
            if (null == StartAlongSeg || null == EndAlongSeg)
            {
                return true;
            }
            //不与水平段垂直判定
            if (!StartAlongSeg.GetEnd().IsLinked(EndAlongSeg.GetEnd()))
            {
                return true;
            }

            // The far ends are linked at this point, so the joining segment exists.
            Segment linkSegment = GetSegment(StartAlongSeg.GetEnd(), EndAlongSeg.GetEnd());

            Vector2 linkOriginStart = linkSegment.GetStart().GetVector();

            Vector2 linkMove = linkSegment.GetDir();

            // An endpoint counts as reached when it lies within both half thicknesses plus the
            // equality tolerance of that segment's line.
            float fMoveThickness = GetSegmentTolerance(linkSegment) + GetSegmentTolerance(moveSeg) + m_fPointEqualTolerance;

            //Forward   
            Vector2 vEffect = (StartAlongSeg.GetEnd().GetVector() - vNewStart).normalized;
            // Moving away from or across the far end also counts as reaching it.
            bool bStartAlongCut = (Vector2.Dot(vStartMoveDir, vEffect) < 0.001f);
            if (!bStartAlongCut)
            {
                float distLine = CGMath.PointDistToLine(linkOriginStart, linkMove, vNewStart);
                if (distLine < fMoveThickness)
                {
                    bStartAlongCut = true;
                }
            }

            //Back
            vEffect = (EndAlongSeg.GetEnd().GetVector() - vNewEnd).normalized;
            bool bEndAlongCut = (Vector2.Dot(vEndMoveDir, vEffect) < 0.001f);
            if (!bEndAlongCut)
            {
                float distLine = CGMath.PointDistToLine(linkOriginStart, linkMove, vNewEnd);
                if (distLine < fMoveThickness)
                {
                    bEndAlongCut = true;
                }
            }

            // Only both endpoints reaching it blocks the move; one alone is allowed.
            if (bStartAlongCut & bEndAlongCut)
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Rejects a drag that would squeeze the segment to a point or turn it around, or make its
        /// sliding ends meet too close to its old line.
        /// </summary>
        protected bool TestSegmentCanMoveToPoint(Segment moveSeg, Vector2 vMoveDir, Segment StartAlongSeg, Segment EndAlongSeg, Vector2 vNewStart, Vector2 vStartMoveDir, Vector2 vNewEnd, Vector2 vEndMoveDir)
        {
            //垂直于自身 不能移动
            if (CGMath.IsSameVector(vNewStart, vNewEnd, m_fPointTolerance))
            {
                return false;
            }

            // A non-positive dot means the moved segment would point the other way, or sideways.
            Vector2 vSegDir = moveSeg.GetDir();
            Vector2 vNow = (vNewEnd - vNewStart).normalized;
            //垂直于自身 不能移动
            if (Vector2.Dot(vSegDir, vNow) < 0.001f)
            {
                return false;
            }

            Vector2 vInter = Vector2.zero;

            // Parallel slide directions never meet, so the move is allowed.
            int nInter = CGMath.LineLineIntersection(vNewStart, vStartMoveDir, vNewEnd, vEndMoveDir, ref vInter, 0.0001f);
            if (0 != nInter)
            {
                return true;
            }
            // The slide lines meeting at a new endpoint would shrink the segment to nothing.
            if (CGMath.IsSameVector(vNewStart, vInter, m_fPointTolerance) || CGMath.IsSameVector(vNewEnd, vInter, m_fPointTolerance))
            {
                return false;
            }

            // The old centre tells whether the meeting point is ahead of or behind the drag.
            Vector2 vOldStart = moveSeg.GetStart().GetVector();
            Vector2 vOldEnd = moveSeg.GetEnd().GetVector();
            Vector2 vOldCenter = (vOldStart + vOldEnd) * 0.5f;

            //反转段 回转给定
            if (Vector2.Dot((vInter - vOldCenter).normalized, vMoveDir) < -0.001f)
            {
                return true;
            }

            // Each side's half thickness feeds the nearby-crossing calculation.
            float fStartTorlerance = GetSegmentTolerance(StartAlongSeg);
            float fEndTorlerance = GetSegmentTolerance(EndAlongSeg);
            float fMoveTorlerance = GetSegmentTolerance(moveSeg);

            // Only the first point returned is used.
            List<Vector2> interPoints = CGMath.NearbyLineIntersection(vOldStart, vInter, vOldEnd, fStartTorlerance, fEndTorlerance, true);

            // Rejected when that point is not ahead in the drag direction.
            if (Vector2.Dot((interPoints[0] - vOldCenter).normalized, vMoveDir) < 0.001f)
            {
                return false;
            }
            // Also rejected when it lies within the segment's half thickness plus the equality
            // tolerance of the old line.
            float fDistToLine = CGMath.PointDistToLine(vOldStart, vSegDir, interPoints[0]);
            if (fDistToLine < fMoveTorlerance + m_fPointEqualTolerance)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Tests a proposed span against testSeg. Crossings are allowed only at the span's ends
        /// with a wide enough corner, and near overlaps are refused.
        /// </summary>
        protected bool TestSegmentIntersect(Segment testSeg, Vector2 vNewStart, Vector2 vNewEnd, float fMoveThickness)
        {
            Vector2 v = Vector2.zero;
            // A curved segment is tested piece by piece along its sampled middle line.
            if (testSeg.IsCurve())
            {
                List<Vector2> arrCirclePoints = testSeg.GetCurve().GetCirclePoints(CircleSide.Middle);
                // Unlike the validity checks, every piece is tested, including the end pieces.
                for (int k = 0; k < arrCirclePoints.Count - 1; ++k)
                {
                    int nCurve = k + 1;
                    int nInter = CGMath.SegmentsIntersection(vNewStart, vNewEnd, arrCirclePoints[k], arrCirclePoints[nCurve], ref v, m_fPointEqualTolerance, 0.0001f);
                    // A crossing away from both ends of the span is rejected outright.
                    if (0 == nInter)
                    {
                        bool bStart = CGMath.IsZeroVector2(vNewStart - v, m_fPointEqualTolerance);
                        if (!bStart && !CGMath.IsZeroVector2(vNewEnd - v, m_fPointEqualTolerance))
                        {
                            return false;
                        }

                        // At an end, the span's direction away from that end is compared with both
                        // directions of the piece.
                        Vector2 vInfect = bStart ? (vNewEnd - vNewStart).normalized : (vNewStart - vNewEnd).normalized;
                        Vector2 vSegInfect = (arrCirclePoints[k] - v).normalized;
                        float fDot = Vector2.Dot(vInfect, vSegInfect);

                        if (fDot > m_fMaxCornerCosine)
                        {
                            return false;
                        }

                        vSegInfect = (arrCirclePoints[nCurve] - v).normalized;
                        fDot = Vector2.Dot(vInfect, vSegInfect);

                        if (fDot > m_fMaxCornerCosine)
                        {
                            return false;
                        }
                    }
                    else if (-1 == nInter)
                    {
                        // Overlapping collinear pieces closer than both half thicknesses plus the
                        // equality tolerance are rejected.
                        float fDist = 0.0f;
                        bool bOverlap = CGMath.SegmentOverlapTest(arrCirclePoints[k], arrCirclePoints[nCurve], vNewStart, vNewEnd, out fDist);
                        if (bOverlap)
                        {
                            float fSegCurveTorlerance = GetSegmentTolerance(testSeg);
                            float fIntersectDist = fMoveThickness + fSegCurveTorlerance + m_fPointEqualTolerance;
                            if (fDist < fIntersectDist)
                            {
                                return false;
                            }
                        }
                    }

                }
            }
            else
            {
                // A straight segment is tested the same way as one piece.
                int nInter = CGMath.SegmentsIntersection(vNewStart, vNewEnd, testSeg.GetStart().GetVector(), testSeg.GetEnd().GetVector(), ref v, m_fPointEqualTolerance, 0.0001f);

                if (0 == nInter)
                {
                    bool bStart = CGMath.IsZeroVector2(vNewStart - v, m_fPointEqualTolerance);
                    if (!bStart && !CGMath.IsZeroVector2(vNewEnd - v, m_fPointEqualTolerance))
                    {
                        return false;
                    }

                    Vector2 vInfect = bStart ? (vNewEnd - vNewStart).normalized : (vNewStart - vNewEnd).normalized;
                    Vector2 vSegInfect = (testSeg.GetStart().GetVector() - v).normalized;
                    float fDot = Vector2.Dot(vInfect, vSegInfect);

                    if (fDot > m_fMaxCornerCosine)
                    {
                        return false;
                    }

                    vSegInfect = (testSeg.GetEnd().GetVector() - v).normalized;
                    fDot = Vector2.Dot(vInfect, vSegInfect);

                    if (fDot > m_fMaxCornerCosine)
                    {
                        return false;
                    }
                }
                else if (-1 == nInter)
                {
                    float fDist = 0.0f;
                    bool bOverlap = CGMath.SegmentOverlapTest(testSeg.GetStart().GetVector(), testSeg.GetEnd().GetVector(), vNewStart, vNewEnd, out fDist);
                    if (bOverlap)
                    {
                        float fTestSegTolerance = GetSegmentTolerance(testSeg);
                        // Straight overlaps use the larger of the two half thicknesses, not their
                        // sum as for curves.
                        float fIntersectTorlerance = Mathf.Max(fMoveThickness, fTestSegTolerance);
                        if (fDist < fIntersectTorlerance)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Records that src is contained in contain, unless contain already lists a ring that
        /// itself lists src.
        /// </summary>
        protected void AddContainRing(Ring src, Ring contain)
        {
            // Example: C lists B and B lists A; adding A under C is skipped, so only direct
            // containment is stored.
            if (m_mapContainRings.ContainsKey(contain))
            {
                List<Ring> rings = m_mapContainRings[contain];
                bool bInsert = false;
                for (int i = 0; i < rings.Count; ++i)
                {
                    if (m_mapContainRings.ContainsKey(rings[i]))
                    {
                        if (m_mapContainRings[rings[i]].Contains(src))
                        {
                            bInsert = true;
                            break;
                        }
                    }
                }
                // A new containment also counts as overlap in both directions.
                if (!bInsert)
                {
                    AddOverlapRing(src, contain);
                    AddOverlapRing(contain, src);

                    m_mapContainRings[contain].Add(src);
                }
            }
            else
            {
                // The first entry for contain creates its list.
                AddOverlapRing(src, contain);
                AddOverlapRing(contain, src);
                m_mapContainRings[contain] = new List<Ring>() { src };
            }
        }

        /// <summary>
        /// Appends without checking for duplicates.
        /// </summary>
        protected void AddOverlapRing(Ring src, Ring overlap)
        {
            if (m_mapOverlapRings.ContainsKey(src))
            {
                m_mapOverlapRings[src].Add(overlap);
            }
            else
            {
                m_mapOverlapRings[src] = new List<Ring>() { overlap };
            }
        }

        /// <summary>
        /// Rebuilds the overlap and containment maps from the rings' geometry, removes exact
        /// duplicate rings, adds intersection rings, and relinks every segment to its rings.
        /// </summary>
        protected void UpdateOverlapRings()
        {
            // Both maps start empty, so stale relations from earlier edits disappear.
            m_mapOverlapRings.Clear();
            m_mapContainRings.Clear();

            // Bounds are computed once; their list stays index-aligned with m_arrClosedRing.
            List<Rect> boundRings = new List<Rect>();
            for (int i = 0; i < m_arrClosedRing.Count; ++i)
            {
                boundRings.Add(m_arrClosedRing[i].GetBound());
            }

            List<Ring> testRings = new List<Ring>();
            for (int i = 0; i < m_arrClosedRing.Count; ++i)
            {
                Ring ringSrc = m_arrClosedRing[i];
                for (int j = i + 1; j < m_arrClosedRing.Count; ++j)
                {
                    // Only pairs whose bounds overlap are tested in detail.
                    if (boundRings[i].Overlaps(boundRings[j]))
                    {
                        Ring testRing = m_arrClosedRing[j];
                        bool bExact = false;
                        // bExact from the first test reports an exact duplicate.
                        bool s1 = ringSrc.TestOverlap(testRing, out bExact);
                        // A duplicate is deleted and removed from both lists, and j steps back so
                        // the next ring, now at this index, is not skipped.
                        if(bExact)
                        {
                            testRing.Delete();
                            m_arrClosedRing.RemoveAt(j);
                            boundRings.RemoveAt(j);
                            j --;
                            continue;
                        }
                        // The reverse test decides whether the relation is containment or partial
                        // overlap.
                        bool s2 = testRing.TestOverlap(ringSrc, out bExact);

                        // Exactly one direction true is containment; AddContainRing records its
                        // first argument under its second.
                        if (s1 && !s2)
                        {
                            AddContainRing(ringSrc, testRing);
                        }
                        else if (s2 && !s1)
                        {
                            AddContainRing(testRing, ringSrc);
                        }
                        else if (s2 & s1)
                        {
                            // Both true is partial overlap, recorded both ways, and the shared
                            // area becomes new rings.
                            AddOverlapRing(ringSrc, testRing);
                            AddOverlapRing(testRing, ringSrc);
                            
                            // Intersection rings are held back so this pass does not test them.
                            List<Ring> interRings = GetRingIntersections(ringSrc, testRing);
                            testRings.AddRange(interRings);
                        }
                    }
                }
            }

            // Added only after all pairs are done.
            m_arrClosedRing.AddRange(testRings);

            // All links are cleared first, because one segment may border several rings and adding
            // while clearing would drop links.
            for (int i = 0; i < m_arrClosedRing.Count; ++i)
            {
                List<OperationVertex> vertexList = m_arrClosedRing[i].GetVertexArray();
                for (int j = 0; j < vertexList.Count - 1; ++j)
                {
                    Segment seg = GetSegment(vertexList[j], vertexList[j + 1]);
                    if (seg != null)
                    {
                        seg.ClearReletedRing();
                    }
                }
            }

            // Links are then rebuilt from every ring's edges, intersection rings included.
            for (int i = 0; i < m_arrClosedRing.Count; ++i)
            {
                List<OperationVertex> vertexList = m_arrClosedRing[i].GetVertexArray();
                for (int j = 0; j < vertexList.Count - 1; ++j)
                {
                    Segment seg = GetSegment(vertexList[j], vertexList[j + 1]);
                    if (seg != null)
                    {
                        seg.AddReleatedRing(m_arrClosedRing[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the GPC intersection of two ring outlines to build rings for the shared areas from
        /// existing vertices. Each one is recorded as contained in both source rings.
        /// </summary>
        protected List<Ring> GetRingIntersections(Ring ring, Ring testRing)
        {
            List<Ring> newRings = new List<Ring>();
            Polygon polygon0 = new Polygon();
            Polygon polygon1 = new Polygon();

            polygon0.AddContour(new MinoLix.GPCWrapper.VertexList(ring.GetPolyon(false).ToArray()), false);
            polygon1.AddContour(new MinoLix.GPCWrapper.VertexList(testRing.GetPolyon(false).ToArray()), false);
            // GPC_INT gives the region common to both polygons.
            Polygon clip = GpcWrapper.Clip(GpcOperation.GPC_INT, polygon0, polygon1);

            if (null != clip)
            {
                for (int i = 0; i < clip.NofContours; ++i)
                {
                    // Hole contours are skipped.
                    if (!clip.ContourIsHole[i])
                    {
                        List<OperationVertex> arrVertex = new List<OperationVertex>();
                        List<Vector2> contours = clip.GetContour(i).ToList<Vector2>();
                        // Contours are reversed when IsPolygonInClockOrder reports false.
                        if (!CGMath.IsPolygonInClockOrder(contours))
                        {
                            contours.Reverse();
                        }
                        
                        // Contour points that match no existing vertex are dropped, and repeated
                        // vertices are kept once.
                        for (int j = 0; j < contours.Count; ++j)
                        {
                            OperationVertex v = m_mapVertex[contours[j]];
                            if (null != v)
                            {
                                StaticFuncs.ListAddUnique(ref arrVertex, v);
                            }
                        }

                        // An area that already exists as a ring is not created again.
                        if (!ContainsRing(arrVertex))
                        {
                            Ring newRing = Ring.Create(arrVertex, false);
                            if (newRing.IsValid())
                            {
                                for (int j = 0; j < arrVertex.Count; ++j)
                                {
                                    int nextIndex = (j + 1) % arrVertex.Count;
                                    Segment seg = GetSegment(arrVertex[j], arrVertex[nextIndex]);
                                    if (seg != null)
                                    {
                                        seg.AddReleatedRing(newRing);
                                    }
                                }
                                newRings.Add(newRing);
                                // Both source rings become containers of the new ring.
                                AddContainRing(testRing, newRing);
                                AddContainRing(ring, newRing);
                            }
                        }
                    }
                }
            }

            return newRings;

        }

        /// <summary>
        /// True when any closed ring passes TestEqual with the vertex list.
        /// </summary>
        protected bool ContainsRing(List<OperationVertex> arrVertex)
        {
            for (int i = 0; i < m_arrClosedRing.Count; ++i)
            {
                if (m_arrClosedRing[i].TestEqual(arrVertex))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Marks the segment and each of its rings, and through MarkRingDirty also their overlap
        /// partners.
        /// </summary>
        protected void MarkSegmentDirty(Segment seg)
        {
            seg.MarkDirty();
            List<Ring> arrRings = seg.GetReleatedRings();
            for (int i = 0; i < arrRings.Count; ++i)
            {
                MarkRingDirty(arrRings[i]);
            }
        }

        /// <summary>
        /// Spreads one level only: partners of partners are not marked.
        /// </summary>
        protected void MarkRingDirty(Ring ring)
        {
            ring.MarkDirty();
            if (m_mapOverlapRings.ContainsKey(ring))
            {
                List<Ring> arrDirtyRings = m_mapOverlapRings[ring];
                for (int i = 0; i < arrDirtyRings.Count; ++i)
                {
                    arrDirtyRings[i].MarkDirty();
                }
            }
        }

        /// <summary>
        /// Only removes the ring from the list; DeleteIncidenceRelatoinOfRing clears its map
        /// entries separately.
        /// </summary>
        public void RemoveRing(Ring ring)
        {
            if (m_arrClosedRing.Contains(ring))
            {
                m_arrClosedRing.Remove(ring);
            }
        }

        /// <summary>
        /// Removes the ring both from every list in the two maps and as a key.
        /// </summary>
        public void DeleteIncidenceRelatoinOfRing(Ring ring)
        {
            foreach (var item in m_mapOverlapRings)
            {
                List<Ring> rings = item.Value;
                if (rings.Contains(ring))
                {
                    rings.Remove(ring);
                }
            }
            foreach (var item in m_mapContainRings)
            {
                List<Ring> rings = item.Value;
                if (rings.Contains(ring))
                {
                    rings.Remove(ring);
                }
            }

            if (m_mapOverlapRings.ContainsKey(ring))
            {
                m_mapOverlapRings.Remove(ring);
            }
            if (m_mapContainRings.ContainsKey(ring))
            {
                m_mapContainRings.Remove(ring);
            }
        }
        #endregion
        #region Delete Stuff

		/// <summary>
		/// Deletes a segment and every ring bordering it, then returns the rings' other edges to
		/// the open list where they are no longer in any ring.
		/// </summary>
		protected void PrivateDeleteSegment (Segment seg)
		{
			OperationVertex ptStart = seg.GetStart ();
			OperationVertex ptEnd = seg.GetEnd ();

            // The ring list is read before Delete, while the links still exist.
            List<Ring> arrRings = seg.GetReleatedRings();
            // Marking comes before deletion so the bordering rings and their overlap partners are
            // flagged.
            MarkSegmentDirty(seg);
			seg.Delete ();
			m_arrSegment.Remove(seg);
			// Each bordering ring is deleted. Its edges are refreshed with UpdateReleated and go
			// back to the open list if no closed ring holds them.
			for (int i = 0; i < arrRings.Count; ++i) {
				arrRings [i].Delete ();
				m_arrClosedRing.Remove(arrRings [i]);
                List<OperationVertex> verts = arrRings[i].GetVertexArray();
				for(int j = 1; j < verts.Count; ++j)
				{
					Segment newseg = GetSegment(verts[j - 1], verts[j]);
					if(newseg != null)
					{
						newseg.UpdateReleated();
						if(!newseg.IsInClosedRing())
						{
							StaticFuncs.ListAddUnique(ref m_arrOpenRing, newseg);
						}
					}
				}
			}
            // Ends left without neighbours leave the map; others have their adjacency refreshed.
            UnlinkPoints(ptStart, ptEnd);
			if (ptStart.GetLinkedCount () < 1) {
				m_mapVertex.RemoveVertex (ptStart);
			} else {
				UpdateLinked (ptStart);
			}
			if (ptEnd.GetLinkedCount () < 1) {
				m_mapVertex.RemoveVertex (ptEnd);
			} else {
				UpdateLinked (ptEnd);
			}
		}

		/// <summary>
		/// Removes a point. A straight pass-through point is replaced by one merged segment; any
		/// other point is removed with every segment at it.
		/// </summary>
		protected void PrivateDeletePoint(OperationVertex point)
		{
			// IsDeletePointOnly guarantees exactly two neighbours, both segments present and equal
			// thickness.
			if (IsDeletePointOnly (point)) {
				List<OperationVertex> linked = point.GetLinkedVertices ();
				
				Segment segment0 = GetSegment (point, linked [0]);
                Segment segment1 = GetSegment(point, linked[1]);

                // Both halves are removed before the merged segment is added, since AddNewSegment
                // refuses ends that are already linked.
                segment0.Delete ();
				m_arrSegment.Remove (segment0);
                segment1.Delete();
                m_arrSegment.Remove(segment1);

                // The neighbours drop the point; the point's own list is not needed afterwards.
                linked [0].PopLinked (point);
                linked [1].PopLinked (point);

                // Rings along the halves drop the point and are marked dirty.
                List<Ring> arrRings = segment0.GetReleatedRings();
                for (int i = 0; i < arrRings.Count; ++i)
                {
                    arrRings[i].RemovePoint(point);
                    MarkRingDirty(arrRings[i]);
                }
                // The merged segment keeps the first half's thickness and rings.
                AddNewSegment(new Segment(linked[0], linked[1], segment0.GetExtent()), segment0.GetReleatedRings());

                m_mapVertex.RemoveVertex(point);
            } else {
				// Otherwise each incident segment is deleted with its rings before the vertex is
				// removed.
				List<OperationVertex> linked = point.GetLinkedVertices ();
				for (int i = 0; i < linked.Count; ++i) {
					PrivateDeleteSegment (GetSegment(point, linked [i]));
				}
				m_mapVertex.RemoveVertex (point);
			}
        }
        #endregion
        #region Move Point To Segment
        /// <summary>
        /// Tests whether a vertex can move to vNewPos without touching a neighbour, making a
        /// too-sharp corner, crossing other segments, or landing near another vertex.
        /// </summary>
        public bool TestCanMove(OperationVertex point, Vector2 vNewPos)
        {
            List<OperationVertex> VList = m_mapVertex.GetVertexList();

            List<OperationVertex> linkedList = point.GetLinkedVertices();

            Vector2 vDir;
            // The first pass checks the point's own corners at the new position.
            if (linkedList.Count > 0)
            {
                vDir = linkedList[0].GetVector() - vNewPos;
                Vector2 dirFirst = vDir.normalized;
                Vector2 dirPrev = dirFirst;
                Vector2 dirNow = Vector2.zero;
                // Neighbours are compared in list order, and the last is compared back with the
                // first.
                for (int i = 0; i < linkedList.Count; ++i)
                {
                    vDir = linkedList[i].GetVector() - vNewPos;
                    //点重叠
                    if (Mathf.Abs(vDir.x) < m_fPointTolerance && Mathf.Abs(vDir.y) < m_fPointTolerance)
                    {
                        return false;
                    }

                    // With a single neighbour there is no corner to test.
                    if (linkedList.Count < 2)
                    {
                        break;
                    }

                    // Example: directions (1,0) and (0.99,0.141) to two neighbours give a dot
                    // product of 0.99, above the default 0.966, so the move is refused.
                    int j = (i + 1) % linkedList.Count;
                    if (i < linkedList.Count - 1)
                    {
                        vDir = linkedList[j].GetVector() - vNewPos;
                        dirNow = vDir.normalized;
                    }
                    else
                    {
                        dirNow = dirFirst;
                    }

                    //若重叠与连接夹脚不满足条件返回false
                    if (Vector2.Dot(dirPrev, dirNow) > m_fMaxCornerCosine)
                    {
                        return false;
                    }

                    dirPrev = dirNow;//保存下一个链接
                    // Neighbours are taken out of the candidate list, so the last pass does not
                    // compare the point with them.
                    VList.Remove(linkedList[i]);
                }
            }

            // The second pass tests each new edge, from the new position to a neighbour, against
            // every segment not touching the point.
            for (int i = 0; i < linkedList.Count; ++i)
            {
                //移动后点在原图形中的移动方向作为被阻挡方向
                vDir = linkedList[i].GetVector() - vNewPos;
                //检查移动点是否被其他点阻挡
                Vector2 dirNow = vDir.normalized;

                // Segments at the point itself are skipped, since its edges move with it.
                for (int j = 0; j < m_arrSegment.Count; ++j)
                {
                    Segment seg = m_arrSegment[j];
                    //不检查start和end不与自身相连的线段
                    if (seg.GetStart() != point && seg.GetEnd() != point)
                    {
                        Vector2 vInter = Vector2.zero;
                        //求解任意线段与移动点路径是否相交
                        int nInter = CGMath.SegmentsIntersection(vNewPos, linkedList[i].GetVector(), seg.GetStart().GetVector(), seg.GetEnd().GetVector(), ref vInter, m_fPointEqualTolerance, 0.0001f);

                        // Crossings are allowed only at either end of the new edge and with a wide
                        // enough angle.
                        if (0 == nInter)
                        {
                            // At the new position, both directions of the crossed segment are
                            // compared with the edge.
                            if (CGMath.IsZeroVector2(vNewPos - vInter, m_fPointEqualTolerance))
                            {
                                Vector2 vTestStart = seg.GetStart().GetVector() - vInter;
                                Vector2 vTestEnd = seg.GetEnd().GetVector() - vInter;

                                if (Vector2.Dot(vTestStart.normalized, dirNow) > m_fMaxCornerCosine || Vector2.Dot(vTestEnd.normalized, dirNow) > m_fMaxCornerCosine)
                                {
                                    return false;
                                }
                            }
                            //交点与移动点原点重叠求解任意线段的切线的夹角是否符合条件
                            else if (CGMath.IsZeroVector2(linkedList[i].GetVector() - vInter, m_fPointEqualTolerance))
                            {
                                // At the neighbour, the crossed segment's direction, oriented away
                                // from the neighbour, is compared with the edge reversed.
                                vDir = seg.GetEnd() - seg.GetStart();

                                Vector2 vSegDir = vDir.normalized;

                                if (linkedList[i] == seg.GetEnd())
                                {
                                    vSegDir = -vSegDir;
                                }

                                if (Vector2.Dot(vSegDir, -dirNow) > m_fMaxCornerCosine)
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                // A crossing anywhere in between blocks the move.
                                return false;
                            }
                        }
                        else if (-1 == nInter)
                        {
                            // Collinear overlap closer than the equality tolerance blocks the
                            // move.
                            float fDist = 0.0f;
                            if (CGMath.SegmentOverlapTest(vNewPos, linkedList[i].GetVector(), seg.GetStart().GetVector(), seg.GetEnd().GetVector(), out fDist) && fDist < m_fPointEqualTolerance)
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            //删除重叠的两个顶点
            VList.Remove(point);
            // The last pass rejects vertices that are near but not at the new position on both
            // axes.
            for (int i = 0; i < VList.Count; ++i)
            {
                vDir = VList[i].GetVector() - vNewPos;
                float x = Mathf.Abs(vDir.x);
                float y = Mathf.Abs(vDir.y);
                // Example: with tolerance 0.121, a vertex offset (0.05, 0.05) is rejected, while
                // one at (0, 0.05) passes because its x offset is not above 0.001.
                if (x < m_fPointTolerance && x > 0.001f && y < m_fPointTolerance && y > 0.001f)
                {
                    return false;
                }
            }

            return true;
        }
        #endregion
        #region Move Line
        /// <summary> 检测线段能否拖拽到附近的线段上</summary>
        public bool TestMove(Segment segment, Vector2 vMoveDir, bool bNeedTest)
        {
            // A move shorter than half the thickness plus the equality tolerance is refused when
            // bNeedTest is set.
            float toler = GetSegmentTolerance(segment) + m_fPointEqualTolerance;
            if (CGMath.VectorSize(vMoveDir) < toler & bNeedTest)
            {
                return false;
            }
            
            OperationVertex vStart = segment.GetStart();
            OperationVertex vEnd = segment.GetEnd();
            // Moves are measured against this normal; a move against it flips the segment so the
            // drag always runs along the normal.
            Vector2 vSegNormal = CGMath.VectorNormal(vEnd - vStart);

            float fDot = Vector2.Dot(vMoveDir.normalized, vSegNormal);

            bool bRevert = false;

            // The flip is undone on every return below.
            if (fDot < -0.001f)
            {
                segment.Revert();
                bRevert = true;
                vStart = segment.GetStart();
                vEnd = segment.GetEnd();
                vSegNormal = -vSegNormal;
            }
            else if (fDot < 0.001f)
            {
                // A move along the segment's own direction is refused.
                return false;
            }

            Segment moveForwardSeg = null;
            Vector2 vMoveForwardNormal = Vector2.zero;

            Segment alongForwardSeg = null;
            Vector2 vAlongForwardNormal = Vector2.zero;

            // Start is analysed with the normal; its outputs name the segment it slides along and
            // the one behind it.
            GetDragLineStartInfo(vStart, vEnd, vSegNormal, out moveForwardSeg, out alongForwardSeg, out vMoveForwardNormal, out vAlongForwardNormal);

            Segment moveBackSeg = null;
            Vector2 vMoveBackNormal = Vector2.zero;

            Segment alongBackSeg = null;
            Vector2 vAlongBackNormal = Vector2.zero;

            // End is analysed with the negated normal, so its 'back' outputs are the ones pointing
            // along the drag. That is why alongBackSeg and vAlongBackNormal play the forward role
            // for the end below.
            GetDragLineStartInfo(vEnd, vStart, -vSegNormal, out moveBackSeg, out alongBackSeg, out vMoveBackNormal, out vAlongBackNormal);            

            Vector2 vNewStart = vStart.GetVector();
            Vector2 vNewEnd = vEnd.GetVector();

            Vector2 vMoved = Vector2.zero;

            //路线的起点到路线的延长线上的第n个点 左：n-1 右：n+1 之间组成的钝角和起点到终点的角度之间有交点 交点和起点之间的航线
            CGMath.LineLineIntersection(vNewStart + vMoveDir, vNewEnd - vNewStart, vNewStart, vMoveForwardNormal, ref vMoved, 0.0001f);

            // The moved start is where the shifted line meets the start's slide direction; the
            // moved end is found the same way.
            Vector2 vMovedEnd = Vector2.zero;

            CGMath.LineLineIntersection(vNewEnd + vMoveDir, vNewStart - vNewEnd, vNewEnd, vAlongBackNormal, ref vMovedEnd, 0.0001f);

            // Collapsing onto a joining segment is checked first.
            if (!TestSegmentCanMoveToSegment(segment, moveForwardSeg, alongBackSeg, vMoved, vMoveForwardNormal, vMovedEnd, vAlongBackNormal))
            {
                if (bRevert)
                {
                    segment.Revert();
                }
                return false;
            }

            // Then the converging slides are checked.
            if (!TestSegmentCanMoveToPoint(segment, vMoveDir, moveForwardSeg, alongBackSeg, vMoved, vMoveForwardNormal, vMovedEnd, vAlongBackNormal))
            {
                if (bRevert)
                {
                    segment.Revert();
                }
                return false;
            }

            // Each remaining segment is tested three times: against the moved segment and against
            // each endpoint's travel path.
            for (int i = 0; i < m_arrSegment.Count; ++ i)
            {
                Segment tempSeg = m_arrSegment[i];
                if(tempSeg != segment && tempSeg != alongForwardSeg && tempSeg != alongBackSeg && tempSeg != moveForwardSeg && tempSeg != moveBackSeg)
                {
                    // The moved segment is tested with its own half thickness.
                    if (!TestSegmentIntersect(m_arrSegment[i], vMoved, vMovedEnd, GetSegmentTolerance(segment)))
                    {
                        if (bRevert)
                        {
                            segment.Revert();
                        }
                        return false;
                    }

                    // The start's path is tested with the half thickness of the segment it slides
                    // along, or the point radius when it slides along none.
                    if (!TestSegmentIntersect(m_arrSegment[i], vNewStart, vMoved, GetSegmentTolerance(moveForwardSeg)))
                    {
                        if (bRevert)
                        {
                            segment.Revert();
                        }
                        return false;
                    }

                    // The end's path is tested the same way.
                    if (!TestSegmentIntersect(m_arrSegment[i], vNewEnd, vMovedEnd, GetSegmentTolerance(alongBackSeg)))
                    {
                        if (bRevert)
                        {
                            segment.Revert();
                        }
                        return false;
                    }
                }
            }
            
            // Vertices for both ends are chosen before either is moved, so the second choice is
            // not affected by the first move.
            OperationVertex vStaryP = CreateDragLinePoint(vStart, vMoved, moveForwardSeg, alongForwardSeg);
            OperationVertex vEndP = CreateDragLinePoint(vEnd, vMovedEnd, alongBackSeg, moveBackSeg);
            // The start is applied first, then the end, each with the segments its side slides
            // along.
            MoveSegmentPoint(segment, vStaryP, moveForwardSeg, alongForwardSeg, true);
            MoveSegmentPoint(segment, vEndP, alongBackSeg, moveBackSeg, false);
            // The flip is undone so the segment keeps its original direction.
            if (bRevert)
            {
                segment.Revert();
            }
            return true;
        }
        #endregion

        #region Extent
        ///in description, test can this extent, and process model
        public bool TestCanExtent(Segment seg, float fNewThickness)
        {
            // Checks whether seg can take a new thickness without reaching a nearby vertex, and
            // applies it when allowed.
            OperationVertex vStart = seg.GetStart();
            OperationVertex vEnd = seg.GetEnd();
            List<OperationVertex> vertices = m_mapVertex.GetVertexList();
            // The segment's direction, used as the line for distance measurement.
            Vector2 vNormal = seg.GetDir();

            float fDist = 1e8f;
            float fTempDist;
            // The nearest vertex beside the segment's length, excluding its ends, sets the
            // clearance.
            for (int i = 0; i < vertices.Count; ++i)
            {
                if (vStart.GetVector() == vertices[i].GetVector()
                    || vEnd.GetVector() == vertices[i].GetVector()) continue;
                // Vertices in line with the segment are skipped; a zero cross product of the two
                // directions means collinear.
                if (!CGMath.IsZeroFloat(CGMath.VectorCross((vStart.GetVector() - vertices[i].GetVector()).normalized, (vEnd.GetVector() - vertices[i].GetVector()).normalized), 0.001f))
                {
                    Vector2 vProject = CGMath.ProjectPointToLine(vStart.GetVector(), (vEnd.GetVector() - vStart.GetVector()).normalized, vertices[i].GetVector());
                    // Only vertices whose projection falls on the segment count.
                    if (CGMath.PointSegmentTest(vStart.GetVector(), vEnd.GetVector(), vProject, 0.001f) != -1)
                    {
                        fTempDist = CGMath.PointDistToLine(vStart.GetVector(), vNormal, vertices[i].GetVector());
                        if (fTempDist < fDist)
                        {
                            fDist = fTempDist;
                        }
                    }
                }
            }
            // Example: new thickness 0.24 with radius 0.06 needs 0.12 + 0.12 + 0.001 = 0.241 of
            // clearance.
            float fCalc = fNewThickness / 2.0f + m_fPointRadius * 2 + m_fPointEqualTolerance;
            // Too little clearance blocks only growth; a thinner value is always accepted.
            if (fDist < fCalc)
            {
                if (seg.GetExtent() < fNewThickness)
                    return false;
            }


            // Both ends are refreshed so segments meeting there are marked dirty along with their
            // rings.
            seg.SetExtent(fNewThickness);
            UpdateLinked(vStart);
            UpdateLinked(vEnd);

            return true;
        }
        #endregion

        #endregion
    }
}
