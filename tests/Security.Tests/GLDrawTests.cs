/*
 * Queues 2D lines, a triangle, a dashed line and a UI circle through GLDraw, then inspects
 * GLDraw's private static queues by reflection. It checks how the items are grouped into runs and
 * that PostGLDraw and PostGLUIDraw each empty only their own queue.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using MinoLix;
using UnityEngine;
using Xunit;

namespace Security.Tests
{
    public class GLDrawTests
    {
        // The runs of queued 2D items (overlay or UI queue), by draw type.
        static IList Runs(string field)
        {
            // The lists are read by field name, so renaming either private field makes this throw.
            return (IList)typeof(GLDraw).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        [Fact]
        public void QueuesItemsInRunsAndFlushesThemWhenDrawn()
        {
            GLDraw.PreGLDraw();
            GLDraw.DrawLine2D(Vector2.zero, Vector2.one, Color.red);
            GLDraw.DrawLine2Ds(new[] { new ColorSegment2D(new Segment2D(Vector2.zero, Vector2.up), Color.blue) });
            GLDraw.DrawTriangle2D(Vector2.zero, Vector2.right, Vector2.up, Color.red);
            GLDraw.DrawLine2D(Vector2.one, Vector2.zero, Color.red);
            // A dash of 2 over a length of 10 is 2 dashes and the rest.
            GLDraw.DrawDashLine2D(Vector2.zero, new Vector2(10, 0), Color.red, 2f);
            // EnableUI returns the previous flag, which is passed back afterwards so later items
            // go to the overlay queue again; the 8-segment circle lands in the UI queue.
            bool ui = GLDraw.EnableUI(true);
            GLDraw.DrawCircle2D(Vector2.zero, 1f, Color.red, 8);
            GLDraw.EnableUI(ui);

            IList runs = Runs("s_Draw2DItems");
            // Consecutive items of one draw type share a run whatever their colour. The red line
            // and the blue segment form a run of 2, the triangle a run of 1, and the last line
            // plus the dashed line's 3 pieces a run of 4.
            Assert.Equal(new[] { 2, 1, 4 }, runs.Cast<IList>().Select(r => r.Count));
            Assert.Equal("DrawTriangle", ((IList)runs[1])[0].GetType().Name);
            Assert.Equal(8, ((IList)Runs("s_DrawUIItems")[0]).Count);

            // Drawing the overlay clears its runs but leaves the UI queue, which empties only
            // after PostGLUIDraw.
            GLDraw.PostGLDraw(false);
            Assert.Empty(runs);
            Assert.Single(Runs("s_DrawUIItems"));
            GLDraw.PreGLDraw();
            GLDraw.PostGLUIDraw();
            Assert.Empty(Runs("s_DrawUIItems"));
        }
    }
}
