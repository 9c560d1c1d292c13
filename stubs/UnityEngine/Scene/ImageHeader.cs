// Engine stand-in: the size of a PNG or a JPEG (its first frame header), read from the file's header
// alone, for Texture2D.LoadImage; the server stand-in compiles this file too.
namespace UnityEngine
{
    internal static class ImageHeader
    {
        public static bool Size(byte[] d, out int w, out int h, out bool png)
        {
            w = h = 0;
            png = d != null && d.Length > 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G';
            if (png)
            {
                w = BigEndian(d, 16, 4);
                h = BigEndian(d, 20, 4);
                return true;
            }
            if (d == null || d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
            {
                return false;
            }
            int i = 2;
            while (i + 9 < d.Length && d[i] == 0xFF)
            {
                byte marker = d[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    h = BigEndian(d, i + 5, 2);
                    w = BigEndian(d, i + 7, 2);
                    return w > 0 && h > 0;
                }
                i += 2 + BigEndian(d, i + 2, 2);
            }
            return false;
        }

        private static int BigEndian(byte[] d, int at, int count)
        {
            int v = 0;
            for (int i = 0; i < count; i++)
            {
                v = (v << 8) | d[at + i];
            }
            return v;
        }
    }
}
