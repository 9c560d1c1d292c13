/*
 * Uploads a saved house file together with its metadata and reports the outcome through an
 * UploadHouseFileEvent. The constructor copies fields from the HouseInfo and the event into m_Dic.
 * InitValues sends those as form values and attaches the file at m_strSavePath as "file".
 * AnalyseResult fills the event on success, and FinishUpload marks any failure on the event and
 * then dispatches it through EventDispatcher in every case.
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
using MinoLix.Game.Event;
using MinoLix.Game.HouseManager;

namespace MinoLix.Impl
{
	/// <summary>
	/// 上传户型文件
	/// </summary>
	internal class UploadHouseFile : BaseEmUploader
	{
		protected int m_nErrorcode;
		protected Dictionary<string, string> m_Dic = new Dictionary<string, string>();
		/// <summary>
		/// The caller's event object, dispatched at the end. It carries the success flag, the error
		/// message and, for a new house, the guid the server assigns.
		/// </summary>
		protected UploadHouseFileEvent eventBase;
		protected HouseInfo m_HouseInfo;

		public UploadHouseFile( string url, HouseInfo houseInfo, string guid, string imageData, UploadHouseFileEvent eb ) : base( url, 50000 )
		{
			eventBase = eb;
			m_HouseInfo = houseInfo;

			SetWriteTimeout( 50000 );
			SetReadTimeout( 50000 );
			m_Dic.Add( "guid", guid );
			m_Dic.Add("title", m_HouseInfo.m_strName);
			m_Dic.Add( "city", m_HouseInfo.m_strCity );
			m_Dic.Add( "img", imageData );
			// Area is sent with two decimals, so 85.456 becomes "85.46".
			m_Dic.Add( "area", m_HouseInfo.m_fArea.ToString("f2"));
			m_Dic.Add( "room", m_HouseInfo.m_nRoomCount.ToString() );

			m_Dic.Add( "loc0", m_HouseInfo.m_strProvinceId );//ProvinceId
			m_Dic.Add( "loc1", m_HouseInfo.m_strCityId );
			m_Dic.Add( "loc2", m_HouseInfo.m_strCityAreaId );//CityAreaId

			m_Dic.Add( "loupan_title", m_HouseInfo.m_strCommunity );
			m_Dic.Add( "floor_count", eventBase.m_floorCount.ToString() );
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
			AddFile(m_HouseInfo.m_strSavePath, "file", false, "application/octet-stream");
		}

        /// <summary>
        /// 分析上传结果
        /// </summary>
        /// <param name="strRecieve"></param>
        /// <returns></returns>
		protected override UploadState AnalyseResult(string strRecieve)
		{
			JsonData jsonData = JsonMapper.ToObject(strRecieve);
			if (jsonData["errorcode"].ToString() == "0")
			{
                // Only a house whose IsNew check is true takes the server's data value as its
                // guid; an existing house keeps its own guid.
                if ( eventBase.m_OldHouseInfo.IsNew() )
				{
					eventBase.m_strHouseGuid = jsonData["data"].ToString();
				}

				eventBase.m_bSuccess = true;
				return UploadState.UPLOAD_SUCCESS;
            }
            Debug.Log("errorcode:" + jsonData["errorcode"].ToString() + "_msg:" + jsonData["msg"].ToString());
			m_nErrorcode = System.Convert.ToInt32(jsonData["errorcode"].ToString());
			m_strError = jsonData["msg"].ToString();
			return UploadState.UPLOAD_FAILED;
		}

		protected override void FinishUpload(MinoLix.Network.UploadState eState)
		{
			// Any non-success state, including a failure already returned from AnalyseResult,
			// copies m_strError onto the event before the dispatch below, which runs for every
			// outcome.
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
