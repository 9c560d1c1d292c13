/*
 * Fetches the list of preset room names and writes it into a HouseSettingModel. The constructor
 * keeps the model and sets the timeouts. AnalyseResult copies each entry of the reply's "data"
 * array as a string into a new list and hands that list to SetPresetRoomNames. PostRequest
 * forwards an object array, which must follow the constructor order (url, model), to
 * ThreadHelper.CreateUploader.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using LitJson;
using MinoLix.Core;
using MinoLix.UIMgr;
using MinoLix.Network;
using MinoLix.Tool;
using MinoLix.Setting;

using MinoLix.Game.Event;

namespace MinoLix.Impl
{
    internal class RoomNameRequest : BaseEmUploader
    {
        /// <summary>
        /// Holds the numeric errorcode of a reply whose errorcode was not "0".
        /// </summary>
        protected int m_nErrorcode;
        protected HouseSettingModel m_model;
        protected RoomNameListEvent m_event;

        public RoomNameRequest( string url, HouseSettingModel model ) : base( url, 5000 )
        {
            m_strUrl = url;
            m_nTimeout = 5000;
            m_nReadTimeout = 10000;
            m_nWriteTimeout = 10000;
            m_model = model;
        }

        protected override MinoLix.Network.UploadState AnalyseResult( string strRecieve )
        {
            if (strRecieve != null)
            {
                try
                {
					List<string> names = new List<string>();
                    JsonData d = JsonMapper.ToObject(strRecieve);

                    if (d["errorcode"].ToString() == "0")
                    {
						// The model is updated only after every entry has been read, so an entry
						// that throws leaves the model's earlier room names untouched.
						for (int i = 0; i < d["data"].Count; i++)
						{
							names.Add(d["data"][i].ToString());
						}

						m_model.SetPresetRoomNames( names );

                        return UploadState.UPLOAD_SUCCESS;
                    }
                    else
                    {
						m_nErrorcode = System.Convert.ToInt32(d["errorcode"].ToString());
						return UploadState.UPLOAD_FAILED;
                    }
                    
                }
                catch (Exception e)
                {
                    Debug.Log("GoodsListRequest::  " + e.Message);
                    return UploadState.UPLOAD_EXCEPTION;
                }
            }
            else
            {
                return UploadState.UPLOAD_FAILED;
            }
        }

		/// <summary>
		/// Returns nothing, so callers cannot keep the uploader. The object array must match the
		/// constructor, for example {url, model}.
		/// </summary>
		public static void PostRequest( object[] obj )
		{
			ThreadHelper.CreateUploader<RoomNameRequest>( obj );
		}
    }
}
