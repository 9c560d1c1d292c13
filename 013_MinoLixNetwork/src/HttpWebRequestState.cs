/*
 * Holds one request's data as it passes between the caller and the native callbacks in
 * EmWebRequest: the request, its wrapper, three callback delegates, the byte counters, the result
 * bytes and any exception. Apart from the LBytesRead setter, the properties only store and return
 * their fields.
 */
using System;


using System.Collections.Generic;


using System.Net;

namespace MinoLix.Network
{
    /// <summary>
    ///  对回调函数的封装
    /// </summary>
    public class HttpWebRequestState
    {
        /// <summary>
        /// Holds the value LBytesRead had before its most recent assignment.
        /// </summary>
        private long m_lBytesBeforeRead = 0;
        private OnResponseInfo cbOnResponse = null;

        private OnProgressChanged cbOnProgress = null;

        private OnFinished cbOnFinished = null;

        private HttpWrapper httpWrap;

        private HttpWebRequest m_request;

        private long lTotalBytes=0;

        private long lBytesRead=0;

        private string strStatusDesc = "";
        private byte[] buffer;

        /// <summary>
        /// Starts as an empty list, and OnFinished replaces it only when the received length
        /// matches the total. An empty list therefore means no body was accepted.
        /// </summary>
        private List<byte> arrResult = new List<byte>();

        /// <summary>
        /// Stays null unless OnFinished records a CURL error or a failure.
        /// </summary>
        private Exception exception;

        public long LBytesRead
        {

            get { return lBytesRead; }

            // For example, if LBytesRead holds 4096 and is then set to 8192, LBytesBeforeRead
            // becomes 4096, so the difference shows 4096 new bytes.
            set { m_lBytesBeforeRead = lBytesRead; lBytesRead = value; }

        }

        public long LTotalBytes
        {

            get { return lTotalBytes; }

            set { lTotalBytes = value; }

        }

        public string StrStatusDesc
        {

            get { return strStatusDesc; }

            set { strStatusDesc = value; }

        }

        public Exception Exception
        {

            get { return exception; }

            set { exception = value; }

        }

        public List<byte> ArrResult
        {
            get { return arrResult; }

            set { arrResult = value; }
        }

        public byte[] Buffer
        {
            get { return buffer; }
            set { buffer = value; }
        }

        public HttpWebRequest Request
        {
            get { return m_request; }
            set{ m_request = value; }
        }

        public HttpWrapper HttpWrap
        {
            get { return httpWrap; }
            set { httpWrap = value; }
        }

        public OnFinished CbOnFinished
        {
            get { return cbOnFinished; }
            set { cbOnFinished = value; }
        }

        public OnProgressChanged CbOnProgress
        {
            get { return cbOnProgress; }
            set { cbOnProgress = value; }
        }

        public OnResponseInfo CbOnResponse
        {
            get { return cbOnResponse; }
            set { cbOnResponse = value; }
        }

        public long LBytesBeforeRead
        {
            get { return m_lBytesBeforeRead; }
            set { m_lBytesBeforeRead = value; }
        }
        
    }
}
