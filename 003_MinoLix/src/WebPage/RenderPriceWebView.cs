/*
 * Shows the points page for a render task. Init must run before the view is shown, because OnShow
 * builds the page URL from the values Init stores. The page's buttons report through the stored
 * callback: true only for render; close and recharge report false.
 */
using System;
using MinoLix.DatabaseTableObj;
using MinoLix.UIMgr;
using UnityEngine;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{
    /// <summary>
    /// 积分界面
    /// </summary>
    class RenderPriceWebView : WebView
    {
        private JSONNode m_jsonNode;

        #region 存储的渲染次数
        /// <summary>
        /// Copied from the task in Init and appended to the page URL on each show.
        /// </summary>
        private int m_type;
        private int m_engine;
        private int m_level;
        private int m_num;
        #endregion

        #region 存储的渲染任务
        private RenderTask m_task;
        /// <summary>
        /// Must be set by Init before the page can call any Click handler.
        /// </summary>
        private Action<bool> m_callBack;
        #endregion

        public override string WebName
        {
            get { return "to_render_url"; }
        }

        protected override void PreShow()
        {
            SetPanelWidthAndHeight(m_pageInfo.PageSize);
        }
        protected override void OnShow()
        {
            // Rebuilt on every show so the URL always reflects the latest Init.
            m_pageInfo.CurrentUrl = InitUrl(m_type, m_engine, m_level, m_num);
            base.OnShow();
        }

        public void Init(RenderTask task, int num, Action<bool> callback)
        {
            this.m_type = (int)task.Camera.Type;
            this.m_engine = (int)task.Engine;
            this.m_level = task.Level;
            this.m_callBack = callback;
            this.m_num = num;
            this.m_task = task;
        }

        private string InitUrl(int type, int engine, int level, int num)
        {
            // Parameters are appended with '&' directly after the base Url; for example, base
            // "p?a=1" with 2, 1, 3, 4 gives "p?a=1&type=2&engine=1&level=3&num=4".
            return string.Format("{0}&type={1}&engine={2}&level={3}&num={4}", m_pageInfo.Url, type, engine, level, num);
        }
        private void SetPanelWidthAndHeight(Vector2 size)
        {
            RectTransform panel = m_BrowserImgPanel.GetComponent<RectTransform>();
            panel.sizeDelta = size;
        }

        protected override void OnBrowserLoad(JSONNode obj)
        {
            base.OnBrowserLoad(obj);
            m_jsonNode = obj;
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            return base.OnKeyUp(key, eKeyStat);
        }

        public void OnClickClose(JSONNode args)
        {
            Debug.Log("关闭积分界面...");
            m_callBack(false);
        }


        public void OnClickRender(JSONNode args)
        {
            Debug.Log("进入渲染...");
            m_callBack(true);
        }

        public void OnClickRecharge(JSONNode args)
        {
            Debug.Log("进入充值界面...");
            // The page's arguments are handed to GlobalJSFunctions.OpenDefaultBrowser, and the
            // caller then receives false as with close.
            GlobalJSFunctions.OpenDefaultBrowser(args);
            m_callBack(false);
        }
    }
}
