using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MinoLix.Core;
using MinoLix.Game.HouseManager;
using MinoLix.RenderView;
using UnityEngine;
using Xunit;
using static Security.Tests.MainSceneTests;

namespace Security.Tests
{
    /// <summary>
    /// Lights and rendering (jobs 44–49) in the 3D state of a new house with one room, reached as
    /// StoreyAnd3DJobsTests does, against the server stand-in's render farm.
    /// </summary>
    public sealed class LightsAndRenderingTests : IDisposable
    {
        readonly PlanJobsTests m_Plan = new PlanJobsTests();
        readonly List<string> m_Exceptions = new List<string>();

        public LightsAndRenderingTests()
        {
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
                m_Exceptions.Add(condition + "\n" + stackTrace);
        }

        Server.ServerHost ServerStandIn
        {
            get { return m_Plan.m_Scene.m_Server; }
        }

        // A 4 m by 3 m room on a new house, the house built in 3D (OverlookState).
        void House3D()
        {
            m_Plan.NewHouse();
            StoreyAnd3DJobsTests.FillInfo();
            StoreyAnd3DJobsTests.Room(new Vector2(0, 0), new Vector2(4, 3));
            StoreyAnd3DJobsTests.Switch("Draw2DCanvas(Clone)/m_FinishBtn", "OverlookState");
        }

        // Edit3DView's H-ray button: rendering entered once the save the lights made is done.
        void EnterRendering()
        {
            House3D();
            StoreyAnd3DJobsTests.Switch("Edit3DCanvas(Clone)/m_HRayRender", "Render_RoamState");
        }

        static void Line(string line)
        {
            PlanJobsTests.Line(line);
        }

        [Fact]
        public void Explore()
        {
            EnterRendering();
            Line("click SidePanel3DCanvas(Clone)/m_LeftBgPanel/SidePanelItem(Clone)/m_ContentPanel/MiniMapPanel(Clone)/m_RenderTopViewBtn");
            RunUntil(() => State() == "Render_TopView");
            EngineHost.RunFrames(5);
            Camera cam = TSingleton<MinoLix.CameraMgr.CameraManager>.Instance().GetCamera();
            CameraFlag flag = ((List<CameraFlag>)Call("MinoLix.RenderView.RenderCameraFlagMgr", "GetCameraFlags"))[0];
            Vector3 p = cam.WorldToScreenPoint(flag.Position);
            Console.WriteLine("flag " + flag.Position + " screen " + p + " " + Screen.width + "x" + Screen.height);
            string at = "mouse " + (int)p.x + " " + (int)p.y;
            Line(at); EngineHost.RunFrames(2);
            Line(at + " down 1"); EngineHost.RunFrame();
            Line(at + " up 1"); EngineHost.RunFrames(3);
            
            var o = new StringWriter(); Player.Program.Apply("tree RightMenuCanvas(Clone)", o); Console.WriteLine(o);
            Assert.Empty(m_Exceptions);
        }
    }
}
