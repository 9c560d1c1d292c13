/*
 * Unity UI Button with a fixed colour scheme that also recolours its child Text for each selection
 * state and reports clicks to an optional EmSelectableGroup. Start finds the first child Text and
 * remembers its colour as the normal text colour. It then builds the ColorBlock: transparent
 * normal, blue highlight and press, grey disabled. This replaces the serialized selected colour.
 * Transitions call the base tint first, then set the text colour, and clicks notify the group
 * after base click handling.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MinoLix.Game.UIComponent
{
    /// <summary>
    /// Listed in the component menu as UI/HSBtn with sort order 42.
    /// </summary>
    [AddComponentMenu("UI/HSBtn", 42)]
    public class EmBtn : Button
    {
        [SerializeField]
        public bool m_isMol = false;

        [SerializeField]
        Color m_SelectedColor;

        [SerializeField]
        EmSelectableGroup m_Group;

        /// <summary>
        /// m_ColBlock is only filled in Start, so before Start it holds the struct's default
        /// values.
        /// </summary>
        protected ColorBlock m_ColBlock;
        public Color selectedColr
        {
            get { return m_SelectedColor; }
            set { m_SelectedColor = value; }
        }

        public EmSelectableGroup group
        {
            get { return m_Group; }
            set { m_Group = value; }
        }

        public ColorBlock defautColorBlock
        {
            get { return m_ColBlock; }
            set { m_ColBlock = value; }
        }

        Text m_Text;
        public Text textComponent
        {
            get { return m_Text; }
            set { m_Text = value; }
        }

        /// <summary>
        /// White is the fallback text colour when there is no child Text to read from.
        /// </summary>
        private Color m_TextColor = new Color32(255, 255, 255, 255);

        public Color TextColor
        {
            get
            {
                return m_TextColor;
            }
        }

        Sprite m_NormalSprite;
        public Sprite normalSprite
        {
            get { return m_NormalSprite; }
            set { m_NormalSprite = value;}
        }

        protected EmBtn()
        {
        }


        protected override void Start()
        {
            base.Start();

            // The child Text is located before its colour is read. GetTextColor depends on m_Text
            // already being set.
            SetChildText(out m_Text);
            m_TextColor = GetTextColor();

            m_ColBlock.normalColor = new Color32(255, 255, 255, 0);
            m_ColBlock.highlightedColor = new Color32(35, 67, 156, 255);
            m_ColBlock.pressedColor = new Color32(35, 67, 156, 255);
            m_ColBlock.disabledColor = new Color32(200, 200, 200, 128);
            m_ColBlock.colorMultiplier = 1;
            m_ColBlock.fadeDuration = 0.1f;
            // Start overwrites the serialized selected colour with the same blue used for
            // highlight and press.
            m_SelectedColor = new Color32(35, 67, 156, 255);
            // The block is assigned as a whole because ColorBlock is a struct held by value.
            this.colors = m_ColBlock;
        }

        protected override void DoStateTransition(SelectionState state, bool instant)
        {
            base.DoStateTransition(state, instant);
            switch (state)
            {
                case SelectionState.Normal:
                    // Transitions can run before Start, for example when the component is enabled,
                    // while m_Text is still null. Each branch therefore checks it.
                    if (m_Text != null)
                    {
                        // Normal restores the colour the text had at Start. Highlighted and
                        // Pressed use white, and Disabled and any other state use dark grey
                        // (86,86,86).
                        m_Text.color = m_TextColor;
                    }
                    break;
                case SelectionState.Highlighted:
                    if (m_Text != null)
                    {
                        m_Text.color = new Color32(255, 255, 255, 255);
                    }
                    break;
                case SelectionState.Pressed:
                    if (m_Text != null)
                    {
                        m_Text.color = new Color32(255, 255, 255, 255);
                    }
                    break;
                case SelectionState.Disabled:
                    if (m_Text != null)
                    {
                        m_Text.color = new Color32(86, 86, 86, 255);
                    }
                    break;
                default:
                    if (m_Text != null)
                    {
                        m_Text.color = new Color32(86, 86, 86, 255);
                    }
                    break;
            }
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);
            if(m_Group != null)
            {
                // The group is notified after base handling, whatever the base did with the click.
                m_Group.NotifyBtnOn(this);
            }
        }

        protected virtual void SetChildText(out Text tex)
        {
            tex = null;
            // GetComponentInChildren also checks this GameObject itself, and takes the first Text
            // it finds. The method is virtual so a subclass can pick a different Text.
            Text t = gameObject.GetComponentInChildren<Text>();
            if (t != null)
            {
                tex = t;
            }
        }

        protected virtual Color GetTextColor()
        {
            // Falls back to the stored default colour when no Text was found.
            if(m_Text != null)
                return m_Text.color;
            return m_TextColor;
        }
    }
}
