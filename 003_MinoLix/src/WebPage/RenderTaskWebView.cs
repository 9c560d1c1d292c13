/*
 * Shows the render queue page for the open house. It sends the house file guid to the page through
 * editorClient_setHouseId both when the view shows and again after the page loads. After loading,
 * it sizes the panel to the page size, clamped to the screen.
 */
using System.Collections.Generic;
using MinoLix.Core;
using MinoLix.UIMgr;
using UnityEngine;
using ZenFulcrum.EmbeddedBrowser;
using MinoLix.DatabaseTableObj;
using MinoLix.DatabaseOption;
using MinoLix.Game;
using MinoLix.Game.HouseManager;

namespace MinoLix.WebPage
{
	public class RenderTaskWebView : WebPanel
	{
		[SerializeField]
		private AbstractSidePanelViewPresenter	m_slideParent;

		[SerializeField]
		private string m_houseGuid;

		private RenderTask	m_task;
		private RectTransform	m_rectTransform;

		#region Mono
		public override string WebName
		{
			get	{ return "render_queue_url"; }
		}

		protected override void PostInit()
		{
			base.PostInit();
			// Turns off the IsRefreshOnShow flag.
			IsRefreshOnShow = false;
			m_rectTransform = GetComponent<RectTransform>();
		}
		protected override void OnShow()
		{
			base.OnShow();
			///要在浏览器OnLoad之前执行
			m_houseGuid = TSingleton<House>.Instance().GetHouseFileGuid();
			CallFunction("editorClient_setHouseId", m_houseGuid);
		}
		#endregion

		#region 显示

		private void SetPanelWidthAndHeight(Vector2 size)
		{
			size.x	= Mathf.Min(size.x, Screen.width);
			// Height is limited by the panel's own y position. For example, a page of 800x900 with
			// the panel at y 700 on a 1920-wide screen gives 800x700.
			size.y	= Mathf.Min(size.y, m_rectTransform.position.y);
			// The side panel and this panel are kept the same size.
			m_slideParent.SetSize(size);
			m_rectTransform.sizeDelta = size;
		}

		#endregion
		
		private List<KeyValuePair<string, string>>	m_lstGuidToUrl = new List<KeyValuePair<string, string>>();

		protected override void OnBrowserLoad(JSONNode obj)
		{
			base.OnBrowserLoad(obj);

			// The guid is sent again once the page has loaded.
			if (null != m_houseGuid){
				CallFunction ("editorClient_setHouseId", m_houseGuid);
			}

			///要在浏览器OnLoad之后执行
			CallFunction("editorClient_setHouseId", m_houseGuid);
			SetPanelWidthAndHeight(m_pageInfo.PageSize);
		}


    }
}
