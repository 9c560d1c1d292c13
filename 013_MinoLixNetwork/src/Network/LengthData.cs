using System;
using System.Runtime.InteropServices;

namespace MinoLix.Network
{
    /// <summary>
    /// Bytes shared with the native HttpWebRequest library: their count and an AllocHGlobal
    /// buffer. Same 16-byte layout as LengthString.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LengthData
    {
        public long nLength;
        public IntPtr pData;

        public static LengthData Create(byte[] data)
        {
            LengthData result = new LengthData();
            result.nLength = data.Length;
            result.pData = Marshal.AllocHGlobal(Math.Max(data.Length, 1));
            Marshal.Copy(data, 0, result.pData, data.Length);
            return result;
        }

        public byte[] GetData()
        {
            byte[] data = new byte[nLength];
            if (nLength > 0 && pData != IntPtr.Zero)
            {
                Marshal.Copy(pData, data, 0, data.Length);
            }
            return data;
        }

        /// <summary>
        /// Frees the buffer of the block at ptr, then the block, and zeroes ptr.
        /// </summary>
        public static void Release(ref IntPtr ptr)
        {
            if (ptr != IntPtr.Zero)
            {
                LengthData block = Marshal.PtrToStructure<LengthData>(ptr);
                if (block.pData != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(block.pData);
                }
                Marshal.FreeHGlobal(ptr);
                ptr = IntPtr.Zero;
            }
        }
    }
}
