/*
 * Binds an InputField to a string: bridge writes replace its text, and both every edit and the end
 * of editing are dispatched as events carrying the current text. Callers can also attach their own
 * change and end-edit callbacks, which receive the proxy's GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Core;

namespace MinoLix.UI
{
    public sealed class InputFieldProxy : UIVariableWidgetProxy<InputField, string>
    {
        public override void InitBridge()
        {
            Bridge.InitAgent(component, (value) =>
            {
                if (component != null)
                    component.text = value;
            });
        }

        public override void AddListener(UnityEngine.Events.UnityAction<GameObject, string> callback)
        {
            component.onValueChanged.AddListener((value) => { callback(this.gameObject, value); });
        }

        public override void ClearListeners()
        {
            component.onValueChanged.RemoveAllListeners();
        }

        public void AddOnEndEdit(UnityEngine.Events.UnityAction<GameObject, string> callback)
        {
            // component is fetched from this proxy's own GameObject, so callbacks here get the
            // same sender as AddListener callbacks.
            component.onEndEdit.AddListener((value) => { callback(component.gameObject, value); });
        }

        public void ClearOnEndEdit()
        {
            component.onEndEdit.RemoveAllListeners();
        }

        public override void ResetEvents()
        {
            if (component != null && parentView != null)
            {
                // Both events are emptied before the dispatching handlers go on, so repeat calls
                // don't stack handlers; callbacks from AddListener or AddOnEndEdit are dropped too
                // and must be added after this.
                ClearListeners();
                ClearOnEndEdit();
                component.onValueChanged.AddListener(OnValueChanged);
                component.onEndEdit.AddListener(OnEndEdit);
            }
        }

        void OnValueChanged(string value)
        {
            UIEvent eventInfo = NewEvent();
            eventInfo.eventType = UIEventType.InputFieldChanged;
            eventInfo.userData = value;

            TSingleton<UIEventHelper>.Instance().Dispatch(eventInfo);
        }

        void OnEndEdit(string value)
        {
            UIEvent eventInfo = NewEvent();
            eventInfo.eventType = UIEventType.InputFieldEndEdit;
            eventInfo.userData = value;

            TSingleton<UIEventHelper>.Instance().Dispatch(eventInfo);
        }
    }
}
