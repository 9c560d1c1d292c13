/*
 * Holds the logged-in user's session data in a singleton and builds per-user and per-company
 * folder paths from it. SetUserInfo stores the uid and token pair, then starts three background
 * requests: user info, render image count and share count. Callers then poll GetNickname,
 * IsRenderImageNum, IsShareNum, IsAvatarImgFinished and IsLogoImgFinished, which return false
 * until the matching request finishes and start a new request after a failed one. The folder
 * getters create any missing directory before returning its path. Automatic-login details live in
 * a small binary file that WriteUserInfo writes and ReadUserinfo reads back field by field in the
 * same order.
 */
using MinoLix.Core;
using MinoLix.Core.IO;
using MinoLix.Game.HouseManager;
using MinoLix.HUD;
using MinoLix.Impl;
using MinoLix.Network;
using MinoLix.UIMgr;
using LitJson;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace MinoLix.Tool
{
    class UserHelper : TSingleton<UserHelper>
    {
        /// <summary>
        /// Cleared by IsAutoLogin the first time it reports true, so automatic login is offered at
        /// most once for the lifetime of this singleton.
        /// </summary>
        bool bFirstLogin = true;

        string m_strUsername = "";
        string m_strNickname = "";

        /// <summary>
        /// Zero until SetUserInfo or SetUid runs. GetRootDirectory, SocketID and IsMe all read it,
        /// so a path built before login uses a folder named 0.
        /// </summary>
        int m_nUid;
        string m_strToken = "";
        string m_strTokenKey = "";
        string m_strAvatar = "";
        string m_strLogo = "";
        int m_nRenderImageNum;
        int m_nShareNum;
        int m_nCompanyId;
        int m_nAdmin;
        int m_nOfficial; //是否是官方账号
        string m_strCompanyName = "";

        /// <summary>
        /// The record lives at the path PathHelper.GetStreamAssetPath returns for this name.
        /// ReadUserinfo reads it, WriteUserInfo writes it and CleanUserInfoFile deletes it.
        /// </summary>
        const string USER_INFO_FILE = "userinfo.dat";
        const string USER_INFO_META_FILE = "userinfo.dat.meta";

        /// <summary>
        /// Request handles, each null until its first request and then polled through IsFinished
        /// and GetState. A handle that is set but unfinished blocks a new request of the same kind.
        /// </summary>
        UploadUserInfo m_UserInfo;
        UploadMyRenderImageNum m_RendRet;
        UploadMyShareNum m_ShareRet;
        /// <summary>
        /// Download handles for the avatar and logo images. They stay set after finishing until
        /// IsAvatarSuccess or IsLogoSuccess clears them.
        /// </summary>
        UserInfoImgDownload m_AvatarImg;
        UserInfoImgDownload m_LogoImg;

        /// <summary>
        /// Each is filled on first use from version.ini; see VersionFile, AppName and AppVersion.
        /// </summary>
        private string m_VersionFile;
        private string m_appName;
        private string m_appVersion;

        public string SocketID
        {
            get
            {
                // Same string form that IsMe compares against; for example, uid 1024 gives "1024".
                return m_nUid.ToString();
            }
        }

        public void SetUserInfo(int uid, string token, string tokenKey)
        {
            // The credentials are stored before the three requests start, so retries started later
            // by the polling methods reuse them.
            m_nUid = uid;
            m_strToken = token;
            m_strTokenKey = tokenKey;
            UserInfoRequest(uid, token, tokenKey);
            MyRenderImageNumRequest(uid, token, tokenKey);
            ShareRetRequest(uid, token, tokenKey);
        }

        public void UserInfoRequest(int uid, string token, string tokenKey)
        {
            // Only one user info request is kept in flight. If the previous one is still running,
            // this returns at once and the caller keeps polling the old handle.
            if (null != m_UserInfo && false == m_UserInfo.IsFinished())
            {
                return;
            }

            Dictionary<string, string> param = new Dictionary<string, string>();
            // The new handle replaces the earlier finished one. GetNickname reads its result
            // through GetState, and the image polls wait on its IsFinished.
            m_UserInfo = ThreadHelper.CreateUploader<UploadUserInfo>(param);
        }

        public void MyRenderImageNumRequest(int uid, string token, string tokenKey)
        {
            if (null != m_RendRet && false == m_RendRet.IsFinished())
            {
                return;
            }

            Dictionary<string, string> entries = new Dictionary<string, string>();
            // The request carries a single entry, state set to "1". The count comes back to the
            // caller through IsRenderImageNum.
            entries.Add("state", "1");
            m_RendRet = ThreadHelper.CreateUploader<UploadMyRenderImageNum>(entries);
        }

        public void ShareRetRequest(int uid, string token, string tokenKey)
        {
            if (null != m_ShareRet && false == m_ShareRet.IsFinished())
            {
                return;
            }
            Dictionary<string, string> entries = new Dictionary<string, string>();
            m_ShareRet = ThreadHelper.CreateUploader<UploadMyShareNum>(entries);
        }

        /// <summary>
        /// Re-issues the share count request with the stored credentials. It does nothing while an
        /// earlier share request is still unfinished.
        /// </summary>
        public void ResetShardRetRequest()
        {
            ShareRetRequest(m_nUid, m_strToken,m_strTokenKey);
        }

        public Dictionary<string, DataVariant> GetUserInfo()
        {
            // Builds a new snapshot of the stored fields on every call. Company name, company id,
            // logo and admin flag are not included. The token key sits under "token_key", unlike
            // the "tokenkey" key that ReadUserinfo uses.
            Dictionary<string, DataVariant> dic = new Dictionary<string, DataVariant>();
            dic.Add("username", new DataVariant(m_strUsername));
            dic.Add("nickname", new DataVariant(m_strNickname));
            dic.Add("avatar", new DataVariant(m_strAvatar));
            dic.Add("uid", new DataVariant(m_nUid));
            dic.Add("token", new DataVariant(m_strToken));
            dic.Add("token_key", new DataVariant(m_strTokenKey));
            dic.Add("render_image_num", new DataVariant(m_nRenderImageNum));
            dic.Add("share_num", new DataVariant(m_nShareNum));
            dic.Add("official", new DataVariant(m_nOfficial));
            return dic;
        }


        public string GetRootDirectory()
        {
            // Per-user root under the writable path; for example, uid 1024 gives UserData\1024.
            // Every per-user getter below builds on this, so each one also creates the root if it
            // is missing.
            string directoryPath = PathHelper.GetWritablePath(string.Format(@"UserData\{0}", m_nUid));
            if (!PathHelper.Exists(directoryPath))
            {
                PathHelper.CreateDirectory(directoryPath);
            }
            return directoryPath;
        }

        public string GetScreenShotPath(string strFilename = "")
        {
            // Both the user root and its ScreenShots folder are created if missing before the file
            // name is appended. The file itself is not created.
            string filePath = PathHelper.Combine(this.GetRootDirectory(),"ScreenShots");
            if (!PathHelper.Exists(filePath))
            {
                PathHelper.CreateDirectory(filePath);
            }
            return PathHelper.Combine(filePath, strFilename);
        }

        public string GetAvatarPath()
        {
            // Fixed file name inside the user root. LoadAvatarImg deletes this file before it
            // starts downloading a new copy to it.
            return PathHelper.Combine(this.GetRootDirectory(), "avatar.jpg");
        }

        public string GetLogoPath()
        {
            return PathHelper.Combine(this.GetRootDirectory(), "logo.jpg");
        }


        public string GetCompanyCompaDirectory()
        {
            // Keyed only by m_nCompanyId and placed outside the per-user root, so every user with
            // the same company id gets the same folder.
            string directoryPath = PathHelper.GetWritablePath(string.Format(@"CompaData\{0}", m_nCompanyId));
            if (!PathHelper.Exists(directoryPath))
            {
                PathHelper.CreateDirectory(directoryPath);
            }
            return directoryPath;
        }

        public string GetCompaDirectory()
        {
            // Common CompaData root. The resource and image folders below hang off it rather than
            // off the per-user root.
            string directoryPath = PathHelper.GetWritablePath(@"CompaData");
            if (!PathHelper.Exists(directoryPath))
            {
                PathHelper.CreateDirectory(directoryPath);
            }
            return directoryPath;
        }
        
        public string GetCacheDirectory()
        {
            // Cache folder inside the user root; GenerateCacheFilePath puts its time-stamped files
            // here.
            string directoryPath = PathHelper.Combine(GetRootDirectory(), "Cache");
            if (!PathHelper.Exists(directoryPath))
            {
                PathHelper.CreateDirectory(directoryPath);
            }
            return directoryPath;
        }

        public string GetAutoSaveDirectory()
        {
            string directoryPath = PathHelper.Combine(GetRootDirectory(), "AutoSave");
            if (!PathHelper.Exists(directoryPath))
            {
                PathHelper.CreateDirectory(directoryPath);
            }
            return directoryPath;
        }

        public string GetDetailAutoSaveDirectory(bool isComeFromDelete = false)
        {
            string strAutoSavePath = this.GetAutoSaveDirectory();

            // The auto-save folder is named by a guid taken from the current house. Normally this
            // is the saved file guid. For a new house it is the initial house guid in 2D mode or
            // the initial plan guid in 3D mode; any other type keeps the file guid.
            HouseInfo houseInfo = TSingleton<House>.Instance().GetHouseInfoCopy();
            string strDirectGuid = houseInfo.m_strFileGuid;
            if (houseInfo.IsNew())
            {
                if (houseInfo.m_eHouseType == HouseType.e_2DType)
                {
                    strDirectGuid = houseInfo.m_strInitHouseGuid;
                }
                else if (houseInfo.m_eHouseType == HouseType.e_3DType)
                {
                    strDirectGuid = houseInfo.m_strInitPlanGuid;
                }
            }
            
            strAutoSavePath = PathHelper.Combine(strAutoSavePath, strDirectGuid);
            // When called from a delete path, a missing folder is not created and the empty string
            // tells the caller there is nothing there. Every other caller gets the folder created.
            if (!PathHelper.Exists(strAutoSavePath))
            {
                if (!isComeFromDelete)
                {
                    PathHelper.CreateDirectory(strAutoSavePath);
                }
                else
                {
                    return "";
                }
            }
            return strAutoSavePath;
        }

        public string GetRenderingTaskCache()
        {
            string directoryPath = PathHelper.Combine(GetRootDirectory(), "RenderingTaskCache");
            if (!PathHelper.Exists(directoryPath))
            {
                PathHelper.CreateDirectory(directoryPath);
            }
            return directoryPath;
        }

        public string Get3DHouseDirectory()
        {
            string directoryPath = PathHelper.Combine(GetRootDirectory(), "3D");
            if (!PathHelper.Exists(directoryPath))
            {
                PathHelper.CreateDirectory(directoryPath);
            }
            return directoryPath;
        }

        public string Get2DHouseDirectory()
        {
            string directoryPath = PathHelper.Combine(GetRootDirectory(), "2D");
            if (!PathHelper.Exists(directoryPath))
            {
                PathHelper.CreateDirectory(directoryPath);
            }
            return directoryPath;
        }

        public string GenerateCacheFilePath()
        {
            string strSavePath = GetCacheDirectory();
            string strName;
            // The name is the local time down to the second, with a unit character between each
            // field from year to second, plus .hpack. Two calls within the same second therefore
            // give the same path.
            DateTime d = DateTime.Now;
            d = d.ToLocalTime();
            strName = d.ToString("yyyy年MM月dd日HH时mm分ss秒");
            return PathHelper.Combine(strSavePath, strName + ".hpack");
        }

        public string GenerateAutoSaveFilePath()
        {
            // Unlike GenerateCacheFilePath, this goes into the per-house auto-save folder, which
            // GetDetailAutoSaveDirectory creates if needed.
            string strSavePath = GetDetailAutoSaveDirectory();           
            string strName;
            DateTime d = DateTime.Now;
            d = d.ToLocalTime();
            strName = d.ToString("yyyy年MM月dd日HH时mm分ss秒");
            return PathHelper.Combine(strSavePath, strName + ".hpack");
        }

        public string GetResourceDirectory()
        {
            string directoryPath = PathHelper.Combine(this.GetCompaDirectory(),"Resource");
            if (!PathHelper.Exists(directoryPath))
            {
                PathHelper.CreateDirectory(directoryPath);
            }
            return directoryPath;
        }

        public string GetResourcePath(string companyId)
        {
            // companyId is used as a folder name under CompaData\Resource; for example, "12" gives
            // CompaData\Resource\12, created on first use.
            string strPath = PathHelper.Combine(GetResourceDirectory(), companyId);
            if (!PathHelper.Exists(strPath))
            {
                PathHelper.CreateDirectory(strPath);
            }
            return strPath;
        }

        public string GetGoodImagePath()
        {
            string directoryPath = PathHelper.Combine(this.GetCompaDirectory(), "GoodImage");
            if (!PathHelper.Exists(directoryPath))
            {
                PathHelper.CreateDirectory(directoryPath);
            }
            return directoryPath;
        }
        
        public string GetTileStyleImagePath()
        {
            string directoryPath = PathHelper.Combine(this.GetCompaDirectory(), "TileStyleImage");
            if (!PathHelper.Exists(directoryPath))
            {
                PathHelper.CreateDirectory(directoryPath);
            }
            return directoryPath;
        }

        public string GetGoodInfoImagePath()
        {
            string directoryPath = PathHelper.Combine(this.GetCompaDirectory(), "GoodInfoImage");
            if (!PathHelper.Exists(directoryPath))
            {
                PathHelper.CreateDirectory(directoryPath);
            }
            return directoryPath;
        }

        public string GetHouseImagePath()
        {
            string directoryPath = PathHelper.Combine(GetRootDirectory(), "HouseImage");
            if (!PathHelper.Exists(directoryPath))
            {
                PathHelper.CreateDirectory(directoryPath);
            }
            return directoryPath;
        }
        //户型文件保存路劲
        public string GetHousePackPath()
        {
            string directoryPath = PathHelper.Combine(GetRootDirectory(), "House");
            if (!PathHelper.Exists(directoryPath))
            {
                PathHelper.CreateDirectory(directoryPath);
            }
            return directoryPath;
        }

        public string GetDesignImagePath()
        {
            string directoryPath = PathHelper.Combine(GetRootDirectory(), "DesignImage");
            if (!PathHelper.Exists(directoryPath))
            {
                PathHelper.CreateDirectory(directoryPath);
            }
            return directoryPath;
        }

        public string GetRenderImgThumdnailPath()
        {
            string directoryPath = PathHelper.Combine(GetRootDirectory(), "RenderImage");
            if (!PathHelper.Exists(directoryPath))
            {
                PathHelper.CreateDirectory(directoryPath);
            }
            return directoryPath;
        }
        //户型列表保存文件
        public string GetHouseInfoTempFilePath()
        {    
            // Only the file path is returned and the file is not created, though GetRootDirectory
            // still creates the user root if it is missing.
            string strFilePath = PathHelper.Combine(GetRootDirectory(), "houseinfo_editor.temp");
            return strFilePath;            
        }

        //方案文件保存路劲
        public string GetDesignPackPath()
        {
            string directoryPath = PathHelper.Combine(GetRootDirectory(), "Design");
            if (!PathHelper.Exists(directoryPath))
            {
                PathHelper.CreateDirectory(directoryPath);
            }
            return directoryPath;
        }

        public void SetUsername(string uname)
        {
            m_strUsername = uname;
        }

        public string GetUserName()
        {
            return m_strUsername; 
        }
        public void SetCompanyName(string name)
        {
            m_strCompanyName = name;
        }

        public string GetCompanyName()
        {
            return m_strCompanyName;
        }

        public void SetNickname(string name)
        {
            m_strNickname = name;
        }

        /// <summary>
        /// Polling accessor that returns false while no request exists or while it is still
        /// running. After a finished request that did not succeed, it drops the handle and starts a
        /// new request, so a later call may succeed. On success it hands back the value SetNickname
        /// last stored.
        /// </summary>
        public bool GetNickname(out string name)
        {
            name = "";
            if (null == m_UserInfo)
            {
                return false;
            }
            if (false == m_UserInfo.IsFinished())
            {
                return false;
            }
            if (m_UserInfo.GetState() == UploadState.Success)
            {
                name = m_strNickname;
                return true;
            }
            else
            {
                // Clearing the handle first makes sure the guard in UserInfoRequest lets the retry
                // through.
                m_UserInfo = null;
                UserInfoRequest(m_nUid, m_strToken, m_strTokenKey);
            }

            return false;
        }

        private void LoadAvatarImg(string url, string path)
        {
            // A download that has started, whether finished or not, blocks a new one until
            // IsAvatarSuccess clears the handle.
            if (null != m_AvatarImg)
            {
                return;
            }

            // The file already at path is deleted before the download is started.
            FileHelper.DeleteFile(path);

            m_AvatarImg = ThreadHelper.CreateImageDownloader<UserInfoImgDownload>(url, path, 30 * 1000);
        }
        private void LoadLogoImg(string url, string path)
        {
            if (null != m_LogoImg)
            {
                return;
            }

            FileHelper.DeleteFile(path);

            m_LogoImg = ThreadHelper.CreateImageDownloader<UserInfoImgDownload>(url, path, 30 * 1000);
        }
        /// <summary>
        /// Advances one step per call. With no user info request it starts one and returns false,
        /// and it also returns false while that request runs. Once the request has finished, it
        /// starts the avatar download from m_strAvatar. It returns true only when that download has
        /// finished; whether the user info request succeeded is not checked.
        /// </summary>
        public bool IsAvatarImgFinished()
        {
            if (null == m_UserInfo)
            {
                UserInfoRequest(m_nUid, m_strToken, m_strTokenKey);
                return false;
            }
            else if (false == m_UserInfo.IsFinished())
            {
                return false;
            }

            if (null == m_AvatarImg)
            {
                LoadAvatarImg(m_strAvatar, GetAvatarPath());
                return false;
            }
            else if (m_AvatarImg.IsFinished())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same step-by-step sequence as IsAvatarImgFinished, using m_strLogo and GetLogoPath.
        /// </summary>
        public bool IsLogoImgFinished()
        {
            if (null == m_UserInfo)
            {
                UserInfoRequest(m_nUid, m_strToken, m_strTokenKey);
                return false;
            }
            else if (false == m_UserInfo.IsFinished())
            {
                return false;
            }

            if (null == m_LogoImg)
            {
                LoadLogoImg(m_strLogo, GetLogoPath());
                return false;
            }
            else if (m_LogoImg.IsFinished())
            {
                return true;
            }


            return false;
        }

        /// <summary>
        /// Reads the download result once and clears the handle, so call it after
        /// IsAvatarImgFinished returns true. It returns false if no download exists, and the next
        /// IsAvatarImgFinished call starts a fresh download.
        /// </summary>
        public bool IsAvatarSuccess()
        {
            bool bIsAvatar = false;
            if (null != m_AvatarImg && m_AvatarImg.IsDownloadSuccess())
            {
                bIsAvatar = true;
            }

            m_AvatarImg = null;
            return bIsAvatar;
        }

        /// <summary>
        /// Same read-once-and-clear rule as IsAvatarSuccess, for the logo download.
        /// </summary>
        public bool IsLogoSuccess()
        {
            bool bIsLogo = false;
            if (null != m_LogoImg && m_LogoImg.IsDownloadSuccess())
            {
                bIsLogo = true;
            }

            m_LogoImg = null;
            return bIsLogo;
        }

        public void SetUid(int uid)
        {
            m_nUid = uid;
        }
        public void SetOffical(int offical)
        {
            m_nOfficial = offical;
        }
        public int GetUid()
        {
            return m_nUid;
        }

        public void SetToken(string token)
        {
            m_strToken = token;
        }

        public string GetToken()
        {
            return m_strToken;
        }

        public void SetTokenKey(string tokenkey)
        {
            m_strTokenKey = tokenkey;
        }

        public string GetTokenKey()
        {
            return m_strTokenKey;
        }

        public void SetAvatar(string avatar)
        {
            m_strAvatar = avatar;
        }

        public void SetLogo(string logoUrl)
        {
            m_strLogo = logoUrl;
        }

        public string GetAvatar()
        {
            return m_strAvatar;
        }

        public void SetCompanyId(int cid)
        {
            m_nCompanyId = cid;
        }

        public int GetCompanyId()
        {
            return m_nCompanyId;
        }
        public void SetAdmin(int isAdmin)
        {
            m_nAdmin = isAdmin;
        }

        public int GetAdmin()
        {
            return m_nAdmin;
        }


        public string VersionFile
        {
            get
            {
                // Built once from PathHelper.baseDir and reused afterwards; whether the file
                // exists is not checked here.
                if (string.IsNullOrEmpty(m_VersionFile))
                {
                    m_VersionFile = PathHelper.Combine(PathHelper.baseDir, "version.ini");
                }
                return m_VersionFile;

            }
        }

        public string AppName
        {
            get
            {
                // The trimmed first line of version.ini is the app name. If the file is empty, the
                // field stays null and the file is read again on the next access.
                // File.ReadAllLines throws if the file is missing, and nothing here catches that.
                if (m_appName == null)
                {
                    string[] lines = System.IO.File.ReadAllLines(VersionFile);
                    if (lines.Length >= 1)
                    {
                        m_appName = lines[0].Trim();
                    }

                }
                return m_appName;
            }
        }

        public string AppVersion
        {
            get
            {
                // The trimmed second line is the version. A one-line file leaves the field null,
                // so the file is read again on every access.
                if (m_appVersion == null)
                {
                    string[] lines = System.IO.File.ReadAllLines(VersionFile);
                    if (lines.Length >= 2)
                    {
                        m_appVersion = lines[1].Trim();
                    }

                }
                return m_appVersion;
            }
        }

        public void SetRenderImageNum(int renderNum)
        {
            m_nRenderImageNum = renderNum;
        }

        /// <summary>
        /// Same polling and retry pattern as GetNickname, for the render image count last stored by
        /// SetRenderImageNum.
        /// </summary>
        public bool IsRenderImageNum(out int num)
        {
            num = 0;
            if (null == m_RendRet)
            {
                return false;
            }
            if (false == m_RendRet.IsFinished())
            {
                return false;
            }
            if (m_RendRet.GetState() == UploadState.Success)
            {
                num = m_nRenderImageNum;
                return true;
            }
            else
            {
                m_RendRet = null;
                MyRenderImageNumRequest(m_nUid, m_strToken, m_strTokenKey);
            }

            return false;
        }

        public void SetShareNum(int shareNum)
        {
            m_nShareNum = shareNum;
        }

        /// <summary>
        /// Same polling and retry pattern as GetNickname, for the share count last stored by
        /// SetShareNum.
        /// </summary>
        public bool IsShareNum(out int num)
        {
            num = 0;
            if (null == m_ShareRet)
            {
                return false;
            }
            if (false == m_ShareRet.IsFinished())
            {
                return false;
            }
            if (m_ShareRet.GetState() == UploadState.Success)
            {
                num = m_nShareNum;
                return true;
            }
            else
            {
                m_ShareRet = null;
                ShareRetRequest(m_nUid, m_strToken, m_strTokenKey);
            }

            return false;
        }


        public string GetDefaultCity()
        {
            return "福州";
        }

        /// <summary>
        /// Returns a new list of three fixed city names on each call, so a caller may change its
        /// copy. The first entry equals GetDefaultCity.
        /// </summary>
        public List<string> GetCities()
        {
            List<string> list = new List<string>();
            list.Add("福州");
            list.Add("厦门");
            list.Add("泉州");
            return list;
        }
        
        public bool IsMe(string strUserId)
        {
            // Compares text, not numbers: for uid 7, "7" matches but "07" does not.
            return m_nUid.ToString() == strUserId;
        }

        public bool IsUserFileExist()
        {
            if (FileHelper.Exists(PathHelper.GetStreamAssetPath(USER_INFO_FILE)))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns false when ReadUserinfo returns an empty or partial dictionary, for example
        /// after an open or read error.
        /// </summary>
        public bool IsAutoLogin()
        {
            // The file check and flag read run on every call until the first success. After true
            // has been returned once, later calls return false without touching the file.
            if (IsUserFileExist()&& bFirstLogin)
            {
                DataVariant autoLogin;
                if (ReadUserinfo().TryGetValue("isAutoLogin", out autoLogin) && (int)autoLogin == 1)
                {
                    bFirstLogin = false;
                    return true;                   
                }
            }
            return false;

        }
        /// <summary>
        /// Unlike IsAutoLogin, this has no first-login guard and reads the file on every call. It
        /// returns false the same way if the key is missing.
        /// </summary>
        public bool IsRemenberPwd()
        {
            if (IsUserFileExist()) 
            {
                DataVariant remenber;
                if (ReadUserinfo().TryGetValue("isRemenber", out remenber) && (int)remenber == 1)
                {
                    return true;
                }
            }
                
            return false;
        }

        public Dictionary<string, DataVariant> ReadUserinfo()
        {
            // Always returns a dictionary, which is empty when the file is missing or cannot be
            // opened.
            Dictionary<string, DataVariant> dic = new Dictionary<string, DataVariant>();
            if (IsUserFileExist())
            {
                BinaryReader reader;
                try
                {
                    reader = new BinaryReader(new FileStream(PathHelper.GetStreamAssetPath(USER_INFO_FILE), FileMode.Open));
                }
                catch (IOException e)
                {
                    Debug.LogError("Error Opening File:\n" + e.Message);
                    return dic;
                }

                try
                {
                   
                    // Fields must be read in exactly the order WriteUserInfo writes them. That
                    // order is an Int32 uid, then the username, token and token key as
                    // length-prefixed strings, then the remember and auto-login flags as Int32
                    // values.
                    dic.Add("uid", new DataVariant(reader.ReadInt32()));
                    dic.Add("username", new DataVariant(reader.ReadString()));
                    dic.Add("token", new DataVariant(reader.ReadString()));
                    dic.Add("tokenkey", new DataVariant(reader.ReadString()));
                    dic.Add("isRemenber", new DataVariant(reader.ReadInt32()));
                    dic.Add("isAutoLogin", new DataVariant(reader.ReadInt32()));
                }
                catch (IOException e)
                {
                    // EndOfStreamException derives from IOException, so a truncated file ends up
                    // here and the keys read so far are returned.
                    Debug.LogError("I/O Error:\n" + e.Message);
                }
                finally
                {
                    // Closing the reader also closes the FileStream underneath it.
                    reader.Close();
                }
            }
            return dic;
        }

        public void WriteUserInfo(int uid, string username, string token, string token_key, bool isRemenber, bool isAutoLogin)
        {
            BinaryWriter writer;
            try
            {
                // FileMode.Create replaces any existing file, so each call rewrites the whole
                // record.
                writer = new BinaryWriter(new FileStream(PathHelper.GetStreamAssetPath(USER_INFO_FILE), FileMode.Create));
            }
            catch (IOException e)
            {
                Debug.LogError("Error Opening File:\n" + e.Message);
                return;
            }

            try
            {
                writer.Write(uid);
                writer.Write(username);
                writer.Write(token);
                writer.Write(token_key);
                // The flags are written as Int32 0 or 1 because ReadUserinfo reads them with
                // ReadInt32, and IsAutoLogin and IsRemenberPwd compare them against 1.
                writer.Write(isRemenber ? 1 : 0);
                writer.Write(isAutoLogin ? 1 : 0);
            }
            catch (IOException e)
            {
                Debug.LogError("I/O Error:\n" + e.Message);
            }
            finally
            {
                // Runs even after a write error, so a partly written file is still closed.
                // ReadUserinfo later returns only the fields it could read in full.
                writer.Close();
            }
        }

        public void CleanUserInfoFile()
        {
            // After this, IsUserFileExist, IsAutoLogin and IsRemenberPwd all return false until
            // WriteUserInfo runs again.
            FileHelper.DeleteFile(PathHelper.GetStreamAssetPath(USER_INFO_FILE));
        }
    }
}
