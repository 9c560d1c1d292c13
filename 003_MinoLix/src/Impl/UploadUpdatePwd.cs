/*
 * Sends a password change to the configured update-password URL. It posts the caller's parameter
 * dictionary as upload values and reads the server's errorcode from the reply. A code of "0" sets
 * the updated flag. Any other code stores the server message for GetErrorMessege. No local user
 * state changes here.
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
    /// 上传修改密码
    /// </summary>
    public class UploadUpdatePwd : BaseEmUploader
    {
        /// <summary>
        /// The field initializer reads the URL config when the object is constructed, and the
        /// constructor then copies the URL into m_strUrl.
        /// </summary>
        private string m_strUserInfoUrl = TSingleton<MinoLix.Manager.ConfigMgr.URLconfig>.Instance().UserUpdatePwdUrl;
        protected bool m_isUpdated = false;
        //上传的参数列表
        protected Dictionary<string, string> m_Parameter;

        protected string m_strErrorMsg = "";


        /// <param name="pList">上传的参数列表</param>
        public UploadUpdatePwd(Dictionary<string, string> pList)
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
                // Each caller-supplied key and value is added as a string DataVariant.
                AddValue(key, new DataVariant(m_Parameter[key]), true);
            }
        }

        /// <summary>
        /// 处理返回的信息
        /// </summary>
        protected override UploadState AnalyseResult(string strRecieve)
        {
            // A null reply returns AbmormalEnd with no message recorded.
            if (strRecieve != null)
            {
                JsonData jReceieve = JsonMapper.ToObject(strRecieve);
                string strErrCode = jReceieve["errorcode"].ToString();
                if (strErrCode == "0")
                {
                    m_isUpdated = true;
                    return UploadState.NormalEnd;
                }
                else
                {
                    // Non-zero codes keep the server's "msg" text, and the method then falls
                    // through to AbmormalEnd.
                    m_strErrorMsg = jReceieve["msg"].ToString();
                }
            }
            return UploadState.AbmormalEnd;
        }
    }
}
