/*
 * Sizes a browser-backed web view with a title bar to the page dimensions from its page info, and
 * closes it from a title-bar button. PostInit looks up the title text, close button and background
 * once. Each OnShow then calls InitCanvas to apply the title and size.
 */
using MinoLix.Core;
using MinoLix.UIMgr;
using MinoLix.WebPage;
using UnityEngine;
using UnityEngine.UI;
using ZenFulcrum.EmbeddedBrowser;
using MinoLix.Tool;
using MinoLix.Network;

public class GeneralWebView : WebView
{

    [SerializeField]
    private GameObject m_TitlePanel;
    private float m_intTitleHeight = 36f;
    private Text m_textTitle;
    private GameObject m_btnClose;

    private GameObject m_parentBGPanel;
    public override string WebName
    {
        get
        {
            return "GeneralWebView";
        }
    }
    protected override void PostInit()
    {
        base.PostInit();
        // The title text and close button are the first Text and Button found under the title
        // panel, and the background is the title panel's parent.
        if (m_TitlePanel != null)
        {
            m_textTitle = m_TitlePanel.GetComponentInChildren<Text>();
            m_btnClose = m_TitlePanel.GetComponentInChildren<Button>().gameObject;
            m_parentBGPanel = m_TitlePanel.transform.parent.gameObject;
        }
        if (m_btnClose != null)
        {
            UIEventListener.Get(m_btnClose).onClick = ClickClose;
        }
    }

    protected override void OnShow()
    {
        base.OnShow();
        InitCanvas();
    }

    protected override void OnBrowserLoad(JSONNode obj)
    {
        base.OnBrowserLoad(obj);
    }

    public void InitCanvas()
    {
        if (m_textTitle != null)
        {
            m_textTitle.text = m_pageInfo.TitleName;
        }
        Vector2 size = m_pageInfo.PageSize;
        // A zero or negative page dimension keeps the authored sizes, so only the title text is
        // updated.
        if (size.x <= 0 || size.y <= 0)
        {
            return;
        }
        RectTransform rtTitle = m_TitlePanel.GetComponent<RectTransform>();
        rtTitle.sizeDelta = new Vector2(rtTitle.sizeDelta.x, m_intTitleHeight);
        RectTransform rtParentBG = m_parentBGPanel.GetComponent<RectTransform>();
        // The background adds the fixed title height to the page height. Example: a page size of
        // 800 by 600 gives a background of 800 by 636 and a browser image 600 high, with its width
        // unchanged.
        rtParentBG.sizeDelta = new Vector2(size.x, size.y+m_intTitleHeight);
        RectTransform rtImg = m_BrowserImgPanel.GetComponent<RectTransform>();
        rtImg.sizeDelta = new Vector2(rtImg.sizeDelta.x, size.y);

    }

    private void ClickClose(GameObject obj)
    {
        TSingleton<UIHelper>.Instance().ShowGeneralWebView(false, "", "");
    }
}
