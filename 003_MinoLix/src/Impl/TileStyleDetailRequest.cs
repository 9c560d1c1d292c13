/*
 * Asks the server for the details of one tile style, identified by its Guid, and fills them into
 * the TileStyleInfo object the caller passed in. PostRequest takes the URL from
 * URLconfig.TileStyleDetailUrl and InitValues sends the Guid. AnalyseResult copies ext, type,
 * style and brand from the reply's data onto that object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using LitJson;
using MinoLix.Core;
using MinoLix.UIMgr;
using MinoLix.Network;
using MinoLix.Tool;
using MinoLix.Manager.ConfigMgr;

namespace MinoLix.Impl
{
	/// <summary>
	/// 请求贴砖款式详细信息
	/// </summary>
	internal class TileStyleDetailRequest : BaseEmUploader
	{
		/// <summary>
		/// This is the caller's own object, and GetTileStyleInfo returns this same reference, so
		/// fields written by AnalyseResult are visible through either one.
		/// </summary>
		private MinoLix.DatabaseTableObj.TileStyleInfo m_tileStyleInfo;

		public TileStyleDetailRequest(string url, MinoLix.DatabaseTableObj.TileStyleInfo info) : base(url, 5000)
		{
			m_tileStyleInfo = info;
		}

		public override void InitValues()
		{
			base.InitValues();
			AddValue("guid", new DataVariant(m_tileStyleInfo.Guid), true);
		}

		/// <summary>
		/// 获取贴砖信息
		/// </summary>
		/// <returns></returns>
		public MinoLix.DatabaseTableObj.TileStyleInfo GetTileStyleInfo()
		{
			return m_tileStyleInfo;
		}

		protected override MinoLix.Network.UploadState AnalyseResult(string strRecieve)
		{
			if (strRecieve != null)
			{
				try
				{
					JsonData result = JsonMapper.ToObject(strRecieve);
					if (result["errorcode"].ToString() == "0")
					{
						JsonData data = result["data"];
						m_tileStyleInfo.Ext = data["ext"].ToString();
						m_tileStyleInfo.TileType = data["type"].ToString();
						m_tileStyleInfo.StyleId = data["style"].ToString();
						m_tileStyleInfo.BrandId = data["brand"].ToString();
						return UploadState.UPLOAD_SUCCESS;
					}
					else
					{
						m_strError = result["msg"].ToString();
						return UploadState.UPLOAD_FAILED;
					}
				}
				catch (Exception e)
				{
					// The exception is only logged and control falls through to UPLOAD_FAILED.
					// Fields copied before the throw stay set on the object.
					Debug.LogError("TileStyleInfoRequest::  " + e.Message);
				}
			}
			return UploadState.UPLOAD_FAILED;
		}

		public static TileStyleDetailRequest PostRequest(MinoLix.DatabaseTableObj.TileStyleInfo info)
		{
			return ThreadHelper.CreateUploader<TileStyleDetailRequest>(TSingleton<URLconfig>.Instance().TileStyleDetailUrl, info);
		}
	}
}
