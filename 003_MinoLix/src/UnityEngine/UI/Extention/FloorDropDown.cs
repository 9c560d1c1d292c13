/*
 * A floor picker built on a Unity Dropdown. InitFloorDropDown stores the mode flags and callbacks,
 * then fills the list from the house's floors in reverse order, with an optional ALL entry first.
 * Choosing ALL shows every floor and sets ForceShowAllFloor. Choosing a floor makes it current,
 * hides the others if configured, and clears that flag. Both paths run the matching callback and
 * mark occluders dirty. SwitchFloor only moves the dropdown selection.
 */
using System;
using System.Collections.Generic;
using MinoLix.Game.HouseManager;
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Core;
using MinoLix.Game;

namespace UnityEngine.UI.Extention
{
	public class FloorDropDown : MonoBehaviour
	{
		[SerializeField]
		Dropdown m_FloorDropdown;
		private bool m_HaveAll = false; // 是否有全部显示的选项
        private bool m_bIsOnlyShowFloor = true; // 是否只单独显示一个楼层

		private Action m_actOnSelectOneFloor;
		private Action m_actOnSelectAllFloor;
		private string m_oldDropDownValue;
		
		void Start()
		{
			// Item handlers are hooked each time the dropdown is clicked, since the items are
			// looked up under the list's Content at that moment.
			UIEventListener.Get(m_FloorDropdown.gameObject).onClick = InitFloorDropdownContent;
		}
		
		public void InitFloorDropDown(bool haveAll, bool bIsOnlyShowFloor, Action selectOneFloor, Action selectAllFloor)
		{
			m_HaveAll = haveAll;
            m_bIsOnlyShowFloor = bIsOnlyShowFloor;
			m_actOnSelectOneFloor = selectOneFloor;
			m_actOnSelectAllFloor = selectAllFloor;
			UpdateFloorDropdownList();
		}
		
		private void InitFloorDropdownContent(GameObject obj)
		{
			var scrollviewContent = m_FloorDropdown.transform.Find("Dropdown List/Viewport/Content");
			if (scrollviewContent == null)
			{
				Debug.LogError("InitFloorDropdownContent can't find Content");
				return;
			}
			var toggle = scrollviewContent.GetComponentsInChildren<Toggle>();
			foreach (var t in toggle)
			{
				// Assigning onClick replaces any earlier handler, so repeated clicks do not stack
				// handlers.
				UIEventListener.Get(t.gameObject).onClick = OnClickSelectFloorItem;
			}
			// The current caption is saved so picking the entry already shown does nothing.
			m_oldDropDownValue = m_FloorDropdown.captionText.text;
		}
		
		void OnClickSelectFloorItem(GameObject obj)
		{
			// Items are matched by label text, so floors are identified by Name. A floor named
			// "ALL" would take the ALL branch.
			var targetfloorName = obj.transform.Find("Item Label").GetComponent<Text>().text;
			if (targetfloorName == m_oldDropDownValue)
			{
				return;
			}
			
			if (targetfloorName == "ALL")
			{
				TSingleton<House>.Instance().ShowAllFloor();
				m_actOnSelectAllFloor?.Invoke();
			    TSingleton<House>.Instance().ForceShowAllFloor = true;
                TSingleton<OccCullingMgr>.Instance().MarkOccluderDirty();
                return;
			}
			
			var allFloor = TSingleton<House>.Instance().GetFloors();
			for (int i = 0; i < allFloor.Count; ++i)
			{
			    var floor = allFloor[i];
				// The first floor with that name wins; if none matches, nothing changes.
				if (floor.Name == targetfloorName)
				{
					TSingleton<House>.Instance().SetCurrentFloor(floor);
				    if (m_bIsOnlyShowFloor)
				    {
				        TSingleton<House>.Instance().OnlyShowFloor(floor);
				    }
				    TSingleton<House>.Instance().ForceShowAllFloor = false;
					m_actOnSelectOneFloor?.Invoke();
                    TSingleton<OccCullingMgr>.Instance().MarkOccluderDirty();
					break;
				}
			}
		}
	    
	    private void UpdateFloorDropdownList()
		{
			// Clearing first keeps repeated InitFloorDropDown calls from duplicating entries.
			m_FloorDropdown.options.Clear();
			// 把短的排在上边, 如果跟显示区域一样大 就不用滚动dropdown item 了
			var floors = TSingleton<House>.Instance().GetFloors();
			var options = new List<Dropdown.OptionData>();
			if (m_HaveAll)
			{
				var optionData = new Dropdown.OptionData("ALL");
				options.Add(optionData);
			}
			// Example: floors [F1, F2, F3] with ALL enabled give the options ALL, F3, F2, F1.
			for (int i = floors.Count - 1; i >= 0; i--)
			{
                var optionData = new Dropdown.OptionData(floors[i].Name);
                options.Add(optionData);
            }
			m_FloorDropdown.options.AddRange(options);

			// ALL is index 0 only when it exists. Otherwise the current floor is found by name,
			// and if no option matches, the value stays as it was.
			if (m_HaveAll && TSingleton<House>.Instance().ForceShowAllFloor)
			{
				m_FloorDropdown.value = 0;
			}
			else
			{
			    var curFloorName = TSingleton<House>.Instance().GetCurrentFloor().Name;
			    for (var i = 0; i < m_FloorDropdown.options.Count; i ++)
			    {
			        var option = m_FloorDropdown.options[i];
			        if (option.text == curFloorName)
			        {
			            m_FloorDropdown.value = i;
			            break;
			        }
			    }
			}

		    // The caption is set directly from the selected option; this assumes at least one
		    // option exists.
		    m_FloorDropdown.captionText.text = m_FloorDropdown.options[m_FloorDropdown.value].text;
		}
		
		/// <summary>
		/// Only the shown selection moves; the house's current floor and visibility are not touched
		/// here.
		/// </summary>
		public void SwitchFloor(Floor floor)
		{
			var options = m_FloorDropdown.options;
			
			for (int i = 0; i < options.Count; i++)
			{
				var option = options[i];
				if (option.text == floor.Name)
				{
					m_FloorDropdown.value = i;
					break;
				}
			}
		}

	    private void Clear()
		{
			m_actOnSelectOneFloor = null;
			m_actOnSelectAllFloor = null;
		}
	}
}
