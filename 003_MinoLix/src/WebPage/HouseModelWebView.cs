/*
 * Lets the user replace the current house model from a web page of models. The page calls
 * ReplaceHouseModel with a guid. A coroutine then posts a details request, and
 * RequestHouseModelDetailsData either asks for a yes/no confirmation or logs the failure. On yes,
 * OnConfirmAction keeps a copy of the current house info and floor bound, detaches all furniture
 * and hides the current floor. It then loads the new model file straight from disk when the local
 * database record is current and the file exists. Otherwise the file is downloaded first, and the
 * result reaches GotoOpenHouseFile through the event dispatcher.
 */
using MinoLix;
using MinoLix.Core;
using MinoLix.Core.IO;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.DesignNav;
using MinoLix.Game;
using MinoLix.Game.Event;
using MinoLix.Game.HouseManager;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.HUD;
using MinoLix.Impl;
using MinoLix.Manager.ConfigMgr;
using MinoLix.MessageBox;
using MinoLix.Network;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.WebPage;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenFulcrum.EmbeddedBrowser;
namespace MinoLix.WebPage
{
    public class HouseModelWebView : WebView
    {
        [SerializeField]
        private GameObject m_closeBtn;
        /// <summary>
        /// Holds a request only while RequestHouseModelDetails waits for it and reports it.
        /// </summary>
        private HouseModelDetailsRequest m_reqHouseModelDetails;
        /// <summary>
        /// Handed to every details request, and later read by OnConfirmAction through
        /// GetHouseDetails, so a confirmed replacement uses whatever details it holds after the
        /// latest request.
        /// </summary>
        private DesignNavModel m_DesignNavModel = new DesignNavModel();
        public override string WebName
        {
            get { return "huxing_url"; }
        }

        protected override void OnBrowserLoad(JSONNode obj)
        {
            base.OnBrowserLoad(obj);
        }

        protected override void PostInit()
        {
            base.PostInit();
            UIEventListener.Get(m_closeBtn).onClick = OnClickCloseBtn;
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            return base.OnKeyUp(key, eKeyStat);
        }
        #region 按钮事件
        private void OnClickCloseBtn(GameObject go)
        {
            Close();
        }
        public void Close()
        {
            // Closing passes false and null to ShowReplaceHouseModelView; the close button ends
            // here too.
            TSingleton<UIHelper>.Instance().ShowReplaceHouseModelView(false,null);
        }

        /// <summary>
        /// 户型替换操作
        /// </summary>
        /// <param name="node"></param>
        public void ReplaceHouseModel(JSONNode node)
        {
            // The page passes the chosen model's guid as the first argument; the fetch runs in a
            // coroutine so the call returns at once.
            string guid = node[0].Value.ToString();
            StartCoroutine(RequestHouseModelDetails(guid));
        }

        #endregion

        #region 户型替换操作处理

        /// <summary>
        /// 请求户型替换配置
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        private IEnumerator RequestHouseModelDetails(string guid)
        {
            // The request parameters are positional: the details URL, the guid, and the model
            // object that GetHouseDetails is later read from.
            var param = new System.Object[] { TSingleton<URLconfig>.Instance().HouseModelDetailsUrl, guid, m_DesignNavModel };
            m_reqHouseModelDetails = HouseModelDetailsRequest.PostRequest(param);
            // Suspends the coroutine on an AsyncNetOp for this request; reporting runs only after
            // it resumes.
            yield return new AsyncNetOp(m_reqHouseModelDetails);
            RequestHouseModelDetailsData();
            // Cleared after reporting, so a later call of RequestHouseModelDetailsData returns at
            // once until a new request starts.
            m_reqHouseModelDetails = null;
        }
        #endregion
        public void RequestHouseModelDetailsData()
        {
            if (null == m_reqHouseModelDetails) return;
            UploadState state = m_reqHouseModelDetails.GetState();
            if (state == UploadState.Success)
            {
                // Success replaces nothing yet: the user must confirm in a yes/no box, and
                // OnConfirmAction does the work.
                TSingleton<UIHelper>.Instance().ShowMessageBox("提示", "此操作无法撤销，是否继续?",
                 MessageBoxStyle.MB_YESNO, this.OnConfirmAction, true);
            }
            else
            {
                // Error code 40001 gets its own "data does not exist" message; every other failure
                // logs the generic request-failed message.
                if (m_reqHouseModelDetails.GetErrorCode()== 40001)
                {
                    TSingleton<UIHelper>.Instance().LogMessage("数据不存在(~@~)", MessageColor.Black);
                    return;
                }
                TSingleton<UIHelper>.Instance().LogMessage("详细信息请求失败(~@~)", MessageColor.Black);
            }
        }
        
        /// <summary>
        /// 下载打开户型文件
        /// </summary>
        /// <param name="eBase"></param>
        private void GotoOpenHouseFile(EventBase eBase)
        {
            // The cast matches the registration in OnConfirmAction, which ties this handler to a
            // DownloadHouseFileEvent.
            DownloadHouseFileEvent eDownloadState = (DownloadHouseFileEvent)eBase;
            if (eDownloadState.ResponseMsg == ResMessages.Success)
            {
                TSingleton<House>.Instance().SetLoadingPath(eDownloadState.DataFilePath);
                // Same loading step as the cached-file branch in OnConfirmAction: set the path,
                // then switch asynchronously to LoadHpackState with HpackOperation.DeleteFile.
                // ResponseMsg values other than Success and Unsuccess do nothing.
                TSingleton<StateManager>.Instance().GotoStateAsync(typeof(LoadHpackState), HpackOperation.DeleteFile);
            }
            else if (eDownloadState.ResponseMsg == ResMessages.Unsuccess)
            {
                TSingleton<UIHelper>.Instance().LogMessage("文件下载失败(~@~)", MessageColor.Black);
            }
        }
        /// <summary>
        /// 户型文件打开完成执行
        /// </summary>
        public void OpenFinishOperation()
        {
            Debug.Log("OpenFinishOperation");
        }
        private void OnConfirmAction(GameObject go)
        {
            TSingleton<UIHelper>.Instance().HideMessageBox();
            // The clicked button's GameObject name picks the branch: "YesBtn" replaces the model,
            // while "NoBtn" and any other name do nothing beyond hiding the box.
            string strAction = go.name;
            switch (strAction)
            {
                case "YesBtn":
                    //  默认户型详细参数
                    HouseModelDetails WillReplaceDetails = m_DesignNavModel.GetHouseDetails();
                    // Without details nothing is replaced, so the check comes before anything is
                    // stored, detached or hidden.
                    if (null == WillReplaceDetails)
                    {
                        TSingleton<UIHelper>.Instance().LogMessage("详细信息请求失败(~@~)", MessageColor.Black);
                        return;
                    }
                    #region 当前户型信息
                    // Before the current model is torn down, the house is flagged as replacing and
                    // keeps a copy of its info and the current floor's bound; then furniture is
                    // detached and the floor hidden through UpdateOwner.
                    TSingleton<House>.Instance().IsReplaceHouseModel = true;
                    //  默认户型参数
                    TSingleton<House>.Instance().TempHouseInfo = TSingleton<House>.Instance().GetHouseInfoCopy();
                    //  当前户型边界
                    TSingleton<House>.Instance().TempRectBound = TSingleton<House>.Instance().GetCurrentFloor().GetBound();
                    #endregion
                    #region 拆离所有舞台家具
                    DeAttach();

                    #endregion
                    #region 隐藏当前户型
                    //  隐藏当前户型
                    TSingleton<House>.Instance().GetCurrentFloor().UpdateOwner(Vector3.zero, false, 0.1f);
                    #endregion
                    #region 替换户型

                    // A local database row with the same Guid decides whether the model file on
                    // disk can be reused.
                    Dictionary<string, object> searchCondition = new Dictionary<string, object>();
                    searchCondition.Add("Guid", WillReplaceDetails.Guid);
                    HouseModelDetails localDBHoueModelDetails = TSingleton<DatabaseHelper>.Instance().SelectDataOne<HouseModelDetails>(WillReplaceDetails.GetTableName(), searchCondition);
                    DownloadHouseFileEvent eDownloadHouseState = new DownloadHouseFileEvent(WillReplaceDetails.FilePath, null);
                    // The listener is registered before any download starts, so GotoOpenHouseFile
                    // hears the result; it is registered on the cached branch as well, where no
                    // download runs.
                    TSingleton<EventDispatcher>.Instance().RegistEventListener(eDownloadHouseState, GotoOpenHouseFile);
                    // Positional download parameters: file URL, local file path, 10000, the
                    // details, and the event to report through.
                    var strParam = new System.Object[] { WillReplaceDetails.FileUrl, WillReplaceDetails.FilePath, 10000, WillReplaceDetails, eDownloadHouseState };
                    if (null == localDBHoueModelDetails)      
                    {
                        HouseModelDataFileDownload.Download(strParam);
                    }
                    else
                    {
                        // Example: if the local UpdateTime differs from the fetched one, or the
                        // file at FilePath is gone, the file is downloaded again; equal times with
                        // the file present load it directly.
                        if (localDBHoueModelDetails.UpdateTime != WillReplaceDetails.UpdateTime || !System.IO.File.Exists(WillReplaceDetails.FilePath))   //户型文件更新或删除
                        {
                                // The old file is removed before the download writes to the same
                                // path.
                                FileHelper.DeleteFile(WillReplaceDetails.FilePath);
                                HouseModelDataFileDownload.Download(strParam);
                        }
                        else
                        {
                            // The cached branch gets no download event, so it hides the user
                            // center web view and starts loading itself.
                            TSingleton<UIHelper>.Instance().ShowUserCenterWebView(false); 
                            TSingleton<House>.Instance().SetLoadingPath(WillReplaceDetails.FilePath);
                            TSingleton<StateManager>.Instance().GotoStateAsync(typeof(LoadHpackState), HpackOperation.DeleteFile);
                        }
                    }

                    #endregion


                    break;
                case "NoBtn":
                    break;

            }
        }
        /// <summary>
        /// 拆离家具
        /// </summary>
        public void DeAttach()
        {
            // DetachAll is called on each furniture the House returns; OnConfirmAction runs this
            // before hiding the floor and loading the new model.
            foreach (Furniture furn in TSingleton<House>.Instance().GetAllFurnitures())
            {
                furn.DetachAll();
            }

        }
    }
}
