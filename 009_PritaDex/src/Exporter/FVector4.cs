using System.Runtime.InteropServices;

namespace PritaDex.Exporter
{
    /// <summary>
    /// Four floats in the native layout (16 bytes), used for colours with alpha.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FVector4
    {
        public float x, y, z, w;
    }
}
