/*
 * Places a registration web panel relative to a login panel, and swaps back to the login panel
 * when closed. PostInit sizes the panel from page info, if any, before positioning it, because the
 * position depends on that size.
 */
using MinoLix.WebPage;
using UnityEngine;
using UnityEngine.UI;
using ZenFulcrum.EmbeddedBrowser;
using MinoLix.UIMgr;
using MinoLix.Core;
using MinoLix.Tool;

public class RegisterWebPanel : WebPanel
{
    [SerializeField]
    private GameObject m_CloseRigesterBtn;
    [SerializeField]
    private GameObject m_LoginPanel;

    private RectTransform m_RegisterRec;
    public override string WebName
    {
        get
        {
            return "register_url";
        }
    }

    protected override void PostInit()
    {
        base.PostInit();
        UIEventListener.Get(m_CloseRigesterBtn).onClick = OnCloseRegisterBtn;
        m_RegisterRec = gameObject.GetComponent<RectTransform>();
        if (m_pageInfo != null)
        {
            SetPanelSize(m_pageInfo.PageSize);
        }
        m_RegisterRec.anchoredPosition = GetRegeistAnc();
    }

    private void OnCloseRegisterBtn(GameObject obj)
    {
        gameObject.SetActive(false);
        m_LoginPanel.SetActive(true);
    }

    private void SetPanelSize(Vector2 tage)
    {
        m_RegisterRec.sizeDelta = tage;
    }

    public Vector2 GetRegeistAnc()
    {
        Vector2 anchorPos = new Vector2();
        RectTransform loginrRec = m_LoginPanel.GetComponent<RectTransform>();
        if (loginrRec != null)
        {
            // Shifts the login panel's anchored position by half the size difference on each axis.
            // Example: a register panel of 600 by 500 and a login panel of 400 by 300 at (0,0)
            // give (100,100). Without a RectTransform on the login panel it returns (0,0).
            float xDis = (m_RegisterRec.sizeDelta.x - loginrRec.sizeDelta.x) * 0.5f;
            float yDis = (m_RegisterRec.sizeDelta.y - loginrRec.sizeDelta.y) * 0.5f;

            anchorPos = new Vector2(loginrRec.anchoredPosition.x + xDis, loginrRec.anchoredPosition.y + yDis);
        }

        return anchorPos;
    }
}
