/*
 * Gives a dropdown item a hover highlight. On pointer enter its Text turns white and the Toggle's
 * target graphic turns blue; on exit both return to grey text on a light background.
 */
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.UIEvent
{
    public class DropDownEvent : MonoBehaviour
    {
        Color32 txtNormalColor = new Color32(86, 86, 86, 255);
        Color32 txtHeightColor = new Color32(255, 255, 255, 255);

        Color32 bgNormalColor = new Color32(245, 245, 245, 255);
        Color32 bgHoverColor = new Color32(59, 94, 194, 255);

        Toggle tgl;
        Text text;

        // Use this for initialization
        void Start()
        {
            // Adds the listener before wiring onEnter and onExit. The object also needs a Toggle
            // and a child Text; without them, tgl or text stays null and the handlers throw.
            this.gameObject.AddComponent<UIEventListener>();
            tgl = gameObject.GetComponent<Toggle>();
            text = this.gameObject.GetComponentInChildren<Text>();
            UIEventListener.Get(this.gameObject).onEnter = OnEnter;
            UIEventListener.Get(this.gameObject).onExit = OnExit;
        }

        void OnEnter(GameObject obj)
        {
            text.color = txtHeightColor;
            tgl.targetGraphic.color = bgHoverColor;
        }
        void OnExit(GameObject obj)
        {
            text.color = txtNormalColor;
            tgl.targetGraphic.color = bgNormalColor;
        }
    }
}
