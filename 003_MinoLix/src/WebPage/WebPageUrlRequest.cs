/*
 * Posts the app name and version to the page-config URL and parses the JSON reply; when
 * "errorcode" is "0" it keeps the "data" object in WebData for WebPageManager.
 */
using MinoLix.Network;
using LitJson;
using UnityEngine;

namespace MinoLix.WebPage
{
    public class WebPageUrlRequest : Impl.BaseEmUploader
    {
        string m_version = "";
        string m_appName = "";
        public WebPageUrlRequest(string url, string appName, string version) : base(url, 10000)
        {
            m_version = version;
            m_appName = appName;
        }


        public override void InitValues()
        {
            base.InitValues();
            // The app name is sent under the key "version_type", not "appName".
            AddValue("version", new DataVariant(m_version));
            AddValue("version_type", new DataVariant(m_appName));
        }

        public JsonData WebData { get; private set; }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            // An empty reply counts as Error. A non-zero errorcode stores the server's "msg" in
            // m_strError for the base class to report.
            if (!string.IsNullOrEmpty(strRecieve))
            {
                JsonData valueObject = JsonMapper.ToObject(strRecieve);
                // errorcode is compared as text, so a numeric 0 and a string "0" both pass.
                if (valueObject["errorcode"].ToString() == "0")
                {
                    JsonData data = valueObject["data"];
                    WebData = data;
                    return UploadState.Success;
                }
                else
                {
                    Debug.Log("errorcode:" + valueObject["errorcode"].ToString() + "_msg:" + valueObject["msg"].ToString());
                    m_strError = valueObject["msg"].ToString();
                    return UploadState.Error;
                }
            }
            return UploadState.Error;
        }
    }
}
