/*
 * Event object holding an optional listener, a name string and the server response. The name and
 * the response stay null until they are set.
 */
using MinoLix.Impl;
using UnityEngine.UI;

namespace MinoLix.Game.Event
{
    public class HouseModelListDataEvent : EventBase
    {
        public CommonListener saveLoadListener;

        public HouseModelListDataEvent(CommonListener listen = null)
        {
            saveLoadListener = listen;
        }

        public string Name { get; set; }

        /// <summary>
        /// 服务器返回的消息
        /// </summary>
        public ResMessages ResponseMsg { get; set; }
    }
}
