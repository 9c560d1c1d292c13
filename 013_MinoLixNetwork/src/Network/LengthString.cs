using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MinoLix.Network
{
    /// <summary>
    /// UTF-8 text handed to the native HttpWebRequest library: its byte count and an AllocHGlobal
    /// buffer. Same 16-byte layout as LengthData.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LengthString
    {
        public long nLength;
        public IntPtr pData;

        /// <summary>
        /// nNullBytes zero bytes follow the text in the buffer; they are not counted in nLength.
        /// </summary>
        public static LengthString Create(string strValue, int nNullBytes = 1)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(strValue ?? "");
            LengthString result = new LengthString();
            result.nLength = bytes.Length;
            result.pData = Marshal.AllocHGlobal(bytes.Length + Math.Max(nNullBytes, 0));
            Marshal.Copy(bytes, 0, result.pData, bytes.Length);
            for (int i = 0; i < nNullBytes; i++)
            {
                Marshal.WriteByte(result.pData, bytes.Length + i, 0);
            }
            return result;
        }

        public void Release()
        {
            if (pData != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(pData);
                pData = IntPtr.Zero;
            }
            nLength = 0;
        }

        /// <summary>
        /// Frees the buffer of the block at ptr, then the block, and zeroes ptr.
        /// </summary>
        public static void Release(ref IntPtr ptr)
        {
            if (ptr != IntPtr.Zero)
            {
                LengthString block = Marshal.PtrToStructure<LengthString>(ptr);
                block.Release();
                Marshal.FreeHGlobal(ptr);
                ptr = IntPtr.Zero;
            }
        }
    }
}
