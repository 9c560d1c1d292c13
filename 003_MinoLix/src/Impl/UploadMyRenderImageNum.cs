/*
 * Posts the given parameters to URLconfig.ImageNumUrl and stores the render-image count from the
 * reply in UserHelper. The constructor keeps the parameter dictionary, and InitValues sends each
 * pair as a form value. When errorcode is "0", AnalyseResult parses data as an int.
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
    public class UploadMyRenderImageNum : BaseEmUploader
    {
        protected Dictionary<string, string> m_Parameter;
        /// <summary>
        /// Read from URLconfig when the instance is created, before the constructor body copies it
        /// into m_strUrl.
        /// </summary>
        private string m_strImageNumUrl = TSingleton<URLconfig>.Instance().ImageNumUrl;
        public UploadMyRenderImageNum(Dictionary<string, string>  pList)
        {
            SetWriteTimeout(5000);
            SetReadTimeout(5000);
            m_strUrl = m_strImageNumUrl;
            m_Parameter = pList;

        }

        public override void InitValues()
        {
            base.InitValues();
            foreach (string key in m_Parameter.Keys)
            {
                AddValue(key, new DataVariant(m_Parameter[key]), true);
            }

        }

        protected override MinoLix.Network.UploadState AnalyseResult(string strRecieve)
        {
            if (strRecieve != null)
            {
                // There is no try block, so a malformed reply or non-numeric data throws out of
                // this method.
                JsonData d = JsonMapper.ToObject(strRecieve);
                if (d["errorcode"].ToString() == "0")
                {
                    TSingleton<UserHelper>.Instance().SetRenderImageNum(Convert.ToInt32(d["data"].ToString()));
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
