/*
 * Sends the user name and an RSAFuction-transformed password as a login upload and parses the JSON
 * reply. AnalyseResult fills in the token, token key and UID on success, or the error code,
 * message and optional captcha on failure. FinishUpload then hands the request to the callback, so
 * the caller reads those values together with GetState. PostRequest is the entry point LoginHelper
 * uses.
 */
using System;
using System.Collections.Generic;
using PritaDex.Utility;
using LitJson;
using MinoLix;
using MinoLix.Impl;
using MinoLix.Network;
using MinoLix.Tool;
using Tool;
namespace PritaDex
{
    namespace Http
    {
        public class LoginRequest : Uploader
        {
            /// <summary>
            /// Values are added through the base Uploader, and the write and read timeouts are both
            /// set to 10000 alongside the value given to the base constructor.
            /// </summary>
            public LoginRequest(string loginUrl, string user, string pwd, Action<Uploader> cb) :base(loginUrl, 10000)
            {
                SetWriteTimeout(10000);
                SetReadTimeout(10000);
                AddValue("user", new DataVariant(user), true);
                AddValue("pwd", new DataVariant(HttpHeader.RSAFuction(pwd)), true);
                m_callBack = cb;
            }
            public string GetToken()
            {
                return m_token;
            }
            public string GetTokenKey()
            {
                return m_token_key;
            }
            public bool IsLogin { get { return m_isLogin; } }
            public string GetUID()
            {
                return m_uid;
            }
            /// <summary>
            /// 用于本地服务器获取最近一次返回的错误代码
            /// </summary>
            /// <returns></returns>
            public int GetErrorcode()
            {
                return m_nErrorcode;
            }
            public string GetCaptcha()
            {
                return m_strCaptcha;
            }
            public override void InitValues()
            {
                base.InitValues();
            }
            /// <summary>
            /// After the base handling the state is forced to UpState_Timeout, so a forced finish
            /// reaches the callback as a timeout rather than any other failure.
            /// </summary>
            public override void ForceFinish(string strError)
            {
                base.ForceFinish(strError);

                m_eUploadState = UploadState.UpState_Timeout;
                m_isLogin = false;
            }
            /// <summary>
            /// Expects a JSON object with errorcode, msg and data. An errorcode of "0" requires
            /// data.uid, data.token and data.token_key. Any other code is logged and stored with
            /// the message, and a string data field is kept as the captcha. A null reply yields
            /// UpState_InvalidData with nothing stored.
            /// </summary>
            protected override UploadState AnalyseResult(string strRecieve)
            {
                if (strRecieve != null)
                {
                    JsonData root = JsonMapper.ToObject(strRecieve);
                    if (root["errorcode"].ToString() == "0")
                    {
                        m_isLogin = true;
                        m_uid = root["data"]["uid"].ToString();
                        m_token = root["data"]["token"].ToString();
                        m_token_key = root["data"]["token_key"].ToString();
                        return UploadState.UpState_Success;
                    }
                    else
                    {
                        LogTool.Info("errorcode:" + root["errorcode"].ToString() + "_msg:" + root["msg"].ToString());
                        // errorcode is compared as text above but stored as an int here, so a
                        // non-numeric code makes Convert.ToInt32 throw.
                        this.m_nErrorcode = Convert.ToInt32(root["errorcode"].ToString());
                        this.m_strError = root["msg"].ToString();
                        if (root["data"].IsString)
                        {
                            m_strCaptcha = root["data"].ToString();
                        }
                        return UploadState.UpState_InvalidData;
                    }
                }
                else
                {
                    return UploadState.UpState_InvalidData;
                }
            }
            //获取异步请求的最终状态
            protected override void FinishUpload(UploadState eState)
            {
                // The callback runs for every final state, so it must check GetState before
                // reading the token.
                m_callBack(this);
            }
            public static void PostRequest(string loginUrl, string user, string pwd, Action<Uploader> cb)
            {
                ThreadHelper.CreateUploader<LoginRequest>(loginUrl, user, pwd, cb);
            }
            protected bool m_isLogin;
            protected string m_uid;
            private string m_token;
            private string m_token_key;
            private Action<Uploader> m_callBack;
            /// <summary>
            /// 用于本地服务器获取最近一次返回的错误代码
            /// </summary>
            protected int m_nErrorcode;
            /// <summary>
            /// Starts empty and keeps the last captcha string until a later failure with string
            /// data replaces it.
            /// </summary>
            protected string m_strCaptcha = "";
            protected Dictionary<string, string> m_Dic;
        }
    }
}
