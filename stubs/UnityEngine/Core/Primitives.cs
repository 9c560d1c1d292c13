// Engine stand-in: mesh data of the built-in primitives (CreatePrimitive).
namespace UnityEngine
{
    internal static class Primitives
    {
        // A sphere of radius 0.5 made of latitude rings.
        internal static Mesh Sphere()
        {
            // With 8 rings and 12 segments this sphere has 117 vertices and 192 triangles, far
            // fewer than Unity's built-in sphere, so vertex counts, normals and uvs differ from
            // the real primitive.
            const int rings = 8;
            const int segments = 12;
            var vertices = new Vector3[(rings + 1) * (segments + 1)];
            var uv = new Vector2[vertices.Length];
            for (int r = 0; r <= rings; ++r)
            {
                float lat = Mathf.PI * r / rings;
                for (int s = 0; s <= segments; ++s)
                {
                    float lon = 2f * Mathf.PI * s / segments;
                    int i = r * (segments + 1) + s;
                    vertices[i] = new Vector3(Mathf.Sin(lat) * Mathf.Cos(lon), Mathf.Cos(lat), Mathf.Sin(lat) * Mathf.Sin(lon)) * 0.5f;
                    uv[i] = new Vector2((float)s / segments, 1f - (float)r / rings);
                }
            }
            var triangles = new int[rings * segments * 6];
            int k = 0;
            for (int r = 0; r < rings; ++r)
            {
                for (int s = 0; s < segments; ++s)
                {
                    int a = r * (segments + 1) + s;
                    int b = a + segments + 1;
                    triangles[k++] = a;
                    triangles[k++] = a + 1;
                    triangles[k++] = b;
                    triangles[k++] = b;
                    triangles[k++] = a + 1;
                    triangles[k++] = b + 1;
                }
            }
            var mesh = new Mesh { name = "Sphere" };
            mesh.vertices = vertices;
            mesh.uv = uv;
            mesh.triangles = triangles;
            mesh.RecalculateNormals();
            return mesh;
        }

        // A box between two corners: four vertices a face, so that each face has its own normal and uvs.
        internal static Mesh Box(Vector3 min, Vector3 max)
        {
            Vector3[] axes = { Vector3.right, Vector3.up, Vector3.forward };
            var vertices = new Vector3[24];
            var uv = new Vector2[24];
            var triangles = new int[36];
            Vector3 c = (min + max) * 0.5f, half = (max - min) * 0.5f;
            for (int f = 0; f < 6; ++f)
            {
                Vector3 n = axes[f / 2] * (f % 2 == 0 ? 1f : -1f);
                Vector3 u = axes[(f / 2 + 1) % 3], v = Vector3.Cross(n, u);
                for (int k = 0; k < 4; ++k)
                {
                    float su = k == 1 || k == 2 ? 1f : -1f, sv = k >= 2 ? 1f : -1f;
                    Vector3 p = n + u * su + v * sv;
                    vertices[f * 4 + k] = c + new Vector3(p.x * half.x, p.y * half.y, p.z * half.z);
                    uv[f * 4 + k] = new Vector2((su + 1f) * 0.5f, (sv + 1f) * 0.5f);
                }
                int[] quad = { 0, 1, 2, 0, 2, 3 };
                for (int k = 0; k < 6; ++k)
                    triangles[f * 6 + k] = f * 4 + quad[k];
            }
            var mesh = new Mesh { name = "Box" };
            mesh.vertices = vertices;
            mesh.uv = uv;
            mesh.triangles = triangles;
            mesh.RecalculateNormals();
            return mesh;
        }
    }
}
