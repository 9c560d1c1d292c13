/*
 * Event object holding only an optional listener and, once it is set, the server response.
 */
using MinoLix.Impl;
using UnityEngine;

namespace MinoLix.Game.Event
{
    public class MyBluePrintListDataEvent : EventBase
    {
        public CommonListener saveLoadListener;

        public MyBluePrintListDataEvent(CommonListener listen = null)
        {
            saveLoadListener = listen;
        }

        /// <summary>
        /// 服务器返回的消息
        /// </summary>
        public ResMessages ResponseMsg { get; set; }
    }
}
