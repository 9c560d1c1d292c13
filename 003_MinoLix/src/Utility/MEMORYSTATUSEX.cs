using System.Runtime.InteropServices;

namespace MinoLix.Utility
{
    /// <summary>
    /// The memory figures Win32Wrapper.GetGlobalMemoryStatus gives, in the layout of the
    /// Windows structure of the same name.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class MEMORYSTATUSEX
    {
        public uint dwLength = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX));
        public uint dwMemoryLoad;
        public ulong ullTotalPhys;
        public ulong ullAvailPhys;
        public ulong ullTotalPageFile;
        public ulong ullAvailPageFile;
        public ulong ullTotalVirtual;
        public ulong ullAvailVirtual;
        public ulong ullAvailExtendedVirtual;
    }
}
