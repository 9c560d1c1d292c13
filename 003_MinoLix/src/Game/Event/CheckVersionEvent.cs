/*
 * Carries the outcome of a version check as plain mutable state: a download flag, a success flag,
 * two URL strings, an integer state and a message. Every property reads and writes its backing
 * field directly, with no validation.
 */
using MinoLix.Game.HouseManager;
using UnityEngine;

namespace MinoLix.Game.Event
{
    public class CheckVersionEvent : EventBase
    {
        private bool m_bIsDownload;
        private bool m_bIsCheckSuccess;
        /// <summary>
        /// Both URL fields start as empty strings rather than null, while m_msg stays null until
        /// Msg is set.
        /// </summary>
        private string m_DownloadUrl = "";
        private string m_SoftUrl = "";

        private int m_versionState;
        private string m_msg;

        public CheckVersionEvent()
        {
        }

        public bool IsDownload
        {
            get { return m_bIsDownload; }
            set { m_bIsDownload = value; }
        }


        public bool IsCheckSuccess
        {
            get { return m_bIsCheckSuccess; }
            set { m_bIsCheckSuccess = value; }
        }

        public string DownloadUrl
        {
            get { return m_DownloadUrl; }
            set { m_DownloadUrl = value; }
        }

        public string SoftUrl
        {
            get { return m_SoftUrl; }
            set { m_SoftUrl = value; }
        }

        public int VersionState
        {
            get { return m_versionState; }
            set { m_versionState = value; }
        }

        public string Msg
        {
            get { return m_msg; }
            set { m_msg = value; }
        }
    }
}
