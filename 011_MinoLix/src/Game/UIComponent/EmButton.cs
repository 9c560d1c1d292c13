/*
 * Tints a Unity Button and its child Text for hover and selection. Start caches the first Text it
 * finds, that Text's colour, the Button and its image's override sprite. It then builds a default
 * ColorBlock (transparent normal, blue highlight and press, half-transparent grey disabled) and
 * applies it through InitButtonColors when the Button uses colour-tint transitions. Pointer enter
 * and exit switch the label between white and dark grey. EmSelectableGroup reads
 * defaultColorBlock, normalSprite, textComponent and GetTextColor, so Start must have run before
 * the group restyles this button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MinoLix.Game.UIComponent
{
    /// <summary>
    /// 自定义Button
    /// </summary>
    public class EmButton : UIBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// 按钮状态
        /// </summary>
        enum BtnState
        {
            Default,
            NoBackground,
            Background
        }

        /// <summary>
        /// 按钮背景图的边框颜色
        /// </summary>
        Color m_NormalBorder = new Color32(255, 255, 255 , 255);
        /// <summary>
        /// Fallback label colour: GetTextColor returns it only when no Text was found, and
        /// OnPointerEnter overwrites it with the label's colour on hover.
        /// </summary>
        Color m_TextColor = new Color32(86, 86, 86 ,255);
        Color m_SelectedColor;
        /// <summary>
        /// Label colour while hovered, and on exit for blue buttons or for buttons whose normal
        /// colour equals the highlight colour.
        /// </summary>
        protected Color m_TextHeightColor = new Color32(255, 255, 255 ,255);

        /// <summary>
        /// 文本引用
        /// </summary>
        UnityEngine.UI.Text m_Text;
        /// <summary>
        /// 是不是蓝色按钮
        /// </summary>
        [SerializeField]
        bool m_IsBlue;
        /// <summary>
        /// 选择组
        /// </summary>
        [SerializeField]
        EmSelectableGroup m_Group;
        /// <summary>
        /// 按钮
        /// </summary>
        Button m_Btn;
        /// <summary>
        /// 按钮切换状态的颜色
        /// </summary>
        UnityEngine.UI.ColorBlock m_ColorBlock;
        /// <summary>
        /// 普通背景
        /// </summary>
        Sprite m_NormalSprite;
        /// <summary>
        /// NormalColor
        /// </summary>
        Color m_NormalColor = new Color32(255, 255, 255, 0);

        /// <summary>
        /// 文本颜色
        /// </summary>
        public Color textColor {
            get { return m_TextColor; }
            set { m_TextColor = value; }
        }

        /// <summary>
        /// 设置选择颜色
        /// </summary>
        public Color selectedColr
        {
            get{ return m_SelectedColor;}
            set{ m_SelectedColor = value;}
        }

        /// <summary>
        /// 文本 Text组件
        /// </summary>
        public Text textComponent
        {
            get { return m_Text; }
            set { m_Text = value; }
        }

        /// <summary>
        /// 按钮默认色块
        /// </summary>
        public ColorBlock defaultColorBlock
        {
            // Until Start runs this is the zero-valued ColorBlock, so readers get fully
            // transparent colours and a zero multiplier.
            get{return m_ColorBlock;}
            private set{ m_ColorBlock = value;}
        }

        /// <summary>
        /// 正常状态图片
        /// </summary>
        public Sprite normalSprite
        {
            // Captured in Start from the image's overrideSprite; EmSelectableGroup puts it back
            // when this button is deselected under sprite-swap transitions.
            get { return m_NormalSprite;}
            set{ m_NormalSprite = value;}
        }

        protected override void Start()
        {
            base.Start();

            //获得文本
            SetChildText(out m_Text);
            //获得文本颜色
            m_TextColor = GetTextColor();

            //设置默认属性
            m_ColorBlock.normalColor = new Color32(255, 255, 255, 0);
            // The highlight and press colours share one blue; InitButtonColors compares the
            // Button's current normal colour against this highlight value.
            m_ColorBlock.highlightedColor = new Color32(59, 94, 194, 255);
            m_ColorBlock.pressedColor = new Color32(59, 94, 194, 255);
            m_ColorBlock.disabledColor = new Color32(200, 200, 200, 128);
            m_ColorBlock.colorMultiplier = 1.0f;
            m_ColorBlock.fadeDuration = 0.1f;
            //获得按钮组件
            m_Btn = GetComponent<Button>();
            //获得默认状态Sprite
            m_NormalSprite = m_Btn.image.overrideSprite;

            // Runs last because it needs both the cached Button and the finished colour block; a
            // Button must sit on this GameObject, since m_Btn.image is read above without a check.
            InitButtonColors();
        }

        /// <summary>
        /// 初始化按钮颜色状况
        /// </summary>
        private void InitButtonColors()
        {
            // Only colour-tint buttons are restyled; sprite-swap and animated buttons keep their
            // own settings.
            if(null != m_Btn && Selectable.Transition.ColorTint == m_Btn.transition)
            {
                // Case example: a Button whose Inspector normal colour is already the blue
                // (59,94,194) keeps blue as normal; any other colour except transparent white
                // becomes opaque white; transparent white stays.
                if (m_Btn.colors.normalColor == m_ColorBlock.highlightedColor)
                {
                    m_ColorBlock.normalColor = m_ColorBlock.highlightedColor;
                }
                else if(m_Btn.colors.normalColor != m_ColorBlock.normalColor)
                {
                    m_ColorBlock.normalColor = m_NormalBorder;
                }
                
                // Writes the adjusted block back, so the Button's Inspector colours are replaced
                // from here on.
                m_Btn.colors = defaultColorBlock;
            }
        }

        /// <summary>
        /// 鼠标进入
        /// </summary>
        /// <param name="eventData"></param>
        virtual public void OnPointerEnter(PointerEventData eventData)
        {
            if(null != m_Btn && Selectable.Transition.ColorTint == m_Btn.transition)
            {
                // Remembers the normal colour shown before hover so OnPointerExit can copy it back
                // into m_ColorBlock.
                m_NormalColor = m_Btn.colors.normalColor;
                Text text = gameObject.GetComponentInChildren<Text>();
                if(null != text)
                {
                    m_TextColor = text.color;
                    text.color = m_TextHeightColor;
                }
            }
        }

        /// <summary>
        /// 鼠标离开
        /// </summary>
        /// <param name="eventData"></param>
        virtual public void OnPointerExit(PointerEventData eventData)
        {
            if (null != m_Btn && Selectable.Transition.ColorTint == m_Btn.transition)
            {
                // Only the cached block changes; the Button's colors are not reassigned here, so
                // the value reaches the Button only when something next assigns defaultColorBlock
                // to it.
                m_ColorBlock.normalColor = m_NormalColor;
                Text text = gameObject.GetComponentInChildren<Text>();
                if(null != text)
                {
                    // Dark grey (86,86,86) for non-blue buttons whose normal colour differs from
                    // the highlight colour, white in every other case.
                    if(m_Btn.colors.normalColor != m_ColorBlock.highlightedColor && !m_IsBlue)
                    {
                        Color32 color32 = new Color32(86, 86, 86, 255);
                        text.color = color32;
                    }
                    else
                        text.color = m_TextHeightColor;
                }
            }
        }

        /// <summary>
        /// 鼠标点击
        /// </summary>
        /// <param name="eventData"></param>
        virtual public void OnPointerClick(PointerEventData eventData)
        {
        }

        /// <summary>
        /// 获得文本颜色
        /// </summary>
        public Color GetTextColor()
        {
            // Returns the live label colour when a Text was found, otherwise the cached field
            // value.
            if (null != m_Text)
            {
                return m_Text.color;
            }
            else
                return m_TextColor;
        }

        /// <summary>
        /// 设置组件下文本组件
        /// </summary>
        protected virtual void SetChildText(out Text tex)
        {
            tex = null;
            // GetComponentInChildren also checks this GameObject itself, by default skips inactive
            // children, and returns the first match.
            Text texs = gameObject.GetComponentInChildren<Text>();
            if(null !=texs)
            {
                tex = texs;
            }
        }
    }
}
