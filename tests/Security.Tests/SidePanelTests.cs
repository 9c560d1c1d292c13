/*
 * Drives a side-panel controller through a full cycle: two presenters are bound to view prefabs,
 * registered on the left side, shown, collapsed and expanded by clicking their item buttons, and
 * then one is hidden. The item prefab is patched through reflection so its rect and its 30-high
 * title bar are known, and the expected sizes and positions follow from them. The controller
 * starts stacking at (0,-40), and each shown item is placed directly below the one above it. So
 * every expected position is the start position minus the heights of the items above.
 */
using System.Reflection;
using MinoLix.SidePanel;
using MinoLix.UIMgr;
using UnityEngine;
using Xunit;

namespace Security.Tests
{
    public class SidePanelTests
    {
        /// <summary>
        /// Two empty presenter types, so each panel has its own type for ShowSidePanel to look up.
        /// </summary>
        public class PanelA : AbstractSidePanelViewPresenter { }
        public class PanelB : AbstractSidePanelViewPresenter { }

        /// <summary>
        /// Reads a private instance field by name; a wrong name makes GetField return null, and the
        /// call then throws NullReferenceException.
        /// </summary>
        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        // The tween stops once both axes agree to two decimals.
        static void Near(Vector2 expected, Vector2 actual)
        {
            Assert.True(Vector2.Distance(expected, actual) < 0.01f, expected + " vs " + actual);
        }

        // The art the editor would give: a side-panel view prefab whose first child is its 200x100 body.
        static void ViewPrefab(string name)
        {
            // The body is parented to the loaded prefab itself, not to an instance, so every view
            // bound from that prefab afterwards carries it; this is why the test calls it before
            // Bind.
            GameObject body = new GameObject("Body", typeof(RectTransform));
            body.transform.SetParent(Resources.Load<GameObject>("Prefab/UI/" + name).transform);
            ((RectTransform)body.transform).sizeDelta = new Vector2(200, 100);
        }

        [Fact]
        public void OpensStacksCollapsesAndClosesItems()
        {
            UIController ui = UIControllerTests.FreshUI();
            // The item prefab: its rect is its own, its title bar 30 high.
            GameObject itemPrefab = Resources.Load<GameObject>("Prefab/UI/SubUI/SidePanelItem");
            SidePanelItem proto = itemPrefab.GetComponent<SidePanelItem>();
            // Points the prototype's private rect at the prefab's own RectTransform, so items
            // built from it measure from a known rect.
            typeof(SidePanelItem).GetField("m_rectTransform", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(proto, itemPrefab.GetComponent<RectTransform>());
            Field<RectTransform>(proto, "m_TitleRectTransform").sizeDelta = new Vector2(0, 30);
            ViewPrefab("PanelA");
            ViewPrefab("PanelB");
            Assert.True(ui.Bind<PanelA>("PanelA") && ui.Bind<PanelB>("PanelB"));
            SidePanelCtrlView ctrlView = EngineHost.CreatePlaceholder("SidePanelCtrl").AddComponent<SidePanelCtrlView>();
            SidePanelCtrl ctrl = new SidePanelCtrl(new Vector2(0, -40), ctrlView);
            // Registering does not show anything, which is why the last shown item below is still
            // null.
            ctrl.InitLoadSidePanel("A", Vector2.zero, SidePanelType.Left, ui.GetView<PanelA>());
            ctrl.InitLoadSidePanel("B", Vector2.zero, SidePanelType.Left, ui.GetView<PanelB>());
            SidePanelItem a = ctrl.GetLastOfShowItemPanle(SidePanelType.Left).m_SidePanelItem;
            Assert.Null(a);

            ctrl.ShowSidePanel(typeof(PanelA), true);
            ctrl.ShowSidePanel(typeof(PanelB), true);
            EngineHost.RunFrame();
            // GetLastOfShowItemPanle returns only the most recently shown item, here B; A's item
            // is found instead as the parent of A's view.
            SidePanelItem b = ctrl.GetLastOfShowItemPanle(SidePanelType.Left).m_SidePanelItem;
            a = ui.GetView<PanelA>().GetComponentInParent<SidePanelItem>();
            Assert.True(a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy);
            Assert.True(ui.IsViewVisible<PanelA>() && ui.IsViewVisible<PanelB>());
            // A is 131 high, so B sits at -40 - 131 = -171, directly under A.
            Assert.Equal(new Vector2(200, 131), a.GetCurrentSizeDelta());
            Assert.Equal(new Vector2(0, -40), a.GetCurrentAnchorPos());
            Assert.Equal(new Vector2(0, -171), b.GetCurrentAnchorPos());

            // Collapsing A tweens it to its title bar and the panel below up to meet it.
            EngineHost.Click(Field<GameObject>(a, "m_DropupBtn"));
            // Forty frames let both tweens finish; Near allows for the last hundredth they may
            // still be off.
            EngineHost.RunFrames(40);
            Assert.Equal(SidePanelScaleState.Shrink, a.PanelState);
            Near(new Vector2(200, 30), a.GetCurrentSizeDelta());
            // With A shrunk to its 30-high title bar, B moves up to -40 - 30 = -70.
            Near(new Vector2(0, -70), b.GetCurrentAnchorPos());
            EngineHost.Click(Field<GameObject>(a, "m_DropdownBtn"));
            EngineHost.RunFrames(40);
            Near(new Vector2(200, 131), a.GetCurrentSizeDelta());
            Near(new Vector2(0, -171), b.GetCurrentAnchorPos());

            // Hiding A deactivates its item, and B stays the last shown item on the left.
            ctrl.ShowSidePanel(typeof(PanelA), false);
            EngineHost.RunFrame();
            Assert.False(a.gameObject.activeSelf || ui.IsViewVisible<PanelA>());
            Assert.Same(b, ctrl.GetLastOfShowItemPanle(SidePanelType.Left).m_SidePanelItem);
        }
    }
}
