/*
 * Hosts a browser page in a resizable panel with a title bar, back/forward buttons and a close
 * button, and lets the page open a blueprint or house model by guid. OpenBluePrint and
 * OpenHouseModel store the guid and the matching request method in shared fields, then
 * ConfirmSaveHouseFile either runs that method at once or first asks whether to save the current
 * house. The request method starts a coroutine that posts a details request, waits for it, then
 * compares the reply with the local database row of the same Guid. A missing row, a changed
 * UpdateTime or an absent file triggers a download whose completion event reaches
 * GotoOpenHouseFile; otherwise the cached file is loaded directly through LoadHpackState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.UIMgr;
using MinoLix.Impl;
using MinoLix.Network;
using ZenFulcrum.EmbeddedBrowser;
using MinoLix.Core;
using MinoLix.Core.IO;
using MinoLix.Game.Event;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.DesignNav;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.HUD;
using MinoLix.Game.State;
using MinoLix.MessageBox;
using MinoLix.Game.States;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Tool;

namespace MinoLix.WebPage
{
    /// <summary>
    /// Extends WebView through its lifecycle hooks (PostInit, OnShow, OnHide, Tick) and adds the
    /// layout, navigation buttons and house-file loading.
    /// </summary>
    public class CustomUrlWebView : WebView
    {
        [SerializeField]
        private GameObject m_BgPanel;

        [SerializeField]
        private GameObject m_TitlePanel;

        [SerializeField]
        private GameObject m_BrowserOperationPanel;

        [SerializeField]
        private GameObject m_GoBackBtn;

        [SerializeField]
        private GameObject m_GoForwardBtn;

        [SerializeField]
        private GameObject m_CloseBtn;

        [SerializeField]
        private Text m_Title;
        /// <summary>
        /// Passed as the third request parameter on the house model path; after the request ends,
        /// the details are read from this model rather than from the request object.
        /// </summary>
        DesignNavModel m_DesignNavModel = new DesignNavModel();

        /// <summary>
        /// Added to the page height so the background covers both the title bar and the browser
        /// area: a 800x600 page gives a 800x636 background.
        /// </summary>
        float m_intTitleHeight = 36f;

        /// <summary>
        /// Non-null only while a details coroutine is running; the result handlers return early
        /// when it is null.
        /// </summary>
        MyBluePrintDetailsRequest m_reqBluePrintDetails = null;
        HouseModelDetailsRequest m_reqHouseModelDetails = null;

        /// <summary>
        /// Written by OpenBluePrint/OpenHouseModel and read only when the request method actually
        /// runs, which may be after a save prompt, so it must survive across the message box.
        /// </summary>
        private string m_guid = null;
        /// <summary>
        /// Must be assigned before ConfirmSaveHouseFile, which invokes it directly or hands it to
        /// SavingOptions.
        /// </summary>
        StateCallBackFunc m_funRequestHouseFile = null;

        public override string WebName
        {
            get
            {
                return "custom_page";
            }
        }

        protected override void PostInit()
        {
            base.PostInit();
            // Wired after base initialisation so the close button hides this view through
            // UIHelper.
            UIEventListener.Get(m_CloseBtn).onClick = OnClickCloseUserCenterBtn;
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Sets the raw page size first; InitCanvas then replaces it with the title-inclusive
            // size, but only when both dimensions are positive.
            m_BgPanel.GetComponent<RectTransform>().sizeDelta = m_pageInfo.PageSize;
            InitCanvas();
        }

        public void InitCanvas()
        {
            Vector2 size = m_pageInfo.PageSize;
            // A zero or negative dimension leaves all three panels as they are, so the background
            // keeps the raw size set in OnShow.
            if (size.x <= 0.0f || size.y <= 0.0f)
            { return; }

            RectTransform t1 = m_TitlePanel.GetComponent<RectTransform>();
            // Keeps the title panel's width and forces only its height.
            t1.sizeDelta = new Vector2(t1.sizeDelta.x, m_intTitleHeight);

            m_BgPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x, size.y + m_intTitleHeight);

            RectTransform t = m_BrowserImgPanel.GetComponent<RectTransform>();
            // The browser image area gets the page height with its width unchanged, sitting under
            // the title bar inside the taller background.
            t.sizeDelta = new Vector2(t.sizeDelta.x, size.y);
        }

        protected override void OnHide()
        {
            // Navigates to an empty page before base hiding so the previous page's content does
            // not stay loaded while hidden.
            LoadUrl("about:blank");
            base.OnHide();
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            // Polled every tick because the browser's history can change at any time without
            // notifying this view.
            RefreshOpeBtnState();
        }

        protected override void OnBrowserLoad(JSONNode obj)
        {
            base.OnBrowserLoad(obj);
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            return base.OnKeyUp(key, eKeyStat);
        }

        public void OpenBluePrint(JSONNode node)
        {
            // The first element of the node is taken as the guid of the item to open.
            m_guid = node[0].Value.ToString();
            // Picks the blueprint path; ConfirmSaveHouseFile decides when it actually runs.
            m_funRequestHouseFile = RequestBluePrint;
            ConfirmSaveHouseFile();
        }

        public void OpenHouseModel(JSONNode node)
        {
            m_guid = node[0].Value.ToString();
            m_funRequestHouseFile = RequestHouseModel;
            ConfirmSaveHouseFile();
        }

        public void OneKeyVR(JSONNode node)
        {
            TSingleton<OneKeyVROperation>.Instance().OneKeyVR(node);
        }

        public void OneKeyVRRoam(JSONNode node)
        {
            TSingleton<OneKeyVROperation>.Instance().OneKeyVRRoam(node);
        }

        private void RequestBluePrint()
        {
            // Runs on the SystemManager component rather than this view, so the coroutine keeps
            // going even if this view's GameObject is deactivated.
            TSingletonComponent<SystemManager>.Instance().StartCoroutine(RequestMyBluePrintDetail(m_guid));
        }

        private IEnumerator RequestMyBluePrintDetail(string guid)
        {
            object[] param = new object[] { TSingleton<URLconfig>.Instance().BluePrintDetailsUrl, guid };
            m_reqBluePrintDetails = MyBluePrintDetailsRequest.PostRequest(param);
            // Suspends until the network operation completes; only then is the request state
            // meaningful.
            yield return new AsyncNetOp(m_reqBluePrintDetails);
            // The handler reads m_reqBluePrintDetails, so the field is cleared only after it
            // returns.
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

                // Looks up the locally stored row for the same Guid to decide whether the cached
                // file can be reused.
                Dictionary<string, object> key = new Dictionary<string, object>();
                key.Add("Guid", data.Guid);
                MyBluePrintDetails bluePrintDetails = TSingleton<DatabaseHelper>.Instance().SelectDataOne<MyBluePrintDetails>(data.GetTableName(), key);

                DownloadHouseFileEvent eventname = new DownloadHouseFileEvent(data.FilePath, null);
                // Registered before any download starts, so the completion event keyed by this
                // file path reaches GotoOpenHouseFile.
                TSingleton<EventDispatcher>.Instance().RegistEventListener(eventname, GotoOpenHouseFile);

                object[] param = new object[] { data.FileUrl, data.FilePath, 10000, data, eventname };
                // No local row: the file has never been fetched, so it is always downloaded.
                if (null == bluePrintDetails)//本地没有则下载
                {
                    MyBluePrintDataFileDownload.Download(param);
                }
                else//判断文件是否有更新
                {
                    // Re-downloads when the server UpdateTime differs from the stored one or the
                    // file is missing; the stale file is deleted first. Equal times with the file
                    // present fall through to loading it directly.
                    if (bluePrintDetails.UpdateTime != data.UpdateTime || !File.Exists(data.FilePath)) //updatetime改变则重新下载
                    {
                        FileHelper.DeleteFile(data.FilePath);
                        MyBluePrintDataFileDownload.Download(param);
                    }
                    else
                    {
                        TSingleton<House>.Instance().SetLoadingPath(data.FilePath);
                        // Loading a cached file goes through the same state switch as a finished
                        // download.
                        TSingleton<StateManager>.Instance().GotoStateAsync(typeof(LoadHpackState), HpackOperation.DeleteFile);
                    }
                }
            }
            else
            {
                // Error code 40001 gets its own message; every other failure gets the generic one.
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

        private void GotoOpenHouseFile(EventBase eBase)
        {
            DownloadHouseFileEvent eventname = eBase as DownloadHouseFileEvent;
            // Success loads the downloaded file path carried by the event; Unsuccess logs a
            // message; any other response value does nothing.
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

        private void RequestHouseModel()
        {
            TSingletonComponent<SystemManager>.Instance().StartCoroutine(RequestHouseModelDetails(m_guid));
        }

        private IEnumerator RequestHouseModelDetails(string guid)
        {
            // Unlike the blueprint request, the model is passed along and the details are read
            // back from it afterwards.
            object[] param = new object[] { TSingleton<URLconfig>.Instance().HouseModelDetailsUrl, guid, m_DesignNavModel };
            m_reqHouseModelDetails = HouseModelDetailsRequest.PostRequest(param);
            yield return new AsyncNetOp(m_reqHouseModelDetails);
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
                HouseModelDetails houseModelDetails = TSingleton<DatabaseHelper>.Instance().SelectDataOne<HouseModelDetails>(data.GetTableName(), key);

                DownloadHouseFileEvent eventname = new DownloadHouseFileEvent(data.FilePath, null);
                TSingleton<EventDispatcher>.Instance().RegistEventListener(eventname, GotoOpenHouseFile);

                object[] param = new object[] { data.FileUrl, data.FilePath, 10000, data, eventname };
                if (null == houseModelDetails)
                {
                    HouseModelDataFileDownload.Download(param);
                }
                else 
                {
                    if (houseModelDetails.UpdateTime != data.UpdateTime || !File.Exists(data.FilePath)) //updatetime改变则重新下载
                    {
                        FileHelper.DeleteFile(data.FilePath);
                        HouseModelDataFileDownload.Download(param);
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

        /// <summary>
        /// Decides whether saving must be offered first. Any state other than Draw2DState or
        /// ThreeDState, a missing current floor, an empty floor or a clean house runs the request
        /// at once; only a dirty, non-empty house in 2D or 3D shows the yes/no box.
        /// </summary>
        protected void ConfirmSaveHouseFile()
        {
            BaseState pBaseState = TSingleton<StateManager>.Instance().GetCurState();
            if (!(pBaseState is Draw2DState) && !(pBaseState is ThreeDState))
            {
                m_funRequestHouseFile();
                return;
            }

            Floor pFloor = TSingleton<House>.Instance().GetCurrentFloor();
            if (pFloor != null)
            {
                if (pFloor.IsEmpty())
                {
                    m_funRequestHouseFile();
                    return;
                }

                if (TSingleton<House>.Instance().IsDirty())
                {
                    // Returns without requesting; OnConfirmHasDirty continues the flow when a
                    // button is clicked.
                    TSingleton<UIHelper>.Instance().ShowMessageBox("提示", "是否保存？", MessageBoxStyle.MB_YESNO, OnConfirmHasDirty, true);
                    return;
                }
                else
                {
                    m_funRequestHouseFile();
                }
            }
            else
            {
                m_funRequestHouseFile();
            }
        }

        protected void OnConfirmHasDirty(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().HideMessageBox();

            // The clicked button's GameObject name selects the action; any other name only closes
            // the box.
            switch (obj.name)
            {
                case "YesBtn":
                    Draw2DState designer2D = TSingleton<StateManager>.Instance().GetCurState() as Draw2DState;
                    HouseType curHouseType = HouseType.e_None;
                    // Any state that is not Draw2DState counts as 3D; this prompt is only reached
                    // from Draw2DState or ThreeDState.
                    if (designer2D != null)
                        curHouseType = HouseType.e_2DType;
                    else
                        curHouseType = HouseType.e_3DType;
                    // The pending request callback is handed to SavingOptions instead of being
                    // called here, with the current state's type and house type.
                    TSingletonComponent<SystemManager>.Instance().StartCoroutine(SaveState.DoSaveOffState(
                        new SavingOptions(TSingleton<StateManager>.Instance().GetCurState().GetType(), curHouseType, "", false, m_funRequestHouseFile)));
                    break;

                case "NoBtn":
                    // Declining the save opens the new item without saving the current house.
                    m_funRequestHouseFile();
                    break;
            }
        }

        private void RefreshOpeBtnState()
        {
            // Button states are updated only while the operation panel is visible.
            if (m_BrowserOperationPanel.activeInHierarchy)
            {
                m_GoBackBtn.GetComponent<Button>().interactable = m_Browser.CanGoBack;
                m_GoForwardBtn.GetComponent<Button>().interactable = m_Browser.CanGoForward;
            }
        }

        private void OnClickCloseUserCenterBtn(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().ShowCustomUrlWebView(false);
        }

        public void SetTitle(string title)
        {
            // Sets the title bar text.
            m_Title.text = title;
        }

        public void SetOperationPanelVisible(bool bVisible)
        {
            // Shows or hides the back/forward panel; hidden buttons are not refreshed by Tick.
            m_BrowserOperationPanel.SetActive(bVisible);
        }
    }
}
