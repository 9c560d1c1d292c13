using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace PritaDex.Exporter
{
    /// <summary>
    /// A texture's encoded image in unmanaged memory (16 bytes: pointer and byte count). Whoever
    /// holds the last copy frees it with Clear.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TGADATA
    {
        public IntPtr Data;
        public long Size;

        public static TGADATA FromTexture(Texture2D texture)
        {
            TGADATA data = new TGADATA();
            byte[] bytes = texture.EncodeToJPG();
            PritaDex.Utility.StaticFuncs.InitIntPtrFromByteArray(ref data.Data, bytes);
            data.Size = (data.Data == IntPtr.Zero) ? 0 : bytes.Length;
            return data;
        }

        public void Clear()
        {
            PritaDex.Utility.StaticFuncs.FreeIntPtr(ref Data);
            Size = 0;
        }
    }
}
