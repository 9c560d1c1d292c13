/*
 * Turns a CppSegment into a closed band polygon, offset by mThickness on each side, which is used
 * for drawing as a triangle strip and for point hit tests. The constructor builds the polygon
 * once, so UpdatePoly has to be called again after the segment's points change. Endpoints and the
 * normal are read from the operation layer, not from the polygon.
 */
using UnityEngine;
using MinoLix.CPPOPERATIONLAYER;
using MinoLix.GPCWrapper;
using System.Collections.Generic;
using System.Linq;
using MinoLix;

namespace MinoLix.Game.HouseManager
{

    public class CppSegmentLine : MinoLix.DescribeMgr.ISegmentDescribable
    {
        public CppSegmentLine(CppOperationLayer layer ,CppSegment seg, float fThickness)
        {
            mLayer = layer;
            Segment = seg;
            mThickness = fThickness;
            UpdatePoly();
        }
        public CppSegment Segment { get; private set; }
        protected float mThickness;
        public Polygon Polygon { get; private set; }
        protected CppOperationLayer mLayer;
        public void UpdatePoly()
        {
            List<Vector2> points = Segment.GetPoints();
            List<Vector2> polyPoints = new List<Vector2>();
            // Arcs offset each point along its own radius from the circle centre, so the band
            // bends with the curve.
            if (Segment is CppCircleCurve curve)
            {
                Vector2 center = curve.GetCircleCenter().TransformToVector2();
                for (int i = 0; i < points.Count; i++)
                {
                    Vector2 p = points[i];
                    Vector2 normal = (p - center).normalized * mThickness;
                    polyPoints.Insert(i, p + normal);
                    // Inserting at Count - i keeps the minus-side points in reverse order: for P0,
                    // P1 the list goes [P0+n, P0-n], then [P0+n, P1+n, P1-n, P0-n], one loop out
                    // along one side and back along the other.
                    polyPoints.Insert(polyPoints.Count - i, p - normal);
                }
            }
            else
            {
                // Straight segments share a single normal taken from the first-to-last chord, and
                // an empty point list throws here.
                Vector2 start = points[0];
                Vector2 normal = CGMath.VectorNormal(points[points.Count - 1] - start) * mThickness;//获取这条线的法线
                for (int i = 0; i < points.Count; i++)
                {
                    Vector2 pointPair = points[i];
                    polyPoints.Insert(i, pointPair + normal);//插入对应的顶点
                    polyPoints.Insert(polyPoints.Count - i, pointPair - normal);
                }
            }
            Polygon = new Polygon();
            Polygon.AddContour(new VertexList(polyPoints.ToArray()), false);
        }
        public Tristrip GetDrawData()
        {
            return Polygon.ToTristrip();
        }
        public bool IsPointOnLine(Vector2 vPoint)
        {
            // Only contour 0 is tested, the single non-hole loop that UpdatePoly builds.
            var v2Points = Polygon.GetContourNotHole(0).ToList();
            if (CGMath.IsPointInPolygonByScanline(vPoint, v2Points))
            {
                return true;
            }
            return false;
        }
        public override int GetHashCode()
        {
            return Segment.GetHashCode();
        }

        /// <summary>
        /// Equality and hash both rest on Segment alone, so lines over the same segment with
        /// different thickness compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is CppSegmentLine line))
                return false;
            return Segment.Equals(line.Segment);
        }
        public Vector2 GetSegStart()
        {
            return mLayer.GetSegmentStartPoint(Segment);
        }
        public Vector2 GetSegEnd()
        {
            return mLayer.GetSegmentEndPoint(Segment);
        }
        public Vector2 GetSegNormal()
        {
            // The face-ring normal is negated here, so it points to the other side of that ring.
            return -mLayer.GetSegmentFaceRingNormal(Segment);
        }
    }
}
