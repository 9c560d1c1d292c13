/*
 * Downloads the server time from URLconfig.ServerTimeUrl with a 15 second timeout. PostDownload
 * runs after the transfer. A non-empty message means the transfer failed; otherwise the received
 * bytes are decoded as UTF-8 JSON and data.time is stored for GetTime.
 */
using System;
using System.Net;
using System.Text;

using LitJson;

using MinoLix.Network;
using MinoLix.Tool;
using MinoLix.Core;
using MinoLix.Manager.ConfigMgr;

namespace MinoLix.Impl
{
	class ServerTimeGetter : Downloader
	{
		/// <summary>
		/// Stays null until a reply with errorcode "0" arrives, so GetTime returns null before that
		/// and after any failure.
		/// </summary>
		private string m_strTime;

		public ServerTimeGetter()
		{
			m_nTimeout = 15000;
			m_strUrl = TSingleton<URLconfig>.Instance().ServerTimeUrl;
		}

		public static ServerTimeGetter CreateAsync()
		{
			return ThreadHelper.CreateNormalDownloader<ServerTimeGetter>();
		}

		public string GetTime()
		{
			return m_strTime;
		}

		protected override void PostDownload( string strMsg )
		{
			if (!string.IsNullOrEmpty(strMsg))
			{
				// A cancelled request is left silent; every other transfer failure is logged.
				if (m_HttpWrapper != null && m_HttpWrapper.GetExceptionCode() == WebExceptionStatus.RequestCanceled)
				{
					// cancel;
				}
				else
				{
					UnityEngine.Debug.LogError("[ServerTimeGetter] Failed to get server time: " + strMsg);
				}
			}
			else
			{
				try
				{
					byte[] receiveBytes = m_ReceiveBytes.ToArray();
					string strRecv = Encoding.UTF8.GetString(receiveBytes);
					JsonData jsonData = JsonMapper.ToObject(strRecv);
					if (jsonData["errorcode"].ToString() == "0")
					{
						m_strTime = jsonData["data"]["time"].ToString();
					}
					else
					{
						// A server-side error marks the download as failed and keeps the server's
						// message in m_strError.
						m_eState = DownloadState.DOWNLOAD_Failed;
						m_strError = jsonData["msg"].ToString();
						UnityEngine.Debug.LogError("[ServerTimeGetter] Failed to get server time: " + jsonData["msg"].ToString() + "(" + jsonData["errorcode"].ToString() + ")");
					}
				}
				catch (Exception e)
				{
					m_eState = DownloadState.DOWNLOAD_EXCEPTION;
					UnityEngine.Debug.LogError("[ServerTimeGetter] analyse received data error: " + e.Message + "\n" + e.StackTrace);
				}
			}
		}
	}
}
