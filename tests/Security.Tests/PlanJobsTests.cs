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
        internal readonly MainSceneTests m_Scene = new MainSceneTests();

        public void Dispose()
        {
            m_Scene.Dispose();
        }

        // A typed line that the start takes without a word back.
        internal static void Line(string line)
        {
            var output = new StringWriter();
            Assert.True(Player.Program.Apply(line, output));
            Assert.Equal("", output.ToString());
        }

        static bool Shown(string view)
        {
            Type type = typeof(House).Assembly.GetType("MinoLix.Draw2D." + view);
            ViewPresenter shown = TSingleton<UIController>.Instance().GetView(type);
            return shown != null && shown.IsVisible();
        }

        // Logged in on the desktop, then a new house from the page's MH_CreateHouseModel.
        internal void NewHouse()
        {
            m_Scene.ToLogin();
            MainSceneTests.LogIn("demo", "secret");
            MainSceneTests.RunUntil(() => MainSceneTests.State() == "DeskTopState" && MainSceneTests.Shown<MinoLix.WebPage.DesignNavWebView>());
            EngineHost.RunFrames(2);
            Line("js MH_CreateHouseModel []");
            MainSceneTests.RunUntil(() => MainSceneTests.State() == "Draw2DState" && MainSceneTests.Shown<HouseInfoEditorView>());
            EngineHost.RunFrames(2);
        }

        [Fact]
        public void ANewHouseGetsBothGuidsAndItsInfoViewsCancelGoesBackToTheDesktop()
        {
            NewHouse();
            HouseInfo info = TSingleton<House>.Instance().HouseInfos;
            Assert.True(Guid.TryParse(info.m_strInitHouseGuid, out _));
            Assert.True(Guid.TryParse(info.m_strInitPlanGuid, out _));
            Assert.NotEqual(info.m_strInitHouseGuid, info.m_strInitPlanGuid);
            Assert.Single(m_Scene.m_Server.Received, r => r.Route == "HouseModel/Home2DGuidUrl");
            Assert.Single(m_Scene.m_Server.Received, r => r.Route == "HouseModel/Home3DGuidUrl");
            Assert.True(MainSceneTests.Shown<Draw2DView>());
            Assert.True(MainSceneTests.Shown<SidePanel2DCtrlView>());
            Assert.True(Shown("Draw2DGlobalView"));

            Line("click HouseInfoCanvas(Clone)/m_CancelBtn");
            MainSceneTests.RunUntil(() => MainSceneTests.State() == "DeskTopState");
            Assert.False(MainSceneTests.Shown<Draw2DView>());
            Assert.False(MainSceneTests.Shown<HouseInfoEditorView>());
        }
    }
}
