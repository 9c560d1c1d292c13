// Engine stand-in: UnityEngine.Mesh, holding its data; bounds, normals and tangents are really computed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals;
        private Vector4[] m_Tangents;
        private Vector2[] m_UV;
        private List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
        private Bounds m_Bounds;
        // The MeshFilter that made this mesh as its own copy (see MeshFilter.mesh).
        internal MeshFilter m_Owner;

        public Mesh()
        {
        }

        internal Vector3[] RawVertices => m_Vertices;

        public int vertexCount => m_Vertices.Length;
        public Bounds bounds => m_Bounds;

        public Vector3[] vertices
        {
            get
            {
                return (Vector3[])m_Vertices.Clone();
            }
            set
            {
                m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                int n = m_Vertices.Length;
                if (m_Normals != null && m_Normals.Length != n)
                {
                    Array.Resize(ref m_Normals, n);
                }
                if (m_Tangents != null && m_Tangents.Length != n)
                {
                    Array.Resize(ref m_Tangents, n);
                }
                if (m_UV != null && m_UV.Length != n)
                {
                    Array.Resize(ref m_UV, n);
                }
                RecalculateBounds();
            }
        }

        public void SetVertices(List<Vector3> inVertices)
        {
            vertices = inVertices.ToArray();
        }

        public Vector3[] normals
        {
            get { return m_Normals == null ? new Vector3[0] : (Vector3[])m_Normals.Clone(); }
            set { m_Normals = Channel(value, m_Normals, "normals"); }
        }

        public Vector4[] tangents
        {
            get { return m_Tangents == null ? new Vector4[0] : (Vector4[])m_Tangents.Clone(); }
            set { m_Tangents = Channel(value, m_Tangents, "tangents"); }
        }

        public Vector2[] uv
        {
            get { return m_UV == null ? new Vector2[0] : (Vector2[])m_UV.Clone(); }
            set { m_UV = Channel(value, m_UV, "uv"); }
        }

        private T[] Channel<T>(T[] value, T[] current, string what)
        {
            if (value == null || value.Length == 0)
            {
                return null;
            }
            if (value.Length != m_Vertices.Length)
            {
                Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                return current;
            }
            return (T[])value.Clone();
        }

        public int[] triangles
        {
            get
            {
                var all = new List<int>();
                foreach (int[] t in m_SubMeshes)
                {
                    all.AddRange(t);
                }
                return all.ToArray();
            }
            set
            {
                if (CheckTriangles(value))
                {
                    m_SubMeshes = new List<int[]> { (int[])value.Clone() };
                    RecalculateBounds();
                }
            }
        }

        private bool CheckTriangles(int[] t)
        {
            if (t == null)
            {
                throw new ArgumentNullException("value");
            }
            if (t.Length % 3 != 0)
            {
                Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
                return false;
            }
            foreach (int i in t)
            {
                if (i < 0 || i >= m_Vertices.Length)
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + t.Length + ", VertexCount: " + m_Vertices.Length);
                    return false;
                }
            }
            return true;
        }

        public int subMeshCount
        {
            get
            {
                return m_SubMeshes.Count;
            }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException("subMeshCount can't be negative");
                }
                // A new list: a shallow copy of this mesh may share the old one.
                var subs = new List<int[]>(m_SubMeshes);
                if (subs.Count > value)
                {
                    subs.RemoveRange(value, subs.Count - value);
                }
                while (subs.Count < value)
                {
                    subs.Add(new int[0]);
                }
                m_SubMeshes = subs;
            }
        }

        public int[] GetTriangles(int submesh)
        {
            if (submesh < 0 || submesh >= m_SubMeshes.Count)
            {
                Debug.LogError("Failed getting triangles. Submesh index is out of bounds.");
                return new int[0];
            }
            return (int[])m_SubMeshes[submesh].Clone();
        }

        internal void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                m_Bounds = default;
                return;
            }
            Vector3 lo = m_Vertices[0], hi = m_Vertices[0];
            foreach (Vector3 v in m_Vertices)
            {
                lo = Vector3.Min(lo, v);
                hi = Vector3.Max(hi, v);
            }
            m_Bounds.SetMinMax(lo, hi);
        }

        // Each vertex gets the area-weighted sum of the normals of the triangles that use it.
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            int[] t = triangles;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                Vector3 a = m_Vertices[t[i]];
                Vector3 f = Vector3.Cross(m_Vertices[t[i + 1]] - a, m_Vertices[t[i + 2]] - a);
                n[t[i]] += f;
                n[t[i + 1]] += f;
                n[t[i + 2]] += f;
            }
            for (int i = 0; i < n.Length; i++)
            {
                n[i].Normalize();
            }
            m_Normals = n;
        }

        public void RecalculateTangents()
        {
            int count = m_Vertices.Length;
            var tan = new Vector3[count];
            var bit = new Vector3[count];
            int[] t = triangles;
            for (int i = 0; m_UV != null && i + 2 < t.Length; i += 3)
            {
                int i0 = t[i], i1 = t[i + 1], i2 = t[i + 2];
                Vector3 e1 = m_Vertices[i1] - m_Vertices[i0], e2 = m_Vertices[i2] - m_Vertices[i0];
                Vector2 d1 = m_UV[i1] - m_UV[i0], d2 = m_UV[i2] - m_UV[i0];
                float det = d1.x * d2.y - d2.x * d1.y;
                if (Math.Abs(det) < 1E-12f)
                {
                    continue;
                }
                float r = 1f / det;
                Vector3 s = (e1 * d2.y - e2 * d1.y) * r, u = (e2 * d1.x - e1 * d2.x) * r;
                tan[i0] += s; tan[i1] += s; tan[i2] += s;
                bit[i0] += u; bit[i1] += u; bit[i2] += u;
            }
            var result = new Vector4[count];
            for (int i = 0; i < count; i++)
            {
                Vector3 n = m_Normals != null ? m_Normals[i] : Vector3.up;
                Vector3 tg = tan[i] - n * Vector3.Dot(n, tan[i]);
                if (tg.magnitude < 1E-06f)
                {
                    tg = Vector3.Cross(n, Math.Abs(n.x) > 0.9f ? Vector3.up : Vector3.right);
                }
                tg.Normalize();
                float w = Vector3.Dot(Vector3.Cross(n, tg), bit[i]) < 0f ? -1f : 1f;
                result[i] = new Vector4(tg.x, tg.y, tg.z, w);
            }
            m_Tangents = result;
        }

        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes)
        {
            var verts = new List<Vector3>();
            var norms = new List<Vector3>();
            var tans = new List<Vector4>();
            var uvs = new List<Vector2>();
            var subs = new List<List<int>>();
            bool hasN = false, hasT = false, hasUV = false;
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null)
                {
                    continue;
                }
                hasN |= m.m_Normals != null;
                hasT |= m.m_Tangents != null;
                hasUV |= m.m_UV != null;
                Matrix4x4 mt = ci.transform;
                Matrix4x4 nt = mt.inverse.transpose;
                int start = verts.Count;
                for (int i = 0; i < m.m_Vertices.Length; i++)
                {
                    verts.Add(mt.MultiplyPoint(m.m_Vertices[i]));
                    norms.Add(m.m_Normals != null ? nt.MultiplyVector(m.m_Normals[i]).normalized : Vector3.zero);
                    if (m.m_Tangents != null)
                    {
                        Vector4 t = m.m_Tangents[i];
                        Vector3 d = mt.MultiplyVector(t).normalized;
                        tans.Add(new Vector4(d.x, d.y, d.z, t.w));
                    }
                    else
                    {
                        tans.Add(new Vector4(0f, 0f, 0f, 0f));
                    }
                    uvs.Add(m.m_UV != null ? m.m_UV[i] : Vector2.zero);
                }
                if (!mergeSubMeshes || subs.Count == 0)
                {
                    subs.Add(new List<int>());
                }
                int sub = ci.subMeshIndex < m.m_SubMeshes.Count ? ci.subMeshIndex : 0;
                foreach (int idx in m.m_SubMeshes[sub])
                {
                    subs[subs.Count - 1].Add(idx + start);
                }
            }
            m_Vertices = verts.ToArray();
            m_Normals = hasN ? norms.ToArray() : null;
            m_Tangents = hasT ? tans.ToArray() : null;
            m_UV = hasUV ? uvs.ToArray() : null;
            m_SubMeshes = new List<int[]>();
            foreach (List<int> s in subs)
            {
                m_SubMeshes.Add(s.ToArray());
            }
            if (m_SubMeshes.Count == 0)
            {
                m_SubMeshes.Add(new int[0]);
            }
            RecalculateBounds();
        }

        internal Mesh Copy()
        {
            var m = (Mesh)MemberwiseClone();
            m.RenewId();
            m.m_Owner = null;
            m.m_SubMeshes = new List<int[]>(m_SubMeshes);
            m.name = name + " Instance";
            return m;
        }
    }

    public struct CombineInstance
    {
        private Mesh m_Mesh;
        private Matrix4x4 m_Transform;

        public Mesh mesh { get { return m_Mesh; } set { m_Mesh = value; } }
        public Matrix4x4 transform { get { return m_Transform; } set { m_Transform = value; } }
        internal int subMeshIndex => 0;
    }
}
