/*
 * Builds HTTP upload requests from form values, headers and file contents, sends them, and limits
 * how many asynchronous uploads run at once. A subclass of Uploader fills its maps through
 * AddValue, AddHeader and AddFile, usually from InitValues and InitHeaders. Execute or
 * ExecuteAsync then copies those maps onto a new HttpWrapper, sends it and hands the UTF-8
 * response text to AnalyseResult. After that the code stores the state, calls FinishUpload and
 * finishes the operation. UploadFactory creates uploaders and runs them either synchronously or
 * asynchronously, starting at most m_nMaxCount async jobs and queuing the rest in m_Uploaders
 * until a completion callback frees a slot.
 */
using System;
using System.Collections.Generic;
using MinoLix.Core;
using UnityEngine;
using System.IO;
using UnityEngine.Networking;
using MinoLix.Core.IO;
using System.Text;

namespace MinoLix.Network
{
    /// <summary>
    /// Abstract base for one upload job; subclasses supply the payload in InitValues and
    /// InitHeaders and interpret the reply in AnalyseResult and FinishUpload.
    /// </summary>
    public abstract class Uploader : NetOperationBase
    {
        /// <summary>
        /// Passed to HttpWrapper.SetWriteTimeout on every send; stays 0 unless SetWriteTimeout is
        /// called first.
        /// </summary>
        protected int m_nWriteTimeout;

        /// <summary>
        /// Read and written only under lock(this) through GetState and SetState, because
        /// OnGetDataAsync sets it from the async completion path.
        /// </summary>
        protected UploadState m_eUploadState;
        protected Dictionary<string, DataVariant> m_mapData = new Dictionary<string, DataVariant>();
        protected Dictionary<string, DataVariant> m_mapHeader = new Dictionary<string, DataVariant>();
        /// <summary>
        /// Keyed by full file path and holding the bytes read at AddFile time, so later changes to
        /// the file on disk are not sent.
        /// </summary>
        protected Dictionary<string, DataVariant> m_mapFiles = new Dictionary<string, DataVariant>();
        /// <summary>
        /// Holds an entry only when AddFile got a non-empty strFileType; for a path with no entry,
        /// PrivateInitParameters passes "" instead.
        /// </summary>
        protected Dictionary<string, string> m_mapFileKeys = new Dictionary<string, string>();
        protected Dictionary<string, string> m_mapFileType = new Dictionary<string, string>();

        public Uploader()
        {
            // Default timeout handed to HttpWrapper.SetTimeout when the parameterless constructor
            // is used.
            m_nTimeout = 60000;
        }

        public Uploader(string strUrl, int nTimeout)
        {
            m_strUrl = strUrl;
            m_nTimeout = nTimeout;
        }

        public UploadState GetState()
        {
            lock (this)
            {
                return m_eUploadState;
            }
        }

        void SetState(UploadState eState)
        {
            lock (this)
            {
                m_eUploadState = eState;
            }
        }

        public void SetWriteTimeout(int nTimeout)
        {
            m_nWriteTimeout = nTimeout;
        }

        /// <summary>
        /// With bReplace false, an existing key is kept and false is returned; otherwise the value
        /// overwrites any earlier one and true is returned.
        /// </summary>
        protected bool AddValue(string key, DataVariant variant, bool bReplace = true)
        {
            if (!bReplace && m_mapData.ContainsKey(key))
            {
                return false;
            }

            m_mapData[key] = variant;

            return true;
        }

        protected bool AddHeader(string key, DataVariant variant, bool bReplace = true)
        {
            if (!bReplace && m_mapHeader.ContainsKey(key))
            {
                return false;
            }

            m_mapHeader[key] = variant;

            return true;
        }

        /// <summary>
        /// For example, AddFile("/tmp/a.png", "avatar", true, "image/png") stores the bytes under
        /// "/tmp/a.png", and PrivateInitParameters later calls AddParameter("a.png", bytes,
        /// "avatar", true, "image/png"). If the read fails, the maps are left unchanged and false
        /// is returned.
        /// </summary>
        protected bool AddFile(string strFilePath, string strFileType = "file", bool bReplace = true, string type = "image/jpeg")
        {
            if (!bReplace && m_mapFiles.ContainsKey(strFilePath))
            {
                StaticLogger.Warning("[Uploader.AddFile] Same file exists: " + strFilePath);
                return false;
            }

            byte[] data = null;
            try
            {
                data = System.IO.File.ReadAllBytes(strFilePath);
            }
            catch (Exception)
            {
                StaticLogger.Warning("[Uploader.AddFile] Read file error: " + strFilePath);
                return false;
            }

            m_mapFiles[strFilePath] = new DataVariant(data);

            if (strFileType != "")
            {
                m_mapFileKeys[strFilePath] = strFileType;
            }
            m_mapFileType[strFilePath] = type;

            return true;
        }

        /// <summary>
        /// Applies the wrapper's default headers first, then adds every entry of m_mapHeader after
        /// them.
        /// </summary>
        protected void PrivateInitHeaders(HttpWrapper http)
        {
            http.ApplyDefaultHeaders();

            foreach (var pair in m_mapHeader)
            {
                http.AddHeader(pair.Key, pair.Value.ToString());
            }
        }

        /// <summary>
        /// Unlike the HttpWrapper overload, this adds no default headers; it only overwrites
        /// same-named keys in the given dictionary.
        /// </summary>
        protected void PrivateInitHeaders(Dictionary<string, string> headers)
        {
            foreach (var pair in m_mapHeader)
            {
                headers[pair.Key] = pair.Value.ToString();
            }
        }

        /// <summary>
        /// Form values all go first, with the fixed field "file", flag false and "image/jpeg".
        /// Files follow with flag true, their own key and type, and only the file name part of the
        /// stored path.
        /// </summary>
        protected void PrivateInitParameters(HttpWrapper http)
        {
            foreach (KeyValuePair<string, DataVariant> p in m_mapData)
            {
                http.AddParameter(p.Key, p.Value, "file", false, "image/jpeg");
            }

            foreach (KeyValuePair<string, DataVariant> p in m_mapFiles)
            {
                string key = "";
                if (m_mapFileKeys.ContainsKey(p.Key))
                {
                    key = m_mapFileKeys[p.Key];
                }

                string type = string.Empty;
                if (m_mapFileType.ContainsKey(p.Key))
                {
                    type = m_mapFileType[p.Key];
                }

                string filename = Path.GetFileName(p.Key);

                http.AddParameter(filename, p.Value, key, true, type);
            }
        }

        /// <summary>
        /// Every exception maps to UpState_ExceptionBase; callers keep the message separately in
        /// m_strError.
        /// </summary>
        protected UploadState Exception2State(Exception e)
        {
            return UploadState.UpState_ExceptionBase;
        }

        /// <summary>
        /// Blocks the caller until the response arrives. Parameters are added before Connect, while
        /// timeouts and headers are applied after it. Any failure is thrown into the catch block,
        /// which turns the exception into a state.
        /// </summary>
        public override void Execute()
        {
            Start(null);
            UploadState eState = UploadState.UpState_Success;
            m_HttpWrapper = null;
            try
            {
                m_HttpWrapper = new HttpWrapper(m_strUrl, true);
                PrivateInitParameters(m_HttpWrapper);
                if (!m_HttpWrapper.Connect())
                {
                    throw new Exception(m_HttpWrapper.GetException());
                }
                m_HttpWrapper.KeepAlive(false);
                m_HttpWrapper.SetTimeout(m_nTimeout);
                m_HttpWrapper.SetReadTimeout(m_nReadTimeout);
                m_HttpWrapper.SetWriteTimeout(m_nWriteTimeout);

                PrivateInitHeaders(m_HttpWrapper);
                if (!m_HttpWrapper.Send())
                {
                    throw new Exception(m_HttpWrapper.GetException());
                }
                m_HttpWrapper.WaitForResponse(null);
                // WaitForResponse signals failure through a non-empty exception string, not a
                // return value.
                if (m_HttpWrapper.GetException().Length > 0)
                {
                    throw new Exception(m_HttpWrapper.GetException());
                }

                byte[] data = m_HttpWrapper.GetData();
                if (data == null)
                {
                    throw new Exception("get nothing while upload was success");
                }
                // The subclass decides the final state from the decoded reply; the base version
                // reports success.
                eState = AnalyseResult(Encoding.UTF8.GetString(data));
            }
            catch (Exception e)
            {
                m_strError = e.Message;
                eState = Exception2State(e);
            }
            finally
            {
                // Runs on success and on failure. FinishUpload sees the final state before Reset
                // clears the job and Finish ends the operation.
                SetState(eState);
                FinishUpload(eState);
                Reset();
                Finish();
            }
        }

        /// <summary>
        /// Performs the same setup as Execute, but the send is left to PostAsync. A setup failure
        /// completes the job right here, and the return means PostAsync is never reached.
        /// </summary>
        public override void ExecuteAsync(OnEndAsyncOperation callback)
        {
            Start(callback);
            UploadState eState = UploadState.UpState_Success;
            m_HttpWrapper = null;
            try
            {
                m_HttpWrapper = new HttpWrapper(m_strUrl, true);
                PrivateInitParameters(m_HttpWrapper);
                if (!m_HttpWrapper.Connect())
                {
                    throw new Exception(m_HttpWrapper.GetException());
                }
                m_HttpWrapper.KeepAlive(false);
                m_HttpWrapper.SetTimeout(m_nTimeout);
                m_HttpWrapper.SetReadTimeout(m_nReadTimeout);
                m_HttpWrapper.SetWriteTimeout(m_nWriteTimeout);

                PrivateInitHeaders(m_HttpWrapper);
            }
            catch (Exception e)
            {
                m_strError = e.Message;
                eState = Exception2State(e);
                SetState(eState);

                FinishUpload(eState);
                Reset();
                Finish();
                return;
            }

            if (m_HttpWrapper != null)
            {
                // The request is tagged with this job's Guid as a string, and OnGetDataAsync
                // receives its result.
                m_HttpWrapper.PostAsync(null, null, OnGetDataAsync, GetGuid().ToString());
            }

        }

        /// <summary>
        /// Completion handler for PostAsync. A request error carried in state.Exception is turned
        /// into a state just as a thrown one would be. Cleanup resets the wrapper held by the state
        /// object rather than calling Reset.
        /// </summary>
        private void OnGetDataAsync(HttpWebRequestState state)
        {
            UploadState eState = UploadState.UpState_Success;
            try
            {
                if (state.Exception == null)
                {
                    byte[] data = state.ArrResult.ToArray();
                    if (data == null)
                    {
                        throw new Exception("get nothing while upload was success");
                    }
                    eState = AnalyseResult(Encoding.UTF8.GetString(data));
                }
                else
                {
                    m_strError = state.Exception.Message;
                    eState = Exception2State(state.Exception);
                }
            }
            catch (Exception e)
            {
                m_strError = e.Message;
                eState = Exception2State(e);
            }
            finally
            {
                SetState(eState);

                FinishUpload(eState);
                if (state != null)
                {
                    if (state.HttpWrap != null)
                    {
                        state.HttpWrap.Reset();
                        state.HttpWrap = null;
                    }
                }
                Finish();
            }
        }

        /// <summary>
        /// Adds post_time as local time in the form year_month_day_hour_minute_second with a
        /// 24-hour hour, overwriting any earlier value. Overrides that want this field should call
        /// the base version.
        /// </summary>
        public virtual void InitValues()
        {
            // 发布时间
            string key = "post_time";
            DateTime value = DateTime.Now;
            value = value.ToLocalTime();
            AddValue(key, new DataVariant(value.ToString("yyyy_MM_dd_HH_mm_ss")));
        }

        public virtual void InitHeaders()
        {

        }

        /// <summary>
        /// The base version ignores the reply and reports success.
        /// </summary>
        protected virtual UploadState AnalyseResult(string strRecieve)
        {

            return UploadState.UpState_Success;
        }

        protected virtual void FinishUpload(UploadState eState)
        {

        }
    }

    /// <summary>
    /// Owns the queue of waiting uploaders and the list of running async ones. Every method except
    /// CreateSyncJob locks the factory instance.
    /// </summary>
    public class UploadFactory
    {
        [Obsolete("Use CreateAsyncJob instead!")]
        public Guid CreateUploader(Type type, params object[] args)
        {
            // The job is only queued in m_Uploaders and not started here; it runs when Popup hands
            // it out or when an async completion frees a slot. If the created object is not an
            // Uploader, Guid.Empty is returned.
            lock (this)
            {
                Uploader pUploader = Activator.CreateInstance(type, args) as Uploader;
                if (pUploader == null)
                {
                    return Guid.Empty;
                }

                pUploader.InitValues();
                pUploader.InitHeaders();
                m_Uploaders.Add(pUploader);
                return pUploader.GetGuid();
            }
        }

        [Obsolete("Use CreateAsyncUploader<T> instead!")]
        public T CreateUploader<T>(params object[] args) where T : Uploader
        {
            lock (this)
            {
                T pUploader = Activator.CreateInstance(typeof(T), args) as T;
                if (pUploader == null)
                {
                    return null;
                }

                pUploader.InitValues();
                pUploader.InitHeaders();
                m_Uploaders.Add(pUploader);
                return pUploader;
            }
        }

        /// <summary>
        /// Runs on the caller's thread without locking and without being added to either list; a
        /// null argument is ignored.
        /// </summary>
        public void CreateSyncJob(Uploader uploader)
        {
            if (uploader != null)
            {
                uploader.InitValues();
                uploader.InitHeaders();
                uploader.Execute();
            }
        }

        /// <summary>
        /// Waiting jobs, handed out oldest first by Popup.
        /// </summary>
        protected List<Uploader> m_Uploaders = new List<Uploader>();

        protected List<Uploader> m_Uploadings = new List<Uploader>();

        /// <summary>
        /// With the default of 1, async uploads run one at a time.
        /// </summary>
        protected int m_nMaxCount = 1;

        public T CreateAsyncUploader<T>(params object[] args) where T : Uploader
        {
            lock (this)
            {
                try
                {
                    T pUploader = Activator.CreateInstance(typeof(T), args) as T;
                    if (pUploader == null)
                    {
                        return null;
                    }

                    pUploader.InitValues();
                    pUploader.InitHeaders();

                    // With a maximum of 1, the first call starts job A; a second call while A runs
                    // queues job B, and A's completion then starts B.
                    if (m_Uploadings.Count == m_nMaxCount)
                    {
                        m_Uploaders.Add(pUploader);
                    }
                    else
                    {
                        m_Uploadings.Add(pUploader);
                        pUploader.ExecuteAsync(OnEndAsyncOperation);
                    }
                    return pUploader;
                }
                catch (Exception e)
                {
                    StaticLogger.Error("[UploadFactory.CreateAsyncUploader] " + e.Message + "\n" + e.StackTrace);
                    return null;
                }
            }
        }

        /// <summary>
        /// Force-finishes both waiting and running jobs with the reason "exit" and then empties
        /// both lists.
        /// </summary>
        public void Clear()
        {
            lock (this)
            {
                for (int i = 0; i < m_Uploaders.Count; i++)
                {
                    m_Uploaders[i].ForceFinish("exit");

                }
                m_Uploaders.Clear();

                for (int i = 0; i < m_Uploadings.Count; i++)
                {
                    m_Uploadings[i].ForceFinish("exit");
                }
                m_Uploadings.Clear();
            }
        }

        /// <summary>
        /// Completion callback for every async job started here. It removes the finished job and,
        /// if a slot is free, starts the oldest queued job under the same lock.
        /// </summary>
        private void OnEndAsyncOperation(NetOperationBase inst)
        {
            lock (this)
            {
                m_Uploadings.Remove(inst as Uploader);

                if (m_Uploadings.Count < m_nMaxCount)
                {
                    Uploader uploader = Popup();
                    if (uploader != null)
                    {
                        m_Uploadings.Add(uploader);
                        uploader.ExecuteAsync(OnEndAsyncOperation);
                    }
                }
            }
        }

        /// <summary>
        /// Removes and returns the oldest waiting job without starting it, or null when the queue
        /// is empty.
        /// </summary>
        public Uploader Popup()
        {
            lock (this)
            {
                if (m_Uploaders.Count == 0)
                {
                    return null;
                }
                else
                {
                    Uploader uploader = m_Uploaders[0];
                    m_Uploaders.RemoveAt(0);
                    return uploader;
                }
            }
        }
    }
}
