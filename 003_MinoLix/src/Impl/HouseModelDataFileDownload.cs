/*
 * Finishes a house data file download by saving the house's details to the local database and
 * announcing the result through a DownloadHouseFileEvent. The base downloader calls PostDownload
 * with the outcome message. An empty message leads to a save and Success, while any other message,
 * or an exception during the save, is reported as Unsuccess.
 */
using System;
using MinoLix.Tool;
using MinoLix.Game.Event;
using MinoLix.Core;
using MinoLix.DatabaseTableObj;

namespace MinoLix.Impl
{
    internal class HouseModelDataFileDownload : HouseDownloader
    {
        protected HouseModelDetails m_Details;
        protected DownloadHouseFileEvent m_DownloadEvent;

        public HouseModelDataFileDownload(string strUrl, string strPath, int timeOut,HouseModelDetails itemObj, DownloadHouseFileEvent downloadEvent) : base(strUrl, strPath, timeOut)
        {
            m_Details = itemObj;
            m_DownloadEvent = downloadEvent;
        }

        protected override void PostDownload(string strMsg)
        {
            try
            {
                if (string.IsNullOrEmpty(strMsg))
                {
                    // Details are written before listeners hear Success, so a handler can already
                    // read the stored record.
                    TSingleton<DatabaseOption.DatabaseHelper>.Instance().HouseModelDetailsDataOne(m_Details);
                    m_DownloadEvent.ResponseMsg = ResMessages.Success;
                    TSingleton<EventDispatcher>.Instance().DispatchEvent(m_DownloadEvent);

                }
                else
                {
                    m_DownloadEvent.ResponseMsg = ResMessages.Unsuccess;
                    TSingleton<EventDispatcher>.Instance().DispatchEvent(m_DownloadEvent);
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("Database Download inset MyBluePrintDetails::::::::::::::::::::::::::" + e.Message);
                // A failed save is reported like a failed download.
                m_DownloadEvent.ResponseMsg = ResMessages.Unsuccess;
                TSingleton<EventDispatcher>.Instance().DispatchEvent(m_DownloadEvent);
            }
        }

        /// <summary>
        /// Returns nothing, so the outcome is known only from the dispatched event. The object
        /// array goes unchanged to ThreadHelper.CreateHouseDownloader.
        /// </summary>
        public static void Download(Object[] obj)
        {
            ThreadHelper.CreateHouseDownloader<HouseModelDataFileDownload>(obj);
        }
    }
}
