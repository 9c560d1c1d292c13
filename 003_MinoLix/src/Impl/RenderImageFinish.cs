/*
 * Uploads a finished render image as a JPEG under the form field "file", together with the
 * render's guid. The reply's errorcode decides the state. "0" logs the message and yields US_Done.
 * Any other code is kept for GetErrorcode, and its msg goes into the base error string, with
 * US_Exception returned. FinishUpload is overridden with an empty body, so this class adds no log
 * or callback when the upload ends.
 */
namespace MinoLix.Impl
{
    using MinoLix;
    using MinoLix.Network;
    using MinoLix.Tool;
    using LitJson;
    using System;
    using UnityEngine;

    internal class RenderImageFinish : BaseEmUploader
    {
        protected int m_nErrorcode;
        protected string m_strGuid = string.Empty;
        protected string m_strImage = string.Empty;

        public RenderImageFinish(string url, string guid, string image) : base(url, 0xc350)
        {
            this.m_strUrl = url;
            this.m_strGuid = guid;
            this.m_strImage = image;
        }

        public override void InitValues()
        {
            base.InitValues();
            base.AddValue("guid", new DataVariant(this.m_strGuid), true);
            // The image path is attached exactly as given to the constructor, after the guid
            // value.
            base.AddFile(this.m_strImage, "file", false, "image/jpeg");
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            JsonData data = JsonMapper.ToObject(strRecieve);
            if (data["errorcode"].ToString() == "0")
            {
                Debug.Log("[RenderImageFinish]   " + data["msg"].ToString());
                return UploadState.US_Done;
            }
            Debug.Log(("errorcode:" + data["errorcode"].ToString()) + "_msg:" + data["msg"].ToString());
            this.m_nErrorcode = Convert.ToInt32(data["errorcode"].ToString());
            this.m_strError = data["msg"].ToString();
            return UploadState.US_Exception;
        }

        protected override void FinishUpload(UploadState eState)
        {
        }

        public int GetErrorcode()
        {
            return this.m_nErrorcode;
        }
    }
}
