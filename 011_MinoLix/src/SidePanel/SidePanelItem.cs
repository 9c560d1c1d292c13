/*
 * A collapsible panel with a title bar and a content area. Init records the rect's current size as
 * the expanded size and hooks up the dropdown and dropup buttons. Dropdown tweens back to that
 * size, and dropup tweens down to the title's height. Each one notifies m_ScaleCall and
 * m_ScaleAction before updating PanelState. SetCurrentSizeDelta and SetTitlePanelSize let layout
 * code resize the panel while keeping the stored expanded size in step.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.UIMgr;

namespace MinoLix.SidePanel
{
    public delegate void ScaleClickCall(SidePanelItem item, SidePanelScaleState state);
    public delegate void ScaleActionCall( SidePanelScaleState state );

    public class SidePanelItem : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_DropdownBtn = null;
        [SerializeField]
        private GameObject m_DropupBtn = null;
        [SerializeField]
        private GameObject m_ContentPanel = null;
        [SerializeField]
        private RectTransform m_TitleRectTransform = null;
        [SerializeField]
        private Text m_TitleText = null;
        [SerializeField]
        private RectTransform m_rectTransform = null;
        [SerializeField]
        private GameObject m_BottomLine = null;
        public ScaleClickCall m_ScaleCall = null;
        public event ScaleActionCall m_ScaleAction = null;

        public string Title
        {
            get { return m_Title; }
            set
            {
                m_Title = value;
                m_TitleText.text = m_Title;
            }
        }
        private string m_Title = null;
        /// <summary>
        /// Starts as Unwind, matching a panel laid out at full size. Only ClickDropdown and
        /// ClickDropup change it.
        /// </summary>
        private SidePanelScaleState m_PanelState = SidePanelScaleState.Unwind;
        private Vector2 m_SizeDelta = Vector2.zero;
        public SidePanelScaleState PanelState { get { return m_PanelState; } }
        public Vector2 SizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

        SidePanelType m_Type;
        public SidePanelType PanelType{
            get { return m_Type; }
            set { m_Type = value; }
        }

        private void Start()
        {
            Init();
        }
        public void Init()
        {
            m_rectTransform = gameObject.GetComponent<RectTransform>();
            // ClickDropdown restores the size read here, so running Init while the panel is
            // collapsed would make the collapsed size the expanded one.
            SizeDelta = m_rectTransform.sizeDelta;

            UIEventListener.Get(m_DropupBtn).onClick = new UIEventListener.VoidDelegate(ClickDropup);
            UIEventListener.Get(m_DropdownBtn).onClick = new UIEventListener.VoidDelegate(ClickDropdown);
        }
        
        void ClickDropdown( GameObject obj)
        {
            m_DropdownBtn.SetActive(false);
            m_DropupBtn.SetActive(true);
            Vector2 vec = m_rectTransform.sizeDelta;
            UITweenPos.ScaleTo(this.gameObject, this.SizeDelta, 1.0f, null);
            // Listeners run before m_PanelState is set, so reading PanelState inside a callback
            // still gives the old state.
            if (m_ScaleCall != null)
            {
                m_ScaleCall(this, SidePanelScaleState.Unwind);
            }
            if (m_ScaleAction != null)
            {
                m_ScaleAction(SidePanelScaleState.Unwind);
            }
            m_PanelState = SidePanelScaleState.Unwind;
            m_BottomLine.SetActive(false);
        }
        void ClickDropup(GameObject obj)
        {
            m_DropdownBtn.SetActive(true);
            m_DropupBtn.SetActive(false);
            Vector2 vec = m_rectTransform.sizeDelta;
           
           
            // Keeps the current width and shrinks to the title bar's height. ResetUpEvent is the
            // finish callback, so the bottom line reappears only after this tween ends, while
            // expanding hides it at once.
            UITweenPos.ScaleTo(this.gameObject, new Vector2(vec.x, m_TitleRectTransform.sizeDelta.y), 1.0f,
                ResetUpEvent);

            if (m_ScaleCall != null)
            {
                m_ScaleCall(this, SidePanelScaleState.Shrink);
            }
            if (m_ScaleAction != null)
            {
                m_ScaleAction(SidePanelScaleState.Shrink);
            }
            m_PanelState = SidePanelScaleState.Shrink;
        }

        void ResetUpEvent()
        {
            m_BottomLine.SetActive(true);
        }

        /// <summary>
        /// Gives the buttons their expanded-state look without changing m_PanelState or the size.
        /// </summary>
        public void InitDropBtnState()
        {
            m_DropdownBtn.SetActive(false);
            m_DropupBtn.SetActive(true);
        }

        public Vector2 GetTitlePanelSize()
        {
            return m_TitleRectTransform.sizeDelta;
        }

        public Vector2 GetCurrentSizeDelta()
        {
            return m_rectTransform.sizeDelta;
        }
        public void SetCurrentSizeDelta( Vector2 size )
        {
            // While collapsed, the new size is only stored, so the next expand tweens to it
            // instead of the panel jumping open.
            if (m_PanelState == SidePanelScaleState.Unwind)
            {
                m_rectTransform.sizeDelta = size;
            }
            m_SizeDelta = size;
        }
        public Vector2 GetCurrentAnchorPos()
        {
            return m_rectTransform.anchoredPosition;
        }
        public GameObject GetContentPanel()
        {
            return m_ContentPanel;
        }
        public void SetAnchorPos(Vector2 vPos)
        {
            m_rectTransform.anchoredPosition = vPos;
        }
        public void SetTitlePanelSize(Vector2 size)
        {
            RectTransform contentRect = m_ContentPanel.GetComponent<RectTransform>();
            // The difference is taken before the title is resized. For example, a title 30 high
            // set to 40 gives vTemp.y = 10, so a panel 200 high becomes 210, and the content's top
            // edge moves to 40 below the top.
            Vector2 vTemp = size - m_TitleRectTransform.sizeDelta;
            m_TitleRectTransform.sizeDelta = new Vector2(0, size.y);
            contentRect.offsetMax = new Vector2(0, -size.y);
            Vector2 vCurSize = m_rectTransform.sizeDelta;
            m_rectTransform.sizeDelta = new Vector2(vCurSize.x, vCurSize.y + vTemp.y);
        }
    }
}
