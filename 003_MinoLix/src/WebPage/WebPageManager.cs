/*
 * Fetches the web page configuration from a server at startup and hands each entry's URL, size and
 * title to the browser pages that have registered themselves. Pages that report a WebName go to
 * the dynamic list and get their info from the response. Nameless pages go to the static list and
 * are only marked dirty. A coroutine on SystemManager sends a WebPageUrlRequest; on success
 * UpdatePageInfo fills the pages and ReloadAllWebView flags every page so each one reloads on its
 * next Update or Tick. A first failure shows a retry box, while a failed retry only logs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using MinoLix.Core;
using MinoLix.Game;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Network;
using MinoLix.UIMgr;
using MinoLix.Tool;

using LitJson;

using UnityEngine;


namespace MinoLix.WebPage
{
    public class WebPageManager:TSingleton<WebPageManager>
    {
        /// <summary>
        /// Pages with a WebName; each one is looked up by that name in the server response.
        /// </summary>
        List<IWebBrowser> m_dynamicPages = new List<IWebBrowser>();
        /// <summary>
        /// Pages with a null or empty WebName; they get no info from the response and are only
        /// marked dirty on reload.
        /// </summary>
        List<IWebBrowser> m_staticPages = new List<IWebBrowser>();

        /// <summary>
        /// Holds only the general entries named in m_lstGeneralWebName, keyed by name; no
        /// registered page is stored here.
        /// </summary>
        Dictionary<string, WebPageInfo> m_dicPageInfo = new Dictionary<string, WebPageInfo>();

        /// <summary>
        /// Extra names read from the response besides those of the dynamic pages; a missing name
        /// makes the whole update fail.
        /// </summary>
        List<string> m_lstGeneralWebName = new List<string>();

        /// <summary>
        /// Shared by every WebPanel and WebView so that only one "login expired" box is shown,
        /// whichever page asks first.
        /// </summary>
        public bool StartReload { get; set; }
        
        public void InitPages()
        {
            // The coroutine runs synchronously only up to its first yield on the network op, so
            // InitGeneralWeb has filled the name list before UpdatePageInfo can read it.
            RequstWebPageInfos();
            InitGeneralWeb();
        }
        
        /// <summary>
        /// 网页注册
        /// </summary>
        public void RegistWebPage(IWebBrowser page)
        {
            if (page == null)
                return;
            // The split is made once, at registration, from the WebName the page reports then.
            if (string.IsNullOrEmpty(page.WebName))
            {
                // The Contains checks keep a page that registers twice from being reloaded twice.
                if (!m_staticPages.Contains(page))  
                    m_staticPages.Add(page);
            }
            else
            {
                if(!m_dynamicPages.Contains(page))
                    m_dynamicPages.Add(page);
            }
        }
        

        void InitGeneralWeb()
        {
            m_lstGeneralWebName.Add("combo_save_url");
            m_lstGeneralWebName.Add("combo_manage_url");
            m_lstGeneralWebName.Add("home_panorama_url");
            m_lstGeneralWebName.Add("user_guide_url");
        }

        /// <summary>
        /// 更新页面信息
        /// </summary>
        public bool UpdatePageInfo(JsonData data)
        {
            // Any failure here, such as a missing key or a non-string url, lands in the catch.
            // Pages handled before it keep their new info and the rest keep the old.
            try
            {
                foreach (IWebBrowser webPage in m_dynamicPages)
                {
                    // "custom_page" gets an empty URL and is never looked up in data, so the
                    // response need not contain it.
                    if (webPage.WebName == "custom_page")
                    {
                        webPage.SetPageInfo(new WebPageInfo(webPage.WebName, ""));
                    }
                    else
                    {
                        JsonData webInfo = data[webPage.WebName];
                        WebPageInfo pageInfo = new WebPageInfo(webPage.WebName,
                            (string)(webInfo["url"]));
                        Vector2 size;
                        // Integer width and height become the float components, e.g. width 800 and
                        // height 600 give PageSize (800, 600).
                        size.x = DataMgr.JsonDataWrapper.GetInt(webInfo, "width");
                        size.y = DataMgr.JsonDataWrapper.GetInt(webInfo, "height");
                        pageInfo.PageSize = size;
                        pageInfo.TitleName = DataMgr.JsonDataWrapper.GetValue(webInfo, "title");
                        // SetPageInfo also marks the page dirty, so it reloads the new URL on its
                        // next frame even before ReloadAllWebView runs.
                        webPage.SetPageInfo(pageInfo);
                    }
                }

                for (int i = 0; i < m_lstGeneralWebName.Count; ++i)
                {
                    string name = m_lstGeneralWebName[i];
                    JsonData webInfo = data[name];
                    WebPageInfo pageInfo = new WebPageInfo(name, (string)(webInfo["url"]));
                    Vector2 size;
                    size.x = DataMgr.JsonDataWrapper.GetInt(webInfo, "width");
                    size.y = DataMgr.JsonDataWrapper.GetInt(webInfo, "height");
                    pageInfo.PageSize = size;
                    pageInfo.TitleName = DataMgr.JsonDataWrapper.GetValue(webInfo, "title");
                    // The indexer overwrites, so a later response replaces entries instead of
                    // throwing on duplicates as Add would.
                    m_dicPageInfo[name] = pageInfo;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        public void ReloadAllWebView()
        {
            // Dirty pages whose PageInfo is still null load nothing and stay flagged until info
            // arrives.
            foreach (IWebBrowser webPage in m_dynamicPages)
            {
                webPage.MarkDirty();
            }

            foreach (IWebBrowser webPage in m_staticPages)
            {
                webPage.MarkDirty();
            }
        }

        public Dictionary<string, WebPageInfo> GetAllPageInfo()
        {
            // The live dictionary is returned, so changes made by callers change the manager's
            // table.
            return m_dicPageInfo;
        }

        #region 请求Url
        /// <summary>
        /// 请求网页地址
        /// </summary>
        private void RequstWebPageInfos(bool bRecall = false)
        {
            string webUrl = TSingleton<URLconfig>.Instance().WebPageConfigUrl;
            // The request runs as a coroutine hosted by SystemManager; bRecall marks a retry
            // started from the message box.
            SystemManager.Instance().StartCoroutine(RequstWebPageUrl(webUrl, bRecall));
        }

        private IEnumerator RequstWebPageUrl(string url, bool bRecall = false)
        {
            string appName = UserHelper.Instance().AppName;
            string version = UserHelper.Instance().AppVersion;
            WebPageUrlRequest req = ThreadHelper.CreateUploader<WebPageUrlRequest>(url, appName, version);
            // Suspends until the network op completes; the state is read only after that.
            yield return new AsyncNetOp(req);
            if (req.GetState() == UploadState.Success)
            {
                if (!UpdatePageInfo(req.WebData))
                {
                    UIHelper.Instance().LogMessage("网页Url解析错误！");
                }
                else
                {
                    // The first successful request is silent; only a retry reports success.
                    if (bRecall)
                    {
                        UIHelper.Instance().LogMessage("请求网页Url成功！");
                    }
                    // Runs only after a successful parse, so a parse error leaves every page
                    // flagged as before.
                    ReloadAllWebView();
                }
            }
            else
            {
                // A failed retry only logs and starts nothing further, so the box never chains
                // into repeated requests.
                if (bRecall)
                {
                    UIHelper.Instance().LogMessage("重新请求网页Url失败，请检查网络设置！");
                }
                else
                {
                    //提示
                    ShowRequestUrlMessageBox();
                }
            }
        }

        private void ShowRequestUrlMessageBox()
        {
            UIHelper.Instance().ShowMessageBox("提示", "网页Url请求出错，重新请求数据。",
                MessageBox.MessageBoxStyle.MB_OK,
                OnRequestWebUrl, true);
        }

        private void OnRequestWebUrl(UnityEngine.GameObject obj)
        {
            UIHelper.Instance().HideMessageBox();
            UIHelper.Instance().LogMessage("重新请求网页Url...");
            // true makes later results go to the log instead of another message box.
            RequstWebPageInfos(true);
        }
        #endregion
    }
}
