/*
 * Requests one page of render images and turns the reply's data.list array into ImageListInfo
 * entries held in the public m_ImageList. The page number, page size, state filter and home guid
 * are fixed in the constructor. They are copied as strings into a dictionary that InitValues posts
 * as form fields p, size, state and home_guid. On errorcode "0" the list is cleared and refilled;
 * otherwise it is left as it was and the code and message are stored.
 */
namespace MinoLix.Impl
{
    using MinoLix;
    using MinoLix.Core;
    using MinoLix.Manager.ConfigMgr;
    using MinoLix.Network;
    using MinoLix.Tool;
    using LitJson;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Plain record for one list entry; the state and both times keep the integer values parsed
    /// from the reply.
    /// </summary>
    public class ImageListInfo
    {
        public string m_strGuid;
        public string m_strHomeGuid;
        public int m_nState;
        public int m_nAddTime;
        public int m_nMdyTime;
        public string m_strImage;
    }

    internal class RenderImageList : BaseEmUploader
    {
        protected int m_nErrorcode;
        private int m_nPage = -1;
        private int m_nSize = -1;
        private int m_nState = -1;
        private string m_strHomeGuid = string.Empty;
        protected Dictionary<string, string> m_Dic = new Dictionary<string, string>();
        public List<ImageListInfo> m_ImageList = new List<ImageListInfo>();

        public RenderImageList(string url, int p, int size, int state, string homeGuid) : base(url, 0x1388)
        {
            this.m_strUrl = url;
            this.m_nPage = p;
            this.m_nSize = size;
            this.m_nState = state;
            this.m_strHomeGuid = homeGuid;
            this.m_nTimeout = 0x1388;
            this.m_nReadTimeout = 0x2710;
            this.m_nWriteTimeout = 0x2710;
            // Example: page 2, size 20, state 1 and home guid H give the fields p=2, size=20,
            // state=1 and home_guid=H. Dictionary.Add throws on a duplicate key, so these four
            // adds must run only once per instance.
            this.m_Dic.Add("p", this.m_nPage.ToString());
            this.m_Dic.Add("size", this.m_nSize.ToString());
            this.m_Dic.Add("state", this.m_nState.ToString());
            this.m_Dic.Add("home_guid", this.m_strHomeGuid);
        }

        public override void InitValues()
        {
            base.InitValues();
            // Posts every dictionary entry as its own form value, so a key added to m_Dic before
            // this runs is sent too.
            foreach (string str in this.m_Dic.Keys)
            {
                base.AddValue(str, new DataVariant(this.m_Dic[str]), true);
            }
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            JsonData data = JsonMapper.ToObject(strRecieve);
            if (data["errorcode"].ToString() == "0")
            {
                Debug.Log("[RenderImageList]   " + data["msg"].ToString());
                // An empty list array leaves m_ImageList empty and still yields US_Done.
                JsonData data2 = data["data"]["list"];
                // Each entry is parsed and stored in m_ImageList.
                this.m_ImageList.Clear();
                for (int i = 0; i < data2.Count; i++)
                {
                    ImageListInfo info = new ImageListInfo();
                    info.m_strGuid = data2[i]["guid"].ToString();
                    info.m_strHomeGuid = data2[i]["home_guid"].ToString();
                    // state, add_time and mdy_time must parse as int. A non-numeric value makes
                    // int.Parse throw a FormatException out of this method, leaving m_ImageList
                    // partly filled.
                    info.m_nState = int.Parse(data2[i]["state"].ToString());
                    info.m_nAddTime = int.Parse(data2[i]["add_time"].ToString());
                    info.m_nMdyTime = int.Parse(data2[i]["mdy_time"].ToString());
                    info.m_strImage = data2[i]["img"].ToString();
                    this.m_ImageList.Add(info);
                }
                return UploadState.US_Done;
            }
            Debug.Log(("errorcode:" + data["errorcode"].ToString()) + "_msg:" + data["msg"].ToString());
            this.m_nErrorcode = Convert.ToInt32(data["errorcode"].ToString());
            this.m_strError = data["msg"].ToString();
            return UploadState.US_Exception;
        }
    }
}
