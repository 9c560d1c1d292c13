/*
 * Backs a browser-hosted page that lists render images, letting the user save one to disk or view
 * them full screen. InitNormalRenderPicUrlList fills an ordered guid-to-url list, and
 * ShowFullSceenNormalRenderPic later hands that list to the full-screen viewer; hiding the view
 * clears it. DownloadNormalRenderPic looks up a ScreenShotInfo record by guid. If the recorded
 * file is on disk, it opens a save dialog at once and copies the file. Otherwise it starts a
 * download to a new local path, records that path for the guid, and ShowFileDialog offers the save
 * dialog when the download event fires.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using PritaDex.Utility;
using LitJson;
using MinoLix.Network;
using MinoLix.Game.Event;
using MinoLix.Manager.ConfigMgr;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.UIMgr;
using MinoLix.HUD;
using MinoLix.Render;
using MinoLix.Game.HouseManager;
using MinoLix.Edit3D;
using MinoLix.RenderView;
using MinoLix.Utility;
using MinoLix.Core;
using MinoLix.Core.IO;
using MinoLix.Impl;

using ZenFulcrum.EmbeddedBrowser;

using MinoLix.Tool;
using MinoLix.Game.States;
using MinoLix.Game;

namespace MinoLix.WebPage
{
    public class RenderPicWebView : WebView
    {
        public override string WebName
        {
            get
            {
                return "render_url";
            }
        }

        [SerializeField]
        private GameObject m_closeBtn;

        /// <summary>
        /// Guid/url pairs in the order the JSON array gave them; duplicates are kept. Only
        /// InitNormalRenderPicUrlList fills it, ShowFullSceenNormalRenderPic reads it, and OnHide
        /// empties it.
        /// </summary>
        private List<KeyValuePair<string, string>> m_lstGuidToUrl = new List<KeyValuePair<string, string>>();

        protected override void PostInit()
        {
            base.PostInit();

            // The close button only re-enables the minimap view's draw camera; this handler does
            // not hide the view itself.
            UIEventListener.Get(m_closeBtn).onClick = OnClickCloseBtn;
        }

        private void OnClickCloseBtn(GameObject go)
        {
            TSingleton<UIController>.Instance().GetView<MiniMapView>().SetDrawCamera(true);
        }

        protected override void OnHide()
        {
            base.OnHide();

            // After a hide, ShowFullSceenNormalRenderPic does nothing until the list is
            // initialised again.
            m_lstGuidToUrl.Clear();
        }

        protected override void OnBrowserLoad(JSONNode obj)
        {
            base.OnBrowserLoad(obj);
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            return base.OnKeyUp(key, eKeyStat);
        }

        /// <summary>
        /// 下载普通渲染图片
        /// </summary>
        /// <param name="node"></param>
        public void DownloadNormalRenderPic(JSONNode node)
        {
            // Exactly two arguments, guid then url, are required; any other count is ignored
            // without a message.
            if (node.Count == 2)
            {
                string guid = node[0].Value.ToString();
                string imgUrl = node[1].Value.ToString();

                DownloadImg(guid, imgUrl);
            }
        }

        /// <summary>
        /// 初始化普通渲染图 所有 guid和url
        /// </summary>
        /// <param name="node"></param>
        public void InitNormalRenderPicUrlList(JSONNode node)
        {
            // With no arguments the previous list is kept; otherwise it is replaced, not merged.
            if (node.Count > 0)
            {
                m_lstGuidToUrl.Clear();

                // The first argument is itself a JSON string holding an array of pairs, e.g.
                // [["a","u1"],["b","u2"]] gives two entries; inner entries whose length is not
                // exactly 2 are skipped.
                var mDat = LitJson.JsonMapper.ToObject(node[0].Value.ToString());
                for (int i = 0; i < mDat.Count; ++i)
                {
                    var objJ = mDat[i];
                    if (objJ.Count == 2)
                    {
                        string guid = objJ[0].ToString();
                        string url = objJ[1].ToString();

                        KeyValuePair<string, string> guidToUrlPair = new KeyValuePair<string, string>(guid, url);
                        m_lstGuidToUrl.Add(guidToUrlPair);
                    }
                }
            }
        }

        /// <summary>
        /// 大图查看
        /// </summary>
        /// <param name="node"></param>
        public void ShowFullSceenNormalRenderPic(JSONNode node)
        {
            if (node.Count > 0)
            {
                string guid = node[0].Value.ToString();

                // With an empty list the viewer is not opened, even when a guid was given.
                if (m_lstGuidToUrl.Count > 0)
                {
                    FullScreenImgCheckView fullScreenView = TSingleton<UIController>.Instance().GetView<FullScreenImgCheckView>();

                    // The viewer gets the whole list first and then the starting guid, and is
                    // shown only after both are set.
                    fullScreenView.InitGuidToUrlList(m_lstGuidToUrl);
                    fullScreenView.InitStartPicGuid(guid);

                    TSingleton<UIHelper>.Instance().ShowFullScreenImgCheckView(true);
                }
            }
        }

        /// <summary>
        /// 下载图片
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="imgUrl"></param>
        private void DownloadImg(string guid, string imgUrl)
        {
            // This one instance supplies the table name for the lookup and, on the download path,
            // becomes the record that is saved.
            var screenShotInfo = new ScreenShotInfo();

            Dictionary<string, object> conditions = new Dictionary<string, object>();
            conditions.Add("Guid", guid);
            ScreenShotInfo screenInfo = TSingleton<DatabaseHelper>.Instance().SelectDataOne<ScreenShotInfo>(screenShotInfo.GetTableName(), conditions);
            //本地存在 直接显示文件对话框 另存 到指定位置
            if (screenInfo != null && File.Exists(screenInfo.File))
            {
                string strSaveFilePath = null;
                int ret = StaticFuncs.DisplaySaveDialog(PcWindowsSetting.ParentHandle,
                    "保存为", "", "", "jpg", Localization.Get("Image_Files") + "(*.jpg *.png)| *.jpg; *.png|", ref strSaveFilePath);
                    
                // A zero return and an empty path are both treated as cancel, so nothing is
                // copied.
                if (ret == 0)
                {
                    return;
                }

                if (string.IsNullOrEmpty(strSaveFilePath))
                {
                    return;
                }

                //将下载图片保存到另一个指定目录
                FileHelper.CopyFile(screenInfo.File, strSaveFilePath);
            }
            else
            {
                // A fresh guid in the file name makes each download write a new file rather than
                // overwrite an earlier one.
                string downLoadPath = TSingleton<UserHelper>.Instance().GetScreenShotPath(Guid.NewGuid().ToString() + ".jpg");
            
                RenderPicDownLoadEvent tempEvent = new RenderPicDownLoadEvent(downLoadPath);
                // The listener is registered before the download starts, so the completion event
                // carrying downLoadPath reaches ShowFileDialog.
                TSingleton<EventDispatcher>.Instance().RegistEventListener(tempEvent, this.ShowFileDialog);
                ImageDownload.ImgDownload(imgUrl, downLoadPath, 0, tempEvent);

                // The record is stored right after the download call, with the path the image is
                // being written to. A later request for the same guid takes the local branch once
                // that file exists.
                screenShotInfo.Guid = guid;
                screenShotInfo.File = downLoadPath;

                TSingleton<DatabaseHelper>.Instance().ScreenShotDataOne(screenShotInfo);
            }
        }
        /// <summary>
        /// Handles the download event: it copies from the event's ImgPath, and applies the same
        /// cancel rules (zero return or empty path) as the local branch.
        /// </summary>
        private void ShowFileDialog(EventBase eb)
        {
            string strSaveFilePath = null;

            int ret = StaticFuncs.DisplaySaveDialog(PcWindowsSetting.ParentHandle,
              "保存为", "", "", "jpg", Localization.Get("Image_Files") + "(*.jpg*.png)|*.jpg;*.png||", ref strSaveFilePath);

            if (ret == 0)
            {
                return;
            }

            if (string.IsNullOrEmpty(strSaveFilePath))
            {
                return;
            }

            //将下载图片保存到另一个指定目录
            FileHelper.CopyFile((eb as RenderPicDownLoadEvent).ImgPath, strSaveFilePath);


        }
    }
}   
