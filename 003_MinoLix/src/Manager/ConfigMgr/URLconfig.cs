/*
 * Reads the service endpoints from the URLConfig settings file once, in InitInfo, and exposes them
 * as string properties plus one integer port. Each value comes from ConfigFileMgr.GetValue with
 * file URLConfig, a segment and a key, so ConfigFileMgr has to load that file first. Values are
 * copied at call time, so later edits to the settings file are not seen until InitInfo runs again.
 * If the file is not loaded, every string becomes empty and each read logs a warning. A missing
 * segment or key leaves only that string null.
 */
namespace  MinoLix.Manager.ConfigMgr {
    class URLconfig : MinoLix.Core.TSingleton<URLconfig> {
        /// <summary>
        /// From Login/LoginUrl.
        /// </summary>
        private string m_strLoginUrl;
        /// <summary>
        /// Properties return the stored field, so reading one before InitInfo gives null.
        /// </summary>
        public string GoodsListUrl { get { return m_strGoodsListUrl; } }
        /// <summary>
        /// UserLoginOutUrl, UserUpdatePwdUrl and UserUpdateUrl come from the User segment under
        /// keys of the same names.
        /// </summary>
        public string UserLoginOutUrl { get { return m_strUserLoginOutUrl; } }
        public string UserUpdatePwdUrl { get { return m_strUserUpdatePwdUrl; } }
        public string UserUpdateUrl { get { return m_strUserUpdateUrl; } }
        /// <summary>
        /// Read from the Login segment, like LoginUrl and TokenLoginUrl.
        /// </summary>
        public string ServerTimeUrl { get { return m_strServerTimeUrl; } }

        /// <summary>
        /// Both guide URLs come from the HouseModel segment, keys Home2DGuidUrl and Home3DGuidUrl.
        /// </summary>
        public string Home2DGuidUrl { get { return m_strHome2DGuidUrl; } }
        public string Home3DGuidUrl { get { return m_strHome3DGuidUrl; } }


        public string BugReportUploadUrl { get { return m_BugReportUploadUrl; } }
        /// <summary>
        /// From Address/AddressPidInfoUrl.
        /// </summary>
        public string AddressPidInfoUrl { get { return m_AddressPidInfoUrl; } }

        /// <summary>
        /// From Resources/ResourcesInfoById.
        /// </summary>
        public string ResourcesInfoByIdUrl { get { return m_strResourcesInfoByIdUrl; } }

        /// <summary>
        /// The three render task URLs are read from segment Render with keys NormalPostUrl,
        /// Cube360PostUrl and MaxScenePostUrl.
        /// </summary>
        public string NormalTaskPostUrl { get { return m_normalTaskPostUrl; } }

        public string Cube360TaskPostUrl { get { return m_cube360TaskPostUrl; } }

        public string MaxSceneTaskPostUrl { get { return m_maxSceneTaskPostUrl; } }

        /// <summary>
        /// CheckVersionUrl and DownloadAPPUrl both read the VersionInfo segment.
        /// </summary>
        public string CheckVersionUrl { get { return m_CheckVersionUrl; } }

        /// <summary>
        /// From WebPage/WebPageConfigUrl.
        /// </summary>
        public string WebPageConfigUrl { get { return m_WebPageConfigUrl; } }

        public string DownloadAPPUrl { get { return m_DownloadAPPUrl; } }
        /// <summary>
        /// Parsed from Render/RenderServerPort when InitInfo runs. It is 0 when the key is absent
        /// or not an integer.
        /// </summary>
        public int RenderServerPort { get { return m_strRenderServerPort; } }

        /// <summary>
        /// From Login/TokenLoginUrl, exposed by TokenLoginUrl further down.
        /// </summary>
        private string m_strTokenLoginUrl;

        /// <summary>
        /// From Render/RenderServerUrl. RenderServerPort comes from the same segment but is read
        /// separately as an integer.
        /// </summary>
        public string RenderServerUrl { get { return m_strRenderServerUrl; } }

        public string GetssourlUrl { get { return m_GetssourlUrl; } }

        /// <summary>
        /// ResourceInfoUrl and ResourceListUrl come from Resources/ResourceDetails and
        /// Resources/ResourceList.
        /// </summary>
        public string ResourceInfoUrl { get { return m_strResourceInfoUrl; } }
        /// <summary>
        /// The 3D upload and modify URLs come from MyBluePrint and the 2D ones from HouseModel.
        /// </summary>
        public string Modify2DHouseUrl { get { return m_strModify2DHouseUrl; } }
        public string Modify3DHouseUrl { get { return m_strModify3DHouseUrl; } }
        public string Upload2DHouseUrl { get { return m_strUpload2DHouseUrl; } }
        public string Upload3DHouseUrl { get { return m_strUpload3DHouseUrl; } }
        public string Upload2DImageUrl { get { return m_strUpload2DImageUrl; } }
        public string Upload3DImageUrl { get { return m_strUpload3DImageUrl; } }
        public string RoomTypeUrl { get { return m_strRoomTypeUrl; } }
        /// <summary>
        /// From User/UserInfo; the key has no Url suffix.
        /// </summary>
        public string UserInfoUrl { get { return m_strUserInfoUrl; } }
        public string ShareNumUrl { get { return m_strShareNumUrl; } }
        public string ImageNumUrl { get { return m_strImageNumUrl; } }
        /// <summary>
        /// Both cupboard category lists read Resources keys, CupboardToolCategoryList and
        /// NewCupboardCategoryList.
        /// </summary>
        public string CupboardToolCategoryListUrl { get { return m_strCupboardToolCategoryListUrl; } }
        public string NewCupboardCategoryListUrl { get { return m_strNewCupboardCategoryListUrl; } }
        /// <summary>
        /// From Resources/CupboardBrand.
        /// </summary>
        public string CupboardBrandListUrl { get { return m_strCupboardBrandListUrl; } }
        public string ResourceListUrl { get { return m_strResourceListUrl; } }
        public string LoginUrl { get { return m_strLoginUrl; } }

        /// <summary>
        /// Blueprint and house model details use the same key, DetailsInfo, in segments MyBluePrint
        /// and HouseModel, so only the segment tells the two URLs apart.
        /// </summary>
        private string m_strBluePrintDetailsUrl;
        private string m_strHouseModelDetailsUrl;
        private string m_strResourceListUrl;
        private string m_strResourceInfoUrl;
        private string m_strCupboardToolCategoryListUrl;
        private string m_strNewCupboardCategoryListUrl;

        private string m_strUserInfoUrl;
        private string m_strImageNumUrl;
        private string m_strShareNumUrl;

        private string m_strUpload3DImageUrl;
        private string m_strUpload2DImageUrl;

        private string m_strUpload3DHouseUrl;
        private string m_strUpload2DHouseUrl;
        private string m_strRoomTypeUrl;

        private string m_strModify3DHouseUrl;
        private string m_strModify2DHouseUrl;

        private string m_GetssourlUrl;

        private string m_strRenderServerUrl;
        private int m_strRenderServerPort;

        private string m_strResourcesInfoByIdUrl;

        //分组部分
        private string m_UploadCupboardInfoUrl;
        private string m_UploadObjGroupInfoUrl;
        
        private string m_strCupboardBrandListUrl;

        private  string m_DownloadCupboardInfoUrl;
        private string m_strHome2DGuidUrl;
        private string m_strHome3DGuidUrl;
        private string m_GoodsInfoDetailUrl;
        private string m_TileStyleDetailUrl;
        private string m_UploadTileStyle;
        private string m_TileStyleBrandUrl;
        private string m_TileStyleStyleUrl;
        private string m_strServerTimeUrl;

        //版本更新
        private string m_CheckVersionUrl;
        private string m_DownloadAPPUrl;

        //注册页地址配置（个人与团队）
        private string m_WebPageConfigUrl;

        private string m_strUserUpdateUrl;

        private string m_strUserUpdatePwdUrl;

        private string m_strUserLoginOutUrl;

        //地址
        private string m_AddressPidInfoUrl;

        //bug上传
        private string m_BugReportUploadUrl;

        //资源
        private string m_strGoodsListUrl;

        //渲染
        private string m_normalTaskPostUrl;
        private string m_cube360TaskPostUrl;
        private string m_maxSceneTaskPostUrl;
        //mapid
        private string m_MapIdUrl;

        //hslight组
        private string m_HSLightsGroupAddUrl;

        /// <summary>
        /// Reads each endpoint in turn. The reads are independent, and none of them throws on a
        /// missing file, segment, key or bad port, so one failure does not stop the rest. Call
        /// after ConfigFileMgr has loaded URLConfig, e.g. after ConfigFileMgr.Init. Calling it
        /// again re-reads every value.
        /// </summary>
        public void InitInfo() {
            //登录模块
            m_strLoginUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "Login", "LoginUrl");
            m_strTokenLoginUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "Login", "TokenLoginUrl");
            m_strServerTimeUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "Login", "ServerTimeUrl");

            //用户模块
            m_strUserInfoUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "User", "UserInfo");
            m_strImageNumUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "User", "ImageNumUrl");
            m_strShareNumUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "User", "ShareNumUrl");
            // Key Getssourl in the User segment, exposed as GetssourlUrl.
            m_GetssourlUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "User", "Getssourl");
            m_strUserUpdateUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "User", "UserUpdateUrl");
            m_strUserUpdatePwdUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "User", "UserUpdatePwdUrl");
            m_strUserLoginOutUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "User", "UserLoginOutUrl");

            //我的蓝图
            m_strBluePrintDetailsUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "MyBluePrint", "DetailsInfo");
            m_strUpload3DImageUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "MyBluePrint", "Upload3DImage");
            m_strUpload3DHouseUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "MyBluePrint", "Upload3DHouse");
            m_strModify3DHouseUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "MyBluePrint", "Modify3DHouse");

            //样板房
            m_strHouseModelDetailsUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "HouseModel", "DetailsInfo");
            m_strUpload2DImageUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "HouseModel", "Upload2DImage");
            m_strRoomTypeUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "HouseModel", "RoomTypeUrl");
            m_strUpload2DHouseUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "HouseModel", "Upload2DHouse");
            m_strModify2DHouseUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "HouseModel", "Modify2DHouse");
            m_strHome2DGuidUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "HouseModel", "Home2DGuidUrl");
            m_strHome3DGuidUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "HouseModel", "Home3DGuidUrl");
            // These two go to auto-properties with public setters, so other code can overwrite
            // them after InitInfo.
            HouseImgUploadUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "HouseModel", "HouseImgUploadUrl");
            HouseImgTransformFileUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "HouseModel", "HouseImgTransformFileRequestUrl");

            //资源
            m_strResourceInfoUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "Resources", "ResourceDetails");
            m_strResourceListUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "Resources", "ResourceList");
            m_strGoodsListUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "Resources", "GoodsListUrl");

            //渲染
            m_strRenderServerUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "Render", "RenderServerUrl");
            m_normalTaskPostUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "Render", "NormalPostUrl");
            m_cube360TaskPostUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "Render", "Cube360PostUrl");
            m_maxSceneTaskPostUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "Render", "MaxScenePostUrl");
            // GetIntValue writes straight into the field, so a failed read overwrites any earlier
            // port with 0, and the returned bool is not checked.
            MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetIntValue("URLConfig", "Render", "RenderServerPort", out m_strRenderServerPort);

            //橱柜
            m_strCupboardToolCategoryListUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "Resources", "CupboardToolCategoryList");
            //newcup
            m_strNewCupboardCategoryListUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "Resources", "NewCupboardCategoryList");
            // Cupboard brand and by-id lookups read the Resources segment, like the cupboard
            // category lists above.
            m_strCupboardBrandListUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "Resources", "CupboardBrand");
            m_strResourcesInfoByIdUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "Resources", "ResourcesInfoById");
            m_UploadCupboardInfoUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "Group", "UploadCupboardInfo");
            m_DownloadCupboardInfoUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "Group", "DownloadCupboardInfo");
            m_UploadObjGroupInfoUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "ObjGroup", "UploadObjGroupInfo");

            m_GoodsInfoDetailUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "GoodsInfo", "GoodsInfoDetail");

            //地砖
            m_TileStyleDetailUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "FloorTool", "TileStyleDetailUrl");
            m_UploadTileStyle = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "FloorTool", "UploadTileStyle");
            m_TileStyleBrandUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "FloorTool", "TileStyleBrandUrl");
            m_TileStyleStyleUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "FloorTool", "TileStyleStyleUrl");

            //版本更新
            m_CheckVersionUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "VersionInfo", "CheckVersionUrl");
            m_DownloadAPPUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "VersionInfo", "DownloadAPPUrl");

            //注册页地址（个人版与团队版）
            m_WebPageConfigUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "WebPage", "WebPageConfigUrl");

            //Addres
            m_AddressPidInfoUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "Address", "AddressPidInfoUrl");

            //bug
            m_BugReportUploadUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "BugReportUpload", "BugReportUploadUrl");

            //MapId
            m_MapIdUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "MapId", "MapIdUrl");

            //hslight组
            m_HSLightsGroupAddUrl = MinoLix.Core.TSingleton<ConfigFileMgr>.Instance().GetValue("URLConfig", "HSLightGroup", "AddLightsGroupUrl");


        }

        public string TokenLoginUrl {
            get { return m_strTokenLoginUrl; }
        }

        public string BluePrintDetailsUrl {
            get { return m_strBluePrintDetailsUrl; }
        }

        public string HouseModelDetailsUrl {
            get { return m_strHouseModelDetailsUrl; }
        }

        /// <summary>
        /// UploadCupboardInfoUrl and DownloadCupboardInfoUrl come from segment Group, and
        /// UploadObjGroupInfoUrl comes from ObjGroup.
        /// </summary>
        public string UploadCupboardInfoUrl {
            get { return m_UploadCupboardInfoUrl; }
        }

        public string UploadObjGroupInfoUrl {
            get { return m_UploadObjGroupInfoUrl; }
        }


        public string DownloadCupboardInfoUrl {
            get { return m_DownloadCupboardInfoUrl; }
        }

        /// <summary>
        /// From GoodsInfo/GoodsInfoDetail.
        /// </summary>
        public string GoodsInfoDetailUrl {
            get { return m_GoodsInfoDetailUrl; }
        }

        /// <summary>
        /// The four tile style values all come from the FloorTool segment.
        /// </summary>
        public string TileStyleDetailUrl {
            get { return m_TileStyleDetailUrl; }
        }

        public string UploadTileStyle {
            get { return m_UploadTileStyle; }
        }

        public string TileStyleBrandUrl {
            get { return m_TileStyleBrandUrl; }
        }

        public string TileStyleStyleUrl {
            get { return m_TileStyleStyleUrl; }
        }

        /// <summary>
        /// From MapId/MapIdUrl.
        /// </summary>
        public string MapIdUrl {
            get {
                return m_MapIdUrl;
            }
        }

        /// <summary>
        /// From HSLightGroup/AddLightsGroupUrl.
        /// </summary>
        public string HSLightsGroupAddUrl {
            get {
                return m_HSLightsGroupAddUrl;
            }
        }

        //家托管地址
        public string HouseImgUploadUrl { get; set; }
        /// <summary>
        /// Set in InitInfo from HouseModel/HouseImgTransformFileRequestUrl. Because it is settable,
        /// it holds whatever was assigned last.
        /// </summary>
        public string HouseImgTransformFileUrl { get; set; }


        
    }
}
