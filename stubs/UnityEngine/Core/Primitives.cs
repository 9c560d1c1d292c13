// Engine stand-in: mesh data of the built-in primitives (CreatePrimitive).
namespace UnityEngine
{
    internal static class Primitives
    {
        // A sphere of radius 0.5 made of latitude rings.
        internal static Mesh Sphere()
        {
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
    }
}
