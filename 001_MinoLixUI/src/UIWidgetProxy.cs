/*
 * Base for proxies bound to one component type: it lazily finds that component on its GameObject
 * and builds events stamped with the proxy's id and view.
 */
using UnityEngine;
using UnityEngine.Events;
using MinoLix.Core;

namespace MinoLix.UI
{
    public abstract class UIWidgetProxy<UC> : AbstractUIWidgetProxy where UC : Component
    {
        private UC m_Component;

        public UC component
        {
            get
            {
                // Unity's null check treats a destroyed component as null, so a missing or
                // destroyed one is looked up again on each access.
                if (m_Component != null) return m_Component;
                m_Component = this.gameObject.GetComponent<UC>();

                return m_Component;
            }
        }

        internal virtual void OnCreate()
        {
            ResetEvents();
        }

        public abstract void ResetEvents();

        internal UIEvent NewEvent()
        {
            // Reads parentView.viewId, so parentView must be set before any event is built.
            UIEvent eventInfo = new UIEvent()
            {
                sender = this.gameObject,
                msgId = widgetId,
                parentView = parentView,
                eventType = UIEventType.None,
                viewId = parentView.viewId,
            };

            return eventInfo;
        }
    }
}
