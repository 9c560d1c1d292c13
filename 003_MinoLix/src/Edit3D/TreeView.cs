/*
 * Builds a clickable category tree in the UI. Each TreeView node owns its own instantiated copy of
 * a prefab, its child nodes and, for category nodes, a grid panel holding the children's objects.
 * The constructor wires the copy's click, enter and exit events to the Click, Hover and Exite
 * handlers, passing the node as sender. AddItem creates a child under this node, stores the goods
 * category on it and resizes the grid panel to fit. ShowChildItems toggles that panel to expand or
 * collapse the branch.
 */
using MinoLix.DatabaseTableObj;
using MinoLix.Tool;
using MinoLix.UIMgr;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.Edit3D
{
    public class TreeView
    {
        /// <summary>
        /// Child nodes in insertion order; AddItem appends here, and the grid panel height is
        /// derived from the count.
        /// </summary>
        public List<TreeView> Items = new List<TreeView>();

        /// <summary>  
        /// 节点标题  
        /// </summary>  
        private string header;
        /// <summary>  
        /// Gets or sets 节点标题  
        /// </summary>  
        public string Header
        {
            get { return header; }
            set
            {
                header = value;
                // text is null for nodes made with the parameterless constructor or whose prefab
                // lacks the components, so then only the field is set.
                if (text != null)
                {
                    text.text = header;
                }
            }
        }

        /// <summary>  
        /// 物件  
        /// </summary>  
        public RectTransform RectTra;

        /// <summary>  
        /// 格子的父节点  
        /// </summary>  
        public TreeView Parent;

        public Button button;
        /// <summary>  
        /// 文本  
        /// </summary>  
        private Text text;

        /// <summary>  
        /// 物件  
        /// </summary>  
        public GameObject go;
        public GameObject CatSubPanel;

        public GoodsCategory categoryObj;

        public NewCupboardGoods categoryObjs;

        public PagerList<GoodsItem> Pager;

        public EventHandler Click;

        public EventHandler Hover;

        public EventHandler Exite;


        /// <summary>  
        /// Defines the <see cref="SelectedEventHandler" />  
        /// 指定选择EventHandler  
        /// </summary>
        public delegate void SelectedEventHandler(object sender, EventArgs args);

        /// <summary>  
        /// Defines the <see cref="UnselectedEventHandler" />  
        /// 指定未选择EventHandler  
        /// </summary>  
        public delegate void UnselectedEventHandler(object sender, EventArgs args);

        public SelectedEventHandler Selected;
        public UnselectedEventHandler Unselected;

        public class ClickEventArgs : EventArgs
        {
            public ClickEventArgs() : base() { }
        }
        public class HoverEventArgs : EventArgs
        {
            public HoverEventArgs() : base() { }
        }
        public class ExiteEventArgs : EventArgs
        {
            public ExiteEventArgs() : base() { }
        }

        /// <summary>  
        /// Defines the <see cref="SelectedEventArgs" />  
        /// 指定选择EventArgs  
        /// </summary>  
        public class SelectedEventArgs : EventArgs
        {
            public SelectedEventArgs() : base() { }
        }

        /// <summary>  
        /// Defines the <see cref="UnselectedEventArgs" />  
        /// 指定未选择EventArgs  
        /// </summary>  
        public class UnselectedEventArgs : EventArgs
        {
            public UnselectedEventArgs() : base() { }
        }

        public TreeView() { }

        public TreeView(GameObject obj, TreeView parent)
        {
            Parent = parent;
            // Each node clones the given prefab, so every node owns its own UI object.
            go = UnityEngine.Object.Instantiate(obj);

            // A missing RectTransform, Button or Text is logged instead of thrown. Steps after the
            // failing one are skipped, so event wiring may be absent.
            try
            {
                RectTra = go.GetComponent<RectTransform>();
                button = go.GetComponent<Button>();
                text = button.GetComponentInChildren<Text>();
                // Header is still unset here, so the label takes the field's default; assign
                // Header afterwards to show a title.
                text.text = Header;
                UIEventListener.Get(go).onClick = OnClick;
                UIEventListener.Get(go).onEnter = OnHover;
                UIEventListener.Get(go).onExit = OnExite;
            }
            catch (Exception e)
            {
                Debug.Log("don't have Button or Text Component " + e.Message);
            }

            if (parent != null)
            {
                // The parent's CatSubPanel must already be set. Scale is reset to one because
                // SetParent keeps world scale by default, which can change localScale.
                go.transform.SetParent(parent.CatSubPanel.transform);
                RectTra.localScale = Vector3.one;
            }
        }

        public TreeView AddItem(GameObject obj, GameObject panelObj, GoodsCategory category)
        {
            // Only a node that itself has a category looks up its grid panel, which starts at one
            // 30-unit row before the child is added.
            if (categoryObj != null)
            {
                CatSubPanel = go.GetComponentInChildren<GridLayoutGroup>().gameObject;
                CatSubPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(80, 30);
            }
            TreeView tv = new TreeView(obj, this);
            tv.categoryObj = category;
            Items.Add(tv);
            if (categoryObj != null)
            {
                // Height becomes 30 per child at width 80; for example, the third child gives
                // 80x90. Children not on level 1 and not marked IsEnd get a 6x8 IndicateImage.
                CatSubPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(80, Items.Count * 30);
                if (tv.categoryObj.Level != 1 && tv.categoryObj.IsEnd != 1)
                {
                    tv.go.transform.Find("IndicateImage").GetComponent<RectTransform>().sizeDelta = new Vector2(6, 8);
                }
            }
            return tv;
        }

        public TreeView AddItem(GameObject obj, GameObject panelObj, NewCupboardGoods category)
        {
            // Same steps as the GoodsCategory overload, keyed on categoryObjs of type
            // NewCupboardGoods.
            if (categoryObjs != null)
            {
                CatSubPanel = go.GetComponentInChildren<GridLayoutGroup>().gameObject;
                CatSubPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(80, 30);
            }
            TreeView tv = new TreeView(obj, this);
            tv.categoryObjs = category;
            Items.Add(tv);
            if (categoryObjs != null)
            {
                CatSubPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(80, Items.Count * 30);
                if (tv.categoryObjs.Level != 1 && tv.categoryObjs.IsEnd != 1)
                {
                    tv.go.transform.Find("IndicateImage").GetComponent<RectTransform>().sizeDelta = new Vector2(6, 8);
                }
            }
            return tv;
        }

        protected void OnClick(GameObject obj)
        {
            if (Click != null)
            {
                Click(this, new ClickEventArgs());
            }
        }

        protected void OnHover(GameObject obj)
        {
            if (Hover != null)
            {
                // Hover and exit also pass a ClickEventArgs instance.
                Hover(this, new ClickEventArgs());
            }
        }

        protected void OnExite(GameObject obj)
        {
            if (Exite != null)
            {
                Exite(this, new ClickEventArgs());
            }
        }

        public bool HasChildItems()
        {
            // Null and empty Items both count as no children.
            if (Items == null || Items.Count == 0)
            {
                return false;
            }

            return true;
        }

        private float CalculateHoverTime(Rect rect, Vector3 mousePos)
        {
            // Zero while the mouse is inside the rect. Otherwise it is the vertical distance from
            // the rect's centre line divided by 50; for example, yMin 100, yMax 200 and mouse y
            // 250 give |150−250|/50 = 2.
            if (rect.Contains(mousePos))
            {
                return 0;
            }

            float y = (rect.yMin + rect.yMax) * .5f;
            float x = mousePos.y;
            return Mathf.Abs(y - x) / 50f;
        }

        public void ShowChildItems(bool isShow)
        {
            // Needs CatSubPanel, which AddItem assigns only on nodes that have a category.
            CatSubPanel.SetActive(isShow);
        }
    }
}
