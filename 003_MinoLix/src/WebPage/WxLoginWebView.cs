/*
 * Shows a login page in an embedded browser. PreShow sizes the browser panel to the page's
 * configured size, and the close button hides the view. After login the page calls SetToken.
 */
using MinoLix.Core;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.Impl;
using UnityEngine;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{
    class WxLoginWebView : WebView
    {
        [SerializeField]
        private GameObject m_CloseBtn = null;

        public override System.String WebName
        {
            get { return "wx_login_url"; }
        }

        protected override void PostInit()
        {
            base.PostInit();

            UIEventListener.Get(m_CloseBtn).onClick = OnClickCloseBtn;
        }

        protected override void PreShow()
        {
            base.PreShow();
            SetPanelWidthAndHeight(m_pageInfo.PageSize);
        }

        protected override void OnBrowserLoad(JSONNode obj)
        {
            base.OnBrowserLoad(obj);
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            return base.OnKeyUp(key, eKeyStat);
        }

        public void SetToken(JSONNode obj)
        {
            // Expects id, token and name as the first three elements; int.Parse throws if the id
            // is not numeric.
            int id = int.Parse(obj[0].Value.ToString());
            string token = obj[1].Value.ToString();
            string name = obj[2].Value.ToString();

            // The user info is stored before the switch to DeskTopState; the view is then hidden
            // and the login state is set to true.
            TSingleton<UserHelper>.Instance().SetUserInfo(id, token, name);
            //登录成功进入桌面状态 
            TSingleton<StateManager>.Instance().GotoStateAsync(typeof(DeskTopState), null);
            TSingleton<UIHelper>.Instance().ShowWxLoginWebView(false);

            MinoLix.Impl.Login.SetLoginState(true);
        }

        void SetPanelWidthAndHeight(Vector2 size)
        {
            m_BrowserImgPanel.GetComponent<RectTransform>().sizeDelta = size;
        }

        private void OnClickCloseBtn(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().ShowWxLoginWebView(false);
        }
    }
}
