/*
 * Queries a native library with the stored host name and shows the text it returns in an
 * information message box. The native Ping call hands back a pointer to a zero-terminated byte
 * buffer. The command copies that buffer byte by byte into managed memory, releases it through
 * WebFree, then decodes and displays the text.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using MinoLix.Game;
using MinoLix.Utility;
#pragma warning disable 0029
#pragma warning disable 0067
#pragma warning disable 0168
#pragma warning disable 0183
#pragma warning disable 0219
#pragma warning disable 0414

namespace MinoLix.ConsoleCommand
{
    class PingCommand
    {
        private static string m_host = "rc.service.example";

        [DllImport("HttpWebRequest", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "Ping")]
        public static extern IntPtr Ping(string server);
        [DllImport("HttpWebRequest", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "WebFree")]
        public static extern void WebFree(IntPtr pData);
        [Console]
        private static void Ping()
        {
            var gue = Ping(m_host);
            byte sb_ch = 0;
            var listByte = new List<byte>();
            // When the pointer is zero, this block is skipped and no message appears.
            if (gue != IntPtr.Zero)
            {
                int i = 0;
                do
                {
                    sb_ch = Marshal.ReadByte(gue, i++);
                    listByte.Add(sb_ch);
                } while (sb_ch != 0);
                WebFree(gue);

                var ret_str = Encoding.Default.GetString(listByte.ToArray());
                Win32Wrapper.ShowMessageBox("Ping", ret_str, MB_DialogType.Ok | MB_DialogType.Icon_Info);
            }
        }
    }
}
