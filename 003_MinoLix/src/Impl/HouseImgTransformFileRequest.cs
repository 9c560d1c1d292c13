/*
 * Polls the server for the result of a house image conversion task identified by a task id.
 * PostRequest builds the request with the configured URL, InitValues sends the id, and
 * AnalyseResult sets FileDownloadURL and IsGenerating from the reply. Callers must check
 * IsGenerating as well as the state, because a task that is still running also reports
 * UPLOAD_STATE_SUCCESS.
 */
using System;
using MinoLix.Tool;
using MinoLix.Core;
using MinoLix.Network;
using MinoLix.Manager.ConfigMgr;
using LitJson;

namespace MinoLix.Impl
{
    
    public class HouseImgTransformFileRequest : BaseEmUploader
    {
        
        /// <summary>
        /// Set only when the server reports errorcode "0", and stays null otherwise.
        /// </summary>
        public string FileDownloadURL;
        /// <summary>
        /// Starts true and becomes false only on errorcode "0", so it remains true after any
        /// failure.
        /// </summary>
        public bool IsGenerating = true;
        private string m_taskID;
        public HouseImgTransformFileRequest(string url,string taskID)
            : base(url, 5000)
        {
            m_taskID = taskID;
        }

        public override void InitValues()
        {
            // The task id is sent as the field "id".
            base.AddValue("id", new DataVariant(m_taskID));
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {

           
            if (strRecieve != null)
            {
                try
                {   
                    JsonData jsonData = JsonMapper.ToObject(strRecieve);
                    string errcode = jsonData["errorcode"].ToString();
                    if (errcode == "0")//成功
                    {
                        FileDownloadURL = jsonData["data"].ToString();
                        IsGenerating = false;
                        return UploadState.UPLOAD_STATE_SUCCESS;
                    }
                    else if (errcode == "40001")//正在生成
                    {
                        // 40001 is reported as success with IsGenerating still true, so the caller
                        // can poll again.
                        IsGenerating = true;
                        return UploadState.UPLOAD_STATE_SUCCESS;
                    }
                    else if (errcode == "40000")
                    {
                        // 40000 gets its own state, so callers can tell a failed conversion from
                        // other errors. Neither public field changes.
                        return UploadState.UPLOAD_STATE_HOUSETRANSFORM_IMG_FAIL;
                        
                    }
                    else
                    {
                        UnityEngine.Debug.LogError("HouseImgTransformFileRequest errorcode:" + jsonData["errorcode"].ToString() + "_msg:" + jsonData["msg"].ToString());
                        m_strError = jsonData["msg"].ToString();
                        return UploadState.UPLOAD_STATE_FAIL;
                    }
                    
                }
                catch (Exception ex)
                {
                    // Malformed JSON or a missing key ends here as a plain failure.
                    UnityEngine.Debug.LogError("HouseImgTransformFileRequest::  " + ex.Message);
                    return UploadState.UPLOAD_STATE_FAIL;
                }
            }//反馈没有数据时
            else
            {
                return UploadState.UPLOAD_STATE_FAIL;
            }
            
        }

        public static HouseImgTransformFileRequest PostRequest(string taskID)
        {
			string url = TSingleton<URLconfig>.Instance().HouseImgTransformFileUrl;
            return ThreadHelper.CreateUploader<HouseImgTransformFileRequest>( url, taskID );
        }

       
    }
}
