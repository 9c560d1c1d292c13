/*
 * Event object for an image download that records a local image path and an optional listener at
 * construction. The server response and URL are assigned later. RenderPicDownLoadEvent derives
 * from it.
 */
using MinoLix.Impl;
using UnityEngine.UI;

namespace MinoLix.Game.Event
{
    /// <summary>
    /// 图片下载消息
    /// </summary>
    public class ImageDownloadEvent : EventBase
    {
        public CommonListener m_saveLoadListener;

        public ImageDownloadEvent(CommonListener listen = null, string path = "")
        {
            m_saveLoadListener = listen;
            ImgPath = path;
        }

        /// <summary>
        /// 服务器返回的消息
        /// </summary>
        public ResMessages ResponseMsg { get; set; }

        public string ImgPath { get; set; }
        public string Url { get; set; }
    }
}
