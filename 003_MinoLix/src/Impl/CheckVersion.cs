/*
 * Asks the server for the latest version of one version type, parses the JSON reply into fields,
 * and turns them into a CheckVersionEvent. The base uploader posts the fields added in InitValues
 * and hands the raw reply to AnalyseResult. It then passes the resulting UploadState to
 * FinishUpload, which reads the m_ fields AnalyseResult filled, so that order matters.
 * FinishUpload decides whether the check succeeded and whether a download is needed, using
 * IsDownloadAPP to compare dotted version strings. It dispatches the event through the
 * EventDispatcher singleton whatever the outcome.
 */
using System;
using MinoLix.Core;
using MinoLix.Game.Event;
using MinoLix.Network;
using MinoLix.Utility;
using LitJson;
using UnityEngine;

namespace MinoLix.Impl
{
    class CheckVersion : BaseEmUploader
    {
        /// <summary>
        /// State code from the reply's data.state; FinishUpload only runs the version comparison
        /// when it is 1.
        /// </summary>
        protected int m_CurrentVersionState;
        protected string m_ErrorCode = "";
        protected string m_Version = "";
        protected string m_CurrentVersion = "";
        protected string m_DownloadUrl = "";
        protected string m_strMsg;
        /// <summary>
        /// Taken from the reply's data.force_update; outside the em720 type, the comparison runs
        /// only when this and the state are both 1.
        /// </summary>
        protected int m_ForceUpdate;
        private string m_VersionType = "";
        private string m_SoftUrl;
        protected bool m_bIsDownload = false;
        /// <summary>
        /// Window title that FinishUpload applies for version types other than em720.
        /// </summary>
        private string m_title = "星野家装";       

        /// <summary>
        /// Supplied by the caller; FinishUpload writes the outcome into it and then dispatches it.
        /// </summary>
        private MinoLix.Game.Event.CheckVersionEvent m_CheckVersionEvent;


        /// <summary>
        /// The base gets a 30000 timeout. currentVersion must be a dotted string with at least
        /// three parts, such as 1.2.3, for the comparison to run.
        /// </summary>
        public CheckVersion(string url, string version_type, string currentVersion, MinoLix.Game.Event.CheckVersionEvent versionEvent)
            : base(url, 30000)
        {
            m_VersionType = version_type;
            m_CurrentVersion = currentVersion;
            m_CheckVersionEvent = versionEvent;
        }

        public override void InitValues()
        {
            base.InitValues();
            // Adds the version type to whatever fields the base sets up.
            AddValue("version_type", new DataVariant(m_VersionType), true);
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            // A null or empty reply is a receive failure, with nothing logged.
            if (!string.IsNullOrEmpty(strRecieve))
            {
                Debug.LogWarning(strRecieve);
                try
                {
                    JsonData _jd = JsonMapper.ToObject(strRecieve);

                    // A missing key, or a value the int casts reject, throws and the catch turns
                    // it into FAIL_RECIEVE; fields assigned before the throw keep their new
                    // values.
                    m_ErrorCode = _jd["errorcode"].ToString();
                    if (m_ErrorCode == "0")
                    {
                        JsonData data = _jd["data"];
                        m_Version = data["latest_version"].ToString();
                        m_ForceUpdate = (int)data["force_update"];
                        m_DownloadUrl = data["download_url"].ToString();
                        m_CurrentVersionState = (int)data["state"];
                        m_strMsg = data["msg"].ToString();
                        m_SoftUrl = data["soft_url"].ToString();
                        return UploadState.SUCCESS;
                    }
                    else
                    {
                        Debug.Log("errorcode:" + _jd["errorcode"].ToString() + "_msg:" + _jd["msg"].ToString());
                        // The server message is kept in the base's error string for callers.
                        m_strError = _jd["msg"].ToString();
                        return UploadState.FAIL_RECIEVE;
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("Recieve wrong information about checkversion, exception occurs: " + ex.Message);
                    return UploadState.FAIL_RECIEVE;
                }
            }
            return UploadState.FAIL_RECIEVE;
        }

        protected override void FinishUpload(UploadState eState)
        {
            // Starts as failed, so any skipped branch or exception dispatches a failed check.
            m_CheckVersionEvent.IsCheckSuccess = false;
            try
            {
                if (eState == UploadState.SUCCESS)
                {
                    m_CheckVersionEvent.VersionState = m_CurrentVersionState;
                    // For em720 with state 1, success needs a non-empty version and URL in the
                    // reply and at least three parts in both version strings; otherwise
                    // IsCheckSuccess stays false.
                    if (m_VersionType == (string)"em720" && m_CurrentVersionState == 1)
                    {
                        string[] CurrentVersionNumber = m_CurrentVersion.Split('.');
                        if (!string.IsNullOrEmpty(m_Version) && !string.IsNullOrEmpty(m_DownloadUrl))
                        {
                            string[] VersionNumber = m_Version.Split('.');
                            if (VersionNumber.Length >= 3 && CurrentVersionNumber.Length >= 3)
                            {
                                m_bIsDownload = IsDownloadAPP(VersionNumber, CurrentVersionNumber);
                                m_CheckVersionEvent.IsCheckSuccess = true;
                                m_CheckVersionEvent.IsDownload = m_bIsDownload;
                                m_CheckVersionEvent.DownloadUrl = m_DownloadUrl;
                                m_CheckVersionEvent.Msg = m_strMsg;
                            }
                        }
                    }
                    else
                    {
                        // A forced update with state 1 runs the same comparison but passes SoftUrl
                        // instead of Msg. Any other state or force value counts as success and
                        // carries only the message.
                        if (m_CurrentVersionState == 1 && m_ForceUpdate == 1)
                        {
                            string[] CurrentVersionNumber = m_CurrentVersion.Split('.');
                            if (!string.IsNullOrEmpty(m_Version) && !string.IsNullOrEmpty(m_DownloadUrl))
                            {
                                string[] VersionNumber = m_Version.Split('.');
                                if (VersionNumber.Length >= 3 && CurrentVersionNumber.Length >= 3)
                                {
                                    m_bIsDownload = IsDownloadAPP(VersionNumber, CurrentVersionNumber);
                                    m_CheckVersionEvent.IsCheckSuccess = true;
                                    m_CheckVersionEvent.IsDownload = m_bIsDownload;
                                    m_CheckVersionEvent.DownloadUrl = m_DownloadUrl;
                                    m_CheckVersionEvent.SoftUrl = m_SoftUrl;
                                }
                            }
                        }
                        else
                        {
                            m_CheckVersionEvent.IsCheckSuccess = true;
                            m_CheckVersionEvent.Msg = m_strMsg;
                        }
                        // Both em720 and other types reach this branch, but only non-em720 types
                        // change the title; em720 with a state other than 1 leaves it alone.
                        if (m_VersionType != (string)"em720")
                        {
                            PcWindowsSetting.SetWindowTitle(m_title);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Debug.LogError("[CheckVersion.FinishUpload] exception : " + ex.Message);
                m_CheckVersionEvent.IsCheckSuccess = false;
            }
            finally
            {
                // Runs in finally, so listeners get the event after success, failure or an
                // exception alike.
                TSingleton<EventDispatcher>.Instance().DispatchEvent<CheckVersionEvent>(m_CheckVersionEvent);
            }
        }

        /// <summary>
        /// Returns true when the remote version is newer, comparing major, minor and build, then
        /// the revision only if both sides have a fourth part. Example: current 1.2.3 against
        /// latest 1.3.0 gives minor 2 &lt; 3, so true; current 1.2.10 against latest 1.2.9 gives
        /// false. Callers pass arrays of at least three parts.
        /// </summary>
        private bool IsDownloadAPP(string[] versionNumber, string[] currentVersion)
        {
            int curMajor, versionMajor, curMinor, versionMinor, curBuild, versionBuild = 0;
            int curRevision = 0;
            int versionRevision = 0;

            // Any of the first three parts that is not an integer counts as needing a download.
            if (!int.TryParse(currentVersion[0], out curMajor) || !int.TryParse(versionNumber[0], out versionMajor) ||
                !int.TryParse(currentVersion[1], out curMinor) || !int.TryParse(versionNumber[1], out versionMinor) ||
                !int.TryParse(currentVersion[2], out curBuild) || !int.TryParse(versionNumber[2], out versionBuild))
            {
                return true;
            }


            if ( versionNumber.Length >= 4 && currentVersion.Length >= 4 )
            {
                if ( !int.TryParse(currentVersion[3], out curRevision) || !int.TryParse(versionNumber[3], out versionRevision) )
                {
                    return true;
                }
            }

            if (curMajor > versionMajor)
                return false;
            else if (curMajor < versionMajor)
                return true;

            if (curMinor > versionMinor)
                return false;
            else if (curMinor < versionMinor)
                return true;

            if (curBuild > versionBuild)
                return false;
            else if (curBuild < versionBuild)
                return true;

            if (versionNumber.Length >= 4 && currentVersion.Length >= 4)
            {
                if ( curRevision > versionRevision )
                    return false;
                else if ( curRevision < versionRevision )
                    return true;
            }
            
            // Equal versions need no download.
            return false;
        }
    }
}
