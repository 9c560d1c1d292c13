/*
 * Uploads the program file of a house with its metadata and reports back through an
 * UploadHouseFileEvent. The constructor builds m_Dic from the HouseInfo and adds hx_guid only for
 * a new house. InitValues sends those entries as form values plus the file at m_strSavePath.
 * AnalyseResult records the server guid and may open the goods list in a browser. FinishUpload
 * marks failure on the event and dispatches it in every case.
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
using MinoLix.Setting;
using MinoLix.Edit3D;
using MinoLix.Game.HouseManager;
using MinoLix.Game.Event;
using MinoLix.Manager.ConfigMgr;

namespace MinoLix.Impl
{
	/// <summary>
	/// 上传后台户型使用程序文件
	/// </summary>
	internal class UploadHouseProgramFile : BaseEmUploader
	{
		private string m_strFilePath;

		protected int m_nErrorcode;
		protected Dictionary<string, string> m_Dic = new Dictionary<string, string>();
		protected HouseInfo m_HouseInfo;
		private UploadHouseFileEvent eventBase;
		/// <summary>
		/// Starts as the guid passed in. For a new house it is replaced by the server's guid, so
		/// the goods-list URL below uses the server-assigned guid when one came back.
		/// </summary>
		private string m_HouseGuid;

		public UploadHouseProgramFile( string url, HouseInfo info, string guid, string imageData, UploadHouseFileEvent eb ) : base(url, 50000)
		{
			m_HouseInfo = info;
			eventBase = eb;

			SetWriteTimeout( 50000 );
			SetReadTimeout( 50000 );
			m_Dic.Add( "guid", guid );
			m_Dic.Add( "title", m_HouseInfo.m_strName );
			// Area is sent with three decimals here, so 85.4567 becomes "85.457".
			m_Dic.Add( "area", m_HouseInfo.m_fArea.ToString("f3") );
			m_Dic.Add( "room", m_HouseInfo.m_nRoomCount.ToString() );

			m_Dic.Add( "loc0", m_HouseInfo.m_strProvinceId );
			m_Dic.Add( "loc1", m_HouseInfo.m_strCityId );
			m_Dic.Add( "loc2", m_HouseInfo.m_strCityAreaId );

			m_Dic.Add( "desc", m_HouseInfo.m_strDesc );

			if (eventBase.m_OldHouseInfo.IsNew())
				m_Dic.Add("hx_guid", m_HouseInfo.m_strHouseGuid );
			

			m_Dic.Add( "img", imageData );

			m_strFilePath = m_HouseInfo.m_strSavePath;

			m_HouseGuid = guid;
		}

		/// <summary>
		/// 上传时的数据部分初始化
		/// </summary>
		public override void InitValues()
		{
			base.InitValues();
			foreach ( string key in m_Dic.Keys )
			{
				AddValue( key, new DataVariant(m_Dic[key]), true );
			}

			AddFile(m_strFilePath, "file", false, "application/octet-stream");
		}

		protected override MinoLix.Network.UploadState AnalyseResult(string strRecieve)
		{
			JsonData jsonData = JsonMapper.ToObject(strRecieve);
			if (jsonData["errorcode"].ToString() == "0")
			{
				if( eventBase.m_OldHouseInfo.IsNew() )
				{
					eventBase.m_strHouseGuid = jsonData["data"].ToString();
					m_HouseGuid = jsonData["data"].ToString();
                    
                }

				
				eventBase.m_bSuccess = true;
				// The OpenOrder flag on the Edit3D model asks for the goods list once. The page
				// opens with this house's guid appended as a query parameter, and the flag is then
				// cleared so the next upload does not reopen it.
				if (TSingleton<UIController>.Instance().GetModel<Edit3DView, Edit3DModel>().OpenOrder)
				{
					string url = TSingleton<URLconfig>.Instance().GoodsListUrl + "&guid=" + m_HouseGuid;
					TSingleton<WebBrowser>.Instance().Open(url);
					TSingleton<UIController>.Instance().GetModel<Edit3DView, Edit3DModel>().OpenOrder = false;
				}
				return UploadState.UPLOAD_SUCCESS;
			}
			else
			{
				Debug.Log("errorcode:" + jsonData["errorcode"].ToString() + "_msg:" + jsonData["msg"].ToString());
				m_nErrorcode = System.Convert.ToInt32(jsonData["errorcode"].ToString());
				m_strError = jsonData["msg"].ToString();
				// The flag is cleared on failure as well, so a pending order request does not
				// carry over to a later upload.
				TSingleton<UIController>.Instance().GetModel<Edit3DView, Edit3DModel>().OpenOrder = false;
				return UploadState.UPLOAD_FAILED;
			}
		}

		protected override void FinishUpload(UploadState eState)
		{
			if (eState != UploadState.UPLOAD_SUCCESS)
			{
				eventBase.m_strErrorMessage = m_strError;
				eventBase.m_bSuccess = false;
			}

            TSingleton<EventDispatcher>.Instance().DispatchEvent(eventBase);
        }

		public int GetErrorcode()
		{
			return m_nErrorcode;
		}
	}
}
