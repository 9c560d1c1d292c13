/*
 * Fetches the areas for one pid and keeps them as an id-to-name map. InitValues posts the pid,
 * AnalyseResult parses the JSON reply into m_areaIdName, and GetAddressInfo hands that same map to
 * the caller. PostRequest builds the request through ThreadHelper.CreateUploader.
 */
using MinoLix.Game;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Network;
using LitJson;
using System;
using System.Collections.Generic;
using MinoLix.Tool;
using MinoLix.Utility;
using UnityEngine;

namespace MinoLix.Impl
{
    public class AddressInfoRequest : BaseEmUploader
    {
        string m_pid;
        /// <summary>
        /// Filled only by AnalyseResult; keys are the "id" strings of the reply's "data" entries
        /// and values are their "name" strings.
        /// </summary>
        Dictionary<string, string> m_areaIdName = new Dictionary<string, string>();
        public AddressInfoRequest(string url, string pid)
            : base(url, 5000)
        {
            m_pid = pid;
        }

        public override void InitValues()
        {
            AddValue("pid", new DataVariant(m_pid), true);
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
                // A null reply skips parsing and ends as UPLOAD_STATE_FAIL.
                if (strRecieve != null)
                {
                    try
                    {
                        JsonData jd = JsonMapper.ToObject(strRecieve);
                        // A reply whose errorcode is anything but "0" falls through to
                        // UPLOAD_STATE_FAIL without touching the map.
                        if (jd["errorcode"].ToString() == "0")
                        {
                            int length = jd["data"].Count;
                            for (int i = 0; i < length; i++)
                            {
                                // Dictionary.Add throws on a repeated id, so a reply listing the
                                // same id twice ends in the catch below with UPLOAD_STATE_ERROR.
                                m_areaIdName.Add(jd["data"][i]["id"].ToString(), jd["data"][i]["name"].ToString());
                            }
                            return UploadState.UPLOAD_STATE_OK;
                        }
                    }
                    catch (Exception e)
                    {
                        // Malformed JSON or a missing "data", "id" or "name" field also lands
                        // here, so these give ERROR rather than FAIL.
                        Debug.LogWarning("[AddressInfoRequest]  " + e.Message);
                        return UploadState.UPLOAD_STATE_ERROR;
                    }
                }

            return UploadState.UPLOAD_STATE_FAIL;
        }

        public static AddressInfoRequest PostRequest(string url, string pid)
        {
            return ThreadHelper.CreateUploader<AddressInfoRequest>(url, pid);
        }

        public Dictionary<string, string> GetAddressInfo()
        {
            return m_areaIdName;
        }
    }
}
