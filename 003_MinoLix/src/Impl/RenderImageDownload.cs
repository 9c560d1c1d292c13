/*
 * Downloads a rendered image and, when the download reports no message, records the ScreenShotInfo
 * in the local database. A message equal to "file to download exists" also counts as success, so
 * an already present file is treated as downloaded, but no database write is made in that case.
 * The result flag is set and read under m_objSync. ImgDownload builds the argument array in
 * constructor order and returns the downloader so callers can poll IsDownloadSuccess.
 */
namespace MinoLix.Impl
{
    using MinoLix;
    using MinoLix.Core;
    using MinoLix.DatabaseOption;
    using MinoLix.DatabaseTableObj;
    using MinoLix.Game.Event;
    using MinoLix.Network;
    using MinoLix.Tool;
    using System;
    using UnityEngine;

    internal class RenderImageDownload : ImageDownloader
    {
        private ScreenShotInfo m_Info;
        public bool m_bSuccess;
        private object m_objSync = new object();

        public RenderImageDownload(string strUrl, string strPath, int timeOut, ScreenShotInfo info) : base(strUrl, strPath, timeOut)
        {
            this.m_Info = info;
        }

        public static RenderImageDownload ImgDownload(string url, string path, int tiemOut, ScreenShotInfo info)
        {
            return ThreadHelper.CreateImageDownloader<RenderImageDownload>(new object[] { url, path, tiemOut, info });
        }

        public bool IsDownloadSuccess()
        {
            lock (this.m_objSync)
            {
                return this.m_bSuccess;
            }
        }

        protected override void PostDownload(string strMsg)
        {
            lock (this.m_objSync)
            {
                if (!string.IsNullOrEmpty(strMsg))
                {
                    // Example: "file to download exists" gives true with no database write, while
                    // any other text gives false.
                    if (strMsg == "file to download exists")
                    {
                        this.m_bSuccess = true;
                    }
                    else
                    {
                        this.m_bSuccess = false;
                    }
                }
                else
                {
                    this.m_bSuccess = true;
                    // The flag is set before the database write, so a database exception below is
                    // only logged and the result stays true.
                    try
                    {
                        if (this.m_Info != null)
                        {
                            TSingleton<DatabaseHelper>.Instance().ScreenShotDataOne(this.m_Info);
                        }
                    }
                    catch (Exception exception)
                    {
                        Debug.Log("Database ImageDownload ::::::::::::::::::::::::::::::::" + exception.Message);
                    }
                }
            }
        }
    }
}
