/*
 * Minimal image downloader that only logs. PostDownload reports the saved file path or the error
 * message, and DownLoadPercent logs the thread id and progress for each chunk. TestDownload starts
 * three downloads of one image to three local files.
 */
using System.Threading;
using MinoLix.Tool;
using UnityEngine;
using UnityEngine.Networking;

namespace MinoLix.Impl
{
    public class DownloadTemplate : ImageDownloader
    {
        /// <summary>
        /// The 5000 timeout is raised to 30000 by ImageDownloader.
        /// </summary>
        public DownloadTemplate(string url, string path)
            :base(url, path,5000)
        {
        }
        protected override void PostDownload(string strMsg)
        {
            if (strMsg.Length == 0)
            {
                Debug.Log(this.GetName() + " success, file location: " + GetFilePath());
            }
            else
            {
                Debug.Log(this.GetName() + " error: " + strMsg);
            }
        }

        protected override void DownLoadPercent(long lCurDataSize, long lOnceDatasize, float progress)
        {
            Debug.Log("Thread id: " + Thread.CurrentThread.ManagedThreadId);
            Debug.Log("download " + m_strUrl + " c: " + lCurDataSize + " progress: " + progress.ToString("f2"));
        }

        /// <summary>
        /// Only the first downloader is returned; this method keeps no reference to the other two.
        /// </summary>
        public static DownloadTemplate TestDownload()
        {
            DownloadTemplate t = ThreadHelper.CreateImageDownloader<DownloadTemplate>("http://img01.taopic.com/140908/235110-140ZPG15845.jpg", "D:\\test.jpg");
            ThreadHelper.CreateImageDownloader<DownloadTemplate>("http://img01.taopic.com/140908/235110-140ZPG15845.jpg", "D:\\test1.jpg");
            ThreadHelper.CreateImageDownloader<DownloadTemplate>("http://img01.taopic.com/140908/235110-140ZPG15845.jpg", "D:\\test2.jpg");
            return t;
        }
    }
}
