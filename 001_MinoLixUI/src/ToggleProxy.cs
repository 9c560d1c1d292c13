/*
 * Binds a Toggle to a bool: bridge writes set isOn, each change is dispatched as a ToggleChanged
 * event carrying the new state, and SetGroup places the toggle in a ToggleGroup.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Core;

namespace MinoLix.UI
{
	public sealed class ToggleProxy : UIVariableWidgetProxy<Toggle, bool>
	{
        public override void InitBridge()
        {
			Bridge.InitAgent(component, (value) => { 
				if (component != null) 
					component.isOn = value;
			});
		}

		public override void AddListener(UnityEngine.Events.UnityAction<GameObject, bool> callback)
		{
			component.onValueChanged.AddListener((value) => { callback(this.gameObject, value); });
		}

		public override void ClearListeners()
		{
			component.onValueChanged.RemoveAllListeners();
		}

		public void SetGroup(ToggleGroup group)
		{
			// Passing null takes the toggle out of its group; component must already exist, as it
			// is used directly.
			component.group = group;
		}

		public override void ResetEvents()
		{
			if (component != null && parentView != null)
			{
				ClearListeners();
				component.onValueChanged.AddListener(OnValueChanged);
			}
		}

		void OnValueChanged(bool value)
		{
			UIEvent eventInfo = NewEvent();
			eventInfo.eventType = UIEventType.ToggleChanged;
			eventInfo.userData = value;
			

			TSingleton<UIEventHelper>.Instance().Dispatch(eventInfo);
		}
	}
}
