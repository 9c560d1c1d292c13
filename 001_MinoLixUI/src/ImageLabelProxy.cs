/*
 * Binds an ImageLabel to a Sprite: bridge writes replace the displayed sprite, and pointer enter
 * and exit on the label are dispatched as events with no user data.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Core;

namespace MinoLix.UI
{
	public class ImageLabelProxy : UIVariableWidgetProxy<ImageLabel, Sprite>
	{
		public override void ResetEvents()
		{
			if (component != null && parentView != null)
			{
				// Plain assignment replaces whatever handler was set before, so repeated
				// ResetEvents calls leave only these two methods attached.
				component.PointerEnter = OnPointEnter;
				component.PointerExit = OnPointEixt;
			}
		}

        public override void InitBridge()
        {
            // The setter checks component at call time, so a missing widget is skipped instead of
            // throwing.
            Bridge.InitAgent(component, (value) => {
                if (component != null)
                    component.sprite = value;
            });
        }

        public override void AddListener(UnityEngine.Events.UnityAction<GameObject, Sprite> callback)
        {

        }

        public override void ClearListeners()
        {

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
