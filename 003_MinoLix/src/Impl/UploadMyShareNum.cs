/*
 * Posts to URLconfig.ShareNumUrl. When the reply's errorcode is "0", it stores data as the user's
 * share count through UserHelper.SetShareNum.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using LitJson;
using MinoLix.Core;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Game.Event;
using MinoLix.Network;
using MinoLix.Tool;


namespace MinoLix.Impl
{
    public class UploadMyShareNum : BaseEmUploader
    {
        /// <summary>
        /// Read from URLconfig at construction and copied into m_strUrl by the constructor.
        /// </summary>
        private string m_strShareNumUrl = TSingleton<URLconfig>.Instance().ShareNumUrl;
        public UploadMyShareNum(Dictionary<string, string>  pList)
        {
            SetWriteTimeout(5000);
            SetReadTimeout(5000);
			m_strUrl = m_strShareNumUrl;
        }

        protected override MinoLix.Network.UploadState AnalyseResult(string strRecieve)
        {
            if (strRecieve != null)
            {
                // Parse and conversion errors are not caught here and propagate out of this
                // method.
                JsonData d = JsonMapper.ToObject(strRecieve);
                if (d["errorcode"].ToString() == "0")
                {
                    TSingleton<UserHelper>.Instance().SetShareNum(Convert.ToInt32(d["data"].ToString()));
                    return UploadState.UPLOAD_SUCCESS;
                }
                else
                {
                    return UploadState.UPLOAD_FAILED;
                }
            }
            else
            {
                return UploadState.UPLOAD_FAILED;
            }
        }
    }
}
