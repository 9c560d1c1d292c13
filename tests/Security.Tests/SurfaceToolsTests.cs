using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using MinoLix.CameraMgr;
using MinoLix.Core;
using MinoLix.DropCeilings;
using MinoLix.FloorTile;
using MinoLix.Game.HouseManager;
using MinoLix.Game.selroRex;
using MinoLix.UIMgr;
using MinoLix.WallFace;
using UnityEngine;
using Xunit;
using static Security.Tests.MainSceneTests;

namespace Security.Tests
{
    /// <summary>
    /// The surface tools of the 3D state (jobs 41-43) through the start's typed lines, on a new
    /// house with one 4 m by 3 m room (Design3DJobsTests' way there): floor tiles, wall faces
    /// and skirting, drop ceilings.
    /// </summary>
    public sealed class SurfaceToolsTests : IDisposable
    {
        const string kFloorEdit = "FloorTileEditCanvas(Clone)/";
        // Design3DJobsTests' scene and its way to 3D.
        readonly Design3DJobsTests m_Design = new Design3DJobsTests();
        readonly LoggedExceptions m_Exceptions = new LoggedExceptions();

        public void Dispose()
        {
            m_Exceptions.Dispose();
            m_Design.Dispose();
        }

        static Floor CurrentFloor
        {
            get { return TSingleton<House>.Instance().GetCurrentFloor(); }
        }

        static Room TheRoom
        {
            get { return CurrentFloor.GetRooms().Single(); }
        }

        PlanJobsTests m_Plan
        {
            get { return m_Design.m_Plan; }
        }

        void To3D()
        {
            m_Design.To3D();
        }

        static void Line(string line)
        {
            PlanJobsTests.Line(line);
        }

        static string Pos(Vector2 p)
        {
            return p.x.ToString("F0", CultureInfo.InvariantCulture) + " " + p.y.ToString("F0", CultureInfo.InvariantCulture);
        }

        // The mouse moved to a screen point, pressed and let go there (1 the right button).
        static void ClickAt(Vector2 screen, int button = 0)
        {
            string at = "mouse " + Pos(screen);
            Line("mouse " + Pos(screen + new Vector2(3, 3)));
            EngineHost.RunFrames(2);
            Line(at);
            EngineHost.RunFrames(2);
            Line(at + " down" + (button == 0 ? "" : " " + button));
            EngineHost.RunFrame();
            Line(at + " up" + (button == 0 ? "" : " " + button));
            EngineHost.RunFrames(2);
        }

        static Vector2 Screen3D(Vector3 world)
        {
            return TSingleton<CameraManager>.Instance().GetCamera().WorldToScreenPoint(world);
        }

        static string Page(string name, params string[] args)
        {
            return "js " + name + " " + new JsonArray(args.Select(a => (JsonNode)a).ToArray()).ToJsonString();
        }

        // The room picked by mouse on the floor tool's top view, and the tile editor entered.
        static FloorTileEditView EnterFloorTool()
        {
            Line("click Edit3DCanvas(Clone)/m_FlootBtn");
            RunUntil(() => State() == "FloorToolEnterState");
            EngineHost.RunFrames(2);
            ClickAt(Screen3D(new Vector3(2f, 0f, 1.5f)));
            Line("click FloorToolEnterCanvas(Clone)/m_EnterBtn");
            RunUntil(() => State() == "FloorTileEditState" && Shown<MinoLix.WebPage.FloorTileWebView>());
            EngineHost.RunFrames(3);
            return TSingleton<UIController>.Instance().GetView<FloorTileEditView>();
        }

        // The page's tile style ts_grey of the server stand-in's list, as the page sends it.
        static string TileStyleItem()
        {
            string path = Path.Combine(EngineHost.DataRoot, "server", "catalogue", "tilestyles.json");
            JsonObject style = JsonNode.Parse(File.ReadAllText(path))["tilestyles"][0].AsObject();
            style["img"] = Server.Program.DefaultPrefix + "resource/tile_grey.png";
            return Page("MH_ClickFloorItems", "ts_grey", (string)style["img"], style.ToJsonString());
        }

        // The room paved, on the floor tool, with the page's tile style once its tile is downloaded;
        // the room's centre on the tool's screen.
        Vector2 Pave(out FloorTileEditView view)
        {
            To3D();
            view = EnterFloorTool();
            Line(TileStyleItem());
            RunUntil(() => m_Plan.m_Scene.m_Server.Received.Any(r => r.UrlPath == "/resource/tile_grey.assetbundle"));
            EngineHost.RunFrames(10);
            Vector2 centre = view.MeterToScreen(new Vector2(2f, 1.5f));
            ClickAt(centre);
            return centre;
        }

        [Fact]
        public void ARoomsFloorPavedWithATileStyleKeepsItsGapWidthAndAHoleIsCutInIt()
        {
            FloorTileEditView view;
            Vector2 centre = Pave(out view);
            Area area = TheRoom.MainTile.InnerArea;
            Assert.NotNull(area.TileZone);
            Assert.Equal("tile_grey", area.TileData.MatData.MatInfos[0].Guid);
            Assert.Equal(0.002f, area.TileData.GapData.Width, 4);

            // The area picked, its gap typed in millimetres, and the tiles saved.
            ClickAt(centre);
            Line("type " + kFloorEdit + "m_txtGapWidth 3");
            Line("click " + kFloorEdit + "m_BtnSave");
            EngineHost.RunFrames(2);
            Assert.Equal(0.003f, area.TileData.GapData.Width, 4);
            Assert.True(TSingleton<House>.Instance().IsDirty());

            // A hole drawn as a rectangle by two clicks of the page's hole tool.
            Line("js MH_ClickDrawHoleRect []");
            EngineHost.RunFrames(2);
            ClickAt(view.MeterToScreen(new Vector2(1.5f, 1f)));
            ClickAt(view.MeterToScreen(new Vector2(2.5f, 2f)));
            FloorHoleArea hole = Assert.Single(CurrentFloor.GetFloorHoleAreas());
            Assert.Equal(1f, MinoLix.CGMath.PolyArea(hole.GetPolygon().GetContour(0)), 2);

            // Back in the editor the kept gap is shown again.
            Line("click " + kFloorEdit + "m_BtnExit");
            EngineHost.RunFrames(2);
            Line("click MessageBoxCanvas(Clone)/YesBtn");
            RunUntil(() => State() == "OverlookState");
            EnterFloorTool();
            ClickAt(centre + new Vector2(-100, 0));
            Assert.Equal("3", Text(kFloorEdit + "m_txtGapWidth/m_TextComponent"));
            Assert.Empty(m_Exceptions);
        }

        // A later intersect clip around the whole room leaves the tiles that its outline cut as cut.
        [Fact]
        public void AnIntersectClipAroundThePavedRoomKeepsTheTilesItsOutlineCut()
        {
            Pave(out _);
            MinoLix.TileSpace.TileZone zone = TheRoom.MainTile.InnerArea.TileZone;
            MinoLix.TileSpace.TileMgr tiles = TSingleton<MinoLix.TileSpace.TileMgr>.Instance();
            tiles.SetTileZone(zone);
            tiles.RebuildTileZoneStructure();
            int cut = zone.Tiles.Count(t => t.IsDirty);
            Assert.True(cut > 0);

            Vector2[] around = { new Vector2(-100, -100), new Vector2(-100, 100), new Vector2(100, 100), new Vector2(100, -100) };
            tiles.RebuildTileZoneStructure(new List<Vector2[]> { around });
            Assert.Equal(cut, zone.Tiles.Count(t => t.IsDirty));
        }

        [Fact]
        public void ATileStyleIsUploadedWithTheChosenBrandAndRefusedWithoutOne()
        {
            Vector2 centre = Pave(out _);
            ClickAt(centre);
            Line("click " + kFloorEdit + "m_StyleSaveBtn");
            EngineHost.RunFrames(2);
            // The brand list's caption still reads 品牌 (no brand): the code refuses the upload.
            Line("click " + kFloorEdit + "m_ConfirmStyleSaveBtn");
            EngineHost.RunFrames(2);
            Assert.Equal("请选择品牌！", Text("MessageBoxCanvas(Clone)/m_textMessageContent"));
            Assert.DoesNotContain(m_Plan.m_Scene.m_Server.Received, r => r.Route == "FloorTool/UploadTileStyle");
            Line("click MessageBoxCanvas(Clone)/m_btnOK");

            Line("select " + kFloorEdit + "m_DropDownBrand 1");
            Line("select " + kFloorEdit + "m_DropDownStyle 1");
            Line("type " + kFloorEdit + "m_txtTileStyleTitle 我的灰砖");
            Line("click " + kFloorEdit + "m_ConfirmStyleSaveBtn");
            RunUntil(() => Shown<MinoLix.MessageBox.MessageBoxView>() && Text("MessageBoxCanvas(Clone)/m_textMessageContent") == "上传成功！");
            var upload = m_Plan.m_Scene.m_Server.Received.Single(r => r.Route == "FloorTool/UploadTileStyle");
            Assert.Equal("我的灰砖", upload.Get("title"));
            Assert.Equal("2", upload.Get("brand"));
            Assert.Equal("2", upload.Get("style"));
            Assert.Equal("lianxuzhipu", upload.Get("type"));
            Assert.Equal("600", upload.Get("width"));
            Assert.Single(upload.Files);
            // The server keeps it: its details answer under the guid it gave back.
            string guid = TheRoom.MainTile.InnerArea.StyleInfo.Guid;
            Assert.Contains(m_Plan.m_Scene.m_Server.Store.Records(1001, "tilestyle"), r => r["guid"] == guid && r["title"] == "我的灰砖");
            Assert.Empty(m_Exceptions);
        }

        // The first screen point, down the middle column, whose ray meets the inside of the wall
        // along the room's far side (z = 3).
        static Vector2 FarWallFace()
        {
            Camera camera = TSingleton<CameraManager>.Instance().GetCamera();
            for (float y = Screen.height; y > 0; y -= 5)
            {
                RaycastHit hit;
                Vector2 at = new Vector2(Screen.width / 2f, y);
                if (Physics.Raycast(camera.ScreenPointToRay(at), out hit, 1000f, 1 << LayerMask.NameToLayer("BSP"))
                    && hit.normal.z < -0.99f && hit.point.z > 2.5f)
                    return at;
            }
            throw new InvalidOperationException("no far wall in view");
        }

        [Fact]
        public void AWallFaceTakesAMaterialAndTheRoomsSkirtingIsDeletedAndMadeAgain()
        {
            To3D();
            Line("click Edit3DCanvas(Clone)/m_WallFaceToolBtn");
            RunUntil(() => State() == "WallFaceToolEnterState");
            EngineHost.RunFrames(2);
            Vector2 face = FarWallFace();
            ClickAt(face);
            Line("click WallFaceToolEnterCanvas(Clone)/m_EnterBtn");
            RunUntil(() => State() == "WallFaceEditState" && Shown<MinoLix.WebPage.WallFaceLeftPanelWebView>());
            EngineHost.RunFrames(3);

            string click = Page("MH_ClickResItem", "wall_paint", Server.Program.DefaultPrefix + "resource/wall_paint.png");
            Line(click);
            RunUntil(() => TSingleton<UIController>.Instance().GetView<MinoLix.WebPage.WallFaceLeftPanelWebView>().IsDragMoveItemImg);
            WallFaceEditView edit = TSingleton<UIController>.Instance().GetView<WallFaceEditView>();
            WallFaceData data = TSingleton<WallFaceOperation>.Instance().WallFaceData;
            ClickAt(edit.MeterToScreen(data.GetCenter()));
            WallFaceArea area = Assert.Single(data.AreaGroup.GetAllWallFaceArea());
            Assert.Equal(new[] { "wall_paint" }, area.GetMatGuids());

            Line("click WallFaceEditCanvas(Clone)/m_BtnSave");
            Line("click WallFaceEditCanvas(Clone)/m_BtnExit");
            RunUntil(() => State() == "OverlookState");
            Assert.True(TSingleton<House>.Instance().IsDirty());
            Assert.Single(TheRoom.GetAllWallFaceAreaGroup());

            // The WallFace right menu: the room's skirting deleted, then made again.
            Line("click Edit3DCanvas(Clone)/m_WallFaceToolBtn");
            RunUntil(() => State() == "WallFaceToolEnterState");
            EngineHost.RunFrames(2);
            Assert.Equal(4, CurrentFloor.GetAllSkirtingLine().Count);
            ClickAt(face, 1);
            Assert.Equal("删除房间踢脚线", Text("RightMenuCanvas(Clone)/m_BaseMenu/RightMenuItem(Clone)[2]/Text"));
            Line("click RightMenuCanvas(Clone)/m_BaseMenu/RightMenuItem(Clone)[2]");
            EngineHost.RunFrames(2);
            Assert.Empty(CurrentFloor.GetAllSkirtingLine());
            Assert.False(TheRoom.HasSkirtingLines());
            ClickAt(face, 1);
            Line("click RightMenuCanvas(Clone)/m_BaseMenu/RightMenuItem(Clone)[3]");
            EngineHost.RunFrames(2);
            Assert.Equal(4, CurrentFloor.GetAllSkirtingLine().Count);
            Assert.Empty(m_Exceptions);
        }

        // The roam view's right click on the room's ceiling: its menu makes the ceiling line, and
        // once made, deletes it.
        [Fact]
        public void TheCeilingsRightMenuInTheRoamViewMakesAndDeletesTheCeilingLine()
        {
            To3D();
            Line("key Alpha1");
            RunUntil(() => State() == "RoamState");
            EngineHost.RunFrames(2);
            Vector2 ceiling = new Vector2(UnityEngine.Screen.width / 2, UnityEngine.Screen.height * 0.8f);
            ClickAt(ceiling, 1);
            Assert.Equal("顶面", Text("RightMenuCanvas(Clone)/m_txtTitle"));
            Line("click RightMenuCanvas(Clone)/m_BaseMenu/RightMenuItem(Clone)");
            EngineHost.RunFrames(2);
            Assert.True(TheRoom.IsExistCeilingLine());
            ClickAt(ceiling, 1);
            Line("click RightMenuCanvas(Clone)/m_BaseMenu/RightMenuItem(Clone)[1]");
            EngineHost.RunFrames(2);
            Assert.False(TheRoom.IsExistCeilingLine());
        }

        [Fact]
        public void ADropCeilingDrawnInARoomIsBuiltInThePreviewWhereALampLetGoAtTheCentreIsDragged()
        {
            To3D();
            Line("click Edit3DCanvas(Clone)/m_CondoletopBtn");
            RunUntil(() => State() == "DropCeilingEditState");
            EngineHost.RunFrames(3);
            DropCeilingEditView view = TSingleton<UIController>.Instance().GetView<DropCeilingEditView>();
            // The room picked on the room-select panel, then drawn in: a rectangle by two clicks,
            // the right button ending the tool.
            ClickAt(view.MeterToScreen(new Vector2(2f, 1.5f)));
            Line("click DropCeilingCanvas(Clone)/m_BtnEnter");
            RunUntil(() => Shown<MinoLix.WebPage.DropCeilWebView>());
            EngineHost.RunFrames(3);
            Line("js MH_ClickDrawRect []");
            EngineHost.RunFrames(2);
            ClickAt(view.MeterToScreen(new Vector2(1f, 2.5f)));
            Vector2 corner = view.MeterToScreen(new Vector2(3f, 0.5f));
            ClickAt(corner);
            ClickAt(corner, 1);
            DropCeiling ceiling = Assert.Single(TheRoom.GetDropCeils());
            Assert.Equal(4f, MinoLix.CGMath.PolyArea(ceiling.GetPolygonCopy().GetContour(0)), 2);

            // Its right menu gives it a lamp strip, one undoable step.
            ClickAt(view.MeterToScreen(new Vector2(2f, 1.5f)), 1);
            Line("click RightMenuCanvas(Clone)/m_BaseMenu/RightMenuItem(Clone)[2]");
            EngineHost.RunFrames(2);
            Assert.True(ceiling.IsAttachLamp);
            Line("click DropCeilingCanvas(Clone)/m_BtnUndo");
            EngineHost.RunFrames(2);
            Assert.False(TheRoom.GetDropCeils().Single().IsAttachLamp);

            Line("click DropCeilingCanvas(Clone)/m_BtnSave");
            Line("click DropCeilingCanvas(Clone)/m_BtnPreviewMode");
            RunUntil(() => State() == "DropCeilingPreviewRoamState" && Shown<MinoLix.Edit3D.DropCeilingPreview3DView>());
            EngineHost.RunFrames(5);
            Model model = ModelFactory.GetModel(ModelType.HouseBsp_FloorCeiling);
            Assert.NotEmpty(model.GetFlagMeshObjects(PolygonFlags.SC_CeilingSide));
            Assert.Single(CurrentFloor.GetDropCeilingBrushDatas(), b => b.m_eFlag == MinoLix.Game.BrushFlag.SC_Body);
            // It hangs under the room's ceiling (2.80) by its thickness (0.30).
            foreach (GameObject side in model.GetFlagMeshObjects(PolygonFlags.SC_CeilingSide))
            {
                Assert.All(side.GetComponent<MeshFilter>().sharedMesh.vertices, v => Assert.InRange(v.y, 2.49f, 2.81f));
            }

            // In the preview's top view a lamp let go at the screen's centre hangs there, and a drag
            // that starts there moves it: no blank placeholder over the centre takes the press.
            Line("key Alpha3");
            RunUntil(() => State() == "DropCeilingPreviewTopViewState" && EngineHost.Find("DropCeilPreviewWebCanvas(Clone)").GetComponentInChildren<ZenFulcrum.EmbeddedBrowser.Browser>().IsLoaded);
            string lamp = Page("MH_ClickResItem", "lamp01", Server.Program.DefaultPrefix + "resource/lamp01.png");
            Line(lamp);
            // The page is told when the download is done; a click before that is ignored.
            var pages = EngineHost.Find("DropCeilPreviewWebCanvas(Clone)").GetComponentsInChildren<ZenFulcrum.EmbeddedBrowser.Browser>();
            RunUntil(() => pages.Any(p => p.PageCalls.Contains("editorClient_downloadSchedule(\"lamp01\",100)")));
            Line(lamp);
            RunUntil(() => EngineHost.Find("DropCeilPreviewWebCanvas(Clone)/m_dragImgObj").activeSelf);
            Vector2 centre = new Vector2(UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2);
            ClickAt(centre);
            RunUntil(() => TSingleton<House>.Instance().GetAllFurnitures().Count > 0);
            EngineHost.RunFrames(3);
            MinoLix.Game.Furniture piece = Assert.Single(TSingleton<House>.Instance().GetAllFurnitures());
            Vector3 from = piece.GetPosition();
            Assert.Equal(2f, from.x, 1);
            PlanMaterialsAndPicturesTests.Drag(centre.x, centre.y, centre.x + 20, centre.y + 40);
            Assert.True(piece.GetRoot().activeInHierarchy);
            Assert.True(piece.GetPosition().z > from.z + 0.1f);
            Assert.Empty(m_Exceptions);
        }
    }
}
