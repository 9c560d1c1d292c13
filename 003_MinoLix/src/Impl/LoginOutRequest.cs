/*
 * Posts a logout request and, once a non-null reply has been analysed, dispatches the
 * caller-supplied LoginOutEvent. The event goes out whether the reply reports success, reports an
 * error or fails to parse. An errorcode of "0" yields US_Done; any other code is stored with its
 * msg and yields US_Exception. PostRequest hands its argument array to ThreadHelper.CreateUploader
 * unchanged.
 */
namespace MinoLix.Impl
{
    using MinoLix;
    using MinoLix.Core;
    using MinoLix.Game.Event;
    using MinoLix.Network;
    using MinoLix.Tool;
    using LitJson;
    using System;
    using UnityEngine;

    internal class LoginOutRequest : BaseEmUploader
    {
        protected int m_nErrorcode;
        protected LoginOutEvent m_outEvent;
        protected string m_strErrorMsg = string.Empty;

        public LoginOutRequest(string url, LoginOutEvent outEvent) : base(url, 0x1388)
        {
            this.m_strUrl = url;
            m_outEvent = outEvent;
        }

        protected override void FinishUpload(UploadState eState)
        {
            Debug.Log(this.GetName() + " finish with " + eState + " Exception: " + this.m_strError);
            base.FinishUpload(eState);
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            if (strRecieve != null)
            {
                try
                {
                    // The finally block runs on every path through this try, including the early
                    // success return, so each non-null reply dispatches the event exactly once; a
                    // null reply dispatches nothing.
                    JsonData data = JsonMapper.ToObject(strRecieve);
                    if (data["errorcode"].ToString() == "0")
                    {
                        return UploadState.US_Done;
                    }
                    Debug.Log(("errorcode:" + data["errorcode"].ToString()) + "_msg:" + data["msg"].ToString());
                    this.m_nErrorcode = Convert.ToInt32(data["errorcode"].ToString());
                    this.m_strErrorMsg = data["msg"].ToString();
                    return UploadState.US_Exception;
                }
                catch (System.Exception e)
                {
                    Debug.LogError("LoginOutRequest   " + e.Message);
                }
                finally
                {
                    TSingleton<EventDispatcher>.Instance().DispatchEvent<LoginOutEvent>(m_outEvent);
                }
            }
            return UploadState.US_Exception;
        }

        public static void PostRequest(object[] obj)
        {
            ThreadHelper.CreateUploader<LoginOutRequest>(obj);
        }
    }
}
