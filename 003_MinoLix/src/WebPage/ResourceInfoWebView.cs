/*
 * Shows an information page for one resource inside a browser panel. Setting ResourceGuid loads
 * the configured page url with the guid appended, and an empty guid loads an empty url instead.
 * Hiding also loads an empty url. The page's close and redirect handlers hide the panel, and
 * CallDownloadSchedule pushes a guid and a progress value to a page function.
 */
using ZenFulcrum.EmbeddedBrowser;
using MinoLix.Core;

namespace MinoLix.WebPage
{
    class ResourceInfoWebView : WebPanel
    {
        //ResourceGuid属性
        //用于请求具体物品的链接，
        private string m_resourceGuid;
        public string ResourceGuid
        {
            get
            {
                return m_resourceGuid;
            }
            // The field is updated in both branches, so reading ResourceGuid back returns exactly
            // what was set, including null or empty.
            set
            {
                // 若传入的 guid为空，则停止请求页面
                if (string.IsNullOrEmpty(value))
                {
                    m_resourceGuid = value;
                    LoadUrl(string.Empty);
                    return;
                }

                m_resourceGuid = value;
                // The guid is joined with "&", so it forms a query parameter only when the
                // configured Url already has a query part, e.g. "page?x=1" becomes
                // "page?x=1&guid=g1".
                string resourceInfoUrl = m_pageInfo.Url + "&guid=" + m_resourceGuid;
                LoadUrl(resourceInfoUrl);
            }
        }

        public override string WebName
        {
            get
            {
                return "resource_panel_url";
            }
        }

        protected override void OnShow()
        {
            base.OnShow();
            // The flag is cleared after base.OnShow has run.
            IsRefreshOnShow = false;
        }



        protected override void OnBrowserLoad(JSONNode obj)
        {
            base.OnBrowserLoad(obj);
        }

        public void OnClickClose(JSONNode node)
        {
            Hide();
        }

        /// <summary>
        /// 隐藏面板并且卸载页面
        /// </summary>
        private void Hide()
        {
            this.gameObject.SetActive(false);
        }

        protected override void OnHide()
        {
            base.OnHide();
            LoadUrl(string.Empty);
        }

        public void OnClickRedirectGoodsWebView(JSONNode node)
        {
            // The first argument is cast to string and used as the goods page url. The goods view
            // is unfolded before the load, and this panel is hidden afterwards.
            string goodsUrl = (string)node[0];

            GoodsWebView goodsWebView = TSingleton<UIMgr.UIController>.Instance().GetView<GoodsWebView>();
            goodsWebView.Unfold();
            goodsWebView.LoadUrl(goodsUrl);

            Hide();
        }

        public void CallDownloadSchedule(string guid, int progress)
        {
            // Guid and progress are passed as two arguments, in that order, to the page function
            // editorClient_downloadSchedule.
            CallFunction("editorClient_downloadSchedule", new JSONNode[] { guid, progress });
        }

    }
}
