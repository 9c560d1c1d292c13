/*
 * Backs the user-center browser page, from which a saved design, a board furniture scheme or a
 * generated house can be opened. OpenBluePrint, OpenHouseModel and AutoNewHouse store the guid,
 * and for the generated house a JSON layout, in shared fields. Each then picks a continuation in
 * m_funRequestHouseFile and calls ConfirmSaveHouseFile, which either runs the continuation at once
 * or first asks whether to save unsaved work. The two request continuations run a coroutine that
 * posts a detail request, then compare the reply with the local database record to either download
 * the file or load the local copy. Downloads finish through GotoOpenHouseFile. Because the fields
 * are shared, a second call made before the first continuation runs replaces its guid.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using ZenFulcrum.EmbeddedBrowser;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Impl;
using UnityEngine;
using MinoLix.Network;
using MinoLix.UIMgr;
using MinoLix.Core;
using MinoLix.Tool;
using PritaDex.Utility;
using MinoLix.HUD;
using MinoLix.Game.Event;
using MinoLix.Game.HouseManager;
using MinoLix.Utility;
using MinoLix.AutoSaveMgr;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.Core.IO;
using MinoLix.DesignNav;


using MinoLix.MessageBox;
using MinoLix.Game;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.OM;

namespace MinoLix.WebPage
{
    public class UserCenterWebView : WebView
    {
        public override string WebName
        {
            get
            {
                return "task_url";
            }
        }

        [SerializeField]
        private GameObject m_CloseUserCenterBtn;

        /// <summary>
        /// Passed into the house model request; RequestHouseModelDetailsData reads the returned
        /// details from this model, not from the request object.
        /// </summary>
        private DesignNavModel m_DesignNavModel = new DesignNavModel();
        /// <summary>
        /// Both request fields are set only while their coroutine runs and are nulled after
        /// processing, so the data methods return early if called at any other time.
        /// </summary>
        private MyBluePrintDetailsRequest m_reqBluePrintDetails = null;
        private HouseModelDetailsRequest m_reqHouseModelDetails = null;
        /// <summary>
        /// Read by the continuations, which may run only after the save prompt and a save have
        /// finished.
        /// </summary>
        private string m_guid = null;
        private string m_tempJson = null;

        /// <summary>
        /// Called directly by ConfirmSaveHouseFile or the No answer, or handed to the save
        /// coroutine through SavingOptions on Yes.
        /// </summary>
        private MinoLix.Game.States.StateCallBackFunc m_funRequestHouseFile;

        protected override  void PostInit()
        {
            base.PostInit();

            UIEventListener.Get(m_CloseUserCenterBtn).onClick = OnClickCloseUserCenterBtn;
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
        /// 打开蓝图
        /// </summary>
        public void OpenBluePrint(JSONNode node)
        {
            m_guid = node[0].Value.ToString();

            m_funRequestHouseFile = RequestBluePrint;
            ConfirmSaveHouseFile();
        }

        /// <summary>
        /// 打开板材家具方案
        /// </summary>
        /// <param name="node"></param>
        public void OpenHouseModel(JSONNode node)
        {
            m_guid = node[0].Value.ToString();

            m_funRequestHouseFile = RequestHouseModel;
            ConfirmSaveHouseFile();
        }

        /// <summary>
        /// 自动创建模型
        /// </summary>
        /// <param name="node"></param>
        public void AutoNewHouse(JSONNode node)
        {
            m_guid = node[0].Value.ToString();
            // The second argument is the layout JSON that is applied only after the state switch
            // completes.
            m_tempJson = node[1].Value.ToString();

            m_funRequestHouseFile = AutoCreateHouseModel;
            ConfirmSaveHouseFile();
        }

        /// <summary>
        /// 自动创建完成后 去往工作区
        /// </summary>
        private void AutoCreateHouseModel()
        {
            MinoLix.Game.States.StateCallBackFunc callback = OnGotoNewHouseState;
            // Building waits until NewHouseState has been entered asynchronously;
            // OnGotoNewHouseState then builds on the current floor.
            TSingleton<StateManager>.Instance().GotoStateAsync(typeof(MinoLix.Game.States.NewHouseState), callback);
        }

        private void OnGotoNewHouseState()
        {
            AutoCreateHouseOperation.CreateHouseByJson(TSingleton<House>.Instance().GetCurrentFloor(), m_tempJson, -1);

            // The guid is recorded on the house only after the layout has been built from
            // m_tempJson.
            TSingleton<House>.Instance().HouseInfos.m_strInitHouseGuid = m_guid;
        }

        /// <summary>
        /// 一键VR （不可漫游）
        /// </summary>
        /// <param name="node"></param>
        public void OneKeyVR(JSONNode node)
        {
            TSingleton<OneKeyVROperation>.Instance().OneKeyVR(node);
        }

        /// <summary>
        /// 一键VR (可漫游)
        /// </summary>
        /// <param name="node"></param>
        public void OneKeyVRRoam(JSONNode node)
        {
            TSingleton<OneKeyVROperation>.Instance().OneKeyVRRoam(node);
        }

        /// <summary>
        /// 请求 我的蓝图
        /// </summary>
        private void RequestBluePrint()
        {
            // The coroutine is started on SystemManager's component, so its lifetime follows that
            // component rather than this view.
            TSingletonComponent<SystemManager>.Instance().StartCoroutine(
               this.RequestMyBluePrintDetail(m_guid));
        }

        private IEnumerator RequestMyBluePrintDetail(string guid)
        {
            object[] param = new object[] { TSingleton<URLconfig>.Instance().BluePrintDetailsUrl, guid };
            this.m_reqBluePrintDetails = MyBluePrintDetailsRequest.PostRequest(param);
            AsyncNetOp asyncOpRequestMyBluePrintDetail = new AsyncNetOp(this.m_reqBluePrintDetails);

            yield return asyncOpRequestMyBluePrintDetail;

            // The reply is processed before the field is nulled, because
            // RequestBluePrintDetailsData reads the request through that field.
            this.RequestBluePrintDetailsData();
            this.m_reqBluePrintDetails = null;
        }

        private void RequestBluePrintDetailsData()
        {
            if (this.m_reqBluePrintDetails == null)
            {
                return;
            }

            UploadState state = this.m_reqBluePrintDetails.GetState();

            if (state == UploadState.UPLOAD_SUCCESS)
            {
                MyBluePrintDetails detailsInfo = this.m_reqBluePrintDetails.GetBluePrintDetails();

                if (detailsInfo == null)
                {
                    TSingleton<UIHelper>.Instance().LogMessage("详细信息请求失败(~@~)", MessageColor.Black);
                    return;
                }

                Dictionary<string, object> conditions = new Dictionary<string, object>();
                conditions.Add("Guid", detailsInfo.Guid);
                // The local record is found by the guid the server returned, not by the guid that
                // was requested.
                MyBluePrintDetails info = TSingleton<DatabaseHelper>.Instance().SelectDataOne<MyBluePrintDetails>(detailsInfo.GetTableName(), conditions);

                DownloadHouseFileEvent tempEvent = new DownloadHouseFileEvent(detailsInfo.FilePath, null);
                // The listener is registered before any download starts, so the completion event
                // reaches GotoOpenHouseFile.
                TSingleton<EventDispatcher>.Instance().RegistEventListener(tempEvent, this.GotoOpenHouseFile);

                object[] param = new object[]
                {
                    detailsInfo.FileUrl,
                    detailsInfo.FilePath,
                    10000,
                    detailsInfo,
                    tempEvent
                };

                // There are three cases. With no local record the file is downloaded. If the
                // record's UpdateTime differs from the server's, or the file is missing, the old
                // file is deleted and downloaded again. Otherwise the local file is loaded at
                // once, without going through the event.
                if (info == null)
                {
                    MyBluePrintDataFileDownload.Download(param);
                }
                else if (info.UpdateTime != detailsInfo.UpdateTime || !System.IO.File.Exists(detailsInfo.FilePath))
                {
                    FileHelper.DeleteFile(detailsInfo.FilePath);

                    MyBluePrintDataFileDownload.Download(param);
                }
                else
                {
                    TSingleton<House>.Instance().SetLoadingPath(detailsInfo.FilePath);
                    TSingleton<StateManager>.Instance().GotoStateAsync(typeof(LoadHpackState), HpackOperation.DeleteFile);
                }

                return;
            }
            else
            {
                // Any state other than success logs a message, with separate text for error code
                // 40001.
                if (this.m_reqBluePrintDetails.GetErrorCode() == 40001)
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
        /// 去打开设计下载下来的 户型文件
        /// </summary>
        /// <param name="eBase"></param>
        private void GotoOpenHouseFile(EventBase eBase)
        {
            var caller = eBase as DownloadHouseFileEvent;

            // Only Success and Unsuccess are handled; any other response does nothing.
            switch (caller.ResponseMsg)
            {
                case ResMessages.Success:
                    {
                        TSingleton<House>.Instance().SetLoadingPath(caller.DataFilePath);
                        TSingleton<StateManager>.Instance().GotoStateAsync(typeof(LoadHpackState), HpackOperation.DeleteFile);
                    }
                    break;
                case ResMessages.Unsuccess:
                    {
                        TSingleton<UIHelper>.Instance().LogMessage("文件下载失败(~@~)", MessageColor.Black);
                    }
                    break;
            }
        }

        /// <summary>
        /// 请求 板材家具方案模型
        /// </summary>
        private void RequestHouseModel()
        {
            TSingletonComponent<SystemManager>.Instance().StartCoroutine(
                    this.RequestHouseModelDetails(m_guid));
        }

        private IEnumerator RequestHouseModelDetails(string guid)
        {
            object[] param = new object[] { TSingleton<URLconfig>.Instance().HouseModelDetailsUrl, guid, this.m_DesignNavModel };
            this.m_reqHouseModelDetails = HouseModelDetailsRequest.PostRequest(param);
            AsyncNetOp aysncOpRequestHouseModelDetails = new AsyncNetOp(this.m_reqHouseModelDetails);

            yield return aysncOpRequestHouseModelDetails;

            this.RequestHouseModelDetailsData();
            this.m_reqHouseModelDetails = null;
        }

        /// <summary>
        /// 将网络数据赋值到本地方案
        /// </summary>
        public void RequestHouseModelDetailsData()
        {
            if (this.m_reqHouseModelDetails == null)
            {
                return;
            }

            UploadState state = this.m_reqHouseModelDetails.GetState();

            if (state == UploadState.UPLOAD_SUCCESS)
            {
                // The details come from m_DesignNavModel, which the request filled.
                HouseModelDetails detailsInfo = this.m_DesignNavModel.GetHouseDetails();

                if (detailsInfo == null)
                {
                    TSingleton<UIHelper>.Instance().LogMessage("详细信息请求失败(~@~)", MessageColor.Black);
                    return;
                }

                Dictionary<string, object> conditions = new Dictionary<string, object>();
                conditions.Add("Guid", detailsInfo.Guid);
                HouseModelDetails info = TSingleton<DatabaseHelper>.Instance().SelectDataOne<HouseModelDetails>(detailsInfo.GetTableName(), conditions);

                DownloadHouseFileEvent tempEvent = new DownloadHouseFileEvent(detailsInfo.FilePath, null);
                TSingleton<EventDispatcher>.Instance().RegistEventListener(tempEvent, this.GotoOpenHouseFile);

                object[] param = new object[]
                {
                    detailsInfo.FileUrl,
                    detailsInfo.FilePath,
                    10000,
                    detailsInfo,
                    tempEvent
                };

                if (info == null)
                {
                    HouseModelDataFileDownload.Download(param);
                }
                else if (info.UpdateTime != detailsInfo.UpdateTime || !System.IO.File.Exists(detailsInfo.FilePath))
                {
                    FileHelper.DeleteFile(detailsInfo.FilePath);

                    HouseModelDataFileDownload.Download(param);
                }
                else
                {
                    TSingleton<House>.Instance().SetLoadingPath(detailsInfo.FilePath);
                    TSingleton<StateManager>.Instance().GotoStateAsync(typeof(LoadHpackState), HpackOperation.DeleteFile);
                }

                return;
            }
            else
            {
                if (this.m_reqHouseModelDetails.GetErrorCode() == 40001)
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
        /// 弹出保存本地方案的提示框
        /// </summary>
        private void ConfirmSaveHouseFile()
        {
            StateManager container = TSingleton<StateManager>.Instance();
            MinoLix.Game.State.BaseState baseState = container.GetCurState();

            // Only Draw2DState and ThreeDState can prompt; in any other state the continuation
            // runs at once.
            if (!(baseState is Draw2DState) &&  //如果在2D状态
                !(baseState is ThreeDState))   //如果在3d状态
            {
                //继续进入方案
                m_funRequestHouseFile();
                return;
            }

            Floor floor = TSingleton<House>.Instance().GetCurrentFloor();

            // A null floor, an empty floor or a house that is not dirty all skip the prompt and
            // continue.
            if (floor == null)
            {
                m_funRequestHouseFile();
                return;
            }

            if (floor.IsEmpty() == true)
            {
                //继续进入方案
                m_funRequestHouseFile();
                return;
            }

            if (!TSingleton<House>.Instance().IsDirty())
            {   // 当前 子户型为空 或者 本地方案没有发生变化 （启动加载的或者是 历史记录 未进行操作）
                //继续进入方案
                m_funRequestHouseFile();
                return;
            }

            // Only dirty 2D or 3D work reaches this yes/no box, and OnConfirmHasDirty handles the
            // answer.
            TSingleton<UIHelper>.Instance().ShowMessageBox(
            "提示",
            "是否保存？",
            MessageBoxStyle.MB_YESNO, OnConfirmHasDirty, true
            );
        }

        /// <summary>
        /// 设置提示框的回调
        /// </summary>
        /// <param name="obj"></param>
        private void OnConfirmHasDirty(GameObject obj)
        {
            // The box is hidden first, then the clicked button's name picks the branch; any other
            // name runs nothing, so the pending open is dropped.
            TSingleton<UIHelper>.Instance().HideMessageBox();
            switch (obj.name)
            {
                case "YesBtn":
                    {
                        // The current state passed the check in ConfirmSaveHouseFile, so if it is
                        // not Draw2DState it is treated as the 3D type.
                        Draw2DState draw2dstate = TSingleton<StateManager>.Instance().GetCurState() as Draw2DState;

                        HouseType hType = HouseType.e_None;
                        if (draw2dstate != null)
                        {
                            hType = HouseType.e_2DType;
                        }
                        else
                        {
                            hType = HouseType.e_3DType;
                        }

                        // The continuation goes inside SavingOptions and is not called here, so
                        // the open waits for the save coroutine.
                        TSingletonComponent<SystemManager>.Instance().StartCoroutine(
                             SaveState.DoSaveOffState(new SavingOptions(TSingleton<StateManager>.Instance().GetCurState().GetType(),
                                                                        hType,
                                                                        "",
                                                                        false,
                                                                        m_funRequestHouseFile)));
                    }
                    break;
                case "NoBtn":
                    {
                        //不继续保存了，就要删除autosave的文件
                        TSingleton<AutoSaveManager>.Instance().DeleteAutoSaveFile(false);
                        m_funRequestHouseFile();
                    }
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// 关闭用户中心界面
        /// </summary>
        /// <param name="obj"></param>
        private void OnClickCloseUserCenterBtn(GameObject obj)
        {
            // Closing goes through UIHelper rather than hiding this view directly.
            TSingleton<UIHelper>.Instance().ShowUserCenterWebView(false);
        }
    }
}
