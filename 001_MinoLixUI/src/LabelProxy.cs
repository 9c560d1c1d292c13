/*
 * Binds a Label to a string so bridge writes set its text; it dispatches no events of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Core;

namespace MinoLix.UI
{
	public class LabelProxy : UIVariableWidgetProxy<Label, string>
	{
        public override void AddListener(UnityEngine.Events.UnityAction<GameObject, string> callback)
        {

        }

        public override void ClearListeners()
        {

        }

        public override void InitBridge()
        {
            // The setter re-checks component when it runs, so writes made once the label is gone
            // are ignored.
            Bridge.InitAgent(component, (value) => {
                if (component != null)
                    component.text = value;
            });
        }

        public override void ResetEvents()
		{
			if (component != null && parentView != null)
			{
            }
		}
	}
}
