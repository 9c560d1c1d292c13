// Engine stand-in: immediate drawing (does nothing) and render settings (values kept).
namespace UnityEngine
{
    public sealed class GL
    {
        public const int LINES = 1;
        public const int TRIANGLES = 4;
        public const int TRIANGLE_STRIP = 5;
        public const int QUADS = 7;

        public static void Begin(int mode)
        {
        }

        public static void End()
        {
        }

        public static void Color(Color c)
        {
        }

        public static void Vertex(Vector3 v)
        {
        }

        public static void TexCoord2(float x, float y)
        {
        }

        public static void MultiTexCoord(int unit, Vector3 v)
        {
        }

        public static void LoadPixelMatrix()
        {
        }

        public static void PushMatrix()
        {
        }

        public static void PopMatrix()
        {
        }
    }

    public sealed class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }

        // Pixels are really copied between readable textures.
        public static void CopyTexture(Texture src, int srcElement, int srcMip, int srcX, int srcY, int srcWidth, int srcHeight, Texture dst, int dstElement, int dstMip, int dstX, int dstY)
        {
            if (src is Texture2D s && dst is Texture2D d)
            {
                d.CopyFrom(s, srcX, srcY, srcWidth, srcHeight, dstX, dstY);
            }
        }
    }

    public class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }

    public sealed class QualitySettings : Object
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public sealed class RenderSettings : Object
    {
        public static Color ambientLight { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1f);
    }
}
