/*
 * Downloads a blueprint image and, on success, writes the associated BluePrintInfo to the local
 * database. PostDownload writes the outcome flag and IsDownloadSuccess reads it, both under the
 * same private lock object, so a reader on another thread sees a finished result. A database error
 * is logged but leaves the flag true, since the download itself succeeded.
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

    internal class MyBluePrintImgDownload : ImageDownloader
    {
        private BluePrintInfo m_BluePrintInfo;
        /// <summary>
        /// Assigned only inside PostDownload while m_objSync is held.
        /// </summary>
        public bool m_IsDownloadSuccess;
        private object m_objSync = new object();

        public MyBluePrintImgDownload(string strUrl, string strPath, int timeOut, BluePrintInfo itemObj) : base(strUrl, strPath, timeOut)
        {
            this.m_BluePrintInfo = itemObj;
        }

        public static void Download(object[] obj)
        {
            ThreadHelper.CreateImageDownloader<MyBluePrintImgDownload>(obj);
        }

        public bool IsDownloadSuccess()
        {
            lock (this.m_objSync)
            {
                return this.m_IsDownloadSuccess;
            }
        }

        protected override void PostDownload(string strMsg)
        {
            lock (this.m_objSync)
            {
                // Any non-empty message counts as failure. A null BluePrintInfo still counts as
                // success but skips the database write.
                if (!string.IsNullOrEmpty(strMsg))
                {
                    this.m_IsDownloadSuccess = false;
                }
                else
                {
                    this.m_IsDownloadSuccess = true;
                    try
                    {
                        if (this.m_BluePrintInfo != null)
                        {
                            TSingleton<DatabaseHelper>.Instance().BulePrintDataOne(this.m_BluePrintInfo);
                        }
                    }
                    catch (Exception exception)
                    {
                        Debug.Log("Database MyBluePrintImgDownload ::::::::::::::::::::::::::::::::" + exception.Message);
                    }
                }
            }
        }
    }
}
