/*
 * Binds a Slider to a float: bridge writes move the slider, and each change is dispatched as a
 * SliderChanged event carrying the new value.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Core;

namespace MinoLix.UI
{
	public sealed class SliderProxy : UIVariableWidgetProxy<Slider, float>
	{
        public override void InitBridge()
        {
            Bridge.InitAgent(component, (value) =>
            {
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
				// Order matters: clearing after adding would remove the dispatcher itself;
				// clearing first also discards earlier AddListener callbacks.
				ClearListeners();
				component.onValueChanged.AddListener(OnValueChanged);
			}
		}

		void OnValueChanged(float value)
		{
			UIEvent eventInfo = NewEvent();
			eventInfo.eventType = UIEventType.SliderChanged;
			eventInfo.userData = value;

			TSingleton<UIEventHelper>.Instance().Dispatch(eventInfo);
		}
	}
}
