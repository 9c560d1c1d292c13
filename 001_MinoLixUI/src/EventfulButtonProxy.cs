/*
 * Forwards an EventfulButton's click, pointer-enter and pointer-exit events to the shared
 * UIEventHelper, each as its own event type with no user data. ResetEvents must run, with a parent
 * view set, before any of them fire.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Core;

namespace MinoLix.UI
{
	public class EventfulButtonProxy : UIWidgetProxy<EventfulButton>
	{
        public override void ResetEvents()
        {
            if (component != null && parentView != null)
            {
                // Each event is emptied before its handler is added, so calling ResetEvents again
                // does not stack a second handler on any of the three events.
                component.onClick.RemoveAllListeners();
                component.onClick.AddListener(OnClick);

                component.PointerEnter.RemoveAllListeners();
                component.PointerEnter.AddListener(OnPointEnter);

                component.PointerExit.RemoveAllListeners();
                component.PointerExit.AddListener(OnPointEixt);
            }
        }

        void OnClick()
		{
			UIEvent eventInfo = NewEvent();
            eventInfo.eventType = UIEventType.ButtonClick;
			eventInfo.userData = null;

			TSingleton<UIEventHelper>.Instance().Dispatch(eventInfo);
		}

        private void OnPointEnter()
        {
            UIEvent eventInfo = NewEvent();
            eventInfo.eventType = UIEventType.PointerEnter;
            eventInfo.userData = null;

            TSingleton<UIEventHelper>.Instance().Dispatch(eventInfo);
        }

        private void OnPointEixt()
        {
            UIEvent eventInfo = NewEvent();
            eventInfo.eventType = UIEventType.PointterEixt;
            eventInfo.userData = null;

            TSingleton<UIEventHelper>.Instance().Dispatch(eventInfo);
        }
    }
}
