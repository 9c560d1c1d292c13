using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using MinoLix.Core;
using MinoLix.Core.IO;
using MinoLix.Game.State;
using MinoLix.LoginUI;
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Security.Tests
{
    // What the program logs as an exception while a test runs (and, where asked, as an error),
    // with its stack trace.
    internal sealed class LoggedExceptions : System.Collections.Generic.List<string>, IDisposable
    {
        readonly LogType m_Also;

        public LoggedExceptions(LogType also = LogType.Exception)
        {
            m_Also = also;
            Application.logMessageReceived += OnLog;
        }

        void OnLog(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Exception || type == m_Also)
                Add(condition + stackTrace);
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
        }
    }

    /// <summary>
    /// The start's main scene against the server stand-in on the URLConfig port, in a fresh data
    /// root (a copy of the tree's data files) where the program writes what it writes.
    /// </summary>
    public sealed class MainSceneTests : IDisposable
    {
        internal const string kLogin = "LoginCanvas(Clone)/";
        internal ProgramRoot m_Root;
        internal Server.ServerHost m_Server;

        void Start(string versions = null)
        {
            m_Root = new ProgramRoot();
            m_Server = StartServer(m_Root, versions);
            Assert.Null(Player.Program.MakeScene("main"));
        }

        // The server stand-in with its data files in a folder of the root.
        internal static Server.ServerHost StartServer(ProgramRoot root, string versions = null)
        {
            string data = Path.Combine(root.Path, "server");
            Directory.CreateDirectory(data);
            File.Copy(Path.Combine(root.Tree, "stubs", "server", "users.json"), Path.Combine(data, "users.json"));
            ProgramRoot.CopyDir(Path.Combine(root.Tree, "stubs", "server", "catalogue"), Path.Combine(data, "catalogue"));
            if (versions != null)
                File.WriteAllText(Path.Combine(data, "versions.json"), versions);
            return Server.Program.Start(Server.Program.DefaultPrefix, data);
        }

        public void Dispose()
        {
            m_Root?.Dispose();
            m_Server?.Stop();
        }

        // Frames until done, the replies from the server taking the time they take (10 s at most).
        internal static void RunUntil(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done() && !EngineHost.HasQuit && clock.ElapsedMilliseconds < 10000)
            {
                EngineHost.RunFrame();
                Thread.Sleep(5);
            }
            Assert.True(done());
        }

        internal static string State()
        {
            return TSingleton<StateManager>.Instance().GetCurState()?.GetType().Name;
        }

        // A member of one of the program's internal singletons.
        internal static object Call(string type, string method)
        {
            Type t = typeof(TSingleton<>).Assembly.GetTypes().Single(c => c.FullName == type);
            object single = typeof(TSingleton<>).MakeGenericType(t).GetMethod("Instance").Invoke(null, null);
            return t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes).Invoke(single, null);
        }

        internal static bool Shown<T>() where T : ViewPresenter
        {
            return TSingleton<UIController>.Instance().IsViewVisible<T>();
        }

        // Up to the login view, its widgets awake and bound.
        internal void ToLogin()
        {
            Start();
            RunUntil(() => State() == "LoginState" && Shown<LoginView>());
            EngineHost.RunFrames(2);
        }

        internal static void LogIn(string user, string password)
        {
            EngineHost.Type(kLogin + "NameFed", user);
            EngineHost.Type(kLogin + "PwdFed", password);
            EngineHost.Click(kLogin + "LoginBtn");
        }

        [Fact]
        public void StartsPassesTheVersionCheckAndShowsTheLoginView()
        {
            ToLogin();
            Assert.Contains(m_Server.Received, r => r.Route == "VersionInfo/CheckVersionUrl");
            Assert.False(EngineHost.HasQuit);
        }

        [Fact]
        public void AListedUserLogsInToTheDesktop()
        {
            ToLogin();
            LogIn("demo", "secret");
            // The user's name comes with the user's information, after the desktop is entered.
            RunUntil(() => State() == "DeskTopState" && (string)Call("MinoLix.Tool.UserHelper", "GetUserName") == "demo");
            Assert.Equal(1001, Call("MinoLix.Tool.UserHelper", "GetUid"));
            Assert.Contains(m_Server.Received, r => r.Route == "User/UserInfo");
            // The page config had every page the views look up (the kept ones come after those).
            var pages = TSingleton<MinoLix.WebPage.WebPageManager>.Instance().GetAllPageInfo();
            Assert.Equal(Server.Program.DefaultPrefix + "?r=Page/user_guide_url", pages["user_guide_url"].Url);
            // The user's database, made with its tables where nothing is there to copy.
            Assert.True(File.Exists(Path.Combine(m_Root.Path, "UserData", "1001", "huanwuvr.db")));
        }

        internal static string Text(string path)
        {
            return EngineHost.Find(path).GetComponent<Text>().text;
        }

        [Fact]
        public void AnEmptyUserNameShowsTheCheckOfTheLoginViewAndStays()
        {
            ToLogin();
            LogIn("", "secret");
            EngineHost.RunFrames(30);
            Assert.Equal("用户名或密码不能为空", Text(kLogin + "ErrorMsg"));
            Assert.Equal("LoginState", State());
            Assert.DoesNotContain(m_Server.Received, r => r.Route == "Login/LoginUrl");
        }

        [Fact]
        public void AnUnknownUserIsRefusedWithTheServersMessage()
        {
            ToLogin();
            LogIn("nobody", "secret");
            RunUntil(() => Text(kLogin + "ErrorMsg") != "");
            Assert.Equal("用户名或密码错误", Text(kLogin + "ErrorMsg"));
            Assert.Equal("LoginState", State());
            Assert.Equal("nobody", m_Server.Received.Single(r => r.Route == "Login/LoginUrl").Get("user"));
        }

        [Fact]
        public void ANewerVersionOnTheServerShowsTheTipAndQuits()
        {
            Start("{\"Security\": {\"latest_version\": \"1.0.1.0\", \"force_update\": 1}}");
            RunUntil(() => Shown<TipsView>());
            EngineHost.RunFrames(2);
            Assert.Equal("检测到有新版本，请先更新！", Text("TipsCanvas(Clone)/m_textMessageContent"));
            Assert.False(Shown<LoginView>());
            EngineHost.Click("TipsCanvas(Clone)/m_closeBtn");
            Assert.True(EngineHost.HasQuit);
            Assert.False(File.Exists(Path.Combine(m_Root.Path, "LogInfo", "exception.log")));
        }

        [Fact]
        public void AMaintenanceStateShowsItsNoticeAndStopsBeforeTheLogin()
        {
            Start("{\"Security\": {\"state\": 2, \"msg\": \"系统维护中\"}}");
            RunUntil(() => Shown<TipsView>());
            EngineHost.RunFrames(30);
            Assert.Equal("系统维护中", Text("TipsCanvas(Clone)/m_textMessageContent"));
            Assert.Equal("InitState", State());
            Assert.False(Shown<LoginView>());
        }

        [Fact]
        public void TheWindowsCloseExitsThroughTheProgramsExit()
        {
            ToLogin();
            FieldInfo hook = typeof(MinoLix.Utility.Win32Wrapper).GetField("s_WndProc", BindingFlags.NonPublic | BindingFlags.Static);
            Assert.NotNull(hook.GetValue(null));
            Assert.True(Player.Program.Apply("close", new StringWriter()));
            Assert.True(EngineHost.HasQuit);
            Assert.False(File.Exists(Path.Combine(m_Root.Path, "LogInfo", "exception.log")));
            // The program's exit gives the window's messages back before it quits.
            Assert.Null(hook.GetValue(null));
        }
    }
}
