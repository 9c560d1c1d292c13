/*
 * Shows a house quotation page in the embedded browser. Once the page loads, the House's collected
 * quotation is serialized to JSON and passed to the page function editorClient_setListData. Every
 * Tick the back and forward buttons are enabled only while the browser has history in that
 * direction.
 */
using MinoLix.Core;
using MinoLix.Game.HouseManager;
using MinoLix.Tool;
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.UI;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{
    public class HouseQuotationWebView : WebView
    {

        public override string WebName
        {
            get
            {
                return "show_list_url";
            }
        }
        [SerializeField]
        private GameObject m_CloseBtn;

        [SerializeField]
        private GameObject m_GoBackBtn;
        [SerializeField]
        private GameObject m_GoForwardBtn;


        protected override void PostInit()
        {
            // After base setup, the close button is bound and the first child's RectTransform is
            // sized to the page size.
            base.PostInit();

            //按键事件绑定
            UIEventListener.Get(m_CloseBtn).onClick = OnClickCloseBtn;
            //刷新窗口大小
            this.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = m_pageInfo.PageSize;
        }

       

        protected override void OnBrowserLoad(JSONNode obj)
        {
            base.OnBrowserLoad(obj);
            string json = TSingleton<House>.Instance().CollectHouseQuotation().ToJson();

            CallFunction("editorClient_setListData", json);

        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            return base.OnKeyUp(key, eKeyStat);
        }

        private void OnClickCloseBtn(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().ShowHouseQuotationWebView(false);
        }




        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            RefreshOpeBtnState();
        }

        void RefreshOpeBtnState()
        {
            // Runs on every Tick, so the buttons follow navigation without any browser event.
            m_GoBackBtn.GetComponent<Button>().interactable = m_Browser.CanGoBack;
            m_GoForwardBtn.GetComponent<Button>().interactable = m_Browser.CanGoForward;
        }

    }
}
