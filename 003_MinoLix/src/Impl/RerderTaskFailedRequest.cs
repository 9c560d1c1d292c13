/*
 * Reports one render task, identified by its guid, as failed. InitValues sends the guid as a form
 * field, and AnalyseResult logs the outcome and returns success only for errorcode "0".
 * PostRequest creates the request through ThreadHelper.CreateUploader.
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
	/// 失败渲染请求
	/// </summary>
	public class RerderTaskFailedRequest : BaseEmUploader
	{
		private string m_guid;

		public RerderTaskFailedRequest(string url, string guid) : base(url, 5000)
		{
			m_guid = guid;
		}

		public override void InitValues()
		{
			base.InitValues();
			AddValue("guid", new DataVariant(m_guid), true);
		}

		protected override MinoLix.Network.UploadState AnalyseResult(string strRecieve)
		{
			// A null or empty reply and a reply whose errorcode is not "0" both fall through to
			// the failure log below.
			if (!string.IsNullOrEmpty(strRecieve))
			{
				try
				{
					JsonData d = JsonMapper.ToObject(strRecieve);
					if (d["errorcode"].ToString() == "0")
					{
						Debug.LogWarning("渲染失败请求成功！ Guid ：" + m_guid);
						return UploadState.UPLOAD_SUCCESS;
					}
				}
				catch (Exception e)
				{
					// A parse error or a missing errorcode key ends here as UPLOAD_EXCEPTION
					// instead of UPLOAD_FAILED.
					Debug.LogError("RerderTaskFailedRequest::  " + e.Message);
					return UploadState.UPLOAD_EXCEPTION;
				}
			}
			Debug.LogWarning("渲染失败请求失败！ Guid ：" + m_guid);
			return UploadState.UPLOAD_FAILED;
		}

        public static RerderTaskFailedRequest PostRequest(string url, string guid)
        {
            return MinoLix.Tool.ThreadHelper.CreateUploader<RerderTaskFailedRequest>(new object[]{url, guid});
        }
	}
}
