/*
 * Event object for house model details whose constructor takes only an optional listener. The
 * image, its path and URL, the server response, the details object and a GameObject all stay null
 * until assigned.
 */
using MinoLix.DatabaseTableObj;
using MinoLix.Impl;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.Game.Event
{
    public class HouseModelDetailsEvent : EventBase
    {
        public CommonListener saveLoadListener;

        public HouseModelDetailsEvent(CommonListener listen = null)
        {
            saveLoadListener = listen;
        }

        public Image Img { get; set; }
        public string ImgPath { get; set; }
        public string ImgUrl { get; set; }

        /// <summary>
        /// 服务器返回的消息
        /// </summary>
        public ResMessages ResponseMsg { get; set; }

        public HouseModelDetails Details { get; set; }

        public GameObject EventResourceObj { get; set; }
    }
}
