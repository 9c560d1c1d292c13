/*
 * Holds one triangle as three vertex positions and three integer indices. The empty constructor
 * leaves them as zero vectors and zero indices.
 */
using UnityEngine;

namespace MinoLix.Game
{
    public class TriMesh
    {
        private Vector3[] vertices = null;
        private int[] indices = null;

        /// <summary>
        /// Both properties hand out the arrays themselves, so writes through them change this
        /// triangle.
        /// </summary>
        public Vector3[] Vertices { get { return this.vertices; } }
        public int[] Indices { get { return this.indices; } }

        public TriMesh()
        {
            vertices = new Vector3[3];
            indices = new int[3];
        }

        public TriMesh(Vector3 vec1, Vector3 vec2, Vector3 vec3, int idx1, int idx2, int idx3)
        {
            vertices = new Vector3[3];
            vertices[0] = vec1;
            vertices[1] = vec2;
            vertices[2] = vec3;

            indices = new int[3];
            indices[0] = idx1;
            indices[1] = idx2;
            indices[2] = idx3;
        }
    }
}
