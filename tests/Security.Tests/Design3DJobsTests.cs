using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using MinoLix.CameraMgr;
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using UnityEngine;
using Xunit;
using static Security.Tests.MainSceneTests;

namespace Security.Tests
{
    /// <summary>
    /// The 3D design's jobs (look around, furniture from the catalogue, materials, editing, groups)
    /// in the overlook state that a new house's 4 m by 3 m room switches to.
    /// </summary>
    public sealed class Design3DJobsTests : IDisposable
    {
        internal readonly PlanJobsTests m_Plan = new PlanJobsTests();
        readonly LoggedExceptions m_Exceptions = new LoggedExceptions();

        public void Dispose()
        {
            m_Exceptions.Dispose();
            m_Plan.Dispose();
        }

        // A new house with a 4 m by 3 m room (made as the rectangle tool makes it), then the plan's
        // finish: the overlook state with the house built.
        internal void To3D()
        {
            To3D(new Vector2(0, 0), new Vector2(4, 3));
        }

        // The same with the room between two corners.
        void To3D(Vector2 from, Vector2 to)
        {
            m_Plan.NewHouse();
            StoreyAnd3DJobsTests.FillInfo();
            StoreyAnd3DJobsTests.Room(from, to);
            StoreyAnd3DJobsTests.Switch("Draw2DCanvas(Clone)/m_FinishBtn", "OverlookState");
        }

        // Whether the view of that full name (of the program's internal ones too) is shown.
        static bool ShownView(string type)
        {
            MinoLix.UIMgr.ViewPresenter view = TSingleton<MinoLix.UIMgr.UIController>.Instance().GetView(typeof(House).Assembly.GetType(type));
            return view != null && view.IsVisible();
        }

        static void Line(string line)
        {
            PlanJobsTests.Line(line);
        }

        static string At(Vector3 world)
        {
            Vector3 p = TSingleton<CameraManager>.Instance().GetCamera().WorldToScreenPoint(world);
            return p.x.ToString("F2", CultureInfo.InvariantCulture) + " " + p.y.ToString("F2", CultureInfo.InvariantCulture);
        }

        // The mouse to the screen point of a world point, pressed and let go there.
        internal static void ClickAt(Vector3 world, int button = 0)
        {
            ClickAt(At(world), button);
        }

        // The mouse to a screen point ("x y"), pressed and let go there.
        internal static void ClickAt(string point, int button = 0)
        {
            string at = "mouse " + point;
            Line(at);
            EngineHost.RunFrames(2);
            Line(at + " down" + (button == 0 ? "" : " " + button));
            EngineHost.RunFrames(2);
            Line(at + " up" + (button == 0 ? "" : " " + button));
            EngineHost.RunFrames(2);
        }

        // The page's first click downloads the piece, the second starts its drag; the mouse lets
        // it go over the point.
        internal Furniture Place(string guid, Vector3 world)
        {
            int before = TSingleton<House>.Instance().GetAllFurnitures().Count;
            Drag(guid);
            ClickAt(world);
            RunUntil(() => TSingleton<House>.Instance().GetAllFurnitures().Count > before || Text("HUDCanvas(Clone)/m_txtMessage").Contains("请将"));
            Assert.DoesNotContain("请将", Text("HUDCanvas(Clone)/m_txtMessage"));
            return TSingleton<House>.Instance().GetAllFurnitures().Last();
        }

        // The page's click on a downloaded piece starts its drag once its details are back.
        static void Drag(string guid)
        {
            Download(guid);
            Line("js MH_ClickResItem [\"" + guid + "\",\"" + Server.Program.DefaultPrefix + "resource/" + guid + ".png\"]");
            RunUntil(() => EngineHost.Find("GoodsWebCanvas(Clone)/m_dragImgObj").activeSelf);
        }

        // The page's first click on a piece: its download, to the progress the page is told.
        internal static void Download(string guid)
        {
            Line("js MH_ClickResItem [\"" + guid + "\",\"" + Server.Program.DefaultPrefix + "resource/" + guid + ".png\"]");
            var page = EngineHost.Find("GoodsWebCanvas(Clone)/m_BrowserImgPanel/BrowserImg").GetComponent<ZenFulcrum.EmbeddedBrowser.Browser>();
            RunUntil(() => page.PageCalls.Contains("editorClient_downloadSchedule(\"" + guid + "\",100)"));
        }

        static MinoLix.DatabaseTableObj.Resource ResourceOf(Spawn3D piece)
        {
            return (MinoLix.DatabaseTableObj.Resource)piece.GetSpawnInfo().GetUserData();
        }

        const string kSettings = "SidePanel3DCanvas(Clone)/m_LeftBgPanel/SidePanelItem(Clone)/m_ContentPanel/3DSettingPanel(Clone)/";
        const string kMiniMap = "SidePanel3DCanvas(Clone)/m_LeftBgPanel/SidePanelItem(Clone)[1]/m_ContentPanel/MiniMapPanel(Clone)/";
        const string kGoodsMenu = "SidePanel3DCanvas(Clone)/m_LeftBgPanel/SidePanelItem(Clone)[2]/m_ContentPanel/GoodsContextPanel(Clone)/";
        const string kMenuItem = "RightMenuCanvas(Clone)/m_BaseMenu/RightMenuItem(Clone)";

        static Transform CameraTransform
        {
            get { return TSingleton<CameraManager>.Instance().GetCamera().transform; }
        }

        // A key held for some frames, then let go.
        static void Hold(string key, int frames)
        {
            Line("key " + key + " down");
            EngineHost.RunFrames(frames);
            Line("key " + key + " up");
            EngineHost.RunFrames(2);
        }

        static void Key(string key)
        {
            Line("key " + key);
            EngineHost.RunFrames(3);
        }

        static List<Furniture> Shown3D()
        {
            return TSingleton<House>.Instance().GetAllFurnitures().Where(f => f.GetRoot().activeInHierarchy).ToList();
        }

        // The camera keys move the overlook camera and walk the roam camera at its eye height; the
        // number keys and the minimap's buttons switch the views; the settings panel sets the eye height.
        [Fact]
        public void ACameraKeyMovesTheCameraAndTheViewsSwitch()
        {
            To3D();
            Vector3 from = CameraTransform.position;
            Hold("W", 5);
            Assert.True(Vector3.Dot(CameraTransform.position - from, CameraTransform.forward) > 1f);

            Key("Alpha1");
            RunUntil(() => State() == "RoamState");
            Transform roam = CameraTransform;
            from = roam.position;
            Hold("W", 10);
            Assert.True(Vector3.Dot(roam.position - from, roam.forward) > 0.3f);
            Assert.Equal(from.y, roam.position.y, 3);
            Line("slide " + kSettings + "m_CameraHeightSlider 1.5");
            Assert.Equal("1500", EngineHost.Find(kSettings + "m_txtCameraHeight").GetComponent<UnityEngine.UI.InputField>().text);
            Assert.Equal(from.y + 0.42f, roam.position.y, 3);

            Key("Alpha3");
            RunUntil(() => State() == "TopViewState");
            // Above the middle of the room (the camera's projection is the scene's, not written here).
            Assert.Equal(2f, CameraTransform.position.x, 2);
            Assert.Equal(1.5f, CameraTransform.position.z, 2);
            Line("click " + kMiniMap + "m_OverlookBtn");
            RunUntil(() => State() == "OverlookState");
            // The click's release clears the button's selection, so the next key reaches the camera.
            Key("Alpha1");
            RunUntil(() => State() == "RoamState");
            Assert.Empty(m_Exceptions);
        }

        [Fact]
        public void ACataloguePieceDraggedOntoTheFloorStandsThereWithItsRow()
        {
            To3D();
            Furniture sofa = Place("sofa01", new Vector3(3f, 0f, 1f));
            Assert.Equal("sofa01", ResourceOf(sofa).Guid);
            Vector3 at = sofa.GetPosition();
            Assert.Equal(3f, at.x, 1);
            Assert.Equal(1f, at.z, 1);
            Assert.Equal(0f, at.y, 3);
            Assert.Equal(PlaceType.Floor, sofa.GetSpawnInfo().GetPlaceType());
            // Its row in the user's SQLite, and the bundle where the row says.
            var row = TSingleton<MinoLix.DatabaseOption.DatabaseHelper>.Instance().SelectDataOne<MinoLix.DatabaseTableObj.Resource>("Resource", new Dictionary<string, object> { { "Guid", "sofa01" } });
            Assert.Equal("三人沙发", row.Name);
            Assert.True(File.Exists(row.GetAssetPathByLevel()));
            Assert.Empty(m_Exceptions);
        }

        // The plan's horizontal flip, back in 2D, mirrors a piece on the floor across the plan too.
        [Fact]
        public void APlanFlippedHorizontallyTakesItsPiecesAlong()
        {
            To3D();
            Furniture sofa = Place("sofa01", new Vector3(3f, 0f, 1f));
            Vector3 at = sofa.GetPosition();
            StoreyAnd3DJobsTests.Switch("Edit3DCanvas(Clone)/m_2DDraw", "Draw2DState");
            float centre = TSingleton<House>.Instance().GetCurrentFloor().GetBound().center.x;
            Line("click Draw2DCanvas(Clone)/m_btnHouseModelHorizontal");
            EngineHost.RunFrames(2);
            Assert.Equal(2f * centre - at.x, sofa.GetPosition().x, 3);
            Assert.Equal(at.z, sofa.GetPosition().z, 3);
            Assert.Empty(m_Exceptions);
        }

        // The catalogue takes only what is let go over its page, on the left, and the 3D view's top
        // menu runs along the top of the screen: on the start's 1920 by 1080 screen a piece let go at
        // the centre, over a room around the origin, is placed (the roam view's body there takes none
        // of the overlook's picks), and a right click there opens its menu. A walk moves that body alone.
        // In the top view, over the ceiling, a drag from the piece moves it.
        [Fact]
        public void APieceAtTheScreensCentreIsPlacedAndGivesItsMenuAndAWalkLeavesTheOverlookWhereItWasAndATopViewDragMovesIt()
        {
            To3D(new Vector2(-2, -1.5f), new Vector2(2, 1.5f));
            EngineHost.SetScreenSize(1920, 1080);
            Drag("sofa01");
            ClickAt("960 540");
            RunUntil(() => TSingleton<House>.Instance().GetAllFurnitures().Count == 1);
            Assert.Equal("sofa01", ResourceOf(TSingleton<House>.Instance().GetAllFurnitures()[0]).Guid);
            ClickAt("960 540", 1);
            Assert.Equal("家具", Text("RightMenuCanvas(Clone)/m_txtTitle"));
            Assert.Equal("移动", Text(kMenuItem + "/Text"));
            Vector3 overlook = CameraTransform.position;
            Key("Alpha1");
            RunUntil(() => State() == "RoamState");
            Hold("W", 20);
            Hold("D", 20);
            Line("click " + kMiniMap + "m_OverlookBtn");
            RunUntil(() => State() == "OverlookState");
            Assert.Equal(overlook, CameraTransform.position);
            Key("Alpha3");
            RunUntil(() => State() == "TopViewState");
            Furniture sofa = TSingleton<House>.Instance().GetAllFurnitures()[0];
            Vector3 from = sofa.GetPosition();
            PlanMaterialsAndPicturesTests.Drag(960, 540, 1000, 580);
            Assert.True(sofa.GetPosition().x > from.x + 0.1f);
            Assert.Empty(m_Exceptions);
        }

        // A ceiling piece let go over the floor hangs from the ceiling above; a wall piece let go on
        // the far wall hangs on it, facing the room.
        [Fact]
        public void CeilingAndWallPiecesFollowTheirPlacement()
        {
            To3D();
            Furniture rack = Place("rack01", new Vector3(3f, 0f, 1f));
            Assert.Equal(2.8f, rack.GetPosition().y, 2);
            Furniture painting = Place("painting01", new Vector3(3f, 0.4f, 2.88f));
            Assert.Equal(2.88f, painting.GetPosition().z, 2);
            Assert.Equal(180f, painting.GetRotation().eulerAngles.y, 1);
            Assert.Empty(m_Exceptions);
        }

        // The harmless mistake: a wall piece let go on the floor is refused with the program's hint.
        [Fact]
        public void AWallPieceLetGoOnTheFloorIsRefused()
        {
            To3D();
            Drag("painting01");
            ClickAt(new Vector3(3f, 0f, 1f));
            EngineHost.RunFrames(5);
            Assert.Empty(TSingleton<House>.Instance().GetAllFurnitures());
            Assert.EndsWith("请将该物体放置在墙上！", Text("HUDCanvas(Clone)/m_txtMessage"));
        }

        static MeshRenderer FaceAt(Vector3 world, out MinoLix.Game.selroRex.PolygonInfo info)
        {
            Camera camera = TSingleton<CameraManager>.Instance().GetCamera();
            Assert.True(Physics.Raycast(camera.ScreenPointToRay(camera.WorldToScreenPoint(world)), out RaycastHit hit, 1000f, ~(1 << 2)));
            info = hit.collider.GetComponentInParent<MinoLix.Game.selroRex.PolygonMapping>().GetPolygonInfo(int.Parse(hit.collider.name));
            return hit.collider.GetComponent<MeshRenderer>();
        }

        // A wall material let go on the far wall: the face shows it and the house keeps it; undo
        // puts the wall's own back.
        [Fact]
        public void AMaterialOnAWallIsKeptAndUndone()
        {
            To3D();
            Vector3 wall = new Vector3(3f, 0.4f, 2.88f);
            MeshRenderer face = FaceAt(wall, out var before);
            Assert.Equal(MinoLix.Game.selroRex.PolygonFlags.Wall, before.Flag);
            string own = face.sharedMaterial.name;
            Drag("wall_paint");
            ClickAt(wall);
            RunUntil(() => FaceAt(wall, out _).sharedMaterial.name.StartsWith("wall_paint"));
            Key("Escape");
            FaceAt(wall, out var after);
            Assert.Equal("wall_paint", after.EmMaterial.AssetID);

            Key("LeftControl+Z");
            RunUntil(() => FaceAt(wall, out _).sharedMaterial.name == own);
            FaceAt(wall, out var undone);
            Assert.NotEqual("wall_paint", undone.EmMaterial.AssetID);
            Assert.Empty(m_Exceptions);
        }

        // A selected piece's panel turns it and shows its product card; the right menu copies it;
        // Delete deletes the selection and undo brings it back.
        [Fact]
        public void APieceIsRotatedCopiedAndDeleted()
        {
            To3D();
            Vector3 on = new Vector3(2.85f, 0.4f, 1.5f);
            Furniture sofa = Place("sofa01", new Vector3(2.85f, 0f, 1.5f));
            ClickAt(on);
            RunUntil(() => Text(kGoodsMenu + "m_txtGoodsName") == "三人沙发");
            Assert.Equal("￥2999.00", Text(kGoodsMenu + "m_txtGoodsPrice"));
            Line("type " + kGoodsMenu + "m_txtRotate 90");
            Assert.Equal(90f, sofa.GetRotation().eulerAngles.y, 1);

            // 移动 shows the move axis; its X arrow dragged 20 pixels to the left moves the piece along x.
            ClickAt(on, 1);
            Line("click " + kMenuItem);
            Vector3 before = sofa.GetPosition();
            string arrow = At(before + Vector3.right * 0.6f);
            Line("mouse " + arrow);
            EngineHost.RunFrames(2);
            Line("mouse " + arrow + " down");
            EngineHost.RunFrames(2);
            Vector3 p = TSingleton<CameraManager>.Instance().GetCamera().WorldToScreenPoint(before + Vector3.right * 0.6f);
            Line("mouse " + (p.x - 20).ToString(CultureInfo.InvariantCulture) + " " + p.y.ToString(CultureInfo.InvariantCulture));
            EngineHost.RunFrames(2);
            Line("mouse " + (p.x - 20).ToString(CultureInfo.InvariantCulture) + " " + p.y.ToString(CultureInfo.InvariantCulture) + " up");
            EngineHost.RunFrames(2);
            Assert.True(sofa.GetPosition().x < before.x - 0.2f);
            Assert.Equal(before.z, sofa.GetPosition().z, 3);

            ClickAt(on, 1);
            Assert.Equal("家具", Text("RightMenuCanvas(Clone)/m_txtTitle"));
            Line("click " + kMenuItem + "[3]");
            Line("click " + kMenuItem + "[3]/Attach/RightMenuContent(Clone)/RightMenuItem(Clone)");
            RunUntil(() => Shown3D().Count == 2);
            Furniture copy = Shown3D().Single(f => f != sofa);
            Assert.Equal("sofa01", ResourceOf(copy).Guid);
            Assert.Equal(90f, copy.GetRotation().eulerAngles.y, 1);

            ClickAt(on);
            Spawn3D selected = TSingleton<SelectionManager>.Instance().Selected0;
            Key("Delete");
            Assert.Single(Shown3D());
            Assert.DoesNotContain(selected, Shown3D());
            Key("LeftControl+Z");
            Assert.Equal(2, Shown3D().Count);
            Assert.Empty(m_Exceptions);
        }

        // A piece moved by a held arrow key is moved back by the undo and forth again by the redo.
        [Fact]
        public void APieceMovedByAnArrowKeyIsUndoneAndRedone()
        {
            To3D();
            Furniture sofa = Place("sofa01", new Vector3(2f, 0f, 1.5f));
            ClickAt(new Vector3(2f, 0.4f, 1.5f));
            Vector3 from = sofa.GetPosition();
            Hold("RightArrow", 10);
            Vector3 moved = sofa.GetPosition();
            Assert.True(moved.x > from.x + 0.01f);
            Key("LeftControl+Z");
            Assert.True(sofa.GetPosition().x < moved.x - 0.001f);
            Key("LeftControl+Y");
            Assert.Equal(moved.x, sofa.GetPosition().x, 4);
            Assert.Empty(m_Exceptions);
        }

        // The catalogue page asks after a group of a downloaded piece; when the server's group
        // changed since its row was kept, the page is told the new update time.
        [Fact]
        public void AGroupsRowTakesTheServersNewerUpdateTime()
        {
            To3D();
            Download("sofa01");
            var page = EngineHost.Find("GoodsWebCanvas(Clone)/m_BrowserImgPanel/BrowserImg").GetComponent<ZenFulcrum.EmbeddedBrowser.Browser>();
            string ext = new JsonObject { ["count"] = 1, ["position"] = 0, ["name"] = "sofas", ["list"] = new JsonArray(new JsonObject { ["m_GUID"] = "sofa01" }) }.ToJsonString();
            foreach (string time in new[] { "100", "200" })
            {
                string data = new JsonObject { ["mdy_time"] = time, ["add_time"] = "100", ["ext"] = ext }.ToJsonString();
                Line("js MH_UpdateObjGroupInfo " + new JsonArray("grp1", data).ToJsonString());
                EngineHost.RunFrames(2);
                Assert.Contains("editorClient_initSchedule(\"grp1\"," + time + ")", page.PageCalls);
            }
            Assert.Empty(m_Exceptions);
        }

        // Two pieces picked with Ctrl are grouped by Ctrl+G; the group's right menu uploads it
        // through its page's MH_Commit, with its picture; Ctrl+Shift+G ungroups it.
        [Fact]
        public void TwoPiecesAreGroupedUploadedAndUngrouped()
        {
            To3D();
            Vector3 a = new Vector3(1f, 0.4f, 1f), b = new Vector3(3f, 0.4f, 1.5f);
            Place("sofa01", new Vector3(1f, 0f, 1f));
            Place("sofa01", new Vector3(3f, 0f, 1.5f));
            ClickAt(a);
            Line("key LeftControl down");
            ClickAt(b);
            Key("G");
            Line("key LeftControl up");
            EngineHost.RunFrames(2);
            ObjectGroup group = Assert.Single(TSingleton<House>.Instance().GetAllObjGroup());
            Assert.Equal(2, group.Children.Count);

            ClickAt(a, 1);
            Assert.Equal("打组菜单", Text("RightMenuCanvas(Clone)/m_txtTitle"));
            Line("click " + kMenuItem + "[4]");
            EngineHost.RunFrames(5);
            Assert.True(ShownView("MinoLix.WebPage.ObjectGroupUploadWebView"));
            Line("js MH_Commit [\"{\\\"name\\\":\\\"沙发组合\\\"}\"]");
            RunUntil(() => !ShownView("MinoLix.WebPage.ObjectGroupUploadWebView"));
            var upload = m_Plan.m_Scene.m_Server.Received.Single(r => r.Route == "ObjGroup/UploadObjGroupInfo");
            Assert.Equal("沙发组合", upload.Get("name"));
            Assert.Contains("\"count\":2", upload.Get("ext"));
            Assert.Equal("img", Assert.Single(upload.Files).Field);

            ClickAt(a);
            Line("key LeftControl+LeftShift down");
            EngineHost.RunFrames(3);
            Key("G");
            Line("key LeftControl+LeftShift up");
            EngineHost.RunFrames(2);
            Assert.Empty(TSingleton<House>.Instance().GetAllObjGroup().Where(g => g.GetRoot().activeInHierarchy));
            Assert.Equal(2, Shown3D().Count);
            Assert.Empty(m_Exceptions);
        }
    }
}
