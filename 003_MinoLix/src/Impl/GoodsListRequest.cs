/*
 * Requests one page of goods for a category from the server and turns the JSON reply into
 * GoodsItem records for the model. The constructor stores the query and InitValues turns it into
 * request fields. AnalyseResult parses the reply into GoodsListInfo entries, maps each one to a
 * GoodsItem with a local image path, and checks the local database and image file to set IsExists.
 * The finished page goes to the model through GoodsPager, along with the server's total count. The
 * error code is read and written under a lock on the instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System.IO;

using MinoLix.Core;
using MinoLix.Edit3D;
using MinoLix.Network;
using MinoLix.Tool;
using MinoLix.Core.IO;
using MinoLix.DatabaseTableObj;
using MinoLix.Game;

namespace MinoLix.Impl
{
	/// <summary>
	/// One entry of the server's goods list as parsed in GoodsListRequest.AnalyseResult. vSize and
	/// ePlaceType come from the optional 3d_ext object and fall back to zero and Invalid.
	/// </summary>
	public class GoodsListInfo
	{
		public GoodsListInfo()
		{
            
		}

       
		public string guid
		{
			get;
			set;
		}

		public string title
		{
			get;
			set;
		}

		public string img
		{
			get;
			set;
		}

		/// <summary>
		/// Compared with the stored UpdateTime to decide whether the cached image is still current.
		/// </summary>
		public int mdy_time
		{
			get;
			set;
		}

		public string cid0
		{
			get;
			set;
		}

        public string cid1
        {
            get;
            set;
        }

        public string cid2
        {
            get;
            set;
        }

        public string goods_id
        {
            get;
            set;
        }

        public UnityEngine.Vector3 vSize
        {
            get;
            set;
        }

        public MinoLix.Game.PlaceType ePlaceType
        {
            get;
            set;
        }
    }

    
    class GoodsListRequest: BaseEmUploader
    {

        
        protected string m_strErrorMsg = string.Empty;
        protected int m_nErrorcode = 0;
        protected int m_pageNum = 1;
        protected int m_pageSize=10;
        /// <summary>
        /// Receives the parsed page through GoodsPager.
        /// </summary>
        protected ModelInterface m_Model;
        protected string m_categoryId;
        protected string m_keyword;
        /// <summary>
        /// Selects the field that carries m_categoryId: 2 sends it as cid1, and any other value
        /// sends it as cid2.
        /// </summary>
        protected int m_level;
        /// <summary>
        /// Sent to the server as the official field.
        /// </summary>
        protected int m_ResourceKind;

        /// <summary>
        /// The base gets a timeout of 5000, and the body then sets read and write timeouts of 10000
        /// on top of it.
        /// </summary>
        public GoodsListRequest(string url, ModelInterface model,string categoryId, int pageNum,int pageSize,string keyword,int level,int kind):base(url, 5000)
        {
            this.m_strUrl = url;
            this.m_nTimeout = 5000;
            this.m_nReadTimeout = 10000;
            this.m_nWriteTimeout = 10000;
            this.m_Model = model;
            this.m_categoryId = categoryId;
            this.m_pageNum = pageNum;
            this.m_pageSize = pageSize;
            this.m_keyword = keyword;
            this.m_level = level;
            m_ResourceKind = kind;
        }


        /// <summary>
        /// Shares a lock on the instance with SetErrorCode, so AnalyseResult can set the code while
        /// other code reads it.
        /// </summary>
        public int GetErrorCode()
        {
            lock (this)
            {
                return m_nErrorcode;
            }
        }


        public void SetErrorCode(int nErrorCode)
        {
            lock (this)
            {
                m_nErrorcode = nErrorCode;
            }
        }
        public override void InitValues()
        {
            // For example, level 3 with id "45" sends cid2=45, while level 2 would send cid1=45.
            if (m_level == 2)
            {
                base.AddValue("cid1", new DataVariant(m_categoryId), true);
            }
            else
            {
                base.AddValue("cid2", new DataVariant(m_categoryId), true);
            }

            base.AddValue("p", new DataVariant(m_pageNum), true);
            base.AddValue("size", new DataVariant(m_pageSize), true);
            // When the keyword is null or empty, the field is left out entirely rather than sent
            // blank.
            if (string.IsNullOrEmpty(m_keyword) == false)
            {
                base.AddValue("keyword", new DataVariant(m_keyword), true);
            }

            base.AddValue("official", new DataVariant(m_ResourceKind), true);
        }
        protected override UploadState AnalyseResult(string strRecieve)
        {


            // A null reply skips parsing and falls through to UPLOAD_STATE_FAIL at the end.
            if (strRecieve != null)
            {
                try
                {
                    IList<GoodsListInfo> aListItems = new List<GoodsListInfo>();
                    JsonData Jsondata = JsonMapper.ToObject(strRecieve);
                    if (Jsondata["errorcode"].ToString() == "0")
                    {
                        // count is the server's total for the query, not the length of this page's
                        // list, and GoodsPager receives both.
                        int count = Convert.ToInt32(Jsondata["data"]["count"].ToString());
                        JsonData goodslist = Jsondata["data"]["list"];
                        for (int i = 0; i < goodslist.Count; i++)
                        {

                            GoodsListInfo info = new GoodsListInfo();
                           
                                info.guid = goodslist[i]["guid"].ToString();
                                info.title = goodslist[i]["title"].ToString();
                                info.img = goodslist[i]["img"].ToString();
                                // A missing key or a non-numeric mdy_time throws, and the outer
                                // catch then abandons the whole page.
                                info.mdy_time = int.Parse(goodslist[i]["mdy_time"].ToString());
                                info.goods_id = goodslist[i]["goods_id"].ToString();
                                info.cid0 = goodslist[i]["cid0"].ToString();
                                info.cid1 = goodslist[i]["cid1"].ToString();
                                info.cid2 = goodslist[i]["cid2"].ToString();

                                // 3d_ext is optional per item. If any of X, Y, Z or Placement is
                                // missing or unparsable, both size and placement reset, even when
                                // the size was already assigned.
                                try
                                {
                                    Vector3 vSize = Vector3.zero;
                                    vSize.x = float.Parse(goodslist[i]["3d_ext"]["X"].ToString());
                                    vSize.y = float.Parse(goodslist[i]["3d_ext"]["Y"].ToString());
                                    vSize.z = float.Parse(goodslist[i]["3d_ext"]["Z"].ToString());
                                    info.vSize = vSize;
                                    info.ePlaceType = (PlaceType)int.Parse(goodslist[i]["3d_ext"]["Placement"].ToString());
                                }
                                catch
                                {
                                    // Placement Invalid marks items with no usable 3D extent, and
                                    // its int value goes into Position below.
                                    info.ePlaceType = PlaceType.Invalid;
                                    info.vSize = Vector3.zero;
                                }
                                aListItems.Add(info);

                           
                        }

                        IList<GoodsItem> GoodsDataList = new List<GoodsItem>();
                        foreach (var info in aListItems)
                        {
                            // The local file name comes from the last URL segment. For
                            // .../a/chair.png?v=3, name is "chair" and type is "png", giving
                            // chair.png under the goods image folder. A segment with no dot throws
                            // and aborts the page.
                            string[] imgUrl = info.img.Split('/');
                            string name = imgUrl[imgUrl.Length - 1].Split('.')[0];
                            string type = imgUrl[imgUrl.Length - 1].Split('.')[1].Split('?')[0];
                            //本地图片地址
                            string imgPath = System.IO.Path.Combine(TSingleton<UserHelper>.Instance().GetGoodImagePath(), (name + "." + type));

                            GoodsItem goodsData = new GoodsItem();

                            //Last Id
                            goodsData.CategoryId = info.cid2 != "0" ? info.cid2 : info.cid1 != "0" ? info.cid1 : info.cid0;
                            // CategoryId above picks the deepest category that is not "0". With
                            // cid0 "5", cid1 "12" and cid2 "0" it is "12", and the path is
                            // "5/12/0".
                            goodsData.CategoryPath = info.cid0 + "/" + info.cid1 + "/" + info.cid2;

                            goodsData.Name = info.title;
                            goodsData.GoodsGuid = info.goods_id;
                            goodsData.ImgUrl = info.img;
                            goodsData.LocalPath = imgPath;
                            goodsData.ResGuid = info.guid;

                            goodsData.X = info.vSize.x;
                            goodsData.Y = info.vSize.y;
                            goodsData.Z = info.vSize.z;
                            goodsData.Position = (int)info.ePlaceType;
                            goodsData.UpdateTime = info.mdy_time;

                            Dictionary<string, object> kvs = new Dictionary<string, object>();
                            kvs.Add("ResGuid", goodsData.ResGuid);
                            // Looks up any stored record with the same ResGuid to decide whether
                            // the local image can be reused.
                            GoodsItem itemw = TSingleton<DatabaseOption.DatabaseHelper>.Instance().SelectDataOne<GoodsItem>(goodsData.GetTableName(), kvs);
                            if (itemw != null)
                            {
                                // IsExists is true only when a stored record has the same
                                // UpdateTime and the image file is on disk. In every other case,
                                // DeleteFile is called on the image path.
                                if (goodsData.UpdateTime == itemw.UpdateTime && File.Exists(imgPath))
                                {
                                    goodsData.IsExists = true;
                                   
                                }
                                else
                                {
                                    goodsData.IsExists = false;
                                    FileHelper.DeleteFile(imgPath);
                                   
                                }

                            }
                            else
                            {
                                goodsData.IsExists = false;
                                FileHelper.DeleteFile(imgPath);
                             
                            }
                          
                            GoodsDataList.Add(goodsData);
                        }
                        // Passes the requested m_categoryId, not the per-item CategoryId, along
                        // with the server total and the paging values.
                        m_Model.GoodsPager(GoodsDataList,m_categoryId, count,m_pageNum,m_pageSize);
                        return UploadState.UPLOAD_STATE_SUCCESS;

                    }
                    else
                    {
                        // A non-zero errorcode stores the code and message and reports failure
                        // without calling the model.
                        SetErrorCode(Convert.ToInt32(Jsondata["errorcode"].ToString()));
                        m_strErrorMsg = Jsondata["msg"].ToString();
                        return UploadState.UPLOAD_STATE_FAIL;
                    }



                }
                catch (Exception e)
                {
                       // Any parse or lookup exception is reported as UPLOAD_STATE_SERVER_ERROR,
                       // which is kept separate from the plain failure of a non-zero errorcode.
                       UnityEngine.Debug.Log("GoodsListRequest::  " + e.Message);
                    return UploadState.UPLOAD_STATE_SERVER_ERROR;
                }
            }
            return UploadState.UPLOAD_STATE_FAIL;
        }
    }
}
