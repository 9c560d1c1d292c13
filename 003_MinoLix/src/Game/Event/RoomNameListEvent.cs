/*
 * Event object holding an optional listener and, once assigned, the server response for a room
 * name list.
 */
using MinoLix.Impl;

namespace MinoLix.Game.Event
{
    public class RoomNameListEvent : EventBase
    {
        public CommonListener saveLoadListener;

        public RoomNameListEvent(CommonListener listen = null)
        {
            saveLoadListener = listen;
        }

        /// <summary>
        /// 服务器返回的消息
        /// </summary>
        public ResMessages ResponseMsg { get; set; }
    }
}
