/*
 * Uploads an object group together with a preview image to the lights-group URL and stores the
 * GUID the server assigns. The constructor flattens the given JSON object's members, plus the
 * group's data serialized as "ext", into string fields. InitValues sends those fields with the
 * image file. AnalyseResult writes the returned GUID into the group's DataInfo and shows the
 * outcome through UIHelper.
 */
using System;
using MinoLix.Tool;
using MinoLix.Core;
using MinoLix.Network;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Game;
using LitJson;
using System.Collections.Generic;

namespace MinoLix.Impl
{

    internal class LightsGroupUpload : BaseEmUploader
    {
        private string m_strFilePath = string.Empty;
        private ObjectGroup m_ObjectGroup;
        private JsonData m_jsonData;

        private Dictionary<string,string> m_Dic = new Dictionary<string, string>();

        /// <summary>
        /// Connection, read and write timeouts are all 50000.
        /// </summary>
        public LightsGroupUpload(ObjectGroup obj,string imagePath, JsonData jsonData) : base(TSingleton<URLconfig>.Instance().HSLightsGroupAddUrl, 50000)
        {
            base.SetWriteTimeout(50000);
            base.SetReadTimeout(50000);
            m_strFilePath = imagePath;
            m_jsonData = jsonData;
            m_ObjectGroup = obj;

            // With a null group no fields are collected, so only the image is sent.
            if (m_ObjectGroup != null)
            {
                foreach (var item in m_jsonData.Inst_Object)
                {
                     // Each member's value is stored via ToString. Dictionary.Add throws if the
                     // JSON already has an "ext" key.
                     m_Dic.Add(item.Key, item.Value.ToString());
                }
                string extString = m_ObjectGroup.DataInfo.ToJson();
                m_Dic.Add("ext", extString);
            }
        }

        public override void InitValues()
        {
            base.InitValues();

            foreach (string str in m_Dic.Keys)
            {
                base.AddValue(str, new DataVariant(m_Dic[str]));
            }

            // The image goes in the multipart field "img" with a JPEG content type.
            base.AddFile(m_strFilePath, "img", false , "image/jpeg");
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            try
            {
                JsonData jsonData = null;
                jsonData = JsonMapper.ToObject(strRecieve);
                if (jsonData["errorcode"].ToString() == "0")
                {
                    TSingleton<UIHelper>.Instance().LogMessage("打组上传成功", HUD.MessageColor.Black);
                    // The server's data value becomes the group's Guid, changing the caller's
                    // ObjectGroup in place.
                    m_ObjectGroup.DataInfo.Guid = jsonData["data"].ToString();
                    //产品打组上传
                    return UploadState.UPLOAD_STATE_SUCCESS;

                }else
                {
                    string _strError = string.Format("打组上传失败(错误码{0}):{1}", jsonData["errorcode"].ToString(),jsonData["msg"].ToString());
                    TSingleton<UIHelper>.Instance().LogMessage( _strError, HUD.MessageColor.Black);
                    return UploadState.UPLOAD_STATE_FAIL;
                }
            }
            catch
            {
                // Any exception, including malformed JSON or a null group on success, shows a
                // generic message and returns failure.
                TSingleton<UIHelper>.Instance().LogMessage("打组上传发生数据流异常，请稍后重试", HUD.MessageColor.Black);
                return UploadState.UPLOAD_STATE_FAIL;
            }

        }

        public static LightsGroupUpload Create(ObjectGroup obj, string imagePath, JsonData jsonData)
        {
            return ThreadHelper.CreateUploader<LightsGroupUpload>(obj, imagePath, jsonData);
        }
    }
}
