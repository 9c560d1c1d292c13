/*
 * Models a placeable resource row: identity and catalogue ids, high- and low-quality asset URLs,
 * size X/Y/Z and timestamps, flattened into m_Dic by InitDic. AssetPath and LowAssetPath lazily
 * map each URL to a local file under the company's resource folder via GetLocalPathOfAsset. The
 * ByLevel methods choose between the two according to DefaultProperty.MeshLevel. Copy and DeepCopy
 * transfer the same field set and rebuild the dictionary afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.Tool;
using UnityEngine;

namespace MinoLix.DatabaseTableObj {
    public class Resource : TableBase {
        public int Id {
            set;
            get;
        }

        public string Name {
            set;
            get;
        }

        public string MeshName {
            set;
            get;
        }

        public string Guid {
            set;
            get;
        }

        public string GoodId {
            set;
            get;
        }

        public string MapId {
            set;
            get;
        }

        /// <summary>
        /// high color level
        /// </summary>
        public string AssetUrl {
            set;get;
        }

        /// <summary>
        /// low color level
        /// </summary>
        public string LowAssetUrl {
            set;
            get;
        }

        public string Description {
            set;
            get;
        }

        public float X {
            set;
            get;
        }

        public float Y {
            set;
            get;
        }
        
        public float Z {
            set;
            get;
        }

        public int Position {
            set;
            get;
        }

        public int CreateTime {
            set;
            get;
        }

        public int UpdateTime {
            set;
            get;
        }

        public string cid0 {
            set;
            get;
        }

        public string cid1 {
            set;
            get;
        }

        public string cid2 {
            set;
            get;
        }

        public string ImgUrl {
            set;
            get;
        }

        public string CompanyId {
            set;
            get;
        }

        private string m_assetPath = null;
        /// <summary>
        /// Computed on first read and then kept, so later changes to AssetUrl or CompanyId do not
        /// change it. A null result (empty URL or company) is not cached and is recomputed on every
        /// read, while the "" returned for an invalid URL is cached. Reading this can create
        /// directories on disk.
        /// </summary>
        public string AssetPath {
            get {
                if (m_assetPath == null) {
                    m_assetPath = GetLocalPathOfAsset(AssetUrl,CompanyId);
                }
                return m_assetPath;
            }
        }

        private string m_lowAssetPath = null;
        /// <summary>
        /// Same caching as AssetPath, driven by LowAssetUrl.
        /// </summary>
        public string LowAssetPath {
            get {
                if (m_lowAssetPath==null) {
                    m_lowAssetPath = GetLocalPathOfAsset(LowAssetUrl,CompanyId);
                }
                return m_lowAssetPath;
            }
        }

        /// <summary>
        /// Clears first so it can be called again on the same object, which Copy relies on. Id and
        /// Description are not written.
        /// </summary>
        public override Dictionary<string, object> InitDic() {
            m_Dic.Clear();
            m_Dic.Add("Name", Name);
            m_Dic.Add("MeshName", MeshName);
            m_Dic.Add("Guid", Guid);
            m_Dic.Add("GoodId", GoodId);
            m_Dic.Add("MapId", MapId);
            m_Dic.Add("CompanyId", CompanyId);
            m_Dic.Add("AssetUrl", AssetUrl);
            m_Dic.Add("LowAssetUrl", LowAssetUrl);
            m_Dic.Add("X", X);
            m_Dic.Add("Y", Y);
            m_Dic.Add("Z", Z);
            m_Dic.Add("Position", Position);
            m_Dic.Add("UpdateTime", UpdateTime);
            m_Dic.Add("CreateTime", CreateTime);
            m_Dic.Add("cid0", cid0);
            m_Dic.Add("cid1", cid1);
            m_Dic.Add("cid2", cid2);
            m_Dic.Add("ImgUrl", ImgUrl);
            return m_Dic;
        }

        public Vector3 GetSize() {
            return new Vector3(X, Y, Z);
        }

        public override TableBase DeepCopy() {
            var res = new Resource()
            {
                Id = this.Id,
                Name = this.Name,
                MeshName = this.MeshName,
                Guid = this.Guid,
                GoodId = this.GoodId,
                MapId = this.MapId,
                AssetUrl = this.AssetUrl,
                LowAssetUrl = this.LowAssetUrl,
                Description = this.Description,
                X = this.X,
                Y = this.Y,
                Z = this.Z,
                Position = this.Position,
                CreateTime = this.CreateTime,
                UpdateTime = this.UpdateTime,
                cid0 = this.cid0,
                cid1 = this.cid1,
                cid2 = this.cid2,
                ImgUrl = this.ImgUrl,
                CompanyId = this.CompanyId
            };
            res.InitDic();
            return res;
        }

        /// <summary>
        /// Overwrites the fields in place and rebuilds the dictionary. The cached local paths are
        /// left as they were.
        /// </summary>
        public void Copy(Resource res) {
            Id = res.Id;
            Name = res.Name;
            MeshName = res.MeshName;
            Guid = res.Guid;
            GoodId = res.GoodId;
            MapId = res.MapId;
            AssetUrl = res.AssetUrl;
            LowAssetUrl = res.LowAssetUrl;
            Description = res.Description;
            X = res.X;
            Y = res.Y;
            Z = res.Z;
            Position = res.Position;
            CreateTime = res.CreateTime;
            UpdateTime = res.UpdateTime;
            cid0 = res.cid0;
            cid1 = res.cid1;
            cid2 = res.cid2;
            ImgUrl = res.ImgUrl;
            CompanyId = res.CompanyId;
            InitDic();
        }

        /// <summary>
        /// MeshLevel 2 selects the high-quality AssetUrl; 1 and every other value, such as 0 or 3,
        /// fall back to LowAssetUrl.
        /// </summary>
        public string GetAssetUrlByLevel() {
            int level = DefaultProperty.MeshLevel;
            string ret = null;
            switch (level) {
                case 1:
                    ret = LowAssetUrl;
                    break;
                case 2:
                    ret = AssetUrl;
                    break;
                default:
                    ret = LowAssetUrl;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Makes the same choice as GetAssetUrlByLevel but returns the cached local paths, so it
        /// may compute them and create directories.
        /// </summary>
        public string GetAssetPathByLevel() {
            int level = DefaultProperty.MeshLevel;
            string ret = null;
            switch (level) {
                case 1:
                    ret = LowAssetPath;
                    break;
                case 2:
                    ret = AssetPath;
                    break;
                default:
                    ret = LowAssetPath;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Points both cached paths at one local path, so AssetPath, LowAssetPath and
        /// GetAssetPathByLevel all return it whatever the URLs or level. Passing null clears the
        /// cache and restores URL-based lookup.
        /// </summary>
        public void SetCurtomPath(string path) {
            m_assetPath = path;
            m_lowAssetPath = path;
        }

        /// <summary>
        /// Keeps the part of url from the first "resource" through the end of the first
        /// "assetbundle" and places it under the company's resource root. For
        /// "cdn/resource/chair/chair.assetbundle" the kept part is
        /// "resource/chair/chair.assetbundle".
        /// </summary>
        public static string GetLocalPathOfAsset(string url,string companyId) {
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(companyId)) {
                return null;
            }
            string assetBundle = "assetbundle";
            int resourceIndex = url.IndexOf("resource");
            int assetBundleIndex = url.IndexOf(assetBundle);
            // Both markers must be present and "resource" must come first; otherwise an error is
            // logged and "" is returned, which callers can tell apart from the null returned for
            // missing input.
            if (-1==resourceIndex || -1==assetBundleIndex || resourceIndex>assetBundleIndex) {
                Debug.LogError("[DownloadResInfo.FinishUpload] resource's url is not valid: "+url);
                return "";
            }
            // Backslashes become '/' so the split below finds the last separator on every
            // platform.
            string fullPath = Path.Combine(TSingleton<UserHelper>.Instance().GetResourcePath(companyId), url.Substring(resourceIndex, assetBundleIndex - resourceIndex + assetBundle.Length)).Replace('\\','/');
            int lastIndex = fullPath.LastIndexOf("/");
            string dir = fullPath.Substring(0, lastIndex);
            // Creates the parent folder when it is missing, so this lookup has a file-system side
            // effect.
            if (!Directory.Exists(dir)) {
                Directory.CreateDirectory(dir);
            }
            return fullPath;
        }
    }
}
