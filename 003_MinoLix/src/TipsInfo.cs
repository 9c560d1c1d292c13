/*
 * Carries the content of one tip dialog: title, context text, an optional detail line and an
 * optional close callback. It also holds at most two buttons, and AddButton logs a warning and
 * drops any further button. Clicking a button hides the tips canvas before running that button's
 * own callback.
 */
using System;
using System.Collections.Generic;

public class TipsInfo
{
    public string Title;//主标题
    public string Context;//详细分词
    public string Detail;//警告文字
    public Action OnClose;
    public List<TipsButtonInfo> BtnsInfo = new List<TipsButtonInfo>();
    public TipsInfo(string title, string context,string detail = null , Action onClose = null)
    {
        Title = title;
        Context = context;
        Detail = detail;
        OnClose = onClose;
    }

    public void AddButton(TipsButtonInfo info)
    {
        if (BtnsInfo.Count >= 2)
        {
            UnityEngine.Debug.LogWarning("tips添加事件超出上限！");
            return;
        }
        BtnsInfo.Add(info);
    }
}

public class TipsButtonInfo
{
    public string Text;
    public Action m_OnClick;

    public TipsButtonInfo(string text , Action onClick = null)
    {
        Text = text;
        m_OnClick = onClick;
    }

    public void OnClick(UnityEngine.GameObject obj)
    {
        MinoLix.Core.TSingleton<MinoLix.Tool.UIHelper>.Instance().ShowTipsCavas(false);
        if (m_OnClick != null)
        {
            m_OnClick();
        }
    }
}
