/*
 * Shows a popup image panel next to the hovered row of a page list and hides it when the mouse
 * leaves a detection area. The page calls ShowBigImg with an image URL, an optional title, and
 * optionally a size and row geometry. It then works out which row the mouse is over and moves the
 * panel to that row's height. The image loads in an embedded Browser whose RawImage stays hidden
 * until loading finishes. Update checks the mouse against the detection area every frame, so
 * SetDetectedTrans must be called before the panel is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{
    public class BigImageWebPanel : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_bigImgObj;
        [SerializeField]
        private Text m_txtImgTitle;

        private Vector2 m_vBigImgPanelDefaultSize = new Vector2(400, 400);   //大图panel默认值
        private float m_fBigImgTitlePanelHeight = 20.0f;    //标题高度

        //这三个值是构造大图显示的，表示当前id对应的cell 距离屏幕顶端高度，panel顶端距离屏幕顶端高度，panel顶端距离cell顶端高度(在编辑器中是正值，所以使用时要做负值操作)
        private float m_fFirstCellDisToScreenTop;
        /// <summary>
        /// Row geometry from SetData, possibly replaced by ShowBigImg's fifth and sixth arguments.
        /// Their sum is kept in m_fFirstCellDisToScreenTop.
        /// </summary>
        private float m_fPanelToScreenTop;
        private float m_fFirstCellToPanelTop;

        private float m_fHeightOfOneCell;   //一个cell的高度

        private RectTransform m_DetectedTrans;  //检测触发的范围

        /// <summary>
        /// When false, ShowBigImg returns at once and the panel doesn't appear.
        /// </summary>
        private bool m_bShowBigImg = true;

        private void Update()
        {
            //检测大图是否要自动隐藏。
            if (gameObject.activeInHierarchy && null != m_DetectedTrans)
            {
                // Runs only while the panel is active, so once it is hidden the check stops.
                Vector2 vMousePos = Input.mousePosition;
                //超出区域自动关闭
                if (!UIMgr.ViewPresenter.ScreenPointTest(m_DetectedTrans, vMousePos))
                    HideBigImg();
            }
        }

        /// <summary>
        /// 填充大图的默认数据
        /// </summary>
        /// <param name="fPanelToScreenTop"></param>
        /// <param name="fFirstCellToPanelTop"></param>
        public void SetData(float fPanelToScreenTop, float fFirstCellToPanelTop, float fHeightOfOneCell)
        {
            m_fPanelToScreenTop = fPanelToScreenTop;
            m_fFirstCellToPanelTop = fFirstCellToPanelTop;
            m_fHeightOfOneCell = fHeightOfOneCell;
            m_fFirstCellDisToScreenTop = m_fPanelToScreenTop + m_fFirstCellToPanelTop;
        }

        /// <summary>
        /// 大图的自动关闭检测区域
        /// </summary>
        /// <param name="trans"></param>
        public void SetDetectedTrans(RectTransform trans)
        {
            m_DetectedTrans = trans;
        }

        /// <summary>
        /// 按鼠标位置显示大图
        /// </summary>
        /// <param name="imgUrl"></param>
        /// <param name="title"></param>
        /// <param name="vSize"></param>
        private void ShowBigImgPure(string imgUrl, string title, Vector2 vSize)
        {
            m_txtImgTitle.text = title;
            RectTransform trans = GetComponent<RectTransform>();
            trans.sizeDelta = vSize;

            //panel往上调整的偏移量
            float fPanelOffset = -(m_DetectedTrans.rect.height - trans.rect.height);
            // Row index from the mouse's distance below the screen top. For example, with a screen
            // height of 1080, mouse y 700, first-cell distance 100 and cell height 40: (380 − 100)
            // / 40 = 7.
            int nID = (int)((Screen.height - Input.mousePosition.y - m_fFirstCellDisToScreenTop) / m_fHeightOfOneCell);
            Vector2 newPos = trans.anchoredPosition;
            float fOffsetY = -m_fFirstCellToPanelTop - 1;
            // Places the panel top at the hovered row, giving −fFirstCellToPanelTop − 1 − 7 × 40
            // in the example above.
            newPos.y = fOffsetY - nID * m_fHeightOfOneCell;

            //最小值不得小于fPanelOffset
            if (newPos.y < fPanelOffset)
                newPos.y = fPanelOffset;

            trans.anchoredPosition = newPos;
            // Hidden until the new URL loads, so the previous image doesn't flash up.
            m_bigImgObj.GetComponent<RawImage>().enabled = false;
            Browser browser = m_bigImgObj.GetComponent<Browser>();
            browser.Url = imgUrl;
            browser.WhenLoaded(OnBigImgBrowserLoaded);
            gameObject.SetActive(true);
        }

        void OnBigImgBrowserLoaded()
        {
            m_bigImgObj.GetComponent<RawImage>().enabled = true;
        }

        public void SetIsShowBigImg(bool bShow)
        {
            m_bShowBigImg = bShow;
        }
        /// <summary>
        /// js调该方法显示大图
        /// </summary>
        /// <param name="node"></param>
        public void ShowBigImg(JSONNode node)
        {
            if (!m_bShowBigImg) return;
            //JS端数据对应C#下标
            string imgUrl = node[0].Value.ToString();
            // Arguments: 0 URL, 1 title, 2 and 3 width and height, 4 cell height, 5
            // first-cell-to-panel-top. float.Parse throws if any of these is not numeric text.
            string title = node.Count > 1 ? node[1].Value.ToString() : "";//标题，根据真实案例，收藏列表的图片名，趋势图里的图片类型
            RectTransform trans = m_bigImgObj.GetComponent<RectTransform>();

            float fTitlePanelHeight = 0.0f;
            if (title == "")
            {
                trans.sizeDelta = Vector2.zero;
                fTitlePanelHeight = 0.0f;
            }
            else
            {
                // A title shrinks the image area by the title height, and the panel is made taller
                // by the same amount below, so the image keeps its full height.
                trans.sizeDelta = new Vector2(0, -m_fBigImgTitlePanelHeight);
                fTitlePanelHeight = m_fBigImgTitlePanelHeight;
            }


            Vector2 vTemp = m_vBigImgPanelDefaultSize;
            vTemp.y += fTitlePanelHeight;

            //下面为动态参数,如果只有前两个参数则默认表示大图显示不做平移
            if (node.Count >= 4)
            {
                float fWidth = float.Parse(node[2].Value.ToString());
                float fHeight = float.Parse(node[3].Value.ToString()) + fTitlePanelHeight;
                vTemp = new Vector2(fWidth, fHeight);
            }
            //如果有六个参数,更新相关下表表示的值
            if (node.Count >= 6)
            {
                // The new geometry is kept for later calls that pass fewer arguments.
                m_fHeightOfOneCell = float.Parse(node[4].Value.ToString());
                m_fFirstCellToPanelTop = float.Parse(node[5].Value.ToString());
                m_fFirstCellDisToScreenTop = m_fFirstCellToPanelTop + m_fPanelToScreenTop;
            }

            ShowBigImgPure(imgUrl, title, vTemp);
        }

        /// <summary>
        /// 隐藏大图
        /// </summary>
        public void HideBigImg()
        {
            if (null != gameObject)
                gameObject.SetActive(false);
        }

        /// <summary>
        /// js调该方法隐藏大图
        /// </summary>
        /// <param name="node"></param>
        public void HideBigImg(JSONNode node)
        {
            // The arguments are ignored. It simply hides the panel.
            HideBigImg();
        }
    }
}
