/*
 * Binds real views (HUD, right menu, message box) to a fresh UIController and checks their widgets
 * through private fields read by reflection. Frames runs an engine frame, then ticks the
 * controller with the same frame time, so time-driven behaviour such as message hold times
 * advances exactly as it does in play. Views and types the tests cannot name directly are reached
 * through the program's assembly by type name: Bind calls the generic UIController.Bind through
 * reflection, and the UIHelper singleton is found the same way.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using MinoLix;
using MinoLix.Core;
using MinoLix.Game.RightMenu;
using MinoLix.HUD;
using MinoLix.MessageBox;
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Security.Tests
{
    public class InterfaceTests
    {
        static readonly Assembly s_Program = typeof(UIController).Assembly;

        static T Field<T>(object o, string name)
        {
            // Looks up a non-public instance field declared on the object's runtime type; it
            // throws if no such field exists.
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        // Binds a view by type name, for the program's internal view classes.
        static ViewPresenter Bind(UIController ui, string typeName, string prefab, UIModel model)
        {
            Type t = s_Program.GetType(typeName);
            // The view type can't be written as a type argument here, so the generic Bind is
            // closed over it at run time and then invoked.
            typeof(UIController).GetMethod("Bind").MakeGenericMethod(t).Invoke(ui, new object[] { prefab, model });
            return ui.GetView(t);
        }

        static void Frames(UIController ui, int n)
        {
            for (int i = 0; i < n; i++)
            {
                EngineHost.RunFrame();
                // The UI is ticked with the engine's frame time, so n frames advance the views by
                // n times FrameTime.
                ui.Tick(EngineHost.FrameTime);
            }
        }

        // HUDCanvas's editor data: the HUD is the one topmost view, always shown.
        [Fact]
        public void HudShowsLoggedMessagesForTheirHoldTime()
        {
            UIController ui = UIControllerTests.FreshUI();
            HUDModel model = new HUDModel();
            Assert.True(ui.Bind<HUDView>("HUDCanvas", model));
            HUDView hud = ui.GetView<HUDView>();

            model.AddMessage("saved", MessageColor.Black);
            model.AddMessage("uploaded", MessageColor.Black);
            // The loading message is given a hold time of 1 second.
            model.SetResLoadingMsg("loading 3/10", MessageColor.Black, 1f);
            Frames(ui, 2);
            Assert.Equal("saved\nuploaded", Field<Text>(hud, "m_txtMessage").text);
            Assert.Equal("loading 3/10", Field<Text>(hud, "m_txtResLoading").text);

            hud.ShowWaitingPanel(true);
            Assert.True(Field<GameObject>(hud, "m_WaitingPanel").activeSelf);
            // After 1.5 seconds the one-second loading text has cleared while the logged messages
            // remain; after 2 seconds more, 3.5 in all, they are gone too.
            Frames(ui, (int)(1.5f / EngineHost.FrameTime));
            Assert.Equal("", Field<Text>(hud, "m_txtResLoading").text);
            Assert.Equal("saved\nuploaded", Field<Text>(hud, "m_txtMessage").text);
            Frames(ui, (int)(2f / EngineHost.FrameTime));
            Assert.Equal("", Field<Text>(hud, "m_txtMessage").text);
        }

        public class CopyDeleteMenu : RightMenuContent
        {
            public string Ran;
            public RightMenuParamter RanWith;

            public CopyDeleteMenu()
            {
                SetTitle("Wall");
                AddItem(null, "Copy", (RightMenuParamter d) => { Ran = "Copy"; RanWith = d; });
                AddItem(null, "Delete", (RightMenuParamter d) => { Ran = "Delete"; RanWith = d; });
            }
        }

        // Runs once part 003 is in the build (RightMenuContent shows itself through UIHelper).
        [Fact]
        public void RightMenuOffersItsItemsAndRunsTheChosenOne()
        {
            UIController ui = UIControllerTests.FreshUI();
            // The item prefab's art: a label.
            GameObject label = new GameObject("Label", typeof(RectTransform));
            label.AddComponent<Text>();
            label.transform.SetParent(Resources.Load<GameObject>("Prefab/UI/SubUI/RightMenuItem").transform);
            ViewPresenter view = Bind(ui, "MinoLix.RightMenu.RightMenuView", "RightMenuCanvas", null);
            object wall = new object();
            CopyDeleteMenu menu = new CopyDeleteMenu();

            // The parameter's user data and mouse position must come back unchanged to the chosen
            // item's callback.
            menu.Show(new RightMenuParamter { userData = wall, mousePos2D = new Vector2(2.5f, 1f) });
            Frames(ui, 2);
            Assert.Equal("Wall", Field<Text>(view, "m_txtTitle").text);
            Transform items = Field<GameObject>(view, "m_BaseMenu").transform;
            Assert.Equal(2, items.childCount);
            Assert.Equal("Copy", items.GetChild(0).GetComponentInChildren<Text>().text);
            Assert.Equal("Delete", items.GetChild(1).GetComponentInChildren<Text>().text);

            // Clicking the second item runs Delete with the shown parameter and hides the menu.
            EngineHost.Click(items.GetChild(1).gameObject);
            Frames(ui, 1);
            Assert.Equal("Delete", menu.Ran);
            Assert.Same(wall, menu.RanWith.userData);
            Assert.Equal(new Vector2(2.5f, 1f), menu.RanWith.mousePos2D);
            Assert.False(view.gameObject.activeSelf);
        }

        // Runs once part 003 is in the build (the box is shown through UIHelper).
        [Theory]
        [InlineData(MessageBoxStyle.MB_YES, "m_btnYes", "m_btnYes")]
        [InlineData(MessageBoxStyle.MB_YESNO, "m_btnYes m_btnNo", "m_btnNo")]
        [InlineData(MessageBoxStyle.MB_YESNOCANCEL, "m_btnYes m_btnNo m_btnCancel", "m_btnCancel")]
        [InlineData(MessageBoxStyle.MB_OK, "m_btnOK", "m_btnOK")]
        [InlineData(MessageBoxStyle.MB_OKCANCEL, "m_btnOK m_btnCancel", "m_btnOK")]
        public void MessageBoxShowsItsTextAndAnswersWithTheClickedButton(MessageBoxStyle style, string shown, string click)
        {
            UIController ui = UIControllerTests.FreshUI();
            // The model's constructor is non-public, hence the flag allowing non-public
            // constructors.
            UIModel model = (UIModel)Activator.CreateInstance(s_Program.GetType("MinoLix.MessageBox.MessageBoxModel"), true);
            Assert.True(ui.Bind<MessageBoxView>("MessageBoxCanvas", model));
            MessageBoxView box = ui.GetView<MessageBoxView>();
            Type helperType = s_Program.GetType("MinoLix.Tool.UIHelper");
            // Gets TSingleton<UIHelper>.Instance by closing the generic singleton over the helper
            // type at run time.
            object helper = typeof(TSingleton<>).MakeGenericType(helperType).GetMethod("Instance").Invoke(null, null);
            List<GameObject> answers = new List<GameObject>();
            UIEventListener.VoidDelegate onSubmit = (GameObject go) => answers.Add(go);

            // Picks the overload by its exact parameter list; the arguments are the title, the
            // message, the style, the submit callback, user data 7 and true.
            helperType.GetMethod("ShowMessageBox", new[] { typeof(string), typeof(string), typeof(MessageBoxStyle), typeof(UIEventListener.VoidDelegate), typeof(object), typeof(bool) })
                .Invoke(helper, new object[] { "Save", "Save the design?", style, onSubmit, 7, true });
            Frames(ui, 2);
            Assert.Equal("Save", Field<Text>(box, "m_textTitle").text);
            Assert.Equal("Save the design?", Field<Text>(box, "m_textMessageContent").text);
            foreach (string button in new[] { "m_btnYes", "m_btnNo", "m_btnOK", "m_btnCancel" })
            {
                // Each of the four buttons must be active exactly when its name appears in the
                // style's expected list.
                Assert.Equal(shown.Contains(button), Field<GameObject>(box, button).activeSelf);
            }

            GameObject clicked = Field<GameObject>(box, click);
            EngineHost.Click(clicked);
            Assert.Equal(new[] { clicked }, answers);
            // The user data given to ShowMessageBox is stored on the clicked button's listener.
            Assert.Equal(7, clicked.GetComponent<UIEventListener>().m_UserData);
        }
    }
}
