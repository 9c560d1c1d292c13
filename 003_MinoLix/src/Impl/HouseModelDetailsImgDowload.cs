/*
 * Downloads a house detail image and, once it succeeds, stores the matching HouseModelDetails
 * record in the local database. PostDownload sets the success flag and saves the record under the
 * same lock that IsDownloadSuccess takes. As a result, a reader sees the flag only after the save
 * attempt has ended.
 */
using System;
using MinoLix.Tool;
using MinoLix.DatabaseTableObj;
using MinoLix.Core;

namespace MinoLix.Impl
{
    internal class HouseModelDetailsImgDowload : ImageDownloader
    {
        public bool m_IsDownloadSuccess = false;
        private HouseModelDetails m_HouseModelDetails;
        private object m_objSync = new object();

        public HouseModelDetailsImgDowload(string strUrl, string strPath, int timeOut, HouseModelDetails itemObj) : base(strUrl, strPath, timeOut)
        {
            m_HouseModelDetails = itemObj;
        }

        protected override void PostDownload(string strMsg)
        {
            lock (m_objSync)
            {
                if (!string.IsNullOrEmpty(strMsg))
                {
                    // A non-empty message means the download failed, and the record is not saved.
                    m_IsDownloadSuccess = false;
                    return;
                }
                // Set before the save, so a database error, which is only logged, leaves the flag
                // true.
                m_IsDownloadSuccess = true;

                try
                {
                    // A null record is allowed and simply skips the save.
                    if (m_HouseModelDetails != null)
                    {
                        TSingleton<DatabaseOption.DatabaseHelper>.Instance().HouseModelDetailsDataOne(m_HouseModelDetails);
                    }
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.Log("HouseModelDetails imag download Database Download ::::::::::::::::::::::::::::::::" + e.Message);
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
        public static HouseModelDetailsImgDowload Download(Object[] obj)
        {
            return ThreadHelper.CreateImageDownloader<HouseModelDetailsImgDowload>(obj);
        }
    }
}
