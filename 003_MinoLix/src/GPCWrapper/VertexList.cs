/*
 * Wraps a list of Vertex objects as one open contour or strip. The first point is not repeated at
 * the end, and conversion to Vector2 narrows to float.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.GPCWrapper
{
    /// <summary>
    /// One contour (or one triangle strip) as an open list of points.
    /// </summary>
    public class VertexList
    {
        private List<Vertex> m_arrVertex = new List<Vertex>();

        public VertexList()
        {
        }

        public VertexList(IEnumerable<Vector2> points)
        {
            foreach (Vector2 p in points)
            {
                m_arrVertex.Add(new Vertex(p));
            }
        }

        /// <summary>
        /// Returns the underlying list, so callers add, reverse or edit vertices in place.
        /// </summary>
        public List<Vertex> arrVertex
        {
            get { return m_arrVertex; }
        }

        public int NofVertices
        {
            get { return m_arrVertex.Count; }
        }

        public Vector2[] ToPoints()
        {
            Vector2[] points = new Vector2[m_arrVertex.Count];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = m_arrVertex[i].ToVector2();
            }
            return points;
        }
    }
}
