/*
 * Forwards a Button's clicks to the shared UIEventHelper as ButtonClick events with no user data,
 * once ResetEvents has wired the click handler.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Core;

namespace MinoLix.UI
{
	public class ButtonProxy : UIWidgetProxy<Button>
	{
        public override void ResetEvents()
		{
			if (component != null && parentView != null)
			{
				component.onClick.RemoveAllListeners();
				component.onClick.AddListener(OnClick);
			}
		}

		void OnClick()
		{
			UIEvent eventInfo = NewEvent();
			eventInfo.eventType = UIEventType.ButtonClick;
			eventInfo.userData = null;

			TSingleton<UIEventHelper>.Instance().Dispatch(eventInfo);
		}
	}
}
