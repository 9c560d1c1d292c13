/*
 * Downloads one URL to a file path, either blocking in Execute or through HttpWrapper callbacks in
 * ExecuteAsync, and skips the network when the file already exists. Both paths write the body to
 * path + ".temp", copy that over the target, and delete the temp file. The async path also runs
 * the OnVerifyData hook and stores the bytes in CacheManager. Subclasses observe results through
 * the empty virtual hooks PostDownload, OnResponseInfo, DownLoadPercent and OnVerifyData, while
 * outcomes are recorded as a DownloadState plus m_strError. Completion is reported by PostDownload
 * followed by Finish.
 */
using System;
using System.IO;
using System.Collections.Generic;
using MinoLix.Core;
using MinoLix.Core.IO;

namespace MinoLix.Network
{
    public class Downloader : NetOperationBase
    {
        protected string m_strPath;
        protected DownloadState m_eState;
        /// <summary>
        /// Holds the response body only when no file path is set; filled in OnFinishDownload.
        /// </summary>
        protected List<byte> m_ReceiveBytes;
        protected string m_header = "";

        /// <summary>
        /// Leaves URL, path and Guid unset; only the timeout gets a default, 60000.
        /// </summary>
        public Downloader()
        {
            m_nTimeout = 60000;
        }

        public Downloader(string strUrl, string strPath, int nTimeout)
        {
            m_strUrl = strUrl;
            m_strPath = strPath;
            m_nTimeout = nTimeout;
            // Each instance gets a fresh Guid, later passed to HttpWrapper.GetAsync as the
            // request's identifier string.
            m_Guid = Guid.NewGuid();
        }

        /// <summary>
        /// DownloadFactory uses this as the duplicate key; a null or empty path is never matched.
        /// </summary>
        public string GetFilePath()
        {
            return m_strPath;
        }

        public DownloadState GetState()
        {
            // State is read and written under a lock on the instance, because callers and the
            // async completion handler both touch it.
            lock (this) {
                return m_eState;
            }
        }

        public void SetState(DownloadState eState)
        {
            lock (this) {
                m_eState = eState;
            }
        }

        /// <summary>
        /// Blocking run, sealed so subclasses customise it only through the hooks; Finish sits in
        /// finally so it runs even if PostDownload throws.
        /// </summary>
        public sealed override void Execute()
        {
            Start(null);
            try
            {
                //file not exist
                if (!File.Exists(m_strPath))
                {
                    DownloadFile();
                }
                else
                {
                    // An existing file counts as done: no request is made and m_strError keeps its
                    // current value.
                    SetState(DownloadState.DownState_FileExist);
                }
                PostDownload(m_strError);
            }
            finally
            {
                Finish();
            }
        }

        /// <summary>
        /// Start receives the callback, which from DownloadFactory is OnEndAsyncOperation. When
        /// DownloadFileAsync submits successfully, PostDownload and Finish are left to
        /// OnFinishDownload; only a failed submit or an existing file finishes synchronously here.
        /// </summary>
        public sealed override void ExecuteAsync(OnEndAsyncOperation callback)
        {
            Start(callback);
            //file not exist
            if (!File.Exists(m_strPath))
            {
                //file download failed
                if (!DownloadFileAsync())
                {
                    PostDownload(m_strError);
                    Finish();
                }
            }
            else
            {
                SetState(DownloadState.DownState_FileExist);
                PostDownload(m_strError);
                Finish();
            }
        }

        protected virtual void PostDownload(string strMsg)
        {

        }

        protected virtual void OnResponseInfo(HttpWebRequestState state)
        {

        }

        protected virtual void DownLoadPercent(long lCurDataSize, long lOnceDatasize, float progress)
        {

        }

        /// <summary>
        /// 当数据下载后会由子类调用此方法做数据正确性验证，如果数据无效，则会返回非0值.
        /// </summary>
        /// <param name="recievedData">刚下载下来的数据</param>
        /// <returns>如果数据有效则会返回0.</returns>
        protected virtual int OnVerifyData(ref byte[] recievedData)
        {
            // The base accepts any data. A nonzero code makes OnFinishDownload throw; for example,
            // an override returning 2 produces the error "VERIFY FAILED code 2".
            return 0;
        }

        /// <summary>
        /// Async completion handler registered in DownloadFileAsync.
        /// </summary>
        private void OnFinishDownload(HttpWebRequestState state)
        {
            if (state.Exception == null)
            {
                if (!string.IsNullOrEmpty(m_strPath))
                {
                    string strTempFile = m_strPath + ".temp";
                    FileStream fileTarget = null;
                    try
                    {
                        // The raw bytes go to the temp file before verification, and the copy over
                        // the target happens only if verification passes; the temp file is deleted
                        // in finally either way.
                        byte[] data = state.ArrResult.ToArray();
                        fileTarget = new FileStream(strTempFile, FileMode.Create);
                        fileTarget.Write(data, 0, state.ArrResult.Count);
                        fileTarget.Close();
                        fileTarget = null;
                        //data verify failed
                        int verifyCode = OnVerifyData(ref data);
                        if (verifyCode != 0)
                        {
                            throw new InvalidDataException("VERIFY FAILED code " + verifyCode);
                        }
                        if (!FileHelper.CopyFile(strTempFile, m_strPath, true))
                        {
                            throw new InvalidOperationException("Save downloaded to file failed.");
                        }

                        //缓存起来
                        TSingleton<CacheManager>.Instance().AddCache(m_strPath, data);

                    }
                    catch (Exception e)
                    {
                        StaticLogger.Warning("[Downloader.OnFinishDownload] Exception " + e.Message + "\ncallback: " + e.StackTrace);
                        // A more specific state set earlier is kept; only a state still at None
                        // becomes ExceptionBase.
                        if (GetState() == DownloadState.DownState_None)
                        {
                            SetState(DownloadState.DownState_ExceptionBase);
                        }
                        m_strError = e.Message;
                    }
                    finally
                    {
                        //excption occurred, close file
                        if (fileTarget != null)
                        {
                            fileTarget.Close();
                            fileTarget = null;
                        }
                        FileHelper.DeleteFile(strTempFile);
                    }
                }
                else
                {
                    //just return the data
                    m_ReceiveBytes = new List<byte>();
                    m_ReceiveBytes.AddRange(state.ArrResult);
                }
            }
            else
            {
                //error occurred
                SetState(DownloadState.DownState_ServerError);
                m_strError = state.Exception.Message;
            }
            // Reached on success and after each caught failure, with m_strError describing the
            // failure if there was one.
            PostDownload(m_strError);
            Finish();
        }

        /// <summary>
        /// Each progress tick adds the bytes read since the previous tick to the download traffic
        /// counter; for example, LBytesBeforeRead 2048 and LBytesRead 3000 record 952 bytes.
        /// </summary>
        private void DownloadPercentCallback(HttpWebRequestState state)
        {
            //统计下行流量
            TSingleton<HttpSpeedWrapper>.Instance().AddHttpSpeedInfo(state.LBytesRead - state.LBytesBeforeRead, HttpSpeedWrapper.HttpDUType.Download);

            DownLoadPercent(state.LBytesRead, state.LBytesRead - state.LBytesBeforeRead, state.LTotalBytes);
        }

        private bool DownloadFile()
        {
            bool bFlag = false;
            string strTempFile = m_strPath + ".temp";
            FileStream fileTarget = null;
            //get http wraper
            m_HttpWrapper = null;
            try
            {
                // The temp file is opened before connecting, so even a connection failure leaves a
                // temp file for finally to delete.
                fileTarget = new FileStream(strTempFile, FileMode.Create);
                m_HttpWrapper = new HttpWrapper(m_strUrl, false);
                if (!m_HttpWrapper.Connect())
                {
                    SetState(DownloadState.DownState_InvalidServer);
                    throw new Exception(m_HttpWrapper.GetException());
                }

                // Setup the reply headers
                m_HttpWrapper.KeepAlive(false);
                m_HttpWrapper.SetTimeout(m_nTimeout);
                m_HttpWrapper.SetReadTimeout(m_nReadTimeout);
                m_HttpWrapper.ApplyDefaultHeaders();
                m_HttpWrapper.WaitForResponse(DownloadPercentCallback);
                // Non-empty exception text after WaitForResponse means the request failed even
                // though nothing was thrown.
                if (m_HttpWrapper.GetException().Length > 0) //error
                {
                    SetState(DownloadState.DownState_ServerError);
                    throw new Exception(m_HttpWrapper.GetException());
                }

                byte[] bytes = m_HttpWrapper.GetData();
                if (bytes == null)
                {
                    SetState(DownloadState.DownState_InvalidData);
                    throw new Exception("get no data while downloading was success");
                }
                fileTarget.Write(bytes, 0, bytes.Length);
                fileTarget.Close();
                fileTarget = null;
                if (!FileHelper.CopyFile(strTempFile, m_strPath, true))
                {
                    throw new InvalidOperationException("Save downloaded to file failed.");
                }
                bFlag = true;
            }
            catch (Exception e)
            {
                StaticLogger.Warning("[Downloader.DownloadFile] Exception " + e.Message + "\ncallback: " + e.StackTrace);
                // A connection failure has already set InvalidServer, a response error
                // ServerError, and a null body InvalidData; those states survive, while failures
                // from file I/O or the copy become ExceptionBase.
                if (GetState() == DownloadState.DownState_None)
                {
                    SetState(DownloadState.DownState_ExceptionBase);
                }
                m_strError = e.Message;
                bFlag = false;
                // Closed here so the DeleteFile in finally can remove the temp file.
                if (fileTarget != null)
                {
                    fileTarget.Close();
                    fileTarget = null;
                }
            }
            finally
            {
                // Reset and temp-file deletion run on both success and failure.
                Reset();
                FileHelper.DeleteFile(strTempFile);
            }
            return bFlag;
        }

        private bool DownloadFileAsync()
        {
            //get http wraper
            m_HttpWrapper = null;
            try
            {
                m_HttpWrapper = new HttpWrapper(m_strUrl, false);
                if (!m_HttpWrapper.Connect())
                {
                    SetState(DownloadState.DownState_InvalidServer);
                    throw new Exception(m_HttpWrapper.GetException());
                }

                // Setup the reply headers
                m_HttpWrapper.KeepAlive(false);
                m_HttpWrapper.SetTimeout(m_nTimeout);
                m_HttpWrapper.SetReadTimeout(m_nReadTimeout);
                m_HttpWrapper.ApplyDefaultHeaders();
                // Returns once the request is submitted; response info goes to OnResponseInfo,
                // progress to DownloadPercentCallback, and the result to OnFinishDownload.
                m_HttpWrapper.GetAsync(new OnResponseInfo(OnResponseInfo), DownloadPercentCallback, OnFinishDownload, GetGuid().ToString());
                return true;
            }
            catch (Exception e)
            {
                StaticLogger.Warning("[Downloader.DownloadFile] url: {0}\nException: {1}\ncallback: {2}", m_strUrl, e.Message, e.StackTrace);
                if (GetState() == DownloadState.DownState_None)
                {
                    SetState(DownloadState.DownState_ExceptionBase);
                }
                m_strError = e.Message;
                // Reset only on failure here; the successful path leaves the wrapper as it is for
                // the pending callbacks.
                Reset();
            }
            return false;
        }

        internal override void OnProgressChanged(float fProgress, int nTotalLength)
        {
            base.OnProgressChanged(fProgress, nTotalLength);
            // Converts the fraction into a byte position: 0.25 of 4000 gives 1000, reported with a
            // per-tick size of 0.
            DownLoadPercent((long)(fProgress * nTotalLength), 0, fProgress);
        }
    }
}
