/*
 * Shows a blueprint info panel for the current house. When shown, it fills the name, room, hall
 * and bathroom counts, area and timestamps from the House singleton, then fetches model details
 * from the server and loads a preview image. The image path runs HouseModelDetailsReq, then
 * RequestHouseModelDetailsData, then DownloadHoseModelImg, which reuses a local file when one
 * exists. A wait animation over the image's parent is turned on when the request starts and turned
 * off when a texture loads or the image can't be found. Closing the panel saves the edited title
 * back to the house.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using MinoLix;
using MinoLix.UIMgr;
using MinoLix.Tool;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Game.HouseManager;
using MinoLix.Core;
using MinoLix.Game.Event;
using MinoLix.Impl;
using MinoLix.Network;
using MinoLix.DatabaseTableObj;

namespace MinoLix.Edit3D
{
    public class BluePrintInfoView : ViewPresenter
    {
        public GameObject m_CloseBtn;
        public InputField m_Title;
        public Text m_House;
        public Text m_Hall;
        public Text m_Toilet;
        public Text m_Area;
        public Image m_Img;
        public GameObject m_waitPrefab;
        public Text m_CreateTiem;
        public Text m_ModifyTiem;
        /// <summary>
        /// Holds the pending details request only while HouseModelDetailsReq runs;
        /// RequestHouseModelDetailsData does nothing when it is null.
        /// </summary>
        HouseModelDetailsRequest m_reqHouseModelDetails = null;
        /// <summary>
        /// Passed into the details request and read back afterwards for the image URL and
        /// HouseModelDetails, so one instance lives as long as the view.
        /// </summary>
        DesignNav.DesignNavModel m_DesignNavModel = new DesignNav.DesignNavModel();

        protected override void PostInit()
        {
            UIEventListener.Get(m_CloseBtn).onClick = ClickCloseBtn;
        }

        protected override void PreShow()
        {
            HouseInfo info = TSingleton<House>.Instance().GetHouseInfoCopy();
            m_Title.text = info.m_strName;
            m_House.text = info.m_nRoomCount.ToString();
            m_Hall.text = info.m_nHallCount.ToString();
            m_Toilet.text = info.m_nBathRoomCount.ToString();
            // Area shows three decimals, so 85.5 becomes 85.500.
            m_Area.text = info.m_fArea.ToString("f3");
            m_CreateTiem.text = info.m_strCreateTime;
            m_ModifyTiem.text = info.m_strModifyTime;
        }

        protected override void OnShow()
        {
            base.OnShow();
            StartCoroutine(HouseModelDetailsReq());
        }

        void ClickCloseBtn(GameObject obj)
        {
            HouseInfo info = TSingleton<House>.Instance().GetHouseInfoCopy();
            // A title holding any character that is invalid in a file name is refused with a
            // message, and the panel stays open; otherwise the title becomes the house name.
            if (m_Title.text != null)
            {
                if (System.IO.Path.GetInvalidFileNameChars() != null)
                {
                    if (m_Title.text.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) != -1)
                    {
                        TSingleton<UIHelper>.Instance().LogMessage("名称存在不合法字符", HUD.MessageColor.Black);
                        return;
                    }
                }
                    info.m_strName = m_Title.text;
            }
            else
            {
                info.m_strName = "";
            }
            // The edited info is handed back through SetHouseInfo before the panel is hidden.
            TSingleton<House>.Instance().SetHouseInfo(info, true);
            TSingleton<UIHelper>.Instance().ShowBluePrintInfo(false);
        }

        IEnumerator HouseModelDetailsReq()
        {
            TSingleton<LoadWaitForAnimation>.Instance().LoadWaite(m_waitPrefab, m_Img.transform.parent, true);
            HouseInfo info = TSingleton<House>.Instance().GetHouseInfoCopy();
            HouseModelDetailsEvent eve = new HouseModelDetailsEvent(null);
            eve.Img = m_Img;
            // The request receives the URL, the house GUID and m_DesignNavModel, in that order.
            object[] objs = { TSingleton<URLconfig>.Instance().HouseModelDetailsUrl, info.m_strHouseGuid, m_DesignNavModel };
            m_reqHouseModelDetails = HouseModelDetailsRequest.PostRequest(objs);
            yield return new AsyncNetOp(m_reqHouseModelDetails);
            // Must run before the field is cleared on the next line, since it reads the finished
            // request and returns at once when the field is null.
            RequestHouseModelDetailsData();
            m_reqHouseModelDetails = null;
        }

        void RequestHouseModelDetailsData()
        {
            if (m_reqHouseModelDetails == null)
            {
                return;
            }
            UploadState e_State = m_reqHouseModelDetails.GetState();
            if (e_State == UploadState.Success)
            {
                string Url = m_DesignNavModel.GetHouseModelImgUrl();
                HouseModelDetails details = m_DesignNavModel.GetHouseDetails();
                // Download and display run as a second coroutine, so this method returns right
                // after starting it.
                StartCoroutine(DownloadHoseModelImg(Url, details.ImgPath, m_Img, details));
            }
            else
            {
                // Error code 40001 gets its own message; any other failure shows a generic one.
                if (m_reqHouseModelDetails.GetErrorCode() == 40001)
                {
                    TSingleton<UIHelper>.Instance().LogMessage("数据不存在(~@~)  ErrorCode ： 40001", HUD.MessageColor.Black);
                }
                else
                {
                    TSingleton<UIHelper>.Instance().LogMessage("详细信息请求失败(~@~)", HUD.MessageColor.Black);
                }
            }
        }

        IEnumerator DownloadHoseModelImg(string url, string ImgPath, Image img, HouseModelDetails info)
        {
            bool result = false;
            // An image already present at ImgPath counts as success and skips the network.
            if (System.IO.File.Exists(ImgPath))
            {
                result = true;
            }
            else
            {
                object[] objs = { url, ImgPath, 10000, info };
                HouseModelDetailsImgDowload houseModelImgDownload = HouseModelDetailsImgDowload.Download(objs);
                yield return new AsyncNetOp(houseModelImgDownload);
                result = houseModelImgDownload.IsDownloadSuccess();
            }

            if (result)
            {
                // The target Image travels as the callback's user object and is cast back inside.
                // The sprite covers the whole texture with a centred pivot, and the wait animation
                // is cleared only when a texture arrived.
                TSingleton<LoadImg>.Instance().LoadTexture(ImgPath, (string path, Texture2D texture, object obj) =>
                {
                    if (texture != null)
                    {
                        Image _img = obj as Image;
                        _img.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                        TSingleton<LoadWaitForAnimation>.Instance().LoadWaite(m_waitPrefab, _img.transform.parent, false);
                    }
                    else
                    {
                        Debug.LogWarning("LoadTexture Error!!!");
                    }
                }, img);
            }
            else
            {
                // When the download fails, the wait animation is cleared and the image is left as
                // it was.
                TSingleton<LoadWaitForAnimation>.Instance().LoadWaite(m_waitPrefab, img.transform.parent, false);
            }
        }

        void HouseModelInfoShow(EventBase eBase)
        {
            HouseModelListEvent eve = eBase as HouseModelListEvent;
            TSingleton<LoadImg>.Instance().LoadTexture(eve.ImgPath, (string path, Texture2D texture, object obj) =>
            {
                if (texture != null)
                {
                    m_Img.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                }
            }, null);
        }
    }
}
