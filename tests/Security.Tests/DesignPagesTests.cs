/*
 * Drives the 3D design's web pages end to end. It sends input lines, clicks and page-side `js`
 * calls through `PlanJobsTests` and `Design3DJobsTests`, then checks three things: the requests
 * the server host received, the script calls the program made into each embedded page, and the
 * files it wrote. A `Design3DJobsTests` instance owns the plan, scene and server, and `Furnish`
 * uses it to put two sofas in one room. `Calls`, `Url` and `Sent` read back a view's page traffic,
 * and `Sent` unwraps the JSON argument of the latest call with a given name. Most tests end by
 * asserting that no exception was logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using MinoLix.Core;
using MinoLix.Edit3D;
using MinoLix.Game.HouseManager;
using MinoLix.UIMgr;
using MinoLix.WebPage;
using UnityEngine;
using Xunit;
using static Security.Tests.MainSceneTests;

namespace Security.Tests
{
    /// <summary>
    /// The 3D design's pages (packages, cost list and order, export for 3ds Max, panorama list,
    /// one-key VR) on a new house's room in 3D, furnished from the catalogue page as
    /// Design3DJobsTests places its pieces.
    /// </summary>
    public sealed class DesignPagesTests : IDisposable
    {
        /// <summary>
        /// Prefix of the 3D editing canvas's children; it is joined with a button name to form the
        /// path of a `click` line.
        /// </summary>
        const string kEdit = "Edit3DCanvas(Clone)/";
        /// <summary>
        /// Base of the resource URLs handed to the pages as catalogue pictures and panorama faces.
        /// </summary>
        const string kResource = "http://127.0.0.1:18765/resource/";
        /// <summary>
        /// Order matters: entry i pairs with the i-th key in `Faces` and the i-th file name checked
        /// in the one-key VR test.
        /// </summary>
        static readonly string[] s_Faces = { "sofa01", "painting01", "rack01", "door01", "window01", "lamp01" };
        readonly Design3DJobsTests m_Design = new Design3DJobsTests();
        /// <summary>
        /// Gathers exceptions logged while a test runs; most tests assert it is empty at the end.
        /// </summary>
        readonly LoggedExceptions m_Exceptions = new LoggedExceptions();

        public void Dispose()
        {
            m_Exceptions.Dispose();
            m_Design.Dispose();
        }

        /// <summary>
        /// Server host reached through the design's plan and scene; tests read its `Received`
        /// requests, `Store` records and `DataDir`.
        /// </summary>
        Server.ServerHost Server
        {
            get { return m_Design.m_Plan.m_Scene.m_Server; }
        }

        /// <summary>
        /// Read again on each use from a copy of the house info; several waits poll it until it is
        /// non-empty after a save.
        /// </summary>
        static string FileGuid
        {
            get { return TSingleton<House>.Instance().GetHouseInfoCopy().m_strFileGuid; }
        }

        // Two sofas of the catalogue dragged into the 4 m by 3 m room: once downloaded, one click
        // of the page starts the drag of the next.
        void Furnish()
        {
            m_Design.To3D();
            m_Design.Place("sofa01", new Vector3(3f, 0f, 1f));
            // The catalogue page's click on the sofa item, carrying its picture URL; the drag
            // image appears only once the item is downloaded.
            PlanJobsTests.Line("js MH_ClickResItem [\"sofa01\",\"" + kResource + "sofa01.png\"]");
            // Without this wait the placing click could land before the drag has started.
            RunUntil(() => EngineHost.Find("GoodsWebCanvas(Clone)/m_dragImgObj").activeSelf);
            Design3DJobsTests.ClickAt(new Vector3(1f, 0f, 2f));
            // Both sofas end up in the first room of the current floor: the one placed at (3, 0,
            // 1) and the dragged one.
            Assert.Equal(2, TSingleton<House>.Instance().GetCurrentFloor().GetRooms()[0].GetRoomFurnitures().Count);
        }

        static IReadOnlyList<string> Calls<T>() where T : WebView
        {
            // The browser's recorded script calls, in the order the program made them.
            return TSingleton<UIController>.Instance().GetView<T>().GetBrowserPanel().GetComponentInChildren<ZenFulcrum.EmbeddedBrowser.Browser>().PageCalls;
        }

        static string Url<T>() where T : WebView
        {
            return TSingleton<UIController>.Instance().GetView<T>().BrowserURL;
        }

        // The JSON of the last call of that name the program made to the view's page.
        static JsonNode Sent<T>(string function) where T : WebView
        {
            // Matching on `name(` keeps a name that is a prefix of another from matching; `Last`
            // throws if no such call was made.
            string call = Calls<T>().Last(c => c.StartsWith(function + "("));
            // The inner text is the call's string literal. For `f("{}")` with name `f`,
            // Substring(2, 7 - 1 - 2 = 4) gives `"{}"`. Wrapping it in brackets and parsing yields
            // the string `{}`, which is parsed a second time on the next line.
            string argument = (string)JsonNode.Parse("[" + call.Substring(function.Length + 1, call.Length - function.Length - 2) + "]")[0];
            return JsonNode.Parse(argument);
        }

        static void AnswerYes()
        {
            // Used after the export buttons, which ask for confirmation before saving and opening
            // their pages.
            RunUntil(() => Shown<MinoLix.MessageBox.MessageBoxView>());
            EngineHost.RunFrames(2);
            PlanJobsTests.Line("click MessageBoxCanvas(Clone)/YesBtn");
        }

        [Fact]
        public void ANewPackageSavesFirstAndItsPageGetsTheHousesComboData()
        {
            Furnish();
            PlanJobsTests.Line("click " + kEdit + "m_NewCombosBtn");
            // The page is awaited only after the upload; the assertion that follows checks that
            // the upload carried the house's guid.
            RunUntil(() => Shown<GeneralWebView>() && Url<GeneralWebView>().EndsWith("Page/combo_save_url"));
            Assert.Contains(Server.Received, r => r.Route == "MyBluePrint/Upload3DHouse" && r.Get("guid") == FileGuid);

            PlanJobsTests.Line("js MH_UploadCombosData []");
            JsonNode combo = Sent<GeneralWebView>("editorClient_setComboExt");
            // A new package has an empty combo guid and belongs to the saved design, which has one
            // floor.
            Assert.Equal((FileGuid, "", 1), ((string)combo["fileGuid"], (string)combo["comboGuid"], (int)combo["floorCount"]));
            JsonArray furs = combo["floors"][0]["rooms"][0]["furs"].AsArray();
            Assert.Equal(2, furs.Count);
            PlanJobsTests.Line("js MH_HideSaveCombo []");
            Assert.False(Shown<GeneralWebView>());

            // 套餐管理: a package picked there opens the save page for it, the design being saved.
            PlanJobsTests.Line("click " + kEdit + "m_CombosMgrBtn");
            EngineHost.RunFrames(2);
            Assert.EndsWith("Page/combo_manage_url", Url<GeneralWebView>());
            // The manage page passes the picked package's guid, which the save page then sends
            // back as `comboGuid`.
            PlanJobsTests.Line("js MH_ShowSaveCombo [\"combo-7\"]");
            EngineHost.RunFrames(2);
            Assert.EndsWith("Page/combo_save_url", Url<GeneralWebView>());
            PlanJobsTests.Line("js MH_UploadCombosData []");
            Assert.Equal("combo-7", (string)Sent<GeneralWebView>("editorClient_setComboExt")["comboGuid"]);
            PlanJobsTests.Line("js MH_CombosCancelBtn []");
            Assert.False(Shown<GeneralWebView>());

            // The design saved, a new package's page opens at once; its 立即渲染 goes to rendering.
            PlanJobsTests.Line("click " + kEdit + "m_NewCombosBtn");
            EngineHost.RunFrames(2);
            Assert.True(Shown<GeneralWebView>());
            PlanJobsTests.Line("js MH_GotoRender []");
            RunUntil(() => State() == "Render_RoamState");
            Assert.False(Shown<GeneralWebView>());
            Assert.Empty(m_Exceptions);
        }

        [Fact]
        public void TheCostListHoldsThePlacedPiecesAndTheOrderOpensWithTheDesignsGuid()
        {
            Furnish();
            PlanJobsTests.Line("click " + kEdit + "m_ExportQuotationBtn");
            AnswerYes();
            // The list data is sent after the view opens, so the wait also needs at least one page
            // call.
            RunUntil(() => Shown<HouseQuotationWebView>() && Calls<HouseQuotationWebView>().Any());
            Assert.Contains(Server.Received, r => r.Route == "MyBluePrint/Upload3DHouse");
            JsonNode list = Sent<HouseQuotationWebView>("editorClient_setListData");
            Assert.Equal(FileGuid, (string)list["guid"]);
            JsonArray furniture = list["floors"][0]["rooms"][0]["furniture"].AsArray();
            // Two sofas of the same item collapse into one entry with count 2.
            Assert.Equal(new[] { "sofa01:2" }, furniture.Select(f => (string)f["guid"] + ":" + (int)f["count"]));
            Assert.Equal("2000*900*850", (string)furniture[0]["size"]);
            PlanJobsTests.Line("click HouseQuotationWebCanvas(Clone)/m_CloseBtn");

            // 下单 saves again and opens the goods list of the design in the system browser.
            PlanJobsTests.Line("click " + kEdit + "m_ShowOrder");
            RunUntil(() => EngineHost.BrowserUrls.Count > 0);
            // `Single` also proves the system browser was opened exactly once.
            Assert.Equal("http://127.0.0.1:18765/?r=Resources/GoodsListUrl&guid=" + FileGuid, EngineHost.BrowserUrls.Single());
            // Matches both `Upload3DHouse` and `Modify3DHouse`: one save for the cost list, one
            // for the order.
            Assert.Equal(2, Server.Received.Count(r => r.Route.StartsWith("MyBluePrint/") && r.Route.EndsWith("3DHouse")));
            Assert.Empty(m_Exceptions);
        }

        [Fact]
        public void TheSceneExportedFor3dsMaxReachesTheServerAndItsTaskGuidThePage()
        {
            Furnish();
            PlanJobsTests.Line("click " + kEdit + "m_Export3DmaxBtn");
            AnswerYes();
            // Without `FileGuid != ""`, an empty guid would satisfy `Contains("home_guid=")`
            // before the save completes.
            RunUntil(() => Shown<Export3DmaxWebView>() && Url<Export3DmaxWebView>().Contains("home_guid=" + FileGuid) && FileGuid != "");
            JsonNode models = Sent<Export3DmaxWebView>("EC_SetModelList");
            Assert.Equal("sofa01:2", string.Join(",", models["fur"].AsArray().Select(f => (string)f["guid"] + ":" + (int)f["count"])));

            // The trailing 7 reaches the post as `save_day`, as the assertion below shows.
            PlanJobsTests.Line("js MH_OnClickExport [[\"sofa01\"],true,7]");
            RunUntil(() => Calls<Export3DmaxWebView>().Any(c => c.StartsWith("EC_SetSceneGuid(")));
            Server.Request post = Server.Received.Single(r => r.Route == "Render/MaxScenePostUrl");
            Assert.Equal((FileGuid, "全屋", "7", "1", "1"), (post.Get("home_guid"), post.Get("space"), post.Get("save_day"), post.Get("res_cnt"), post.Get("light")));
            Assert.StartsWith("vray-scene", System.Text.Encoding.UTF8.GetString(post.Files.Single(f => f.Field == "file").Data));
            // The task guid is taken from the record the server stored for user 1001; the page
            // must receive that same guid.
            string task = Server.Store.Records(1001, "max_scene").Single()["task_guid"];
            Assert.Equal("EC_SetSceneGuid(\"" + task + "\")", Calls<Export3DmaxWebView>().Last());
            // The page's mask stays up until the page says the task is done.
            GameObject mask = EngineHost.Find("Export3DmaxWebView(Clone)/m_MaskPanel");
            Assert.True(mask.activeSelf);
            // Sending `false` as the task state is what hides the mask.
            PlanJobsTests.Line("js MH_GetExportTaskState [false]");
            Assert.False(mask.activeSelf);
            // On to V-Ray rendering: each floor takes its V-Ray light group.
            PlanJobsTests.Line("js MH_GotoHrayRender []");
            RunUntil(() => State() == "Render_RoamState");
            Assert.False(Shown<Export3DmaxWebView>());
            // Entering V-Ray rendering sets the floor's light type to `Applied3dMaxVary`.
            Assert.Equal(LightAppliedType.Applied3dMaxVary, TSingleton<House>.Instance().GetCurrentFloor().CurrentLightAppliedType);
            Assert.Empty(m_Exceptions);
        }

        // In the export's area mode a click on the upper room of two picks it, and its highlight
        // is drawn where the click was. The house's top camera looks straight down, as in the scene.
        [Fact]
        public void TheRoomPickedForTheExportIsHighlightedWhereItWasClicked()
        {
            m_Design.m_Plan.NewHouse();
            StoreyAnd3DJobsTests.FillInfo();
            StoreyAnd3DJobsTests.Room(new Vector2(0, 0), new Vector2(4, 3));
            // The second room spans y 5 to 8, so it sits above the first and is picked out below
            // by `Bound.y > 4`.
            StoreyAnd3DJobsTests.Room(new Vector2(0, 5), new Vector2(4, 8));
            StoreyAnd3DJobsTests.Switch("Draw2DCanvas(Clone)/m_FinishBtn", "OverlookState");
            MinoLix.Game.TSingletonComponent<MinoLix.Game.GlobalObjectHelper>.Instance().HouseTopCamera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            PlanJobsTests.Line("click " + kEdit + "m_Export3DmaxBtn");
            AnswerYes();
            RunUntil(() => Shown<Export3DmaxWebView>());
            PlanJobsTests.Line("toggle Export3DmaxWebView(Clone)/m_ToggleArea on");
            Vector3[] panel = new Vector3[4];
            // Unity fills the corners as bottom-left, top-left, top-right, bottom-right.
            EngineHost.Find("Export3DmaxWebView(Clone)/screenTexturImage").GetComponent<RectTransform>().GetWorldCorners(panel);
            // A quarter of the panel above its centre.
            Vector2 click = new Vector2((panel[0].x + panel[3].x) * 0.5f, panel[0].y * 0.25f + panel[1].y * 0.75f);
            Design3DJobsTests.ClickAt(click.x.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + click.y.ToString(System.Globalization.CultureInfo.InvariantCulture));
            Room upper = TSingleton<House>.Instance().GetCurrentFloor().GetRooms().Single(r => r.Bound.y > 4f);
            // The names text numbers each picked room and ends it with a newline; only the upper
            // room is listed.
            Assert.Equal("1、" + upper.RoomName + "\n", Text("Export3DmaxWebView(Clone)/m_TextAreaNames"));
            var view = TSingleton<UIController>.Instance().GetView<Export3DmaxWebView>();
            // The click must fall inside the room's screen rectangle, proving that the highlight
            // is drawn where the click was.
            Vector2 low = view.MeterToScreen(upper.Bound.min), high = view.MeterToScreen(upper.Bound.max);
            Assert.InRange(click.x, low.x, high.x);
            Assert.InRange(click.y, low.y, high.y);
            Assert.Empty(m_Exceptions);
        }

        [Fact]
        public void ThePanoramaListOpensWithTheSavedDesignsGuid()
        {
            m_Design.To3D();
            PlanJobsTests.Line("click " + kEdit + "m_SaveBtn");
            // The list URL carries the guid, so both the save and the return to OverlookState are
            // awaited first.
            RunUntil(() => FileGuid != "" && State() == "OverlookState");
            PlanJobsTests.Line("click " + kEdit + "m_ShowPanoramaList");
            EngineHost.RunFrames(2);
            Assert.True(Shown<GeneralWebView>());
            Assert.Equal("http://127.0.0.1:18765/?r=Page/home_panorama_url&home_guid=" + FileGuid, Url<GeneralWebView>());
        }

        static string Panoramas
        {
            // The cache directory is obtained through `Call`; the faces are written under its
            // `PanoramaImgs` folder.
            get { return Path.Combine((string)Call("MinoLix.Tool.UserHelper", "GetCacheDirectory"), "PanoramaImgs"); }
        }

        static string Faces(bool roam)
        {
            var faces = new JsonObject();
            string[] keys = { "left", "right", "up", "down", "front", "back" };
            for (int i = 0; i < keys.Length; ++i)
                faces[keys[i]] = kResource + s_Faces[i] + ".png";
            // The roam form nests the faces under `pano1.imgs`; the plain form is the faces object
            // itself.
            JsonNode json = roam ? new JsonObject { ["pano1"] = new JsonObject { ["imgs"] = faces } } : faces;
            // The JSON text becomes the only string element of an array, e.g. `["{\"left\":…}"]`,
            // the argument form the `js` lines take.
            return new JsonArray(json.ToJsonString()).ToJsonString();
        }

        static string Message
        {
            // Empty while no message box text is set, which is what the waits poll for.
            get { return MainSceneTests.Text("MessageBoxCanvas(Clone)/m_textMessageContent"); }
        }

        [Fact]
        public void OneKeyVRDownloadsTheSixFacesWritesItsJsonAndFindsNoEm720()
        {
            m_Design.To3D();
            PlanJobsTests.Line("click " + kEdit + "m_ShowPanoramaList");
            EngineHost.RunFrames(2);
            PlanJobsTests.Line("js MH_OneKeyVR_Roam " + Faces(true));
            RunUntil(() => Message != "");
            Assert.Contains(Server.Received, r => r.Route == "VersionInfo/CheckVersionUrl" && r.Get("version_type") == "em720");
            string[] files = { "l.jpg", "r.jpg", "u.jpg", "d.jpg", "f.jpg", "b.jpg" };
            for (int i = 0; i < files.Length; ++i)
            {
                string face = Path.Combine(Panoramas, "pano1", files[i]);
                // Each local face must be byte-identical to the catalogue picture the server sent,
                // not a re-encoded copy.
                Assert.Equal(File.ReadAllBytes(Path.Combine(Server.DataDir, "catalogue", s_Faces[i] + ".png")), File.ReadAllBytes(face));
            }
            // jsonInfo.txt, its name joined to the folder with Windows' separator, has the local faces.
            JsonNode info = JsonNode.Parse(File.ReadAllText(Panoramas + "\\jsonInfo.txt"));
            // The `front` face's URL is replaced by the local `f.jpg` path.
            Assert.Equal(Path.Combine(Panoramas, "pano1", "f.jpg"), (string)info["pano1"]["imgs"]["front"]);
            // Em720 is not in this desk's registry.
            Assert.Equal("您还没有安装EmHome VR 插件，请点击确定下载安装", Message);
            Assert.Empty(m_Exceptions);
        }

        [Fact]
        public void ASecondOneKeyVRWhileTheFirstLoadsIsAskedToWait()
        {
            m_Design.To3D();
            PlanJobsTests.Line("click " + kEdit + "m_ShowPanoramaList");
            EngineHost.RunFrames(2);
            PlanJobsTests.Line("js MH_OneKeyVR " + Faces(false));
            // Sent straight after the first call, while it is still loading, which is what prompts
            // the wait message.
            PlanJobsTests.Line("js MH_OneKeyVR " + Faces(false));
            RunUntil(() => Message != "");
            Assert.Equal("正在启动VR程序，请稍等！", Message);
            PlanJobsTests.Line("click MessageBoxCanvas(Clone)/YesBtn");
            RunUntil(() => Message.Contains("EmHome"));
            Assert.Equal("您还没有安装 EmHome VR 插件，请点击确定下载安装", Message);
            // The plain form writes the faces straight into the panorama folder, with no `pano1`
            // subfolder.
            Assert.True(File.Exists(Path.Combine(Panoramas, "b.jpg")));
            // The second request never reached the version check, so only one query was made.
            Assert.Equal(1, Server.Received.Count(r => r.Get("version_type") == "em720"));
        }
    }
}
