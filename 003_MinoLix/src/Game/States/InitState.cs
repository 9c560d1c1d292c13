/*
 * Runs the startup step: binds the UI, right-click menus and move-axis manager, then checks the
 * application version with a server before moving on to login. Enter reads the four-part version
 * from UserHelper, registers PostCheckVersion for a CheckVersionEvent and starts a CheckVersion
 * uploader with the check URL, app name and version string. PostCheckVersion then shows the
 * server's message and quits, offers a download or the official site and quits, or goes to
 * LoginState. m_LoadUrl and m_SoftUrl carry the URLs from the result to the button handlers.
 */
using MinoLix.Core;
using MinoLix.Game.Event;
using MinoLix.Game.RightMenu;
using MinoLix.Game.State;
using MinoLix.Impl;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Tool;
using MinoLix.Utility;
using System;

namespace MinoLix.Game.States
{
    /// <summary>
    /// 启动时的初始化状态
    /// </summary>
    class InitState : BaseState
    {
        string m_LoadUrl = "";
        string m_SoftUrl = "";
        public InitState() { }

        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);

            Init();
            int appMajor, appMinor, appRevision, appInner;
            string appName = "";
            // A version that cannot be read skips the server check; only a message box is shown
            // and the state stays here.
            if (GetVersion(out appMajor, out appMinor, out appRevision, out appInner, out appName))
            {
                string strAppVersion = $"{appMajor}.{appMinor}.{appRevision}.{appInner}";
                CheckVersionEvent chkEvent = new CheckVersionEvent();
                // The handler is registered before the uploader is created, so it is in place when
                // the event is dispatched.
                TSingleton<EventDispatcher>.Instance().RegistEventListener(chkEvent, PostCheckVersion);

                ThreadHelper.CreateUploader<CheckVersion> (TSingleton<URLconfig>.Instance().CheckVersionUrl,
                   appName, strAppVersion, chkEvent
                   );
            }
            else
            {
                Win32Wrapper.ShowMessageBox("提示", "版本检查失败", MB_DialogType.OK);
            }
        }


        void Init()
        {
            TSingleton<UIHelper>.Instance().DoBindWork();

            TSingleton<RightMenuImplement>.Instance().InitMenus();

            TSingleton<MoveObjAxisManager>.Instance().Init();
        }


        void PostCheckVersion(EventBase eventBase)
        {
            CheckVersionEvent chkEvent = eventBase as CheckVersionEvent;
            if (chkEvent.IsCheckSuccess)
            {
                UnityEngine.Debug.LogWarning(chkEvent.VersionState);
                // A successful check with a VersionState other than 1 or 100 shows the server's
                // message with a single button that quits.
                if (chkEvent.VersionState != 1 && chkEvent.VersionState != 100)
                {
                    UnityEngine.Debug.Log("维护 code : "+chkEvent.VersionState);
                    TipsInfo info_maintain = new TipsInfo("提示", chkEvent.Msg);
                    info_maintain.AddButton(new TipsButtonInfo("是", OnConfirmExit));
                    TSingleton<UIHelper>.Instance().ShowTipsCavas(info_maintain);
                    return;
                }
                if (chkEvent.IsDownload)
                {
                    // The URLs are kept for the two buttons; each button, and closing the prompt,
                    // ends the application.
                    m_LoadUrl = chkEvent.DownloadUrl;
                    m_SoftUrl = chkEvent.SoftUrl;
                    TipsInfo info = new TipsInfo("提示", "检测到有新版本，请先更新！");
                    info.AddButton(new TipsButtonInfo("立即下载", OnConfirmSuccess));
                    info.AddButton(new TipsButtonInfo("前往官网", GoToOfficialWebsite));
                    info.OnClose = Quit;
                    TSingleton<UIHelper>.Instance().ShowTipsCavas(info);
                }
                else
                {
                    GotoLogin();
                }
            }
            else
            {
                // A failed check shows a message and then quits.
                Win32Wrapper.ShowMessageBox("提示", "版本检测失败，请重启应用", MB_DialogType.OK);
                OnConfirmExit();
            }
        }

        private void GotoLogin()
        {
            TSingleton<StateManager>.Instance().GotoStateAsync(typeof(LoginState));
        }


        void OnConfirmSuccess()
        {
            // Opening the URL may throw; in either case the application quits afterwards.
            try
            {
                TSingleton<WebBrowser>.Instance().Open(m_LoadUrl);
            }
            catch
            {
                Win32Wrapper.ShowMessageBox("提示", "请求下载地址失败，请重新操作", MB_DialogType.OK);
            }
            Quit();


        }

        void OnConfirmExit()
        {
            Quit();
        }

        void Quit()
        {
            UnityEngine.Application.Quit();
        }

        void GoToOfficialWebsite()
        {
            try
            {
                TSingleton<WebBrowser>.Instance().Open(m_SoftUrl);
            }
            catch
            {
                Win32Wrapper.ShowMessageBox("提示", "请求官网地址失败，请重新操作", MB_DialogType.OK);
            }
            Quit();


        }

        bool GetVersion(out int major, out int minor, out int revision, out int inner, out string appName)
        {
            major = 0;
            minor = 0;
            revision = 0;
            inner = 0;
            appName = "";
            try
            {
                appName = TSingleton<UserHelper>.Instance().AppName;
                string[] strVersions = TSingleton<UserHelper>.Instance().AppVersion.Split('.');
                if (strVersions.Length != 4)
                {
                    return false;
                }
                // int.Parse throws on a non-numeric part, which the catch turns into false.
                major = int.Parse(strVersions[0]);
                minor = int.Parse(strVersions[1]);
                revision = int.Parse(strVersions[2]);
                inner = int.Parse(strVersions[3]);
            }
            catch (Exception er)
            {
                UnityEngine.Debug.LogError(er.Message);
                return false;
            }
            // int.Parse accepts a sign, so "1.-2.3.4" parses but is rejected here.
            return major >= 0 && minor >= 0 && revision >= 0 && inner >= 0;
        }

    }
}
