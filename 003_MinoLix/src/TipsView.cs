/*
 * Fills the tips dialog from its TipsModel before it is shown. The detail text appears only when
 * it is non-empty. Each button slot is hidden first, and then slots are enabled for as many
 * buttons as both the info list and m_btns allow. Button clicks go to TipsButtonInfo.OnClick. The
 * close button hides the canvas and then runs OnClose.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.UIMgr;
using MinoLix.ResManager;
using MinoLix.Tool;
using MinoLix.Core;

public class TipsView : ViewPresenter
{
    [SerializeField] GameObject m_closeBtn;
    [SerializeField] Text m_textTitle;
    [SerializeField] GameObject[] m_btns;
    [SerializeField] Text m_textMessageContent;
    [SerializeField] Text m_textMessageDetail;
    private TipsModel m_tipsModel;
    protected override void PreShow()
    {
        base.PreShow();
        var model = m_Model as TipsModel;
        m_tipsModel = model;
        m_textTitle.text = model.TipsInfo.Title ;
        m_textMessageContent.text = model.TipsInfo.Context;
        if (!string.IsNullOrEmpty(model.TipsInfo.Detail))
        {
            m_textMessageDetail.transform.gameObject.SetActive(true);
            m_textMessageDetail.text = model.TipsInfo.Detail;
        }
        else {
            m_textMessageDetail.transform.gameObject.SetActive(false);
        }
        // Hiding every slot first keeps slots left from an earlier, longer button list from
        // showing.
        for (int i = 0; i < m_btns.Length; i++)
        {
            m_btns[i].SetActive(false);
        }
        List<TipsButtonInfo> BtnsInfo = m_tipsModel.TipsInfo.BtnsInfo;
        for (int i = 0; i < BtnsInfo.Count && i < m_btns.Length; i++)
        {
            // The button label is the Text on the slot's first child.
            m_btns[i].transform.GetChild(0).GetComponent<Text>().text = BtnsInfo[i] .Text;
            m_btns[i].SetActive(true);
            // Assigning onClick replaces any handler left from a previous showing.
            UIEventListener.Get(m_btns[i]).onClick = BtnsInfo[i].OnClick;
        }
        UIEventListener.Get(m_closeBtn).onClick = CloseTips;
    }

    /// <summary>
    /// Only this close path invokes OnClose. Button clicks hide the canvas without calling it.
    /// </summary>
    public void CloseTips(GameObject obj)
    {
        MinoLix.Core.TSingleton<MinoLix.Tool.UIHelper>.Instance().ShowTipsCavas(false);
        m_tipsModel.TipsInfo.OnClose?.Invoke();
    }
}
