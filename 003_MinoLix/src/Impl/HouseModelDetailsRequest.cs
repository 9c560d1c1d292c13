/*
 * Asks the server for the details of one house by GUID and hands the result to a DesignNavModel.
 * InitValues sends the guid. AnalyseResult builds a HouseModelDetails record from the data object,
 * deriving a local image path from the first image URL and a local package path from the GUID. It
 * then passes the record and the remote image URL to the model. For failed replies, the error code
 * and message are kept.
 */
using System;
using MinoLix.Network;
using MinoLix.Tool;
using LitJson;
using MinoLix.Core;
using MinoLix.DatabaseTableObj;
using MinoLix.Core.IO;
using MinoLix.DesignNav;

namespace MinoLix.Impl
{
	internal class HouseModelDetailsRequest : BaseEmUploader
	{
		protected DesignNavModel m_model;
		protected string m_header = "";
		protected string m_strErrorMsg = string.Empty;

        protected string m_strGuid;
		protected int m_nErrorcode = 0;
        /// <summary>
        /// Built anew for each successful reply and handed to the model.
        /// </summary>
        private HouseModelDetails m_Details;

		/// <summary>
		/// Read and write timeouts of 10000 are set after the base receives 5000.
		/// </summary>
		public HouseModelDetailsRequest(string url,string guid,DesignNavModel model) : base(url, 5000)
		{
			this.m_strUrl = url;
			this.m_nTimeout = 5000;
			this.m_nReadTimeout = 10000;
			this.m_nWriteTimeout = 10000;
            this.m_strGuid = guid;
			this.m_model = model;
		}

        public override void InitValues()
        {
            base.InitValues();
            base.AddValue("guid", new DataVariant(m_strGuid));
        }

        #region 状态操作
        
		public int GetErrorCode()
		{
			lock( this )
			{
				return m_nErrorcode;
			}
		}

		public void SetErrorCode( int nErrorCode )
		{
			lock( this )
			{
				m_nErrorcode = nErrorCode;
			}
		}
        #endregion

		protected override UploadState AnalyseResult( string strRecieve )
		{
			if( strRecieve != null )
			{
				try
				{
                    JsonData jsonData = JsonMapper.ToObject(strRecieve);
                    if (jsonData["errorcode"].ToString() == "0")
                    {
                        JsonData jsonData1 = jsonData["data"];
                        m_Details = new HouseModelDetails();
                        // Only the first entry of imgs is used. A missing or empty list throws and
                        // ends in the catch as a failure.
                        string[] imgUrl = jsonData1["imgs"][0].ToString().Split('/');
                        string name = imgUrl[imgUrl.Length - 1].Split('.')[0];
                        // As in the goods list, "plan.jpg?x=1" gives name "plan" and type "jpg",
                        // stored under the house image folder.
                        string type = imgUrl[imgUrl.Length - 1].Split('.')[1].Split('?')[0];
                        //本地图片地址
                        string imgPath = System.IO.Path.Combine(TSingleton<UserHelper>.Instance().GetHouseImagePath(), (name + "." + type));
                        m_Details.Guid = jsonData1["guid"].ToString();
                        m_Details.ImgPath = imgPath;
                        m_Details.Title = jsonData1["title"].ToString();
                        m_Details.City = jsonData1["city"].ToString();
                        // A non-numeric area, room count or time also throws into the catch, so no
                        // partial record reaches the model.
                        m_Details.Area = float.Parse(jsonData1["area"].ToString());
                        m_Details.RoomCount = int.Parse(jsonData1["room"].ToString());
                        m_Details.LoupanName = jsonData1["loupan_title"].ToString();
                        m_Details.CreateTime = int.Parse(jsonData1["add_time"].ToString());
                        m_Details.UpdateTime = int.Parse(jsonData1["mdy_time"].ToString()); ;
                        m_Details.FileUrl = jsonData1["file"].ToString();
                        //文件包本地地址
                        string filePath = System.IO.Path.Combine(TSingleton<UserHelper>.Instance().GetHousePackPath(), (m_Details.Guid + ".hpack"));
                        m_Details.FilePath = filePath;

                        // The model receives the local ImgPath inside the details and the remote
                        // image URL as a separate value.
                        m_model.SetHouseDetails(m_Details);
                        m_model.SetHouseModelImgUrl(jsonData1["imgs"][0].ToString ());

                        return UploadState.UPLOAD_STATE_SUCCESS;

                    }
                    else
                    {
                        // Failure stores the numeric code and the server message, and no model
                        // call is made.
                        m_nErrorcode = Convert.ToInt32(jsonData["errorcode"].ToString());
                        SetErrorCode(m_nErrorcode);

                        m_strErrorMsg = jsonData["msg"].ToString();
                        return UploadState.UPLOAD_STATE_FAIL;
                    }
                        

				}
				catch (Exception e)
				{
					// Unlike GoodsListRequest, exceptions here report plain UPLOAD_STATE_FAIL.
					UnityEngine.Debug.LogError("HouseModelDetailsRequest::  " + e.Message);
					return UploadState.UPLOAD_STATE_FAIL;
				}
            }
            
            return UploadState.UPLOAD_STATE_FAIL;
		}


		public static HouseModelDetailsRequest PostRequest(Object[] obj)
		{
            return ThreadHelper.CreateUploader<HouseModelDetailsRequest>( obj );
		}
	}
}
