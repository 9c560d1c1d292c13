/*
 * Wraps a Unity Material that comes from one of three sources: a named default, a downloaded
 * resource, or a Material handed in ready. It tracks progress in LoadState. AsyncLoad is a
 * coroutine. With no asset ID it takes the named default; otherwise it checks the local file,
 * downloads the info and the resource if they are missing, then asks ResourceManager to load,
 * whose callback OnAssetLoaded passes the result on to InitFromRes. Until the state reaches
 * Loaded, the material property hands out one shared placeholder. Asset ID, name and business
 * round-trip through XML.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using MinoLix;
using MinoLix.Core;
using MinoLix.DataMgr;
using MinoLix.DatabaseTableObj;
using MinoLix.Core.Xml;
using MinoLix.ResManager;
using MinoLix.Impl;
using MinoLix.Network;

namespace MinoLix.Game
{
    // 用于EmTech与HS资源的混淆Material类
    public class EmMaterial : IXMLSerializable
    {
        /// <summary>
        /// Code compares these states by their order, so Loaded must stay after every in-progress
        /// state; Failed sorts after Loaded.
        /// </summary>
        public enum LoadState
        {
            Initialize,
            DwnInfo,        // 从HSBS获取资源的信息
            CheckInfo,      // 检查本地资源是否存在
            DwnRes,         // 下载资源
            LoadingRes,     // 从HSBack加载资源
            Loaded,         // 加载完成
            Failed,         // 最终失败
        }

        /// <summary>
        /// Empty means the material is a named default rather than a resource looked up by GUID.
        /// </summary>
        string              m_strAssetID    = "";
        string              m_strMatName    = "";
        string              m_strBussiness  = "";

        /// <summary>
        /// Set from the resource's asset path in InitFromRes and used as the key for both
        /// GetMaterialObject and ReleaseRefrence.
        /// </summary>
        public string       ResPath { get; private set; } = "";  
        /// <summary>
        /// Cached result of the material getter; it can be the shared placeholder itself.
        /// </summary>
        private Material    m_LoadedMaterial;
        private static Material s_LoadingMaterial;
        EmMaterial.LoadState m_eLoadState = EmMaterial.LoadState.Initialize;
        /// <summary>
        /// True only for a Material fetched through ResourceManager, or an instantiated copy of
        /// one; only then does Destroy release and destroy it.
        /// </summary>
        private bool Destroyable
        {
            get;
            set;
        }

        #region 外部接口
        /// <summary>
        /// Loaded from Resources on first use and shared by every instance. If the asset is
        /// missing, it stays null and the load is retried on each access.
        /// </summary>
        public static Material LOADING_MATERIAL
        {
            get
            {
                if(null == s_LoadingMaterial)
                {
                    s_LoadingMaterial = Resources.Load("Materials/Material-Loading") as Material;
                }
                return s_LoadingMaterial;
            }
        }

        public EmMaterial.LoadState CurrentState
        {
            get
            {
                return m_eLoadState;
            }

            set
            {
                m_eLoadState = value;
            }
        }

        /// <summary>
        /// True when nothing is cached or the cached Material is the shared placeholder.
        /// </summary>
        public bool IsEmpty() { return m_LoadedMaterial == null || m_LoadedMaterial == LOADING_MATERIAL ; }

        public Material material
        {
            get
            {
                // Failed sorts after Loaded, so a failed material does not return here. With an
                // empty ResPath it falls through and caches the placeholder.
                if (CurrentState < LoadState.Loaded) return LOADING_MATERIAL;

                if (m_LoadedMaterial != null) return m_LoadedMaterial;

                // Looks the Material up by asset path only when InitFromRes has set ResPath.
                var mat = !string.IsNullOrEmpty(ResPath) ? 
                            TSingleton<ResourceManager>.Instance().GetMaterialObject(ResPath)
                            : null;
                if (mat != null)
                {
                    m_LoadedMaterial = mat;
                    Destroyable = true;
                }
                else
                {
                    // Cached with Destroyable false, so Destroy never destroys the shared
                    // placeholder. Later calls return it without another lookup.
                    m_LoadedMaterial = LOADING_MATERIAL;
                    Destroyable = false;
                }
                return m_LoadedMaterial;
            }
        }


        /// <summary>
        /// Does nothing for defaults, ready Materials or the placeholder. The state stays as it
        /// was, so after a destroy a Loaded material repeats the lookup by ResPath on next access.
        /// </summary>
        public void Destroy()
        {
            if (!IsEmpty() && Destroyable)
            {
                TSingleton<ResourceManager>.Instance().ReleaseRefrence(ResPath);
                UnityEngine.GameObject.Destroy(m_LoadedMaterial);
                m_LoadedMaterial = null;
            }
        }

        //----for async
        public IEnumerator AsyncLoad()
        {
            // A second caller during a running load waits frame by frame for it to finish. States
            // outside this range, including Loaded and Failed, run the whole load again.
            if (CurrentState > LoadState.Initialize && CurrentState < LoadState.Loaded)
            {
                while (CurrentState < LoadState.Loaded)
                {
                    yield return 0;
                }
                yield break;
            }

            // Set before branching, so a concurrent AsyncLoad sees an in-progress state and waits.
            CurrentState = LoadState.DwnInfo;
            // With no asset ID, LoadDefaultMaterial settles the state to Loaded or Failed at once.
            if (string.IsNullOrEmpty(m_strAssetID))
            {
                if (string.IsNullOrEmpty(m_strMatName))
                {
                    CurrentState = LoadState.Failed;
                    yield break;
                }
                LoadDefaultMaterial(m_strMatName);
                yield break;
            }

            Resource res = TSingleton<ResourceManager>.Instance().GetResourcesByGuid(m_strAssetID);
            bool bNeedDwnRes = false;
            // A download is needed when no resource record exists or its file is absent on disk.
            if (null == res || !File.Exists(res.GetAssetPathByLevel()))
            {
                bNeedDwnRes = true;
            }
            bool bLoaded = false;
            // bLoaded is computed only when no download is needed, so it is always false when
            // bNeedDwnRes is true. The next test therefore depends on bNeedDwnRes alone.
            if(!bNeedDwnRes)
            {
                bLoaded = TSingleton<ResourceManager>.Instance().IsLoadedAsset(res);
            }
            if (!bLoaded && bNeedDwnRes)
            {
                // 从HSBS下载资源信息 
                var infoGetter = DownloadResInfo.PostRequestDownloadResInfo(m_strAssetID);
                yield return new AsyncNetOp(infoGetter);
                CurrentState = LoadState.CheckInfo;
                if (!infoGetter.IsUploadSuccess())
                {
                    TSingleton<Tool.UIHelper>.Instance().LogMessage("资源信息请求失败！ " + m_strAssetID, MinoLix.HUD.MessageColor.Black);
                    Debug.LogError("[HSMaterial] can not download material info (" + m_strAssetID + ") : " + infoGetter.GetErrorMsg());
                    CurrentState = LoadState.Failed;
                    yield break;
                }

                // 确保有资源可下载
                res = infoGetter.GetResource();
                if (null == res)
                {
                    Debug.LogError("[HSMaterial] can not get material info (" + m_strAssetID + ") : Unknown exception!");
                    CurrentState = LoadState.Failed;
                    yield break;
                }
                CurrentState = LoadState.DwnRes;
                // 下载资源
                var downloader = DownloadRes.PostDowloadRes(res, "");
                yield return new AsyncNetOp(downloader);
                // Success also requires the file to exist on disk afterwards, not just a
                // successful request.
                if (!downloader.IsDownloadSuccess() || !File.Exists(res.GetAssetPathByLevel()))
                {
                    Debug.LogError("[HSMaterial] can not download material (" + m_strAssetID + ") : " + downloader.GetErrorMsg());
                    CurrentState = LoadState.Failed;
                    yield break;
                }
            }
            // The state reaches Loaded only in the callback, after LoadAsset reports back.
            CurrentState = LoadState.LoadingRes;
            yield return TSingleton<ResourceManager>.Instance().LoadAsset(res, OnAssetLoaded, null);
        }

        /// <summary>
        /// Called by ResourceManager when LoadAsset finishes, successful or not.
        /// </summary>
        private void OnAssetLoaded(Resource res , object userData , bool bSuccess)
        {
            if (!bSuccess)
            {
                CurrentState = LoadState.Failed;
                return;
            }
            InitFromRes(res);
        }

        private void InitFromRes(Resource res )
        {
            if (null == res)
            {
                CurrentState = LoadState.Failed;
                return;
            }
            // Must precede the material access below, since the getter returns the placeholder
            // while the state is before Loaded.
            CurrentState = LoadState.Loaded;
            ResPath = res.GetAssetPathByLevel();

            // The getter falls back to the placeholder when the lookup fails. So this is null only
            // when the placeholder asset is missing too; otherwise the state stays Loaded.
            if (material == null)
            {
                CurrentState = LoadState.Failed;
            }

            // 用前32位 和 资源的bundleManifest的文件名组合而成
            if (string.IsNullOrEmpty(m_strMatName))
            {
                // 用于反射转换的名字
                var name = PritaDex.Utility.StaticFuncs.ResourceNameOfInstance (material.name);
                // 此材质资源的bundleManifest
                var resName = Path.GetFileNameWithoutExtension(ResPath);
                // 判断之前有没有把其他属性组合到材质名字上
                if(!name.Contains("."))
                {
                    // For example, a bundle file "abc.bundle" and a material "Wood" give
                    // "abc.Wood".
                    material.name = resName + "." + material.name;
                }
                // 防止名字超出32位
                else if(resName.Length >= 32) 
                {
                    // Keeps the first 32 characters of the file name plus the current name from
                    // its first dot onward.
                    material.name = resName.Substring(0 , 32) + material.name.Substring(material.name.IndexOf("."));
                }
                // Stores the name computed before any prefix was added.
                m_strMatName = name;
            }

            if (string.IsNullOrEmpty(m_strBussiness))
            {
                // Fills the business from the resource description only when none was given.
                m_strBussiness = res.Description;
            }
            
        }
        #endregion

		public string AssetID { get { return m_strAssetID; } }
        public string Name { get { return m_strMatName; } }
        public string Bussiness {  get { return m_strBussiness; } }

        public EmMaterial()
        {
            // Every constructor except those taking a ready Material registers the instance with
            // MaterialManager.
            TSingleton<MaterialManager>.Instance().Map(this);
        }

        public EmMaterial(string assetID)
        {
            m_strAssetID = assetID;
            TSingleton<MaterialManager>.Instance().Map(this);
        }

        /// <summary>
        /// Takes the GUID only; nothing loads until AsyncLoad runs.
        /// </summary>
        public EmMaterial( Resource res )
        {
            m_strAssetID = res.Guid;
            TSingleton<MaterialManager>.Instance().Map(this);
        }

        /// <summary>
        /// With no asset ID the named default is loaded at once, before registration.
        /// </summary>
        public EmMaterial(string assetID, string name, string bussiness)
        {
            m_strMatName = name;
            m_strAssetID = assetID;
            m_strBussiness = bussiness;
            if (string.IsNullOrEmpty(m_strAssetID))
            {
                LoadDefaultMaterial(m_strMatName);
            }
            TSingleton<MaterialManager>.Instance().Map(this);
        }

        /// <summary>
        /// A model's own material, with no asset ID, name or business of the library.
        /// </summary>
        public EmMaterial(UnityEngine.Material mat) : this(mat, "", "", "")
        {
        }

        /// <summary>
        /// Destroyable stays false, so Destroy never destroys the caller's Material. A null
        /// Material starts as Failed.
        /// </summary>
        public EmMaterial(UnityEngine.Material mat,string assetID, string name, string bussiness)
        {
			m_LoadedMaterial = mat;
			Destroyable = false;
			CurrentState = m_LoadedMaterial != null ? EmMaterial.LoadState.Loaded : EmMaterial.LoadState.Failed;

			m_strMatName = name;
            m_strAssetID = assetID;
            m_strBussiness = bussiness;
        }

        /// <summary>
        /// Returns null unless Loaded. The copy is built through a registering constructor. An
        /// owned Material is instantiated so each copy can destroy its own; shared ones are shared.
        /// After Destroy the source holds null, so the copy repeats the lookup by ResPath on first
        /// access.
        /// </summary>
        public EmMaterial DeepCopy()
        {
            if (CurrentState != LoadState.Loaded)
            {
                return  null;
            }
            var ret = new EmMaterial(m_strAssetID, m_strMatName, m_strBussiness);
            ret.ResPath = ResPath;
            if (m_LoadedMaterial != null)
            {

                if (Destroyable)
                {
                    ret.m_LoadedMaterial = UnityEngine.Object.Instantiate<Material>(m_LoadedMaterial);
                }
                else
                {
                    ret.m_LoadedMaterial = m_LoadedMaterial;
                }
                ret.Destroyable = Destroyable;
            }
            // Forces Loaded, overriding any state the constructor's default load produced.
            ret.CurrentState = LoadState.Loaded;
            return ret;
        }

        /// <summary>
        /// Defaults are shared assets, so they are never marked destroyable.
        /// </summary>
        private void LoadDefaultMaterial(string name)
        {
            m_LoadedMaterial = DefaultProperty.GetDefaultMaterial(name);
            CurrentState = m_LoadedMaterial != null ? LoadState.Loaded : LoadState.Failed;
            Destroyable = false;
        }

        // xml序列化/反序列
        public void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            // warning: you must keep XML node same with C# code to finish your work!~
            XmlWrapper.CreateNode(doc, parent, "AssetID", m_strAssetID);
            XmlWrapper.CreateNode(doc, parent, "Name", m_strMatName);
            XmlWrapper.CreateNode(doc, parent, "Business", m_strBussiness);
        }

        /// <summary>
        /// Returns false only for a null parent. It otherwise overwrites all three fields and calls
        /// Map again, though the constructor already registered this instance. With an asset ID the
        /// state is left unchanged, so AsyncLoad is still needed.
        /// </summary>
        public bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            // warning: you must keep C# code same with XML node to finish your work!~
            if (null == parent) return false;

            m_strAssetID    = XmlWrapper.GetNodeValue(parent, "AssetID");
            m_strMatName    = XmlWrapper.GetNodeValue(parent, "Name");
            m_strBussiness  = XmlWrapper.GetNodeValue(parent, "Business");

            if (string.IsNullOrEmpty(m_strAssetID))
            {
                LoadDefaultMaterial(m_strMatName);
            }
            TSingleton<MaterialManager>.Instance().Map(this);
            return true;
        }
    }
}
