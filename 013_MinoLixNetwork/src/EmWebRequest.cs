/*
 * Sends HTTP requests through a native library by copying a managed HttpWebRequestState into
 * unmanaged structs and routing native callbacks back to it. DispatchWebRequest builds the state
 * block through ClassToStruct and MarshalData, copies it to unmanaged memory, and registers that
 * block's address in s_Requests before it calls native code. The progress and finish callbacks
 * receive the same address, find the managed state through it, and read the counters and results
 * that native code wrote into the block. OnFinished removes the entry, fills in the result or the
 * exception, runs the caller's finish callback and then frees the whole block. Each struct's
 * Release follows its nested pointers and frees them with FreeHGlobal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Runtime.InteropServices;
using PritaDex.Utility;
using MinoLix.Network;
using Object = System.Object;
using MinoLix.Core.IO;

namespace MinoLix.Network
{
    public static class EmWebRequest
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void LogMessage(System.IntPtr ptr);

        /// <summary>
        /// Native code asks for memory through this delegate, which is backed by AllocateMemory,
        /// and gives it back through MemRelease.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate System.IntPtr MemAlloc(int nByteCount);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void MemRelease(System.IntPtr ptr);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnFinishedWrapper(System.IntPtr state);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnProgressChangedWrapper(System.IntPtr state);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnResponseWrapper(System.IntPtr state);

        /// <summary>
        /// Holds two pointers to LengthString blocks. With Pack = 1 and sequential layout, the
        /// field order here fixes the byte layout that native code reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HttpHeader
        {
            public IntPtr pszKey;
            public IntPtr pszValue;
            /// <summary>
            /// Each LengthString is read back so it can free its own buffer before its block is
            /// freed. Both pointers are then zeroed, so a second call does nothing.
            /// </summary>
            public void Release()
            {
                if (pszKey != IntPtr.Zero)
                {
                    LengthString data = (LengthString)Marshal.PtrToStructure(pszKey, typeof(LengthString));
                    data.Release();
                    Marshal.FreeHGlobal(pszKey);
                    pszKey = IntPtr.Zero;
                }
                if (pszValue != IntPtr.Zero)
                {
                    LengthString data = (LengthString)Marshal.PtrToStructure(pszValue, typeof(LengthString));
                    data.Release();
                    Marshal.FreeHGlobal(pszValue);
                    pszValue = IntPtr.Zero;
                }
            }
        }
        /// <summary>
        /// Seven doubles that native code fills in this order. The fields are private and are read
        /// only through ToString.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CURLTimes
        {
            double TotalTime;
            double NameLookupTime;
            double ConnectTime;
            double PreTransferTime;
            double StartTransferTime;
            double RedirectTime;
            double AppConnectTime;
            public override string ToString()
            {
                return string.Format("\nCURL time conclusion\nTotalTime: {0}\nNameLookupTime: {1}\nConnectTime: {2}\nPreTransferTime: {3}\nStartTransferTime: {4}\nRedirectTime: {5}\nAppConnectTime: {6}", TotalTime, NameLookupTime, ConnectTime, PreTransferTime, StartTransferTime, RedirectTime, AppConnectTime);
            }
        }
        /// <summary>
        /// Field order and Pack = 1 define the layout that native code reads. KeepAlive and IsPost
        /// carry 0 or 1.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HttpWebRequestStruct
        {
            public int nTimeout;
            public int nReadTimeout;
            public int nWriteTimeout;
            public int nHeaderCount;
            public IntPtr pHeaders;
            public IntPtr pContent;
            public IntPtr pszUrl;
            public IntPtr pszTag;
            public byte KeepAlive;
            public byte IsPost;


            /// <summary>
            /// Frees each header's strings, then the header array, then the content, URL and tag.
            /// The count and the array pointer are reset even when there was no array.
            /// </summary>
            public void Release()
            {
                if (nHeaderCount > 0 && pHeaders != IntPtr.Zero)
                {
                    for (long i = 0; i < nHeaderCount; i++)
                    {
                        // The address of header i is the base plus i times the struct size. With
                        // three headers of size s, the reads fall at offsets 0, s and 2s, and the
                        // offsets are computed in 64-bit.
                        EmWebRequest.HttpHeader data = (EmWebRequest.HttpHeader)Marshal.PtrToStructure(new IntPtr(((IntPtr)(pHeaders)).ToInt64() + i * Marshal.SizeOf(typeof(EmWebRequest.HttpHeader))), typeof(EmWebRequest.HttpHeader));
                        data.Release();
                    }
                    Marshal.FreeHGlobal(pHeaders);
                }
                pHeaders = IntPtr.Zero;
                nHeaderCount = 0;
                LengthData.Release(ref pContent);
                LengthString.Release(ref pszUrl);
                LengthString.Release(ref pszTag);
            }
        }
        /// <summary>
        /// This block is shared with native code. Its address is both the key in s_Requests and the
        /// argument to every callback, and native code writes the error code, byte counts, result
        /// buffer and timing block into it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HttpWebRequestStateStruct
        {
            public IntPtr pRequest;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public OnResponseWrapper cbOnResponseInfo;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public OnProgressChangedWrapper cbOnProgressChanged;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public OnFinishedWrapper cbOnFinished;

            public long llErrorCode;
            public long llTotalBytes;
            public long llBytesRead;
            public IntPtr pResultBuffer;
            public IntPtr pCURLTimes;
            /// <summary>
            /// Frees the request with everything it points to, the result buffer and the timing
            /// block. The block that holds this struct is not freed here; OnFinished frees it
            /// separately after calling this.
            /// </summary>
            public void Release()
            {
                if (pRequest != IntPtr.Zero)
                {
                    HttpWebRequestStruct data = (HttpWebRequestStruct)Marshal.PtrToStructure(pRequest, typeof(HttpWebRequestStruct));
                    data.Release();
                    Marshal.FreeHGlobal(pRequest);
                    pRequest = IntPtr.Zero;
                }
                LengthData.Release(ref pResultBuffer);
                if (pCURLTimes != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pCURLTimes);
                    pCURLTimes = IntPtr.Zero;
                }

            }
            public void DebugCURLTime()
            {
                if (pCURLTimes != IntPtr.Zero)
                {
                    CURLTimes curlTimes = (CURLTimes)Marshal.PtrToStructure(pCURLTimes, typeof(CURLTimes));
                    StaticLogger.Warning("[DebugCURLTime] : " + curlTimes.ToString());

                }
                else
                {
                    StaticLogger.Warning("[DebugCURLTime] : No CURLTimes found.");
                }
            }
        }

        /// <summary>
        /// Native code returns a request id, and DispatchWebRequest treats any value above zero as
        /// accepted.
        /// </summary>
        [DllImport("HttpWebRequest", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "DispatchWebRequest")]
        private static extern System.Int32 DispatchWebRequest([In()]System.IntPtr RequestStatePointer, [MarshalAs(UnmanagedType.FunctionPtr)] MemAlloc callbackPointer, [MarshalAs(UnmanagedType.FunctionPtr)] MemRelease cbRelease, [MarshalAs(UnmanagedType.FunctionPtr)] LogMessage cbLog);
        /// <summary>
        /// Takes the id that DispatchWebRequest stores in state.Request.ID.
        /// </summary>
        [DllImport("HttpWebRequest", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "AbortWebRequest")]
        public static extern void AbortWebRequest(System.Int32 nId);
        [DllImport("HttpWebRequest", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "InitWebRequest")]
        public static extern void InitWebRequest();
        [DllImport("HttpWebRequest", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "UnInitWebRequest")]
        public static extern void UnInitWebRequest(int nMSTimeout);

        /// <summary>
        /// Builds the request struct and returns a pointer to its unmanaged copy. The URL and the
        /// header strings are created with LengthString.Create(..., 2), while the tag is created
        /// from the guid with the default overload.
        /// </summary>
        private static System.IntPtr MarshalData(HttpWrapper wrapper, HttpWebRequest request, string guid)
        {
            IntPtr resultData = IntPtr.Zero;
            HttpWebRequestStruct data = new HttpWebRequestStruct();
            LengthString urlStruct = LengthString.Create(wrapper.GetUrl(), 2);
            StaticFuncs.InitIntPtrFromStruct(ref data.pszUrl, urlStruct);
            data.KeepAlive = (request.KeepAlive ? (byte)1 : (byte)0);
            // The count is read before enumeration, and nCursorIndex fills the array in the
            // dictionary's enumeration order.
            data.nHeaderCount = request.Headers.Count;
            if (data.nHeaderCount > 0)
            {
                EmWebRequest.HttpHeader[] arrHeader = new EmWebRequest.HttpHeader[data.nHeaderCount];
                int nCursorIndex = 0;
                foreach (var pair in request.Headers)
                {
                    LengthString key = LengthString.Create(pair.Key, 2);
                    LengthString value = LengthString.Create(pair.Value, 2);
                    arrHeader[nCursorIndex] = new HttpHeader();
                    StaticFuncs.InitIntPtrFromStruct(ref arrHeader[nCursorIndex].pszKey, key);
                    StaticFuncs.InitIntPtrFromStruct(ref arrHeader[nCursorIndex].pszValue, value);
                    nCursorIndex++;
                }
                StaticFuncs.InitIntPtrFromStructArray(ref data.pHeaders, arrHeader);
            }
            else
            {
                data.pHeaders = IntPtr.Zero;
            }
            // The sum of these three timeouts is what OnFinished logs when a request fails.
            data.nTimeout = request.Timeout;
            data.nReadTimeout = wrapper.GetReadTimeout();
            data.nWriteTimeout = wrapper.GetWriteTimeout();
           
            data.IsPost = (wrapper.IsPost() ? (byte)1 : (byte)0);

            var content = wrapper.GetSendContent();
            // When the content is empty, pContent stays zero, so native code sees no body.
            if (content.Length > 0)
            {
                LengthData dataStruct = LengthData.Create(content);
                StaticFuncs.InitIntPtrFromStruct(ref data.pContent, dataStruct);
            }
            else
            {
                data.pContent = IntPtr.Zero;
            }

            LengthString strUUID = LengthString.Create(guid);
            StaticFuncs.InitIntPtrFromStruct(ref data.pszTag, strUUID);

            // This runs last, after every field and nested pointer of data has been set.
            StaticFuncs.InitIntPtrFromStruct(ref resultData, data);
            return resultData;
        }
        [AOT.MonoPInvokeCallback(typeof(OnResponseWrapper))]
        private static void OnResponseInfo(IntPtr state)
        {

        }

        /// <summary>
        /// Maps the address of an unmanaged state block to its managed state. Every read or write
        /// takes lock(s_Requests).
        /// </summary>
        private static Dictionary<IntPtr, HttpWebRequestState> s_Requests = new Dictionary<IntPtr, HttpWebRequestState>();

        // Native code keeps these callbacks for as long as a request runs, so they must outlive it.
        private static readonly OnResponseWrapper s_cbResponse = OnResponseInfo;
        private static readonly OnProgressChangedWrapper s_cbProgress = OnProgressChanged;
        private static readonly OnFinishedWrapper s_cbFinished = OnFinished;
        private static readonly MemAlloc s_cbAlloc = AllocateMemory;
        private static readonly MemRelease s_cbRelease = ReleaseMemory;
        private static readonly LogMessage s_cbLog = LogMsg;
        /// <summary>
        /// Looks up the state without removing it, because progress can be reported many times
        /// before the request finishes.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(OnProgressChangedWrapper))]
        private static void OnProgressChanged(IntPtr ptr)
        {
            HttpWebRequestState state = null;
            if (ptr != IntPtr.Zero)
                lock (s_Requests)
                    s_Requests.TryGetValue(ptr, out state);
            if (state != null)
            {
                try
                {
                    HttpWebRequestStateStruct data = (HttpWebRequestStateStruct)Marshal.PtrToStructure(ptr, typeof(HttpWebRequestStateStruct));
                    // The LBytesRead setter also records the previous value, so the caller can
                    // compute how many bytes arrived since the last report.
                    state.LBytesRead = data.llBytesRead;
                    state.LTotalBytes = data.llTotalBytes;
                    state.CbOnProgress(state);
                }
                catch (Exception e)
                {
                    StaticLogger.Error("[HSWebRequest.OnProgressChanged] failed to execute: " + e.Message);
                }

            }

            else
            {
                StaticLogger.Error("[HSWebRequest.OnProgressChanged] null state fonud.");
            }
        }

        [AOT.MonoPInvokeCallback(typeof(OnFinishedWrapper))]
        private static void OnFinished(IntPtr ptr)
        {
            // A zero pointer throws before any lookup is made.
            if (ptr == IntPtr.Zero) throw new Exception("[HsWebRequest.OnFinished] null ptr.");
            HttpWebRequestStateStruct data = (HttpWebRequestStateStruct)Marshal.PtrToStructure(ptr, typeof(HttpWebRequestStateStruct));
            HttpWebRequestState state = null;
            // Lookup and removal happen under a single lock, so no other callback can find this
            // entry once it has finished.
            lock (s_Requests)
            {
                s_Requests.TryGetValue(ptr, out state);
                s_Requests.Remove(ptr);
            }

            if (state != null)
            {
                // Tracks whether the try block already ran the finish callback, so the catch block
                // calls it only when it has not run yet.
                bool bHasCalled = false;
                try
                {
                    
                        // A nonzero error code becomes the state's exception. The log line shows
                        // the combined timeout; for example, 10000 + 5000 + 5000 is logged as
                        // 20000.
                        if (data.llErrorCode != (long)0)
                    {
                        state.Exception = new Exception(string.Format("CURL Failure ID: {0}", data.llErrorCode));
                        data.DebugCURLTime();
                        StaticLogger.Warning("[OnFinished] FailureID: " + data.llErrorCode + "\nTimeout set as " + (state.Request.Timeout + state.HttpWrap.GetWriteTimeout() + state.HttpWrap.GetReadTimeout()));
                    }
                        else if (data.llTotalBytes > 0 && data.pResultBuffer != IntPtr.Zero)
                    {
                        // The result is read only when native code reported a total above zero and
                        // set a buffer. If the received length differs from llTotalBytes, an
                        // exception is thrown and handled by the catch block.
                        LengthData resultData = (LengthData)Marshal.PtrToStructure(data.pResultBuffer, typeof(LengthData));
                            byte[] bytes = resultData.GetData();
                            if (bytes.Length == data.llTotalBytes)
                            {
                                state.ArrResult = new List<byte>(bytes);
                            }
                            else
                                throw new Exception(string.Format("[HSWebRequest.OnFinished] received data is failed to verified: {0} != {1}", bytes.Length, data.llTotalBytes));
                    }
                    // This is reached on success, on a CURL error, and when there is no body; in
                    // the last case ArrResult keeps its previous value.
                    state.CbOnFinished(state);
                    bHasCalled = true;
                }
                catch (Exception e)
                {
                    StaticLogger.Error("[HSWebRequest.OnFinished] failed to execute: " + e.Message);
                    if (!bHasCalled)
                        // 调回调，不然上层会一直不回收请求
                    {
                        state.Exception = e;
                        state.CbOnFinished(state);
                    }

                }

            }
            else
            {
                StaticLogger.Error("[HSWebRequest.OnFinished] null state fonud.");
            }
            // Unmanaged request and result memory, and the state block itself, are freed here after
            // every finish, whether or not a managed state was found.
            data.Release();
            Marshal.FreeHGlobal(ptr);
        }

        /// <summary>
        /// A byte count of zero or less returns IntPtr.Zero instead of allocating.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(MemAlloc))]
        private static System.IntPtr AllocateMemory(System.Int32 nByteCount)
        {
            if (nByteCount > 0)
                return Marshal.AllocHGlobal(nByteCount);
            return IntPtr.Zero;
        }

        [AOT.MonoPInvokeCallback(typeof(MemRelease))]
        private static void ReleaseMemory(System.IntPtr ptr)
        {
            if (ptr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(ptr);
                ptr = IntPtr.Zero;
            }
        }

        [AOT.MonoPInvokeCallback(typeof(LogMessage))]
        private static void LogMsg(IntPtr ptr)
        {
        }

        /// <summary>
        /// The callbacks are the static delegates above, which stay alive while native code holds
        /// them.
        /// </summary>
        private static HttpWebRequestStateStruct ClassToStruct(HttpWebRequestState state, string guid)
        {

            // pCURLTimes is left at its default, so it stays zero unless native code sets it.
            HttpWebRequestStateStruct data = new HttpWebRequestStateStruct();
            data.pRequest = MarshalData(state.HttpWrap, state.Request, guid);

            data.cbOnResponseInfo = s_cbResponse;
            data.cbOnProgressChanged = s_cbProgress;
            data.cbOnFinished = s_cbFinished;

            data.pResultBuffer = IntPtr.Zero;

            // The counters start at zero, so a progress report that arrives before any data shows
            // nothing read.
            data.llErrorCode = 0;
            data.llBytesRead = 0;
            data.llTotalBytes = 0;

            return data;
        }

        /// <summary>
        /// Returns true only when native code accepts the request with a positive id.
        /// state.Request.ID is written even when the id shows failure.
        /// </summary>
        public static bool DispatchWebRequest(HttpWebRequestState state, string guid)
        {

            bool bRet = false;
            HttpWebRequestStateStruct data = new HttpWebRequestStateStruct();
            try
            {

                data = ClassToStruct(state, guid);

                // When MarshalData produced no request, nothing is registered or dispatched, and
                // the method returns false.
                if (data.pRequest != IntPtr.Zero)
                {
                    IntPtr stateStruct = IntPtr.Zero;

                    StaticFuncs.InitIntPtrFromStruct(ref stateStruct, data);

                    // Registered before dispatch: the reply may finish on a worker thread before the
                    // call returns.
                    lock (s_Requests)
                        s_Requests[stateStruct] = state;
                    System.Int32 nRetID = DispatchWebRequest(stateStruct, s_cbAlloc, s_cbRelease, s_cbLog);

                    state.Request.ID = nRetID;

                    if (nRetID > 0)
                    {
                        bRet = true;
                    }
                    else
                    {
                        // When native code rejects the request, the entry is removed so no later
                        // callback can find it.
                        lock (s_Requests)
                            s_Requests.Remove(stateStruct);
                    }

                }
            }
            catch (Exception ex)
            {
                StaticLogger.Error(ex);
                bRet = false;
            }
            // On any failure, including an exception, this frees the memory that the request
            // struct points to.
            if (!bRet)
                data.Release();
            return bRet;
        }
    }
}
