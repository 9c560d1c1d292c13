using System;
using System.IO;
using System.Linq;
using MinoLix.LoginUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Security.Tests.MainSceneTests;

namespace Security.Tests
{
    /// <summary>
    /// The session jobs of the main scene, as the start runs them: the update tip, the other ways
    /// to log in, log out and exit, against the server stand-in in a fresh data root.
    /// </summary>
    public sealed class SessionJobsTests : IDisposable
    {
        const string kDownload = Server.Program.DefaultPrefix + "?r=Page/setup";
        ProgramRoot m_Root;
        Server.ServerHost m_Server;

        void Start(string versions = null)
        {
            m_Root = new ProgramRoot();
            // When versions is given, it is passed to StartServer; NewerVersion uses it to
            // announce a newer release.
            m_Server = StartServer(m_Root, versions);
            Assert.Null(Player.Program.MakeScene("main"));
        }

        public void Dispose()
        {
            // The null-conditionals let Dispose run even for a test that failed before Start.
            m_Root?.Dispose();
            m_Server?.Stop();
        }

        // The login view, once the pages' addresses are back from the server (a page shown
        // before them has no size to take).
        void ToLogin()
        {
            Start();
            RunUntil(() => State() == "LoginState" && Shown<LoginView>() && MinoLix.Core.TSingleton<MinoLix.WebPage.WebPageManager>.Instance().GetAllPageInfo().Count > 0);
            EngineHost.RunFrames(2);
        }

        void ToDesktop()
        {
            ToLogin();
            LogIn("demo", "secret");
            RunUntil(() => State() == "DeskTopState");
            EngineHost.RunFrames(2);
        }

        // A typed line of the start; what it prints is returned.
        static string Line(string line)
        {
            var output = new StringWriter();
            // Unlike PlanJobsTests.Line, the result of Apply is not checked here; callers assert
            // on the printed text instead.
            Player.Program.Apply(line, output);
            return output.ToString();
        }

        // The page the embedded browser at path shows, once it is loaded.
        static void RunUntilPage(string path, string page)
        {
            // The null-conditional makes the check false, and polling go on, while the browser
            // object does not exist yet.
            RunUntil(() => EngineHost.Find(path)?.GetComponent<ZenFulcrum.EmbeddedBrowser.Browser>().Url == Server.Program.DefaultPrefix + "?r=Page/" + page);
            EngineHost.RunFrames(2);
        }

        void NewerVersion(string softUrl)
        {
            Start("{\"Security\": {\"latest_version\": \"1.0.1.0\", \"force_update\": 1, \"download_url\": \"" + kDownload + "\", \"soft_url\": \"" + softUrl + "\"}}");
            RunUntil(() => Shown<TipsView>());
            EngineHost.RunFrames(2);
        }

        [Fact]
        public void TheUpdateTipsDownloadButtonOpensTheDownloadUrlAndQuits()
        {
            NewerVersion(Server.Program.DefaultPrefix);
            Assert.Equal("立即下载", Text("TipsCanvas(Clone)/Btn0/Text"));
            Assert.Equal("前往官网", Text("TipsCanvas(Clone)/Btn1/Text"));
            EngineHost.Click("TipsCanvas(Clone)/Btn0");
            // The download button opens exactly the download URL, once, and then the program
            // quits.
            Assert.Equal(new[] { kDownload }, EngineHost.BrowserUrls);
            Assert.True(EngineHost.HasQuit);
        }

        [Fact]
        public void AnEmptyOfficialSiteUrlOpensNothingAndStillQuits()
        {
            NewerVersion("");
            EngineHost.Click("TipsCanvas(Clone)/Btn1");
            Assert.Empty(EngineHost.BrowserUrls);
            Assert.True(EngineHost.HasQuit);
        }

        [Fact]
        public void ARememberedUserLogsInByTokenOnTheNextStartAndGetsTheAvatar()
        {
            ToLogin();
            // Auto-login is on, so a successful sign-in saves userinfo.dat under StreamingAssets.
            EngineHost.Toggle(kLogin + "AutoLoginTog", true);
            LogIn("demo", "secret");
            RunUntil(() => State() == "DeskTopState");
            Assert.True(File.Exists(Path.Combine(m_Root.Path, "Assets", "StreamingAssets", "userinfo.dat")));

            m_Root.Restart();
            Assert.Null(Player.Program.MakeScene("main"));
            RunUntil(() => State() == "DeskTopState");
            // The restart signs in by token, so the only password login is the one from the first
            // start.
            Assert.Single(m_Server.Received, r => r.Route == "Login/LoginUrl");
            Assert.Contains(m_Server.Received, r => r.Route == "Login/TokenLoginUrl");
            Assert.Equal(1001, Call("MinoLix.Tool.UserHelper", "GetUid"));
            // MainBar shows the picture the server holds for the user.
            RunUntil(() => EngineHost.Find("MainBarCanvas(Clone)/m_Avatar").GetComponent<Image>().overrideSprite != null);
            // The avatar is stored in the user's uid folder and compared by byte length with the
            // server's catalogue image.
            Assert.Equal(new FileInfo(Path.Combine(m_Root.Tree, "stubs", "server", "catalogue", "avatar.png")).Length,
                new FileInfo(Path.Combine(m_Root.Path, "UserData", "1001", "avatar.jpg")).Length);
        }

        [Fact]
        public void ASavedLoginCutShortBeforeItsFlagsLeavesTheLoginViewToSignInAgain()
        {
            ToLogin();
            EngineHost.Toggle(kLogin + "AutoLoginTog", true);
            LogIn("demo", "secret");
            RunUntil(() => State() == "DeskTopState");
            string saved = Path.Combine(m_Root.Path, "Assets", "StreamingAssets", "userinfo.dat");
            byte[] data = File.ReadAllBytes(saved);
            // The two flags at the end are lost, as after an interrupted write.
            File.WriteAllBytes(saved, data.Take(data.Length - 8).ToArray());

            m_Root.Restart();
            Assert.Null(Player.Program.MakeScene("main"));
            // Without the flags, the saved sign-in is not used: the login view comes up and no
            // token login is sent.
            RunUntil(() => State() == "LoginState" && Shown<LoginView>());
            EngineHost.RunFrames(2);
            Assert.DoesNotContain(m_Server.Received, r => r.Route == "Login/TokenLoginUrl");
            LogIn("demo", "secret");
            RunUntil(() => State() == "DeskTopState");
        }

        [Fact]
        public void TheWeChatPagesTokenOpensTheDesktop()
        {
            ToLogin();
            EngineHost.Click(kLogin + "WxLogin");
            RunUntilPage("WxLoginCanvas(Clone)/m_BrowserImgPanel/BrowserImg", "wx_login_url");
            // The page's side of the server signs the scanned user in and hands the page the token.
            string key;
            // The account demo is signed in directly in the server's store, which returns the
            // token and, through key, its token key.
            string token = m_Server.Store.SignIn(m_Server.Store.FindAccount("demo"), out key);
            // The page call passes uid 1001, the token and the key, and the start prints nothing
            // for it.
            Assert.Equal("", Line("js MH_SetToken [1001,\"" + token + "\",\"" + key + "\"]"));
            RunUntil(() => State() == "DeskTopState");
            Assert.False(EngineHost.Find("WxLoginCanvas(Clone)").activeSelf);
            // The user name may arrive after the desktop shows, so it is polled for.
            RunUntil(() => (string)Call("MinoLix.Tool.UserHelper", "GetUserName") == "demo");
            Assert.Equal(1001, Call("MinoLix.Tool.UserHelper", "GetUid"));
        }

        [Fact]
        public void TheRegisterPageReturnsTheNewNameToTheLoginView()
        {
            ToLogin();
            EngineHost.Type(kLogin + "NameFed", "someone");
            EngineHost.Click(kLogin + "m_RegeistBtn");
            RunUntilPage(kLogin + "m_RegeistPanel/m_BrowserPanel", "register_url");
            // While it is open, the register page replaces the login panel.
            Assert.False(EngineHost.Find(kLogin + "m_LoginPanelTrans").activeSelf);
            // The page hands back the registered name, and the login view shows it in place of
            // what was typed.
            Assert.Equal("", Line("js MH_ReturnToLogin [\"newuser\"]"));
            Assert.Equal("newuser", EngineHost.Find(kLogin + "NameFed").GetComponent<InputField>().text);
            Assert.False(EngineHost.Find(kLogin + "m_RegeistPanel").activeSelf);
            Assert.True(EngineHost.Find(kLogin + "m_LoginPanelTrans").activeSelf);
        }

        [Fact]
        public void MainBarsExitLogsOutOnTheServerAndShowsTheLoginView()
        {
            ToDesktop();
            EngineHost.Click("MainBarCanvas(Clone)/m_btnExit");
            RunUntil(() => State() == "LoginState" && Shown<LoginView>());
            Server.Request logout = m_Server.Received.Single(r => r.Route == "User/UserLoginOutUrl");
            // The logout request carries the session's token, and the store no longer holds a
            // session for it.
            Assert.NotEqual("", logout.Token);
            Assert.Null(m_Server.Store.FindSession(logout.Token));
        }

        [Fact]
        public void APageCallingReloadEndsTheSessionWithItsMessage()
        {
            ToLogin();
            // Remember-password is on, so the sign-in is saved to userinfo.dat, which the test
            // checks below.
            EngineHost.Toggle(kLogin + "RemPasswordTog", true);
            LogIn("demo", "secret");
            RunUntil(() => State() == "DeskTopState");
            string saved = Path.Combine(m_Root.Path, "Assets", "StreamingAssets", "userinfo.dat");
            Assert.True(File.Exists(saved));
            RunUntilPage("DesignNavWebCanvas(Clone)/m_BrowserImgPanel/BrowserImg", "index_url");
            // A reload call from the index page ends the session: a message box comes up, then the
            // login view once it is confirmed.
            Assert.Equal("", Line("js MH_Reload []"));
            EngineHost.RunFrames(2);
            Assert.Equal("登录已失效，请重新登录！", Text("MessageBoxCanvas(Clone)/m_textMessageContent"));
            EngineHost.Click("MessageBoxCanvas(Clone)/YesBtn");
            RunUntil(() => State() == "LoginState" && Shown<LoginView>());
            // The remembered sign-in is forgotten.
            Assert.False(File.Exists(saved));
        }

        [Fact]
        public void TheLoginViewsExitQuits()
        {
            ToLogin();
            EngineHost.Click(kLogin + "ExiteBtn");
            Assert.True(EngineHost.HasQuit);
        }
    }
}
