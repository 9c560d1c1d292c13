/*
 * Builds axis-aligned squares as polygons, clips them with the GPC wrapper, and compares the areas
 * of the results and of their triangle strips with values worked out by hand. Area is computed
 * three ways: the shoelace formula for one contour, a signed sum over a polygon's contours that
 * subtracts holes, and a sum over every three consecutive points of each strip.
 */
using MinoLix.GPCWrapper;
using UnityEngine;
using Xunit;

namespace Security.Tests
{
    public class GpcWrapperTests
    {
        static Polygon Square(float x, float y, float size)
        {
            var p = new Polygon();
            // The corners go counter-clockwise from (x, y), and the false flag adds the contour as
            // an outer boundary, not a hole.
            p.AddContour(new VertexList(new[] { new Vector2(x, y), new Vector2(x + size, y), new Vector2(x + size, y + size), new Vector2(x, y + size) }), false);
            return p;
        }

        /// <summary>
        /// Shoelace formula; the absolute value makes the result independent of winding. The square
        /// of side 2 at the origin gives |0+4+4+0|/2 = 4.
        /// </summary>
        static float Area(Vector2[] p)
        {
            float a = 0;
            for (int i = 0; i < p.Length; i++)
                a += p[i].x * p[(i + 1) % p.Length].y - p[(i + 1) % p.Length].x * p[i].y;
            return Mathf.Abs(a / 2);
        }

        static float Area(Polygon poly)
        {
            float a = 0;
            for (int i = 0; i < poly.NofContours; i++)
                a += (poly.ContourIsHole[i] ? -1 : 1) * Area(poly.GetContour(i));
            return a;
        }

        static float Area(Tristrip strips)
        {
            float a = 0;
            for (int i = 0; i < strips.NofStrips; i++)
            {
                Vector2[] s = strips.Strip[i].ToPoints();
                // Each point with the two after it forms one triangle of the strip, so a strip of
                // n points adds n - 2 triangles.
                for (int k = 0; k + 2 < s.Length; k++)
                    a += Area(new[] { s[k], s[k + 1], s[k + 2] });
            }
            return a;
        }

        [Fact]
        public void UnionAndDifferenceOfSquaresAndTheirTristrips()
        {
            // The squares overlap in the 1 by 1 square from (1,1) to (2,2), so the union is 4 + 4
            // - 1 = 7, a minus b is 4 - 1 = 3 and the intersection is 1; the strips must cover the
            // same areas.
            Polygon a = Square(0, 0, 2), b = Square(1, 1, 2);
            Polygon union = GpcWrapper.Clip(GpcOperation.UNION, a, b);
            Polygon diff = a.Clip(GpcOperation.GPC_DIFF, b);
            Assert.Equal(7f, Area(union), 3);
            Assert.Equal(3f, Area(diff), 3);
            Assert.Equal(1f, Area(GpcWrapper.Clip(GpcOperation.Intersection, a, b)), 3);
            Assert.Equal(7f, Area(union.ToTristrip()), 3);
            Assert.Equal(3f, Area(diff.ToTristrip()), 3);
        }

        [Fact]
        public void HoleIsCutOutOfClipTristripAndPointTest()
        {
            Polygon frame = Square(0, 0, 4);
            // The hole reuses the outline of the square from (1,1) to (3,3), added with the hole
            // flag set.
            frame.AddContour(new VertexList(Square(1, 1, 2).GetContour(0)), true);
            Assert.Equal(12f, Area(frame.ToTristrip()), 3);
            // Clipping to the lower-left 2 by 2 square keeps 4 minus the 1 by 1 corner of the hole
            // inside it, which is 3.
            Polygon cut = GpcWrapper.Clip(GpcOperation.Intersection, frame, Square(0, 0, 2));
            Assert.Equal(3f, Area(cut), 3);
            // (2, 2) is the centre of the hole, so the plain test reports it outside; (0.5, 2)
            // lies in the frame's solid ring.
            Assert.False(frame.PointTest(new Vector2(2, 2)));
            Assert.True(frame.PointTest(new Vector2(2, 2), 0.001f, true));
            Assert.True(frame.PointTest(new Vector2(0.5f, 2)));
        }
    }
}
