/*
 * Binds a Dropdown to an int value: bridge writes set the selected index, and each selection
 * change is dispatched as a DropdownChanged event carrying the new index.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Core;

namespace MinoLix.UI
{
	public sealed class DropdownProxy : UIVariableWidgetProxy<Dropdown, int>
	{
        public override void InitBridge()
        {
			Bridge.InitAgent(component, (value) => { 
				if (component != null) 
					component.value = value;
			});
		}

		public override void AddListener(UnityEngine.Events.UnityAction<GameObject, int> callback)
		{
			component.onValueChanged.AddListener((value) => { callback(this.gameObject, value); });
		}

		public override void ClearListeners()
		{
			component.onValueChanged.RemoveAllListeners();
		}

		public override void ResetEvents()
		{
			if (component != null && parentView != null)
			{
                // Clearing first means repeated ResetEvents calls never stack handlers, but it
                // also drops callbacks added through AddListener, so add those afterwards.
                ClearListeners();
                component.onValueChanged.AddListener(OnValueChanged);
			}
		}

		void OnValueChanged(int value)
		{
			UIEvent eventInfo = NewEvent();
			eventInfo.eventType = UIEventType.DropdownChanged;
			eventInfo.userData = value;

			TSingleton<UIEventHelper>.Instance().Dispatch(eventInfo);
		}
	}
}
