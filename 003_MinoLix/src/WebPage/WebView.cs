/*
 * A ViewPresenter counterpart of WebPanel, with the same dirty-flag loading, but driven by the
 * presenter's PostInit, OnShow, OnHide and Tick instead of Unity messages. The browser sits on a
 * child named "BrowserImg" under m_BrowserImgPanel. Mouse and scroll events over this view's
 * transform are reported as handled so they stop here. F5 refreshes this view and each active
 * child WebPanel. Reload is public here and passes false where WebPanel passes true to the message
 * box.
 */
using MinoLix.Core;
using MinoLix.Game.States;
using MinoLix.Game.State;
using MinoLix.LoginUI;
using MinoLix.Tool;
using MinoLix.UIMgr;
using ZenFulcrum.EmbeddedBrowser;
using UnityEngine;

namespace MinoLix.WebPage
{
    public class WebView : ViewPresenter, IWebBrowser
    {
        [SerializeField]
        protected GameObject m_BrowserImgPanel;

        protected Browser m_Browser;

        protected GameObject m_BrowserImg;

        protected WebPageInfo m_pageInfo;

        public string BrowserURL
        {
            get
            {
                if (m_Browser == null)
                {
                    // Returns an empty string where WebPanel returns null.
                    return string.Empty;
                }
                return m_Browser.Url;
            }
        }

        public WebPageInfo PageInfo
        {
            get
            {
                return m_pageInfo;
            }
        }

        public virtual string WebName
        {
            get
            {
                return null;
            }
        }

        public bool IsRefreshOnShow { get; protected set; } = true;

        /// <summary>
        /// Starts true so the first Tick loads the configured URL once PageInfo is set.
        /// </summary>
        bool m_bMarkDirty = true;

        public WebView()
        {
            TSingleton<WebPageManager>.Instance().RegistWebPage(this);
        }

        protected override void PostInit()
        {
            base.PostInit();
            if (m_BrowserImgPanel != null)
            {
                m_BrowserImg = m_BrowserImgPanel.transform.Find("BrowserImg").gameObject;
                if (m_BrowserImg != null)
                {
                    m_Browser = m_BrowserImg.GetComponent<Browser>();
                }
            }
            // Runs even when the lookup above found nothing, so a "BrowserImg" child with a
            // Browser component is required.
            m_Browser.onLoad += OnBrowserLoad;
        }

        protected override void OnShow()
        {
            base.OnShow();
            if (IsRefreshOnShow)
            {
                m_bMarkDirty = true;
            }
        }

        protected override void OnHide()
        {
            base.OnHide();
            m_Browser.HideCursor();
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            // Each Tick retries while the flag is set; with no PageInfo it stays set until
            // SetPageInfo or LoadUrl.
            if (m_bMarkDirty)
            {
                Dirty();
            }
        }

        /// <summary>
        /// 刷新按钮
        /// </summary>
        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            // Keys the base presenter handles take priority over F5.
            if (base.OnKeyUp(key, eKeyStat))
            {
                return true;
            }

            if (key == KeyCode.F5)
            {
                Refresh();
                for (int i = 0; i < m_lstChildPanels.Count; ++i)
                {
                    BasePanel panel = m_lstChildPanels[i];
                    // Hidden children are skipped, and children that are not WebPanels are ignored
                    // by the cast below.
                    if (panel.gameObject.activeSelf)
                    {
                        WebPanel _panel = panel as WebPanel;
                        if (_panel != null)
                        {
                            _panel.Refresh();
                        }
                    }
                }
                // F5 counts as handled even when there is no browser to refresh.
                return true;
            }
            return false;
        }

        public override bool OnLButtonDown(Vector3 pos)
        {
            // When ScreenPointTest passes for this view's transform, the click counts as handled
            // and the base handler is skipped; the other button handlers below follow the same
            // rule.
            if (ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return base.OnLButtonDown(pos);
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            if (ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return base.OnLButtonUp(pos);
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            if (ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return base.OnRButtonDown(pos);
        }

        public override bool OnRButtonUp(Vector3 pos)
        {
            if (ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return base.OnRButtonUp(pos);
        }

        public override bool OnMButtonDown(Vector3 pos)
        {
            if (ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return base.OnMButtonDown(pos);
        }

        public override bool OnMButtonUp(Vector3 pos)
        {
            if (ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return base.OnMButtonUp(pos);
        }

        public override bool OnMouseScroll(float delta)
        {
            // Scroll events carry no position, so the current mouse position is tested instead.
            if (ScreenPointTest(m_objTransform, Input.mousePosition))
            {
                return true;
            }
            return base.OnMouseScroll(delta);
        }

        /// <summary>
        /// Returns the container panel, not the "BrowserImg" child that holds the Browser.
        /// </summary>
        public GameObject GetBrowserPanel()
        {
            return m_BrowserImgPanel;
        }

        public void LoadUrl(string url)
        {
            if (m_Browser != null)
            {
                //防止大量网页没有加载出来，浪费资源
                if (IsVisible())
                {
                    m_Browser.ShowWaitPanel();
                }
                m_Browser.Url = url;
            }

            // The URL is stored so a later Dirty or show reloads it; without existing info a new
            // one is made under WebName.
            if (PageInfo != null)
            {
                PageInfo.CurrentUrl = url;
            }
            else
            {
                m_pageInfo = new WebPageInfo(WebName, url);
            }
            m_bMarkDirty = false;
        }

        public void Refresh()
        {
            if (null != m_Browser)
            {
                //显示 Dialog 时不刷新页面
                if (m_Browser.dialogHandler != null && m_Browser.dialogHandler.bIsShowDialog)
                {
                    // A reload requested while a dialog is open is dropped, not deferred.
                    m_bMarkDirty = false;
                    return;
                }
                m_Browser.HideErrorPage();
                m_Browser.ShowWaitPanel();
                m_Browser.Reload(true);
            }
            m_bMarkDirty = false;
        }
        protected IPromise<JSONNode> CallFunction(string name, params JSONNode[] arguments)
        {
            if (m_Browser != null)
            {
                return m_Browser.CallFunction(name, arguments);
            }
            return null;
        }

        protected virtual void OnBrowserLoad(JSONNode obj)
        {
            // Every load drops registered JS callbacks, so overrides that add callbacks should do
            // so after calling this.
            m_Browser.ClearJsCallbacks();
            m_Browser.HideWaitPanel();
        }

        public void Reload(JSONNode node)
        {
            // Shares the manager's StartReload flag with every WebPanel and WebView.
            if (TSingleton<WebPageManager>.Instance().StartReload)
                return;
            TSingleton<WebPageManager>.Instance().StartReload = true;

            
            UIHelper.Instance().ShowMessageBox("警告", "登录已失效，请重新登录！",  
                MessageBox.MessageBoxStyle.MB_YES, OnConfirmReload, false);
        }

        protected void OnConfirmReload(GameObject obj)
        {
            UIHelper.Instance().HideMessageBox();
            string name = obj.name;
            if (name == "YesBtn")
            {
                // Only "YesBtn" logs the user out; other buttons just close the box.
                OnReload();
            }
        }

        protected void OnReload()
        {
            // Login state and cached user info are cleared before the state change to LoginState
            // begins.
            TSingleton<UIController>.Instance().GetModel<LoginView, LoginModel>().CleanLoginState();
            TSingleton<UIController>.Instance().GetView<LoginView>().ClearUserInfo();
            TSingleton<StateManager>.Instance().GotoStateAsync(typeof(LoginState), null);
        }

        public void MarkDirty()
        {
            m_bMarkDirty = true;
        }

        public void SetPageInfo(WebPageInfo info)
        {
            m_pageInfo = info;
            // Setting info always marks the view dirty, so the next Tick loads the new CurrentUrl.
            MarkDirty();
        }

        void Dirty()
        {
            if (PageInfo != null)
            {
                // Loads CurrentUrl, which LoadUrl updates, so a reload repeats the last loaded
                // page.
                LoadUrl(PageInfo.CurrentUrl);
            }
        }
    }
}
