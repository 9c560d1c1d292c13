using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MinoLix.Core;
using MinoLix.Game.HouseManager;
using MinoLix.Game.WinDoor;
using MinoLix.ImportImage;
using MinoLix.Setting;
using MinoLix.WebPage;
using UnityEngine;
using Xunit;
using static Security.Tests.MainSceneTests;

namespace Security.Tests
{
    /// <summary>
    /// A room's floor material and name, a plan picture traced or recognised, a door's model
    /// replaced: on a new house from the desktop (PlanJobsTests' scene), by typed lines as the start
    /// applies them, the room and the door set up through the program's own model calls.
    /// </summary>
    public sealed class PlanMaterialsAndPicturesTests : IDisposable
    {
        const string kRoomPanel = "SidePanel2DCanvas(Clone)/m_LeftBgPanel/SidePanelItem(Clone)/m_ContentPanel/2DSettingPanel(Clone)/";
        const string kImport = "ImportImageCanvas(Clone)/";
        readonly PlanJobsTests m_Plan = new PlanJobsTests();
        // Errors too: a drawing that throws is caught and logged as one.
        readonly LoggedExceptions m_Errors = new LoggedExceptions(LogType.Error);

        public void Dispose()
        {
            m_Errors.Dispose();
            m_Plan.Dispose();
        }

        static Floor CurrentFloor
        {
            get { return TSingleton<House>.Instance().GetCurrentFloor(); }
        }

        static void Line(string line)
        {
            PlanJobsTests.Line(line);
        }

        // The mouse pressed at one point, moved to another and released there.
        internal static void Drag(float x0, float y0, float x1, float y1)
        {
            Line(FormattableString.Invariant($"mouse {x0} {y0}"));
            EngineHost.RunFrame();
            Line(FormattableString.Invariant($"mouse {x0} {y0} down"));
            EngineHost.RunFrame();
            Line(FormattableString.Invariant($"mouse {x1} {y1}"));
            EngineHost.RunFrame();
            Line(FormattableString.Invariant($"mouse {x1} {y1} up"));
            EngineHost.RunFrame();
        }

        // A new house with its information given, the plan picture picked in the file dialog.
        void PickPlanPicture()
        {
            m_Plan.NewHouse();
            StoreyAnd3DJobsTests.FillInfo();
            Line("file " + Path.Combine(m_Plan.m_Scene.m_Root.Tree, "examples", "plan.png"));
            Line("click Draw2DCanvas(Clone)/m_HouseModelPic");
            EngineHost.RunFrames(2);
            Assert.True(Shown<HouseImgAreaSelectView>());
        }

        [Fact]
        public void ASelectedRoomsFloorMaterialAndNameChangeAsUndoableSteps()
        {
            m_Plan.NewHouse();
            StoreyAnd3DJobsTests.FillInfo();
            StoreyAnd3DJobsTests.Room(new Vector2(-2, -1.5f), new Vector2(2, 1.5f));
            Room room = CurrentFloor.GetRooms().Single();
            // The first press on the plan takes the focus from the information view's button.
            PlanJobsTests.ClickAt(new Vector2(1, 0.5f));
            PlanJobsTests.ClickAt(new Vector2(1, 0.5f));
            Assert.True(Shown<HouseSettingView>());
            Assert.True(Shown<FastMatWebView>());

            Line("js MH_ClickFastMat [\"floor_oak\"]");
            RunUntil(() => room.FloorMaterial.AssetID == "floor_oak");
            // The plan draws the room with its new floor's texture.
            EngineHost.RunFrames(2);
            Assert.Empty(m_Errors);
            Assert.Contains(m_Plan.m_Scene.m_Server.Received, r => r.UrlPath == "/resource/floor_oak.assetbundle");

            // The preset names come from the server; the third is a bedroom.
            UnityEngine.UI.Dropdown names = EngineHost.Find(kRoomPanel + "m_ddRoomName").GetComponent<UnityEngine.UI.Dropdown>();
            RunUntil(() => names.options.Count > 2);
            Line("select " + kRoomPanel + "m_ddRoomName 2");
            EngineHost.RunFrames(2);
            Assert.Equal("卧室", room.RoomName);
            Assert.Equal("卧室", Text("RoomInfoPanel(Clone)/Name"));

            // Undo takes back the name, then the material.
            Line("key LeftControl+Z");
            EngineHost.RunFrames(2);
            Assert.Equal("未命名", room.RoomName);
            Assert.Equal("floor_oak", room.FloorMaterial.AssetID);
            Line("key LeftControl+Z");
            EngineHost.RunFrames(2);
            Assert.NotEqual("floor_oak", room.FloorMaterial.AssetID);
        }

        [Fact]
        public void ATracedPictureCroppedAndMeasuredBecomesTheFloorsBackgroundAtItsScale()
        {
            PickPlanPicture();
            // The 600 by 400 picture is shown 800 wide around the screen's centre; its corners are
            // dragged 20 pixels of the picture in, to the plan's outer wall.
            Drag(240, 94, 267, 121);
            Drag(1040, 626, 1013, 600);
            Line("click HouseImgAreaSelectCanvas(Clone)/m_ManualBtn");
            RunUntil(() => State() == "ImportImageState");
            EngineHost.RunFrames(2);
            Assert.True(Shown<ImportImageView>());

            // The 559 by 360 crop fills the screen's height less 50: 670 units for 360 pixels. The
            // ruler's end, 100 units from its start, is dragged 890 units on; 990 units are 7 m.
            Drag(270, 655, 1160, 655);
            Line("type " + kImport + "m_inputLength 7000");
            Line("click " + kImport + "m_btnOK");
            RunUntil(() => State() == "Draw2DState");

            Floor floor = CurrentFloor;
            Assert.Equal(559, floor.GetBackground().width);
            Assert.Equal(360, floor.GetBackground().height);
            Assert.Equal(990f * 360f / 670f / 7f, floor.GetBgPixelPerMeter(), 2);
            Assert.True(File.Exists(floor.GetBackgroundImgPath()));
            Assert.True(floor.IsEmpty());
        }

        [Fact]
        public void ARecognisedPictureGivesOneRoomOfItsSizeAtTheRulersScale()
        {
            PickPlanPicture();
            Line("click HouseImgAreaSelectCanvas(Clone)/m_AutoBtn");
            RunUntil(() => State() == "ImportImageState");
            EngineHost.RunFrames(2);
            // 400 pixels over 670 units: a ruler 1005 units long is 600 pixels, typed as 6 m.
            Drag(287, 655, 1192, 655);
            Line("type " + kImport + "m_inputLength 6000");
            Line("click " + kImport + "m_btnOK");
            RunUntil(() => CurrentFloor.GetRoomsCount() == 1);

            Assert.Equal(100f, CurrentFloor.GetBgPixelPerMeter(), 2);
            // Walls on the picture's edges: 6 by 4 m, 0.24 m thick.
            Room room = CurrentFloor.GetRooms().Single();
            Assert.Equal(5.76f * 3.76f, room.FloorAcreage, 2);
            Assert.Equal(new[] { 4f, 4f, 6f, 6f }, CurrentFloor.GetWalls().Select(w => (float)Math.Round(w.GetLength(), 3)).OrderBy(l => l));
            Server.Request upload = m_Plan.m_Scene.m_Server.Received.Single(r => r.Route == "HouseModel/HouseImgUploadUrl");
            Assert.Equal("img", upload.Files.Single().Field);
            Assert.Contains(m_Plan.m_Scene.m_Server.Received, r => r.Route == "HouseModel/HouseImgTransformFileRequestUrl" && r.Get("id") != "");
            Assert.True(File.Exists(Path.Combine(m_Plan.m_Scene.m_Root.Path, "UserData", "1001", "Cache", "HouseGenerateData.txt")));
        }

        // A catalogue item as its page calls it: the first click downloads it, the next one, once
        // it is kept, starts the drag.
        void DragFromCatalogue(string guid)
        {
            Design3DJobsTests.Download(guid);
            Line("js MH_ClickResItem [\"" + guid + "\",\"" + Server.Program.DefaultPrefix + "resource/" + guid + ".png\"]");
            // Once its details are asked again, the item's picture follows the mouse.
            GameObject picture = EngineHost.Find("GoodsWebCanvas(Clone)/m_dragImgObj");
            RunUntil(() => picture.activeSelf && picture.GetComponent<ZenFulcrum.EmbeddedBrowser.Browser>().Url.EndsWith(guid + ".png"));
        }

        // A click at a screen point, with the left button or (" 1") the right one.
        static void Press(Vector3 at, string button = "")
        {
            string xy = FormattableString.Invariant($"mouse {at.x} {at.y}");
            Line(xy);
            EngineHost.RunFrames(2);
            Line(xy + " down" + button);
            EngineHost.RunFrame();
            Line(xy + " up" + button);
            EngineHost.RunFrames(2);
        }

        [Fact]
        public void ADoorsRightMenuFindsItsKindInTheCatalogueWhoseDoorReplacesItsModelAndAWindowIsRefused()
        {
            m_Plan.NewHouse();
            StoreyAnd3DJobsTests.FillInfo();
            StoreyAnd3DJobsTests.Room(new Vector2(0, 0), new Vector2(4, 3));
            // A single door on the wall nearest the 3D camera, as the door tool puts it there.
            Floor floor = CurrentFloor;
            Wall wall = floor.GetWalls().Single(w => floor.OpLayer.GetSegmentStartPoint(w.Segment).y < 0.1f && floor.OpLayer.GetSegmentEndPoint(w.Segment).y < 0.1f);
            Drag2DInfo info = new Drag2DInfo(DragType.SingleDoor);
            info.AttachSegmentPure(wall.Segment, new Vector2(1, 0));
            WinDoorBase door = (WinDoorBase)TSingleton<WinDoorOperation>.Instance().CreateNewWinDoor(floor, info);
            StoreyAnd3DJobsTests.Switch("Draw2DCanvas(Clone)/m_FinishBtn", "OverlookState");
            Camera camera = TSingleton<MinoLix.CameraMgr.CameraManager>.Instance().GetCamera();
            Vector3 at = camera.WorldToScreenPoint(door.GetRoot().GetComponentInChildren<MeshRenderer>().bounds.center);

            Press(at, " 1");
            Assert.Equal("门窗", Text("RightMenuCanvas(Clone)/m_txtTitle"));
            Assert.Equal("替换(查找同类物品)", Text("RightMenuCanvas(Clone)/m_BaseMenu/RightMenuItem(Clone)[1]/Text"));
            Line("click RightMenuCanvas(Clone)/m_BaseMenu/RightMenuItem(Clone)[1]");
            RunUntil(() => m_Plan.m_Scene.m_Server.Received.Any(r => r.Route == "MapId/MapIdUrl" && r.Get("index") == "110400"));

            // A window dropped on the door is refused: the door keeps its model.
            DragFromCatalogue("window01");
            Press(at);
            Assert.EndsWith("请将该物体放置在普通窗上！", Text("HUDCanvas(Clone)/m_txtMessage"));
            Assert.Null(door.Resource);

            DragFromCatalogue("door01");
            Press(at);
            Assert.EndsWith("模型已替换！", Text("HUDCanvas(Clone)/m_txtMessage"));
            Assert.Equal("door01", door.Resource.Guid);
            // The new model loads in the frames that follow, in place of the default one.
            RunUntil(() => door.GetRoot().transform.Find("door01(Clone)") != null);
            Assert.Null(door.GetRoot().transform.Find("singledoor(Clone)"));
        }
    }
}
