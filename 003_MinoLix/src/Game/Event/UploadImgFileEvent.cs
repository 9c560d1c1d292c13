/*
 * Holds the inputs and results of an image upload behind get/set properties. The constructor fixes
 * three path strings and a listener; data text, a URL list, a dictionary from background paths to
 * URLs, a success flag and an error message are filled in afterwards. Unlike the sibling events,
 * the listener field is private and reached only through SaveLoadListener.
 */
using System.Collections.Generic;
using MinoLix.Game.HouseManager;
using MinoLix.Impl;

namespace MinoLix.Game.Event
{
    public class UploadImgFileEvent : EventBase
    {
        private CommonListener saveLoadListener;
        /// <summary>
        /// Success starts false and the error message empty, so the result reads as failed until
        /// Success is set to true.
        /// </summary>
        private bool m_bSuccess = false;
        private string m_strHousePath = "";
        private string m_strImgPath;
        private string m_strPath;
        private string m_strData;
        /// <summary>
        /// Urls and BgPathUrl are never created here. They stay null until assigned, so readers
        /// must check them before iterating.
        /// </summary>
        private List<string> m_strUrl;
        private Dictionary<string, string> m_dicBgPathUrl;
        private string m_strErrorMsg = "";

        public UploadImgFileEvent(string path, string imgPath, string housePath, CommonListener listen)
        {
            m_strPath = path;
            m_strImgPath = imgPath;
            m_strHousePath = housePath;
            saveLoadListener = listen;
        }

        public string HousePath
        {
            get { return m_strHousePath; }
            set { m_strHousePath = value; }
        }

        public string ImagePath
        {
            get { return m_strImgPath; }
            set { m_strImgPath = value; }
        }

        public string Path
        {
            get { return m_strPath; }
            set { m_strPath = value; }
        }

        public string Data
        {
            get { return m_strData; }
            set { m_strData = value; }
        }

        public CommonListener SaveLoadListener
        {
            get { return saveLoadListener; }
            set { saveLoadListener = value; }
        }

        public List<string> Urls
        {
            get { return m_strUrl; }
            set { m_strUrl = value; }
        }

        public Dictionary<string, string> BgPathUrl
        {
            get { return m_dicBgPathUrl; }
            set { m_dicBgPathUrl = value; }
        }

        public bool Success
        {
            get { return m_bSuccess; }
            set { m_bSuccess = value; }
        }

        public string ErrorMessage
        {
            get { return m_strErrorMsg; }
            set { m_strErrorMsg = value; }
        }
    }
}
