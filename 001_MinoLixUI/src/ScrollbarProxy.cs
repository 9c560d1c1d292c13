/*
 * Binds a Scrollbar to a float: bridge writes set its position value, and each change is
 * dispatched as a ScrollbarChanged event carrying the new value.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Core;

namespace MinoLix.UI
{
	public sealed class ScrollbarProxy : UIVariableWidgetProxy<Scrollbar, float>
	{
        public override void InitBridge()
        {
			Bridge.InitAgent(component, (value) => { 
				if (component != null) 
					component.value = value;
			});
		}

		public override void AddListener(UnityEngine.Events.UnityAction<GameObject, float> callback)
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
				// Clearing first prevents duplicate handlers on repeated calls but also removes
				// AddListener callbacks, so those must be added after ResetEvents.
				ClearListeners();
				component.onValueChanged.AddListener(OnValueChanged);
			}
		}

		void OnValueChanged(float value)
		{
			UIEvent eventInfo = NewEvent();
			eventInfo.eventType = UIEventType.ScrollbarChanged;
			eventInfo.userData = value;

			TSingleton<UIEventHelper>.Instance().Dispatch(eventInfo);
		}
	}
}
