/*
 * A Unity panel that hosts an embedded browser and registers itself with WebPageManager from its
 * constructor. Loading works through a dirty flag: SetPageInfo, MarkDirty and OnShow (when
 * IsRefreshOnShow) set it, Update then calls Dirty to load PageInfo.CurrentUrl, and LoadUrl or
 * Refresh clears it. Start wires the browser's onLoad and runs the first show. OnEnable and
 * OnDisable act only after Start, because Unity calls OnEnable before Start while m_Browser is
 * still null. Subclasses hook PostInit, OnShow, OnHide, OnBrowserLoad and WebName.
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
    public class WebPanel : BasePanel, IWebBrowser
    {
        [SerializeField]
        protected GameObject m_BrowserPanel;

        protected Browser m_Browser;

        private bool m_bMonoStart = false;

        protected WebPageInfo m_pageInfo;

        bool m_bVisible = false;

        public bool IsVisible()
        {
            return m_bVisible;
        }

        public WebPageInfo PageInfo
        {
            get { return m_pageInfo; }
        }
        /// <summary>
        /// Starts true so the first Update loads a URL as soon as PageInfo exists.
        /// </summary>
        private bool m_bMarkDirty = true;

        //跳转url的时候以AJAX方式跳转的页面，不支持刷新回退
        private bool m_bRefreshOnShow = true;
        public WebPanel()
        {
            TSingleton<WebPageManager>.Instance().RegistWebPage(this);
        }

        void Start()
        {
            m_bMonoStart = true;
            // m_BrowserPanel must be assigned in the inspector and carry a Browser component.
            m_Browser = m_BrowserPanel.GetComponent<Browser>();
            m_Browser.onLoad += OnBrowserLoad;

            // PostInit runs before the first OnShow, so a subclass can change IsRefreshOnShow
            // before the first show reads it.
            PostInit();
            OnShow();
            m_bVisible = true;
        }

        protected virtual void PostInit()
        {

        }


        void Update()
        {
            // When PageInfo is null, Dirty does nothing and the flag stays set, so loading is
            // retried each frame until info arrives.
            if (m_bMarkDirty)
            {
                Dirty();
            }
        }

        protected virtual void OnShow()
        {
            // When false, showing the panel again keeps the page the browser is on instead of
            // reloading PageInfo's URL.
            if (IsRefreshOnShow)
            {
                m_bMarkDirty = true;
            }
        }

        void OnEnable()
        {
            if (m_bMonoStart)
            {
                OnShow();
                m_bVisible = true;
            }
        }

        void OnDisable()
        {
            if (m_bMonoStart)
            {
                m_Browser.HideCursor();
                OnHide();
                m_bVisible = false;
            }
        }

        protected virtual void OnHide()
        {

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

            // Recording the URL lets a later Dirty reload this page rather than the configured
            // one; a page without info gets a new one under its WebName.
            if (PageInfo != null)
            {
                PageInfo.CurrentUrl = url;
            }
            else
            {
                m_pageInfo = new WebPageInfo(WebName, url);
            }
            // Clearing the flag stops Update from reloading every frame.
            m_bMarkDirty = false;
        }

        public bool IsRefreshOnShow
        {
            get
            {
                return m_bRefreshOnShow;
            }

            protected set
            {
                m_bRefreshOnShow = value;
            }
        }

        public string BrowserURL
        {
            get
            {
                if (m_Browser != null)
                {
                    return m_Browser.Url;
                }
                return null;
            }
        }

        public virtual string WebName
        {
            get
            {
                return null;
            }
        }

        public void Refresh()
        {
            if (null != m_Browser)
            {
                //显示 Dialog 时不刷新页面
                if (m_Browser.dialogHandler != null && m_Browser.dialogHandler.bIsShowDialog)
                {
                    // The flag is cleared even when skipping, so a pending reload is dropped while
                    // a dialog is open.
                    m_bMarkDirty = false;
                    return;
                }
                m_Browser.HideErrorPage();
                m_Browser.ShowWaitPanel();
                // Reloads whatever the browser currently shows, not PageInfo.CurrentUrl.
                m_Browser.Reload(true);
            }
            m_bMarkDirty = false;
        }

        protected void Resize(int width, int height)
        {
            m_Browser.Resize(width, height);
        }

        public void SetSize(Vector2 vSize)
        {
            this.GetComponent<RectTransform>().sizeDelta = vSize;
        }

        public Vector2 GetSize()
        {
            return this.GetComponent<RectTransform>().sizeDelta;
        }

        protected virtual void OnBrowserLoad(JSONNode obj)
        {
            // Callbacks are cleared on every load, so any a subclass registers must be added again
            // from its own OnBrowserLoad override after calling this.
            m_Browser.ClearJsCallbacks();
            m_Browser.HideWaitPanel();
        }

        protected IPromise<JSONNode> CallFunction(string name, params JSONNode[] arguments)
        {
            if (m_Browser != null)
            {
                return m_Browser.CallFunction(name, arguments);
            }
            // Returns null when there is no browser, so callers must check the result.
            return null;
        }

        protected void Reload(JSONNode node)
        {
            // The flag lives on the manager, so one panel's box blocks every other page's request.
            if (TSingleton<WebPageManager>.Instance().StartReload)
                return;
            TSingleton<WebPageManager>.Instance().StartReload = true;
            UIHelper.Instance().ShowMessageBox("警告", "登录已失效，请重新登录！",
                MessageBox.MessageBoxStyle.MB_YES,  OnConfirmReload,true);
        }

        protected void OnConfirmReload(GameObject obj)
        {
            UIHelper.Instance().HideMessageBox();
            string name = obj.name;
            // Only the button named "YesBtn" goes on to log out; any other button just closes the
            // box.
            if (name == "YesBtn")
            {
                OnReload();
            }
        }

        protected void OnReload()
        {
            // Login state and user info are cleared before the asynchronous switch to LoginState
            // starts.
            TSingleton<UIController>.Instance().GetModel<LoginView, LoginModel>().CleanLoginState();
            TSingleton<UIController>.Instance().GetView<LoginView>().ClearUserInfo();
            TSingleton<StateManager>.Instance().GotoStateAsync(typeof(LoginState), null);
        }

        public void SetPageInfo(WebPageInfo info)
        {
            m_pageInfo = info;
            MarkDirty();
        }

        public void MarkDirty()
        {
            m_bMarkDirty = true;
        }

        void Dirty()
        {
            if (PageInfo != null)
            {
                LoadUrl(PageInfo.CurrentUrl);
            }
        }
    }
}
