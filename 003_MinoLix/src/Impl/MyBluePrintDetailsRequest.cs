/*
 * Fetches one blueprint's details by guid and maps the reply's data node onto a new
 * MyBluePrintDetails. Its FilePath is set to a .hpack path under the user's design pack directory,
 * named after the guid. The object is built only on errorcode "0", so GetBluePrintDetails returns
 * null until then. Error codes are guarded by a lock on the instance, letting another thread read
 * them through GetErrorCode. Parse failures are logged and yield US_Exception.
 */
namespace MinoLix.Impl
{
    using MinoLix;
    using MinoLix.Core;
    using MinoLix.DatabaseTableObj;
    using MinoLix.Manager.ConfigMgr;
    using MinoLix.Network;
    using MinoLix.Tool;
    using LitJson;
    using System;
    using System.IO;
    using UnityEngine;

    internal class MyBluePrintDetailsRequest : BaseEmUploader
    {
        /// <summary>
        /// Stays null unless a successful reply has been fully parsed.
        /// </summary>
        private MyBluePrintDetails m_Details;
        protected string m_strGuid;
        protected int m_nErrorcode;
        protected string m_strErrorMsg = string.Empty;

        public MyBluePrintDetailsRequest(string url, string guid) : base(url, 0x1388)
        {
            this.m_strUrl = url;
            this.m_nTimeout = 0x1388;
            this.m_nReadTimeout = 0x2710;
            this.m_nWriteTimeout = 0x2710;
            this.m_strGuid = guid;
        }

        public MyBluePrintDetails GetBluePrintDetails()
        {
            return m_Details;
        }

        /// <summary>
        /// Locks on the instance itself, the same lock SetErrorCode takes.
        /// </summary>
        public int GetErrorCode()
        {
            lock (this)
            {
                return this.m_nErrorcode;
            }
        }

        public override void InitValues()
        {
            base.InitValues();
            base.AddValue("guid", new DataVariant(this.m_strGuid), true);
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            if (strRecieve != null)
            {
                try
                {
                    var rootNode = JsonMapper.ToObject(strRecieve);
                    if (rootNode["errorcode"].ToString() == "0")
                    {
                        var dataNode = rootNode["data"];

                        this.m_Details = new MyBluePrintDetails();
                        // Fields map from the JSON keys guid, title, desc, add_time, mdy_time and
                        // file. The two times are parsed as 32-bit integers, so a non-numeric
                        // value throws and is caught below.
                        this.m_Details.Guid = dataNode["guid"].ToString();
                        this.m_Details.Title = dataNode["title"].ToString();
                        this.m_Details.Desc = dataNode["desc"].ToString();
                        this.m_Details.CreateTime = Int32.Parse(dataNode["add_time"].ToString());
                        this.m_Details.UpdateTime = Int32.Parse(dataNode["mdy_time"].ToString());
                        this.m_Details.FileUrl = dataNode["file"].ToString();
                        // For example, guid abc with design pack path P gives FilePath
                        // P/abc.hpack, combined with the platform's separator.
                        string str = Path.Combine(TSingleton<UserHelper>.Instance().GetDesignPackPath(), this.m_Details.Guid + ".hpack");
                        this.m_Details.FilePath = str;
                        return UploadState.US_Done;
                    }

                    // The code is assigned directly and then again through SetErrorCode; only the
                    // second write takes the lock.
                    m_nErrorcode = Convert.ToInt32(rootNode["errorcode"].ToString());
                    SetErrorCode(m_nErrorcode);
                    m_strErrorMsg = rootNode["msg"].ToString();
                    return UploadState.US_Exception;
                }
                catch (Exception ex)
                {
                    Debug.LogError("MybluePrintDetailsRequest::  " + ex.Message);
                }
            }
            return UploadState.US_Exception;
        }

        public static MyBluePrintDetailsRequest PostRequest(object[] obj)
        {
            return ThreadHelper.CreateUploader<MyBluePrintDetailsRequest>(obj);
        }

        public void SetErrorCode(int nErrorCode)
        {
            lock (this)
            {
                this.m_nErrorcode = nErrorCode;
            }
        }
    }
}
