using System.Runtime.InteropServices;

namespace PritaDex.Exporter
{
    /// <summary>
    /// A directional light (32 bytes); the misspelt names are the native ones.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DIRECTIONLIHGT
    {
        public FVector Color, Direction;
        public float Brightness;
        public float SoftShadowAngel;
    }
}
