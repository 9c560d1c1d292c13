/*
 * Downloads a floor tile style image and records success in a flag. A lock guards the flag,
 * pairing the write in PostDownload with the read in IsDownloadSuccess.
 */
using MinoLix.FloorTile;
using MinoLix.Network;
using UnityEngine;
using LitJson;
using MinoLix.HUD;
using MinoLix.Tool;
using MinoLix.Core;

namespace MinoLix.Impl
{
    public class DownloadTileStyleImg : ImageDownloader
    {
        public bool m_bSuccess;
        object m_objSync = new object();

        public DownloadTileStyleImg(string strUrl, string strPath, int timeOut)
            : base(strUrl, strPath, timeOut)
        {

        }

        /// <summary>
        /// A non-empty message marks failure; an empty or null one marks success.
        /// </summary>
        protected override void PostDownload(string strMsg)
        {
            lock(m_objSync)
            {
                if (!string.IsNullOrEmpty(strMsg))
                {
                    m_bSuccess = false;
                    return;
                }
                m_bSuccess = true;
            }
        }

        public bool IsDownloadSuccess()
        {
            lock (m_objSync)
            {
                return m_bSuccess;
            }
        }

    }
}
