/*
 * Two abstract Downloader bases for houses and designs. Each raises any timeout below 30000 to
 * 30000 and leaves the rest of the download behaviour to Downloader and its subclasses. For
 * example, 5000 becomes 30000 while 45000 is kept.
 */
using System.Security.Cryptography;
using MinoLix.Network;
using UnityEngine;
using UnityEngine.Networking;

namespace MinoLix.Impl
{
    public abstract class HouseDownloader : Downloader
    {
        public HouseDownloader(string strUrl, string strPath,int nTimeout)
            : base(strUrl, strPath,nTimeout)
        {
            if( m_nTimeout < 30000 )
            {
                m_nTimeout = 30000;
            }
        }
    }

    public abstract class DesignDownloader : Downloader
    {
        public DesignDownloader(string strUrl, string strPath, int nTimeout)
            : base(strUrl, strPath, nTimeout)
        {
            if (m_nTimeout < 30000)
            {
                m_nTimeout = 30000;
            }
        }
    }
}
