/*
 * Hosts the navigation browser page: on each page load it sends the user's token cookies and uid
 * to the page, and it lets the page create a new house, open the user center, or open a house
 * model or blueprint by guid. Opening posts a details request in a coroutine on this component,
 * compares the reply with the local database row of the same Guid, and either downloads the file
 * or loads the cached copy through LoadHpackState. Download completion comes back as a
 * DownloadHouseFileEvent handled by GotoOpenHouseFile. Unlike the custom page, opening runs
 * immediately with no save prompt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MinoLix.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using MinoLix.UIMgr;
using MinoLix.Game;
using MinoLix.DesignNav;
using ZenFulcrum.EmbeddedBrowser;
using MinoLix.Impl;
using MinoLix.Network;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.Manager.ConfigMgr;
using MinoLix.MainBar;
using MinoLix.Game.HouseManager;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.HUD;
using MinoLix.Tool;
using MinoLix.Game.Event;
using MinoLix.Core.IO;

namespace MinoLix.WebPage
{
    public class DesignNavWebView : WebView
    {
        /// <summary>
        /// Passed as the third request parameter; after the request completes, house details are
        /// read from this model.
        /// </summary>
        DesignNavModel m_DesignNavModel = new DesignNavModel();
        /// <summary>
        /// Non-null only while the matching coroutine runs; the result handlers return early when
        /// it is null.
        /// </summary>
        HouseModelDetailsRequest m_reqHouseModelDetails = null;
        MyBluePrintDetailsRequest m_reqBluePrintDetails = null;

        public override string WebName
        {
            get
            {
                return "index_url";
            }
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Paired with the HomeHideFunc(true) call in OnHide, so the main bar changes only
            // while this page is shown.
            TSingleton<UIController>.Instance().GetView<MainBarView>().HomeHideFunc(false);
        }

        protected override void OnHide()
        {
            base.OnHide();
            TSingleton<UIController>.Instance().GetView<MainBarView>().HomeHideFunc(true);
        }

        protected override void OnBrowserLoad(JSONNode obj)
        {
            base.OnBrowserLoad(obj);
            // Runs after base load handling on every page load, so a reloaded page receives the
            // cookies and uid again.
            InitializeUserInfo();
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            // When the pointer leaves this view's screen area, the EventSystem selection is
            // cleared; the move is still forwarded to base either way.
            if (!ViewPresenter.ScreenPointTest(m_objTransform, pos))
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
            return base.OnMouseMove(pos, ePressedKey);
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            return base.OnKeyUp(key, eKeyStat);
        }

        public void CreateHouseModel(JSONNode node)
        {
            // Starts the new-house state and hides this view; the same steps as the static
            // CreateHouse.
            TSingleton<StateManager>.Instance().GotoStateAsync(typeof(NewHouseState), null);
            TSingleton<UIHelper>.Instance().ShowDesignNavWebView(false);
        }

        public void OpenHouseModel(JSONNode node)
        {
            // The first node element is taken as the guid.
            string guid = node[0].Value.ToString();
            // Started on this component, so Unity stops the coroutine if this view's GameObject is
            // deactivated before the request ends.
            StartCoroutine(RequestHouseModelDetails(guid));
        }

        public void OpenBluePrint(JSONNode node)
        {
            string guid = node[0].Value.ToString();
            StartCoroutine(RequestMyBluePrintDetail(guid));
        }

        public void OpenUserCenter(JSONNode node)
        {
            TSingleton<UIHelper>.Instance().ShowUserCenterWebView(true);
        }

        private void InitializeUserInfo()
        {
            // Sends cookies first, then the uid.
            CallSetCookie();
            CallSetEditorUid();
        }

        private void CallSetEditorUid()
        {
            string uid = TSingleton<UserHelper>.Instance().GetUid().ToString();
            // The uid is converted to a string before being passed to the page function.
            CallFunction("editorClient_setEditorUid", uid);
        }

        private void CallSetCookie()
        {
            // Sets two cookies, token_key and token, through the same page function.
            CallFunction("editorClient_setCookie", "token_key", TSingleton<UserHelper>.Instance().GetTokenKey());
            CallFunction("editorClient_setCookie", "token", TSingleton<UserHelper>.Instance().GetToken());
        }

        private IEnumerator RequestHouseModelDetails(string guid)
        {
            object[] param = new object[] { TSingleton<URLconfig>.Instance().HouseModelDetailsUrl, guid, m_DesignNavModel };
            m_reqHouseModelDetails = HouseModelDetailsRequest.PostRequest(param);
            yield return new AsyncNetOp(m_reqHouseModelDetails);
            // The handler reads m_reqHouseModelDetails, so the field is cleared only after it
            // returns.
            RequestHouseModelDetailsData();
            m_reqHouseModelDetails = null;
        }

        public void RequestHouseModelDetailsData()
        {
            if (null == m_reqHouseModelDetails)
                return;
            UploadState state = m_reqHouseModelDetails.GetState();
            if (state == UploadState.Success)
            {
                HouseModelDetails data = m_DesignNavModel.GetHouseDetails();
                if (null == data)
                {
                    TSingleton<UIHelper>.Instance().LogMessage("详细信息请求失败(~@~)", MessageColor.Black);
                    return;
                }

                Dictionary<string, object> key = new Dictionary<string, object>();
                key.Add("Guid", data.Guid);
                // Looks up the locally stored row with the same Guid to judge whether the cached
                // file is current.
                HouseModelDetails houseModelDetails = TSingleton<DatabaseHelper>.Instance().SelectDataOne<HouseModelDetails>(data.GetTableName(), key);

                DownloadHouseFileEvent eventname = new DownloadHouseFileEvent(data.FilePath, null);
                // Registered before the download so its completion event for this file path
                // reaches GotoOpenHouseFile.
                TSingleton<EventDispatcher>.Instance().RegistEventListener(eventname, GotoOpenHouseFile);

                object[] param = new object[] { data.FileUrl, data.FilePath, 10000, data, eventname };
                // No local row means the file is always downloaded.
                if (null == houseModelDetails)
                {
                    HouseModelDataFileDownload.Download(param);
                }
                else
                {
                    // A differing UpdateTime or a missing file causes the old file to be deleted
                    // and fetched again; otherwise the cached file is used.
                    if (houseModelDetails.UpdateTime != data.UpdateTime || !File.Exists(data.FilePath)) //updatetime改变则重新下载
                    {
                        FileHelper.DeleteFile(data.FilePath);
                        HouseModelDataFileDownload.Download(param);
                    }
                    else
                    {
                        // Only this cached house model branch hides the user center view before
                        // loading; the blueprint and download-success paths do not.
                        TSingleton<UIHelper>.Instance().ShowUserCenterWebView(false);
                        TSingleton<House>.Instance().SetLoadingPath(data.FilePath);
                        TSingleton<StateManager>.Instance().GotoStateAsync(typeof(LoadHpackState), HpackOperation.DeleteFile);
                    }
                }
            }
            else
            {
                // Error code 40001 gets its own message; any other failure gets the generic one.
                if (m_reqHouseModelDetails.GetErrorCode() == 40001)
                {
                    TSingleton<UIHelper>.Instance().LogMessage("数据不存在(~@~)", MessageColor.Black);
                }
                else
                {
                    TSingleton<UIHelper>.Instance().LogMessage("详细信息请求失败(~@~)", MessageColor.Black);
                }
            }
        }

        private void GotoOpenHouseFile(EventBase eBase)
        {
            DownloadHouseFileEvent eventname = eBase as DownloadHouseFileEvent;
            // Success loads the file path carried by the event; Unsuccess logs a message; other
            // response values are ignored.
            switch (eventname.ResponseMsg)
            {
                case ResMessages.Success:
                    TSingleton<House>.Instance().SetLoadingPath(eventname.DataFilePath);
                    TSingleton<StateManager>.Instance().GotoStateAsync(typeof(LoadHpackState), HpackOperation.DeleteFile);
                    break;
                case ResMessages.Unsuccess:
                    TSingleton<UIHelper>.Instance().LogMessage("文件下载失败(~@~)", MessageColor.Black);
                    break;
            }
        }

        /// <summary>
        /// Blueprint requests carry only the URL and guid; details are read from the request object
        /// itself.
        /// </summary>
        private IEnumerator RequestMyBluePrintDetail(string guid)
        {
            object[] param = new object[] { TSingleton<URLconfig>.Instance().BluePrintDetailsUrl, guid };
            m_reqBluePrintDetails = MyBluePrintDetailsRequest.PostRequest(param);
            yield return new AsyncNetOp(m_reqBluePrintDetails);
            RequestBluePrintDetailsData();
            m_reqBluePrintDetails = null;
        }

        private void RequestBluePrintDetailsData()
        {
            if (null == m_reqBluePrintDetails)
                return;
            UploadState state = m_reqBluePrintDetails.GetState();
            if (state == UploadState.Success)
            {
                MyBluePrintDetails data = m_reqBluePrintDetails.GetBluePrintDetails();
                if (null == data)
                {
                    TSingleton<UIHelper>.Instance().LogMessage("详细信息请求失败(~@~)", MessageColor.Black);
                    return;
                }

                Dictionary<string, object> key = new Dictionary<string, object>();
                key.Add("Guid", data.Guid);
                MyBluePrintDetails bluePrintDetails = TSingleton<DatabaseHelper>.Instance().SelectDataOne<MyBluePrintDetails>(data.GetTableName(), key);

                DownloadHouseFileEvent eventname = new DownloadHouseFileEvent(data.FilePath, null);
                TSingleton<EventDispatcher>.Instance().RegistEventListener(eventname, GotoOpenHouseFile);

                object[] param = new object[] { data.FileUrl, data.FilePath, 10000, data, eventname };
                // No local row: the blueprint file is downloaded.
                if (null == bluePrintDetails)//本地没有则下载
                {
                    MyBluePrintDataFileDownload.Download(param);
                }
                else//判断文件是否有更新
                {
                    // Re-downloads when the server UpdateTime differs from the stored one or the
                    // file is missing, deleting the stale copy first.
                    if (bluePrintDetails.UpdateTime != data.UpdateTime || !File.Exists(data.FilePath)) //updatetime改变则重新下载
                    {
                        FileHelper.DeleteFile(data.FilePath);
                        MyBluePrintDataFileDownload.Download(param);
                    }
                    else
                    {
                        TSingleton<House>.Instance().SetLoadingPath(data.FilePath);
                        TSingleton<StateManager>.Instance().GotoStateAsync(typeof(LoadHpackState), HpackOperation.DeleteFile);
                    }
                }
            }
            else
            {
                if (m_reqBluePrintDetails.GetErrorCode() == 40001)
                {
                    TSingleton<UIHelper>.Instance().LogMessage("数据不存在(~@~)", MessageColor.Black);
                }
                else
                {
                    TSingleton<UIHelper>.Instance().LogMessage("详细信息请求失败(~@~)", MessageColor.Black);
                }
            }
        }

        /// <summary>
        /// Static, node-free counterpart of CreateHouseModel, marked with the Console attribute.
        /// </summary>
        [Console]
        static void CreateHouse()
        {
            TSingleton<StateManager>.Instance().GotoStateAsync(typeof(NewHouseState), null);
            TSingleton<UIHelper>.Instance().ShowDesignNavWebView(false);
        }
    }
}
