/*
 * Asks the server for the URL tied to a map id, posting the id as the "index" field and keeping
 * the string in the reply's data node. PostRequest reads the endpoint from URLconfig.MapIdUrl and
 * returns the uploader. The caller then reads the URL with GetRefreshUrl, which returns null until
 * a reply with errorcode "0" has been analysed.
 */
namespace MinoLix.Impl
{
    using MinoLix;
    using MinoLix.Core;
    using MinoLix.Manager.ConfigMgr;
    using MinoLix.Network;
    using MinoLix.Tool;
    using LitJson;
    using System;
    using UnityEngine;

    public class MapIdUrlRequest : BaseEmUploader
    {
        private string m_goodUrl;
        private string m_mapId;

        public MapIdUrlRequest(string url, string mapId) : base(url, 0x1388)
        {
            this.m_mapId = mapId;
        }

        /// <summary>
        /// Only the index field is added, and base.InitValues is not invoked in this override.
        /// </summary>
        public override void InitValues()
        {
            base.AddValue("index", new DataVariant(this.m_mapId), true);
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            if (strRecieve != null)
            {
                try
                {
                    JsonData data = JsonMapper.ToObject(strRecieve);
                    if (data["errorcode"].ToString() == "0")
                    {
                        this.m_goodUrl = data["data"].ToString();
                        return UploadState.US_Done;
                    }
                    this.m_strError = data["msg"].ToString();
                    Debug.Log(this.m_strError);
                    return UploadState.US_Exception;
                }
                catch (Exception exception)
                {
                    Debug.LogError("WindoorListRequest::  " + exception.Message);
                }
            }
            return UploadState.US_Exception;
        }

        public string GetRefreshUrl()
        {
            return this.m_goodUrl;
        }

        public static MapIdUrlRequest PostRequest(string mapId)
        {
            object[] obj = new object[] { TSingleton<URLconfig>.Instance().MapIdUrl, mapId };
            return ThreadHelper.CreateUploader<MapIdUrlRequest>(obj);
        }
    }
}
