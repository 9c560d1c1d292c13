/*
 * Downloads a blueprint design file and, when the download reports no message, stores the
 * blueprint details in the local database through DatabaseHelper. Every outcome dispatches the
 * same DownloadHouseFileEvent instance, with ResponseMsg set to Success or Unsuccess, so listeners
 * learn the result in all cases. Download forwards its argument array to
 * ThreadHelper.CreateDesignDownloader.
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

    internal class MyBluePrintDataFileDownload : DesignDownloader
    {
        protected MyBluePrintDetails m_Details;
        protected DownloadHouseFileEvent m_DownloadEvent;

        public MyBluePrintDataFileDownload(string strUrl, string strPath, int timeOut, MyBluePrintDetails itemObj, DownloadHouseFileEvent downloadEvent) : base(strUrl, strPath, timeOut)
        {
            this.m_Details = itemObj;
            this.m_DownloadEvent = downloadEvent;
        }

        public static void Download(object[] obj)
        {
            ThreadHelper.CreateDesignDownloader<MyBluePrintDataFileDownload>(obj);
        }

        protected override void PostDownload(string strMsg)
        {
            try
            {
                // A null or empty message means the download finished; any text is treated as
                // failure.
                if (string.IsNullOrEmpty(strMsg))
                {
                    TSingleton<DatabaseHelper>.Instance().MyBluePrintDetailsDataOne(m_Details);
                    m_DownloadEvent.ResponseMsg = ResMessages.Success;
                    TSingleton<EventDispatcher>.Instance().DispatchEvent<DownloadHouseFileEvent>(m_DownloadEvent);
                }
                else
                {
                    m_DownloadEvent.ResponseMsg = ResMessages.Unsuccess;
                    TSingleton<EventDispatcher>.Instance().DispatchEvent<DownloadHouseFileEvent>(m_DownloadEvent);
                }
            }
            catch (Exception exception)
            {
                Debug.Log("Database Download inset MyBluePrintDetails::::::::::::::::::::::::::" + exception.Message);
                m_DownloadEvent.ResponseMsg = ResMessages.Unsuccess;
                TSingleton<EventDispatcher>.Instance().DispatchEvent<DownloadHouseFileEvent>(m_DownloadEvent);
            }
        }
    }
}
