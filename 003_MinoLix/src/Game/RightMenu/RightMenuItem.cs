/*
 * One menu entry: its label, click callback, active flag, the view object assigned to it, and an
 * optional sub-menu that is created on the first AddChild.
 */
namespace MinoLix.Game.RightMenu
{
    using UnityEngine;

    public class RightMenuItem
    {
        public RightMenuItem(string imagePath, string content, OnClickMenuItem callback)
        {
            m_strContent = content;
            m_cbExecute = callback;
        }

        public void AddChild(RightMenuItem item)
        {
            // The sub-menu is created lazily, so items without children keep ChildMenuContent
            // null.
            if (ChildMenuContent == null)
            {
                ChildMenuContent = new SubMenuContent();
            }
            ChildMenuContent.AddItem(item);
        }

        public string GetContent()
        {
            // A null or empty label falls back to a fixed placeholder.
            if (!string.IsNullOrEmpty(m_strContent))
            {
                return m_strContent;
            }
            return "Unnamed";
        }

        public void Execute(RightMenuParamter data)
        {
            // Items that only group a sub-menu are created with a null callback, so Execute does
            // nothing for them.
            if (m_cbExecute != null)
            {
                m_cbExecute(data);
            }
        }

        public void SetItemObj(GameObject obj)
        {
            m_ItemObj = obj;
        }

        public GameObject GetItemObj()
        {
            return m_ItemObj;
        }

        /// <summary>
        /// This flag is separate from the active state of the GameObject returned by GetItemObj.
        /// </summary>
        public bool GetActive()
        {
            return m_IsActive;
        }

        public void SetActive(bool isActive)
        {
            m_IsActive = isActive;
        }

        public SubMenuContent ChildMenuContent { get; set; }

        private string m_strContent;
        private OnClickMenuItem m_cbExecute;
        private GameObject m_ItemObj;
        private bool m_IsActive = true;
    }
}
