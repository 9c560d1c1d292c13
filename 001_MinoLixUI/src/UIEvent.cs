/*
 * Value-type record of one widget event; internal setters mean only this assembly, as in NewEvent,
 * can fill it.
 */
using UnityEngine;
using MinoLix.Core;

namespace MinoLix.UI
{
    public struct UIEvent
    {
        public GameObject sender { get; internal set; }
        public BaseView parentView { get; internal set; }
        public UIEventType eventType { get; internal set; }
        public int msgId { get; internal set; }
        public int viewId { get; internal set; }
        public object userData { get; internal set; }
    }

}
