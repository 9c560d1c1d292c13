/*
 * Uploads a group as form fields plus a JPEG image. The constructor gathers title, type, an
 * optional brand and the ext JSON into m_Dic. InitValues turns each entry into a form value and
 * attaches the image as "img". AnalyseResult maps the JSON reply to an UploadState and keeps the
 * server's error code and message on failure. All timeouts are 50 seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using LitJson;
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.UIMgr;
using MinoLix.Network;
using MinoLix.Tool;
using MinoLix.Game.Event;

namespace MinoLix.Impl
{
	/// <summary>
	/// 族上传
	/// </summary>
	internal class UploadGroupInfo : BaseEmUploader
	{
		protected int m_nErrorcode;
		/// <summary>
		/// Maps field names to values. When brand is null or empty it is left out entirely rather
		/// than sent blank.
		/// </summary>
		protected Dictionary<string, string> m_Dic = new Dictionary<string, string>();
		private string m_strFilePath;

		public UploadGroupInfo(string url, string name, string type, string brand, string jsonString, string imagePath) : base(url, 50000)
		{
			SetWriteTimeout(50000);
			SetReadTimeout(50000);
			m_strFilePath = imagePath;
			m_Dic.Add("title", name);
			m_Dic.Add("type", type);
			if (!String.IsNullOrEmpty(brand)) { m_Dic.Add("brand", brand); }
			// When jsonString is longer than 5000 characters, the constructor throws so no
			// request is built. A null jsonString throws here.
			if (jsonString.Length > 5000)
			{
                Debug.LogError("上传部件数量超出限制");
				throw new ArgumentException("上传部件数量超出限制", "jsonString");
			}
			m_Dic.Add("ext", jsonString);
		}

		public override void InitValues()
		{
			base.InitValues();
			foreach (string key in m_Dic.Keys)
			{
				AddValue(key, new DataVariant(m_Dic[key]), true);
			}
			AddFile(m_strFilePath, "img", false, "image/jpeg");
		}

		protected override UploadState AnalyseResult(string strRecieve)
		{
			// There is no try block, so any parse exception propagates out of this method.
			JsonData jsonData = JsonMapper.ToObject(strRecieve);
			if (jsonData["errorcode"].ToString() == "0")
			{
				return UploadState.UPLOAD_SUCCESS;
			}
			Debug.Log("errorcode:" + jsonData["errorcode"].ToString() + "_msg:" + jsonData["msg"].ToString());
			m_nErrorcode = Convert.ToInt32(jsonData["errorcode"].ToString());
			m_strError = jsonData["msg"].ToString();
			return UploadState.UPLOAD_FAILED;
		}

		/// <summary>
		/// Overridden with an empty body, so finishing the upload triggers nothing here.
		/// </summary>
		protected override void FinishUpload(UploadState eState)
		{

		}

		public int GetErrorcode()
		{
			return m_nErrorcode;
		}
	}
}
