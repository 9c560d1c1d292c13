/*
 * Event object binding a UI Image to a file path and an optional listener. All three are set by
 * the constructor and exposed as writable properties.
 */
using MinoLix.DatabaseTableObj;
using MinoLix.Impl;
using UnityEngine.UI;

namespace MinoLix.Game.Event
{
    public class MyBluePrintListEvent : EventBase
    {
        public CommonListener saveLoadListener;

        public MyBluePrintListEvent(Image img, string path, CommonListener listen = null)
        {
            saveLoadListener = listen;
            ImgObj = img;
            FilePath = path;
        }

        public Image ImgObj { get; set; }

        public string FilePath { get; set; }
    }
}
