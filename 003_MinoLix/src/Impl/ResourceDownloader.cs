/*
 * Abstract base for resource downloads that raises any timeout below 60000 to 60000 and decrypts
 * the received bytes in OnVerifyData.
 */
using UnityEngine;
using MinoLix.Network;
using PritaDex.Utility;
using UnityEngine.Networking;

namespace MinoLix.Impl
{
    public abstract class ResourceDownloader : Downloader
    {
        public ResourceDownloader(string strUrl, string strPath, int nTimeout)
            : base(strUrl, strPath, nTimeout)
        {
            if (m_nTimeout < 60000)
            {
                m_nTimeout = 60000;
            }
        }

        /// <summary>
        /// A Decrypt result of -4 is returned unchanged, and 0 replaces the buffer with the
        /// decrypted bytes. Any other result keeps the received bytes and still returns 0.
        /// </summary>
        protected override int OnVerifyData(ref byte[] recievedData)
        {
            int decodeResult;
            var decodedData = VisionAssetLoader.Decrypt(recievedData, out decodeResult);
            if (decodeResult == -4)
                return decodeResult;

            if (decodeResult == 0)
                recievedData = decodedData;

            return 0;
        }
    }
}
