/*
 * Looks up the URL of a rendered panorama image by guid and delivers it through a callback given
 * at construction. The reply counts as US_Done only when errorcode is "0" and data.img holds a
 * non-empty string; every other outcome yields US_Exception. FinishUpload hands the final state
 * and whatever URL was stored to the callback, so a failed lookup reports null or an empty string.
 * PostRequest builds the argument array in constructor order.
 */
namespace MinoLix.Impl
{
    using MinoLix;
    using MinoLix.Network;
    using MinoLix.Tool;
    using LitJson;
    using System;
    using UnityEngine;

    internal class RenderPanoramalImageInfo : BaseEmUploader
    {
        protected int m_nErrorcode;
        private string m_imgGuid;
        private Action<UploadState, string> m_callBack;
        private string m_imgUrl;

        public RenderPanoramalImageInfo(string url, string imageGuid, Action<UploadState, string> cb) : base(url, 0x1388)
        {
            this.m_strUrl = url;
            this.m_nTimeout = 0x1388;
            this.m_nReadTimeout = 0x2710;
            this.m_nWriteTimeout = 0x2710;
            this.m_imgGuid = imageGuid;
            this.m_callBack = cb;
        }

        public override void InitValues()
        {
            base.InitValues();
            base.AddValue("guid", new DataVariant(this.m_imgGuid), true);
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            JsonData data = JsonMapper.ToObject(strRecieve);
            // An img node that is missing, or present but empty, makes the request fail even with
            // errorcode "0".
            if ((data["errorcode"].ToString() == "0") && (data["data"]["img"] != null))
            {
                this.m_imgUrl = data["data"]["img"].ToString();
                if (!string.IsNullOrEmpty(this.m_imgUrl))
                {
                    return UploadState.US_Done;
                }
            }
            return UploadState.US_Exception;
        }

        protected override void FinishUpload(UploadState eState)
        {
            // Runs for every finish state when a callback exists; with no callback nothing is
            // reported.
            if (this.m_callBack != null)
            {
                this.m_callBack(eState, this.m_imgUrl);
            }
        }

        public static void PostRequest(string url, string imageGuid, Action<UploadState, string> cb)
        {
            ThreadHelper.CreateUploader<RenderPanoramalImageInfo>(new object[] { url, imageGuid, cb });
        }
    }
}
