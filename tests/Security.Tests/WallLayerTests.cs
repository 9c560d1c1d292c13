/*
 * Builds walls in CppOperationLayer from line segments and checks the closed rings it finds. Four
 * lines around a 4-by-3 rectangle close one ring of area 12 with four vertices. A fifth line
 * crossing it at x = 2 splits it into two rings of area 6. Deleting one side leaves three
 * segments, no ring and an invalid layer. A copy made with the copy constructor keeps the ring and
 * segment IDs of the layer it copies.
 */
using System.Linq;
using MinoLix.CPPOPERATIONLAYER;
using UnityEngine;
using Xunit;

namespace Security.Tests
{
    public class WallLayerTests
    {
        static CppOperationLayer Room()
        {
            var layer = new CppOperationLayer(0.001f);
            Vector2[] c = { new Vector2(0, 0), new Vector2(4, 0), new Vector2(4, 3), new Vector2(0, 3) };
            for (int i = 0; i < 4; i++)
                Assert.True(layer.AddLine(c[i], c[(i + 1) % 4]));
            return layer;
        }

        /// <summary>
        /// Shoelace area of the ring's first outer contour. For the room, the cross terms are 0 +
        /// 12 + 12 + 0 = 24, and half of that gives 12.
        /// </summary>
        static float Area(CppRing ring)
        {
            Vector2[] p = ring.GetPolygon().GetContourNotHole(0);
            float a = 0;
            for (int i = 0; i < p.Length; i++)
                a += p[i].x * p[(i + 1) % p.Length].y - p[(i + 1) % p.Length].x * p[i].y;
            return Mathf.Abs(a / 2);
        }

        [Fact]
        public void FourLinesMakeTheRoomAndAFifthSplitsIt()
        {
            var layer = Room();
            var rings = layer.GetRings();
            Assert.Single(rings);
            Assert.Equal(12f, Area(rings[0]), 3);
            Assert.Equal(4, rings[0].GetVertexIDArray().Length);

            // The new line runs from y = -1 to y = 4, past both walls, and still splits the room.
            Assert.True(layer.AddLine(new Vector2(2, -1), new Vector2(2, 4)));
            var areas = layer.GetRings().Select(Area).OrderBy(a => a).ToArray();
            // Areas are rounded to three decimals before comparing.
            Assert.Equal(new[] { 6f, 6f }, areas.Select(a => Mathf.Round(a * 1000) / 1000).ToArray());
        }

        [Fact]
        public void DeletedSegmentOpensTheRing()
        {
            var layer = Room();
            layer.DeleteSegment(layer.GetSegment(new Vector2(4, 0), new Vector2(4, 3), 0.001f));
            Assert.Empty(layer.GetRings());
            Assert.False(layer.IsValid());
            Assert.Equal(3, layer.GetSegments().Length);
        }

        [Fact]
        public void CopiedLayerKeepsItsIds()
        {
            var layer = Room();
            var copy = new CppOperationLayer(layer);
            Assert.Equal(layer.GetRings().Select(r => r.GetID()), copy.GetRings().Select(r => r.GetID()));
            // IDs are sorted, so only the sets of IDs must match, not their order.
            Assert.Equal(layer.GetSegments().Select(s => s.GetID()).OrderBy(i => i), copy.GetSegments().Select(s => s.GetID()).OrderBy(i => i));
            Assert.Equal(layer.GetRings()[0].GetSegmentIDs().OrderBy(i => i), copy.GetRings()[0].GetSegmentIDs().OrderBy(i => i));
        }
    }
}
