/*
 * Requests deletion of rendered pictures named by a guids string sent as one form field. Errorcode
 * "0" yields US_Done with nothing recorded. Any other code is kept with its msg and yields
 * US_Exception; the code is written through SetErrorCode, which locks the instance. A parse
 * failure or a null reply yields US_Exception and keeps the previous code. PostRequest returns
 * nothing, so the created uploader cannot be queried through it.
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

    public class MyRenderPicDeleteReq : BaseEmUploader
    {
        /// <summary>
        /// Sent as-is under the key guids; no splitting or checking happens in this class.
        /// </summary>
        protected string m_Guids;
        protected string m_Header = "";
        protected int m_nErrorcode;
        protected string m_strErrorMsg = string.Empty;

        public MyRenderPicDeleteReq(string url, string guids) : base(url, 0x1388)
        {
            this.m_strUrl = url;
            this.m_nTimeout = 0x1388;
            this.m_nReadTimeout = 0x2710;
            this.m_nWriteTimeout = 0x2710;
            this.m_Guids = guids;
        }

        /// <summary>
        /// Shares the instance lock with SetErrorCode, so a thread polling here never reads while
        /// that setter writes.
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
                    // Same value written twice, once directly and once under the lock; the stored
                    // result is identical.
                    this.m_nErrorcode = Convert.ToInt32(data["errorcode"].ToString());
                    this.SetErrorCode(this.m_nErrorcode);
                    this.m_strErrorMsg = data["msg"].ToString();
                    return UploadState.US_Exception;
                }
                catch (Exception exception)
                {
                    // Parse errors are logged and end in the US_Exception return below.
                    Debug.LogError("MyRenderPicRequest::   " + exception.Message);
                }
            }
            return UploadState.US_Exception;
        }

        public static void PostRequest(object[] obj)
        {
            ThreadHelper.CreateUploader<MyRenderPicDeleteReq>(obj);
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
