/*
 * Drives the 2D plan end to end. Line is the single way in: each click, type, mouse, key, select
 * or js command goes through Player.Program.Apply and must succeed with no output. NewHouse logs
 * in with MainSceneTests' helpers, waits for the desktop's web view and calls a page function that
 * opens the plan with the house information editor. NewPlan fills in and confirms that editor.
 * ClickAt and DrawRoom then work in plan metres converted by the Draw2DView, and the tests check
 * the current Floor's walls and rooms, panel texts, key-chord undo and redo, and the server routes
 * a new house calls. PlanComponentsTests reuses NewHouse, Line and ClickAt.
 */
using System;
using System.IO;
using System.Linq;
using MinoLix.Core;
using MinoLix.Draw2D;
using MinoLix.Game.HouseManager;
using MinoLix.SidePanel;
using MinoLix.UIMgr;
using UnityEngine;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The 2D plan's jobs from the desktop, through typed lines as the start applies them, against
    /// the server stand-in (MainSceneTests' scene and helpers).
    /// </summary>
    public sealed class PlanJobsTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own scene. Dispose releases its root and server.
        /// </summary>
        internal readonly MainSceneTests m_Scene = new MainSceneTests();

        public void Dispose()
        {
            m_Scene.Dispose();
        }

        // A typed line that the start takes without a word back.
        internal static void Line(string line)
        {
            var output = new StringWriter();
            // A false return or any text written fails the test at the command that went wrong.
            Assert.True(Player.Program.Apply(line, output));
            Assert.Equal("", output.ToString());
        }

        static bool Shown(string view)
        {
            // The view is looked up by simple name in House's assembly under MinoLix.Draw2D. A
            // wrong name makes GetType return null.
            Type type = typeof(House).Assembly.GetType("MinoLix.Draw2D." + view);
            ViewPresenter shown = TSingleton<UIController>.Instance().GetView(type);
            // A view that was never created counts as not shown.
            return shown != null && shown.IsVisible();
        }

        // Logged in on the desktop, then a new house from the page's MH_CreateHouseModel.
        internal void NewHouse()
        {
            m_Scene.ToLogin();
            MainSceneTests.LogIn("demo", "secret");
            // This waits for DesignNavWebView, the page the js command below goes to. RunUntil
            // gives up after 10 s and then fails.
            MainSceneTests.RunUntil(() => MainSceneTests.State() == "DeskTopState" && MainSceneTests.Shown<MinoLix.WebPage.DesignNavWebView>());
            EngineHost.RunFrames(2);
            // Calls MH_CreateHouseModel with an empty argument list. The plan and the information
            // editor must then both come up.
            Line("js MH_CreateHouseModel []");
            MainSceneTests.RunUntil(() => MainSceneTests.State() == "Draw2DState" && MainSceneTests.Shown<HouseInfoEditorView>());
            EngineHost.RunFrames(2);
        }

        const string kWallPanel = "SidePanel2DCanvas(Clone)/m_LeftBgPanel/SidePanelItem(Clone)/m_ContentPanel/Wall2DPanel(Clone)/";

        static Draw2DView Plan
        {
            get { return TSingleton<UIController>.Instance().GetView<Draw2DView>(); }
        }

        static Floor CurrentFloor
        {
            get { return TSingleton<House>.Instance().GetCurrentFloor(); }
        }

        // A new house with its information filled in, the plan empty before it.
        void NewPlan()
        {
            NewHouse();
            Line("type HouseInfoCanvas(Clone)/m_HouseNameInput 样板间");
            Line("type HouseInfoCanvas(Clone)/m_CommunityNameInput 阳光小区");
            Line("type HouseInfoCanvas(Clone)/m_ProvinceDropdown/m_inputField 北京市");
            Line("type HouseInfoCanvas(Clone)/m_CityDropdown/m_inputField 北京市");
            Line("type HouseInfoCanvas(Clone)/m_AreaDropdown/m_inputField 朝阳区");
            Line("click HouseInfoCanvas(Clone)/m_EnterBtn");
            EngineHost.RunFrames(3);
            // The editor being gone after Enter is the test's sign that the information was
            // accepted.
            Assert.False(MainSceneTests.Shown<HouseInfoEditorView>());
        }

        // The mouse to the screen point of a plan point (metres), pressed and released there.
        internal static void ClickAt(Vector2 meters)
        {
            Vector2 p = Plan.MeterToScreen(meters);
            // The invariant culture keeps a '.' decimal point, so the command parses the same on
            // any locale.
            string at = "mouse " + p.x.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + p.y.ToString(System.Globalization.CultureInfo.InvariantCulture);
            Line(at);
            EngineHost.RunFrames(2);
            // One frame separates the press from the release, so the two fall in different frames.
            Line(at + " down");
            EngineHost.RunFrame();
            Line(at + " up");
            EngineHost.RunFrames(2);
        }

        static void Keys(params string[] keys)
        {
            foreach (string key in keys)
            {
                Line("key " + key);
                EngineHost.RunFrames(2);
            }
        }

        // A 4 m by 3 m room by the room tool, its corners where the mouse went.
        static void DrawRoom()
        {
            Line("click Draw2DCanvas(Clone)/m_tglDrawRoom");
            EngineHost.RunFrames(2);
            // Opposite corners (−2, 1.5) and (2, −1.5) give a 4 m by 3 m room centred on the
            // origin. Escape then leaves the tool.
            ClickAt(new Vector2(-2, 1.5f));
            ClickAt(new Vector2(2, -1.5f));
            Keys("Escape");
        }

        /// <summary>
        /// A wall matches its end points in either order, within 1 cm. Single throws unless exactly
        /// one wall matches.
        /// </summary>
        static Wall WallAt(Vector2 a, Vector2 b)
        {
            return CurrentFloor.GetWalls().Single(w =>
            {
                Vector2 s = CurrentFloor.OpLayer.GetSegmentStartPoint(w.Segment), e = CurrentFloor.OpLayer.GetSegmentEndPoint(w.Segment);
                return (Vector2.Distance(s, a) < 0.01f && Vector2.Distance(e, b) < 0.01f) || (Vector2.Distance(s, b) < 0.01f && Vector2.Distance(e, a) < 0.01f);
            });
        }

        [Fact]
        public void ARoomDrawnByMouseIsOneRoomOfTheDrawnSize()
        {
            NewPlan();
            DrawRoom();
            Room room = Assert.Single(CurrentFloor.GetRooms());
            // Walls on the lines the mouse went along, 0.24 m thick: the floor inside is 3.76 by 2.76.
            Assert.Equal(3.76f * 2.76f, room.FloorAcreage, 3);
            Assert.Equal(4, CurrentFloor.GetWalls().Count);
            Assert.Equal(4f, WallAt(new Vector2(-2, 1.5f), new Vector2(2, 1.5f)).GetLength(), 3);
            Assert.Equal(3f, WallAt(new Vector2(2, 1.5f), new Vector2(2, -1.5f)).GetLength(), 3);
            // 3.76 × 2.76 = 10.3776, which the panel shows to two places.
            Assert.Equal("10.38㎡", EngineHost.Find("RoomInfoPanel(Clone)/Area").GetComponent<UnityEngine.UI.Text>().text);
            // The room tool's panel holds the plan's own model.
            Assert.Same(Plan.GetModel(), TSingleton<UIController>.Instance().GetView<DrawRectModelView>().GetModel());
        }

        [Fact]
        public void AWallTypedShorterThanTheMinimumIsRefused()
        {
            NewPlan();
            DrawRoom();
            Line("click Draw2DCanvas(Clone)/m_tglDrawWall");
            EngineHost.RunFrames(2);
            // Picks entry 1 of the line-model list before the wall is started.
            Line("select DrawLineModelCanvas(Clone)/m_LineModel 1");
            EngineHost.RunFrames(2);
            ClickAt(new Vector2(0, 1.5f));
            // The mouse moves to screen point (640, 600) before the digits are typed. The digits 5
            // and 0 then Return enter a length of 50, which the test expects to be refused.
            Line("mouse 640 600");
            EngineHost.RunFrames(2);
            Keys("Alpha5", "Alpha0", "Return");
            // Two Escapes leave the tool. The room's four walls must be all there is.
            Keys("Escape", "Escape");
            Assert.Equal(4, CurrentFloor.GetWalls().Count);
            Assert.Single(CurrentFloor.GetRooms());
            // The HUD, the topmost view, shows the message.
            Assert.Contains("输入超出限制", EngineHost.Find("HUDCanvas(Clone)/m_txtMessage").GetComponent<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void ASelectedWallsThicknessFieldChangesTheWall()
        {
            NewPlan();
            DrawRoom();
            Wall top = WallAt(new Vector2(-2, 1.5f), new Vector2(2, 1.5f));
            ClickAt(new Vector2(0, 1.5f));
            Assert.True(Shown("WallEditView"));
            Assert.Equal("4000", EngineHost.Find(kWallPanel + "m_txtWallLength").GetComponent<UnityEngine.UI.InputField>().text);
            Line("type " + kWallPanel + "m_txtWallThickness 120");
            EngineHost.RunFrames(2);
            Assert.Equal(0.12f, top.Thickness, 4);
            // Thinning the top wall from 0.24 to 0.12 moves its inner face out by 0.06, so the
            // inside depth grows from 2.76 to 2.82 while the width stays 3.76.
            Assert.Equal(3.76f * 2.82f, CurrentFloor.GetRooms().Single().FloorAcreage, 3);
        }

        [Fact]
        public void OneCtrlZUndoesTheWallEditAndOneCtrlYRedoesIt()
        {
            NewPlan();
            DrawRoom();
            Wall top = WallAt(new Vector2(-2, 1.5f), new Vector2(2, 1.5f));
            ClickAt(new Vector2(0, 1.5f));
            Line("type " + kWallPanel + "m_txtWallThickness 120");
            EngineHost.RunFrames(2);
            // One Ctrl+Z undoes only the last edit.
            Keys("LeftControl+Z");
            // One step back: the thickness, and the room drawn before it still there.
            Assert.Equal(0.24f, top.Thickness, 4);
            Assert.Single(CurrentFloor.GetRooms());
            Assert.Equal(4, CurrentFloor.GetWalls().Count);
            Keys("LeftControl+Y");
            Assert.Equal(0.12f, top.Thickness, 4);
            // A second redo with nothing left to redo changes nothing.
            Keys("LeftControl+Y");
            Assert.Equal(0.12f, top.Thickness, 4);
        }

        [Fact]
        public void ANewHouseGetsBothGuidsAndItsInfoViewsCancelGoesBackToTheDesktop()
        {
            NewHouse();
            HouseInfo info = TSingleton<House>.Instance().HouseInfos;
            Assert.True(Guid.TryParse(info.m_strInitHouseGuid, out _));
            Assert.True(Guid.TryParse(info.m_strInitPlanGuid, out _));
            Assert.NotEqual(info.m_strInitHouseGuid, info.m_strInitPlanGuid);
            // Each guid route is requested exactly once for a new house.
            Assert.Single(m_Scene.m_Server.Received, r => r.Route == "HouseModel/Home2DGuidUrl");
            Assert.Single(m_Scene.m_Server.Received, r => r.Route == "HouseModel/Home3DGuidUrl");
            Assert.True(MainSceneTests.Shown<Draw2DView>());
            Assert.True(MainSceneTests.Shown<SidePanel2DCtrlView>());
            Assert.True(Shown("Draw2DGlobalView"));

            // Cancel on the information editor leaves the plan and returns to the desktop.
            Line("click HouseInfoCanvas(Clone)/m_CancelBtn");
            MainSceneTests.RunUntil(() => MainSceneTests.State() == "DeskTopState");
            Assert.False(MainSceneTests.Shown<Draw2DView>());
            Assert.False(MainSceneTests.Shown<HouseInfoEditorView>());
        }
    }
}
