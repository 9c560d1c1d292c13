/*
 * Downloads a goods image and, on success, writes the linked GoodsItem to the database. Callers
 * poll IsDownloadSuccess for the outcome; a lock pairs the flag written in PostDownload with that
 * read.
 */
using System;
using MinoLix.Core;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.Tool;
using UnityEngine;

namespace MinoLix.Impl
{
    class GoodsImgDownload : ImageDownloader
    {
        private GoodsItem m_GoodsItem;
        public bool m_IsDownloadSuccess;
        object m_objSync = new object();

        public GoodsImgDownload(string strUrl, string strPath, int timeOut, GoodsItem itemObj)
            : base(strUrl, strPath, timeOut)
        {
            m_GoodsItem = itemObj;
        }

        /// <summary>
        /// A non-empty message means failure and an empty or null one means success. A database
        /// error is only logged and leaves the flag true.
        /// </summary>
        protected override void PostDownload(string strMsg)
        {
            lock (m_objSync)
            {
                if (!string.IsNullOrEmpty(strMsg))
                {
                    m_IsDownloadSuccess = false;
                    return;
                }
                m_IsDownloadSuccess = true;
                try
                {
                    if (m_GoodsItem != null)
                    {
                        TSingleton<DatabaseHelper>.Instance().GoodsItemDataOne(m_GoodsItem);
                    }

                }
                catch (Exception ex)
                {
                    Debug.Log("Database Download ::::::::::::::::::::::::::::::::" + ex.Message);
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
        /// Passes the argument array to ThreadHelper.CreateImageDownloader and keeps no reference
        /// to the downloader it returns.
        /// </summary>
        public static void Download(object[] obj)
        {
            ThreadHelper.CreateImageDownloader<GoodsImgDownload>(obj);
        }
    }
}
