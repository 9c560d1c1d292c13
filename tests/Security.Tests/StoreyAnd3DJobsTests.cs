/*
 * Drives the program through typed input lines and engine frames, then checks the house model, the
 * built scene objects and the requests the fake server received. Each test starts a new house in
 * the shared PlanJobsTests scene, usually fills in the house information with FillInfo and adds a
 * rectangle room with Room before acting. These helpers, like Switch and WallBounds, are internal
 * and static, so other test classes build their houses the same way. Switch waits for the named
 * state and then ten more frames, so the new views and meshes exist before anything is checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MinoLix.Core;
using MinoLix.Edit3D;
using MinoLix.Game.HouseManager;
using MinoLix.MessageBox;
using MinoLix.HSAction;
using MinoLix.SidePanel;
using UnityEngine;
using Xunit;
using static Security.Tests.MainSceneTests;

namespace Security.Tests
{
    /// <summary>
    /// Storeys, plan information and the switch between 2D and 3D, on a new house from the desktop
    /// (PlanJobsTests' scene), its room made through the wall tools' own model calls.
    /// </summary>
    public sealed class StoreyAnd3DJobsTests : IDisposable
    {
        /// <summary>
        /// Prefix of the house information dialog's controls, joined to child names in input lines
        /// and Find paths.
        /// </summary>
        const string kInfo = "HouseInfoCanvas(Clone)/";
        /// <summary>
        /// Prefix of the 2D side panel's global settings, shared with Label and the storey list
        /// path.
        /// </summary>
        const string kGlobal = "SidePanel2DCanvas(Clone)/m_LeftBgPanel/SidePanelItem(Clone)/m_ContentPanel/2DGlobalPanel(Clone)/";
        readonly PlanJobsTests m_Plan = new PlanJobsTests();
        /// <summary>
        /// Three of the tests end by asserting that nothing was logged into this collector.
        /// </summary>
        readonly LoggedExceptions m_Exceptions = new LoggedExceptions();

        public void Dispose()
        {
            m_Exceptions.Dispose();
            m_Plan.Dispose();
        }

        /// <summary>
        /// Read again on each use: adding or picking a storey changes the current floor, so a kept
        /// Floor would still point at the old storey.
        /// </summary>
        static Floor CurrentFloor
        {
            get { return TSingleton<House>.Instance().GetCurrentFloor(); }
        }

        // A rectangle room as the rectangle tool's second click adds it: one 2D undo step.
        internal static void Room(Vector2 a, Vector2 b)
        {
            // Begin and End are paired whether or not the rectangle goes in, and End gets true
            // only when AddRectangle failed; asserting after End keeps the action closed even when
            // the test fails.
            FloorBaseStructureChangeAction.Begin(CurrentFloor);
            bool added = CurrentFloor.OpLayer.AddRectangle(a, b);
            FloorBaseStructureChangeAction.End(!added);
            Assert.True(added);
        }

        // The house information that a new house asks for: the first place of each address list
        // (once the server's lists are in), a community, and its OK.
        internal static void FillInfo()
        {
            // The area field is the last one filled, so text there means the address lists have
            // arrived and the first entries are picked.
            RunUntil(() => EngineHost.Find(kInfo + "m_AreaDropdown/m_inputField").GetComponent<UnityEngine.UI.InputField>().text != "");
            PlanJobsTests.Line("type " + kInfo + "m_CommunityNameInput 阳光小区");
            PlanJobsTests.Line("click " + kInfo + "m_EnterBtn");
            EngineHost.RunFrames(2);
            // The dialog being hidden after OK shows that the information was accepted, so callers
            // start on the plan itself.
            Assert.False(Shown<MinoLix.Draw2D.HouseInfoEditorView>());
        }

        /// <summary>
        /// Clicks a button and waits until the program's state has the given name, then runs ten
        /// frames so that views and meshes built after the state change are in place.
        /// </summary>
        internal static void Switch(string button, string state)
        {
            PlanJobsTests.Line("click " + button);
            RunUntil(() => State() == state);
            EngineHost.RunFrames(10);
        }

        /// <summary>
        /// Merges the shared mesh bounds of every wall under HouseBsp_Wall; these are the meshes'
        /// own local bounds, not moved by their objects' transforms.
        /// </summary>
        internal static Bounds WallBounds()
        {
            MeshFilter[] meshes = EngineHost.Find("HouseBsp_Wall").GetComponentsInChildren<MeshFilter>();
            Assert.NotEmpty(meshes);
            // Starting from the first mesh, not a default Bounds at the origin, keeps the box from
            // being stretched to the origin; NotEmpty above guards the index.
            Bounds all = meshes[0].sharedMesh.bounds;
            foreach (MeshFilter mesh in meshes)
                all.Encapsulate(mesh.sharedMesh.bounds);
            return all;
        }

        [Fact]
        public void FinishBuildsTheHouseIn3DAndThe2DAndRedrawButtonsGoBack()
        {
            m_Plan.NewHouse();
            FillInfo();
            Room(new Vector2(0, 0), new Vector2(4, 3));

            Switch("Draw2DCanvas(Clone)/m_FinishBtn", "OverlookState");
            Assert.True(Shown<Edit3DView>());
            Assert.True(Shown<SidePanel3DCtrlView>());
            Assert.False(Shown<MinoLix.Draw2D.Draw2DView>());
            // The walls extruded from the plan: round the 4 m by 3 m room, as high as the storey.
            Bounds walls = WallBounds();
            // A room from (0,0) to (4,3) has its centre at x 2 and z 1.5, with the plan's y
            // becoming 3D z. Wall thickness makes the box wider than 4 by 3.
            Assert.Equal(0f, walls.center.x - 2f, 3);
            Assert.Equal(0f, walls.center.z - 1.5f, 3);
            Assert.True(walls.size.x > 4f && walls.size.z > 3f);
            // The top of the walls is the storey's height.
            Assert.Equal(CurrentFloor.GetHeight(), walls.max.y, 3);
            Assert.NotEmpty(EngineHost.Find("HouseBsp_FloorCeiling").GetComponentsInChildren<MeshFilter>());
            // The day sky, and a skirting board along each wall of the room.
            Assert.NotNull(EngineHost.Find("daysky(Clone)"));
            // One skirting child per wall: four for a rectangle.
            Assert.Equal(4, EngineHost.Find("SkirtingLineParent").transform.childCount);
            // The new plan went up to the server before the switch.
            Assert.Contains(m_Plan.m_Scene.m_Server.Received, r => r.Route == "HouseModel/Upload2DHouse" && r.Get("loupan_title") == "阳光小区");

            // Back to 2D, the 3D design saved first.
            Switch("Edit3DCanvas(Clone)/m_2DDraw", "Draw2DState");
            Assert.Contains(m_Plan.m_Scene.m_Server.Received, r => r.Route == "MyBluePrint/Upload3DHouse");
            Assert.True(Shown<MinoLix.Draw2D.Draw2DView>());
            Assert.False(Shown<Edit3DView>());
            Assert.Equal(1, CurrentFloor.GetRoomsCount());

            Switch("Draw2DCanvas(Clone)/m_FinishBtn", "OverlookState");
            Switch("Edit3DCanvas(Clone)/m_ChangeHouseBtn", "Draw2DState");
            // Redrawing from 3D starts again on an empty plan.
            Assert.True(CurrentFloor.IsEmpty());
            Assert.Empty(m_Exceptions);
        }

        /// <summary>
        /// Reads an InputField's text; Label below reads a plain Text.
        /// </summary>
        static string Text(string path)
        {
            return EngineHost.Find(path).GetComponent<UnityEngine.UI.InputField>().text;
        }

        [Fact]
        public void ThePlanInformationIsKeptInTheHouseAndShownAgainIn2DAnd3D()
        {
            m_Plan.NewHouse();
            // On a new house the area field fills in by itself with 朝阳区 once the lists are in.
            RunUntil(() => Text(kInfo + "m_AreaDropdown/m_inputField") == "朝阳区");
            PlanJobsTests.Line("type " + kInfo + "m_HouseNameInput 三室两厅");
            PlanJobsTests.Line("type " + kInfo + "m_CommunityNameInput 阳光小区");
            // A province picked by its name brings its cities, a city its areas.
            PlanJobsTests.Line("type " + kInfo + "m_ProvinceDropdown/m_inputField 广东省");
            RunUntil(() => Text(kInfo + "m_CityDropdown/m_inputField") == "广州市" && Text(kInfo + "m_AreaDropdown/m_inputField") == "天河区");
            PlanJobsTests.Line("type " + kInfo + "m_CityDropdown/m_inputField 深圳市");
            RunUntil(() => Text(kInfo + "m_AreaDropdown/m_inputField") == "南山区");
            // Picks index 1 of 深圳市's areas, which the checks below expect to be 宝安区, in place of
            // the 南山区 filled in first.
            PlanJobsTests.Line("select " + kInfo + "m_AreaDropdown/m_dropDown 1");
            PlanJobsTests.Line("type " + kInfo + "m_RoomInput/m_inputField 3");
            PlanJobsTests.Line("type " + kInfo + "m_HallInput/m_inputField 2");
            PlanJobsTests.Line("type " + kInfo + "m_BathroomInput/m_inputField 1");
            PlanJobsTests.Line("click " + kInfo + "m_EnterBtn");
            EngineHost.RunFrames(2);

            HouseInfo info = TSingleton<House>.Instance().GetHouseInfoCopy();
            Assert.Equal(("三室两厅", "阳光小区"), (info.m_strName, info.m_strCommunity));
            Assert.Equal(("广东省", "深圳市", "宝安区"), (info.m_strProvince, info.m_strCity, info.m_strCityArea));
            // The ids come from the server's lists together with the names picked.
            Assert.Equal(("440000", "440300", "440306"), (info.m_strProvinceId, info.m_strCityId, info.m_strCityAreaId));
            Assert.Equal((3, 2, 1), (info.m_nRoomCount, info.m_nHallCount, info.m_nBathRoomCount));
            Assert.Equal("三室两厅", Text(kGlobal + "m_inputHouseModelName"));

            // The 2D plan's 户型信息 shows them again.
            PlanJobsTests.Line("click Draw2DCanvas(Clone)/m_HouseInfoBtn");
            EngineHost.RunFrames(2);
            Assert.Equal(("三室两厅", "深圳市", "3"), (Text(kInfo + "m_HouseNameInput"), Text(kInfo + "m_CityDropdown/m_inputField"), Text(kInfo + "m_RoomInput/m_inputField")));
            PlanJobsTests.Line("click " + kInfo + "m_CancelBtn");

            // The plan goes to the server with them, and the 3D 方案信息 shows and renames it.
            Room(new Vector2(0, 0), new Vector2(4, 3));
            Switch("Draw2DCanvas(Clone)/m_FinishBtn", "OverlookState");
            Server.Request plan = m_Plan.m_Scene.m_Server.Received.Single(r => r.Route == "HouseModel/Upload2DHouse");
            // The upload carries the name as title, the area's id as loc2 and the room count as a
            // string.
            Assert.Equal(("三室两厅", "深圳市", "440306", "3"), (plan.Get("title"), plan.Get("city"), plan.Get("loc2"), plan.Get("room")));
            PlanJobsTests.Line("click Edit3DCanvas(Clone)/m_PlanInfoBtn");
            // The plan information view is filled only after a Store request, so the test waits
            // for one.
            RunUntil(() => m_Plan.m_Scene.m_Server.Received.Any(r => r.Route.StartsWith("Store/")));
            EngineHost.RunFrames(2);
            Assert.Equal(("三室两厅", "3"), (Text("BluePrintInfoCanvas(Clone)/m_Title"), EngineHost.Find("BluePrintInfoCanvas(Clone)/m_House").GetComponent<UnityEngine.UI.Text>().text));
            PlanJobsTests.Line("type BluePrintInfoCanvas(Clone)/m_Title 海景三室");
            PlanJobsTests.Line("click BluePrintInfoCanvas(Clone)/m_CloseBtn");
            Assert.False(Shown<BluePrintInfoView>());
            // Closing the view writes the edited title back into the house information.
            Assert.Equal("海景三室", TSingleton<House>.Instance().GetHouseInfoCopy().m_strName);
            Assert.Empty(m_Exceptions);
        }

        /// <summary>
        /// Storey names in the house's own order, basements first: B1, 1F, 2F.
        /// </summary>
        static string[] Floors()
        {
            return TSingleton<House>.Instance().GetFloors().Select(f => f.Name).ToArray();
        }

        [Fact]
        public void StoreysAreAddedSwitchedAndDeletedAndTheGlobalSettingsReachTheHouse()
        {
            const string kList = kGlobal + "m_FloorDropdown/Dropdown List/Viewport/Content/";
            m_Plan.NewHouse();
            FillInfo();
            Room(new Vector2(0, 0), new Vector2(4, 3));

            // A new storey on top is a copy of the current one; a basement goes below.
            PlanJobsTests.Line("click " + kGlobal + "m_AddStoreyBtn");
            Assert.Equal(new[] { "1F", "2F" }, Floors());
            // The new storey becomes the current one and already holds the copied room.
            Assert.Equal(("2F", 1), (CurrentFloor.Name, CurrentFloor.GetRoomsCount()));
            PlanJobsTests.Line("click " + kGlobal + "m_AddBasementBtn");
            Assert.Equal(new[] { "B1", "1F", "2F" }, Floors());
            Assert.Equal("B1", CurrentFloor.Name);

            // The floor list, top floor first: picking 1F switches to it; the base floor has no delete.
            PlanJobsTests.Line("click " + kGlobal + "m_FloorDropdown");
            // With B1, 1F and 2F shown top first, Item 0 is 2F and Item 1 is 1F.
            PlanJobsTests.Line("click " + kList + "Item 1: 1F");
            EngineHost.RunFrames(2);
            Assert.Equal("1F", CurrentFloor.Name);
            PlanJobsTests.Line("click " + kGlobal + "m_FloorDropdown");
            // 1F is the base floor, so its delete button stays hidden.
            Assert.False(EngineHost.Find(kList + "Item 1: 1F/DeleteBtn").activeSelf);
            PlanJobsTests.Line("click " + kList + "Item 0: 2F/DeleteBtn");
            EngineHost.RunFrames(2);
            // Btn0 confirms the delete prompt; only after that is 2F gone.
            PlanJobsTests.Line("click TipsCanvas(Clone)/Btn0");
            Assert.Equal(new[] { "B1", "1F" }, Floors());

            // Storey height and floor thickness in the unit shown (mm); a height over the most is refused.
            PlanJobsTests.Line("type " + kGlobal + "m_inputStoreyHeight 3000");
            // Typed in millimetres: 3000 mm is stored as 3 m.
            Assert.Equal(3f, CurrentFloor.GetHeight(), 3);
            PlanJobsTests.Line("type " + kGlobal + "m_inputStoreyHeight 9000");
            // 9000 mm is over the allowed height, so the height stays at 3 m and the field shows
            // 3000 again.
            Assert.Equal(3f, CurrentFloor.GetHeight(), 3);
            Assert.Equal("3000", Text(kGlobal + "m_inputStoreyHeight"));
            PlanJobsTests.Line("type " + kGlobal + "m_inputFloorThickness 150");
            // 150 mm becomes a floor spacing of 0.15 m.
            Assert.Equal(0.15f, TSingleton<House>.Instance().FloorSpecing, 3);
            PlanJobsTests.Line("type " + kGlobal + "m_inputHouseModelName 海景三室");
            Assert.Equal("海景三室", TSingleton<House>.Instance().GetHouseInfoCopy().m_strName);
            PlanJobsTests.Line("slide " + kGlobal + "m_sliderWallTransParent 40");
            PlanJobsTests.Line("slide " + kGlobal + "m_sliderHmImgTransParent 30");
            // The labels show the sliders' values with a percent sign.
            Assert.Equal(("40 %", "30 %"), (Label("m_textWallTransParent"), Label("m_textHmImgTransParent")));
            // The default button: the grey wall colour, the plan's opacity back to half.
            PlanJobsTests.Line("click " + kGlobal + "m_DefaultBtn");
            // Cast to Color32 so the grey is compared as whole bytes rather than floats.
            Assert.Equal(new Color32(188, 188, 188, 255), (Color32)TSingleton<House>.Instance().GetHouseInfoCopy().m_cWall2DColor);
            Assert.Equal(("0 %", "50 %"), (Label("m_textWallTransParent"), Label("m_textHmImgTransParent")));
            Assert.Empty(m_Exceptions);
        }

        static string Label(string name)
        {
            return EngineHost.Find(kGlobal + name).GetComponent<UnityEngine.UI.Text>().text;
        }

        [Fact]
        public void FinishWithoutARoomIsRefused()
        {
            m_Plan.NewHouse();
            FillInfo();
            // Ten frames give the refusal time to open its message box.
            PlanJobsTests.Line("click Draw2DCanvas(Clone)/m_FinishBtn");
            EngineHost.RunFrames(10);
            Assert.True(Shown<MessageBoxView>());
            Assert.Equal("您还没有创建任何房间.", EngineHost.Find("MessageBoxCanvas(Clone)/m_textMessageContent").GetComponent<UnityEngine.UI.Text>().text);
            // The refusal leaves the program in the 2D drawing state.
            Assert.Equal("Draw2DState", State());
        }
    }
}
