using System.Runtime.InteropServices;

namespace PritaDex.Exporter
{
    /// <summary>
    /// A rectangular light (72 bytes): it faces Dir, and spans UDir by UDirLength and VDir by
    /// VDirLength.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AREALIGHT
    {
        public FVector Color, Position, Dir, UDir, VDir;
        public float Brightness;
        public float UDirLength, VDirLength;
    }
}
