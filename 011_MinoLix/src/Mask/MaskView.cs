/*
 * A ViewPresenter whose mouse, scroll and key handlers all ignore their arguments, do nothing and
 * return true. What that true result means is decided by the code that calls these overrides, not
 * here.
 */
using UnityEngine;
using MinoLix.UIMgr;
using MinoLix.Tool;

namespace MinoLix.Mask
{
    public class MaskView : ViewPresenter
    {
        // Interface 
        public override bool OnLButtonDown(Vector3 pos)
        {
            // The pos argument is never read, and no handler below reads its arguments either.
            return true;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            return true;
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            return true;
        }

        public override bool OnRButtonUp(Vector3 pos)
        {
            return true;
        }

        public override bool OnMButtonDown(Vector3 pos)
        {
            return true;
        }

        public override bool OnMButtonUp(Vector3 pos)
        {
            return true;
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            return true;
        }

        public override bool OnMouseScroll(float delta)
        {
            return true;
        }

        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            return true;
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            return true;
        }

        public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
        {
            return true;
        }
    }
}
