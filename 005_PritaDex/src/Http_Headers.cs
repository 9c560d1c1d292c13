/*
 * Declares shared result codes, callback signatures and two sequential-layout structs used by the
 * HTTP upload and download code.
 */
using System;
using System.Runtime.InteropServices;

namespace PritaDex
{
    namespace Http
    {
        /// <summary>
        /// NetLib state
        /// </summary>
        public enum UploadState : int
        {
            /// <summary>
            /// Success is 0 and InvalidData takes 1 implicitly; server-side failures start at 10
            /// and system exceptions at 100, so a code can be classified by its range.
            /// </summary>
            UpState_Success = 0,
            UpState_InvalidData,				//无效数据
            UpState_ServerBase = 10,
            UpState_InvalidServer = 11,
            UpState_ServerError = 12,
            UpState_Timeout = 13,

            UpState_ExceptionBase = 100,		//系统错误
        };

        public enum DownloadState
        {
            /// <summary>
            /// FileExist, InvalidData and FileSizeIsZero take 1, 2 and 3 implicitly; the server and
            /// exception ranges match UploadState.
            /// </summary>
            DownState_Success = 0,
            DownState_FileExist,
            DownState_InvalidData,
            DownState_FileSizeIsZero,
            DownState_ServerBase = 10,
            DownState_InvalidServer = 11,
            DownState_ServerError = 12,
            DownState_Timeout = 13,

            DownState_ExceptionBase = 100,		//系统错误
        };

        public delegate void OnResponseInfo(HttpWebRequestState state);

        public delegate void OnEndAsyncOperation(NetOperationBase inst);

        public delegate void OnProgressChanged(long nCurrent, long nTotal);

        public delegate void OnFinished(HttpWebRequestState state, Exception exp);

        /// <summary>
        /// Sequential layout keeps the fields in declaration order when marshalled, and the two
        /// strings are marshalled as pointers to UTF-16 strings.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CRYPT_KEY_PROV_INFO
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public String pwszContainerName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public String pwszProvName;
            public UInt32 dwProvType;
            public UInt32 dwFlags;
            public UInt32 cProvParam;
            public IntPtr rgProvParam;
            public UInt32 dwKeySpec;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CERT_NAME_BLOB
        {
            /// <summary>
            /// Byte count paired with a pointer to that many bytes in unmanaged memory.
            /// </summary>
            public int cbData;
            public IntPtr pbData;
        }
    }
}
