/*
 * Makes one Button in an Inspector-assigned list look selected and resets the others. NotifyBtnOn
 * walks the list once. Under colour tint, the chosen Button gets a navy normal colour and a white
 * label; under sprite swap it gets its highlighted sprite. Every other entry gets its EmButton's
 * default colour block and label colour, or its normal sprite. Buttons with other transition modes
 * are left untouched.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using System;

namespace MinoLix.Game.UIComponent
{
    /// <summary>
    /// 自定义选择按钮组
    /// </summary>
    [AddComponentMenu("UI/Selectable Group", 43)]
    [DisallowMultipleComponent]
    [Serializable]
    public class EmSelectableGroup : UIBehaviour
    {
        [SerializeField]
        UnityEngine.UI.Button[] m_hsBtn;
        /// <summary>
        /// Normal colour for the chosen colour-tint button; highlight, press, disabled, multiplier
        /// and fade are copied from its EmButton's default block.
        /// </summary>
        Color m_SelectedColor = new Color32(35, 67, 156, 255);

        /// <summary>
        /// Protected, so code outside subclasses cannot create the component with new; Unity
        /// creates it instead.
        /// </summary>
        protected EmSelectableGroup() { }

        /// <summary>
        /// 通知Button的点击
        /// </summary>
        public void NotifyBtnOn(UnityEngine.UI.Button btn)
        {
            for (int i = 0; i < m_hsBtn.Length; i++)
            {
                // Null slots in the serialized array are skipped.
                if (m_hsBtn[i] == null)
                    continue;
                // Each listed Button needs an EmButton on the same GameObject, because both the
                // selected and reset paths read its default block, text or sprite without a null
                // check.
                MinoLix.Game.UIComponent.EmButton button = m_hsBtn[i].GetComponent<MinoLix.Game.UIComponent.EmButton>();
                // Reference comparison: a btn that is not in the list selects nothing, but every
                // listed button is still reset.
                if(m_hsBtn[i] == btn)
                {
                    switch(btn.transition)
                    {
                        case UnityEngine.UI.Selectable.Transition.ColorTint:
                        {
                            btn.colors = new ColorBlock(){
                                normalColor = m_SelectedColor,
                                highlightedColor = button.defaultColorBlock.highlightedColor,
                                pressedColor = button.defaultColorBlock.pressedColor,
                                disabledColor = button.defaultColorBlock.disabledColor,
                                colorMultiplier = button.defaultColorBlock.colorMultiplier,
                                fadeDuration = button.defaultColorBlock.fadeDuration
                            };
                            //设置文本颜色
                            if(null != button.textComponent)
                        {
                            Color32 color32 = new Color32(255, 255, 255, 255);
                            button.textComponent.color = color32;
                        }
                        }
                            break;
                        case UnityEngine.UI.Selectable.Transition.SpriteSwap:
                        {
                            btn.image.overrideSprite = btn.spriteState.highlightedSprite;
                        }
                            break;
                    }
                }
                else
                {
                    switch(m_hsBtn[i].transition)
                    {
                        case UnityEngine.UI.Selectable.Transition.ColorTint:
                        {
                            m_hsBtn[i].colors = button.defaultColorBlock;
                            if(null != button.textComponent)
                        {
                            button.textComponent.color = button.GetTextColor();
                        }
                        }
                            break;
                        case UnityEngine.UI.Selectable.Transition.SpriteSwap:
                        m_hsBtn[i].image.overrideSprite = button.normalSprite;
                            break;
                    }
                }
            }
        }
    }
}
