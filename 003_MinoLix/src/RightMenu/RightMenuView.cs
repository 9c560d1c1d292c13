/*
 * Shows a context menu whose title and items come from a RightMenuContent model, rebuilt from
 * prefabs each time the view is shown. PreShow clears the old rows, and CreateMenuItem builds each
 * row, recursing into nested sub-menus that open on hover. Leaf rows run their action with the
 * model's data and then close the menu. A mouse press outside the view also closes it. The
 * position helpers clamp both the menu and its sub-menus to the canvas.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.UIMgr;
using MinoLix.Game.RightMenu;
using System.Collections.Generic;

namespace MinoLix.RightMenu
{
    class RightMenuView : ViewPresenter
    {
        #region seen objs
        GameObject m_objMenuContent;
        /// <summary>
        /// Loaded from Resources on first use and cached; serves as the panel for each sub-menu.
        /// </summary>
        GameObject MenuContent
        {
            get
            {
                if(m_objMenuContent != null)
                {
                    return m_objMenuContent;
                }
                m_objMenuContent = Resources.Load<GameObject>("Prefab/UI/SubUI/RightMenuContent");
                return m_objMenuContent;
            }
        }

        GameObject m_objMenuItem;
        /// <summary>
        /// Cached prefab for one menu row; it needs children named Child and Attach and a Text
        /// somewhere below it.
        /// </summary>
        GameObject MenuItem
        {
            get
            {
                if(m_objMenuItem != null)
                {
                    return m_objMenuItem;
                }
                m_objMenuItem = Resources.Load<GameObject>("Prefab/UI/SubUI/RightMenuItem");
                return m_objMenuItem;
            }
        }

        #endregion
        #region binding
        [SerializeField]
        protected GameObject m_BaseMenu;

        [SerializeField]
        protected Text m_txtTitle;
        #endregion

        protected override void PreShow()
        {
            base.PreShow();

            // Runs backwards so each DestroyImmediate removes the last child and the remaining
            // indices stay valid.
            for(int i = m_BaseMenu.transform.childCount - 1; i > -1; i--)
            {
                Object.DestroyImmediate(m_BaseMenu.transform.GetChild(i).gameObject);
            }

            // If the model is not a RightMenuContent, the menu stays empty and the title is left
            // unchanged.
            RightMenuContent content = m_Model.Cast<RightMenuContent>();
            if (content != null)
            {
                m_txtTitle.text = content.GetTitle();
                List<RightMenuItem> items = content.GetMenuItems();
                for (int i = 0; i < items.Count; i++)
                {
                    CreateMenuItem(items[i], m_BaseMenu.transform);
                }
            }
        }

        protected override Vector2 ValidPosition(Vector2 vPos)
        {
            RightMenuContent model = m_Model.Cast<RightMenuContent>();
            vPos = VaildPositionByMainRightMenuContent(vPos, model);
            return vPos;
        }

        public override bool OnLButtonDown(Vector3 pos)
        {
            return CommonTest(pos, true);
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            return CommonTest(pos, false);
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            return CommonTest(pos, true);
        }

        public override bool OnRButtonUp(Vector3 pos)
        {
            return CommonTest(pos, false);
        }

        public override bool OnMButtonDown(Vector3 pos)
        {
            return CommonTest(pos, true);
        }

        public override bool OnMButtonUp(Vector3 pos)
        {
            return CommonTest(pos, false);
        }

        public void SetModel(UIModel model)
        {
            m_Model = model;
        }

        /// <summary>
        /// Returns true when the point lies over this view, so the event counts as handled. A press
        /// outside (bHide true) hides the menu, while a release outside only returns false.
        /// </summary>
        protected bool CommonTest(Vector3 vPos, bool bHide)
        {
            if (ScreenPointTest(m_objTransform, vPos))
            {
                return true;
            }
            else
            {
                if (bHide)
                {
                    m_Model.Cast<RightMenuContent>().Hide();
                }
                return false;
            }
        }

        protected void CreateMenuItem(RightMenuItem item, Transform parent)
        {
            GameObject menuItem = GameObject.Instantiate(MenuItem);
            // With worldPositionStays false, the row takes its place from the parent's layout
            // instead of keeping the prefab's world transform.
            menuItem.transform.SetParent(parent, false);

            item.SetItemObj(menuItem);

            menuItem.GetComponentInChildren<Text>(true).text = item.GetContent();

            GameObject goFolderButton = menuItem.transform.Find("Child").gameObject;
            SubMenuContent childContent = item.ChildMenuContent;
            // An item with a child menu becomes a folder row. Its sub-panel is built under Attach,
            // filled by calling this method recursively, and hidden. It is shown only while the
            // pointer is over the row.
            if (childContent != null)
            {
                goFolderButton.SetActive(true);
                GameObject goAttachPanel = menuItem.transform.Find("Attach").gameObject;

                GameObject subItemPanel = GameObject.Instantiate(MenuContent);
                // The panel is stored on the child content so the sub-menu position check can
                // later read its GridLayoutGroup.
                childContent.ContentPanel = subItemPanel;
                subItemPanel.transform.SetParent(goAttachPanel.transform, false);

                if (childContent != null)
                {
                    List<RightMenuItem> subItems = childContent.GetMenuItems();
                    for (int i = 0; i < subItems.Count; i++)
                    {
                        CreateMenuItem(subItems[i], subItemPanel.transform);
                    }
                }

                subItemPanel.SetActive(false);
                UIEventListener uilistener1 = UIEventListener.Get(menuItem);
                // OnMouseEnter and OnMouseLeave read this array by position: the item at 0 and the
                // panel at 1.
                uilistener1.m_UserData = new object[] {item, subItemPanel };
                uilistener1.onEnter = OnMouseEnter;
                uilistener1.onExit = OnMouseLeave;
            }
            else
            {
                goFolderButton.SetActive(false);

                // Leaf rows react only to clicks, and folder rows get no click handler.
                UIEventListener uilistener = UIEventListener.Get(menuItem);
                uilistener.m_UserData = item;
                uilistener.onClick = OnClickMenuItem;
            }
            
        }

        protected void OnClickMenuItem(GameObject obj)
        {
            RightMenuItem item = obj.GetComponent<UIEventListener>().m_UserData as RightMenuItem;

            RightMenuContent content = m_Model.Cast<RightMenuContent>();
            // The action receives the model's data, and the menu is hidden afterwards whatever the
            // item did.
            item.Execute(content.GetData());
            m_Model.Cast<RightMenuContent>().Hide();
        }

        protected void OnMouseEnter(GameObject obj)
        {
            object[] param = obj.GetComponent<UIEventListener>().m_UserData as object[];

            RightMenuItem parentItem = param[0] as RightMenuItem;
            GameObject subItemPanel = param[1] as GameObject;

            RectTransform rTransform = subItemPanel.GetComponent<RectTransform>();
            // The panel is repositioned each time before it becomes visible, so the current canvas
            // size and active item count are used.
            rTransform.position = VaildPositionBySubRightMenuContent(rTransform.position, parentItem.ChildMenuContent as SubMenuContent);

            subItemPanel.SetActive(true);
        }

        protected void OnMouseLeave(GameObject obj)
        {
            object[] param = obj.GetComponent<UIEventListener>().m_UserData as object[];

            GameObject subItemPanel = param[1] as GameObject;

            subItemPanel.SetActive(false);
        }

        #region valid
        /// <summary>
        /// Example: with cells of 150 x 30 and 4 active items, the panel height is 130. A point
        /// whose x lies beyond the canvas width minus 150 moves left by 150 plus the main menu
        /// width plus 5. Then x is clamped to [0, canvas width minus main menu width] and y to
        /// [130, canvas height].
        /// </summary>
        Vector2 VaildPositionBySubRightMenuContent(Vector2 vPos, SubMenuContent menu)
        {
            GridLayoutGroup glayout = menu.ContentPanel.GetComponent<GridLayoutGroup>();
            float currectSubMenuPanelHeight = glayout.cellSize.y * menu.GetActiveMenuCont() + 10;

            Vector2 vSize = m_BaseMenu.GetComponent<RectTransform>().sizeDelta;
            Vector2 vCanvasSize = CanvasSize();
            if(vPos.x > vCanvasSize.x - glayout.cellSize.x)
            {
                vPos.x -= glayout.cellSize.x + vSize.x + 5;
            }
            vPos.x = Mathf.Clamp(vPos.x, 0, vCanvasSize.x - vSize.x);

            vPos.y = Mathf.Clamp(vPos.y, currectSubMenuPanelHeight, vCanvasSize.y);
            return vPos;
        }

        Vector2 VaildPositionByMainRightMenuContent(Vector2 vPos, RightMenuContent menu)
        {
            float titleSize = m_txtTitle.transform.parent.GetComponent<RectTransform>().sizeDelta.y;

            GridLayoutGroup glayout = m_BaseMenu.GetComponent<GridLayoutGroup>();
            // Example: a 30-high title and 5 active rows of height 30 give 30 + 150 + 10 = 190 as
            // the lowest allowed y. x is clamped so the view's width fits inside the canvas.
            float menuCountSize = glayout.cellSize.y * menu.GetActiveMenuCont();

            float vOffsetY = titleSize + menuCountSize + 10;

            Vector2 vSize = GetSize();
            Vector2 vCanvasSize = CanvasSize();

            vPos.x = Mathf.Clamp(vPos.x, 0, vCanvasSize.x - vSize.x);
            vPos.y = Mathf.Clamp(vPos.y, vOffsetY, vCanvasSize.y);

            return vPos;
        }
        #endregion
        
    }
}
