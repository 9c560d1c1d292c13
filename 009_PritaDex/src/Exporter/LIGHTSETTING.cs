using System.Runtime.InteropServices;

namespace PritaDex.Exporter
{
    /// <summary>
    /// A material's light setting slot in MATINFO; nothing fills it yet.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LIGHTSETTING
    {
    }
}
