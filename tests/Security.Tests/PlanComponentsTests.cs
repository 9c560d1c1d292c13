/*
 * End-to-end tests that place and edit plan components with the same typed command lines as
 * PlanJobsTests. An owned PlanJobsTests instance supplies the login-to-new-house flow, and
 * StoreyAnd3DJobsTests supplies the helpers that fill in the house information and draw a room.
 * Each test builds the same room, picks a tool, and clicks at plan points in metres that the
 * Draw2DView turns into screen points. It then types millimetre values into side-panel fields and
 * checks the current Floor's collections and the item's drag info. For the door, it also raycasts
 * against the 3D walls. Dispose passes the teardown to the PlanJobsTests instance.
 */
using System;
using System.Linq;
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.Stair;
using MinoLix.Game.WinDoor;
using UnityEngine;
using Xunit;
using static Security.Tests.MainSceneTests;

namespace Security.Tests
{
    /// <summary>
    /// The 2D plan's components (jobs 19–22): doors and windows, wall openings, pillars, flues and
    /// railings, stairs, each placed on a room by its tool where the mouse goes and edited in its
    /// side panel, through typed lines as the start applies them (PlanJobsTests' scene).
    /// </summary>
    public sealed class PlanComponentsTests : IDisposable
    {
        /// <summary>
        /// The path prefix of the panel that edits the selected item. A panel and field name is
        /// appended to it, e.g. "WindoorPanel(Clone)/m_txtWidth".
        /// </summary>
        const string kPanels = "SidePanel2DCanvas(Clone)/m_LeftBgPanel/SidePanelItem(Clone)/m_ContentPanel/";
        /// <summary>
        /// Holds the MainSceneTests scene whose root and server Dispose releases.
        /// </summary>
        readonly PlanJobsTests m_Plan = new PlanJobsTests();

        public void Dispose()
        {
            m_Plan.Dispose();
        }

        static Floor CurrentFloor
        {
            // Read on every access, because adding a storey changes the current floor (the stair
            // test relies on this).
            get { return TSingleton<House>.Instance().GetCurrentFloor(); }
        }

        // A new house with a 4 m by 3 m room, the centre lines of its walls from (0, 0) to (4, 3).
        void NewRoom()
        {
            m_Plan.NewHouse();
            StoreyAnd3DJobsTests.FillInfo();
            StoreyAnd3DJobsTests.Room(new Vector2(0, 0), new Vector2(4, 3));
            EngineHost.RunFrames(2);
        }

        // A tool of the plan, then a click where the item goes.
        static void Place(string tool, Vector2 meters)
        {
            // Tool toggles live under Draw2DCanvas(Clone), e.g. m_tglAddDoor. Two frames pass
            // before the click that places the item.
            PlanJobsTests.Line("click Draw2DCanvas(Clone)/" + tool);
            EngineHost.RunFrames(2);
            PlanJobsTests.ClickAt(meters);
        }

        // A value typed into a field of the side panel that shows the selected item.
        static void Type(string field, string text)
        {
            // The text is the last word of the line. Sizes are typed in millimetres and read back
            // in metres, so 1200 becomes 1.2.
            PlanJobsTests.Line("type " + kPanels + field + " " + text);
            EngineHost.RunFrames(2);
        }

        // A right click at a plan point (metres).
        static void RightClickAt(Vector2 meters)
        {
            // The same conversion as PlanJobsTests.ClickAt. The invariant culture keeps a '.'
            // decimal point whatever the machine's locale.
            Vector2 p = TSingleton<MinoLix.UIMgr.UIController>.Instance().GetView<MinoLix.Draw2D.Draw2DView>().MeterToScreen(meters);
            string at = "mouse " + p.x.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + p.y.ToString(System.Globalization.CultureInfo.InvariantCulture);
            PlanJobsTests.Line(at);
            EngineHost.RunFrames(2);
            // The trailing 1 on down and up selects the other mouse button from the one ClickAt
            // uses, which opens the right menu.
            PlanJobsTests.Line(at + " down 1");
            EngineHost.RunFrame();
            PlanJobsTests.Line(at + " up 1");
            EngineHost.RunFrames(2);
        }

        // A ray from inside the room towards +z (the wall at y = 3 on the plan) meets a wall mesh.
        static bool HitsWall(float x)
        {
            Transform walls = EngineHost.Find("HouseBsp_Wall").transform;
            // The ray starts mid-room at a height of 1 m, runs 10 m and hits all layers. A hit
            // counts only when its collider sits under HouseBsp_Wall.
            return Physics.RaycastAll(new Ray(new Vector3(x, 1f, 1.5f), Vector3.forward), 10f, ~0).Any(h => h.collider.transform.IsChildOf(walls));
        }

        [Fact]
        public void ADoorOnAWallIsKeptInTheHouseAndCutsItsWallIn3D()
        {
            NewRoom();
            Place("m_tglAddDoor", new Vector2(2, 3));
            // The click at (2, 3) lands on the top wall, so the one door belongs to it.
            WinDoorBase door = Assert.Single(CurrentFloor.GetWinDoors());
            Assert.IsType<SingleDoor>(door);
            Drag2DInfo info = door.GetDragInfo();
            Assert.Same(door.GetOwner<Wall>().Segment, info.GetAttachSeg());
            Assert.Equal(3f, info.GetvPos().y, 3);
            // A new door starts 0.9 m wide, before anything is typed.
            Assert.Equal(0.9f, info.GetWidth(), 3);
            Type("WindoorPanel(Clone)/m_txtWidth", "1200");
            Type("WindoorPanel(Clone)/m_txtHeight", "2000");
            Assert.Equal(1.2f, info.GetWidth(), 3);
            Assert.Equal(2f, info.GetHeight(), 3);

            StoreyAnd3DJobsTests.Switch("Draw2DCanvas(Clone)/m_FinishBtn", "OverlookState");
            Assert.NotNull(door.GetRoot().transform.Find("singledoor(Clone)"));
            // The wall is open across the door (1.4 m to 2.6 m) and closed beside it.
            Assert.False(HitsWall(2f));
            Assert.False(HitsWall(1.5f));
            Assert.True(HitsWall(1f));
        }

        [Fact]
        public void ADoorsRightMenuCopiesItToAnotherWallAndDeletesIt()
        {
            NewRoom();
            Place("m_tglAddDoubleDoor", new Vector2(2, 3));
            WinDoorBase door = Assert.Single(CurrentFloor.GetWinDoors());
            RightClickAt(new Vector2(2, 3));
            Assert.Equal("门窗", Text("RightMenuCanvas(Clone)/m_txtTitle"));
            // Menu item [1] starts a copy, which the next click puts down on the wall under the
            // mouse.
            PlanJobsTests.Line("click RightMenuCanvas(Clone)/m_BaseMenu/RightMenuItem(Clone)[1]");
            EngineHost.RunFrames(2);
            // (2, 0) lies on the bottom wall, so the copy's y is 0.
            PlanJobsTests.ClickAt(new Vector2(2, 0));
            WinDoorBase copy = Assert.Single(CurrentFloor.GetWinDoors(), w => w != door);
            Assert.IsType<DoubleDoor>(copy);
            Assert.Equal(0f, copy.GetDragInfo().GetvPos().y, 3);

            // The original door is right-clicked again. Item [0] deletes it, which leaves only the
            // copy.
            RightClickAt(new Vector2(2, 3));
            PlanJobsTests.Line("click RightMenuCanvas(Clone)/m_BaseMenu/RightMenuItem(Clone)[0]");
            EngineHost.RunFrames(2);
            Assert.Same(copy, Assert.Single(CurrentFloor.GetWinDoors()));
        }

        [Fact]
        public void ADoorTooWideForItsWallOrOffAnyWallIsRefused()
        {
            NewRoom();
            // The window goes on the left wall, which is 3 m long.
            Place("m_tglAddWindow", new Vector2(0, 1.5f));
            Drag2DInfo info = Assert.Single(CurrentFloor.GetWinDoors()).GetDragInfo();
            // Wider than the 3 m wall leaves it: the field shows the width again, the window keeps it.
            Type("WindoorPanel(Clone)/m_txtWidth", "4000");
            // 4000 mm is more than the 3 m wall, so the window keeps its starting width of 1.2 m.
            Assert.Equal(1.2f, info.GetWidth(), 3);
            Assert.Equal("1200", EngineHost.Find(kPanels + "WindoorPanel(Clone)/m_txtWidth").GetComponent<UnityEngine.UI.InputField>().text);
            // A door put down in the middle of the room, off any wall, is not made.
            Place("m_tglAddDoor", new Vector2(2, 1.5f));
            // Still one item, the window.
            Assert.Single(CurrentFloor.GetWinDoors());
        }

        [Fact]
        public void AnOpeningIsKeptWithItsSizeDepthAndBaseHeight()
        {
            NewRoom();
            Place("m_tglAddWallOpening", new Vector2(2, 0));
            WallHole hole = Assert.Single(CurrentFloor.GetWallHoles());
            // Millimetre values: 1500, 2000, 100 and 300 read back as 1.5, 2, 0.1 and 0.3 m.
            Type("WallHolePanel(Clone)/m_TextLength", "1500");
            Type("WallHolePanel(Clone)/m_TextHeight", "2000");
            Type("WallHolePanel(Clone)/m_TextThick", "100");
            Type("WallHolePanel(Clone)/m_TextWallBottom", "300");
            Drag2DInfo info = hole.GetDragInfo();
            Assert.Equal(1.5f, info.GetWidth(), 3);
            Assert.Equal(2f, info.GetHeight(), 3);
            Assert.Equal(0.1f, info.GetWallHoleThick(), 3);
            Assert.Equal(0.3f, hole.GetBaseHeight(), 3);
        }

        [Fact]
        public void AnOpeningsDepthScalesWithItsWallsNewThickness()
        {
            NewRoom();
            Place("m_tglAddWallOpening", new Vector2(2, 0));
            Type("WallHolePanel(Clone)/m_TextThick", "100");
            // Escape ends the opening's selection, so the next click at (0.5, 0) selects the
            // bottom wall, the wall the opening is on.
            PlanJobsTests.Line("key Escape");
            EngineHost.RunFrames(2);
            PlanJobsTests.ClickAt(new Vector2(0.5f, 0));
            Type("Wall2DPanel(Clone)/m_txtWallThickness", "120");
            WallHole hole = Assert.Single(CurrentFloor.GetWallHoles());
            Assert.Equal(0.12f, hole.GetOwner<Wall>().Thickness, 3);
            // The depth keeps its share of the wall's thickness. It was 0.1 on a 0.24 wall, so on
            // a 0.12 wall it becomes 0.1 × 0.12 / 0.24 = 0.05.
            Assert.Equal(0.05f, hole.GetDragInfo().GetWallHoleThick(), 3);
        }

        [Fact]
        public void APillarAFlueAndARailingAreKeptWithTheirSizes()
        {
            NewRoom();
            Place("m_tglAddPillar", new Vector2(1, 1));
            Type("PillarEditPanel(Clone)/m_txtWidth", "600");
            Type("PillarEditPanel(Clone)/m_txtLength", "500");
            Pillar pillar = Assert.Single(CurrentFloor.GetPillars());
            Assert.Equal(0.6f, pillar.GetWidth(), 3);
            Assert.Equal(0.5f, pillar.GetLength(), 3);

            Place("m_tglAddFlue", new Vector2(3, 1));
            Type("FlueEditPanel(Clone)/m_txtLength", "700");
            Type("FlueEditPanel(Clone)/m_txtRotate", "45");
            Flue flue = Assert.Single(CurrentFloor.GetFlues());
            Assert.Equal(0.7f, flue.GetSize().x, 3);
            Assert.Equal(45f, flue.GetAngle(), 3);

            // (4, 1.5) lies on the right wall.
            Place("m_tglAddRailing", new Vector2(4, 1.5f));
            Type("RailEditPanel(Clone)/m_txtWidth", "1500");
            Rail rail = Assert.Single(CurrentFloor.GetRails());
            Assert.Equal(1.5f, rail.GetDragInfo().GetWidth(), 3);
        }

        [Fact]
        public void AStairIsKeptWithItsLengthWithinItsLimitsAndStacksOnTheStoreyAbove()
        {
            NewRoom();
            Place("m_tglAddLinearStair", new Vector2(2, 1.5f));
            LinearStair stair = Assert.IsType<LinearStair>(Assert.Single(CurrentFloor.GetStairBases()));
            Type("StairBasePanel(Clone)/m_inputStairwayPath", "3000");
            Assert.Equal(3f, stair.GetTotalPath(), 3);
            // StairParameter.xml's LinearStair/MaxTotalPath is 10 m.
            Type("StairBasePanel(Clone)/m_inputStairwayPath", "12000");
            Assert.Equal(3f, stair.GetTotalPath(), 3);

            PlanJobsTests.Line("key Escape");
            EngineHost.RunFrames(2);
            // Adding a storey makes the new storey current. Five frames pass before it is read.
            PlanJobsTests.Line("click " + kPanels + "2DGlobalPanel(Clone)/m_AddStoreyBtn");
            EngineHost.RunFrames(5);
            Floor upper = CurrentFloor;
            Assert.Empty(upper.GetStairBases());
            // A right click over the lower stair's place on the new storey is expected to offer
            // one menu item with the given text. Clicking that item stacks a copy of the stair
            // there.
            RightClickAt(new Vector2(2, 1.5f));
            Assert.Equal("创建叠置楼梯", Text("RightMenuCanvas(Clone)/m_BaseMenu/RightMenuItem(Clone)/Text"));
            PlanJobsTests.Line("click RightMenuCanvas(Clone)/m_BaseMenu/RightMenuItem(Clone)");
            EngineHost.RunFrames(2);
            Assert.IsType<LinearStair>(Assert.Single(upper.GetStairBases()));
        }
    }
}
