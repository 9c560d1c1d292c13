using System.Runtime.InteropServices;

namespace PritaDex.Exporter
{
    /// <summary>
    /// A texture file name with its image (276 bytes).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TGAFILE
    {
        public FILEINFO file;
        public TGADATA data;

        public void Clear()
        {
            data.Clear();
        }
    }
}
