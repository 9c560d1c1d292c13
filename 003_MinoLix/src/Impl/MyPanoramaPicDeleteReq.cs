/*
 * Requests deletion of panorama pictures named by a guids string posted as one form field. A reply
 * with errorcode "0" yields US_Done and records nothing. Any other code is stored through
 * SetErrorCode under a lock on the instance, together with its msg, and yields US_Exception. Parse
 * errors and a null reply also yield US_Exception, leaving the error code at its last value.
 * PostRequest creates the uploader through ThreadHelper and returns nothing, so whoever calls it
 * gets no handle for reading the error code afterwards.
 */
namespace MinoLix.Impl
{
    using MinoLix;
    using MinoLix.Manager.ConfigMgr;
    using MinoLix.Network;
    using MinoLix.Tool;
    using LitJson;
    using System;
    using UnityEngine;

    public class MyPanoramaPicDeleteReq : BaseEmUploader
    {
        /// <summary>
        /// Posted unchanged as the single guids field; nothing here splits or checks it.
        /// </summary>
        protected string m_Guids;
        protected string m_Header = "";
        protected int m_nErrorcode;
        protected string m_strErrorMsg = string.Empty;

        public MyPanoramaPicDeleteReq(string url, string guids) : base(url, 0x1388)
        {
            this.m_strUrl = url;
            this.m_nTimeout = 0x1388;
            this.m_nReadTimeout = 0x2710;
            this.m_nWriteTimeout = 0x2710;
            this.m_Guids = guids;
        }

        /// <summary>
        /// Takes the same instance lock as SetErrorCode, so a reader on another thread sees the
        /// latest stored code.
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
            base.AddValue("guids", new DataVariant(this.m_Guids), true);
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
                        return UploadState.US_Done;
                    }
                    Debug.Log(("errorcode:" + data["errorcode"].ToString()) + "_msg:" + data["msg"].ToString());
                    // The direct assignment is followed by SetErrorCode with the same value, so
                    // the locked write leaves the field unchanged in value.
                    this.m_nErrorcode = Convert.ToInt32(data["errorcode"].ToString());
                    this.SetErrorCode(this.m_nErrorcode);
                    this.m_strErrorMsg = data["msg"].ToString();
                    return UploadState.US_Exception;
                }
                catch (Exception exception)
                {
                    // Only logged; the method then falls through to return US_Exception.
                    Debug.LogError("MyPanoramaPicDelRequest::   " + exception.Message);
                }
            }
            return UploadState.US_Exception;
        }

        public static void PostRequest(object[] obj)
        {
            ThreadHelper.CreateUploader<MyPanoramaPicDeleteReq>(obj);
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
