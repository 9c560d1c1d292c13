/*
 * Uploads an object group: its properties taken from a JsonData object, its DataInfo serialized as
 * ext, and a JPEG thumbnail. The URL comes from URLconfig.UploadObjGroupInfoUrl, and Create hands
 * the constructor arguments to ThreadHelper.CreateUploader. InitValues sends m_Dic and the image.
 * AnalyseResult shows the result to the user through UIHelper and, on success, writes the returned
 * guid back into the group's DataInfo.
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
using MinoLix.Manager.ConfigMgr;

namespace MinoLix.Impl
{
	/// <summary>
	/// 上传打组信息
	/// </summary>
	internal class UploadObjGroupInfo : BaseEmUploader
	{
		private string m_strFilePath = "";
		private ObjectGroup m_ObjectGroup;
		private Dictionary<string, string> m_Dic = new Dictionary<string, string>();
		private JsonData m_jsonData;

		public UploadObjGroupInfo(ObjectGroup obj,string imagePath, JsonData jsonData) : base(TSingleton<URLconfig>.Instance().UploadObjGroupInfoUrl, 50000)
		{
			SetWriteTimeout(50000);
			SetReadTimeout(50000);
			
			m_strFilePath = imagePath;
			m_jsonData = jsonData;
			m_ObjectGroup = obj;
			// With a null group no fields are collected, so only the image is sent.
			if (m_ObjectGroup!=null)
			{
				// Each top-level key of jsonData becomes one form field, with its value as text. A
				// key named ext would make the later Add throw on the duplicate key.
				foreach (KeyValuePair<string,JsonData> KVP in m_jsonData.Inst_Object)
				{
					m_Dic.Add(KVP.Key, KVP.Value.ToString());
				}

				string jsonString = m_ObjectGroup.DataInfo.ToJson();

				m_Dic.Add("ext", jsonString);
			}
		}

		/// <summary>
		/// 上传时的数据部分初始化
		/// </summary>
		public override void InitValues()
		{
			base.InitValues();
			foreach (string key in m_Dic.Keys)
			{
				AddValue(key, new DataVariant(m_Dic[key]), true);
			}
			AddFile(m_strFilePath, "img", false, "image/jpeg");
		}

		protected override MinoLix.Network.UploadState AnalyseResult(string strRecieve)
		{
			try
			{
				JsonData jsonData = JsonMapper.ToObject(strRecieve);
				if (jsonData["errorcode"].ToString() == "0")
				{
					TSingleton<UIHelper>.Instance().LogMessage("打组上传成功", MinoLix.HUD.MessageColor.Black);
					if (m_ObjectGroup != null)
						m_ObjectGroup.DataInfo.Guid = jsonData["data"].ToString();
					return UploadState.UPLOAD_SUCCESS;
				}
				string tips = string.Format("打组上传失败(错误码{0}):{1}", 
					jsonData["errorcode"].ToString(),jsonData["msg"].ToString() );
				TSingleton<UIHelper>.Instance().LogMessage(tips, MinoLix.HUD.MessageColor.Black);
				return UploadState.UPLOAD_FAILED;
			}
			catch
			{
				TSingleton<UIHelper>.Instance().LogMessage("打组上传发生数据流异常，请稍后重试", MinoLix.HUD.MessageColor.Black);
				return UploadState.UPLOAD_FAILED;
			}
		}

        /// <summary>
        /// 创建一个序列等待线程
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="imagePath"></param>
        /// <param name="jsonData"></param>
        /// <returns></returns>
        public static UploadObjGroupInfo Create( ObjectGroup obj, string imagePath, JsonData jsonData )
        {
            return ThreadHelper.CreateUploader<UploadObjGroupInfo>(new object[]{obj, imagePath, jsonData});
        }
    }
}
