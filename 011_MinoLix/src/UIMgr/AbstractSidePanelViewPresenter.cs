/*
 * A ViewPresenter for side panels. After base initialisation it walks up to the root of its
 * transform hierarchy and takes that object's Canvas. It reads and writes its size through the
 * first child's RectTransform, which it looks up once and caches.
 */
using MinoLix.SidePanel;
using UnityEngine;

namespace MinoLix.UIMgr
{
    public class AbstractSidePanelViewPresenter : ViewPresenter{
        public SidePanelItem SidePanelItem {
            // Callers can assign the item, but only this class and its subclasses can read it.
            protected get;
            set;
        }

        protected override void PostInit()
        {
            base.PostInit();
            InitCanvas(base.transform);
        }

        /// <summary>
        /// Recurses up the parents until it reaches the root; m_Canvas is set only from the root,
        /// and is null when the root has no Canvas.
        /// </summary>
        public virtual void InitCanvas(Transform tran)
        {
            if (tran.parent != null)
            {
                InitCanvas(tran.parent);
            }
            else
            {
                m_Canvas = tran.GetComponent<Canvas>();
            }
        }

        public override Vector2 GetSize()
        {
            if (m_objTransform == null)
            {
                // The first child must exist and be a RectTransform; otherwise the cast yields
                // null and reading sizeDelta throws.
                m_objTransform = this.gameObject.transform.GetChild(0) as RectTransform;
            }
            return m_objTransform.sizeDelta;
        }

        public virtual void SetSize(Vector2 size)
        {
            if (m_objTransform == null)
            {
                m_objTransform = this.gameObject.transform.GetChild(0) as RectTransform;
            }
            m_objTransform.sizeDelta = size;
        }
    }
}
