/*
 * Asks the server to delete a blueprint by guid. When the reply's errorcode is "0", it also
 * deletes the matching row from the local BluePrintInfo table, keyed by the Guid column. Server
 * errors keep their code and message and yield US_Exception. A null reply yields US_Exception
 * without touching local data. PostRequest returns the created uploader so callers can follow it.
 */
namespace MinoLix.Impl
{
    using MinoLix;
    using MinoLix.Core;
    using MinoLix.DatabaseOption;
    using MinoLix.Network;
    using MinoLix.Tool;
    using LitJson;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    internal class MyBluePrintDeleteRequest : BaseEmUploader
    {
        protected int m_nErrorcode;
        protected string m_strErrorMsg = string.Empty;
        protected string m_strGuid;

        /// <summary>
        /// The base timeout argument is assigned again to m_nTimeout, and the read and write
        /// timeouts are set on the inherited fields.
        /// </summary>
        public MyBluePrintDeleteRequest(string url, string guid) : base(url, 0x1388)
        {
            this.m_strUrl = url;
            this.m_nTimeout = 0x1388;
            this.m_nReadTimeout = 0x2710;
            this.m_nWriteTimeout = 0x2710;
            this.m_strGuid = guid;
        }

        public override void InitValues()
        {
            base.InitValues();
            // The single guid is posted under the key "guids".
            base.AddValue("guids", new DataVariant(this.m_strGuid), true);
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            if (strRecieve != null)
            {
                JsonData data = JsonMapper.ToObject(strRecieve);
                if (data["errorcode"].ToString() == "0")
                {
                    // The local row is removed only after the server confirms, so a failed server
                    // delete leaves the local copy in place.
                    Dictionary<string, object> structValue = new Dictionary<string, object>();
                    structValue.Add("Guid", m_strGuid);
                    TSingleton<DatabaseHelper>.Instance().DeletData("BluePrintInfo", structValue);
                    return UploadState.US_Done;
                }
                Debug.Log(("errorcode:" + data["errorcode"].ToString()) + "_msg:" + data["msg"].ToString());
                this.m_nErrorcode = Convert.ToInt32(data["errorcode"].ToString());
                this.m_strErrorMsg = data["msg"].ToString();
                return UploadState.US_Exception;
            }
            return UploadState.US_Exception;
        }

        public static MyBluePrintDeleteRequest PostRequest(object[] obj)
        {
            return ThreadHelper.CreateUploader<MyBluePrintDeleteRequest>(obj);
        }
    }
}
