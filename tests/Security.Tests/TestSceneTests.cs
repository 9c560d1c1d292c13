using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using alteNex.selroRex;
using MinoLix.Core;
using MinoLix.Core.Config;
using MinoLix.Core.IO;
using MinoLix.Test;
using MinoLix.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Security.Tests
{
    public class TestSceneTests
    {
        // The start's `--scene test`, run until the skin has loaded.
        static UIRoot Scene()
        {
            EngineHost.Reset();
            EngineHost.SetScreenSize(1280, 720);
            Assert.Null(Player.Program.MakeScene("test"));
            EngineHost.RunFrames(5);
            return TSingleton<UIManager>.Instance().uiRoot;
        }

        static void Set(object target, string field, object value)
        {
            target.GetType().BaseType.BaseType.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        // A button sending the view's message id, as the view's prefab art would hold it (the skin's
        // prefabs are blank): the proxy's serialized id and view, its events bound as the view's wake does.
        static void Widget(BaseView view, int id)
        {
            var button = new GameObject("Button" + id, typeof(Button));
            button.transform.SetParent(view.transform, false);
            var proxy = button.AddComponent<ButtonProxy>();
            Set(proxy, "m_WidgetId", id);
            Set(proxy, "m_ParentView", view);
            proxy.ResetEvents();
        }

        // A click on the view's button; the queued UI event runs on the UI's tick, which nothing in
        // the scene calls (SystemManager ticks UIController), so the test does.
        static void Click(BaseView view, int id)
        {
            EngineHost.Click(view.transform.Find("Button" + id).gameObject);
            TSingleton<UIManager>.Instance().Tick(EngineHost.FrameTime);
        }

        [Fact]
        public void ComesUpWithTheSkinsViewsAndTheTopMenuShown()
        {
            UIRoot root = Scene();
            Assert.Equal(new[] { 1, 2, 3, 4 }, root.allViewsConfig.Keys.OrderBy(k => k));
            BaseView top = root[(int)ViewIndex.TopMenu];
            Assert.True(top.isVisible);
            Assert.Equal(AlignmentType.Top, top.alignment);
            // Centred across the screen, its top edge on the screen's.
            Assert.Equal(640f, top.position.x + top.size.x / 2);
            Assert.Equal(720f, top.position.y + top.size.y);
            // The bottom menu is made and aligned (to the top, as the loop says) but not shown.
            BaseView bottom = root[(int)ViewIndex.BottomMenu];
            Assert.False(bottom.isVisible);
            Assert.Equal(AlignmentType.Top, bottom.alignment);
            Assert.Equal(top.position, bottom.position);
            Assert.IsType<TestView>(root[4]);
        }

        [Fact]
        public void TheCubeModelsMeshRootTurnsFiveDegreesAFrame()
        {
            Scene();
            var model = GameObject.Find("TestModel").GetComponent<EditorModel>();
            GameObject meshRoot = model.GetMeshRoot();
            Assert.NotNull(meshRoot.GetComponent<RotationAroundY>());
            Assert.Equal(24, meshRoot.GetComponentInChildren<MeshFilter>().sharedMesh.vertexCount);
            float before = meshRoot.transform.eulerAngles.y;
            EngineHost.RunFrame();
            Assert.Equal(5f, (meshRoot.transform.eulerAngles.y - before + 360) % 360, 3);
        }

        [Fact]
        public void TestViewMovesByTheDragAndCollectsRightClicks()
        {
            UIRoot root = Scene();
            // Nothing in the scene shows the view or hands input to UIManager (SystemManager's UI
            // layer is UIController), so the test does both, as an input layer would.
            UIManager ui = TSingleton<UIManager>.Instance();
            BaseView view = root[4];
            view.Show(ViewType.Default);
            view.fullscreen = false;
            Vector3 start = view.position;
            Assert.True(ui.OnLButtonDown(start + new Vector3(10, 10)));
            Assert.True(ui.OnMouseMove(start + new Vector3(13, 8), 0));
            Assert.True(ui.OnLButtonUp(start + new Vector3(13, 8)));
            Assert.False(ui.OnMouseMove(start + new Vector3(50, 50), 0));
            Assert.Equal(start + new Vector3(3, -2), view.position);

            Vector3 at = view.position;
            var clicks = new[] { at + new Vector3(10, 10), at + new Vector3(60, 10), at + new Vector3(60, 60), at + new Vector3(12, 8) };
            foreach (Vector3 p in clicks)
            {
                Assert.True(ui.OnRButtonDown(p));
                Assert.True(ui.OnRButtonUp(p));
            }
            // Outside the view a right click is not taken.
            Assert.False(ui.OnRButtonDown(at + new Vector3(0, 200)));
            // The fourth click lands within 5 of the first point: it closes the outline, adding nothing.
            var points = (List<Vector3>)typeof(TestView).GetProperty("points", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
            Assert.Equal(clicks.Take(3), points);
        }

        [Fact]
        public void HandlersRunWhenTheirViewSendsTheirMessage()
        {
            UIRoot root = Scene();
            BaseView view = root[4];
            BaseView dialog = root[3];
            Widget(view, 1);
            Widget(view, 2);
            Widget(dialog, 1);
            Widget(dialog, 4);
            view.Show(ViewType.Default);
            Click(view, 1);
            Assert.False(view.fullscreen);
            Click(view, 2);
            Assert.True(dialog.isVisible);
            Assert.Equal(ViewType.DialogView, dialog.viewType);
            Click(dialog, 4);
            Assert.Equal(AlignmentType.Center, view.alignment);
            Assert.Equal(AlignmentType.Center, dialog.alignment);
            Click(dialog, 1);
            Assert.False(dialog.isVisible);
        }

        [Fact]
        public void ConfigRoundTripWritesAndReadsBackItsFiles()
        {
            string saved = PathHelper.s_WritablePath;
            PathHelper.s_WritablePath = Path.Combine(Path.GetTempPath(), "testcfg-" + Guid.NewGuid().ToString("N")) + "/";
            try
            {
                MethodInfo testConfig = Type.GetType("Test, Assembly-CSharp").GetMethod("TestConfig", BindingFlags.Static | BindingFlags.NonPublic);
                testConfig.Invoke(null, null);
                // The first run writes the INI and XML; the second reads them back and copies the INI.
                testConfig.Invoke(null, null);
                var factory = TSingleton<ConfigFactory>.Instance();
                Assert.Equal("MainGameLoop", factory.Create<INIConfig>(PathHelper.GetWritablePath("Test/cpy.ini"))["MyContent"]["GameLoopClass"]);
                IConfig xml = factory.Create<XMLConfig>(PathHelper.GetWritablePath("Test/test.xml"));
                Assert.Equal("value1", xml["MyContent0"]["key1"]);
                Assert.Equal("value2", xml["MyContent1"]["key2"]);
                // cpy.xml holds the INI's content in the XML form.
                IConfig copy = factory.Create<XMLConfig>(PathHelper.GetWritablePath("Test/cpy.xml"));
                Assert.Equal("MainGameLoop", copy["MyContent"]["GameLoopClass"]);
                Assert.Null(copy["MyContent0"]);
            }
            finally
            {
                TSingleton<ConfigFactory>.Instance().RemoveAll();
                Directory.Delete(PathHelper.s_WritablePath, true);
                PathHelper.s_WritablePath = saved;
            }
        }
    }
}
