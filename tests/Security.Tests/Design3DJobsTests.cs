using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MinoLix.CameraMgr;
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using static Security.Tests.MainSceneTests;

namespace Security.Tests
{
    /// <summary>
    /// The 3D design's jobs (look around, furniture from the catalogue, materials, editing, groups)
    /// in the overlook state that a new house's 4 m by 3 m room switches to.
    /// </summary>
    public sealed class Design3DJobsTests : IDisposable
    {
        readonly PlanJobsTests m_Plan = new PlanJobsTests();
        readonly List<string> m_Exceptions = new List<string>();
        readonly ITestOutputHelper m_Out;

        public Design3DJobsTests(ITestOutputHelper output)
        {
            m_Out = output;
            Application.logMessageReceived += OnLog;
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            m_Plan.Dispose();
        }

        void OnLog(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Exception)
                m_Exceptions.Add(condition + stackTrace);
        }

        void To3D()
        {
            m_Plan.NewHouse();
            StoreyAnd3DJobsTests.FillInfo();
            StoreyAnd3DJobsTests.Room(new Vector2(0, 0), new Vector2(4, 3));
            StoreyAnd3DJobsTests.Switch("Draw2DCanvas(Clone)/m_FinishBtn", "OverlookState");
        }

        static void Line(string line)
        {
            PlanJobsTests.Line(line);
        }

        static string At(Vector3 world)
        {
            Vector3 p = TSingleton<CameraManager>.Instance().GetCamera().WorldToScreenPoint(world);
            return p.x.ToString("F0", CultureInfo.InvariantCulture) + " " + p.y.ToString("F0", CultureInfo.InvariantCulture);
        }

        // The mouse to the screen point of a world point, pressed and let go there.
        static void ClickAt(Vector3 world, int button = 0)
        {
            string at = "mouse " + At(world);
            Line(at);
            EngineHost.RunFrames(2);
            Line(at + " down" + (button == 0 ? "" : " " + button));
            EngineHost.RunFrames(2);
            Line(at + " up" + (button == 0 ? "" : " " + button));
            EngineHost.RunFrames(2);
        }

        // The page's first click downloads the piece, the second starts its drag; the mouse lets
        // it go over the point.
        Furniture Place(string guid, Vector3 world)
        {
            int before = TSingleton<House>.Instance().GetAllFurnitures().Count;
            string click = "js MH_ClickResItem [\"" + guid + "\",\"" + Server.Program.DefaultPrefix + "resource/" + guid + ".png\"]";
            Line(click);
            RunUntil(() => m_Plan.m_Scene.m_Server.Received.Any(r => r.UrlPath == "/resource/" + guid + ".assetbundle"));
            EngineHost.RunFrames(5);
            Line(click);
            EngineHost.RunFrames(5);
            ClickAt(world);
            RunUntil(() => TSingleton<House>.Instance().GetAllFurnitures().Count > before);
            return TSingleton<House>.Instance().GetAllFurnitures().Last();
        }

        static MinoLix.DatabaseTableObj.Resource ResourceOf(Spawn3D piece)
        {
            return (MinoLix.DatabaseTableObj.Resource)piece.GetSpawnInfo().GetUserData();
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
            Assert.Equal(1, MinoLix.HSAction.ActionManager.Get(MinoLix.ActionType.AMT_3D).UndoCount);
            Assert.Empty(m_Exceptions);
        }
    }
}
