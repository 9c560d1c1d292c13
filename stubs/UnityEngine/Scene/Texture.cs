// Engine stand-in: textures and sprites; a Texture2D keeps its pixels (row 0 at the bottom).
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        DXT5 = 12
    }

    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public int width => m_Width;
        public int height => m_Height;
    }

    public sealed class Texture2D : Texture
    {
        private TextureFormat m_Format;
        private Color32[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            m_Format = textureFormat;
            Resize(width, height);
        }

        public TextureFormat format => m_Format;

        // As in the engine, the pixels after a resize are undefined until set (here: blank).
        public bool Resize(int width, int height)
        {
            m_Width = Math.Max(width, 0);
            m_Height = Math.Max(height, 0);
            m_Pixels = new Color32[m_Width * m_Height];
            return true;
        }

        public Color[] GetPixels()
        {
            Color[] colors = new Color[m_Pixels.Length];
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = m_Pixels[i];
            }
            return colors;
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] colors = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    colors[j * blockWidth + i] = m_Pixels[(y + j) * m_Width + x + i];
                }
            }
            return colors;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length < m_Pixels.Length)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }
            for (int i = 0; i < m_Pixels.Length; i++)
            {
                m_Pixels[i] = colors[i];
            }
        }

        internal Color32 GetPixel32(int x, int y)
        {
            x = Mathf.Clamp(x, 0, m_Width - 1);
            y = Mathf.Clamp(y, 0, m_Height - 1);
            return m_Pixels[y * m_Width + x];
        }

        internal void SetPixel32(int x, int y, Color32 c)
        {
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height)
            {
                m_Pixels[y * m_Width + x] = c;
            }
        }

        public void Apply()
        {
        }

        // Nothing is rendered, so the frame read back is the cleared (black) screen.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    SetPixel32(destX + x, destY + y, new Color32(0, 0, 0, 255));
                }
            }
        }

        /// <summary>
        /// Apply does nothing in this stub, since no GPU copy is kept; Unity uploads the changed
        /// pixels to the GPU.
        /// </summary>
        public byte[] EncodeToJPG() => JpegEncoder.Encode(m_Width, m_Height, GetPixel32);

        public bool LoadImage(byte[] data) => LoadImage(data, false);

        // Reads the size of a PNG or JPEG; the picture itself isn't decoded and stays blank.
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            int w, h;
            bool png;
            if (!ImageHeader.Size(data, out w, out h, out png))
            {
                Resize(8, 8);
                return false;
            }
            m_Format = png ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            Resize(w, h);
            return true;
        }

        // Shelf packing into the smallest power-of-two square that holds them all; the rects are in 0..1.
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
        {
            int size = 1;
            var at = new Vector2[textures.Length];
            while (!Shelve(textures, padding, size, at) && size < maximumAtlasSize)
            {
                size *= 2;
            }
            size = Math.Min(size, maximumAtlasSize);
            Resize(size, size);
            var rects = new Rect[textures.Length];
            for (int i = 0; i < textures.Length; i++)
            {
                Texture2D t = textures[i];
                int x0 = (int)at[i].x, y0 = (int)at[i].y;
                for (int y = 0; y < t.m_Height; y++)
                {
                    for (int x = 0; x < t.m_Width; x++)
                    {
                        SetPixel32(x0 + x, y0 + y, t.m_Pixels[y * t.m_Width + x]);
                    }
                }
                rects[i] = new Rect((float)x0 / size, (float)y0 / size, (float)t.m_Width / size, (float)t.m_Height / size);
            }
            return rects;
        }

        private static bool Shelve(Texture2D[] textures, int padding, int size, Vector2[] at)
        {
            int x = 0, y = 0, row = 0;
            bool fits = true;
            for (int i = 0; i < textures.Length; i++)
            {
                int w = textures[i].m_Width, h = textures[i].m_Height;
                if (x > 0 && x + w > size)
                {
                    x = 0;
                    y += row + padding;
                    row = 0;
                }
                at[i] = new Vector2(x, y);
                fits &= x + w <= size && y + h <= size;
                x += w + padding;
                row = Math.Max(row, h);
            }
            return fits;
        }

        internal void CopyFrom(Texture2D src, int srcX, int srcY, int w, int h, int dstX, int dstY)
        {
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    SetPixel32(dstX + x, dstY + y, src.GetPixel32(srcX + x, srcY + y));
                }
            }
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
        }

        public static RenderTexture active { get; set; }

        /// <summary>
        /// Each call makes a new texture and ReleaseTemporary does nothing; Unity hands out pooled
        /// textures and takes them back for reuse.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height) => new RenderTexture(width, height, 0);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) => new RenderTexture(width, height, depthBuffer);

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        internal Rect rect { get; private set; }
        internal Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot };
        }
    }
}
