/*
 * Holds contours in two parallel arrays, one of vertex lists and one of hole flags, which
 * AddContour grows together so index i names the same contour in both. Geometric queries all go
 * through NetTopologySuite. ToRing closes a contour into a coordinate ring, ContourPolygon wraps
 * that ring as a single polygon, and ToGeometry merges the outer contours and subtracts the holes
 * to give the covered area. FromGeometry goes the other way for clip and triangulation results,
 * opening rings back into contours. Contours under three points never become rings, so the
 * geometric methods skip them instead of failing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using NetTopologySuite.Algorithm;
using NetTopologySuite.Triangulate.Polygon;
using Nts = NetTopologySuite.Geometries;

namespace MinoLix.GPCWrapper
{
    /// <summary>
    /// A set of contours, each an outer boundary or a hole, as the clipper takes and gives them.
    /// The geometry work is done by NetTopologySuite.
    /// </summary>
    public class Polygon
    {
        /// <summary>
        /// A single shared factory with default settings builds every point, polygon and collection
        /// here.
        /// </summary>
        private static readonly Nts.GeometryFactory s_Factory = new Nts.GeometryFactory();

        /// <summary>
        /// Both arrays start empty rather than null, so counts and loops work on a new polygon.
        /// </summary>
        private VertexList[] m_Contour = new VertexList[0];
        private bool[] m_ContourIsHole = new bool[0];

        public int NofContours
        {
            get { return m_Contour.Length; }
        }

        /// <summary>
        /// Returns the live array, so edits made through it show up in this polygon.
        /// </summary>
        public VertexList[] Contour
        {
            get { return m_Contour; }
        }

        public bool[] ContourIsHole
        {
            get { return m_ContourIsHole; }
        }

        public int NofNoHoleContour
        {
            // Each read filters the hole flags into a new array and counts it.
            get { return Array.FindAll(m_ContourIsHole, hole => !hole).Length; }
        }

        public int NofHoleContour
        {
            get { return Array.FindAll(m_ContourIsHole, hole => hole).Length; }
        }

        public Polygon Copy()
        {
            Polygon copy = new Polygon();
            for (int i = 0; i < m_Contour.Length; i++)
            {
                // Vertices are copied through ToPoints, so the copy holds new Vertex objects whose
                // coordinates have passed through float precision.
                copy.AddContour(new VertexList(m_Contour[i].ToPoints()), m_ContourIsHole[i]);
            }
            return copy;
        }

        public Polygon Clip(GpcOperation operation, Polygon clip)
        {
            // Geometry is rebuilt from both contour sets on every call, and neither operand is
            // changed.
            return GpcWrapper.Clip(operation, this, clip);
        }

        /// <summary>
        /// Scales in place about the origin, so (2,3) scaled by (0.5,2) becomes (1,6).
        /// </summary>
        public void Scale(Vector2 vScale)
        {
            foreach (VertexList contour in m_Contour)
            {
                foreach (Vertex v in contour.arrVertex)
                {
                    v.X *= vScale.x;
                    v.Y *= vScale.y;
                }
            }
        }

        /// <summary>
        /// The arrays grow by one per call, which keeps insertion order and keeps each hole flag
        /// aligned with its contour.
        /// </summary>
        public void AddContour(VertexList contour, bool hole = false)
        {
            int n = m_Contour.Length;
            Array.Resize(ref m_Contour, n + 1);
            Array.Resize(ref m_ContourIsHole, n + 1);
            m_Contour[n] = contour;
            m_ContourIsHole[n] = hole;
        }

        public Vector2[] GetContour(int index)
        {
            // The index counts all contours, holes included.
            return m_Contour[index].ToPoints();
        }

        /// <summary>
        /// The index counts outer contours only; past the last one this gives an empty array.
        /// </summary>
        public Vector2[] GetContourNotHole(int index)
        {
            for (int i = 0; i < m_Contour.Length; i++)
            {
                // index is decremented only on outer contours. For [outer, hole, outer] with index
                // 1, the first outer brings it to 0 and the third contour is returned.
                if (!m_ContourIsHole[i] && index-- == 0)
                {
                    return m_Contour[i].ToPoints();
                }
            }
            return new Vector2[0];
        }

        /// <summary>
        /// The index counts holes only.
        /// </summary>
        public Vector2[] GetContourHole(int index)
        {
            for (int i = 0; i < m_Contour.Length; i++)
            {
                // Same counting as GetContourNotHole, but over holes only; past the last hole it
                // gives an empty array.
                if (m_ContourIsHole[i] && index-- == 0)
                {
                    return m_Contour[i].ToPoints();
                }
            }
            return new Vector2[0];
        }

        /// <summary>
        /// Valid when there is an outer contour and every contour has at least three points.
        /// </summary>
        public bool IsValid()
        {
            bool hasOuter = false;
            for (int i = 0; i < m_Contour.Length; i++)
            {
                // A null contour or one under three points fails the whole polygon. An empty
                // polygon also fails, because hasOuter stays false.
                if (m_Contour[i] == null || m_Contour[i].NofVertices < 3)
                {
                    return false;
                }
                hasOuter |= !m_ContourIsHole[i];
            }
            return hasOuter;
        }

        /// <summary>
        /// Turns outer contours counter-clockwise and holes clockwise.
        /// </summary>
        public void Ordering()
        {
            for (int i = 0; i < m_Contour.Length; i++)
            {
                Nts.Coordinate[] ring = ToRing(m_Contour[i]);
                // Reverses when orientation equals the hole flag, so a clockwise outer (false ==
                // false) or a counter-clockwise hole (true == true) is flipped; contours ToRing
                // rejects are left alone.
                if (ring != null && Orientation.IsCCW(ring) == m_ContourIsHole[i])
                {
                    m_Contour[i].arrVertex.Reverse();
                }
            }
        }

        /// <summary>
        /// True when the point lies in an outer contour or within fTolerance of it, and, unless
        /// bIgnoreHole, not inside a hole by more than fTolerance.
        /// </summary>
        public bool PointTest(Vector2 point, float fTolerance = 0.001f, bool bIgnoreHole = false)
        {
            Nts.Point pt = s_Factory.CreatePoint(new Nts.Coordinate(point.x, point.y));
            bool inside = false;
            // First pass looks for any outer contour within fTolerance of the point. Distance is
            // zero for inside points, so points on or just outside an edge also count.
            for (int i = 0; i < m_Contour.Length && !inside; i++)
            {
                Nts.Polygon poly = ContourPolygon(i);
                inside = !m_ContourIsHole[i] && poly != null && poly.Distance(pt) <= fTolerance;
            }
            // Runs only if the first pass succeeded, and stops at the first hole holding the point
            // more than fTolerance from its ring; points on or near a hole's edge stay inside.
            for (int i = 0; i < m_Contour.Length && inside && !bIgnoreHole; i++)
            {
                Nts.Polygon poly = ContourPolygon(i);
                inside = !(m_ContourIsHole[i] && poly != null && poly.Contains(pt) && poly.ExteriorRing.Distance(pt) > fTolerance);
            }
            return inside;
        }

        /// <summary>
        /// Triangles covering the polygon (holes left out), one three-point strip each.
        /// </summary>
        public Tristrip ToTristrip()
        {
            // Triangulates the merged, hole-subtracted area that ToGeometry builds.
            Nts.Geometry triangles = PolygonTriangulator.Triangulate(ToGeometry());
            List<VertexList> strips = new List<VertexList>();
            for (int i = 0; i < triangles.NumGeometries; i++)
            {
                Nts.Coordinate[] c = triangles.GetGeometryN(i).Coordinates;
                if (c.Length >= 3)
                {
                    VertexList strip = new VertexList();
                    // A triangle ring has four coordinates, the last repeating the first, so only
                    // the first three are kept.
                    for (int k = 0; k < 3; k++)
                    {
                        strip.arrVertex.Add(new Vertex(c[k].X, c[k].Y));
                    }
                    strips.Add(strip);
                }
            }
            return new Tristrip(strips.ToArray());
        }

        /// <summary>
        /// The area the outer contours cover less the holes; overlapping contours are merged and
        /// self-crossing ones repaired.
        /// </summary>
        internal Nts.Geometry ToGeometry()
        {
            List<Nts.Geometry> shells = new List<Nts.Geometry>();
            List<Nts.Geometry> holes = new List<Nts.Geometry>();
            for (int i = 0; i < m_Contour.Length; i++)
            {
                Nts.Polygon poly = ContourPolygon(i);
                if (poly != null)
                {
                    (m_ContourIsHole[i] ? holes : shells).Add(poly.IsValid ? (Nts.Geometry)poly : poly.Buffer(0));
                }
            }
            // The union merges overlapping outer contours, so two overlapping squares become one
            // shell.
            Nts.Geometry result = s_Factory.BuildGeometry(shells).Union();
            if (holes.Count > 0)
            {
                // Holes are merged too and taken out of all shells at once, so a hole partly
                // outside every shell only trims what it overlaps.
                result = result.Difference(s_Factory.BuildGeometry(holes).Union());
            }
            return result;
        }

        internal static Polygon FromGeometry(Nts.Geometry geometry)
        {
            Polygon ret = new Polygon();
            for (int i = 0; i < geometry.NumGeometries; i++)
            {
                // Non-polygon parts left by a clip, such as lines or points, are dropped, and so
                // are empty polygons.
                Nts.Polygon poly = geometry.GetGeometryN(i) as Nts.Polygon;
                if (poly == null || poly.IsEmpty)
                {
                    continue;
                }
                // The exterior goes first and its interior rings follow as holes, so each hole
                // comes right after its shell.
                ret.AddContour(FromRing(poly.ExteriorRing), false);
                foreach (Nts.LineString hole in poly.InteriorRings)
                {
                    ret.AddContour(FromRing(hole), true);
                }
            }
            return ret;
        }

        private static VertexList FromRing(Nts.LineString ring)
        {
            VertexList list = new VertexList();
            Nts.Coordinate[] c = ring.Coordinates;
            // The ring repeats its first point at the end; a contour doesn't.
            for (int i = 0; i < c.Length - 1; i++)
            {
                list.arrVertex.Add(new Vertex(c[i].X, c[i].Y));
            }
            return list;
        }

        private Nts.Polygon ContourPolygon(int index)
        {
            Nts.Coordinate[] ring = ToRing(m_Contour[index]);
            // Built from one ring only, so this polygon has no holes of its own.
            return (ring == null) ? null : s_Factory.CreatePolygon(ring);
        }

        private static Nts.Coordinate[] ToRing(VertexList contour)
        {
            if (contour == null || contour.NofVertices < 3)
            {
                return null;
            }
            List<Nts.Coordinate> ring = new List<Nts.Coordinate>();
            foreach (Vertex v in contour.arrVertex)
            {
                ring.Add(new Nts.Coordinate(v.X, v.Y));
            }
            // Closes the ring only when it is open; a contour that already repeats its first point
            // keeps just that one copy.
            if (!ring[0].Equals2D(ring[ring.Count - 1]))
            {
                ring.Add(ring[0].Copy());
            }
            // Three distinct points give four coordinates and pass. Three points whose first and
            // last coincide stay at three and are rejected.
            return ring.Count >= 4 ? ring.ToArray() : null;
        }
    }
}
