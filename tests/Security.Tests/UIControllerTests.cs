/*
 * Tests the UI controller's view stack. Prefabs are bound to presenter types, views are shown and
 * hidden, and sorting orders follow show order. A popup raises the mask just below itself and,
 * until it closes, consumes clicks and refuses normal shows. The tests run a frame after each show
 * before checking visibility or order. FreshUI is shared with other test files and gives each test
 * a new scene and a new controller.
 */
using System;
using System.Reflection;
using MinoLix.Core;
using MinoLix.Mask;
using MinoLix.UIMgr;
using UnityEngine;
using Xunit;

namespace Security.Tests
{
    public class UIControllerTests
    {
        public class ViewA : ViewPresenter { }
        public class ViewB : ViewPresenter { }
        public class PopupView : ViewPresenter { }
        public class OtherPopupView : ViewPresenter { }
        /// <summary>
        /// Records OnActivate and OnDeactive, so a test can see whether the view is active under a
        /// popup.
        /// </summary>
        public class TrackedView : ViewPresenter
        {
            public bool active;
            protected override void OnActivate() { active = true; }
            protected override void OnDeactive() { active = false; }
        }

        // A new scene and a new UIController singleton (it outlives scenes, as in the program).
        internal static UIController FreshUI()
        {
            EngineHost.Reset();
            // Clears the singleton's static instance through reflection, so Instance builds a new
            // controller instead of returning the one from an earlier test.
            typeof(TSingleton<UIController>).GetField("s_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            UIController ui = TSingleton<UIController>.Instance();
            ui.InitMainUI();
            return ui;
        }

        static int Order<T>(UIController ui) where T : ViewPresenter
        {
            return ui.GetView<T>().GetComponent<Canvas>().sortingOrder;
        }

        [Fact]
        public void BindsShowsAndHidesViewsInStackingOrder()
        {
            UIController ui = FreshUI();
            Assert.True(ui.Bind<ViewA>("ViewA"));
            // Binding the same type again returns false.
            Assert.False(ui.Bind<ViewA>("ViewA"));
            Assert.True(ui.Bind<ViewB>("ViewB"));
            Assert.True(ui.Bind<MaskView>("MaskView"));
            Assert.True(ui.Bind<PopupView>("PopupView"));
            // Bound views are instantiated clones and stay inactive until shown.
            Assert.Equal("ViewA(Clone)", ui.GetView<ViewA>().name);
            Assert.False(ui.GetView<ViewA>().gameObject.activeSelf);

            // The base presenter type was never bound, so showing it returns false.
            Assert.False(ui.ShowView(typeof(ViewPresenter), true));
            // Replace throws here, while no view has been shown yet.
            Assert.Throws<Exception>(() => ui.ShowView(typeof(ViewA), true, ShowManner.Replace));
            Assert.True(ui.ShowView(typeof(ViewA), true));
            EngineHost.RunFrame();
            // Showing a view that is already visible returns false.
            Assert.False(ui.ShowView(typeof(ViewA), true));
            Assert.True(ui.ShowView(typeof(ViewB), true));
            EngineHost.RunFrame();
            Assert.True(ui.IsViewVisible<ViewA>() && ui.IsViewVisible<ViewB>());
            // Views get consecutive sorting orders in the order they were shown: 3, then 4.
            Assert.Equal(3, Order<ViewA>(ui));
            Assert.Equal(4, Order<ViewB>(ui));

            // A popup brings the mask just under it and keeps input and normal windows off the views below.
            Assert.True(ui.ShowView(typeof(PopupView), true, ShowManner.Popup));
            EngineHost.RunFrame();
            Assert.Equal(5, Order<MaskView>(ui));
            Assert.Equal(6, Order<PopupView>(ui));
            // While the popup is up, the click is consumed.
            Assert.True(ui.OnLButtonDown(Vector3.zero));
            Assert.True(ui.ShowView(typeof(ViewA), false));
            Assert.False(ui.GetView<ViewA>().gameObject.activeSelf);
            // Hiding a normal view under the popup still works, but showing one throws.
            Assert.Throws<Exception>(() => ui.ShowView(typeof(ViewA), true));

            Assert.True(ui.ShowView(typeof(PopupView), false));
            EngineHost.RunFrame();
            // Closing the popup hides the mask too; ViewA stays hidden, and ViewB stays visible.
            Assert.False(ui.IsViewVisible<PopupView>() || ui.IsViewVisible<MaskView>() || ui.IsViewVisible<ViewA>());
            Assert.True(ui.IsViewVisible<ViewB>());
            Assert.False(ui.OnLButtonDown(Vector3.zero));
        }

        [Fact]
        public void APopupOverAPopupKeepsTheViewsBelowInactive()
        {
            UIController ui = FreshUI();
            Assert.True(ui.Bind<TrackedView>("TrackedView") && ui.Bind<MaskView>("MaskView"));
            Assert.True(ui.Bind<PopupView>("PopupView") && ui.Bind<OtherPopupView>("OtherPopupView"));
            Assert.True(ui.ShowView(typeof(TrackedView), true));
            EngineHost.RunFrame();
            Assert.True(ui.ShowView(typeof(PopupView), true, ShowManner.Popup));
            EngineHost.RunFrame();
            Assert.False(ui.GetView<TrackedView>().active);
            Assert.True(ui.ShowView(typeof(OtherPopupView), true, ShowManner.Popup));
            EngineHost.RunFrame();
            // A second popup over the first still keeps the view below inactive.
            Assert.False(ui.GetView<TrackedView>().active);
        }

        [Fact]
        public void ClickThroughEventSystemReachesListener()
        {
            EngineHost.Reset();
            GameObject go = new GameObject("Button");
            int clicks = 0;
            int after = 0;
            // The handler adds 1 only when it gets the clicked object, so a total of 1 proves it
            // got the right object and ran once.
            UIEventListener.Get(go).onClick = g => clicks += g == go ? 1 : 100;
            // Copies the count after onClick, so an "after" of 1 shows this event runs after
            // onClick.
            UIEventListener.Get(go).m_CallBackClickEvent += () => after = clicks;
            EngineHost.Click(go);
            Assert.Equal(1, clicks);
            Assert.Equal(1, after);
        }
    }
}
