/*
 * Requests a resource's details from the server and converts the JSON reply into a Resource
 * object. The constructor fills m_Dic with the request fields and InitValues posts every entry.
 * AnalyseResult parses the reply into the intermediate ResInfo and copies it into m_resource.
 * GetResource then hands m_resource out as a deep copy. DownloadGoodsInfo reuses all of this but
 * looks the resource up by goods id instead of guid.
 */
using System;
using System.Collections.Generic;
using MinoLix.Core;
using MinoLix.Core.IO;
using MinoLix.DatabaseTableObj;
using MinoLix.Network;
using UnityEngine;
using LitJson;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Tool;
using UnityEngine.Networking;


namespace MinoLix.Impl
{
    /// <summary>
    /// Holds the parsed reply fields until AnalyseResult copies them into a Resource.
    /// </summary>
    public class ResInfo
    {
        public string Guid { get; set; }
        public string Title { get; set; }
        public string MeshName { get; set; }
        public string CompanyId { get; set; }
        public string Img { get; set; }
        public int AddTime { get; set; }
        public int MdyTime { get; set; }
        public string AssetFile { get; set; }
        public string LowAssetFile { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
        public int Placement { get; set; }
        public string GoodsId { get; set; }
        public string MapId { get; set; }
    }

    public class DownloadResInfo : BaseEmUploader
    {
        /// <summary>
        /// Shared by all instances. It is sent as the type field and selects which asset file
        /// fields AnalyseResult reads. Only "ALL" is assigned here, so both files are read.
        /// </summary>
        protected static string s_strType = "ALL";
        /// <summary>
        /// Request fields posted by InitValues; a subclass constructor can replace the dictionary
        /// before InitValues runs.
        /// </summary>
        protected Dictionary<string, string> m_Dic;
        protected ResInfo m_resInfo = new ResInfo();
        protected Resource m_resource;
        protected string m_ErrorCode = "";

        public DownloadResInfo(string url, string strGuid)
            : base(url, 30000)
        {
            m_Dic = new Dictionary<string, string>();
            m_Dic.Add("guid", strGuid);
            m_Dic.Add("type", s_strType);
        }

        public string GetErrorCode()
        {
            lock (this)
            {
                return m_ErrorCode;
            }
        }

        public override void InitValues()
        {
            base.InitValues();
            foreach (string key in m_Dic.Keys)
            {
                AddValue(key, new DataVariant(m_Dic[key]), true);
            }
        }

        public static DownloadResInfo PostRequestDownloadResInfo(string strGuid)
        {
            return ThreadHelper.CreateUploader<DownloadResInfo>(
                TSingleton<URLconfig>.Instance().ResourceInfoUrl,
                strGuid);
        }

        public override bool IsFinished()
        {
            if (!base.IsFinished())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True only once the base has recorded SUCCESS, which AnalyseResult returns after a zero
        /// error code.
        /// </summary>
        public bool IsUploadSuccess()
        {
            lock (this)
            {
                if (m_eUploadState == UploadState.SUCCESS)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Compares the stored server error code with 40001; the code is empty until a reply has
        /// been parsed.
        /// </summary>
        public bool IsDataExist { get{return  string.Equals(m_ErrorCode, "40001"); } }

        /// <summary>
        /// Returns a deep copy so callers cannot change the stored resource, or null before a
        /// successful parse.
        /// </summary>
        public Resource GetResource()
        {
            lock (this)
            {
                if (null != m_resource)
                {
                    return m_resource.DeepCopy() as Resource;
                }
                return null;
            }
        }

        // 如果资源有更新,删除
        public bool TrySetUpdate(Resource dataRes)
        {
            // Needs a prior successful parse, since m_resource is set only then. A matching guid
            // with a different update time deletes the local asset at the current level's path and
            // returns true; otherwise nothing is deleted.
            if (dataRes.Guid == m_resource.Guid)
            {
                if (dataRes.UpdateTime != m_resource.UpdateTime)
                {
                    FileHelper.DeleteFile(dataRes.GetAssetPathByLevel());
                    return true;
                }
            }
            return false;
        }
        protected override UploadState AnalyseResult(string strRecieve)
        {
            if (!string.IsNullOrEmpty(strRecieve))
            {
                JsonData _jd = JsonMapper.ToObject(strRecieve);

                // The code is stored before the check, so GetErrorCode and IsDataExist also see
                // failure codes.
                m_ErrorCode = _jd["errorcode"].ToString();
                if (m_ErrorCode == "0")
                {
                    JsonData jdata = _jd["data"];
                    m_resInfo.Guid = jdata["guid"].ToString();
                    m_resInfo.Title = jdata["title"].ToString();
                    m_resInfo.MeshName = jdata["mesh"].ToString();
                    m_resInfo.CompanyId = jdata["gid"].ToString();
                    m_resInfo.Img = jdata["img"].ToString();
                    m_resInfo.AddTime = int.Parse(jdata["add_time"].ToString());
                    m_resInfo.MdyTime = int.Parse(jdata["mdy_time"].ToString());
                    m_resInfo.GoodsId = jdata["goods_id"].ToString();
                    m_resInfo.MapId = jdata["index"].ToString();

                    // The 3d_ext block is optional. If any value in it is missing or unparseable,
                    // placement falls back to 1024 and all three coordinates to 0, even ones
                    // already parsed.
                    try
                    {
                        m_resInfo.Placement = int.Parse(jdata["3d_ext"]["Placement"].ToString());
                        m_resInfo.X = float.Parse(jdata["3d_ext"]["X"].ToString());
                        m_resInfo.Y = float.Parse(jdata["3d_ext"]["Y"].ToString());
                        m_resInfo.Z = float.Parse(jdata["3d_ext"]["Z"].ToString());

                    }
                    catch
                    {
                        m_resInfo.Placement = 1024;
                        m_resInfo.X = m_resInfo.Y = m_resInfo.Z = 0;
                    }

                    // A type value outside these three cases leaves both asset file fields null.
                    switch (s_strType)
                    {
                        case "ASSET_FILE":
                            m_resInfo.AssetFile = jdata["asset_file"].ToString();
                            break;
                        case "LOW_ASSET_FILE":
                            m_resInfo.LowAssetFile = jdata["low_asset_file"].ToString();
                            break;
                        case "ALL":
                            m_resInfo.AssetFile = jdata["asset_file"].ToString();
                            m_resInfo.LowAssetFile = jdata["low_asset_file"].ToString();
                            break;
                    }

                    // A new Resource is built on every parse, so an earlier result is replaced
                    // rather than merged.
                    m_resource = new Resource();
                    m_resource.Name = m_resInfo.Title;
                    m_resource.MeshName = m_resInfo.MeshName;
                    m_resource.Guid = m_resInfo.Guid;
                    m_resource.AssetUrl = m_resInfo.AssetFile;
                    m_resource.LowAssetUrl = m_resInfo.LowAssetFile;
                    m_resource.CreateTime = m_resInfo.AddTime;
                    m_resource.UpdateTime = m_resInfo.MdyTime;
                    m_resource.X = m_resInfo.X;
                    m_resource.Y = m_resInfo.Y;
                    m_resource.Z = m_resInfo.Z;
                    m_resource.Position = m_resInfo.Placement;
                    m_resource.GoodId = m_resInfo.GoodsId;
                    m_resource.MapId = m_resInfo.MapId;
                    m_resource.CompanyId = m_resInfo.CompanyId;
                    // These fields are optional. The first missing one ends the block silently;
                    // fields before it stay set and later ones keep their defaults.
                    try
                    {
                        m_resource.cid0 = jdata["cid0"].ToString();
                        m_resource.cid1 = jdata["cid1"].ToString();
                        m_resource.cid2 = jdata["cid2"].ToString();
                        m_resource.ImgUrl = jdata["img"].ToString();
                    }
                    catch
                    {
                    }
                    return UploadState.SUCCESS;
                }
                else
                {
                    return UploadState.FAIL_RECIEVE;
                }
            }
            return UploadState.FAIL_RECIEVE;
        }
    }

    /// <summary>
    /// Same request and parsing as DownloadResInfo, but keyed by goods id.
    /// </summary>
    public class DownloadGoodsInfo : DownloadResInfo
    {
        public DownloadGoodsInfo(string url, string goodsId)
            : base(url, "")
        {
            // The base constructor already filled m_Dic with a guid entry; replacing the
            // dictionary means only goods_id and type are posted.
            m_Dic = new Dictionary<string, string>();
            m_Dic.Add("goods_id", goodsId);
            m_Dic.Add("type", s_strType);
        }

        /// <summary>
        /// The argument is passed on as the goods id, and the request goes to the by-id URL.
        /// </summary>
        public static DownloadGoodsInfo PostRequestDownloadResInfoByGoodsId(string strGuid)
        {
            return ThreadHelper.CreateUploader<DownloadGoodsInfo>(
                TSingleton<URLconfig>.Instance().ResourcesInfoByIdUrl,
                strGuid);
        }
    }
}
