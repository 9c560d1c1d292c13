/*
 * Event object that pairs a data file path with an optional listener, which may be null. The
 * server response and a Unity GameObject stay null until they are assigned.
 */
using MinoLix.DatabaseTableObj;
using MinoLix.Impl;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.Game.Event
{
    public class DownloadHouseFileEvent : EventBase
    {
        public CommonListener saveLoadListener;

        public DownloadHouseFileEvent(string filePath, CommonListener listen = null)
        {
            saveLoadListener = listen;
            DataFilePath = filePath;
        }

        /// <summary>
        /// 服务器返回的消息
        /// </summary>
        public ResMessages ResponseMsg { get; set; }

        public string DataFilePath { get; set; }

        public GameObject EventResourceObj { get; set; }
    }
}
