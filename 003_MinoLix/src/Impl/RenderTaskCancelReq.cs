/*
 * Sends a cancel request for one or more render tasks. The constructor stores the task guids and
 * InitValues joins them into a single comma-separated "guid" form field. AnalyseResult turns the
 * JSON reply into an UploadState and records the server's error code and message when errorcode is
 * not "0". PostRequest builds the request through ThreadHelper.CreateUploader.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using LitJson;
using MinoLix.Core;
using MinoLix.UIMgr;
using MinoLix.Render;
using MinoLix.Network;
using MinoLix.Tool;

namespace MinoLix.Impl
{
	/// <summary>
	/// 发送取消渲染请求
	/// </summary>
	public class RenderTaskCancelReq : BaseEmUploader
	{
		/// <summary>
		/// Holds the guids given to the constructor; GetGuids returns this same array.
		/// </summary>
		protected string[] m_guids;

		protected int m_nErrorcode;

		protected string m_strErrorMsg = string.Empty;

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="url"></param>
		/// <param name="guids"></param>
		public RenderTaskCancelReq(string url, params string[] guids) : base(url, 5000)
		{
			m_strUrl = url;
			m_nTimeout = 5000;
			m_nReadTimeout = 10000;
			m_nWriteTimeout = 10000;
			m_guids = guids;
		}

		public override void InitValues()
		{
			base.InitValues();
			// With guids {"a","b"} the field value sent is "a,b".
			string compName = string.Join(",", m_guids);
			AddValue("guid", new DataVariant(compName), true);
		}

		/// <summary>
		/// 获取任务guid数组
		/// </summary>
		/// <returns></returns>
		public string[] GetGuids()
		{
			return m_guids;
		}

		/// <summary>
		/// 获取上传错误码
		/// </summary>
		/// <returns></returns>
		public int GetErrorCode()
		{
			// Reads the code under a lock on this instance; SetErrorCode takes the same lock.
			lock (this)
			{
				return m_nErrorcode;
			}
		}

		public void SetErrorCode(int nErrorCode)
		{
			lock (this)
			{
				m_nErrorcode = nErrorCode;
			}
		}

		protected override MinoLix.Network.UploadState AnalyseResult(string strRecieve)
		{
			if (strRecieve != null)
			{
				try
				{
					JsonData d = JsonMapper.ToObject(strRecieve);
					// The errorcode is compared as text, so a reply of 0 counts as success whether
					// it is a number or a string.
					if (d["errorcode"].ToString() == "0")
					{
						return UploadState.UPLOAD_SUCCESS;
					}
					else
					{
						// A non-numeric errorcode makes Convert.ToInt32 throw, and the catch below
						// turns that into UPLOAD_EXCEPTION.
						m_nErrorcode = Convert.ToInt32(d["errorcode"].ToString());
						m_strErrorMsg = d["msg"].ToString();
						return UploadState.UPLOAD_FAILED;
					}
				}
				catch (Exception e)
				{
					Debug.LogError("RenderTaskCancelReq::  " + e.Message);
					return UploadState.UPLOAD_EXCEPTION;
				}
			}
			else
			{
				return UploadState.UPLOAD_FAILED;
			}
		}

        public static RenderTaskCancelReq PostRequest(string url, params string[] guids)
        {
            // The arguments go into an object array in the constructor's order (url, guids).
            return MinoLix.Tool.ThreadHelper.CreateUploader<RenderTaskCancelReq>(new object[]{url, guids});
        }
	}
}
