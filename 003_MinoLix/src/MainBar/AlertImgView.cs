/*
 * Shows a hint image at a screen point. When the view is shown, InitPos converts ImgPos from
 * screen coordinates into this view's local space through the canvas camera, puts Sprite on the
 * panel's Image, moves the image there and then activates the panel; hiding only deactivates the
 * panel. ImgPos and Sprite are read at show time, so set them before showing.
 */
using UnityEngine;
using UnityEngine.UI;

using MinoLix.UIMgr;
using MinoLix.Tool;

namespace MinoLix.MainBar
{
    /// <summary>
    /// 提示内容信息类
    /// </summary>
    class AlertImgView : ViewPresenter
    {
        [SerializeField]
        private GameObject m_imgPanel = null;

        private Vector2 m_impPos = Vector2.zero;
        /// <summary>
        /// 提示图片位置信息
        /// </summary>
        public Vector2 ImgPos
        {
            get
            {
                return m_impPos;
            }
            set
            {
                m_impPos = value;
            }
        }

        /// <summary>
        /// 提示图片
        /// </summary>
        public Sprite Sprite
        {
            get;
            set;
        }

        /// <summary>
        /// 开始显示
        /// </summary>
		protected override void OnShow()
		{
			base.OnShow();
			// Positioning and the sprite are applied before the panel is activated, so it does not
			// appear first at the previous spot with the previous sprite.
			InitPos();
            m_imgPanel.SetActive(true);
        }

        /// <summary>
        /// 结束显示
        /// </summary>
        protected override void OnHide()
        {
            base.OnHide();
            m_imgPanel.SetActive(false);
        }

        /// <summary>
        /// 初始化显示位置
        /// </summary>
        public void InitPos()
        {
            Vector2 position;
            // The local point is written to position and used directly as the image's local
            // position.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(this.m_objTransform, ImgPos, m_Canvas.worldCamera, out position);
            Image img = m_imgPanel.GetComponent<Image>();
            img.sprite = Sprite;
            RectTransform rect = img.GetComponent<RectTransform>();
            rect.localPosition = position;
        }
    }
}
