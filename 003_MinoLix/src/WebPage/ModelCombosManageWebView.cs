/*
 * Hosts the combo management page and hands a chosen combo over to ModelCombosWebView. When the
 * page calls ShowSaveCombo, the guid is set on that view, its title text changes and this view
 * hides. The combo view then opens at once, or, if the house has no file guid yet, after
 * Edit3DView saves it and calls back.
 */
using MinoLix.Core;
using MinoLix.Edit3D;
using MinoLix.Game.HouseManager;
using MinoLix.Game.States;
using MinoLix.Tool;
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.UI;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{
	public class ModelCombosManageWebView:WebView 
	{
        [SerializeField]
        private GameObject m_closeBtn;
        /// <summary>
        /// Assigned in PostInit, so ShowSaveCombo relies on PostInit having run.
        /// </summary>
        private StateCallBackFunc m_saveSuccess;
        public override string WebName
        {
            get
            {
                return "combo_manage_url";//套餐管理接口
			}
		}

		protected override void PostInit ()
		{
			base.PostInit ();
            UIEventListener.Get(m_closeBtn).onClick = OnClickBtnClose;
            AutoSize();
            m_saveSuccess = SaveSuccessCB;
		}

		protected override void OnBrowserLoad (JSONNode obj)
		{
			base.OnBrowserLoad (obj);
		}

		public override bool OnKeyUp (KeyCode key, PressedKey eKeyStat)
		{
			return base.OnKeyUp (key, eKeyStat);
		}

        private void AutoSize()
        {
            // Resizes BgPanel on both axes with its current anchors, e.g. a 1200×800 page size
            // gives a 1200×800 panel.
            Vector2 size = m_pageInfo.PageSize;
            RectTransform  rectTrans = this.transform.Find("BgPanel").transform.GetComponent<RectTransform>();
            rectTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
            rectTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
        }

        /// <summary>
        /// 打开新建套餐页面
        /// </summary>
        /// <param name="args"></param>
        public void ShowSaveCombo(JSONNode args)
        {
            ModelCombosWebView mcWebView = TSingleton<UIController>.Instance().GetView<ModelCombosWebView>();
            // CombosGuid must be set before the combo view shows, since its PreShow builds the
            // upload JSON from it.
            mcWebView.CombosGuid = args[0].Value.ToString();
            mcWebView.transform.Find("BgPanel").Find("TitlePanel").Find("Text").GetComponent<Text>().text = "更改装修套餐";
            TSingleton<UIHelper>.Instance().ShowModelCombosManageWebView(false);
            // An empty file guid means the house has not been saved, so it is saved first and
            // SaveSuccessCB opens the combo view afterwards.
            if (string.IsNullOrEmpty(TSingleton<House>.Instance().HouseInfos.m_strFileGuid))
            {
                TSingleton<UIController>.Instance().GetView<Edit3DView>().SaveIn3DState(m_saveSuccess);
            }
            else
            {
                TSingleton<UIHelper>.Instance().ShowModelCombosWebView(true);
            }
        }

        private void SaveSuccessCB()
        {
            TSingleton<UIHelper>.Instance().ShowModelCombosWebView(true);
        }

        private void OnClickBtnClose(GameObject go)
        {
            TSingleton<UIHelper>.Instance().ShowModelCombosManageWebView(false);
        }
    }
}
