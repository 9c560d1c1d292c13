/*
 * Requests goods details for a resource guid and parses the reply into a GoodsInfo. It also works
 * out where that goods image will be stored locally. The result goes to a GoodsContextMenuModel
 * when one was given. Callers can read the same GoodsInfo back through GetGoodsInfo, and after a
 * failed reply the numeric error code through GetErrorCode.
 */
using MinoLix.Core;
using MinoLix.Core.IO;
using MinoLix.DatabaseTableObj;
using MinoLix.GoodsContextMenu;
using MinoLix.Impl;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Network;
using MinoLix.Tool;
using LitJson;
using UnityEngine;

namespace MinoLix.Impl
{
    public class GoodsInfoRequest : BaseEmUploader
    {
        protected int m_nErrorcode;
        protected GoodsContextMenuModel m_model;
        private GoodsInfo m_Info = new GoodsInfo();
        private GameObject m_sender;
        private string m_guid;

        /// <summary>
        /// The base already receives the URL and 5000. The fields are set again here, and read and
        /// write timeouts are raised to 10000.
        /// </summary>
        public GoodsInfoRequest(string url, string guid, GoodsContextMenuModel model)
            : base( url , 5000 )
        {
            m_strUrl = url;
            m_nTimeout = 5000;
            m_nReadTimeout = 10000;
            m_nWriteTimeout = 10000;
            m_model = model;
            m_guid = guid;
        }

        public override void InitValues()
        {
            base.InitValues();
            AddValue("guid", new DataVariant(m_guid), true);
        }

        public int GetErrorCode()
        {
            lock (this)
            {
                return m_nErrorcode;
            }
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            // Only null is rejected; an empty string goes on to the JSON parser.
            if (null != strRecieve)
            {
                JsonData _jd = JsonMapper.ToObject(strRecieve);

                if (_jd["errorcode"].ToString() == "0")
                {
                    JsonData data = _jd["data"];
                    // Builds the local file name from the URL's last segment. For .../abc.jpg?v=2
                    // it takes abc.jpg?v=2, splits it on dots into abc and jpg?v=2, and drops the
                    // query, giving abc.jpg under the goods image folder. A name with more dots
                    // keeps only the first two pieces, so a.b.jpg becomes a.b, and a segment with
                    // no dot throws.
                    string[] strImgUrlArray = (data["imgurl"].ToString()).Split(new char[] { '/' });
                    string[] strImageNameArray = strImgUrlArray[strImgUrlArray.Length - 1].Split(new char[] { '.' });
                    string[] strSufixArray = strImageNameArray[1].Split(new char[] { '?' });//图片后缀
                    string _strDownLoadImageFilePath = System.IO.Path.Combine(TSingleton<UserHelper>.Instance().GetGoodInfoImagePath(), strImageNameArray[0] + "." + strSufixArray[0]);

                    m_Info.GoodsId = data["id"].ToString();
                    m_Info.Name = data["name"].ToString();
                    m_Info.Price = data["price"].ToString();
                    m_Info.LinkUrl = data["linkurl"].ToString();
                    m_Info.ImgUrl = data["imgurl"].ToString();
                    m_Info.ImgPath = _strDownLoadImageFilePath;
                    m_Info.Brand = data["brand"].ToString();
                    if (m_model != null)
                    {
                        m_model.SetGoodsInfo(m_Info);
                    }

                    return UploadState.SUCCESS;
                }
                else
                {
                    // The numeric code is stored only on failure, so it stays 0 after a success.
                    m_nErrorcode = System.Convert.ToInt32(_jd["errorcode"].ToString());
                    m_strError = _jd["msg"].ToString();
                    return UploadState.FAIL_RECIEVE;
                }
            }
            else
                return UploadState.FAIL_RECIEVE;
        }

        /// <summary>
        /// Returns the same instance that was passed to the model, not a copy.
        /// </summary>
        public GoodsInfo GetGoodsInfo()
        {
            return m_Info;
        }

        public GameObject GetSender()
        {
            return m_sender;
        }

        public string GetResGuid()
        {
            return m_guid;
        }

        public static GoodsInfoRequest PostRequest(object[] obj)
        {
            return ThreadHelper.CreateUploader<GoodsInfoRequest>(obj);
        }
    }
}
