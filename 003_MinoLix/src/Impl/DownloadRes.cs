/*
 * Downloads one Resource asset file and reports progress and outcome to two trackers.
 * SpawnsLoadProgress is keyed by the resource guid; DownloadProgressManager is keyed by the goods
 * id when one is given and by the resource guid otherwise. PostDowloadRes registers that key and
 * builds the downloader with the level-dependent URL and path. The constructor adds the asset to
 * SpawnsLoadProgress, and PostDownload reports OneAssetLoad for it. On success the resource record
 * is also saved to the database.
 */
using MinoLix.Core;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.DownloadMgr;
using MinoLix.Game;
using MinoLix.Network;
using MinoLix.Tool;
using PritaDex.Utility;
using UnityEngine;
using UnityEngine.Networking;

namespace MinoLix.Impl
{
    public class DownloadRes : ResourceDownloader
    {
        protected Resource m_Resource;
        protected string m_goodsId;

        /// <summary>
        /// 120000 is the overall timeout and the read timeout is set separately to 60000.
        /// </summary>
        public DownloadRes(Resource res, string url, string savePath,string goodsId="")
            : base (url, savePath, 120000)
        {
            m_Resource = res;
            m_goodsId = goodsId;
            SetReadTimeout((int)(60000));

            TSingleton<SpawnsLoadProgress>.Instance().AddAsset(m_Resource.Guid);
        }

        protected override void PostDownload(string strMsg)
        {
            // Must match the key PostDowloadRes registered; for example, an empty goodsId gives
            // the resource guid.
            string guid = string.IsNullOrEmpty(m_goodsId) ? m_Resource.Guid : m_goodsId;

            // A non-empty message means the download failed; an empty one means success.
            if (strMsg.Length > 0)
            {
                Debug.LogError(string.Format("DownloadRes Failed : {0} , Guid : {1}",
                    strMsg,
                    m_Resource.Guid));
                TSingleton<SpawnsLoadProgress>.Instance().OneAssetLoad(m_Resource.Guid, false);
                TSingleton<DownloadProgressManager>.Instance().FinishDownload(guid, false);
            }
            else
            {
                TSingleton<SpawnsLoadProgress>.Instance().OneAssetLoad(m_Resource.Guid, true);
                // The database record is written before the progress manager hears of success.
                TSingleton<DatabaseHelper>.Instance().ResourceDataOne(m_Resource);

                TSingleton<DownloadProgressManager>.Instance().FinishDownload(guid, true);
            }
        }

        /// <summary>
        /// Each chunk size feeds the speed tracker under the resource guid, while the progress
        /// fraction goes to the progress manager under the same key PostDownload uses.
        /// </summary>
        protected override void DownLoadPercent(long lCurDataSize, long lOnceDatasize, float progress)
        {
            TSingleton<HttpSpeedWrapper>.Instance().UpdateHttpSpeedSubInfo(m_Resource.Guid, lOnceDatasize, HttpSpeedWrapper.HttpDUType.Download);

            string guid = string.IsNullOrEmpty(m_goodsId) ? m_Resource.Guid : m_goodsId;
            TSingleton<DownloadProgressManager>.Instance().SetResDowloadProgress(guid, progress);
        }

        public static DownloadRes PostDowloadRes(Resource res, string goodsId = "")
        {
            string key = string.IsNullOrEmpty(goodsId) ? res.Guid : goodsId;
            TSingleton<DownloadProgressManager>.Instance().RegisterGuidResDownload(key);

            return ThreadHelper.CreateResDownloader<DownloadRes>(res,
                res.GetAssetUrlByLevel(),
                res.GetAssetPathByLevel(),
                key);
        }

        public bool IsDownloadSuccess()
        {
            DownloadState state = GetState();
            if (state == DownloadState.FINISHED
                || DownloadState.VERIFYED == state)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns 100 when finished or verified, 0 when failed, and -1 for every other state.
        /// </summary>
        public int GetDownloadResult()
        {
            DownloadState state = GetState();
	        if(    DownloadState.FINISHED == state
		    || DownloadState.VERIFYED == state )
	        {
		        return 100;
	        }
	        else if( DownloadState.FAILED == state )
	        {
		        return 0;
	        }
	        else
	        {
		        return -1;
	        }
        }
    }
}
