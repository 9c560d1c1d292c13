/*
 * Keeps one shared record per button object, made of its cached sprites and its current state,
 * which lasts across calls from any group. Callers pass a group as an array, and every index
 * refers to a position in that array. AddButtonGroupSpriteCatch should run before any state
 * change. A button that was never cached gets an empty record, so any state sets its image's
 * sprite to null. Each state change goes through SetState, which stores the state and then swaps
 * the sprite, and GetCurrentSelecteds reads those stored states back.
 */
using System.Collections.Generic;
using MinoLix.Core;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.Tool
{
    /// <summary>
    /// Selection look of a group of buttons: each button is normal, highlighted (selected) or
    /// disabled, shown by swapping its image to the sprite cached for that state.
    /// </summary>
    public class ButtonSelected : TSingleton<ButtonSelected>
    {
        private enum ButtonState
        {
            Normal,
            HighLight,
            Disable,
        }

        private class ButtonLook
        {
            public Sprite Normal;
            public Sprite HighLight;
            public Sprite Disable;
            public ButtonState State = ButtonState.Normal;
        }

        /// <summary>
        /// Entries are never removed, so a destroyed button keeps its record.
        /// </summary>
        private Dictionary<GameObject, ButtonLook> m_dicLooks = new Dictionary<GameObject, ButtonLook>();

        /// <summary>
        /// Caches each button's normal sprite and the highlighted and disabled sprites of its
        /// sprite swap.
        /// </summary>
        public void AddButtonGroupSpriteCatch(GameObject[] buttons)
        {
            foreach (GameObject go in buttons)
            {
                if (go == null)
                {
                    continue;
                }
                Button btn = go.GetComponent<Button>();
                Image img = go.GetComponent<Image>();
                // A fresh record each time, so caching a button again resets its state to Normal.
                ButtonLook look = new ButtonLook();
                // The sprite comes from the image as it is now; if the button is highlighted when
                // cached, the highlight sprite becomes its normal one.
                look.Normal = img != null ? img.sprite : null;
                if (btn != null)
                {
                    look.HighLight = btn.spriteState.highlightedSprite;
                    look.Disable = btn.spriteState.disabledSprite;
                }
                m_dicLooks[go] = look;
            }
        }

        /// <summary>
        /// With bMulti false the other buttons of the group go back to normal.
        /// </summary>
        public void SetButtonImgHighLight(GameObject[] buttons, int index, bool bMulti)
        {
            // Example: with buttons A, B and C and B highlighted, calling with index 2 and bMulti
            // false turns B normal and highlights C; disabled buttons are untouched because only
            // HighLight is checked.
            if (!bMulti)
            {
                for (int i = 0; i < buttons.Length; i++)
                {
                    if (i != index && GetLook(buttons[i]).State == ButtonState.HighLight)
                    {
                        SetState(buttons[i], ButtonState.Normal);
                    }
                }
            }
            // An index outside the array throws here.
            SetState(buttons[index], ButtonState.HighLight);
        }

        public void SetButtonImgNormal(GameObject[] buttons, int index)
        {
            SetState(buttons[index], ButtonState.Normal);
        }

        /// <summary>
        /// A disabled button loses its selection; enabling makes it normal again and leaves an
        /// enabled one as it is.
        /// </summary>
        public void SetButtonImgDisable(GameObject[] buttons, int index, bool bDisable)
        {
            GameObject go = buttons[index];
            Button btn = go.GetComponent<Button>();
            if (btn != null)
            {
                btn.interactable = !bDisable;
            }
            if (bDisable)
            {
                // The Disable state replaces HighLight, which is how a disabled button drops out
                // of GetCurrentSelecteds.
                SetState(go, ButtonState.Disable);
            }
            else if (GetLook(go).State == ButtonState.Disable)
            {
                SetState(go, ButtonState.Normal);
            }
        }

        public int[] GetCurrentSelecteds(GameObject[] buttons)
        {
            List<int> selecteds = new List<int>();
            for (int i = 0; i < buttons.Length; i++)
            {
                // Selection is read from the stored state, not from the sprite shown.
                if (GetLook(buttons[i]).State == ButtonState.HighLight)
                {
                    selecteds.Add(i);
                }
            }
            return selecteds.ToArray();
        }

        private ButtonLook GetLook(GameObject go)
        {
            ButtonLook look;
            // A missing record is created and stored, so even a query adds an uncached button.
            if (!m_dicLooks.TryGetValue(go, out look))
            {
                look = new ButtonLook();
                m_dicLooks[go] = look;
            }
            return look;
        }

        private void SetState(GameObject go, ButtonState state)
        {
            ButtonLook look = GetLook(go);
            // The state is stored before the image check, so a button without an Image still
            // tracks its selection.
            look.State = state;
            Image img = go.GetComponent<Image>();
            if (img == null)
            {
                return;
            }
            switch (state)
            {
                case ButtonState.HighLight:
                    // Without a swap sprite the normal sprite is shown, so the state changes but
                    // the look doesn't.
                    img.sprite = look.HighLight != null ? look.HighLight : look.Normal;
                    break;
                case ButtonState.Disable:
                    img.sprite = look.Disable != null ? look.Disable : look.Normal;
                    break;
                default:
                    img.sprite = look.Normal;
                    break;
            }
        }
    }
}
