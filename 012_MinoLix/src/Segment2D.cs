/*
 * Represents a 2D line segment by its two end points. It offers helpers for direction, length,
 * midpoint, bounding rectangle and comparison within a tolerance. A subclass adds a colour. The
 * normal is computed from the unit direction, and the comparison passes each endpoint difference
 * to CGMath.
 */
using UnityEngine;

namespace MinoLix
{
    /// <summary>
    /// 线段
    /// </summary>
    public class Segment2D
    {
        public Vector2 Start = Vector2.zero;
        public Vector2 End = Vector2.zero;

        public Segment2D(Vector2 vStart, Vector2 vEnd)
        {
            Start = vStart;
            End = vEnd;
        }

        /// <summary>
        /// 线段方向
        /// </summary>
        public Vector2 Direction()
        {
            // A zero-length segment gives the zero vector, because Unity's normalized returns zero
            // for a vector too small to normalise.
            return (End - Start).normalized;
        }

        /// <summary>
        /// 线段法线方向
        /// </summary>
        public Vector2 GetNormal()
        {
            // CGMath.VectorNormal receives the unit direction, not the raw End - Start difference.
            return CGMath.VectorNormal(Direction());
        }
        /// <summary>
        /// 线段长度
        /// </summary>
        public float GetLength()
        {
            return Vector2.Distance(Start, End);
        }
        /// <summary>
        /// 线段长度的平方
        /// </summary>
        public float GetSqrtLength()
        {
            // Returns the squared distance between the ends, which skips the square root. It suits
            // comparing lengths without needing the actual length.
            return Vector2.SqrMagnitude(Start - End);
        }
        /// <summary>
        /// 线段中点
        /// </summary>
        public Vector2 GetCenter()
        {
            return (Start + End) * 0.5f;
        }
        public Rect GetBound()
        {
            // Each axis is sorted on its own, so the rectangle is valid whichever way the segment
            // runs. For example, Start (3,1) and End (1,4) give min (1,1) and max (3,4).
            Vector2 RMax = Vector2.zero;
            Vector2 RMin = Vector2.zero;
            if (Start.x > End.x)
            {
                RMin.x = End.x;
                RMax.x = Start.x;
            }
            else
            {
                RMin.x = Start.x;
                RMax.x = End.x;
            }
            if (Start.y > End.y)
            {
                RMin.y = End.y;
                RMax.y = Start.y;
            }
            else
            {
                RMin.y = Start.y;
                RMax.y = End.y;
            }
            return new Rect() { min = RMin, max = RMax };
        }

        public Segment2D Copy()
        {
            // Vector2 is a struct, so the new segment holds its own end point values and shares
            // none with this one.
            return new Segment2D(Start, End);
        }

        public bool EqualsWithTolerance(Segment2D seg, float fTolerance = 0.001f)
        {
            // Endpoints are matched in order, so a segment with Start and End swapped does not
            // count as equal.
            if (CGMath.IsZeroVector2(Start - seg.Start, fTolerance)
            && CGMath.IsZeroVector2(End - seg.End, fTolerance))
            {
                return true;
            }

            return false;
        }
    }

    public class ColorSegment2D : Segment2D
    {
        public Color m_Color = Color.white;

        public ColorSegment2D(Segment2D seg, Color color) : base(seg.Start, seg.End)
        {
            m_Color = color;
        }

        public ColorSegment2D(Vector2 vStart, Vector2 vEnd, Color color) : base(vStart, vEnd)
        {
            m_Color = color;
        }
    }
}
