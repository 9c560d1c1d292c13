/*
 * Uploads a new tile style with its image. It writes the guid the server assigns back into the
 * caller's TileStyleInfo, which the Info property also exposes. On failure only the server message
 * is kept, in m_strError.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using LitJson;
using MinoLix.Core;
using MinoLix.UIMgr;
using MinoLix.Network;
using MinoLix.Tool;


namespace MinoLix.Impl
{
	/// <summary>
	/// 上传贴砖款式
	/// </summary>
	public class UploadTileStyle : BaseEmUploader
	{
		private DatabaseTableObj.TileStyleInfo m_info;

		/// <summary>
		/// 构造函数 - 设置上传地址，以及连接时间
		/// </summary>
		public UploadTileStyle(string url, DatabaseTableObj.TileStyleInfo info) : base(url, 50000)
		{
			SetWriteTimeout(50000);
			SetReadTimeout(50000);

			m_info = info;
		}

		/// <summary>
		/// 初始化自定义的 表单数据(如果需要)和 图片上传(如果需要)
		/// </summary>
		public override void InitValues()
		{
			base.InitValues();
			AddValue("title", new DataVariant(m_info.Title), true);
			AddValue("type", new DataVariant(m_info.TileType), true);
			AddValue("style", new DataVariant(m_info.StyleId), true);
			AddValue("brand", new DataVariant(m_info.BrandId), true);
			// Width and height are scaled by 1000 and sent as whole numbers, so 0.6 becomes "600".
			string strW = (m_info.Width * 1000).ToString("f0");
			string strH = (m_info.Height * 1000).ToString("f0");
			AddValue("width", new DataVariant(strW), true);
			AddValue("height", new DataVariant(strH), true);
			AddValue("ext", new DataVariant(m_info.Ext), true);
			AddFile(m_info.ImgPath, "img", true, "image/jpeg");
		}

		public MinoLix.DatabaseTableObj.TileStyleInfo Info
		{
			get { return m_info; }
		}

		protected override UploadState AnalyseResult(string strRecieve)
		{
			// There is no try block, so a malformed reply throws out of this method.
			JsonData jsonData = JsonMapper.ToObject(strRecieve);
			if (jsonData["errorcode"].ToString() == "0")
			{
				m_info.Guid = jsonData["data"].ToString();
				return UploadState.UPLOAD_SUCCESS;
			}
			else
			{
				m_strError = jsonData["msg"].ToString();
				return UploadState.UPLOAD_FAILED;
			}
		}
	}
}
