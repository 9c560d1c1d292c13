/*
 * Holds the settings of a web request identified by an integer ID and lets it be aborted through
 * EmWebRequest. Instances come only from Create, which stores the URL. Setting Accept,
 * ContentLength, ContentType, Expect, Referer, TransferEncoding or UserAgent also writes the value
 * into Headers under its standard HTTP header name. Method, Connection, IfModifiedSince, Timeout
 * and KeepAlive are only stored in fields.
 */
using System;
using System.Collections.Generic;

namespace MinoLix.Network
{
	/**
	 * use the HttpWebRequest class to do the http request operations
	 * */
	public class HttpWebRequest
    {
		private HttpWebRequest()
        {
        }

		public static HttpWebRequest Create(string url)
        {
			HttpWebRequest req = new HttpWebRequest();
			req.m_strUrl = url;
			return req;
		}

		private int			m_nId;
		private string		m_strUrl = "";
		private string		m_strMethod = "";
		private string		m_strAccept = "";
		private string		m_strConnection = "";
		private long		m_lContentLength;
		private string		m_strContentType = "";
		private string		m_strExcept = "";
		/// <summary>
		/// Defaults to the moment the object was created.
		/// </summary>
		private DateTime	m_time = DateTime.Now;
		private string		m_strReferer = "";
		private string		m_strTransferEncoding = "";
		private string		m_strUserAgent = "";
		private int			m_nTimeout;
		private bool		m_bKeepAlive;
		/// <summary>
		/// Setting a mirrored property again overwrites its single entry; setting ContentLength to
		/// 512 twice leaves one "Content-Length" entry of "512".
		/// </summary>
		private Dictionary<string, string> m_Headers = new Dictionary<string, string>();

		public string Method
		{
			get { return m_strMethod; }
			set { m_strMethod = value; }
		}

		public string Accept
		{
			get { return m_strAccept; }
			set { m_strAccept = value; m_Headers["Accept"] = m_strAccept; }
		}

		public string Connection
		{
			get { return m_strConnection; }
			set { m_strConnection = value; }
		}

		public long ContentLength
		{
			get { return m_lContentLength; }
			set { m_lContentLength = value; m_Headers["Content-Length"] = m_lContentLength.ToString(); }
		}

		public string ContentType
		{
			get { return m_strContentType; }
			set { m_strContentType = value; m_Headers["Content-Type"] = m_strContentType; }
		}

		public string Expect
		{
			get { return m_strExcept; }
			set { m_strExcept = value; m_Headers["Expect"] = m_strExcept; }
		}

		public DateTime IfModifiedSince
		{
			get { return m_time; }
			set { m_time = value; }
		}

		public string Referer
		{
			get { return m_strReferer; }
			set { m_strReferer = value; m_Headers["Referer"] = m_strReferer; }
		}

		public string TransferEncoding
		{
			get { return m_strTransferEncoding; }
			set { m_strTransferEncoding = value; m_Headers["Transfer-Encoding"] = m_strTransferEncoding; }
		}

		public string UserAgent
		{
			get { return m_strUserAgent; }
			set { m_strUserAgent = value; m_Headers["User-Agent"] = m_strUserAgent; }
		}

		public int Timeout
		{
			get { return m_nTimeout; }
			set { m_nTimeout = value; }
		}

		public bool KeepAlive
		{
			get { return m_bKeepAlive; }
			set { m_bKeepAlive = value; }
		}

		public Dictionary<string, string> Headers
		{
			// Returns the same dictionary the setters write to, so callers can add headers that no
			// property covers.
			get { return m_Headers; }
		}

        public void Abort()
        {
			// Uses whatever ID was assigned; until ID is set it is 0.
			EmWebRequest.AbortWebRequest(m_nId);
        }

		public int ID
		{
			get { return m_nId; }
			set { m_nId = value; }
		}
	}
}
