/*
 * Defines the result codes that network requests report, the callback signatures that receive a
 * request's state, and two structures laid out to match Windows CryptoAPI records so they can be
 * passed to native code. Each state enum groups its values in bands: 0 for success, low numbers
 * for local problems, values from 10 for server outcomes and from 100 for exceptions. Many alias
 * names share those same values.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;
using MinoLix.Core;
using MinoLix.Core.IO;

namespace MinoLix.Network
{
    /// <summary>
    /// Because several names share a value, a switch cannot list two of them as separate cases, and
    /// ToString on such a value may return any one of its names.
    /// </summary>
    public enum DownloadState
    {
        DownState_Success = 0,
        // The state a download starts in: it reads as success unless a failure sets another.
        DownState_None = 0,
        DownState_FileExist,
        DownState_InvalidData,
        /// <summary>
        /// The values after this base count up from it: InvalidServer is 11, ServerError 12 and
        /// Timeout 13, so any state from 10 to 99 is a server outcome.
        /// </summary>
        DownState_ServerBase = 10,
        DownState_InvalidServer,
        DownState_ServerError,
		DownState_Timeout,
        DownState_ExceptionBase = 100,
        // The names that the requests of part 003 use for the same states.
        DOWNLOAD_STATE_SUCCESS = DownState_Success,
        DOWNLOAD_STATE_FINISHED = DownState_Success,
        FINISHED = DownState_Success,
        VERIFYED = DownState_Success,
        DOWNLOAD_Failed = DownState_ServerError,
        FAILED = DownState_ServerError,
        DOWNLOAD_EXCEPTION = DownState_ExceptionBase,
    }
    
    public delegate void OnResponseInfo(HttpWebRequestState state);
    public delegate void OnProgressChanged(HttpWebRequestState state);
    public delegate void OnFinished(HttpWebRequestState state);

    public enum UploadState
    {
        UpState_Success = 0,
        UpState_InvalidData,
        UpState_ServerBase = 10,
        UpState_InvalidServer,
        UpState_ServerError,
		UpState_Timeout,
        UpState_ExceptionBase = 100,
        // The names that the requests of part 003 use for the same states: a reply taken, a reply
        // that reports a failure, a timeout, a request cancelled or failed with an exception.
        US_Done = UpState_Success,
        NormalEnd = UpState_Success,
        SUCCESS = UpState_Success,
        Success = UpState_Success,
        Successful = UpState_Success,
        SUCCEEDED = UpState_Success,
        UPLOAD_SUCCESS = UpState_Success,
        UPLOAD_STATE_SUCCESS = UpState_Success,
        UPLOAD_STATE_OK = UpState_Success,
        UPLOAD_FAILED = UpState_ServerError,
        UPLOAD_STATE_FAIL = UpState_ServerError,
        UPLOAD_STATE_ERROR = UpState_ServerError,
        UPLOAD_STATE_SERVER_ERROR = UpState_ServerError,
        UPLOAD_STATE_HOUSETRANSFORM_IMG_FAIL = UpState_ServerError,
        FAIL_RECIEVE = UpState_ServerError,
        AbmormalEnd = UpState_ServerError,
        Error = UpState_ServerError,
        Failure = UpState_ServerError,
        Timeout = UpState_Timeout,
        US_Exception = UpState_ExceptionBase,
        UPLOAD_EXCEPTION = UpState_ExceptionBase,
        GetException = UpState_ExceptionBase,
        /// <summary>
        /// Cancel sits at 101, one past the exception base, so it stays distinct from the three
        /// exception aliases that all equal 100.
        /// </summary>
        US_Cancel = UpState_ExceptionBase + 1,
    }

    /// <summary>
    /// Field order and types must stay as they are, because the layout has to match the native
    /// CRYPT_KEY_PROV_INFO; the two strings are marshalled as pointers to UTF-16 text.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CRYPT_KEY_PROV_INFO
    {
        [MarshalAs(UnmanagedType.LPWStr)]public string pwszContainerName;
        [MarshalAs(UnmanagedType.LPWStr)]public string pwszProvName;
        public uint dwProvType;
        public uint dwFlags;
        public uint cProvParam;
        public IntPtr rgProvParam; 
        public uint dwKeySpec;     
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CERT_NAME_BLOB
    {
        /// <summary>
        /// Number of bytes in the buffer that pbData points to.
        /// </summary>
        public Int32 cbData;
        public IntPtr pbData;
    }
}
