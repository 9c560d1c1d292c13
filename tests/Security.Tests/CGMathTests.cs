/*
 * Checks CGMath's 2D helpers on small shapes whose answers can be worked by hand: segment and line
 * crossings with their return codes, projections and side tests with their tolerances,
 * containment, winding, outline cleanup, insets, convex splitting, arcs and circles. The shared
 * square is listed (0,0), (0,2), (2,2), (2,0).
 */
using System.Collections.Generic;
using MinoLix;
using UnityEngine;
using Xunit;

namespace Security.Tests
{
    public class CGMathTests
    {
        private static readonly List<Vector2> s_Square = new List<Vector2>
        {
            new Vector2(0, 0), new Vector2(0, 2), new Vector2(2, 2), new Vector2(2, 0)
        };

        [Fact]
        public void SegmentsCrossOnBothOnlyOrOnTheirLines()
        {
            Vector2 v = Vector2.zero;
            // Codes as these asserts use them: 0 for segments that cross, 1 for lines meeting
            // outside the segments, -1 for parallel lines; the square's diagonals here meet at
            // (1,1).
            Assert.Equal(0, CGMath.SegmentsIntersection(new Vector2(0, 0), new Vector2(2, 2), new Vector2(0, 2), new Vector2(2, 0), ref v));
            Assert.True(CGMath.IsSameVector(v, new Vector2(1, 1)));
            // Lines meet at x = 3, past the first segment's end by 1: outside, unless the tolerance reaches it.
            Assert.Equal(1, CGMath.SegmentsIntersection(new Vector2(0, 0), new Vector2(2, 0), new Vector2(3, -1), new Vector2(3, 1), ref v));
            Assert.Equal(0, CGMath.SegmentsIntersection(new Vector2(0, 0), new Vector2(2, 0), new Vector2(3, -1), new Vector2(3, 1), ref v, 1.0f));
            Assert.Equal(-1, CGMath.SegmentsIntersection(new Vector2(0, 0), new Vector2(2, 0), new Vector2(0, 1), new Vector2(2, 1), ref v));
            // The overload with out parameters gives -1 for the same pair the ref overload reports
            // as 1.
            Assert.Equal(-1, CGMath.SegmentsIntersection(new Vector2(0, 0), new Vector2(2, 0), new Vector2(3, -1), new Vector2(3, 1), out v, out float _));
        }

        [Fact]
        public void LinesAndOverlaps()
        {
            Vector2 v = Vector2.zero;
            // Each line is a point and a direction: y = 1 and x = 5 meet at (5,1).
            Assert.Equal(0, CGMath.LineLineIntersection(new Vector2(0, 1), Vector2.right, new Vector2(5, 0), Vector2.up, ref v));
            Assert.True(CGMath.IsSameVector(v, new Vector2(5, 1)));
            // The second direction, (3, 0.0001), is so close to the first that with a 0.001
            // tolerance the lines count as parallel.
            Assert.Equal(-1, CGMath.LineLineIntersection(Vector2.zero, Vector2.right, Vector2.up, new Vector2(3, 0.0001f), ref v, 0.001f));
            // The segments share x from 3 to 4 and lie 0.5 apart, which comes back in fDist; the
            // next pair only touch at (4,0) and so do not overlap.
            Assert.True(CGMath.SegmentOverlapTest(new Vector2(0, 0), new Vector2(4, 0), new Vector2(3, 0.5f), new Vector2(6, 0.5f), out float fDist));
            Assert.Equal(0.5f, fDist, 4);
            Assert.False(CGMath.SegmentOverlapTest(new Vector2(0, 0), new Vector2(4, 0), new Vector2(4, 0), new Vector2(6, 0), out fDist));
        }

        [Fact]
        public void ProjectionsAndSides()
        {
            Vector2 vStart = new Vector2(1, 1), vDir = new Vector2(2, 0);
            // On the line through (1,1) along x, (3,5) drops straight down to (3,1), 4 away.
            Assert.Equal(new Vector2(3, 1), vStart.ProjectPointToLine(vDir, new Vector2(3, 5)));
            Assert.Equal(4f, CGMath.PointDistToLine(vStart, vDir, new Vector2(3, 5)), 5);
            // 1 for the left of the direction, here above y = 1, -1 for the right, and 0 within
            // the default tolerance of the line.
            Assert.Equal(1, CGMath.PointLineTest(vStart, vDir, new Vector2(0, 2)));
            Assert.Equal(-1, CGMath.PointLineTest(vStart, vDir, new Vector2(0, 0)));
            Assert.Equal(0, CGMath.PointLineTest(vStart, vDir, new Vector2(9, 1.00005f)));
            Vector2 p = Vector2.zero;
            // Each point projects onto (0,0)-(2,0) at x = 1 (inside, 1), 0.0005 past the end
            // (within 0.001, 0), or 0.01 past it (outside, -1).
            Assert.Equal(1, CGMath.ProjectPointSegmentTest(Vector2.zero, new Vector2(2, 0), new Vector2(1, 3), ref p, 0.001f));
            Assert.Equal(0, CGMath.ProjectPointSegmentTest(Vector2.zero, new Vector2(2, 0), new Vector2(2.0005f, 3), ref p, 0.001f));
            Assert.Equal(-1, CGMath.ProjectPointSegmentTest(Vector2.zero, new Vector2(2, 0), new Vector2(2.01f, 3), ref p, 0.001f));
            // 0.0009 off the segment counts as on it and 0.0011 does not, so the default tolerance
            // lies between them.
            Assert.True(CGMath.IsPointOnSegment(Vector2.zero, new Vector2(2, 0), new Vector2(1, 0.0009f)));
            Assert.False(CGMath.IsPointOnSegment(Vector2.zero, new Vector2(2, 0), new Vector2(1, 0.0011f)));
        }

        [Fact]
        public void PointInPolygonAndWinding()
        {
            Assert.True(CGMath.IsPointInPolygonByScanline(new Vector2(1, 1), s_Square));
            Assert.False(CGMath.IsPointInPolygonByScanline(new Vector2(3, 1), s_Square));
            // On the outline: counted in within the tolerance only.
            Assert.True(CGMath.IsPointInPolygon(new Vector2(2.0005f, 1), s_Square, 0.001f));
            Assert.False(CGMath.IsPointInPolygon(new Vector2(2.002f, 1), s_Square, 0.001f));
            Assert.True(CGMath.IsPointInPolygonByScanlineAndCheckSide(new Vector2(2, 1), s_Square));
            // The callers read its true as counter-clockwise (positive signed area).
            Assert.False(s_Square.IsPolygonInClockOrder());
            List<Vector2> ccw = new List<Vector2>(s_Square);
            ccw.Reverse();
            Assert.True(ccw.IsPolygonInClockOrder());
            Assert.Equal(4f, CGMath.PolyArea(ccw), 5);
        }

        [Fact]
        public void OutlinesAreCleanedOffsetAndSplit()
        {
            List<Vector2> ring = new List<Vector2>
            {
                new Vector2(0, 0), new Vector2(0, 1), new Vector2(0, 1.0001f), new Vector2(0, 2),
                new Vector2(2, 2), new Vector2(2, 0), new Vector2(1, 0)
            };
            // (0,1) and (0,1.0001) lie on the left edge and (1,0) on the bottom one; merging them
            // leaves the four corners.
            Assert.Equal(4, CGMath.MergeCollinearPoints(ring, 0.001f).Count);
            // Moving each side 0.5 inward leaves a 1 x 1 square, area 1, inside the original.
            List<Vector2> inset = CGMath.PolygonExtension(s_Square, -0.5f, 0.0001f);
            Assert.Equal(1f, CGMath.PolyArea(inset), 4);
            Assert.True(CGMath.IsPolygonInPolygonByScanline(inset, s_Square));
            // An L has one reflex corner and splits into two convex pieces of its whole area.
            List<Vector2> ell = new List<Vector2>
            {
                new Vector2(0, 0), new Vector2(0, 2), new Vector2(1, 2), new Vector2(1, 1), new Vector2(2, 1), new Vector2(2, 0)
            };
            Assert.False(CGMath.IsConvexPoly(ell, out int nConcave));
            // 3 is the index of (1,1), the reflex corner.
            Assert.Equal(3, nConcave);
            List<List<Vector2>> pieces = null;
            CGMath.Polygon2Convex(ell, ref pieces);
            Assert.Equal(2, pieces.Count);
            Assert.Equal(3f, CGMath.PolyArea(pieces[0]) + CGMath.PolyArea(pieces[1]), 4);
        }

        [Fact]
        public void ArcsFollowTheirControlPoint()
        {
            // All three points lie 1 from the origin, so the circle through them is centred there.
            Vector2 vCenter = CGMath.CalculateTriangleOutCircleCenter(new Vector2(-1, 0), new Vector2(1, 0), new Vector2(0, -1));
            Assert.True(CGMath.IsSameVector(vCenter, Vector2.zero));
            // 4 steps from (-1,0) to (1,0) through (0,-1) give 5 points 45 degrees apart, the
            // middle one being the control point.
            CGMath.CirclePartPoints(new Vector2(-1, 0), new Vector2(1, 0), new Vector2(0, -1), 4u, out List<Vector2> arc, out vCenter);
            Assert.Equal(5, arc.Count);
            Assert.True(CGMath.IsSameVector(arc[2], new Vector2(0, -1), 0.001f));
            // Unit circles 1 apart meet at two points; 3 apart they do not meet.
            Assert.True(CGMath.CircleCircleIntersection(Vector2.zero, 1, new Vector2(1, 0), 1, out List<Vector2> hits));
            Assert.Equal(2, hits.Count);
            Assert.False(CGMath.CircleCircleIntersection(Vector2.zero, 1, new Vector2(3, 0), 1, out hits));
        }
    }
}
