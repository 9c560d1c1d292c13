using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MinoLix;
using MinoLix.CameraMgr;
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.Main;
using MinoLix.RenderView;
using MinoLix.UIMgr;
using UnityEngine;
using Xunit;
using static Security.Tests.MainSceneTests;

namespace Security.Tests
{
    /// <summary>
    /// Lights and rendering (jobs 44–49) in the 3D state of a new house with one 4 m by 3 m room,
    /// reached as StoreyAnd3DJobsTests does, against the server stand-in's render farm.
    /// </summary>
    public sealed class LightsAndRenderingTests : IDisposable
    {
        const string kSide = "SidePanel3DCanvas(Clone)/m_LeftBgPanel/SidePanelItem(Clone)/m_ContentPanel/";
        const string kLights = "LightsEditCanvas(Clone)/";
        const string kMenu = "RightMenuCanvas(Clone)/m_BaseMenu/RightMenuItem(Clone)";
        readonly PlanJobsTests m_Plan = new PlanJobsTests();
        readonly LoggedExceptions m_Exceptions = new LoggedExceptions();

        public void Dispose()
        {
            m_Exceptions.Dispose();
            m_Plan.Dispose();
        }

        Server.ServerHost Farm
        {
            get { return m_Plan.m_Scene.m_Server; }
        }

        static Floor CurrentFloor
        {
            get { return TSingleton<House>.Instance().GetCurrentFloor(); }
        }

        static void Line(string line)
        {
            PlanJobsTests.Line(line);
        }

        // Edit3DView's H-ray or V-ray button on a new house built in 3D: rendering is entered once
        // the save that the new lights call for is done.
        void EnterRendering(string button = "m_HRayRender")
        {
            m_Plan.NewHouse();
            StoreyAnd3DJobsTests.FillInfo();
            StoreyAnd3DJobsTests.Room(new Vector2(0, 0), new Vector2(4, 3));
            StoreyAnd3DJobsTests.Switch("Draw2DCanvas(Clone)/m_FinishBtn", "OverlookState");
            StoreyAnd3DJobsTests.Switch("Edit3DCanvas(Clone)/" + button, "Render_RoamState");
        }

        void EnterLightsEditing()
        {
            EnterRendering();
            StoreyAnd3DJobsTests.Switch("RenderIn3DCanvas(Clone)/m_ligthViewBtn", "LightsEditTopViewState");
        }

        static bool Shown(string view)
        {
            Type type = typeof(House).Assembly.GetTypes().Single(t => t.Name == view && typeof(ViewPresenter).IsAssignableFrom(t));
            ViewPresenter shown = TSingleton<UIController>.Instance().GetView(type);
            return shown != null && shown.IsVisible();
        }

        // The mouse at the screen point of a world position in the current camera, its button
        // (0 left, 1 right) pressed and released there.
        static void ClickAt(Vector3 world, int button = 0)
        {
            Vector3 p = TSingleton<CameraManager>.Instance().GetCamera().WorldToScreenPoint(world);
            string at = "mouse " + p.x.ToString(CultureInfo.InvariantCulture) + " " + p.y.ToString(CultureInfo.InvariantCulture);
            Line(at);
            EngineHost.RunFrames(2);
            Line(at + " down " + button);
            EngineHost.RunFrame();
            Line(at + " up " + button);
            EngineHost.RunFrames(3);
        }

        // A page's picture list shown full screen from its second picture, paged on, then the
        // first picture downloaded into the user's ScreenShots and copied where the file dialog says.
        [Fact]
        public void ARenderedPictureIsShownFullScreenAndDownloaded()
        {
            EnterRendering();
            string sofa = Farm.Prefix + "resource/sofa01.png", lamp = Farm.Prefix + "resource/lamp01.png";
            Line("js MH_OnClickShowNormalPic [\"" + Farm.Prefix + "?r=Page/render_url\",\"效果图\",1000,700,\"1\"]");
            EngineHost.RunFrames(3);
            Line("js MH_InitNormalRenderPicUrlList [\"[[\\\"p1\\\",\\\"" + sofa + "\\\"],[\\\"p2\\\",\\\"" + lamp + "\\\"]]\"]");
            Line("js MH_ShowFullSceenNormalRenderPic [\"p2\"]");
            RunUntil(() => Text("FullScreenImgCheckCanvas(Clone)/m_PageText") == "2 / 2");
            Assert.True(Shown<FullScreenImgCheckView>());
            Line("click FullScreenImgCheckCanvas(Clone)/m_MoveNextBtn");
            RunUntil(() => Text("FullScreenImgCheckCanvas(Clone)/m_PageText") == "1 / 2");
            Line("key Escape");
            EngineHost.RunFrames(2);
            Assert.False(Shown<FullScreenImgCheckView>());

            string saved = Path.Combine(Path.GetTempPath(), "render-" + Guid.NewGuid().ToString("N") + ".jpg");
            try
            {
                Line("file " + saved);
                Line("js MH_DownloadNormalRenderPic [\"p3\",\"" + sofa + "\"]");
                RunUntil(() => File.Exists(saved));
                byte[] picture = File.ReadAllBytes(Path.Combine(EngineHost.DataRoot, "server", "catalogue", "sofa01.png"));
                Assert.Equal(picture, File.ReadAllBytes(saved));
                // Three pictures fetched into the cache: the two shown and the one downloaded.
                Assert.Equal(3, Directory.GetFiles(Path.Combine(EngineHost.DataRoot, "UserData", "1001", "ScreenShots")).Length);
            }
            finally
            {
                File.Delete(saved);
            }
            Assert.Empty(m_Exceptions);
        }

        [Fact]
        public void EnteringRenderingLightsEachFloorSavesAndItsExitGoesBack()
        {
            EnterRendering();
            Assert.True(Shown<RenderIn3DView>());
            foreach (Floor floor in TSingleton<House>.Instance().GetFloors())
            {
                Assert.Equal(LightAppliedType.AppliedRenderServer, floor.CurrentLightAppliedType);
                // The automatic layout: an area light over the room, the morning scheme.
                EmLight light = Assert.Single(floor.CurrentHSLightGroupMgr.GetCurrenterLightLogicGroup(floor.CurrentLightAppliedType).HSLights);
                Assert.Equal(LightType.Area, light.LightType);
                Assert.Equal(LightsAutoLayout.LightsLayoutType.EarlyMorning, floor.CurrentHSLightGroupMgr.CurrentLightOperationType);
            }
            // The new lights made the design dirty: it went up to the server before rendering.
            Assert.Contains(Farm.Received, r => r.Route == "MyBluePrint/Upload3DHouse");
            Assert.False(TSingleton<House>.Instance().IsDirty());

            // The roaming camera is the render's: its exit goes back to the roaming state.
            StoreyAnd3DJobsTests.Switch("RenderIn3DCanvas(Clone)/m_exitBtn", "RoamState");
            Assert.False(Shown<RenderIn3DView>());
            Assert.Empty(m_Exceptions);
        }

        // A viewpoint of the roaming camera saved, listed and loaded back; leaving rendering saves
        // the house with it.
        [Fact]
        public void AViewpointIsSavedIntoTheHouseAndLoadedBack()
        {
            EnterRendering();
            const string kCamera = kSide + "CameraRenderSettingPanel(Clone)/";
            // The wide preset: 88 degrees across, the camera's own (vertical) angle saved.
            Line("click " + kCamera + "m_WideViewBtn");
            Assert.Equal(88f, TSingleton<CameraManager>.Instance().RoamCameraFov, 3);
            Line("click " + kCamera + "m_saveCamrAngleBtn");
            CameraVisualStruct saved = Assert.Single(TSingleton<House>.Instance().CameraVisualDatas);
            Assert.Equal(TSingleton<CameraManager>.Instance().GetCamera().fieldOfView, saved.Fov, 3);
            Assert.Equal(ECameraType.Roam, saved.CameraType);

            Line("click " + kCamera + "m_EyesViewBtn");
            Assert.Equal(60f, TSingleton<CameraManager>.Instance().RoamCameraFov, 3);
            Line("click " + kCamera + "m_loadCamrAngleBtn");
            EngineHost.RunFrames(2);
            Assert.Equal("视角 1", Text("CameraAngleCanvas(Clone)/m_itemsPanel/m_itemPanel(Clone)/Text"));
            Line("click CameraAngleCanvas(Clone)/m_itemsPanel/m_itemPanel(Clone)/LoadBtn");
            EngineHost.RunFrames(2);
            Assert.Equal(88f, TSingleton<CameraManager>.Instance().RoamCameraFov, 2);
            Assert.Equal(saved.Fov, TSingleton<CameraManager>.Instance().GetCamera().fieldOfView, 2);

            int saves = Farm.Received.Count(r => r.Route == "MyBluePrint/Modify3DHouse");
            StoreyAnd3DJobsTests.Switch("RenderIn3DCanvas(Clone)/m_exitBtn", "RoamState");
            Assert.Equal(saves + 1, Farm.Received.Count(r => r.Route == "MyBluePrint/Modify3DHouse"));
            Assert.Single(TSingleton<House>.Instance().CameraVisualDatas);
            Assert.Empty(m_Exceptions);
        }

        // The render button, the price page's render: the job (the house's guid, its scene file,
        // the picture size of the chosen level) reaches the farm; the queue page is told the house.
        [Fact]
        public void ARenderJobReachesTheFarmWithTheHousesScene()
        {
            EnterRendering();
            string house = TSingleton<House>.Instance().GetHouseFileGuid();
            var queuePage = EngineHost.Find("SidePanel3DCanvas(Clone)/m_RightBgPanel/SidePanelItem(Clone)/m_ContentPanel/RenderTaskPanel(Clone)/m_RenderTaskWebPanel").GetComponentInChildren<ZenFulcrum.EmbeddedBrowser.Browser>();
            Assert.Contains("editorClient_setHouseId(\"" + house + "\")", queuePage.PageCalls);
            Line("toggle " + kSide + "RenderSettingPanel(Clone)/m_resolutionTgls/Level2 on");
            Line("click RenderIn3DCanvas(Clone)/m_RenderBtn");
            EngineHost.RunFrames(3);
            Assert.True(Shown("RenderPriceWebView"));
            Line("js MH_ClickRender []");
            RunUntil(() => Farm.Received.Any(r => r.Route == "Render/NormalPostUrl"));
            EngineHost.RunFrames(5);

            Server.Request job = Farm.Received.Single(r => r.Route == "Render/NormalPostUrl");
            Assert.Equal(house, job.Get("home_guid"));
            Assert.Equal("2", job.Get("level"));
            Assert.StartsWith("{\"width\":1280,\"height\":720,", job.Get("ext"));
            Assert.StartsWith("scene", System.Text.Encoding.UTF8.GetString(job.Files.Single(f => f.Field == "file").Data));
            Assert.False(Shown("RenderPriceWebView"));

            Assert.Empty(m_Exceptions);
        }

        // An area light added in the top view, its intensity typed into its panel, the add undone.
        [Fact]
        public void ALightIsAddedChangedByItsPanelAndUndone()
        {
            EnterLightsEditing();
            int before = CurrentFloor.GetAllLights().Count;
            Line("click " + kLights + "m_VrayAreaLight");
            EngineHost.RunFrames(3);
            EmLight added = CurrentFloor.GetAllLights().Last();
            Assert.Equal(before + 1, CurrentFloor.GetAllLights().Count);
            Assert.True(Shown("AreaLightPanelView"));

            Line("type " + kSide + "AreaLightPanel(Clone)/m_AreaIntensityInputField 5");
            EngineHost.RunFrames(2);
            Assert.Equal(5f, added.GetIntensity(), 3);

            Line("click " + kLights + "m_UnDoBtn");
            EngineHost.RunFrames(2);
            Assert.Equal(before, CurrentFloor.GetAllLights().Count);
            Assert.True(added.IsDeleted());
            Assert.Empty(m_Exceptions);
        }

        // A new area light's panel shows its height above the floor on the height slider.
        [Fact]
        public void AnAreaLightsPanelShowsItsHeight()
        {
            EnterLightsEditing();
            Line("click " + kLights + "m_VrayAreaLight");
            EngineHost.RunFrames(3);
            EmLight added = CurrentFloor.GetAllLights().Last();
            float height = added.GetPosition().y - CurrentFloor.GetStartHeight();
            Assert.True(height > 1f);
            Assert.Equal(height, EngineHost.Find(kSide + "AreaLightPanel(Clone)/m_AreaHeightSlider").GetComponent<UnityEngine.UI.Slider>().value, 3);
        }

        [Fact]
        public void AnIntensityOutOfItsRangeIsPutBack()
        {
            EnterLightsEditing();
            Line("click " + kLights + "m_VrayAreaLight");
            EngineHost.RunFrames(3);
            EmLight added = CurrentFloor.GetAllLights().Last();
            float intensity = added.GetIntensity();
            Line("type " + kSide + "AreaLightPanel(Clone)/m_AreaIntensityInputField 100000");
            EngineHost.RunFrames(2);
            Assert.Equal(intensity, added.GetIntensity(), 3);
            Assert.Equal(intensity.ToString("f2"), EngineHost.Find(kSide + "AreaLightPanel(Clone)/m_AreaIntensityInputField").GetComponent<UnityEngine.UI.InputField>().text);
        }

        // The top view's lights framed by a drag, grouped and uploaded by the right menu and the
        // page's commit; the group the page's list hands back dragged from the list and dropped.
        [Fact]
        public void ALightGroupIsUploadedAndPlaced()
        {
            EnterLightsEditing();
            Line("click " + kLights + "m_VraySpotLight");
            EngineHost.RunFrames(3);
            Line("mouse 100 100");
            EngineHost.RunFrames(2);
            Line("mouse 100 100 down");
            EngineHost.RunFrames(2);
            Line("mouse 1200 650");
            EngineHost.RunFrames(2);
            Line("mouse 1200 650 up");
            EngineHost.RunFrames(3);
            ClickAt(new Vector3(2, 0, 1.5f), 1);
            Assert.Equal("打组并上传", Text(kMenu + "[17]/Text"));
            Line("click " + kMenu + "[17]");
            EngineHost.RunFrames(3);
            Assert.True(Shown("EmLightObjGroupUploadWebView"));
            Line("js MH_Commit [\"{\\\"name\\\":\\\"客厅灯组\\\",\\\"space\\\":\\\"1\\\",\\\"shape\\\":\\\"1\\\",\\\"envir\\\":\\\"1\\\",\\\"light\\\":\\\"1\\\"}\"]");
            RunUntil(() => Farm.Received.Any(r => r.Route == "HSLightGroup/AddLightsGroupUrl"));
            Server.Request upload = Farm.Received.Single(r => r.Route == "HSLightGroup/AddLightsGroupUrl");
            Assert.Equal("客厅灯组", upload.Get("name"));
            Assert.Contains(upload.Files, f => f.Field == "img" && f.Data.Length > 0);
            ObjectGroup packed = Assert.Single(CurrentFloor.GetAllLightsObjGroups());
            Assert.Equal(2, packed.Children.Count);

            Line("click " + kLights + "m_ShowLightGroupList");
            EngineHost.RunFrames(3);
            Assert.True(Shown("EmLightGroupListWebView"));
            string item = LitJson.JsonMapper.ToJson(new[] { "g1", Farm.Prefix + "resource/lamp01.png", upload.Get("ext") });
            Line("js MH_LightGroupItem " + item);
            ClickAt(new Vector3(1, 0, 1));
            ObjectGroup placed = CurrentFloor.GetAllLightsObjGroups().Single(g => g != packed);
            Assert.Equal(2, placed.Children.Count);
            // Its lights where the mouse dropped it.
            foreach (Spawn3D light in placed.Children)
            {
                Assert.Equal(1f, light.GetPosition().x, 2);
                Assert.Equal(1f, light.GetPosition().z, 2);
            }
            Assert.Empty(m_Exceptions);
        }
    }
}
