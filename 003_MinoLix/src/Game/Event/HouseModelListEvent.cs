/*
 * Event object that binds a UI Image and a file path to an optional listener, all given to the
 * constructor. It also holds the server response through ResponesMsg, which stays null until
 * assigned.
 */
using MinoLix.Impl;
using UnityEngine.UI;

namespace MinoLix.Game.Event
{
    internal class HouseModelListEvent : EventBase
    {
        public CommonListener saveLoadListener;

        public HouseModelListEvent(Image img, string filePath, CommonListener listen = null)
        {
            saveLoadListener = listen;
            ImgObj = img;
            ImgPath = filePath;
        }

        public Image ImgObj { get; set; }

        public string ImgPath { get; set; }

        /// <summary>
        /// 服务器返回的消息
        /// </summary>
        public ResMessages ResponesMsg { get; set; }
    }
}
