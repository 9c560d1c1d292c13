/*
 * Runs boolean operations between two contour sets by turning each into a NetTopologySuite
 * geometry, applying the operation and turning the result back into contours. It also copies a
 * polygon laid out in the GPC native structs into managed contours. Clip treats a null operand as
 * an empty polygon. The structs mirror the native layout field for field, so their field order and
 * sequential layout must not change.
 */
using System;
using System.Runtime.InteropServices;
using Nts = NetTopologySuite.Geometries;

namespace MinoLix.GPCWrapper
{
    /// <summary>
    /// Polygon clipping (difference, intersection, xor, union) through NetTopologySuite, and the
    /// GPC memory layout that native code fills.
    /// </summary>
    public static class GpcWrapper
    {
        /// <summary>
        /// Two doubles in sequence, so a vertex array is a packed x,y,x,y run that the reader walks
        /// with a stride of Marshal.SizeOf, 16 bytes here.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct gpc_vertex
        {
            public double x;
            public double y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct gpc_vertex_list
        {
            /// <summary>
            /// Counts the gpc_vertex entries that vertex points at.
            /// </summary>
            public int num_vertices;
            public IntPtr vertex;
        }

        /// <summary>
        /// hole points at num_contours ints (non-zero: a hole), contour at num_contours
        /// gpc_vertex_list.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct gpc_polygon
        {
            public int num_contours;
            public IntPtr hole;
            public IntPtr contour;
        }

        public static Polygon Clip(GpcOperation operation, Polygon subject, Polygon clip)
        {
            // A null operand becomes an empty polygon, so intersecting with null gives an empty
            // result and a difference with a null clip returns the subject's own area.
            Nts.Geometry a = (subject != null) ? subject.ToGeometry() : Nts.Polygon.Empty;
            Nts.Geometry b = (clip != null) ? clip.ToGeometry() : Nts.Polygon.Empty;
            Nts.Geometry result;
            switch (operation)
            {
                case GpcOperation.Intersection:
                    result = a.Intersection(b);
                    break;
                case GpcOperation.XOR:
                    result = a.SymmetricDifference(b);
                    break;
                case GpcOperation.Union:
                    result = a.Union(b);
                    break;
                // Any operation value other than Intersection, XOR and Union, Difference included,
                // subtracts clip from subject.
                default:
                    result = a.Difference(b);
                    break;
            }
            // The result may be a polygon, a multipolygon or a collection, and FromGeometry keeps
            // only its polygon parts.
            return Polygon.FromGeometry(result);
        }

        /// <summary>
        /// Copies the contours out; the memory stays the filler's.
        /// </summary>
        public static Polygon gpc_polygon_ToPolygon(gpc_polygon polygon)
        {
            Polygon ret = new Polygon();
            // Element i of each native array sits at base + i * size, using the marshalled struct
            // sizes.
            int listSize = Marshal.SizeOf(typeof(gpc_vertex_list));
            int vertexSize = Marshal.SizeOf(typeof(gpc_vertex));
            for (int i = 0; i < polygon.num_contours; i++)
            {
                gpc_vertex_list list = Marshal.PtrToStructure<gpc_vertex_list>(polygon.contour + i * listSize);
                VertexList contour = new VertexList();
                for (int k = 0; k < list.num_vertices; k++)
                {
                    gpc_vertex v = Marshal.PtrToStructure<gpc_vertex>(list.vertex + k * vertexSize);
                    contour.arrVertex.Add(new Vertex(v.x, v.y));
                }
                // A null hole array makes every contour an outer one; otherwise entry i, read as a
                // 4-byte int, decides.
                bool hole = polygon.hole != IntPtr.Zero && Marshal.ReadInt32(polygon.hole, i * sizeof(int)) != 0;
                ret.AddContour(contour, hole);
            }
            return ret;
        }
    }
}
