/*
 * Sends a nickname change to the configured user-update URL. The caller's parameter dictionary
 * becomes the upload values in InitValues. A reply with errorcode "0" sets the nickname in
 * UserHelper and marks the upload done. GetIsUpdated and GetErrorMessege report the outcome
 * afterwards.
 */
using UnityEngine;
using LitJson;
using MinoLix.Core;
using MinoLix.Tool;
using MinoLix.Network;
using System.Collections.Generic;
namespace MinoLix.Impl
{
    /// <summary>
    /// 上传用户修改昵称
    /// </summary>
    public class UploadUpdateNickname : BaseEmUploader
    {
        /// <summary>
        /// This field initializer reads the URL config when the object is built, before the
        /// constructor body copies the URL into m_strUrl.
        /// </summary>
        private string m_strUserInfoUrl = TSingleton<MinoLix.Manager.ConfigMgr.URLconfig>.Instance().UserUpdateUrl;
        protected bool m_isUpdated = false;
        //上传的参数列表
        protected Dictionary<string, string> m_Parameter;

        protected string m_strErrorMsg = "";   

        /// <param name="pList">上传的参数列表</param>
        public UploadUpdateNickname(Dictionary<string, string> pList)
        {
            SetWriteTimeout(5000);
            SetReadTimeout(5000);
            m_strUrl = m_strUserInfoUrl;
            m_Parameter = pList;
        }

        public bool GetIsUpdated()
        {
            return m_isUpdated;
        }

        public string GetErrorMessege()
        {
            return m_strErrorMsg;
        }

        public override void InitValues()
        {
            base.InitValues();

            foreach (string key in m_Parameter.Keys)
            {
                // Each parameter is sent as a string DataVariant under its own key.
                AddValue(key, new DataVariant(m_Parameter[key]), true);
            }
        }

        /// <summary>
        /// 处理返回的信息
        /// </summary>
        protected override UploadState AnalyseResult(string strRecieve)
        {
            // A null reply skips parsing and returns AbmormalEnd with the error message still
            // empty.
            if (strRecieve != null)
            {
                JsonData jReceieve = JsonMapper.ToObject(strRecieve);
                string strErrCode = jReceieve["errorcode"].ToString();
                // The success branch reads m_Parameter["nickname"], so the caller's dictionary
                // must contain that key or the lookup throws.
                if (strErrCode == "0")
                {
                    TSingleton<UserHelper>.Instance().SetNickname(m_Parameter["nickname"]);
                    m_isUpdated = true;
                    return UploadState.NormalEnd;
                }
                else
                {
                    // On any non-zero code, the server's "msg" text is kept for GetErrorMessege.
                    m_strErrorMsg = jReceieve["msg"].ToString();
                }
            }
            return UploadState.AbmormalEnd;
        }
    }
}
