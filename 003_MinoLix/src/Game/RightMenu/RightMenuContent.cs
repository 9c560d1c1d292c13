/*
 * Base for context menus. A subclass builds its item tree in its constructor through AddItem:
 * top-level items go into m_MenuItems, and items given a parent go into that parent's sub-menu
 * instead. Show stores the parameter and binds this model to the right-menu view. It then calls
 * the PreShow hook, places the view at the mouse position and shows it. Subclasses that override
 * Show call base.Show before touching their items.
 */
namespace MinoLix.Game.RightMenu
{
    using MinoLix.Core;
    using MinoLix.RightMenu;
    using MinoLix.Tool;
    using MinoLix.UIMgr;
    using PritaDex.Utility;
    using System.Collections.Generic;
    using UnityEngine;

    public abstract class RightMenuContent : UIModel
    {
        /// <summary>
        /// Returns the new item so a subclass can keep it in a field or pass it as the parent of
        /// later items. With a parent, the item is added only to that parent's sub-menu and not to
        /// m_MenuItems.
        /// </summary>
        protected RightMenuItem AddItem(string imagePath, string content, OnClickMenuItem callback, RightMenuItem parent = null)
        {
            RightMenuItem item = new RightMenuItem(imagePath, content, callback);
            if (parent == null)
            {
                StaticFuncs.ListAddUnique<RightMenuItem>(ref m_MenuItems, item);
            }
            else
            {
                parent.AddChild(item);
            }
            return item;
        }

        public void AddItem(RightMenuItem item)
        {
            StaticFuncs.ListAddUnique<RightMenuItem>(ref m_MenuItems, item);
        }

        public virtual void PreShow(RightMenuParamter value)
        {
        }

        public virtual void Show(RightMenuParamter value)
        {
            m_MenuData = value;
            // The model is set on the view before PreShow runs, so PreShow overrides already find
            // this model bound when they execute.
            TSingleton<UIController>.Instance().GetView<MinoLix.RightMenu.RightMenuView>().SetModel(this);
            PreShow(value);
            Vector2 mousePos = TSingleton<InputController>.Instance().GetMousePos();
            TSingleton<UIHelper>.Instance().SetViewPosition<MinoLix.RightMenu.RightMenuView>(mousePos);
            TSingleton<UIHelper>.Instance().ShowRightMenuView(true);
        }

        public virtual void Hide()
        {
            TSingleton<UIHelper>.Instance().ShowRightMenuView(false);
        }

        public RightMenuParamter GetData()
        {
            return m_MenuData;
        }

        public List<RightMenuItem> GetMenuItems()
        {
            // Returns a new list, so callers can change the result without altering m_MenuItems.
            List<RightMenuItem> list = new List<RightMenuItem>();
            list.AddRange(m_MenuItems);
            return list;
        }

        public int GetMenuCount()
        {
            return m_MenuItems.Count;
        }

        /// <summary>
        /// Counts only top-level items whose m_IsActive flag is set; items inside sub-menus are not
        /// counted.
        /// </summary>
        public int GetActiveMenuCont()
        {
            int num = 0;
            for (int i = 0; i < m_MenuItems.Count; i++)
            {
                if (m_MenuItems[i].GetActive())
                {
                    num++;
                }
            }
            return num;
        }

        public void SetTitle(string strTitle)
        {
            m_strTitle = strTitle;
        }

        public string GetTitle()
        {
            return m_strTitle;
        }

        protected List<RightMenuItem> m_MenuItems = new List<RightMenuItem>();
        protected RightMenuParamter m_MenuData;
        /// <summary>
        /// Title used until SetTitle is called.
        /// </summary>
        protected string m_strTitle = "None";
    }
}
