/*
 * Builds a resized copy of a texture's pixels by nearest-pixel lookup, then changes the texture's
 * storage to the new size and uploads the copy.
 */
using UnityEngine;

namespace MinoLix.Game
{
    /// <summary>
    /// Resizes a texture in place by nearest-pixel sampling.
    /// </summary>
    public static class TextureScale
    {
        public static void Point(Texture2D tex, int nNewWidth, int nNewHeight)
        {
            int nOldWidth = tex.width;
            int nOldHeight = tex.height;
            if (nNewWidth <= 0 || nNewHeight <= 0 || (nOldWidth == nNewWidth && nOldHeight == nNewHeight))
            {
                return;
            }

            Color[] oldPixels = tex.GetPixels();
            Color[] newPixels = new Color[nNewWidth * nNewHeight];
            float fRatioX = (float)nOldWidth / nNewWidth;
            float fRatioY = (float)nOldHeight / nNewHeight;
            for (int y = 0; y < nNewHeight; y++)
            {
                // Source index = floor(new coordinate × old/new size). For example, shrinking 4
                // wide to 2 gives a ratio of 2, so x=1 reads old x=2. The Min clamp keeps float
                // rounding at the far edge inside the old image.
                int nRow = System.Math.Min((int)(y * fRatioY), nOldHeight - 1) * nOldWidth;
                for (int x = 0; x < nNewWidth; x++)
                {
                    newPixels[y * nNewWidth + x] = oldPixels[nRow + System.Math.Min((int)(x * fRatioX), nOldWidth - 1)];
                }
            }

            // Resize runs after GetPixels because it discards the old contents. SetPixels expects
            // the new size, and Apply uploads the result.
            tex.Resize(nNewWidth, nNewHeight);
            tex.SetPixels(newPixels);
            tex.Apply();
        }
    }
}
