/*
 * Drives the desktop by clicking, typing and sliding widgets found by their scene paths, then
 * checks what each job left behind: the values in DefaultProperty.xml under the data root, the
 * screen size, the URLs of the web views and system browser, the script calls made in the desktop
 * page, and the routes the test server received. ToDesktop must run first in every test, since it
 * creates the root and server that Setting, Dispose and the assertions depend on. Setting rereads
 * the file on each call, so a check placed right after a confirm sees what that confirm wrote.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using MinoLix.MainBar;
using MinoLix.Setting;
using MinoLix.WebPage;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Security.Tests.MainSceneTests;

namespace Security.Tests
{
    /// <summary>
    /// The desktop's jobs from MainBar and its pages: settings, window size, help and links, user
    /// center, the desktop page. The start's main scene on a 1920 by 1080 desktop, logged in as the
    /// server stand-in's user demo, in a fresh data root.
    /// </summary>
    public sealed class DesktopJobsTests : IDisposable
    {
        /// <summary>
        /// Scene path prefixes of the instantiated MainBar and settings canvases; a widget's name
        /// is appended to form the full path passed to EngineHost.
        /// </summary>
        const string kBar = "MainBarCanvas(Clone)/";
        const string kSet = "SettingViewCanvas(Clone)/";
        /// <summary>
        /// Created only on the first ToDesktop call and disposed with the test, so a Restart in the
        /// middle of a test keeps the same data root and server.
        /// </summary>
        ProgramRoot m_Root;
        Server.ServerHost m_Server;

        /// <summary>
        /// The null check means a second call after m_Root.Restart skips setup and only replays the
        /// start: it resets the screen to 1920 by 1080, builds the main scene, waits for the login
        /// view, logs in as demo and waits for the desktop state with MainBar shown. The two frames
        /// after each wait let the new view run before the next input.
        /// </summary>
        void ToDesktop()
        {
            if (m_Root == null)
            {
                m_Root = new ProgramRoot();
                m_Server = StartServer(m_Root, null);
            }
            EngineHost.SetScreenSize(1920, 1080);
            // MakeScene reports success by returning null, so a non-null value fails here with the
            // error it carries.
            Assert.Null(Player.Program.MakeScene("main"));
            RunUntil(() => State() == "LoginState" && Shown<MinoLix.LoginUI.LoginView>());
            EngineHost.RunFrames(2);
            LogIn("demo", "secret");
            RunUntil(() => State() == "DeskTopState" && Shown<MainBarView>());
            EngineHost.RunFrames(2);
        }

        /// <summary>
        /// Both fields stay null when a test fails before ToDesktop, hence the null-conditional
        /// calls.
        /// </summary>
        public void Dispose()
        {
            m_Root?.Dispose();
            m_Server?.Stop();
        }

        /// <summary>
        /// Loads the XML afresh and takes the first element named key at any depth. A key that is
        /// absent gives a null node, and reading its InnerText then throws.
        /// </summary>
        string Setting(string key)
        {
            var doc = new XmlDocument();
            doc.Load(Path.Combine(m_Root.Path, "Assets", "StreamingAssets", "Config", "DefaultProperty.xml"));
            return doc.SelectSingleNode("//" + key).InnerText;
        }

        /// <summary>
        /// Two frames give the settings view time to show before the assertion.
        /// </summary>
        void OpenSettings()
        {
            EngineHost.Click(kBar + "m_btnSet");
            EngineHost.RunFrames(2);
            Assert.True(Shown<SettingView>());
        }

        /// <summary>
        /// Finds a scene object by path and returns its component of type T, such as a Toggle or
        /// InputField, for reading widget state.
        /// </summary>
        static T Widget<T>(string path) where T : Component
        {
            return EngineHost.Find(path).GetComponent<T>();
        }

        [Fact]
        public void SettingsRewriteDefaultPropertyXmlAndAreReadBackOnTheNextStart()
        {
            ToDesktop();
            OpenSettings();
            // The meter toggle sets UNIT to "m", and clicking the autosave toggle flips it to off,
            // which is stored as "0".
            EngineHost.Click(kSet + "m_tglMeter");
            EngineHost.Type(kSet + "m_txtAutoSaveInterval", "10");
            EngineHost.Click(kSet + "m_tglAutoSave");
            EngineHost.Slide(kSet + "m_FovSlider", 90);
            EngineHost.Click(kSet + "m_tglLowRender");
            EngineHost.Click(kSet + "m_btnCertain");
            Assert.False(Shown<SettingView>());
            // Expected XML values once the dialog closes: the unit, the typed interval, autosave
            // off, the slider's FOV, and render model "1" for the low render toggle (the next test
            // shows the normal toggle stores "2").
            Assert.Equal(("m", "10", "0", "90", "1"),
                (Setting("UNIT"), Setting("AUTOSAVEINTERVAL"), Setting("ISOPENAUTOSAVE"), Setting("DEFAULTFOV"), Setting("RENDERMODEL")));

            // Restarting and logging in again makes the settings view load its state from the
            // rewritten XML, not from values still in memory.
            m_Root.Restart();
            ToDesktop();
            OpenSettings();
            Assert.True(Widget<Toggle>(kSet + "m_tglMeter").isOn);
            Assert.False(Widget<Toggle>(kSet + "m_tglAutoSave").isOn);
            Assert.Equal("10", Widget<InputField>(kSet + "m_txtAutoSaveInterval").text);
            // The slider was set to 90, and the FOV text field shows the same value after the
            // restart, so both widgets read the one stored setting.
            Assert.Equal("90", Widget<InputField>(kSet + "m_txtFov").text);
            Assert.True(Widget<Toggle>(kSet + "m_tglLowRender").isOn);
        }

        [Fact]
        public void ARenderLevelPickedAndCancelledIsNotAppliedByTheNextConfirm()
        {
            ToDesktop();
            OpenSettings();
            EngineHost.Click(kSet + "m_tglNormalRender");
            EngineHost.Click(kSet + "m_btnCertain");
            Assert.Equal("2", Setting("RENDERMODEL"));

            // Reopening the dialog after a confirm checks that the normal render choice survives
            // and stays shown.
            OpenSettings();
            EngineHost.Click(kSet + "m_tglLowRender");
            // Cancel must drop the pending low render pick, so the next opening shows normal again
            // and the following confirm writes "2" again, not "1".
            EngineHost.Click(kSet + "m_btnCancel");
            OpenSettings();
            Assert.True(Widget<Toggle>(kSet + "m_tglNormalRender").isOn);
            EngineHost.Click(kSet + "m_btnCertain");
            Assert.Equal("2", Setting("RENDERMODEL"));
        }

        [Fact]
        public void AnAutoSaveIntervalThatIsNoNumberIsRefusedAndTheStoredOneKept()
        {
            ToDesktop();
            OpenSettings();
            // "5" is the interval stored in a fresh data root; the field refuses the non-numeric
            // text and keeps showing it.
            EngineHost.Type(kSet + "m_txtAutoSaveInterval", "abc");
            Assert.Equal("5", Widget<InputField>(kSet + "m_txtAutoSaveInterval").text);
            EngineHost.Click(kSet + "m_btnCertain");
            Assert.Equal("5", Setting("AUTOSAVEINTERVAL"));
            // Refusing the input must not end in an exception, which would leave exception.log in
            // the LogInfo folder.
            Assert.False(File.Exists(Path.Combine(m_Root.Path, "LogInfo", "exception.log")));
        }

        [Fact]
        public void ShrinkAndMaximiseResizeTheWindowAndSaveTheSize()
        {
            ToDesktop();
            // Shrink swaps the bar's buttons, so the wait ends when the maximise button becomes
            // active; the window is then 1680 by 1050 and saved as "1680*1050".
            EngineHost.Click(kBar + "m_btnShrink");
            RunUntil(() => EngineHost.Find(kBar + "m_btnBlowUp").activeSelf);
            Assert.Equal((1680, 1050), (Screen.width, Screen.height));
            Assert.Equal("1680*1050", Setting("CURRENT_RESOLUTION"));
            // Maximise restores the 1920 by 1080 screen set in ToDesktop and saves the word
            // "FullScreen" in place of a size.
            EngineHost.Click(kBar + "m_btnBlowUp");
            RunUntil(() => EngineHost.Find(kBar + "m_btnShrink").activeSelf);
            Assert.Equal((1920, 1080), (Screen.width, Screen.height));
            Assert.Equal("FullScreen", Setting("CURRENT_RESOLUTION"));
        }

        [Fact]
        public void TheGuideOpensItsPageAndTheBackOfficeLinkReachesTheSystemBrowser()
        {
            ToDesktop();
            EngineHost.Click(kBar + "m_btnNoviceGuide");
            EngineHost.RunFrames(2);
            // The guide opens inside the program, in the GeneralWebView, on the server's user
            // guide page.
            Assert.Equal(Server.Program.DefaultPrefix + "?r=Page/user_guide_url", UIController().GetView<GeneralWebView>().BrowserURL);
            // The back office link leaves the program: its URL is handed to the system browser,
            // which EngineHost records in BrowserUrls. Before that the program asks the server for
            // User/Getssourl.
            EngineHost.Click(kBar + "m_btnEnterBackGround");
            RunUntil(() => EngineHost.BrowserUrls.Count > 0);
            Assert.Equal(Server.Program.DefaultPrefix + "?r=Page/backstage", EngineHost.BrowserUrls.Single());
            Assert.Contains(m_Server.Received, r => r.Route == "User/Getssourl");
        }

        [Fact]
        public void APageOpensACustomUrlViewWithItsTitle()
        {
            ToDesktop();
            string url = Server.Program.DefaultPrefix + "?r=Page/pano";
            // Runs the page-side command directly with its JSON-like argument list: the URL, the
            // title, a width of 1000, a height of 700 and a final "1".
            Player.Program.Apply("js MH_OpenCustomUrlWebView [\"" + url + "\",\"全景图\",1000,700,\"1\"]", new StringWriter());
            EngineHost.RunFrames(2);
            Assert.True(Shown<CustomUrlWebView>());
            Assert.Equal(url, UIController().GetView<CustomUrlWebView>().BrowserURL);
            Assert.Equal("全景图", EngineHost.Find("CustomUrlWebCanvas(Clone)/m_Title").GetComponent<Text>().text);
            // One page in its history: the shown operation panel can go neither back nor forward.
            Assert.False(Widget<Button>("CustomUrlWebCanvas(Clone)/m_BrowserOperationPanel/m_GoBackBtn").interactable);
            Assert.False(Widget<Button>("CustomUrlWebCanvas(Clone)/m_BrowserOperationPanel/m_GoForwardBtn").interactable);
        }

        [Fact]
        public void TheDesktopPageReceivesTheTokenAndUidAndTheUserCenterOpensItsPage()
        {
            ToDesktop();
            var nav = UIController().GetView<DesignNavWebView>();
            Assert.Equal(Server.Program.DefaultPrefix + "?r=Page/index_url", nav.BrowserURL);
            // PageCalls lists the script calls the program made in the embedded page; the expected
            // token is the one UserHelper.GetToken returns, and 1001 is the uid the test server
            // gives user demo.
            var calls = nav.GetBrowserPanel().GetComponentInChildren<ZenFulcrum.EmbeddedBrowser.Browser>().PageCalls;
            Assert.Contains("editorClient_setCookie(\"token\",\"" + Call("MinoLix.Tool.UserHelper", "GetToken") + "\")", calls);
            Assert.Contains("editorClient_setEditorUid(\"1001\")", calls);
            // The user center button opens its own web view on the server's task page.
            EngineHost.Click(kBar + "m_btnPersonalCenter");
            EngineHost.RunFrames(2);
            Assert.Equal(Server.Program.DefaultPrefix + "?r=Page/task_url", UIController().GetView<UserCenterWebView>().BrowserURL);
        }

        /// <summary>
        /// Returns the shared UIController singleton, through which the tests reach the views the
        /// scene has bound.
        /// </summary>
        static MinoLix.UIMgr.UIController UIController()
        {
            return MinoLix.Core.TSingleton<MinoLix.UIMgr.UIController>.Instance();
        }
    }
}
