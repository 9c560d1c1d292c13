using System.Runtime.InteropServices;

namespace PritaDex.Exporter
{
    /// <summary>
    /// A path in a fixed 260-byte buffer (UTF-8 on this platform), as the native side reads it. A
    /// longer path is cut to fit.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct FILEINFO
    {
        public const int MAX_PATH = 260;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
        public string Path;

        public static FILEINFO DefaultConstruct()
        {
            FILEINFO info = new FILEINFO();
            info.Path = "";
            return info;
        }

        public void InitFromString(string path)
        {
            Path = path ?? "";
        }

        public string GetPath()
        {
            return Path ?? "";
        }
    }
}
