/*
 * Downloads a house model image and, on success, saves the associated HouseModelInfo to the local
 * database. The success flag and the save happen under one lock, which IsDownloadSuccess also
 * takes. Readers therefore see the flag only once the save attempt has finished.
 */
using System;
using MinoLix.Tool;
using MinoLix.DatabaseTableObj;
using MinoLix.Core;

namespace MinoLix.Impl
{
    internal class HouseModelImgDownload : ImageDownloader
    {
        public bool m_IsDownloadSuccess = false;
        private HouseModelInfo m_HouseModelInfo;
        private object m_objSync = new object();

        public HouseModelImgDownload(string strUrl, string strPath, int timeOut, HouseModelInfo itemObj) : base(strUrl, strPath, timeOut)
        {
            m_HouseModelInfo = itemObj;
        }

        protected override void PostDownload(string strMsg)
        {
            lock (m_objSync)
            {
                // Any non-empty message counts as failure and skips the save.
                if (!string.IsNullOrEmpty(strMsg))
                {
                    m_IsDownloadSuccess = false;
                    return;
                }
                // Set before the save, so a database exception, which is only logged, leaves it
                // true.
                m_IsDownloadSuccess = true;

                try
                {
                    // A null HouseModelInfo just means nothing is stored.
                    if (m_HouseModelInfo != null)
                    {
                        TSingleton<DatabaseOption.DatabaseHelper>.Instance().HouseModelInfoDataOne(m_HouseModelInfo);
                    }
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.Log("Database Download ::::::::::::::::::::::::::::::::" + e.Message);
                }
            }
        }

        public bool IsDownloadSuccess()
        {
            lock (m_objSync)
            {
                return m_IsDownloadSuccess;
            }
        }

        /// <summary>
        /// Returns the instance so callers can poll IsDownloadSuccess.
        /// </summary>
        public static HouseModelImgDownload Download(Object[] obj)
        {
            return ThreadHelper.CreateImageDownloader<HouseModelImgDownload>(obj);
        }
    }
}
