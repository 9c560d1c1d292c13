/*
 * Keeps one process-wide login session in static fields and drives it synchronously on top of an
 * asynchronous request. Login sends a LoginRequest, then blocks on an AutoResetEvent until
 * OnLoginRecv stores the token, token key and UID and signals. It repeats this until success or
 * timeout. After the first success a timer calls Login again with the saved arguments every three
 * days. All state is static and each attempt runs under one lock, so concurrent Login calls make
 * their attempts one at a time.
 */
using System;
using System.Timers;
using System.Threading;
using MinoLix.Network;
using Tool;

namespace PritaDex
{
    namespace Http
    {
        public class LoginHelper
        {
            private static string m_token;
            private static string m_tokenKey;
            private static bool m_isLogin = false;
            public static string TokenKey { get { return m_tokenKey; } private set { m_tokenKey = value; } }
            public static string Token { get { return m_token; } private set { m_token = value; } }
            //use login recieved UID;
            public static string UID { get { return m_uid; } }
            public static bool IsLogin { get { return m_isLogin; } private set { m_isLogin = value; } }
            //use for RemoteCall
            private static string m_loginUrl;
            private static string m_user;
            private static string m_pwd;
            private static int m_outTime;
            private static string m_uid;
            /// <summary>
            /// Signalled by OnLoginRecv once a response has been handled; Login resets it before
            /// each request so that WaitOne waits for that request's own callback.
            /// </summary>
            private static AutoResetEvent m_autoResetEvn = new AutoResetEvent(true);
            private static object m_syncObj = new object();
            private static System.Timers.Timer m_loginTick = null;
            /// <summary>
            /// login state should reset if net disconnet
            /// local agent called example: Http.LoginHelper.ResetLoginState();
            /// </summary>
            public static void ResetLoginState()
            {
                m_isLogin = false;
            }
            /// <summary>
            /// outTime is in seconds and -1 means retry forever. The timeout is checked only
            /// between attempts. With outTime 5 and a failing server, each attempt takes at least
            /// the 3-second wait in OnLoginRecv plus the 1-second sleep here, and the exception is
            /// thrown at the first check after more than 5 seconds.
            /// </summary>
            public static void Login(string loginUrl, string user, string pwd, int outTime = -1)
            {
                DateTime l = DateTime.Now;
                while (true)
                {
                    lock (m_syncObj)
                    {
                        m_autoResetEvn.Reset();
                        m_loginUrl = loginUrl;
                        m_user = user;
                        m_pwd = pwd;
                        m_outTime = outTime;
                        m_isLogin = false;
                        // Arguments are saved before sending so that LoginTick can repeat the same
                        // login later.
                        LoginRequest.PostRequest(m_loginUrl, m_user, m_pwd, OnLoginRecv);
                        m_autoResetEvn.WaitOne();
                    }
                    if (IsLogin == true)
                    {
                        break;
                    }
                    else if (outTime != -1)
                    {
                        if ((DateTime.Now - l).TotalSeconds > outTime)
                        {
                            throw new Exception("登录超时！");
                        }
                    }
                    Thread.Sleep(1000);
                }
                // Only the first successful Login creates the timer; later logins, including those
                // it triggers, reuse it.
                if (m_loginTick == null)
                {
                    m_loginTick = new System.Timers.Timer();
                    m_loginTick.Elapsed += LoginTick;
                    // 3 * 24 * 3600 * 1000 = 259,200,000 milliseconds, three days.
                    m_loginTick.Interval = 3 * 24 * 3600 * 1000;//每3天登录一次
                    m_loginTick.AutoReset = true;
                    m_loginTick.Start();
                }
            }
            private static void LoginTick(object sender, System.Timers.ElapsedEventArgs args)
            {
                Login(m_loginUrl, m_user, m_pwd, m_outTime);
            }
            /// <summary>
            /// Runs when the request finishes, whether it succeeded or not; it must reach Set on
            /// every path or Login's WaitOne never returns.
            /// </summary>
            private static void OnLoginRecv(Uploader loader)
            {
                LoginRequest request = loader as LoginRequest;
                UploadState state = request.GetState();
                if (UploadState.UpState_Success == state)
                {
                    LogTool.Info("登录成功！");
                    m_token = request.GetToken();
                    m_tokenKey = request.GetTokenKey();
                    m_uid = request.GetUID();
                    m_isLogin = true;
                }
                else
                {
                    LogTool.Info("登录失败，3s后重新尝试！");
                    m_isLogin = false;
                    System.Threading.Thread.Sleep(3000);
                }
                m_autoResetEvn.Set();
            }     
        }
    }
}
