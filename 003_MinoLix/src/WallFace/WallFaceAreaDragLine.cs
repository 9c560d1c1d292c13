/*
 * Builds a thin rectangle around a segment so it can be drawn as a line of a given width. Init
 * computes the four corners from the segment normal, orders them with the clockwise test and
 * stores them as a polygon. GetDrawData triangulates that polygon lazily and caches the result
 * until the next Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MinoLix.Core;
using MinoLix.DataMgr;
using MinoLix.GPCWrapper;
using MinoLix.OM;
using UnityEngine;

namespace MinoLix.WallFace
{
    public class WallFaceAreaDragLine
    {
        protected Tristrip m_Tristrip;
        protected Segment m_Segment;
        protected float m_fLineWidth = 0.03f;
        protected Polygon m_Polygon;

        public WallFaceAreaDragLine(float fWidth)
        {
            m_fLineWidth = fWidth;
        }
        /// <summary>
        /// Resets the cached strip and polygon so a new segment never draws the old shape.
        /// GetLineExtention always returns four points, so a polygon is always built here.
        /// </summary>
        public void Init(Segment segment)
        {
            m_Tristrip = null;
            m_Polygon = null;
            m_Segment = segment;
            List<Vector2> pts = GetLineExtention();
            if (pts.Count>0)
            {
                if (!CGMath.IsPolygonInClockOrder(pts))
                {
                    pts.Reverse();
                }

                m_Polygon = new Polygon();
                m_Polygon.AddContour(new VertexList(pts.ToArray()));
            }

        }

        protected List<Vector2> GetLineExtention()
        {
            List<Vector2> res = new List<Vector2>();

            Vector2 s = m_Segment.GetStart().GetVector();
            Vector2 e = m_Segment.GetEnd().GetVector();
            // Half the width goes to each side, e.g. a width of 0.03 places the corners 0.015
            // either side of the segment.
            Vector2 normal = m_Segment.GetNormal() * m_fLineWidth * 0.5f;

            res.Add(s - normal);
            res.Add(s + normal);
            res.Add(e + normal);
            res.Add(e - normal);

            return res;
        }

        public Tristrip GetDrawData()
        {
            if (m_Tristrip == null)
            {
               m_Tristrip = m_Polygon != null ? m_Polygon.ToTristrip() : new Tristrip();
            }
            return m_Tristrip;
        }

        /// <summary>
        /// Requires Init to have run, since m_Polygon is null before that.
        /// </summary>
        public List<Vector2> GetPoints()
        {
            return m_Polygon.GetContour(0).ToList();
        }

        public Segment GetSegment()
        {
            return m_Segment;
        }
        
    }
}
