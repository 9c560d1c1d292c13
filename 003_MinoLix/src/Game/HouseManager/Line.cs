/*
 * Builds a thin quadrilateral around a segment for drawing. Init offsets each end of the segment
 * by the width-scaled vector from CGMath.VectorNormal, joins the four points into one polygon
 * contour and records the outline edges. GetDrawData then converts that polygon into a triangle
 * strip and caches it. Init must run first, since it clears the cached strip that GetDrawData
 * fills on its first call.
 */
#region

using System.Collections.Generic;
using System.Linq;
using MinoLix.GPCWrapper;
using MinoLix.OM;
using UnityEngine;

#endregion

namespace MinoLix.Game.HouseManager
{
    public class Line : LogicObject
    {
        /// <summary>
        ///     Zeichnungsdaten
        /// </summary>
        protected Color m_cLine;

        /// <summary>
        ///     线宽
        /// </summary>
        protected float m_fLineWidth = 0.03f;

        /// <summary>
        /// Outline edges of the quadrilateral; after Init it holds the two long sides joining one
        /// end's offset points to the other end's.
        /// </summary>
        protected List<Segment2D> m_drawLines = new List<Segment2D>();

        /// <summary>
        /// Cache for GetDrawData; Init sets it back to null so a re-initialised line is converted
        /// again.
        /// </summary>
        protected Tristrip m_Tristrip;

        /// <summary>
        ///     划线起点和终点
        /// </summary>
        protected Segment m_Segment;

        protected Polygon m_Polygon;

        public void Init(Segment segment, float fWidth)
        {
            // The width must be stored before ExtentPoint runs, because ExtentPoint scales its
            // offset by m_fLineWidth.
            m_fLineWidth = fWidth;
            m_Tristrip = null;
            m_drawLines.Clear();

            m_Segment = segment;

            List<Vector2> bothPoints = new List<Vector2>();

            //点坐标
            List<Vector2> points1 = new List<Vector2>();
            List<Vector2> points2 = new List<Vector2>();

            // points1 holds start plus and minus the offset; points2 does the same around the end
            // with the direction reversed, so the four points run around the quadrilateral.
            points1 = ExtentPoint(segment.GetStart(), segment.GetEnd());
            bothPoints.AddRange(points1);

            points2 = ExtentPoint(segment.GetEnd(), segment.GetStart());
            bothPoints.AddRange(points2);

            if (bothPoints.Count > 0)
            {
                m_Polygon = new Polygon();
                m_Polygon.AddContour(new VertexList(bothPoints.ToArray()), false);

                // The contour is forced to counter-clockwise order so later use of the polygon does not
                // depend on the segment's direction.
                if (!CGMath.IsPolygonInClockOrder(m_Polygon.Contour[0].ToPoints().ToList()))
                {
                    m_Polygon.Contour[0].arrVertex.Reverse();
                }

                int i = 0;
                // With two points per end, i is 1, so the loop's only pair (0,1) is skipped and no
                // end edge is added; a longer list would skip both edges touching its middle
                // point.
                i = points1.Count / 2;
                for (int id = 1; id < points1.Count; id++)
                {
                    int preId = id - 1;
                    if (id != i && preId != i)
                    {
                        Segment2D line = new Segment2D(points1[preId], points1[id]);
                        m_drawLines.Add(line);
                    }
                }

                i = points2.Count / 2;
                for (int id = 1; id < points2.Count; id++)
                {
                    int preId = id - 1;
                    if (id != i && preId != i)
                    {
                        Segment2D line = new Segment2D(points2[preId], points2[id]);
                        m_drawLines.Add(line);
                    }
                }

                if (points1.Count > 1 && points2.Count > 1)
                {
                    // Closes the long sides: points1[1] to points2[0] and points2[1] to
                    // points1[0].
                    m_drawLines.Add(new Segment2D(points1[points1.Count - 1], points2[0]));
                    m_drawLines.Add(new Segment2D(points2[points2.Count - 1], points1[0]));
                }
            }
            else
            {
                m_Polygon = null;
            }
        }

        /// <summary>
        ///     由起点和终点获得延长后的线两端点坐标
        /// </summary>
        /// <param name="source">起点</param>
        /// <param name="link">终点</param>
        /// <returns></returns>
        protected List<Vector2> ExtentPoint(OperationVertex source, OperationVertex link)
        {
            //延长量
            var normal = CGMath.VectorNormal(link - source) * m_fLineWidth;

            List<Vector2> points = new List<Vector2>();
            // The order, plus then minus, is what Init relies on when it pairs the two ends.
            points.Add(source.GetVector() + normal);
            points.Add(source.GetVector() - normal);

            return points;
        }

        /// <summary>
        ///     获得可以使用绘图语言绘制的数据
        /// </summary>
        /// <returns></returns>
        public Tristrip GetDrawData()
        {
            // Built on the first call and reused; a null polygon yields an empty strip rather than
            // null.
            if (m_Tristrip == null)
                m_Tristrip = m_Polygon != null ? m_Polygon.ToTristrip() : new Tristrip();
            return m_Tristrip;
        }

        public Segment GetSegment()
        {
            return m_Segment;
        }

        public Polygon GetPolygon()
        {
            return m_Polygon;
        }
    }
}
