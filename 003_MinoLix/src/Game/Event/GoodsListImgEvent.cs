/*
 * Event object binding a UI Image to an image file path and an optional listener. All three are
 * set at construction and stay writable through the properties.
 */
using MinoLix.Impl;
using UnityEngine.UI;

namespace MinoLix.Game.Event
{
    internal class GoodsListImgEvent : EventBase
    {
        public CommonListener saveLoadListener;

        public GoodsListImgEvent(Image img, string filePath, CommonListener listen = null)
        {
            saveLoadListener = listen;
            ImgObj = img;
            ImgPath = filePath;
        }

        public Image ImgObj { get; set; }

        public string ImgPath { get; set; }
    }
}
