/*
 * Asks the server for a back-stage address, posting an optional callback address as "backurl".
 * AnalyseResult stores the "data" string of a successful reply, and GetBackUrl returns that stored
 * server value, not the callback passed in. PostBackStageRequest sends the request to the URL that
 * URLconfig's GetssourlUrl supplies.
 */
using MinoLix.Game;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Network;
using LitJson;
using System;
using MinoLix.Tool;
using MinoLix.Core;
using MinoLix.Utility;
using UnityEngine;

namespace MinoLix.Impl
{
    /// <summary>
    /// 获取后台地址请求
    /// </summary>
    public class BackStageUrlRequest : BaseEmUploader
    {
        /// <summary>
        /// Address from the server; stays null until a reply with errorcode "0" is parsed.
        /// </summary>
        string m_BackStageUrl;
        string m_BackUrl;//回调地址
        public BackStageUrlRequest(string url, string backUrl = null)
            : base(url, 5000)
        {
            // Defaults to null here, while PostBackStageRequest passes an empty string when no
            // callback is given.
            m_BackUrl = backUrl;
        }

        public override void InitValues()
        {
            AddValue("backurl", new DataVariant(m_BackUrl), true);
        }

        public string GetBackUrl()
        {
            return m_BackStageUrl;
        }

        protected override UploadState AnalyseResult(string strReceive)
        {
            if (strReceive != null)
            {
                try
                {
                    JsonData jd = JsonMapper.ToObject(strReceive);
                    // Only errorcode "0" counts as success; any other code copies the reply's
                    // "msg" into m_strError and returns UPLOAD_STATE_FAIL.
                    if (jd["errorcode"].ToString() == "0")
                    {
                        m_BackStageUrl = jd["data"].ToString();
                        return UploadState.UPLOAD_STATE_OK;
                    }
                    else
                    {
                        m_strError = jd["msg"].ToString();
                        Debug.Log(m_strError);
                        return UploadState.UPLOAD_STATE_FAIL;
                    }
                }
                catch (Exception e)
                {
                    // Parse errors are only logged, so they also end as UPLOAD_STATE_FAIL, and
                    // m_strError keeps whatever it held before.
                    Debug.LogError("BackStageRequestFail" + e.Message);
                }
            }
            return UploadState.UPLOAD_STATE_FAIL;
        }

        /// <summary>
        /// Posts the back stage URL request. backurl：回调地址需转码
        /// </summary>
        /// <param name="backUrl">Back URL.</param>
        /// <returns>The back stage URL request.</returns>
        public static BackStageUrlRequest PostBackStageRequest(string backUrl = "")
        {
            return ThreadHelper.CreateUploader<BackStageUrlRequest>(TSingleton<URLconfig>.Instance().GetssourlUrl, backUrl);
        }
    }
}
