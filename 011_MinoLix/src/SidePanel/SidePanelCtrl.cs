/*
 * Stacks side panels down the left and right edges of the UI. Each registered panel is stored
 * under its view's Type in a per-side list. A second per-side list holds the panels currently
 * shown, in the order they were opened. That order defines the vertical stack: it starts at
 * m_StartPos, and each newly shown panel goes under the last shown one. Hiding a panel slides the
 * panels after it up into the gap, and expanding, collapsing or resizing a panel slides the panels
 * below it with one-second UITweenPos moves. SidePanelCtrlView builds the panel objects, and
 * showing or hiding also calls UIController.ShowView for the view type.
 */
using System;
using System.Collections.Generic;
using MinoLix.Core;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Tool;
using MinoLix.UIMgr;

namespace MinoLix.SidePanel
{
    /// <summary>
    /// 侧边面板管理类
    /// </summary>
    public class SidePanelCtrl
	{
		#region 私有变量
		/// <summary>
		/// 侧边Panle控制器视图
		/// </summary>
		SidePanelCtrlView m_CtrlView;
		/// <summary>
		/// 左侧侧边栏表
		/// </summary>
		List<SidePanelInfo> m_LeftSidePanelInfo = new List<SidePanelInfo>();
		/// <summary>
		/// 右侧侧边栏表
		/// </summary>
		List<SidePanelInfo> m_RightSidePanelInfo = new List<SidePanelInfo>();
		/// <summary>
		/// 左侧显示状态侧边栏表
		/// </summary>
		List<SidePanelInfo> m_LeftSideOfShow = new List<SidePanelInfo>();
		/// <summary>
		/// 右侧显示状态侧边栏表
		/// </summary>
		List<SidePanelInfo> m_RightSideOfShow = new List<SidePanelInfo>();
		/// <summary>
		/// 开始绘制的初始位置
		/// </summary>
		Vector2 m_StartPos = new Vector2(0f, -40f);
		#endregion

		/// <summary>
		/// startPos is the anchored position of the first shown panel on either side; view must be
		/// set before any panel is loaded.
		/// </summary>
		public SidePanelCtrl(Vector2 startPos,SidePanelCtrlView view)
        {
			m_StartPos = startPos;
			m_CtrlView = view;
        }
		
		/// <summary>
		/// 初始化的时候加载侧面面板
		/// </summary>
		/// <param name="title"></param>
		/// <param name="vPos"></param>
		/// <param name="type"></param>
		/// <param name="subView"></param>
		public void InitLoadSidePanel(string title,Vector2 vPos,SidePanelType type, ViewPresenter subView)
		{
			// Panels start hidden and join a show list only through ShowSidePanel; the scale
			// callback routes expand and collapse into MoveSidePanle.
			SidePanelItem item = m_CtrlView.CreateSidePanel(title,vPos, type, subView);
			item.gameObject.SetActive(false);
			item.m_ScaleCall = OnUIScaleEvent;

			SidePanelInfo info = new SidePanelInfo();
			info.m_SidePanelItem = item;
			info.m_ViewType = subView.GetType();

			// For types other than Left or Right the object is created but nothing is registered,
			// so later lookups by this view type find no panel.
			switch (type)
			{
				case SidePanelType.Left:
					this.AddLeftSidePanleInfo(info);
					break;
				case SidePanelType.Right:
					this.AddRightSidePanleInfo(info);
					break;
			}
		}

		/// <summary>
		/// 添加侧面板Item
		/// </summary>
		/// <param name="subView"></param>
		public void AppendSidePanel(ViewPresenter subView)
		{
			// The view type must already be registered through InitLoadSidePanel, since the lookup
			// result is used without a null check.
			SidePanelItem panelItem = GetSidePanelItem(subView.GetType());
			panelItem.gameObject.SetActive(false);

			Transform tSub = subView.GetComponent<Transform>();
			RectTransform rSub = subView.GetComponent<RectTransform>();
			// Anchors at both corners with zero offsets make the view fill the content area and
			// follow the panel's size.
			tSub.SetParent(panelItem.GetContentPanel().transform);
			rSub.anchorMax = new Vector2(1,1);
			rSub.anchorMin = new Vector2(0,0);
			rSub.pivot = new Vector2(0.5f,0.5f);
			rSub.anchoredPosition = Vector2.zero;
			rSub.offsetMax = Vector2.zero;
			rSub.offsetMin = Vector2.zero;
			tSub.localScale = Vector3.one;
			
		}

		/// <summary>
		/// 添加侧面板缩放监听
		/// </summary>
		/// <param name="viewType"></param>
		/// <param name="call"></param>
		public void AddSidePanelItemScaleListener(Type viewType, ScaleActionCall call)
		{
			var panelItem = GetSidePanelItem(viewType);
			if (panelItem != null)
			{
				// Listeners accumulate; adding the same one twice makes it run twice.
				panelItem.m_ScaleAction += call;
			}
		}

		/// <summary>
		/// 添加左侧侧边栏信息
		/// </summary>
		/// <param name="info"></param>
		public void AddLeftSidePanleInfo(SidePanelInfo info)
        {
			m_LeftSidePanelInfo.Add(info);
        }

		/// <summary>
		/// 添加右侧侧边栏信息
		/// </summary>
		/// <param name="info"></param>
		public void AddRightSidePanleInfo(SidePanelInfo info)
        {
			m_RightSidePanelInfo.Add(info);
        }

		/// <summary>
		/// UI缩放事件
		/// </summary>
		void OnUIScaleEvent(SidePanelItem item,SidePanelScaleState state)
		{
			MoveSidePanle(item,state);
		}

		/// <summary>
		/// 设置侧面板标题名称
		/// </summary>
		/// <param name="viewType"></param>
		/// <param name="name"></param>
		public void SetSidePanelItemTitleName(Type viewType, string name)
		{
			var panelItem = GetSidePanelItem(viewType);
			if (panelItem != null)
			{
				panelItem.Title = name;
			}
		}

		public SidePanelScaleState GetSidePanelState(Type viewType)
        {
			var panelItem = GetSidePanelItem(viewType);
			if (panelItem != null)
			{
				return panelItem.PanelState;
			}
			Debug.Log("SidePanelCtrl GetSidePanelState item is null");
			return SidePanelScaleState.None;
		}

		/// <summary>
		/// 通过视图类型查找到SidePanelItem
		/// </summary>
		/// <param name="viewType"></param>
		/// <returns></returns>
		SidePanelItem GetSidePanelItem(Type viewType)
        {
			// Left panels are searched before right ones, and the first registration with an
			// exactly equal Type wins; subclasses of viewType do not match.
			for (int i = 0; i < m_LeftSidePanelInfo.Count; i++)
			{
				var item = m_LeftSidePanelInfo[i];
				if (item.m_ViewType.Equals(viewType))
				{
					return item.m_SidePanelItem;
				}
			}

			for (int i = 0; i < m_RightSidePanelInfo.Count; i++)
			{
				var item = m_RightSidePanelInfo[i];
				if (item.m_ViewType.Equals(viewType))
				{
					return item.m_SidePanelItem;
				}
			}
			// Unknown types yield null, which every public caller here checks except
			// AppendSidePanel.
			return null;
        }

		/// <summary>
		/// 设置侧面板头部panel大小
		/// </summary>
		/// <param name="viewType"></param>
		/// <param name="size"></param>
		public void SetSidePanelTitleSize(Type viewType, Vector2 size)
		{
			var panelItem = GetSidePanelItem(viewType);
			if (panelItem != null)
			{
				panelItem.SetTitlePanelSize(size);
			}
			else
			{
				Debug.Log("SidePanelItem is not finded");
			}
		}
		/// <summary>
		/// 设置侧面板中显示区域大小
		/// </summary>
		/// <param name="viewType"></param>
		/// <param name="size"></param>
		public void SetSidePanelSize(Type viewType,Vector2 size)
		{
			var panelItem = GetSidePanelItem(viewType);
			if (panelItem != null)
			{
				Vector2 vTitleSize = panelItem.GetTitlePanelSize();
				// Spare height between the current size and what is needed (title height, a 2-unit
				// margin and the requested size). Example: current 300, title 30, requested 200
				// gives 300-30-2-200 = 68, so the panel becomes 232 high and counts as shrinking.
				Vector2 vEmpty = panelItem.GetCurrentSizeDelta() - vTitleSize - new Vector2(2,2) -size;
				// A difference under 0.001 means the size already fits, so nothing is resized or
				// moved.
				if (CGMath.IsZeroFloat(vEmpty.y,1e-3f))
					return;
				// The width becomes exactly the requested width; only the height adds the title
				// and margin.
				panelItem.SetCurrentSizeDelta(new Vector2(size.x,size.y + vTitleSize.y + 2));
				if (vEmpty.y > 0)
                {
					// Panels below are restacked after the size change above, so they are placed
					// using the new height.
					MoveSidePanelTo(panelItem,SidePanelScaleState.Shrink);
                }
				else if(vEmpty.y < 0)
                {
					MoveSidePanelTo(panelItem,SidePanelScaleState.Unwind);
                }
			}
			else
			{
				Debug.Log("SidePanelItem is not finded");
			}
		}

		/// <summary>
		/// 显示界面时调用，界面关闭时调用
		/// </summary>
		/// <param name="viewType"></param>
		/// <param name="isShow"></param>
		public void ShowSidePanel(Type viewType,bool isShow)
		{
			// Both sides are searched, so a type registered on both sides is shown or hidden on
			// both.
			ShowSidePanle(viewType,isShow,m_LeftSidePanelInfo,SidePanelType.Left);
			ShowSidePanle(viewType,isShow,m_RightSidePanelInfo,SidePanelType.Right);
		}

		/// <summary>
		/// 获得最后一个显示的Panel
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public SidePanelInfo GetLastOfShowItemPanle(SidePanelType type)
        {
			// When nothing is shown on that side, a freshly created info is returned;
			// ShowSidePanle tests its m_SidePanelItem against null to tell this case apart.
			SidePanelInfo info = new SidePanelInfo();
			switch (type)
			{
				case SidePanelType.Left:
					if(m_LeftSideOfShow.Count > 0)
					info = m_LeftSideOfShow[m_LeftSideOfShow.Count - 1];
					break;
				case SidePanelType.Right:
					if(m_RightSideOfShow.Count > 0)
					info = m_RightSideOfShow[m_RightSideOfShow.Count - 1];
					break;
			}
			return info;
        }

		/// <summary>
		/// 添加显示面板
		/// </summary>
		/// <param name="info"></param>
		/// <param name="type"></param>
		void AddShowPanel(SidePanelInfo info,SidePanelType type)
		{
			switch (type)
			{
				case SidePanelType.Left:
					// Duplicates are refused, so showing a panel twice keeps one entry and the
					// stack order reflects the first opening.
					if (!m_LeftSideOfShow.Contains(info))
						m_LeftSideOfShow.Add(info);
					break;
				case SidePanelType.Right:
					if (!m_RightSideOfShow.Contains(info))
						m_RightSideOfShow.Add(info);
					break;
			}
		}

		/// <summary>
		/// 移除显示面板
		/// </summary>
		/// <param name="info"></param>
		/// <param name="type"></param>
		void RemoveHidePanel(SidePanelInfo info, SidePanelType type)
		{
			switch (type)
			{
				case SidePanelType.Left:
					if (m_LeftSideOfShow.Contains(info))
						m_LeftSideOfShow.Remove(info);
					break;
				case SidePanelType.Right:
					if (m_RightSideOfShow.Contains(info))
						m_RightSideOfShow.Remove(info);
					break;
			}
		}

		/// <summary>
		/// 移动Panle
		/// </summary>
		void MoveSidePanle(SidePanelItem item, SidePanelScaleState state)
        {
			switch (item.PanelType)
			{
				case SidePanelType.Left:
					OnMoveSidePanel(m_LeftSideOfShow,item, state);
					break;
				case SidePanelType.Right:
					OnMoveSidePanel(m_RightSideOfShow,item, state);
					break;
			}
        }

		/// <summary>
		/// 移动侧边栏
		/// </summary>
		void OnMoveSidePanel(List<SidePanelInfo> lstSidePanelInfo, SidePanelItem item, SidePanelScaleState state)
        {
			// The panel's height minus its title bar, which is the distance later panels rise when
			// it collapses to its title.
			float offsetDiv = item.SizeDelta.y - item.GetTitlePanelSize().y;
			int startIndex = -1;
			float posy = 0f;
			
			// Only panels after the target in show order move; if the target is not in the list,
			// nothing moves.
			for (int i = 0; i < lstSidePanelInfo.Count; i++)
			{
				if(lstSidePanelInfo[i].m_SidePanelItem.Equals(item))
				{
					startIndex = i;
					posy = lstSidePanelInfo[startIndex].m_SidePanelItem.GetCurrentAnchorPos().y;
				}
				else if(startIndex != -1 && i > startIndex)		
				{
					//添加缓动
					Vector2 pos = lstSidePanelInfo[startIndex].m_SidePanelItem.GetCurrentAnchorPos();
					// posy walks down from the target's y by each preceding panel's height; for
					// the panel right after the target, the target's SizeDelta is used instead of
					// its current size.
					Vector2 sizeDelta = lstSidePanelInfo[i-1].m_SidePanelItem.GetCurrentSizeDelta();
					// Moved panels take the target's x coordinate.
					Vector2 spPos = new Vector2(pos.x, (posy + offsetDiv));
					if(state == SidePanelScaleState.Unwind)
					{
						if(i - 1 == startIndex)
						{
							sizeDelta = lstSidePanelInfo[i-1].m_SidePanelItem.SizeDelta;
						}
						posy += -sizeDelta.y;
						spPos = new Vector2(pos.x, posy);
					}
					else
					{					
						if(i - 1 == startIndex)
						{
							sizeDelta = lstSidePanelInfo[i-1].m_SidePanelItem.SizeDelta;
						}
						// Example: target at y -40 with height 200 and title 30 (offsetDiv 170).
						// Unwind puts the next panel at -240; shrink puts it at -240+170 = -70,
						// just under the title bar. A panel after a 100-high one goes to -340 or
						// -170.
						posy += -sizeDelta.y;
						spPos = new Vector2(pos.x, (posy + offsetDiv));
					}
					UITweenPos.MoveTo(lstSidePanelInfo[i].m_SidePanelItem.gameObject, spPos, 1.0f, null);//缓动移动
				}
			}
        }

		/// <summary>
		/// 瞬间移动去
		/// </summary>
		/// <param name="item"></param>
		/// <param name="state"></param>
		void MoveSidePanelTo(SidePanelItem item, SidePanelScaleState state)
		{
			switch (item.PanelType)
			{
				case SidePanelType.Left:
					OnMoveSidePanelTo(m_LeftSideOfShow,item, state);
					break;
				case SidePanelType.Right:
					OnMoveSidePanelTo(m_RightSideOfShow,item, state);
					break;
			}
		}

		/// <summary>
		/// Restacks the panels after item directly beneath it using each predecessor's current
		/// height, with no title-only offset, so either state gives the same layout.
		/// </summary>
		void OnMoveSidePanelTo(List<SidePanelInfo> lstSidePanelInfo, SidePanelItem item, SidePanelScaleState state)
		{
			int startIndex = -1;
			float posy = 0f;
			
			for (int i = 0; i < lstSidePanelInfo.Count; i++)
			{
				if(lstSidePanelInfo[i].m_SidePanelItem.Equals(item))
				{
					startIndex = i;
					posy = lstSidePanelInfo[startIndex].m_SidePanelItem.GetCurrentAnchorPos().y;
				}
				else if(startIndex != -1 && i > startIndex)		
				{
					//添加缓动
					Vector2 pos = lstSidePanelInfo[startIndex].m_SidePanelItem.GetCurrentAnchorPos();
					Vector2 sizeDelta = lstSidePanelInfo[i-1].m_SidePanelItem.GetCurrentSizeDelta();					
					// Example: target at -40 and now 232 high, next panel 100 high: the next panel
					// goes to -272 and the one after it to -372.
					posy += -sizeDelta.y;
					Vector2 spPos = new Vector2(pos.x, posy);
					UITweenPos.MoveTo(lstSidePanelInfo[i].m_SidePanelItem.gameObject, spPos, 1.0f, null);//缓动移动
				}
			}
		}

		/// <summary>
		/// 显示面板
		/// </summary>
		/// <param name="viewType"></param>
		/// <param name="isShow"></param>
		/// <param name="lsts"></param>
		/// <param name="type"></param>
		void ShowSidePanle(Type viewType, bool isShow, List<SidePanelInfo> lsts, SidePanelType type)
		{
			// Every registration with a matching Type is handled, not just the first.
			for (int i = 0; i < lsts.Count; i++)
			{
				if (lsts[i].m_ViewType.Equals(viewType))
				{
					if (isShow)
					{
						// Showing an already active panel does nothing, so it keeps its place in
						// the stack.
						if (!lsts[i].m_SidePanelItem.gameObject.activeSelf)
						{
							SidePanelInfo lastPanleInfo = GetLastOfShowItemPanle(type);
							if(lastPanleInfo.m_SidePanelItem != null)
                            {
								Vector2 sizeDelta = lastPanleInfo.m_SidePanelItem.GetCurrentSizeDelta();
								Vector2 anchorPos = lastPanleInfo.m_SidePanelItem.GetCurrentAnchorPos();
								// Placed directly under the last opened panel: its y minus that
								// panel's current height, e.g. -40 and 232 gives -272.
								lsts[i].m_SidePanelItem.SetAnchorPos(new Vector2(anchorPos.x, anchorPos.y - sizeDelta.y));
							}
							else
                            {
								lsts[i].m_SidePanelItem.SetAnchorPos(m_StartPos);
                            }
							lsts[i].m_SidePanelItem.gameObject.SetActive(true);
							// The panel object is activated before the view is shown and before it
							// joins the show list.
							TSingleton<UIController>.Instance().ShowView(viewType, true, ShowManner.OverLapped);
							AddShowPanel(lsts[i], type);
						}
					}
					else
					{
						TSingleton<UIController>.Instance().ShowView(viewType, false, ShowManner.OverLapped);
						lsts[i].m_SidePanelItem.gameObject.SetActive(false);//关闭GameObject
						List<SidePanelInfo> lstShow = type == SidePanelType.Left ? m_LeftSideOfShow : m_RightSideOfShow;
						// Index and position are read before removal; afterwards lstShow, the same
						// list RemoveHidePanel edits, holds at hideIndex the panel that followed
						// the hidden one.
						int hideIndex = lstShow.IndexOf(lsts[i]);
						Vector2 hidePos = lsts[i].m_SidePanelItem.GetCurrentAnchorPos();
						RemoveHidePanel(lsts[i], type);
						// A panel missing from the show list, such as one already hidden, moves
						// nothing, though ShowView(false) and deactivation still run.
						if (hideIndex >= 0)
						{
							// The first following panel takes the hidden panel's slot, and each
							// later one goes below it by the previous panel's current height.
							for (int j = hideIndex; j < lstShow.Count; j++)
							{
								UITweenPos.MoveTo(lstShow[j].m_SidePanelItem.gameObject, hidePos, 1.0f, null);//缓动移动
								hidePos.y -= lstShow[j].m_SidePanelItem.GetCurrentSizeDelta().y;
							}
						}
					}
				}
			}
		}
    }
}
