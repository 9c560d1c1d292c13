/*
 * Serves a quick-material web page. When the page reports a material GUID, the material is
 * downloaded if needed and applied to the room through HouseSettingView, which is looked up in
 * PostInit. The page can also ask for a resource's state. The answer comes back through
 * editorClient_downloadSchedule: -1 if the info request failed, 0 if the resource is missing or
 * needs an update, 100 if it is present and current. A download reports the downloader's own
 * result.
 */
using UnityEngine;
using ZenFulcrum.EmbeddedBrowser;
using MinoLix.Core;
using MinoLix.Network;
using MinoLix.Tool;
using MinoLix.Impl;
using System.Collections;
using MinoLix.DownloadMgr;
using MinoLix.DatabaseTableObj;
using UnityEngine.EventSystems;
using MinoLix.ResManager;
using UnityEngine.UI;
using System.IO;
using Random = UnityEngine.Random;
using System;
using MinoLix.LightsEdit;
using MinoLix.UIMgr;
using MinoLix.Game.HouseManager;
using MinoLix.Game;
using MinoLix.HUD;
using MinoLix.Setting;

namespace MinoLix.WebPage
{
    public class FastMatWebView : WebView
    {
        private HouseSettingView m_houseSettingView;

        public override string WebName
        {
            get { return "quickmat_url"; }
        }

        protected override void PostInit()
        {
            base.PostInit();
            m_houseSettingView = TSingleton<UIController>.Instance().GetView<HouseSettingView>();
        }

        protected override void OnBrowserLoad(JSONNode obj)
        {
            base.OnBrowserLoad(obj);
        }

        public override bool OnKeyUp(UnityEngine.KeyCode key, PressedKey eKeyStat)
        {
            return base.OnKeyUp(key, eKeyStat);
        }

        public void UpdateFastMat( JSONNode node)
        {
            string id = node[0].Value.ToString();
            StartCoroutine(UpdateResInfo(id));
        }
        
        //选中快捷材质
        public void ClickMatItem( JSONNode node)
        {
            // An empty payload only shows a parse error. The first element is taken as the
            // material GUID.
            if (node.Count >= 1)
            {
                string strGuid = node[0].Value.ToString();
                // The browser stops being the EventSystem's selected object before the download
                // starts.
                ClearSelectedEventSysObject();
                StartCoroutine(DownloadMaterial(strGuid));
            }
            else
            {
                TSingleton<UIHelper>.Instance().LogMessage("数据解析出错！", MessageColor.Black);
            }
        }

        IEnumerator DownloadMaterial(string strGuid)
        {
            DownloadResInfo downloadResInfo = DownloadResInfo.PostRequestDownloadResInfo(strGuid);
            yield return new AsyncNetOp(downloadResInfo);                                    //获取资源信息
            // If the info request fails, the coroutine ends without telling the page.
            if (!(downloadResInfo.IsUploadSuccess()))
            {
                yield break;
            }
            Resource cloneModel = TSingleton<ResourceManager>.Instance().GetResourcesByGuid(strGuid);//查询本地资源
            // The local copy is used only if the resource is known, its asset file exists, and
            // TrySetUpdate returns false. Any other case downloads again.
            if (cloneModel != null && File.Exists(cloneModel.GetAssetPathByLevel()) && downloadResInfo.TrySetUpdate(cloneModel) == false)
            {
                ChangeMaterial(strGuid);
            }
            else
            {
                Resource resource = downloadResInfo.GetResource();
                DownloadRes downloader = DownloadRes.PostDowloadRes(resource);               //下载资源
                yield return new AsyncNetOp(downloader);
                int iResult = downloader.GetDownloadResult();

                // The page gets the raw download result. Zero or below counts as failure here.
                CallDownloadSchedule(strGuid,iResult);
                if (iResult <= 0)
                {
                    TSingleton<UIHelper>.Instance().LogMessage("下载资源失败 +1：" + downloader.GetErrorMsg(), MessageColor.Black);
                }
                else
                {
                    ChangeMaterial(strGuid);
                }
            }
        }
        //应用选中材质
        private void ChangeMaterial(string strGuid)
        {
            EmMaterial buildMaterial = new EmMaterial(strGuid);
            m_houseSettingView.ChangeRoomMaterial(buildMaterial);
        }

        /// <summary>
        /// 清除EventSystem中选中的浏览器对象
        /// </summary>
        private void ClearSelectedEventSysObject()
        {
            var inputSystem = EventSystem.current;
            GameObject currentFocus = inputSystem.currentSelectedGameObject;
            if (null != currentFocus && null != currentFocus.GetComponent<Browser>())
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }

        IEnumerator UpdateResInfo(string resGuid)
        {
            // Any tracked progress above -0.001 (zero or more) ends the query at once. Only a
            // negative value goes on to ask the server.
            if (TSingleton<DownloadProgressManager>.Instance().GetResDowloadProgress(resGuid) > -0.001f)
            {
                yield break;
            }

            DownloadResInfo downloader = DownloadResInfo.PostRequestDownloadResInfo(resGuid);
            yield return new AsyncNetOp(downloader);
            
            // The browser may have finished unloading during the request, and then nothing is
            // reported.
            if (!m_Browser.IsLoaded)
            {
                yield break;
            }

            if (!downloader.IsUploadSuccess())
            {
                CallDownloadSchedule(resGuid, -1);
                yield break;
            }

            Resource resouece = TSingleton<ResourceManager>.Instance().GetResourcesByGuid(resGuid);
            if (resouece == null || !File.Exists(resouece.GetAssetPathByLevel()))
            {
                CallDownloadSchedule(resGuid, 0);
            }
            else
            {
                if (downloader.TrySetUpdate(resouece))
                {
                    CallDownloadSchedule(resGuid, 0);
                }
                else
                {
                    CallDownloadSchedule(resGuid, 100);
                }
            }
        }

        private void CallDownloadSchedule(string guid,int progress)
        {
            CallFunction("editorClient_downloadSchedule", guid, progress); 
        }
    }
}
