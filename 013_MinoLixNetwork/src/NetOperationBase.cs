using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using MinoLix.Core.IO;
using MinoLix.Core;

namespace MinoLix.Network
{
    /// <summary>
    /// The callback receives the operation that just finished.
    /// </summary>
    public delegate void OnEndAsyncOperation(NetOperationBase inst);

    /// <summary>
    /// One network job: its url, timeouts and error, and the finish that ends it exactly once.
    /// Finish may come from a request's worker thread while the main thread polls IsFinished.
    /// </summary>
    public abstract class NetOperationBase
    {
        protected HttpWrapper m_HttpWrapper;
        protected string m_strUrl = "";
        protected string m_strError = "";
        protected int m_nTimeout;
        protected int m_nReadTimeout;
        protected Guid m_Guid = Guid.NewGuid();

        private OnEndAsyncOperation m_Callback;
        private DateTime m_StartTime = DateTime.Now;
        private volatile bool m_bFinished;

        public abstract void Execute();

        public abstract void ExecuteAsync(OnEndAsyncOperation callback);

        public string GetName()
        {
            return GetType().Name;
        }

        public Guid GetGuid()
        {
            return m_Guid;
        }

        public string GetErrorMsg()
        {
            lock (this)
            {
                return m_strError;
            }
        }

        public void SetReadTimeout(int nTimeout)
        {
            m_nReadTimeout = nTimeout;
        }

        public virtual bool IsFinished()
        {
            return m_bFinished;
        }

        /// <summary>
        /// True once more than nMilliseconds have passed since Start.
        /// </summary>
        public bool IsTimeout(int nMilliseconds)
        {
            return (DateTime.Now - m_StartTime).TotalMilliseconds > nMilliseconds;
        }

        protected void Start(OnEndAsyncOperation callback)
        {
            lock (this)
            {
                m_Callback = callback;
                m_StartTime = DateTime.Now;
                m_strError = "";
                m_bFinished = false;
            }
        }

        /// <summary>
        /// Only the first call marks the job finished and calls back; later ones (the request's
        /// own finish after a ForceFinish) do nothing.
        /// </summary>
        protected void Finish()
        {
            OnEndAsyncOperation callback;
            lock (this)
            {
                if (m_bFinished)
                {
                    return;
                }
                m_bFinished = true;
                callback = m_Callback;
                m_Callback = null;
            }
            if (callback != null)
            {
                callback(this);
            }
        }

        /// <summary>
        /// Ends the job now with strError, aborting its request if one is running.
        /// </summary>
        public virtual void ForceFinish(string strError)
        {
            m_strError = strError;
            HttpWrapper wrapper = m_HttpWrapper;
            if (wrapper != null)
            {
                wrapper.Abort();
            }
            Finish();
        }

        /// <summary>
        /// Releases the request; a request still running is aborted.
        /// </summary>
        public void Reset()
        {
            HttpWrapper wrapper = m_HttpWrapper;
            m_HttpWrapper = null;
            if (wrapper != null)
            {
                wrapper.Reset();
            }
        }

        internal virtual void OnProgressChanged(float fProgress, int nTotalLength)
        {
        }
    }
}
