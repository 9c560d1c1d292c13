/*
 * Non-generic base for every widget proxy, holding the serialized widget id and owning view; both
 * can be set only inside this assembly.
 */
using UnityEngine;
using MinoLix.Core;

namespace MinoLix.UI
{
    public abstract class AbstractUIWidgetProxy : MonoBehaviour
    {
        [ReadOnly]
        [SerializeField] int m_WidgetId;
        public int widgetId { get { return m_WidgetId; } internal set { m_WidgetId = value; } }

        [ReadOnly]
        [SerializeField] BaseView m_ParentView;
        public BaseView parentView { get { return m_ParentView; } internal set { m_ParentView = value; } }
    }

}
