/*
 * Models a closed outline as a list of 2D points plus a centre, an optional control point and
 * split points that cut the outline into pieces. The constructor and UpdateCurver run the incoming
 * points through CGMath.IsPolygonInClockOrder and reverse them when it reports true, so every
 * stored outline has the same winding. Split and IsSegmentOn read the outline by index, matching
 * points with CGMath.IsZeroVector2 tolerance or Segment equality rather than exact float equality.
 * The control point stays at CGMath.INVALID_VECTOR2 until it is set, or until GetControlPoint
 * first falls back to the first outline point. Only the centre and outline points go through XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml;
using MinoLix.DataMgr;

namespace MinoLix.OM
{
    /// <summary>
    /// A free-form closed curve: outline points kept clockwise, split points that cut it
    /// into pieces, a centre and a control point.
    /// </summary>
    public class Curver
    {
        /// <summary>
        /// Outline points in the winding produced by the reversal check in the constructor and
        /// UpdateCurver; Split and IsSegmentOn index into this list.
        /// </summary>
        private List<Vector2> m_CurverPoints = new List<Vector2>();
        /// <summary>
        /// Points expected to coincide with outline points; Split finds each one's outline index by
        /// tolerance match.
        /// </summary>
        private List<Vector2> m_SplitPoints = new List<Vector2>();
        private Vector2 m_CenterPoint = Vector2.zero;
        /// <summary>
        /// CGMath.INVALID_VECTOR2 marks "not set yet"; TurnOver and GetControlPoint test for it
        /// before using the value.
        /// </summary>
        private Vector2 m_CtrlPoint = CGMath.INVALID_VECTOR2;

        public Curver() { }
        /// <summary>
        /// The incoming list is reversed in place when counter-clockwise, so the caller's list changes too.
        /// </summary>
        public Curver(List<Vector2> curverPoints)
        {
            if (CGMath.IsPolygonInClockOrder(curverPoints))
            {
                curverPoints.Reverse();
            }
            m_CurverPoints.AddRange(curverPoints);
        }
        public static Curver DeepCopy(Curver curver)
        {
            Curver newCurver = new Curver();
            // Points are structs, so adding them copies the values and the new curve shares no
            // list with the source.
            for (int i = 0; i < curver.CurverPoints.Count; i++)
            {
                newCurver.CurverPoints.Add(curver.CurverPoints[i]);
            }
            newCurver.CenterPoint = curver.CenterPoint;
            // GetControlPoint may write the source's first outline point into the source's own
            // unset control point before it is copied.
            newCurver.SetControlPoint(curver.GetControlPoint());
            for (int i = 0; i < curver.SplitPoints.Count; i++)
            {
                newCurver.SplitPoints.Add(curver.SplitPoints[i]);
            }

            return newCurver;
        }

        public List<Vector2> CurverPoints { get { return m_CurverPoints; } }
        public List<Vector2> SplitPoints { get { return m_SplitPoints; } }

        public Vector2 CenterPoint { get { return m_CenterPoint; } set { m_CenterPoint = value; } }

        /// <summary>
        /// Applies one point transform to every stored position, including the control point only
        /// once it has been set; the outline is not re-checked for winding afterwards.
        /// </summary>
        public void TurnOver(Func<Vector2, Vector2> cbChange)
        {
            CenterPoint = cbChange(CenterPoint);
            if (!CGMath.IsZeroVector2(m_CtrlPoint - CGMath.INVALID_VECTOR2))
            {
                m_CtrlPoint = cbChange(m_CtrlPoint);
            }
            for (int i = 0; i < m_SplitPoints.Count; i++)
            {
                m_SplitPoints[i] = cbChange(m_SplitPoints[i]);
            }
            for (int i = 0; i < m_CurverPoints.Count; i++)
            {
                m_CurverPoints[i] = cbChange(m_CurverPoints[i]);
            }
        }

        /// <summary>
        /// Replaces the outline with the same reversal rule as the constructor; the caller's list
        /// is reversed in place when the check is true, and split points, centre and control point
        /// stay as they were.
        /// </summary>
        public void UpdateCurver(List<Vector2> lstPoints)
        {
            CurverPoints.Clear();
            if (CGMath.IsPolygonInClockOrder(lstPoints))
            {
                lstPoints.Reverse();
            }
            CurverPoints.AddRange(lstPoints);
        }

        /// <summary>
        /// Builds one piece per split point, running from that split point's outline index up to
        /// and including the index of the next split point, with the last split point paired back
        /// to the first; for split points at outline indices 1 and 4, the first piece is outline
        /// points 1, 2, 3 and 4.
        /// </summary>
        public List<List<Vector2>> Split()
        {
            List<List<Vector2>> result = new List<List<Vector2>>();
            for (int i = 0; i < SplitPoints.Count; i++)
            {
                int j = (i + 1) % SplitPoints.Count;
                int start = GetSplitPointIndex(SplitPoints[i]);
                int end = GetSplitPointIndex(SplitPoints[j]);
                List<Vector2> list = new List<Vector2>();
                for (int k = start; k <= end; k++)
                {
                    list.Add(CurverPoints[k]);
                }
                result.Add(list);
            }
            return result;
        }

        /// <summary>
        /// Returns the index of the first outline point within CGMath.IsZeroVector2 tolerance of
        /// the given point, or -1 when none matches.
        /// </summary>
        private int GetSplitPointIndex(Vector2 point)
        {
            for (int i = 0; i < CurverPoints.Count; i++)
            {
                if (CGMath.IsZeroVector2(point - CurverPoints[i]))
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Tolerance test of a point against the split points, in the same style as
        /// GetSplitPointIndex.
        /// </summary>
        private bool IsSplitPoint(Vector2 point)
        {
            for (int i = 0; i < SplitPoints.Count; i++)
            {
                if (CGMath.IsZeroVector2(point - SplitPoints[i]))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Tests every outline edge, including the closing edge from the last point to the first;
        /// Segment.Equals ignores direction, so a segment from point 3 to point 2 matches the edge
        /// from 2 to 3.
        /// </summary>
        public bool IsSegmentOn(Segment seg)
        {
            for (int i = 0; i < CurverPoints.Count; i++)
            {
                int j = (i + 1) % CurverPoints.Count;
                Segment test = new Segment(new OperationVertex(CurverPoints[i], false), new OperationVertex(CurverPoints[j], false));
                if (seg.Equals(test))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Lazily defaults the control point to the first outline point and stores it, so later
        /// calls return that point even if the outline changes; on an empty outline the invalid
        /// marker is returned.
        /// </summary>
        public Vector2 GetControlPoint()
        {
            if (CGMath.IsZeroVector2(m_CtrlPoint - CGMath.INVALID_VECTOR2) && CurverPoints.Count > 0)
            {
                m_CtrlPoint = CurverPoints[0];
            }
            return m_CtrlPoint;
        }
        public void SetControlPoint(Vector2 point)
        {
            m_CtrlPoint = point;
        }

        /// <summary>
        /// Appends to the existing outline without clearing it or checking its winding; points
        /// missing an x or y value are logged and skipped, and float.Parse throws on text that is
        /// not a number.
        /// </summary>
        public void SerializeIn(XmlDocument doc, XmlNode parent)
        {
            Vector2 ptCenter;
            XmlWrapper.GetVector2(parent, "CenterPoint", out ptCenter);
            CenterPoint = ptCenter;

            XmlNodeList nodes = parent.SelectNodes("Point");
            for (int i = 0; i < nodes.Count; i++)
            {
                string x = XmlWrapper.GetNodeValue(nodes[i], "x");
                string y = XmlWrapper.GetNodeValue(nodes[i], "y");
                if ("" != x && "" != y)
                {
                    Vector2 point = new Vector2(float.Parse(x), float.Parse(y));
                    CurverPoints.Add(point);
                }
                else
                {
                    Debug.LogError("Invalid operation point.");
                }
            }
        }
        /// <summary>
        /// Writes the centre and the outline points only; split points and the control point are
        /// not written.
        /// </summary>
        public void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            XmlWrapper.CreateVector2Node(doc, parent, "CenterPoint", CenterPoint);
            for (int i = 0; i < CurverPoints.Count; i++)
            {
                XmlWrapper.CreateVector2Node(doc, parent, "Point", CurverPoints[i]);
            }
        }
    }
}
