/*
 * Keeps the previous HouseInfo and the optional listener given to the constructor, along with
 * public result fields.
 */
using MinoLix.Game.HouseManager;
using MinoLix.Impl;
using UnityEngine;

namespace MinoLix.Game.Event
{
    public class UploadHouseFileEvent : EventBase
    {
        public CommonListener saveLoadListener;
        /// <summary>
        /// Success starts true and the error message empty, so the result counts as successful
        /// unless something clears the flag.
        /// </summary>
        public bool m_bSuccess = true;
        public string m_strErrorMessage = "";
        public string m_strHouseGuid = "";
        public int m_floorCount = 0;
        public HouseInfo m_OldHouseInfo = null;

        public UploadHouseFileEvent(HouseInfo oldHouseInfo,
            CommonListener listen = null)
        {
            m_OldHouseInfo = oldHouseInfo;
            saveLoadListener = listen;
        }
    }
}
