/*
 * A UIWindowBase component whose overrides only call the base behaviour. AddAnimation attaches it
 * to a GameObject, and IsSHow toggles it.
 */
using MinoLix.Tool;
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.Tool
{
    public class WindowAnimation : UIWindowBase
    {

        /// <summary>
        /// Reuses a component already on obj, so calling this twice does not add a second one.
        /// </summary>
        public static WindowAnimation AddAnimation(GameObject obj)
        {
            var animation = obj.GetComponent<WindowAnimation>();
            if (animation == null)
            {
                animation = obj.AddComponent<WindowAnimation>();
            }

            return animation;
        }

        /// <summary>
        /// Toggles on the object's own activeSelf, not on its parents' state: an active object is
        /// hidden and an inactive one is shown.
        /// </summary>
        public void IsSHow()
        {
            if (this.gameObject.activeSelf)
            {
                Hide();
            }
            else
            {
                Show();
            }
        }

        public override void Show()
        {
            base.Show();
        }

        public override void Hide()
        {
            base.Hide();
        }


        protected override void Initialize()
        {
            base.Initialize();
        }
        public override void OnHided()
        {
            base.OnHided();
        }
        public override void OnShowed()
        {
            base.OnShowed();
        }

    }
}
