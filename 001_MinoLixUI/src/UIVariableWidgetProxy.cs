/*
 * Adds a typed value to a widget proxy: writes to value go through Bridge, and OnCreate wires
 * events before calling InitBridge.
 */
using UnityEngine;
using MinoLix.Core;

namespace MinoLix.UI
{
    public abstract class UIVariableWidgetProxy<UC, E> : UIWidgetProxy<UC> where UC : Component
    {
        public E value
        {
            set
            {
                Bridge.eventProxy.SetValue(value);
            }
        }

        public UIBridge<UC, E> Bridge { get; } = new UIBridge<UC, E>();

        /// <summary>
        /// Sealed so subclasses can't skip either step; they customise through ResetEvents and
        /// InitBridge instead.
        /// </summary>
        internal sealed override void OnCreate()
        {
            base.OnCreate();
            InitBridge();
        }

        public abstract void InitBridge();
        public abstract void AddListener(UnityEngine.Events.UnityAction<GameObject, E> callback);
        public abstract void ClearListeners();
    }
}
