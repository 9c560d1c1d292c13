/*
 * Keeps a closed loop of shared OperationVertex references, stored with its first vertex repeated
 * at the end so that every edge is a consecutive pair. Recreate builds that loop, and the editing
 * methods (BreakupSegment, ReplacePoint, InsertPoint, RemovePoint, RemovePoints) change it while
 * keeping the closing copy where they can and setting the dirty flag. Segment relies on
 * GetSegmentStartIndex and LineNormal to find its edge in a ring and take the normal in the ring's
 * own direction. Dirty and delete are plain flags: edits set dirty, PostChanged clears it, and
 * Delete marks the ring without removing anything. DeepCopy rebuilds a ring against a new vertex
 * set by looking each vertex up by guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PritaDex.Utility;

namespace MinoLix.OM
{
    public class Ring
    {
        public Guid m_Guid = Guid.NewGuid();
        /// <summary>
        /// Closed list: for a triangle A, B, C it holds A, B, C, A, which is why most loops stop
        /// one entry before the end.
        /// </summary>
        private List<OperationVertex> m_arrVertex = new List<OperationVertex>();
        private bool m_bDirty = true;
        private bool m_bDelete;
        /// <summary>
        /// Returns the ring even when Recreate refuses the points; that ring then has no vertices
        /// and IsValid is false.
        /// </summary>
        internal static Ring Create(List<OperationVertex> arrPoints, bool bIgnoreLink = false)
        {
            Ring ring = new Ring();
            ring.Recreate(arrPoints, bIgnoreLink);
            return ring;
        }
        private Ring() { }
        /// <summary>
        /// Keeps the guid and flags, and swaps each vertex for the one with the same guid in
        /// newVetexMap, so the copy points at the new vertex objects; the closing entry maps to the
        /// same object as the first.
        /// </summary>
        public static Ring DeepCopy(Ring ring, GuidVertexMap newVetexMap)
        {
            Ring newRing = new Ring();
            newRing.m_Guid = ring.m_Guid;
            newRing.m_bDirty = ring.m_bDirty;
            newRing.m_bDelete = ring.m_bDelete;
            for (int i = 0; i < ring.m_arrVertex.Count; i++)
            {
                OperationVertex vertex = newVetexMap.GetVertex(ring.m_arrVertex[i].GetGuid());
                newRing.m_arrVertex.Add(vertex);
            }
            return newRing;
        }

        /// <summary>
        /// Needs at least three points, each linked to the next and the last back to the first
        /// unless bIgnoreLink is set. Points end up counter-clockwise, then the first is appended to close
        /// the loop.
        /// </summary>
        public bool Recreate(List<OperationVertex> arrPoints, bool bIgnoreLink = false)
        {
            // On any failure the method returns false and leaves the current loop unchanged,
            // because the new list is only assigned at the end.
            if (arrPoints.Count < 3)
            {
                return false;
            }
            List<OperationVertex> arrVertex = new List<OperationVertex>();

            List<Vector2> arrLinkTest = new List<Vector2>();
            for (int i = 0; i < arrPoints.Count; i++)
            {
                // The modulo pairs the last point with the first, so the closing link is checked
                // too.
                int j = (i + 1) % arrPoints.Count;
                if (!bIgnoreLink && !arrPoints[i].IsLinked(arrPoints[j]))
                {
                    arrVertex.Clear();
                    return false;
                }

                arrVertex.Add(arrPoints[i]);
                arrLinkTest.Add(arrPoints[i].GetVector());
            }
            // Only the new local list is reversed, never the caller's list; the reversal happens
            // when CGMath.IsPolygonInClockOrder reports false.
            if (!CGMath.IsPolygonInClockOrder(arrLinkTest))
            {
                arrVertex.Reverse();
            }

            // Closing copy: A, B, C becomes A, B, C, A.
            arrVertex.Add(arrVertex[0]);
            m_arrVertex = new List<OperationVertex>(arrVertex);

            return true;
        }
        public Guid GetGuid() { return m_Guid; }
        public bool IsValid()
        {
            // More than three entries means at least three distinct vertices plus the closing
            // copy.
            return m_arrVertex.Count > 3;
        }
        public bool IsDirty() { return m_bDirty; }
        public bool IsDelete() { return m_bDelete; }

        public List<OperationVertex> GetVertexArray()
        {
            // A copy that still includes the closing entry.
            return new List<OperationVertex>(m_arrVertex);
        }
        /// <summary>
        /// Drops the closing copy, reverses, then closes again with the new first: A, B, C, A
        /// becomes C, B, A, C. It returns the ring's own list rather than a copy and does not set
        /// the dirty flag.
        /// </summary>
        public List<OperationVertex> Reverse()
        {
            if (m_arrVertex.Count < 2)
            {
                return m_arrVertex;
            }
            m_arrVertex.RemoveAt(m_arrVertex.Count - 1);
            m_arrVertex.Reverse();
            m_arrVertex.Add(m_arrVertex[0]);
            return m_arrVertex;
        }
        public List<Vector2> GetPolyon(bool bConvex = false)
        {
            List<Vector2> arrPoints = new List<Vector2>();
            // Skips the closing copy so each vertex appears once.
            for (int i = 0, nCount = m_arrVertex.Count - 1; i < nCount; i++)
            {
                arrPoints.Add(m_arrVertex[i].GetVector());
            }

            if (bConvex)
            {
                List<Vector2> arrResult = null;
                List<List<Vector2>> arrSplit = null;
                // With bConvex only the first output of CGMath.Polygon2Convex is returned; the
                // split list is discarded.
                CGMath.Polygon2Convex(arrPoints, out arrResult, out arrSplit);
                return arrResult;
            }

            return arrPoints;
        }
        public Rect GetBound()
        {
            Rect bound = new Rect();
            int nCount = m_arrVertex.Count - 1;
            // The sentinels only hold until the first vertex is read; a ring with no distinct
            // vertices ends with min above max.
            Vector2 min = new Vector2(1e8f, 1e8f);
            Vector2 max = new Vector2(-1e8f, -1e8f);
            for (int i = 0; i < nCount; ++i)
            {
                Vector2 pt = m_arrVertex[i].GetVector();
                min.x = Mathf.Min(pt.x, min.x);
                min.y = Mathf.Min(pt.y, min.y);
                max.x = Math.Max(pt.x, max.x);
                max.y = Math.Max(pt.y, max.y);
            }
            bound.min = min;
            bound.max = max;
            return bound;
        }
        /// <summary>
        /// Returns true as soon as a vertex of the other ring that this ring does not share lies
        /// inside this polygon by scanline; otherwise returns whether every vertex of the other
        /// ring is shared, and bSame is set when all are shared and both rings hold the same number
        /// of entries.
        /// </summary>
        public bool TestOverlap(Ring ring, out bool bSame)
        {
            List<Vector2> arrTest = GetPolyon(false);
            List<OperationVertex> arrTestRing = ring.GetVertexArray();
            int testCount = arrTestRing.Count - 1;
            bool bAllIn = true;
            bSame = false;
            for (int i = 0; i < testCount; ++i)
            {
                // Contains matches by ==, so a vertex at the same position but a different object
                // counts as not shared.
                bool bIn = Contains(arrTestRing[i]);
                bAllIn &= bIn;
                if (!bIn && CGMath.IsPointInPolygonByScanline(arrTestRing[i].GetVector(), arrTest))
                {
                    return true;
                }
            }
            if (bAllIn && ring.GetVertexArray().Count == m_arrVertex.Count)
            {
                bSame = true;
            }

            return bAllIn;
        }
        public Segment GetSegment(int nIndex)
        {
            if (m_arrVertex.Count < 2)
            {
                return new Segment(null, null);
            }

            // Out-of-range indices pick the first or last edge: for a triangle (four entries)
            // index 7 is clamped to 2, the edge from the third vertex back to the first.
            nIndex = Mathf.Clamp(nIndex, 0, m_arrVertex.Count - 2);

            return new Segment(m_arrVertex[nIndex], m_arrVertex[nIndex + 1]);
        }

        public override string ToString()
        {
            string sRingInfo = "ring: " + m_Guid.ToString() + "{\n";
            for (int i = 0; i < m_arrVertex.Count; i++)
            {
                sRingInfo += m_arrVertex[i].ToString() + "\n";
            }
            sRingInfo += "}";
            return sRingInfo;
        }

        /// <summary>
        /// Inserts one or two new vertices into the edge that matches seg, returning false when
        /// this ring has no such edge.
        /// </summary>
        public bool BreakupSegment(List<OperationVertex> arrPoints, Segment seg)
        {
            int nIndex = GetSegmentStartIndex(seg);
            if (nIndex > -1)
            {
                if (arrPoints.Count < 2)
                {
                    StaticFuncs.ListAdd(ref m_arrVertex, arrPoints[0], nIndex + 1);
                }
                else
                {
                    // Orders the two new points from the edge's start vertex: with the start at
                    // (0,0), arrPoints[0] at (2,0) and arrPoints[1] at (1,0), dir is (-2,0) and
                    // actualDir is (-1,0), the dot product is 2, so (1,0) goes in before (2,0).
                    Vector2 dir = m_arrVertex[nIndex] - arrPoints[0];
                    Vector2 actualDir = arrPoints[1] - arrPoints[0];
                    if (Vector2.Dot(dir, actualDir) < 0)
                    {
                        m_arrVertex.Insert(nIndex + 1, arrPoints[0]);
                        m_arrVertex.Insert(nIndex + 2, arrPoints[1]);
                    }
                    else
                    {
                        m_arrVertex.Insert(nIndex + 1, arrPoints[1]);
                        m_arrVertex.Insert(nIndex + 2, arrPoints[0]);
                    }
                }

                m_bDirty = true;
                return true;
            }
            return false;
        }

        public void PostChanged()
        {
            m_bDirty = false;
        }

        public void Delete()
        {
            m_bDelete = true;
        }
        public void MarkDirty()
        {
            m_bDirty = true;
        }
        public void MarkAsNew()
        {
            m_bDelete = false;
        }
        /// <summary>
        /// Returns true whenever the ring is large enough and src differs from dest, even if src is
        /// not in the ring; only the first match is replaced.
        /// </summary>
        public bool ReplacePoint(OperationVertex src, OperationVertex dest)
        {
            if (m_arrVertex.Count < 4 || src == dest)
            {
                return false;
            }

            // The first vertex is also the closing entry, so both slots change together to keep
            // the loop closed.
            if (src == m_arrVertex[0])
            {
                m_arrVertex[0] = dest;
                m_arrVertex[m_arrVertex.Count - 1] = dest;
                m_bDirty = true;
            }
            else
            {
                for (int i = m_arrVertex.Count - 1, j = 1; j < i; j++)
                {
                    if (src == m_arrVertex[j])
                    {
                        m_arrVertex[j] = dest;
                        m_bDirty = true;
                        break;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Inserts point between ptPre and ptNext only where they are adjacent, in either order;
        /// nothing happens when any two arguments are the same or the pair is not an edge.
        /// </summary>
        public void InsertPoint(OperationVertex ptPre, OperationVertex ptNext, OperationVertex point)
        {
            if (ptPre == ptNext || ptNext == point || ptPre == point)
            {
                return;
            }

            for (int i = 1; i < m_arrVertex.Count; i++)
            {
                if (m_arrVertex[i - 1] == ptPre && m_arrVertex[i] == ptNext ||
                    m_arrVertex[i - 1] == ptNext && m_arrVertex[i] == ptPre)
                {
                    m_arrVertex.Insert(i, point);
                    m_bDirty = true;
                    break;
                }
            }
        }
        public void RemovePoint(OperationVertex point)
        {
            if (m_arrVertex.Count < 3)
            {
                return;
            }

            // Removing the first vertex also removes its closing copy; the loop is closed again
            // with the new first vertex only if at least three remain, so A, B, C, A becomes B, C,
            // left open.
            if (m_arrVertex[0] == point)
            {
                m_arrVertex.RemoveAt(0);
                m_arrVertex.RemoveAt(m_arrVertex.Count - 1);
                if (m_arrVertex.Count < 3)
                {
                    m_bDirty = true;
                    return;
                }
                m_arrVertex.Add(m_arrVertex[0]);
                m_bDirty = true;
                return;
            }
            // The search stops before the closing entry, so only middle positions are matched.
            for (int i = m_arrVertex.Count - 1, j = 1; j < i; j++)
            {
                if (m_arrVertex[j] == point)
                {
                    m_arrVertex.RemoveAt(j);
                    m_bDirty = true;
                    break;
                }
            }
        }
        /// <summary>
        /// Removes every vertex strictly between ptPre and ptNext going forward around the loop,
        /// wrapping past the end when needed; nothing changes, and dirty is not set, when either is
        /// missing or they are already adjacent.
        /// </summary>
        public void RemovePoints(OperationVertex ptPre, OperationVertex ptNext)
        {
            int nPointIndex = m_arrVertex.FindIndex((OperationVertex test) => { return ptPre == test; });
            int nEndPointIndex = m_arrVertex.FindIndex((OperationVertex test) => { return ptNext == test; });
            if (-1 == nPointIndex || -1 == nEndPointIndex)
            {
                return;
            }

            // Taken modulo the distinct count so the vertex after the last distinct one is the
            // first.
            int removeStart = (nPointIndex + 1) % (m_arrVertex.Count - 1);
            if (removeStart == nEndPointIndex)
            {
                return;
            }
            else
            {
                // With the closing copy removed the list is a plain cycle, so removals can wrap
                // round with the modulo below.
                m_arrVertex.RemoveAt(m_arrVertex.Count - 1);
                int j = removeStart;
                // For A, B, C, D, E with ptPre D and ptNext B, removal starts at index 4: E is
                // removed, the index wraps to 0, A is removed, and B stops the loop, leaving B, C,
                // D, which is closed again as B, C, D, B.
                for (; m_arrVertex[j] != ptNext;)
                {
                    m_arrVertex.RemoveAt(j);
                    j--;
                    j = (j + 1) % m_arrVertex.Count;
                }
            }

            if (m_arrVertex.Count > 2)
            {
                m_arrVertex.Add(m_arrVertex[0]);
            }

            m_bDirty = true;
        }

        public bool Contains(OperationVertex point)
        {
            // The search includes the closing entry, which only repeats the first vertex.
            return m_arrVertex.Find((OperationVertex test) => { return point == test; }) != null;
        }
        /// <summary>
        /// Tests whether Start and End form an edge in either order; the last pair checked is the
        /// last distinct vertex and the closing copy, so the closing edge counts.
        /// </summary>
        public bool Contains(OperationVertex Start, OperationVertex End)
        {
            for (int i = m_arrVertex.Count - 1, j = 0; j < i; j++)
            {
                if (Start == m_arrVertex[j] && End == m_arrVertex[j + 1] ||
                    End == m_arrVertex[j] && Start == m_arrVertex[j + 1])
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the index of the edge's first vertex in the ring's own order; Segment.Equals
        /// ignores direction, so seg may run the other way.
        /// </summary>
        public int GetSegmentStartIndex(Segment seg)
        {
            for (int i = m_arrVertex.Count - 1, j = 0; j < i; j++)
            {
                Segment test = new Segment(m_arrVertex[j], m_arrVertex[j + 1]);
                if (test.Equals(seg))
                {
                    return j;
                }
            }
            return -1;
        }

        public Vector2 LineNormal(Segment seg)
        {
            int nIndex = GetSegmentStartIndex(seg);
            if (nIndex < 0)
            {
                return Vector2.zero;
            }
            // Uses the ring's edge direction, not seg's, so the side the normal points to follows
            // the ring's winding.
            return CGMath.VectorNormal(m_arrVertex[nIndex + 1] - m_arrVertex[nIndex]);
        }

        /// <summary>
        /// Checks that arrTest holds exactly this ring's vertices in the same cyclic order,
        /// starting anywhere; a reversed order fails.
        /// </summary>
        public bool TestEqual(List<OperationVertex> arrTest)
        {
            List<OperationVertex> arrSelf = new List<OperationVertex>();
            arrSelf.AddRange(m_arrVertex);
            arrSelf.RemoveAt(m_arrVertex.Count - 1);
            // Intersect keeps arrTest's order and drops duplicates, so every vertex of this ring
            // must appear in arrTest for the counts to match.
            List<OperationVertex> arrShare = arrTest.Intersect(arrSelf).ToList();
            if (arrShare.Count == 0 || arrShare.Count != arrSelf.Count)
            {
                return false;
            }

            OperationVertex Start = arrShare[0];
            int nSelfStart = arrSelf.FindIndex((OperationVertex test) => { return test == Start; });
            int nTestStart = arrTest.FindIndex((OperationVertex test) => { return test == Start; });

            int nSelfIndex = (nSelfStart + 1) % arrSelf.Count;
            int nTestIndex = (nTestStart + 1) % arrTest.Count;
            // Walks both cycles forward from the shared start until either returns to it: self A,
            // B, C against test B, C, A compares C with C and A with A, then stops and returns
            // true.
            for (; nSelfIndex != nSelfStart && nTestIndex != nTestStart; nTestIndex = (nTestIndex + 1) % arrTest.Count)
            {
                if (arrSelf[nSelfIndex] != arrTest[nTestIndex])
                {
                    return false;
                }
                nSelfIndex = (nSelfIndex + 1) % arrSelf.Count;
            }

            return true;
        }
    }
}
