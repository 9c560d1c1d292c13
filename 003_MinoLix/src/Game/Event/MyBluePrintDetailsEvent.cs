/*
 * Event object with an optional listener. The server response, the blueprint details and a
 * GameObject stay null until they are assigned.
 */
using MinoLix.DatabaseTableObj;
using MinoLix.Impl;
using UnityEngine;

namespace MinoLix.Game.Event
{
    public class MyBluePrintDetailsEvent : EventBase
    {
        public CommonListener saveLoadListener;

        public MyBluePrintDetailsEvent(CommonListener listen = null)
        {
            saveLoadListener = listen;
        }

        /// <summary>
        /// 服务器返回的消息
        /// </summary>
        public ResMessages ResponseMsg { get; set; }

        public MyBluePrintDetails BluePrintDetails { get; set; }

        public GameObject EventResourceObj { get; set; }
    }
}
