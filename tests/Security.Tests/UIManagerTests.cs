using System.Linq;
using MinoLix.Core;
using MinoLix.Core.IO;
using MinoLix.UI;
using UnityEngine;
using Xunit;

namespace Security.Tests
{
    public class UIManagerTests
    {
        class Host : MonoBehaviour { }

        // Loads Config/UISkin.xml the way the test scene does: a coroutine reading it a chunk a frame.
        static UIRoot LoadSkin()
        {
            EngineHost.Reset();
            EngineHost.SetScreenSize(800, 600);
            var host = new GameObject("host").AddComponent<Host>();
            host.StartCoroutine(TSingleton<UIManager>.Instance().InitConfigurationAsync(PathHelper.GetStreamAssetPath("Config/UISkin.xml")));
            EngineHost.RunFrames(3);
            return TSingleton<UIManager>.Instance().uiRoot;
        }

        [Fact]
        public void BuildsTheViewsTheSkinNames()
        {
            UIRoot root = LoadSkin();
            Assert.NotNull(root);
            Assert.Equal(new[] { 1, 2, 3, 4 }, root.allViewsConfig.Keys.OrderBy(k => k));
            foreach (ViewConfig config in root.allViewsConfig.Values)
            {
                BaseView view = root[config.ViewId];
                Assert.Equal(config.ViewId, view.viewId);
                Assert.Equal(config.ViewUrl, view.prefabUrl);
                Assert.False(view.isVisible);
            }
            // A second ask gives the view already made, not a new one.
            Assert.Same(root[1], root[1]);
            Assert.Null(root[99]);
        }

        [Fact]
        public void ShowsAViewInItsLayerAndHidesIt()
        {
            UIRoot root = LoadSkin();
            BaseView top = root[1];
            BaseView bottom = root[2];
            top.Show(ViewType.Main);
            Assert.True(top.isVisible);
            Assert.Same(root.transform.GetChild(0), top.transform.parent);
            // Aligned to the top (the first call leaves fullscreen, so the size takes): centred across
            // the screen, its top edge on the screen's.
            top.alignment = AlignmentType.Top;
            top.size = new Vector2(200, 40);
            top.alignment = AlignmentType.Top;
            Assert.Equal(new Vector3(300, 560), top.position);

            // The main layer holds one view: showing another hides the first.
            bottom.Show(ViewType.Main);
            Assert.False(top.isVisible);
            Assert.True(bottom.isVisible);
            bottom.Hide();
            Assert.False(bottom.gameObject.activeSelf);

            // A dialog raises the mask under it while it is open.
            root[3].Show(ViewType.DialogView);
            Transform mask = root[3].transform.parent.Find("mask");
            Assert.True(mask.gameObject.activeSelf);
            root[3].Hide();
            Assert.False(mask.gameObject.activeSelf);
        }

        [Fact]
        public void LeavingFullscreenRestoresTheWindowedSize()
        {
            UIRoot root = LoadSkin();
            BaseView view = root[4];
            view.fullscreen = false;
            Vector2 restored = view.size;
            view.fullscreen = true;
            view.fullscreen = true;
            view.fullscreen = false;
            Assert.Equal(restored, view.size);
            Assert.NotEqual(Vector2.zero, view.size);
        }
    }
}
