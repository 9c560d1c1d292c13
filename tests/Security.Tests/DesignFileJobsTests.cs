/*
 * End-to-end tests of saving and reopening houses and designs. Each test drives the running
 * program through console lines, clicks and page calls, then polls with RunUntil for a server
 * request, HUD text, a state name or a file on disk. NextStart restarts and logs in again, so a
 * reopened house can only come from what was uploaded or written to disk. All tests share one
 * scene, owned by m_3D, which holds the plan scene, and the singleton House, read through
 * CurrentFloor and HouseInfos.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using MinoLix.Core;
using MinoLix.Draw2D;
using MinoLix.Edit3D;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.LoginUI;
using MinoLix.WebPage;
using UnityEngine;
using Xunit;
using static Security.Tests.MainSceneTests;

namespace Security.Tests
{
    /// <summary>
    /// Design files: saved to the server stand-in and opened back, saved and opened as local files,
    /// built from data, auto-saved, kept through a crash and recovered, and the house type replaced
    /// (PlanJobsTests' scene, a room made through the wall tools' own model calls).
    /// </summary>
    public sealed class DesignFileJobsTests : IDisposable
    {
        // Design3DJobsTests' scene, whose catalogue pieces are placed as its tests place them.
        readonly Design3DJobsTests m_3D = new Design3DJobsTests();

        /// <summary>
        /// xUnit disposes each test's instance, so every test tears down the scene that its own
        /// m_3D built.
        /// </summary>
        public void Dispose()
        {
            m_3D.Dispose();
        }

        PlanJobsTests m_Plan
        {
            // The plan scene is reached through the 3D tests' object, so both sets of helpers act
            // on one running scene.
            get { return m_3D.m_Plan; }
        }

        static House House
        {
            // A singleton, so after NextStart it reflects the house the restarted program has
            // open, not the one built earlier.
            get { return TSingleton<House>.Instance(); }
        }

        static Floor CurrentFloor
        {
            get { return House.GetCurrentFloor(); }
        }

        string UserDir
        {
            // Per-user data folder; the crash test expects the same id, 1001, as the logged-in
            // Uid.
            get { return Path.Combine(m_Plan.m_Scene.m_Root.Path, "UserData", "1001"); }
        }

        static void Line(string line)
        {
            PlanJobsTests.Line(line);
        }

        static void Command(string text)
        {
            // BackQuote is sent only when the command line is not active, so a line left open by
            // an earlier command is reused; a frame runs so it shows before text is typed.
            if (!EngineHost.Find("HUDCanvas(Clone)/m_CommandLine").activeInHierarchy)
            {
                Line("key BackQuote");
                EngineHost.RunFrame();
            }
            Line("type HUDCanvas(Clone)/m_CommandLine " + text);
            Line("key Return");
            // One frame lets the submitted command run; the crash test checks HasQuit straight
            // after this call returns.
            EngineHost.RunFrame();
        }

        static string Hud()
        {
            return Text("HUDCanvas(Clone)/m_txtMessage");
        }

        // A new house with its information and a w by h metre room.
        void NewRoom(float w, float h)
        {
            // The house information is filled before the room is drawn from the origin to (w, h)
            // metres.
            m_Plan.NewHouse();
            StoreyAnd3DJobsTests.FillInfo();
            StoreyAnd3DJobsTests.Room(Vector2.zero, new Vector2(w, h));
        }

        static void To3D()
        {
            Line("click Draw2DCanvas(Clone)/m_FinishBtn");
            // Leaving 2D is asynchronous, so the wait is on the state name; five more frames run
            // before callers measure walls or place pieces.
            RunUntil(() => State() == "OverlookState");
            EngineHost.RunFrames(5);
        }

        bool Received(string route)
        {
            // True once any recorded request used that route; callers poll it with RunUntil.
            return m_Plan.m_Scene.m_Server.Received.Any(r => r.Route == route);
        }

        // The program's next start, logged in at the desktop.
        void NextStart()
        {
            m_Plan.m_Scene.m_Root.Restart();
            // MakeScene is expected to return null when the main scene starts without error.
            Assert.Null(Player.Program.MakeScene("main"));
            RunUntil(() => State() == "LoginState" && Shown<LoginView>());
            EngineHost.RunFrames(2);
            LogIn("demo", "secret");
            RunUntil(() => State() == "DeskTopState" && Shown<DesignNavWebView>());
            EngineHost.RunFrames(2);
        }

        static ZenFulcrum.EmbeddedBrowser.Browser Page<T>() where T : WebView
        {
            // The embedded browser inside the view's panel; its PageCalls list records the script
            // calls the program sent to the page.
            return TSingleton<MinoLix.UIMgr.UIController>.Instance().GetView<T>().GetBrowserPanel().GetComponentInChildren<ZenFulcrum.EmbeddedBrowser.Browser>();
        }

        static float RoomArea()
        {
            // Assert.Single also fails the test unless the floor has exactly one room.
            return Assert.Single(CurrentFloor.GetRooms()).FloorAcreage;
        }

        [Fact]
        public void APlanSavedIn2DOpensBackAsATemplateWithItsRoomAndBackground()
        {
            NewRoom(4, 3);
            float area = RoomArea();
            // The floor's plan picture, as a traced plan has it.
            string picture = Path.Combine(m_Plan.m_Scene.m_Root.Tree, "stubs", "server", "catalogue", "sofa01.png");
            // The picture path is set straight on the floor model, so the save must upload it
            // along with the plan.
            CurrentFloor.SetBackgroundImgPath(picture);
            Line("click Draw2DCanvas(Clone)/m_SaveBtn");
            RunUntil(() => Received("HouseModel/Upload2DHouse"));
            RunUntil(() => Hud().Contains("户型保存成功"));
            // Single also requires the image route to have been sent only once, and that request
            // must carry two files.
            Assert.Equal(2, m_Plan.m_Scene.m_Server.Received.Single(r => r.Route == "HouseModel/Upload2DImage").Files.Count);
            string guid = House.HouseInfos.m_strFileGuid;
            // For a plan saved for the first time, the saved file's guid equals the house's
            // initial guid.
            Assert.Equal(House.HouseInfos.m_strInitHouseGuid, guid);

            NextStart();
            // The saved plan is reopened by guid through the page's script bridge, as the desktop
            // page would do it.
            Line("js MH_OpenHouseModel [\"" + guid + "\"]");
            RunUntil(() => State() == "Draw2DState");
            // Areas are compared to three decimal places, so rounding from the round trip is
            // allowed.
            Assert.Equal(area, RoomArea(), 3);
            Assert.Equal(4, CurrentFloor.GetWalls().Count);
            Assert.Equal(guid, House.HouseInfos.m_strFileGuid);
            // The pack kept with its row in the user's database, for the next open; the picture downloaded for the floor.
            Assert.True(File.Exists(Path.Combine(UserDir, "House", guid + ".hpack")));
            var key = new System.Collections.Generic.Dictionary<string, object> { { "Guid", guid } };
            Assert.NotNull(TSingleton<MinoLix.DatabaseOption.DatabaseHelper>.Instance().SelectDataOne<MinoLix.DatabaseTableObj.HouseModelDetails>("HouseModelDetails", key));
            // The background arrives by download after the state change, so its path is polled;
            // sizes are compared because the local copy gets its own path.
            RunUntil(() => File.Exists(CurrentFloor.GetBackgroundImgPath()));
            Assert.Equal(new FileInfo(picture).Length, new FileInfo(CurrentFloor.GetBackgroundImgPath()).Length);
        }

        [Fact]
        public void ADesignSavedIn3DOpensBackWithItsWallsAndPieces()
        {
            NewRoom(4, 3);
            To3D();
            Bounds walls = StoreyAnd3DJobsTests.WallBounds();
            // The position is read from the placed piece before saving, to compare with the
            // reopened one.
            Vector3 at = m_3D.Place("sofa01", new Vector3(3f, 0f, 1f)).GetPosition();
            Line("click Edit3DCanvas(Clone)/m_SaveBtn");
            RunUntil(() => Received("MyBluePrint/Upload3DHouse"));
            RunUntil(() => Hud().Contains("方案保存成功"));
            Assert.True(Received("MyBluePrint/Upload3DImage"));
            string guid = House.HouseInfos.m_strFileGuid;
            // The upload carries the design's file guid as its guid field, and reopening uses that
            // same guid.
            Assert.Equal(guid, m_Plan.m_Scene.m_Server.Received.Single(r => r.Route == "MyBluePrint/Upload3DHouse").Get("guid"));

            NextStart();
            Line("js MH_OpenBluePrint [\"" + guid + "\"]");
            RunUntil(() => State() == "OverlookState");
            EngineHost.RunFrames(5);
            Assert.Equal(guid, House.HouseInfos.m_strFileGuid);
            Assert.Single(CurrentFloor.GetRooms());
            // Wall bounds are compared by center and size, so walls that moved or resized after
            // reopening fail.
            Assert.Equal(walls.center, StoreyAnd3DJobsTests.WallBounds().center);
            Assert.Equal(walls.size, StoreyAnd3DJobsTests.WallBounds().size);
            Furniture sofa = Assert.Single(House.GetAllFurnitures());
            // A piece's spawn user data is its catalogue Resource; its Guid names the catalogue
            // item.
            Assert.Equal("sofa01", ((MinoLix.DatabaseTableObj.Resource)sofa.GetSpawnInfo().GetUserData()).Guid);
            // A one-millimetre tolerance on the reopened piece's position.
            Assert.True(Vector3.Distance(at, sofa.GetPosition()) < 0.001f);
        }

        [Fact]
        public void ADesignSavedAsALocalFileOpensOnTheNextStart()
        {
            NewRoom(4, 3);
            float area = RoomArea();
            To3D();
            string file = Path.Combine(m_Plan.m_Scene.m_Root.Path, "mine.hpack");
            // The file line gives the path that the following Save As writes to.
            Line("file " + file);
            Line("click Edit3DCanvas(Clone)/m_SaveAsBtn");
            RunUntil(() => File.Exists(file) && State() == "OverlookState");
            // Saving to a local file sends no design upload.
            Assert.False(Received("MyBluePrint/Upload3DHouse"));

            NextStart();
            Line("file " + file);
            // LoadHome opens the file named by the file line just before it.
            Command("LoadHome");
            RunUntil(() => State() == "OverlookState");
            Assert.Equal(area, RoomArea(), 3);
        }

        [Fact]
        public void ADesignSavedWhereTheDecimalMarkIsACommaOpensWhereItIsAPoint()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // An invariant culture whose decimal mark is a comma, so only the number format
            // differs on save.
            var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            try
            {
                CultureInfo.CurrentCulture = comma;
                NewRoom(4, 3);
                float area = RoomArea();
                To3D();
                string file = Path.Combine(m_Plan.m_Scene.m_Root.Path, "mine.hpack");
                Line("file " + file);
                Line("click Edit3DCanvas(Clone)/m_SaveAsBtn");
                RunUntil(() => File.Exists(file) && State() == "OverlookState");

                // Read back under the invariant culture; an equal area shows the pack's numbers
                // parse the same whatever the current culture is.
                CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
                NextStart();
                Line("file " + file);
                Command("LoadHome");
                RunUntil(() => State() == "OverlookState");
                Assert.Equal(area, RoomArea(), 3);
            }
            finally
            {
                // The culture is restored even when an assertion fails, so later code runs under
                // the original culture.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void TheUserCentersDataBuildsTheHouseItDescribes()
        {
            m_Plan.m_Scene.ToLogin();
            LogIn("demo", "secret");
            RunUntil(() => State() == "DeskTopState" && Shown<DesignNavWebView>());
            EngineHost.RunFrames(2);
            Line("js MH_OpenUserCenter []");
            EngineHost.RunFrames(2);
            // A 200 by 150 pixel plan at 50 pixels a metre, one room named by its label.
            string json = "{\\\"size\\\":[150,200],\\\"scale\\\":[1,1],\\\"wall\\\":[[0,0,200,0],[200,0,200,150],[200,150,0,150],[0,150,0,0]],"
                + "\\\"window\\\":[],\\\"door\\\":[],\\\"ocr\\\":[{\\\"客厅\\\":[90,70,110,80]}]}";
            // The first argument becomes the initial house guid; the JSON is escaped twice so its
            // quotes survive inside the script line's string argument.
            Line("js MH_AutoCreateHouseModel [\"tpl-7\",\"" + json + "\"]");
            RunUntil(() => State() == "Draw2DState" && CurrentFloor.GetRoomsCount() == 1);
            Assert.Equal(4, CurrentFloor.GetWalls().Count);
            // Wall lengths follow from pixels over scale: 200 / 50 = 4 m and 150 / 50 = 3 m, two
            // of each, sorted before comparing.
            Assert.Equal(new[] { 3f, 3f, 4f, 4f }, CurrentFloor.GetWalls().Select(w => (float)Math.Round(w.GetLength(), 3)).OrderBy(l => l));
            Assert.Equal("客厅", CurrentFloor.GetRooms()[0].RoomName);
            Assert.Equal("tpl-7", House.HouseInfos.m_strInitHouseGuid);
        }

        [Fact]
        public void AChangedHouseIsAutoSavedAfterTheInterval()
        {
            NewRoom(4, 3);
            // A small interval makes the auto-save timer fire while RunUntil is polling.
            DefaultProperty.AUTOSAVEINTERVAL = 0.02f;
            string dir = Path.Combine(UserDir, "AutoSave", House.HouseInfos.m_strInitHouseGuid);
            // Auto-saved packs go under AutoSave and the house's initial guid; the name pattern is
            // the one every auto-save check here uses.
            RunUntil(() => Directory.Exists(dir) && Directory.GetFiles(dir, "*年*.hpack").Length > 0);
            // The auto-save leaves the plan open in 2D.
            Assert.Equal("Draw2DState", State());
        }

        [Fact]
        public void AnExceptionSavesTheHouseWritesTheLogsAndQuits()
        {
            NewRoom(4, 3);
            Command("ThrowException");
            Assert.True(EngineHost.HasQuit);
            string guid = House.HouseInfos.m_strInitHouseGuid;
            string dir = Path.Combine(UserDir, "AutoSave", guid);
            // Exactly one pack is written on the crash, with a crash.log beside it naming the
            // house.
            Assert.Single(Directory.GetFiles(dir, "*年*.hpack"));
            Assert.Contains("HouseId :" + guid, File.ReadAllText(Path.Combine(dir, "crash.log")));
            // The exception log under the root's LogInfo folder records the exception type and the
            // logged-in user.
            string log = File.ReadAllText(Path.Combine(m_Plan.m_Scene.m_Root.Path, "LogInfo", "exception.log"));
            Assert.Contains("[type]:Exception", log);
            Assert.Contains("Uid : 1001", log);
        }

        [Fact]
        public void TheNextStartOffersTheAutoSavedHouseAndOpensIt()
        {
            NewRoom(4, 3);
            float area = RoomArea();
            string guid = House.HouseInfos.m_strInitHouseGuid;
            // TestAutoSave writes an auto-save at once instead of waiting for the interval.
            Command("TestAutoSave");
            string file = Path.GetFileName(Assert.Single(Directory.GetFiles(Path.Combine(UserDir, "AutoSave", guid), "*年*.hpack")));

            NextStart();
            Assert.True(Shown<AutoSaveWebView>());
            // The recovery page is offered the house with FileType "2"; after the house is
            // ignored, the next start sends "1".
            Assert.Contains(Page<AutoSaveWebView>().PageCalls, c => c.StartsWith("setHspackData(") && c.Contains(guid) && c.Contains("\\\"FileType\\\":\\\"2\\\""));
            // The open button passes the house guid and the chosen pack's file name.
            Line("js MH_ClickOpenBtn [\"" + guid + "\",\"" + file + "\"]");
            RunUntil(() => State() == "Draw2DState");
            Assert.False(Shown<AutoSaveWebView>());
            Assert.Equal(area, RoomArea(), 3);
        }

        [Fact]
        public void TheRecoveryPagesIgnoreDeleteAndDeleteAllDoWhatTheySay()
        {
            NewRoom(4, 3);
            string guid = House.HouseInfos.m_strInitHouseGuid;
            string dir = Path.Combine(UserDir, "AutoSave", guid);
            Command("TestAutoSave");
            // The files are named by the second.
            System.Threading.Thread.Sleep(1100);
            Command("TestAutoSave");
            string[] files = Directory.GetFiles(dir, "*年*.hpack").Select(Path.GetFileName).ToArray();
            // Two saves a second apart give two separate files.
            Assert.Equal(2, files.Length);

            NextStart();
            Line("js MH_ClickDeleteBtn [\"" + guid + "\",\"" + files[0] + "\"]");
            EngineHost.RunFrames(2);
            // Only the named file is deleted; the other pack stays.
            Assert.Equal(new[] { files[1] }, Directory.GetFiles(dir, "*年*.hpack").Select(Path.GetFileName));
            // Ignored, the house's row goes and the page, with no row left, closes; the next start
            // offers it again as ignored.
            Line("js MH_ClickIgnoreBtn [\"" + guid + "\"]");
            EngineHost.RunFrames(2);
            // Ignoring writes a flag file into the house's auto-save folder instead of deleting
            // its packs.
            Assert.True(File.Exists(Path.Combine(dir, "IgnoreFlag.txt")));
            Assert.False(Shown<AutoSaveWebView>());

            NextStart();
            Assert.Contains(Page<AutoSaveWebView>().PageCalls, c => c.StartsWith("setHspackData(") && c.Contains("\\\"FileType\\\":\\\"1\\\""));
            Line("js MH_ClickDeleteAllBtn [\"" + guid + "\"]");
            // The folder is checked with no frame run, so DeleteAll removes it while the script
            // call is handled.
            Assert.False(Directory.Exists(dir));
        }

        [Fact]
        public void AReplacedHouseTypeKeepsTheDesignsGuid()
        {
            // A 4 m by 3 m plan saved, then a 6 m by 5 m design saved in 3D.
            NewRoom(4, 3);
            float area = RoomArea();
            Line("click Draw2DCanvas(Clone)/m_SaveBtn");
            RunUntil(() => Hud().Contains("户型保存成功"));
            // The saved plan's guid, used later as the replacement house type.
            string plan = House.HouseInfos.m_strFileGuid;
            // The create button goes back to the desktop, where a second, new house is started.
            Line("click Draw2DCanvas(Clone)/m_CreateBtn");
            RunUntil(() => State() == "DeskTopState" && Shown<DesignNavWebView>());
            EngineHost.RunFrames(2);
            Line("js MH_CreateHouseModel []");
            RunUntil(() => State() == "Draw2DState" && Shown<HouseInfoEditorView>());
            StoreyAnd3DJobsTests.FillInfo();
            StoreyAnd3DJobsTests.Room(Vector2.zero, new Vector2(6, 5));
            To3D();
            Line("click Edit3DCanvas(Clone)/m_SaveBtn");
            RunUntil(() => Received("MyBluePrint/Upload3DHouse") && State() == "OverlookState");
            string design = House.HouseInfos.m_strFileGuid;

            Line("click Edit3DCanvas(Clone)/m_ChangeHouseModelBtn");
            EngineHost.RunFrames(2);
            Line("click HouseModifyCanvas(Clone)/m_ReplaceHouseBtn");
            EngineHost.RunFrames(2);
            Assert.True(Shown<HouseModelWebView>());
            // The earlier 4 by 3 plan replaces the 6 by 5 design's house type once the message box
            // is confirmed.
            Line("js MH_ChangeHouseModel [\"" + plan + "\"]");
            RunUntil(() => Shown<MinoLix.MessageBox.MessageBoxView>());
            EngineHost.RunFrames(2);
            Line("click MessageBoxCanvas(Clone)/YesBtn");
            // The replacement can take several frames, so the wait lasts until the summed room
            // area equals the plan's area.
            RunUntil(() => State() == "OverlookState" && Math.Abs(CurrentFloor.GetRooms().Sum(r => r.FloorAcreage) - area) < 0.001f);
            Assert.Equal(area, RoomArea(), 3);
            // The design keeps its own file guid rather than taking the plan's.
            Assert.Equal(design, House.HouseInfos.m_strFileGuid);
            Assert.False(Shown<HouseModelWebView>());
        }

        [Fact]
        public void AnEmptyPlanIsNotSaved()
        {
            // A house with information but no room drawn.
            m_Plan.NewHouse();
            StoreyAnd3DJobsTests.FillInfo();
            Line("click Draw2DCanvas(Clone)/m_SaveBtn");
            EngineHost.RunFrames(5);
            Assert.Contains("空户型不能保存.", Hud());
            Assert.Equal("Draw2DState", State());
            // An empty plan is refused before any image upload is sent.
            Assert.False(Received("HouseModel/Upload2DImage"));
        }

        // The plan's picture can't be written (a folder stands where it goes): the save says so and
        // goes back to the plan, and a waiting view that another task holds stays shown.
        [Fact]
        public void AFailedPlanPictureLeavesAnotherTasksWaitingViewShown()
        {
            NewRoom(4, 3);
            // A folder stands at the screenshot's path, so writing the picture fails.
            Directory.CreateDirectory(GameClient.GetScreenshotName());
            // One waiting entry is pushed as another task's, before the save pushes its own.
            TSingleton<MinoLix.Tool.WaitingViewMgr>.Instance().PushWaitingStack();
            Line("click Draw2DCanvas(Clone)/m_SaveBtn");
            RunUntil(() => Hud().Contains("截图失败"));
            RunUntil(() => State() == "Draw2DState");
            // After the failed save the waiting panel stays active, because the other entry is
            // still on the stack.
            Assert.True(EngineHost.Find("HUDCanvas(Clone)/m_WaitingPanel").activeSelf);
            Assert.False(Received("HouseModel/Upload2DHouse"));
        }

        // The console's SavePure to a folder that isn't there writes nothing and leaves the plan open.
        [Fact]
        public void ASavePureThatCannotBeWrittenLeavesThePlanOpen()
        {
            NewRoom(4, 3);
            // The target's parent folder does not exist, so SavePure cannot write the file.
            Line("file " + Path.Combine(m_Plan.m_Scene.m_Root.Path, "missing", "mine.hpack"));
            Command("SavePure");
            EngineHost.RunFrames(5);
            // The failed write neither quits the program nor leaves 2D.
            Assert.False(EngineHost.HasQuit);
            Assert.Equal("Draw2DState", State());
        }
    }
}
