/*
 * Image downloader that records whether the download succeeded. PostDownload sets the flag under a
 * lock, and IsDownloadSuccess reads it under the same lock.
 */
using MinoLix.Network;
using UnityEngine;

namespace MinoLix.Impl
{
    class UserInfoImgDownload : ImageDownloader
    {
        /// <summary>
        /// 下載是否成功
        /// </summary>
        public bool m_IsDownloadSuccess;

        private object m_objSync = new object();

        public UserInfoImgDownload(string strUrl, string strPath, int timeOut)
            : base(strUrl, strPath, timeOut)
        {

        }

        /// <summary>
        /// 下載後的一些操作
        /// </summary>
        protected override void PostDownload(string strMsg)
        {


            lock (m_objSync)
            {
                // A null or empty message counts as success, and any non-empty message counts as
                // failure.
                if (!string.IsNullOrEmpty(strMsg))
                {
                    m_IsDownloadSuccess = false;
                    return;
                }
                m_IsDownloadSuccess = true;

                
            }
        }

        public bool IsDownloadSuccess()
        {
            lock (m_objSync)
            {
                return m_IsDownloadSuccess;
            }
        }
    }
}
