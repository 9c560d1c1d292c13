/*
 * Fetches a new GUID from the server for a 2D or 3D house. CreateGuidAsync picks the URL by house
 * type and hands construction to ThreadHelper.CreateUploader. AnalyseResult then stores the
 * reply's data field so that GetServerGuid can return it.
 */
using MinoLix.Core;
using MinoLix.Network;
using MinoLix.Tool;
using LitJson;
using MinoLix.Manager.ConfigMgr;

namespace MinoLix.Impl
{
	class GuidGetter : BaseEmUploader
	{
		/// <summary>
		/// Both URLs are read from URLconfig once, when the type is first initialised.
		/// </summary>
		private static readonly string s_strGet3DGuidURL = TSingleton<URLconfig>.Instance().Home3DGuidUrl;
		private static readonly string s_strGet2DGuidURL = TSingleton<URLconfig>.Instance().Home2DGuidUrl;
		private string m_strGuid = "";

		public GuidGetter(string url):base(url, 10000)
		{
			//do nothing
		}

        public static GuidGetter CreateGuidAsync(MinoLix.Game.HouseManager.HouseType eType)
		{
			string url = "";
			// Only e_2DType uses the 2D URL, and every other house type gets the 3D URL.
			if (MinoLix.Game.HouseManager.HouseType.e_2DType == eType)
			{
				url = s_strGet2DGuidURL;
			}
			else
			{
				url = s_strGet3DGuidURL;
			}

			return ThreadHelper.CreateUploader<GuidGetter>( url );
		}

		public string GetServerGuid()
		{
			// Returns "" until a reply with errorcode "0" has been parsed.
			return m_strGuid;
		}

		protected override UploadState AnalyseResult(string strRecieve)
		{
            // Neither a null reply nor malformed JSON is caught here, so the exception leaves
            // AnalyseResult.
            JsonData jsonData = JsonMapper.ToObject(strRecieve);
            if (jsonData["errorcode"].ToString() == "0")
            {
                m_strGuid = jsonData["data"].ToString();
                return UploadState.UPLOAD_STATE_SUCCESS;
            }
            else
            {
                this.m_strError = jsonData["msg"].ToString();
                return UploadState.UPLOAD_STATE_FAIL;
            }
		}
	}
}
