/*
 * Represents an edge between two OperationVertex references, with an extent, an optional CurveData
 * that makes it a curve, and the list of rings that contain it. Equality ignores direction, and
 * Ring uses it to find the segment among its own edges. MarkDirty passes dirtiness on to the
 * related rings, while PostChanged and UpdateReleated drop rings that have been marked deleted.
 * GetNormal takes the normal from the first related ring when there is one, so the ring's winding
 * decides its side. DeepCopy rebuilds a segment against a new vertex set by guid and is given its
 * ring list by the caller.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using MinoLix.DataMgr;

namespace MinoLix.OM
{
    public class Segment
    {
        public Guid m_Guid = Guid.NewGuid();
        public const float DEFAULT_EXTENT = 0.12f;
        private OperationVertex m_StartPoint;
        private OperationVertex m_EndPoint;
        private List<Ring> m_arrReleatedRings = new List<Ring>();
        /// <summary>
        /// Set only by the constructor, when both ends are non-null and not equal; the
        /// parameterless constructor leaves it false.
        /// </summary>
        private bool m_bValid;
        private float m_fExtent = DEFAULT_EXTENT;
        private bool m_bDirty = true;
        private bool m_bDelete;

        private CurveData m_CurveData;

        private Vector2 m_vTempDir = Vector2.zero;
        public Vector2 TempDir { get { return m_vTempDir; } set { m_vTempDir = value; } }

        public Guid GetGuid() { return m_Guid; }
        public float Extent { get { return m_fExtent; } }

        internal Segment(OperationVertex Start, OperationVertex End, float fExtent = DEFAULT_EXTENT)
        {
            m_StartPoint = Start;
            m_EndPoint = End;
            m_fExtent = fExtent;
            if (null != m_StartPoint &&
                null != m_EndPoint &&
                !m_StartPoint.Equals(m_EndPoint))
            {
                m_bValid = true;
            }
        }
        /// <summary>
        /// The related rings come from lstRing rather than from seg, and the extent passes through
        /// the constructor without SetExtent's lower limit.
        /// </summary>
        public static Segment DeepCopy(Segment seg, GuidVertexMap newVetexMap, List<Ring> lstRing)
        {
            OperationVertex start = newVetexMap.GetVertex(seg.GetStart().GetGuid());

            OperationVertex end = newVetexMap.GetVertex(seg.GetEnd().GetGuid());

            Segment newSeg = new Segment(start, end, seg.GetExtent());
            newSeg.m_Guid = seg.m_Guid;
            newSeg.m_bValid = seg.m_bValid;
            newSeg.m_bDirty = seg.m_bDirty;
            newSeg.m_bDelete = seg.m_bDelete;
            newSeg.m_vTempDir = seg.m_vTempDir;
            if (null != seg.m_CurveData)
            {
                // The curve data is rebuilt bound to the new segment and then filled from the old
                // one, so the copy does not share it.
                newSeg.m_CurveData = new CurveData(newSeg);
                newSeg.m_CurveData.CopyData(seg.m_CurveData);
            }

            newSeg.m_arrReleatedRings.AddRange(lstRing);

            return newSeg;
        }
        public Segment() { }

        public float Length
        {
            get
            {
                // Both ends must be set, so this cannot be used on a segment made by the
                // parameterless constructor.
                return Vector2.Distance(m_StartPoint.GetVector(), m_EndPoint.GetVector());
            }
        }
        public bool IsValid()
        {
            return m_bValid;
        }

        public void PostChanged()
        {
            m_bDirty = false;
            // Iterates backwards so that RemoveAt does not shift entries that have not been
            // checked yet.
            for (int i = m_arrReleatedRings.Count - 1; i > -1; i--)
            {
                if (m_arrReleatedRings[i].IsDelete())
                {
                    m_arrReleatedRings.RemoveAt(i);
                }
            }
        }
        public void MarkDirty()
        {
            m_bDirty = true;
            // Ring.MarkDirty only sets a flag, so the cascade does not come back to the segment.
            for (int i = 0, count = m_arrReleatedRings.Count; i < count; i++)
            {
                m_arrReleatedRings[i].MarkDirty();
            }
        }
        public bool IsDirty()
        {
            return m_bDirty;
        }
        public bool IsInClosedRing()
        {
            return m_arrReleatedRings.Count > 0;
        }

        public void AddReleatedRing(Ring ring)
        {
            // Keeps the list free of duplicates; Ring does not override Equals, so the check is by
            // reference.
            if (!m_arrReleatedRings.Contains(ring))
            {
                m_arrReleatedRings.Add(ring);
            }
        }

        public List<Ring> GetReleatedRings()
        {
            return new List<Ring>(m_arrReleatedRings);
        }

        public int GetReleatedRingsCount()
        {
            return m_arrReleatedRings.Count();
        }

        public void RemoveRing(Ring ring)
        {
            if (m_arrReleatedRings.Contains(ring))
            {
                m_arrReleatedRings.Remove(ring);
            }
        }

        public void ClearReletedRing()
        {
            m_arrReleatedRings.Clear();
        }

        public bool IsDelete()
        {
            return m_bDelete;
        }
        public void Delete()
        {
            m_bDelete = true;
        }
        public void MarkAsNew()
        {
            m_bDelete = false;
        }

        public OperationVertex GetStart()
        {
            return m_StartPoint;
        }
        public OperationVertex GetEnd()
        {
            return m_EndPoint;
        }

        internal void SetStart(OperationVertex vertex)
        {
            m_StartPoint = vertex;
        }
        internal void SetEnd(OperationVertex vertex)
        {
            m_EndPoint = vertex;
        }

        /// <summary>
        /// Clamps small and negative values, so 0 or -1 become 0.0001, and marks this segment and
        /// its rings dirty.
        /// </summary>
        public void SetExtent(float fExtent)
        {
            if (fExtent < 0.0001f)
            {
                fExtent = 0.0001f;
            }
            m_fExtent = fExtent;
            MarkDirty();
        }
        public float GetExtent()
        {
            return m_fExtent;
        }

        public bool IsCurve()
        {
            return null != m_CurveData;
        }

        public bool IsStraight()
        {
            return m_CurveData == null;
        }
        public CurveData GetCurve()
        {
            return m_CurveData;
        }

        public void UpdateCtrlPoint(Vector2 pos)
        {
            m_CurveData?.UpdateCtrlPoint(pos);
        }

        public void UpdateCurveRadian(float radian)
        {
            m_CurveData?.UpdateRadian(radian, true);
        }

        /// <summary>
        /// Marks dirty only on a real change; switching to straight discards the existing curve
        /// data.
        /// </summary>
        public void SwitchCurve(bool bCurve)
        {
            if (bCurve)
            {
                if (null == m_CurveData)
                {
                    m_CurveData = new CurveData(this);
                    MarkDirty();
                }
            }
            else
            {
                if (null != m_CurveData)
                {
                    m_CurveData = null;
                    MarkDirty();
                }
            }
        }

        /// <summary>
        /// On a straight segment both outputs are zero and the result is false.
        /// </summary>
        public bool GetBothSidesCtrlPoints(out Vector2 inner, out Vector2 outer)
        {
            inner = Vector2.zero;
            outer = Vector2.zero;
            if (null == m_CurveData)
            {
                return false;
            }
            m_CurveData.GetBothSidesCtrlPoints(out inner, out outer);
            return true;
        }
        public Vector2 GetDir()
        {
            // The difference of the two ends gives a Vector2; Unity's normalized yields zero for a
            // zero-length segment.
            return (m_EndPoint - m_StartPoint).normalized;
        }

        public Vector2 GetNormal()
        {
            // Without a ring the normal follows Start to End; with one it follows the first ring's
            // edge direction, which may be the opposite.
            if (m_arrReleatedRings.Count <= 0)
            {
                return CGMath.VectorNormal(m_EndPoint - m_StartPoint);
            }
            return m_arrReleatedRings[0].LineNormal(this);
        }

        public void UpdateReleated()
        {
            for (int i = m_arrReleatedRings.Count - 1; i > -1; i--)
            {
                if (m_arrReleatedRings[i].IsDelete())
                {
                    m_arrReleatedRings.RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// Swaps the ends without marking dirty or changing the curve data.
        /// </summary>
        public void Revert()
        {
            OperationVertex temp = m_StartPoint;
            m_StartPoint = m_EndPoint;
            m_EndPoint = temp;
        }

        /// <summary>
        /// Two segments are equal when they join the same two vertices in either order, so
        /// start-end and end-start compare equal.
        /// </summary>
        public override bool Equals(object o)
        {
            Segment seg = o as Segment;
            if (null == o)
            {
                return false;
            }
            if (this == seg)
            {
                return true;
            }
            return (m_StartPoint.Equals(seg.m_StartPoint) && m_EndPoint.Equals(seg.m_EndPoint) ||
                m_StartPoint.Equals(seg.m_EndPoint) && m_EndPoint.Equals(seg.m_StartPoint));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override string ToString()
        {
            return string.Format("segment: from {0} to {1}", m_StartPoint.ToString(), m_EndPoint.ToString());
        }

        /// <summary>
        /// Reads only extent and curve data; Start and End are not read here. A failed extent parse
        /// logs and falls back to DEFAULT_EXTENT.
        /// </summary>
        public void SerializeIn(XmlDocument doc, XmlNode parent)
        {
            //read extent
            if (!float.TryParse(XmlWrapper.GetNodeValue(parent, "Extent"), out m_fExtent))
            {
                Debug.LogError("Extent SerializeIn Failed！");
                m_fExtent = DEFAULT_EXTENT;
            }
            //read struct type
            string sStructType = XmlWrapper.GetNodeValue(parent, "StructType");
            if (null != sStructType)
            {
                int nStructType = 0;
                // Only the quadratic type builds curve data from CircleCtrlPoint; any other value
                // leaves the current curve data as it is.
                if (int.TryParse(sStructType, out nStructType) && (int)SegmentStructType.QUADRADIC == nStructType)
                {
                    Vector2 ctrlpoint;
                    //read ctrl point
                    XmlWrapper.GetVector2(parent, "CircleCtrlPoint", out ctrlpoint);

                    m_CurveData = new CurveData(this);
                    m_CurveData.UpdateCtrlPoint(ctrlpoint);
                }
            }
        }
        /// <summary>
        /// Extent is written with three decimals, so 0.12 becomes "0.120"; the control point is
        /// written only for curved segments.
        /// </summary>
        public void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            XmlWrapper.CreateVector2Node(doc, parent, "Start", GetStart().GetVector());
            XmlWrapper.CreateVector2Node(doc, parent, "End", GetEnd().GetVector());

            //write extent
            XmlWrapper.CreateNode(doc, parent, "Extent", m_fExtent.ToString("f3"));

            //write struct type
            SegmentStructType nStructType = m_CurveData == null ? SegmentStructType.LINE : SegmentStructType.QUADRADIC;
            XmlWrapper.CreateNode(doc, parent, "StructType", ((int)nStructType).ToString());
            //write ctrl point if need
            if (null != m_CurveData)
            {
                XmlWrapper.CreateVector2Node(doc, parent, "CircleCtrlPoint", m_CurveData.CtrlPoint);
            }
        }
    }
}
