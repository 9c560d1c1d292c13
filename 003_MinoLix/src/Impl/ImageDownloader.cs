/*
 * Abstract base for image downloads that only enforces a minimum timeout: anything under 30000,
 * such as 5000, becomes 30000.
 */
using MinoLix.Network;
using UnityEngine;
using MinoLix.Manager;
using MinoLix.Core;
using UnityEngine.Networking;

namespace MinoLix.Impl
{
    public abstract class ImageDownloader : Downloader
    {
        public ImageDownloader(string strUrl, string strPath,int nTimeout)
            : base(strUrl, strPath,nTimeout)
        {
            if( m_nTimeout < 30000 )
            {
                m_nTimeout = 30000;
            }
        }
    }
}
