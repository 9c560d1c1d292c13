/*
 * Hosts the combo save page. Each time the view is about to show, PreShow builds a ModelCombos for
 * the current CombosGuid and caches its JSON. When the page calls UploadCombosData, that cached
 * text is sent back through editorClient_setComboExt. The page's render, save and cancel buttons,
 * and the close button, all hide the view.
 */
using MinoLix.Tool;
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.UI;
using ZenFulcrum.EmbeddedBrowser;
using MinoLix.Edit3D;
using MinoLix.Game.HouseManager;
using MinoLix.Core;

namespace MinoLix.WebPage
{
public class ModelCombosWebView : WebView 
{
    [SerializeField]
    private GameObject m_closeBtn;
    public string CombosGuid { get; set; }

    private global::ModelCombos m_curCombos;
    /// <summary>
    /// Empty until the first PreShow; after that it holds the JSON built at the most recent show,
    /// not at the moment of upload.
    /// </summary>
    private string m_UploadData="";

    public override string WebName
    {
        get
        {
            return "combo_save_url";
        }
    }

    protected override void PostInit ()
	{
		base.PostInit ();
        UIEventListener.Get(m_closeBtn).onClick = OnClickBtnClose;
        AutoSize();
	}

    private void AutoSize()
    {
        Vector2 size = m_pageInfo.PageSize;
        RectTransform rectTrans = this.transform.Find("BgPanel").transform.GetComponent<RectTransform>();
        rectTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
        rectTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
    }

	protected override void OnBrowserLoad (JSONNode obj)
	{
		base.OnBrowserLoad (obj);
	}

	public override bool OnKeyUp (KeyCode key, PressedKey eKeyStat)
	{
		return base.OnKeyUp (key, eKeyStat);
	}

    public void UploadCombosData(JSONNode args)
    {
        CallUploadData(m_UploadData);
    }

    /// <summary>
    /// 点击立即渲染按钮
    /// </summary>
    /// <param name="args"></param>
    public void ClickGoRenderBtn(JSONNode args)
    {
        TSingleton<UIHelper>.Instance().ShowModelCombosWebView(false);
        // The view is hidden before Edit3DView starts GotoHrayRender.
        TSingleton<UIController>.Instance().GetView<Edit3DView>().GotoHrayRender();
    }

    public void ClickCombosSaveBtn(JSONNode args)
    {
        TSingleton<UIHelper>.Instance().ShowModelCombosWebView(false);
    }

    public void ClickCombosCancelBtn(JSONNode args)
    {
        TSingleton<UIHelper>.Instance().ShowModelCombosWebView(false);
    }

    private void OnClickBtnClose(GameObject go)
    {
        TSingleton<UIHelper>.Instance().ShowModelCombosWebView(false);
    }

    protected override void PreShow()
    {
        base.PreShow();
        global::ModelCombos mc = new global::ModelCombos();
        m_curCombos = mc;
        // CombosGuid is set by ModelCombosManageWebView.ShowSaveCombo before showing; whatever
        // value it holds, including null, goes into the combo as it stands.
        m_curCombos.CombosGuid = CombosGuid;
        m_UploadData = m_curCombos.GetModelCombosJson().ToJson();
    }

    private void CallUploadData(string json)
    {
        CallFunction("editorClient_setComboExt", json);
    }
   

    
}
}
