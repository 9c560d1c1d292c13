/*
 * Sends a login form built from a caller-supplied key/value dictionary. When the JSON reply's
 * errorcode is "0", it records the returned uid, token and token_key through UserHelper. A static
 * flag, shared by all Login instances, reports whether the process is logged in. A successful
 * AnalyseResult sets that flag, while FinishUpload with any state other than US_Done, or
 * ForceFinish, clears it. On failure the reply's errorcode and msg are kept for the getters, and
 * so is a captcha value when the data field is a string.
 */
namespace MinoLix.Impl
{
    using MinoLix;
    using MinoLix.Core;
    using MinoLix.Manager.ConfigMgr;
    using MinoLix.Network;
    using MinoLix.Tool;
    using LitJson;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class Login : BaseEmUploader
    {
        protected string m_strCaptcha = "";
        protected Dictionary<string, string> m_Dic;
        protected int m_nErrorcode;
        /// <summary>
        /// Static, so every Login instance and IsLogin see the same value; SetLoginState lets other
        /// code overwrite it directly.
        /// </summary>
        protected static bool m_isLogin = false;
        protected bool m_isAuto;
        protected bool m_isRem;
        protected int m_uid;
        protected string m_token;
        protected string m_token_key;

        /// <summary>
        /// The dictionary is stored by reference. InitValues posts its entries, and AnalyseResult
        /// may add a "user" key to this same object.
        /// </summary>
        public Login(Dictionary<string, string> pList, string url, bool isRemenberPwd, bool isAutoLogin) : base(url, 0x2af8)
        {
            base.SetWriteTimeout(0x2710);
            base.SetReadTimeout(0x2710);
            this.m_Dic = pList;
            this.m_isRem = isRemenberPwd;
            this.m_isAuto = isAutoLogin;
        }

        protected override void FinishUpload(UploadState eState)
        {
            Debug.Log(this.GetName() + " finish with " + eState + " Exception: " + this.m_strError);
            if (eState != UploadState.US_Done)
            {
                m_isLogin = false;
            }
        }

        public string GetCaptcha()
        {
            return this.m_strCaptcha;
        }

        public int GetErrorcode()
        {
            return this.m_nErrorcode;
        }

        public override void InitValues()
        {
            base.InitValues();
            // Every key/value pair becomes one form field; a dictionary with two entries posts two
            // fields.
            foreach (string str in this.m_Dic.Keys)
            {
                base.AddValue(str, new DataVariant(this.m_Dic[str]), true);
            }
        }

        public static bool IsLogin()
        {
            return m_isLogin;
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            if (strRecieve != null)
            {
                JsonData data = JsonMapper.ToObject(strRecieve);
                if (data["errorcode"].ToString() == "0")
                {
                    m_isLogin = true;
                    this.m_uid = Convert.ToInt32(data["data"]["uid"].ToString());
                    this.m_token = data["data"]["token"].ToString();
                    this.m_token_key = data["data"]["token_key"].ToString();
                    // The user name is read from the stored user info here, before
                    // CleanUserInfoFile erases it below, so this lookup must come first.
                    if (!m_Dic.ContainsKey("user"))
                    {
                        Dictionary<string, DataVariant> dict = TSingleton<UserHelper>.Instance().ReadUserinfo();
                        this.m_Dic.Add("user", (string) dict["username"]);
                    }
                    // The stored info is cleared on every success and rewritten only when
                    // remember-password or auto-login is set, so with both off nothing is saved.
                    TSingleton<UserHelper>.Instance().CleanUserInfoFile();
                    if (this.m_isRem || this.m_isAuto)
                    {
                        TSingleton<UserHelper>.Instance().WriteUserInfo(this.m_uid, this.m_Dic["user"], this.m_token, this.m_token_key, this.m_isRem, this.m_isAuto);
                    }
                    TSingleton<UserHelper>.Instance().SetUserInfo(this.m_uid, this.m_token, this.m_token_key);
                    return UploadState.US_Done;
                }
                Debug.LogError(("errorcode:" + data["errorcode"].ToString()) + "_msg:" + data["msg"].ToString());
                this.m_nErrorcode = Convert.ToInt32(data["errorcode"].ToString());
                this.m_strError = data["msg"].ToString();
                // A captcha is captured only when data is a JSON string; otherwise m_strCaptcha
                // keeps its previous value.
                if (data["data"].IsString)
                {
                    this.m_strCaptcha = data["data"].ToString();
                }
                return UploadState.US_Exception;
            }
            // A null reply fails without changing the error code, captcha or login flag here.
            return UploadState.US_Exception;
        }

        public static void SetLoginState(bool isLogin)
        {
            m_isLogin = isLogin;
        }

        /// <summary>
        /// After the base handling, the state is forced to US_Cancel and the shared login flag is
        /// cleared.
        /// </summary>
        public override void ForceFinish(string strError)
        {
            base.ForceFinish(strError);
            this.m_eUploadState = UploadState.US_Cancel;
            m_isLogin = false;
        }
    }
}
