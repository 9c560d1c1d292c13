using System;
using System.Runtime.InteropServices;
using UnityEngine;
using PritaDex.Utility;

namespace PritaDex.Exporter
{
    /// <summary>
    /// One mesh in unmanaged memory, in the renderer's frame: positions turned by RENDER_MATRIX
    /// and scaled by SIZE_SCALER, triangles with the winding reversed (as CppMesh.InitFromMesh
    /// does). Clear frees both buffers.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MESHINFO
    {
        public int VertexCount;
        public IntPtr Vertices;
        public int IndexCount;
        public IntPtr Indices;

        /// <summary>
        /// Leaves info empty when obj has no mesh.
        /// </summary>
        public static void InitFromMesh(GameObject obj, ref MESHINFO info)
        {
            info = new MESHINFO();
            MeshFilter filter = (obj != null) ? obj.GetComponent<MeshFilter>() : null;
            if (filter == null || filter.sharedMesh == null)
            {
                return;
            }

            Mesh mesh = filter.sharedMesh;
            Vector3[] vertices = mesh.vertices;
            FVector[] points = new FVector[vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
            {
                points[i] = new FVector(DataUtilsWrapper.RENDER_MATRIX.MultiplyPoint(vertices[i]) * DataUtilsWrapper.SIZE_SCALER);
            }
            int[] triangles = mesh.triangles;
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                int temp = triangles[i];
                triangles[i] = triangles[i + 1];
                triangles[i + 1] = temp;
            }

            StaticFuncs.InitIntPtrFromStructArray(ref info.Vertices, points);
            StaticFuncs.InitIntPtrFromIntArray(ref info.Indices, triangles);
            info.VertexCount = (info.Vertices == IntPtr.Zero) ? 0 : points.Length;
            info.IndexCount = (info.Indices == IntPtr.Zero) ? 0 : triangles.Length;
        }

        public void Clear()
        {
            StaticFuncs.FreeIntPtr(ref Vertices);
            StaticFuncs.FreeIntPtr(ref Indices);
            VertexCount = 0;
            IndexCount = 0;
        }
    }
}
