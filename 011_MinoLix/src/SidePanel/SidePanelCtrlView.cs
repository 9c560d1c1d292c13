/*
 * Builds side panel items for SidePanelCtrl. It instantiates the item prefab from Resources,
 * attaches it to the left or right background, sizes it to the sub view plus the title bar, and
 * moves the sub view into the item's content area. It also exposes the Canvas on its own
 * GameObject.
 */
using UnityEngine;
using MinoLix.UIMgr;

namespace MinoLix.SidePanel
{
	/// <summary>
	/// 侧边UI控制器
	/// </summary>
	public class SidePanelCtrlView : ViewPresenter
	{
		#region 私有变量
		//背景
		[SerializeField]
		protected GameObject m_BgPanel;
		//左侧背景
		[SerializeField]
		protected GameObject m_LeftBgPanel;
		//右侧背景
		[SerializeField]
		protected GameObject m_RightBgPanel;
		#endregion

		void Start()
		{
			
		}

		/// <summary>
		/// 获得Canvas组件
		/// </summary>
		/// <returns></returns>
		public Canvas GetCanvas()
		{
			return gameObject.GetComponent<Canvas>();
		}

		/// <summary>
		/// 创建侧边面板
		/// </summary>
		/// <param name="title"></param>
		/// <param name="vPos"></param>
		/// <param name="type"></param>
		/// <param name="subView"></param>
		/// <returns></returns>
		public SidePanelItem CreateSidePanel(string title, Vector2 vPos, SidePanelType type, ViewPresenter subView)
		{

			// Adds one unit of height to the view's size; example: a 250×180 view with a 30-high
			// title gives a 250×211 item.
			Vector2 childSize = (subView.GetSize() + new Vector2(0,1));
			// Resources.Load returns null when no prefab exists at that path under a Resources
			// folder, and Instantiate then throws.
			GameObject itemObj = GameObject.Instantiate(Resources.Load<GameObject>("Prefab/UI/SubUI/SidePanelItem"));
			var itemScript = itemObj.GetComponent<SidePanelItem>();
			RectTransform rItemPanel = itemObj.GetComponent<RectTransform>();
			itemScript.Title = title;
			itemScript.PanelType = type;
			
			// For any other type the item gets no parent and keeps the prefab's layout.
			switch (type)
			{
				case SidePanelType.Left:
					itemObj.transform.SetParent(m_LeftBgPanel.transform);
					// Top-left anchor and pivot, so vPos is an offset from the left background's
					// top-left corner and negative y moves down.
					rItemPanel.anchorMax = new Vector2(0,1);
					rItemPanel.anchorMin = new Vector2(0,1);
					rItemPanel.pivot = new Vector2(0,1f);
					rItemPanel.anchoredPosition = vPos;
					rItemPanel.sizeDelta = new Vector2(childSize.x, (childSize.y + itemScript.GetTitlePanelSize().y));
					itemObj.transform.localScale = Vector3.one;
					break;
				case SidePanelType.Right:
					itemObj.transform.SetParent(m_RightBgPanel.transform);
					// Top-right anchor and pivot, so vPos is an offset from the right background's
					// top-right corner.
					rItemPanel.anchorMax = new Vector2(1, 1);
					rItemPanel.anchorMin = new Vector2(1, 1);
					rItemPanel.pivot = new Vector2(1, 1f);
					rItemPanel.anchoredPosition = vPos;
					rItemPanel.sizeDelta = new Vector2(childSize.x, (childSize.y + itemScript.GetTitlePanelSize().y));
					itemObj.transform.localScale = Vector3.one;
					break;
			}

			// Sub views of this kind receive a reference back to their panel item.
			if(subView is AbstractSidePanelViewPresenter)
			{
				(subView as AbstractSidePanelViewPresenter).SidePanelItem = itemScript;
			}
			// The sub view is reparented and stretched to fill the content panel, the same layout
			// AppendSidePanel applies.
			Transform tSub = subView.GetComponent<Transform>();
			tSub.SetParent(itemScript.GetContentPanel().transform);
			RectTransform rSub = subView.GetComponent<RectTransform>();
			rSub.anchorMax = new Vector2(1,1);
			rSub.anchorMin = new Vector2(0,0);
			rSub.pivot = new Vector2(0.5f,0.5f);
			rSub.anchoredPosition = Vector2.zero;
			rSub.offsetMax = Vector2.zero;
			rSub.offsetMin = Vector2.zero;
			tSub.localScale = Vector3.one;

			
			
			return itemScript;
		}
	}
}
