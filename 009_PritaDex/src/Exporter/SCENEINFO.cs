using System.Runtime.InteropServices;

namespace PritaDex.Exporter
{
    /// <summary>
    /// The scene block of the first scene writer (DataUtilsWrapper.ExportScene); nothing fills it
    /// yet.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SCENEINFO
    {
    }
}
