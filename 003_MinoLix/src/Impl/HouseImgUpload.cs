/*
 * Uploads a local image file to the configured house image URL and records the task id the server
 * returns. PostRequest builds the uploader through ThreadHelper.CreateUploader and InitValues
 * attaches the file. AnalyseResult fills TaskID on success or m_strError on failure.
 */
using System;
using MinoLix.Tool;
using MinoLix.Core;
using MinoLix.Network;
using MinoLix.Manager.ConfigMgr;
using LitJson;

namespace MinoLix.Impl
{
    public class HouseImgUpload : BaseEmUploader
    {
        
        private string m_strFilePath;

        /// <summary>
        /// Stays empty unless the reply has errorcode "0".
        /// </summary>
        public string TaskID = string.Empty;

        public HouseImgUpload(string url, string filePath) : base(url, 5000)
        {
			// Write and read timeouts use the same 5000 as the base timeout.
			base.SetWriteTimeout(5000);
			base.SetReadTimeout(5000);

            m_strFilePath = filePath;
        }

        public override void InitValues()
        {
            base.InitValues();


            // The file goes in the multipart field "img" with a JPEG content type, whatever the
            // file's extension.
            base.AddFile(m_strFilePath, "img", true, "image/jpeg");
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            // Parsing sits outside the try, so a null or malformed reply throws out of
            // AnalyseResult; only missing keys are caught below.
            JsonData jsonData = JsonMapper.ToObject(strRecieve);
            try
            {
                string errorCode = jsonData["errorcode"].ToString ();
                if (errorCode == "0")
                { 
                    TaskID = jsonData["data"].ToString();
                    return UploadState.UPLOAD_STATE_SUCCESS;
                
                }else
                {
                    UnityEngine.Debug.LogError("HouseImgUpload errorcode:" + jsonData["errorcode"].ToString() + "_msg:" + jsonData["msg"].ToString());
                    m_strError = jsonData["msg"].ToString();
                    return UploadState.UPLOAD_STATE_FAIL;
                }
            }
            catch (Exception e)
            {
                // A caught exception is logged and then falls through to UPLOAD_STATE_FAIL.
                UnityEngine.Debug.LogError("HouseImgUpload :: " + e.Message);
            }
            return UploadState.UPLOAD_STATE_FAIL;

        }

        public static HouseImgUpload PostRequest(string filePath)
        {
            string url = TSingleton<URLconfig>.Instance().HouseImgUploadUrl;
            
            return ThreadHelper.CreateUploader<HouseImgUpload>( url, filePath );
        }
    }
}
