using System;
using System.Collections.Generic;
using System.Linq;
using MinoLix.Core;
using MinoLix.Edit3D;
using MinoLix.Game.HouseManager;
using MinoLix.MessageBox;
using MinoLix.PelvaRo;
using MinoLix.SidePanel;
using MinoLix.UIMgr;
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
        const string kInfo = "HouseInfoCanvas(Clone)/";
        readonly PlanJobsTests m_Plan = new PlanJobsTests();
        readonly List<string> m_Exceptions = new List<string>();

        public StoreyAnd3DJobsTests()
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
                m_Exceptions.Add(condition);
        }

        static Floor CurrentFloor
        {
            get { return TSingleton<House>.Instance().GetCurrentFloor(); }
        }

        // A rectangle room as the rectangle tool's second click adds it: one 2D undo step.
        internal static void Room(Vector2 a, Vector2 b)
        {
            FloorBaseStructureChangeAction.Begin(CurrentFloor);
            bool added = CurrentFloor.OpLayer.AddRectangle(a, b);
            FloorBaseStructureChangeAction.End(!added);
            Assert.True(added);
        }

        // The house information that a new house asks for: the first place of each address list
        // (once the server's lists are in), a community, and its OK.
        internal static void FillInfo()
        {
            RunUntil(() => EngineHost.Find(kInfo + "m_AreaDropdown/m_inputField").GetComponent<UnityEngine.UI.InputField>().text != "");
            PlanJobsTests.Line("type " + kInfo + "m_CommunityNameInput 阳光小区");
            PlanJobsTests.Line("click " + kInfo + "m_EnterBtn");
            EngineHost.RunFrames(2);
            Assert.False(Shown<MinoLix.Draw2D.HouseInfoEditorView>());
        }

        internal static void Switch(string button, string state)
        {
            PlanJobsTests.Line("click " + button);
            RunUntil(() => State() == state);
            EngineHost.RunFrames(10);
        }

        static Bounds WallBounds()
        {
            MeshFilter[] meshes = EngineHost.Find("HouseBsp_Wall").GetComponentsInChildren<MeshFilter>();
            Assert.NotEmpty(meshes);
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
            Assert.Equal(0f, walls.center.x - 2f, 3);
            Assert.Equal(0f, walls.center.z - 1.5f, 3);
            Assert.True(walls.size.x > 4f && walls.size.z > 3f);
            Assert.Equal(CurrentFloor.GetHeight(), walls.max.y, 3);
            Assert.NotEmpty(EngineHost.Find("HouseBsp_FloorCeiling").GetComponentsInChildren<MeshFilter>());
            // The new plan went up to the server before the switch.
            Assert.Contains(m_Plan.m_Scene.m_Server.Received, r => r.Route == "HouseModel/Upload2DHouse" && r.Get("loupan_title") == "阳光小区");

            Switch("Edit3DCanvas(Clone)/m_2DDraw", "Draw2DState");
            Assert.True(Shown<MinoLix.Draw2D.Draw2DView>());
            Assert.False(Shown<Edit3DView>());
            Assert.Equal(1, CurrentFloor.GetRoomsCount());

            Switch("Draw2DCanvas(Clone)/m_FinishBtn", "OverlookState");
            Switch("Edit3DCanvas(Clone)/m_ChangeHouseBtn", "Draw2DState");
            Assert.True(CurrentFloor.IsEmpty());
            Assert.Empty(m_Exceptions);
        }

        [Fact]
        public void FinishWithoutARoomIsRefused()
        {
            m_Plan.NewHouse();
            FillInfo();
            PlanJobsTests.Line("click Draw2DCanvas(Clone)/m_FinishBtn");
            EngineHost.RunFrames(10);
            Assert.True(Shown<MessageBoxView>());
            Assert.Equal("您还没有创建任何房间.", EngineHost.Find("MessageBoxCanvas(Clone)/m_textMessageContent").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal("Draw2DState", State());
        }
    }
}
