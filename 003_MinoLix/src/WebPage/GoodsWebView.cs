/*
 * Runs a catalogue panel inside an embedded browser. From that panel, the user downloads
 * furniture, material and grouped-furniture resources and drags them into the 3D scene. Public
 * methods take a JSONNode argument list and start coroutines. Each coroutine asks the server about
 * a resource, compares the answer with the local database row and asset file, then either
 * downloads the resource or starts a drag. Progress goes back to the page through CallFunction.
 * While m_IsDragMove is set, the input overrides swallow mouse events. A left release raycasts
 * into the scene and hands the resource to MainGameLoop.ProcessDrag, with OnDragResource as the
 * placement callback and ClearDragData as the cleanup callback.
 */
using System;
using UnityEngine;
using ZenFulcrum.EmbeddedBrowser;
using UnityEngine.UI;
using MinoLix.UIMgr;
using MinoLix.Game;
using MinoLix.Game.Main;
using MinoLix.DatabaseTableObj;
using LitJson;
using System.Collections;
using MinoLix.Core;
using MinoLix.ResManager;
using MinoLix.Impl;
using System.Collections.Generic;
using System.IO;
using MinoLix.HSAction;
using MinoLix.Tool;
using MinoLix.DownloadMgr;
using MinoLix.DatabaseOption;
using MinoLix.Game.State;
using MinoLix.Edit3D;
using MinoLix.MainBar;
using MinoLix.HUD;
using MinoLix.Game.selroRex;
using MinoLix.Game.WinDoor;
using MinoLix.CameraMgr;
using MinoLix.Network;
using MinoLix.Game.States;
using MouseKeyState = MinoLix.PressedKey;

namespace MinoLix.WebPage
{
    /// <summary>
    /// Several pieces of state are shared across this class. BeginDragGoodsItem sets m_IsDragMove
    /// and m_DragResId, and ClearDragData clears them. m_lstDownResIDCatch keeps a second click on
    /// the same item from starting a parallel download. The panel's own geometry drives Retract and
    /// Unfold.
    /// </summary>
    public class GoodsWebView : WebView
    {
        #region ui widget

        [SerializeField]
        private GameObject         m_dragImgObj;
        [SerializeField]
        private GameObject         m_goodsDetailImgPanel;
        [SerializeField]
        private GameObject         m_goodsDetailImgObj;
        [SerializeField]
        private GameObject         m_closeGoodsDetailBtn;
        [SerializeField]
        private GameObject         m_PackUpBtn;
        [SerializeField]
        private GameObject         m_UnfoldBtn;
        [SerializeField]
        private GameObject         m_resourceInfoPanel;
        #endregion

        /// <summary>
        /// Layout values in pixels, passed to m_bigImgWebPanel.SetData in OnShow. OnShow overwrites
        /// m_fPanelToScreenTop with the panel's anchored y, so an anchoredPosition.y of -40 gives
        /// 40.
        /// </summary>
        private float m_fHeightOfOneCell = 140f;
        private float m_fFirstCellToPanelTop = 108f;
        private float m_fPanelToScreenTop = 40f;//panel到屏幕顶端距离

        private Browser            				 m_goodsDetailBrowser;
        private Browser            				 m_dragImgBrowser;
        private bool               				 m_IsDragMove;
        private string             				 m_DragResId;
        /// <summary>
        /// Panel position captured once in PostInit, before any tween moves the panel. Retract and
        /// Unfold compute their targets from its x, so the targets stay fixed however often the
        /// panel is moved.
        /// </summary>
        private Vector2            				 m_BrowserPanelPos = Vector2.zero;
        private JSONNode           				 m_JsonNode;
        private ResourceInfoWebView              m_subViewOfResourceInfoPanle;

        [SerializeField]
        private BigImageWebPanel m_bigImgWebPanel;

        /// <summary>
        /// Ids whose DownloadResource coroutine is still running. The click handlers add an id
        /// right after starting the coroutine. Each path of DownloadResource that reaches its end
        /// or a yield break removes it, and the first removal can only come after a network yield.
        /// </summary>
        private List<string>       m_lstDownResIDCatch = new List<string>();

        public override string                   WebName
        {
            get
            {
                return "resource_url";
            }
        }

        /// <summary>
        /// Caches the browser components and the panel's starting position. It relies on the base
        /// having set up m_BrowserImgPanel first. The drag image browser has its error page turned
        /// off, so a failed image load shows nothing instead of an error page.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();

            m_goodsDetailBrowser = m_goodsDetailImgObj.GetComponent<Browser>();
            m_dragImgBrowser = m_dragImgObj.GetComponent<Browser>();
            m_dragImgBrowser.IsShowErrorPage = false;
            m_BrowserPanelPos = m_BrowserImgPanel.GetComponent<RectTransform>().position;
            m_subViewOfResourceInfoPanle = m_resourceInfoPanel.GetComponent<ResourceInfoWebView>();

            UIEventListener.Get(m_PackUpBtn).onClick       = OnClickRetract;
            UIEventListener.Get(m_UnfoldBtn).onClick        = OnClickUnfold;

        }

        protected override void OnShow()
        {
            base.OnShow();
            // Plain assignment rather than +=, so showing the view again replaces the handler
            // instead of stacking another one.
            UIEventListener.Get(m_closeGoodsDetailBtn).onClick = OnClickCloseGoodsDetailBtn;

            RectTransform rt = m_BrowserImgPanel.GetComponent<RectTransform>();
            // The anchored y is normally negative for a top-anchored panel, so Abs turns it into a
            // distance from the top.
            m_fPanelToScreenTop = Mathf.Abs(rt.anchoredPosition.y);

            m_bigImgWebPanel.SetData(m_fPanelToScreenTop, m_fFirstCellToPanelTop, m_fHeightOfOneCell);
            m_bigImgWebPanel.SetDetectedTrans(rt);
        }

        /// <summary>
        /// Hides every overlay the view can open. HideDragImg also re-enables capture on the main
        /// bar and the 3D view.
        /// </summary>
        protected override void OnHide()
        {
            base.OnHide();
            HideGoodsDetail();
            HideDragImg();
            HideResourceInfoPanel();
            m_bigImgWebPanel.HideBigImg();
        }

        //备用 start
        protected override void OnBrowserLoad(JSONNode obj)
        {
            base.OnBrowserLoad(obj);
            m_JsonNode = obj;
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            return base.OnKeyUp(key, eKeyStat);
        }

        /// <summary>
        /// args[0] is the group id and args[1] is a JSON string with an "img" field. The drag
        /// starts at once, with no download step.
        /// </summary>
        public void PlaceObjGroupItem(JSONNode args)
        {
            string id      = args[0].Value.ToString();
            string imgUrl  = LitJson.JsonMapper.ToObject(args[1].Value.ToString())["img"].ToString();

            BeginDragGoodsItem(id, imgUrl);
        }

        /// <summary>
        /// args[1] is a JSON string carrying "ext", "mdy_time" and "add_time". If "ext" cannot be
        /// parsed, GetObjGroupInfo logs the error and returns null, and nothing else happens. The
        /// database row is written before the member downloads start.
        /// </summary>
        public void DownloadObjGroupItem(JSONNode args)
        {
            string guid = args[0].Value.ToString();
            LitJson.JsonData data = LitJson.JsonMapper.ToObject(args[1].Value.ToString());
            ObjGroupDataInfo info = GetObjGroupInfo(data["ext"].ToString(), guid);
            if (info != null)
            {
                RefreshObjGroupDb(guid, data, info);
                BeginMultiDownload(info);
            }
        }

        private void RefreshObjGroupDb(string guid, LitJson.JsonData Data, ObjGroupDataInfo info)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("Guid", guid);
            // The group row is inserted when no row has this guid, and rewritten when the server's
            // mdy_time differs from the stored one, so the row follows the server's group.
            ObjGroupResource res = TSingleton<DatabaseHelper>.Instance().SelectDataOne<ObjGroupResource>("ObjGroupResource", dic);
            // The candidate row is built from server data every time, even when only its
            // UpdateTime is needed for the comparison.
            ObjGroupResource groupRes = GetObjGroupRes(Data, info);
            if (res == null || res.UpdateTime != groupRes.UpdateTime)
            {
                TSingleton<DatabaseHelper>.Instance().ObjGroupResourceDataOne(groupRes);
            }
        }

        /// <summary>
        /// When every member resource is already on disk, the page is told 100 straight away.
        /// Otherwise MultiDownloads fetches the missing GUIDs and reports once, through
        /// OnEndDownload, under the group guid.
        /// </summary>
        private void BeginMultiDownload(ObjGroupDataInfo info)
        {
            List<string> lstGuid = GetEmptyResGuid(info);
            if (lstGuid.Count > 0)
            {
                MultiDownloads downloads = new MultiDownloads(info.Guid, lstGuid, OnEndDownload);
                StartCoroutine(downloads.BeginMultiDownloads());
            }
            else
            {
                CallDownloadSchedule(info.Guid, 100);
            }
        }

        /// <summary>
        /// Turns a download result into the page's progress scale: success becomes 100, failure
        /// becomes 0.
        /// </summary>
        private void OnEndDownload(string guid, bool bDownloadSuccess)
        {
            int progress = bDownloadSuccess ? 100 : 0;
            CallDownloadSchedule(guid, progress);
        }

        /// <summary>
        /// Builds an ObjGroupResource row from the server JSON. int.TryParse leaves its out value
        /// at 0 on failure, so an unparsable "mdy_time" such as "abc" stores UpdateTime 0. The raw
        /// "ext" string is kept as the description, and its "position" field becomes Position.
        /// </summary>
        private ObjGroupResource GetObjGroupRes(LitJson.JsonData Data, ObjGroupDataInfo info)
        {
            ObjGroupResource res = new ObjGroupResource()
            {
                Guid = info.Guid,
                Name = info.Name
            };

            int nT;
            int.TryParse(Data["mdy_time"].ToString(), out nT);
            res.UpdateTime = nT;

            int cT;
            int.TryParse(Data["add_time"].ToString(), out cT);
            res.CreateTime = cT;

            res.ObjGroupDescription = Data["ext"].ToString();
            JsonData extData = LitJson.JsonMapper.ToObject(res.ObjGroupDescription);
            res.Position = (int)extData["position"];
            return res;
        }

        /// <summary>
        /// Parses the input the same way as DownloadObjGroupItem and refreshes the database row.
        /// Instead of downloading, it reports through editorClient_initSchedule whether the group
        /// is ready.
        /// </summary>
        public void UpdateObjGroupInfo(JSONNode args)
        {
            string guid = args[0].Value.ToString();
            LitJson.JsonData data = LitJson.JsonMapper.ToObject(args[1].Value.ToString());
            ObjGroupDataInfo info = GetObjGroupInfo(data["ext"].ToString(), guid);
            if (info != null)
            {
                RefreshObjGroupDb(guid, data, info);
                CheckResAvaliable(guid, info);
            }
        }

        /// <summary>
        /// Reports the stored UpdateTime only when the row exists and every member file is present.
        /// In every other case it reports 0, so the page can tell a usable group (non-zero
        /// timestamp) from one that still needs downloading.
        /// </summary>
        private void CheckResAvaliable(string guid, ObjGroupDataInfo info)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("Guid", guid);

            ObjGroupResource res = TSingleton<DatabaseHelper>.Instance().SelectDataOne<ObjGroupResource>("ObjGroupResource", dic);
            if (res != null)
            {
                List<string> lstEmptyID = GetEmptyResGuid(info);
                if (lstEmptyID.Count == 0)
                {
                    CallInitSchedule(guid, res.UpdateTime);
                }
                else
                {
                    CallInitSchedule(guid, 0);
                }
            }
            else
            {
                CallInitSchedule(guid, 0);
            }
        }

        /// <summary>
        /// Collects the member GUIDs that have no Resource record or whose asset file at the
        /// current level path is missing. The Contains check keeps each GUID once: members [A, A,
        /// B] with A missing and B present give [A].
        /// </summary>
        private List<string> GetEmptyResGuid(ObjGroupDataInfo info)
        {
            List<string> needdownLoadRes = new List<string>();
            List<SingleDetailInfo> singleDetailInfos = info.SingleInfos;
            for (int i = 0; i < singleDetailInfos.Count; i++)
            {
                SingleDetailInfo resInfo = singleDetailInfos[i];
                Resource resourceFromDb = TSingleton<ResourceManager>.Instance().GetResourcesByGuid(resInfo.m_GUID);

                if (!needdownLoadRes.Contains(resInfo.m_GUID))
                {
                    if (resourceFromDb == null || !File.Exists(resourceFromDb.GetAssetPathByLevel()))
                    {
                        needdownLoadRes.Add(resInfo.m_GUID);
                    }
                }
            }

            return needdownLoadRes;
        }

        /// <summary>
        /// Any exception from parsing is caught. The error is logged to the user and to the
        /// console, and callers get null, which they test before going on.
        /// </summary>
        private ObjGroupDataInfo GetObjGroupInfo(string ext, string guid)
        {
            try
            {
                return ObjGroupDataInfo.FromJsonString(ext, guid);
            }
            catch
            {
                TSingleton<UIHelper>.Instance().LogMessage("无法获取打组信息，服务器数据出错", MessageColor.Black);
                Debug.LogError("[GoodsWebView.GetObjGroupInfo]无法获取打组信息，服务器数据出错: " + guid);
                return null;
            }
        }
        //备用 end

        public void ClickResItem(JSONNode node)
        {
            // Needs at least two arguments: the resource id and the image URL. A click on an id
            // that is already downloading is ignored. BeginDragGoodsItem runs only when the local
            // copy is current. After a fresh download, only progress is reported and the user has
            // to click again to drag.
            if(node.Count >= 2)
            {
                string id     = node[0].Value.ToString();
                string imgUrl = node[1].Value.ToString();

                //【问题】家具database table id有可能相同（DownloadGoods二次确认时防止重复下载）
                if(m_lstDownResIDCatch.Contains(id))
                {
                    return;
                }

                StartCoroutine(DownloadResource(id, imgUrl, OnEndDownload, BeginDragGoodsItem));
                m_lstDownResIDCatch.Add(id);
            }
            else
            {
                TSingleton<UIHelper>.Instance().LogMessage("数据解析出错！", MessageColor.Black);
            }
        }

        /// <summary>
        /// Unlike ClickResItem, this path has no in-flight check, so repeated clicks start repeated
        /// coroutines.
        /// </summary>
        public void ClickGoodsItem(JSONNode node)
        {
            if (node.Count >= 2)
            {
                string goodsId = node[0].Value.ToString();
                string imgUrl = node[1].Value.ToString();

                StartCoroutine(DownloadResByGoodsId(goodsId, imgUrl));
            }
            else
            {
                TSingleton<UIHelper>.Instance().LogMessage("数据解析出错！", MessageColor.Black);
            }
        }

        /// <summary>
        /// Reports to the main page. UpdateSubViewResInfo runs the same coroutine but reports to
        /// the sub view.
        /// </summary>
        public void UpdateResInfo(JSONNode node)
        {
            string id = node[0].Value.ToString();
            StartCoroutine(UpdateResInfo(id, CallDownloadSchedule));
        }

        public void UpdateGoodsInfo(JSONNode node)
        {
            string goodsId = node[0].Value.ToString();
            StartCoroutine(UpdateGoodsInfo(goodsId));
        }

        public void ShowGoodsDetail(JSONNode node)
        {
            string url = node[0].Value.ToString();
            ShowGoodsDetail(url);
        }

        public void ShowBigImg(JSONNode node)
        {
            m_bigImgWebPanel.ShowBigImg(node);
        }

        public void HideBigImg(JSONNode node)
        {
            m_bigImgWebPanel.HideBigImg(node);
        }

        /// <summary>
        /// Progress values sent to the page: -1 means the info request failed, 0 means a download
        /// is needed or failed, and 100 means the resource is present and current.
        /// </summary>
        private void CallDownloadSchedule(string guid, int progress)
        {
            CallFunction("editorClient_downloadSchedule", guid, progress);
        }

        private void CallInitSchedule(string guid, int timestamp)
        {
            CallFunction("editorClient_initSchedule", guid, timestamp);
        }

        /// <summary>
        /// First requests the resource info. If the local record exists, its file exists and
        /// TrySetUpdate returns false, the local copy is used and onDownloadedCallback starts the
        /// drag. Otherwise the resource is downloaded and onEndDownCallback gets the result. The id
        /// is removed from m_lstDownResIDCatch on every exit of this coroutine.
        /// </summary>
        private IEnumerator DownloadResource(string resId,string imgUrl, Action<string, bool> onEndDownCallback, Action<string, string> onDownloadedCallback)
        {
            DownloadResInfo downloaderResInfo = DownloadResInfo.PostRequestDownloadResInfo(resId);

            yield return new AsyncNetOp(downloaderResInfo);

            if (!downloaderResInfo.IsUploadSuccess())
            {
                TSingleton<UIHelper>.Instance().LogMessage("资源信息请求失败 +1：" + downloaderResInfo.GetErrorMsg(), MessageColor.Black);

                m_lstDownResIDCatch.Remove(resId);
                yield break;
            }
            else
            {
                Resource localResourceInfo = TSingleton<ResourceManager>.Instance().GetResourcesByGuid(resId);

                if(localResourceInfo != null && File.Exists(localResourceInfo.GetAssetPathByLevel()) && !downloaderResInfo.TrySetUpdate(localResourceInfo))
                {
                    if (onDownloadedCallback != null)
                    {
                        onDownloadedCallback(resId, imgUrl);
                    }
                }
                else
                {
                    Resource resInfo = downloaderResInfo.GetResource();

                    // An empty goods id is passed here. DownloadResByGoodsId passes the real goods
                    // id on the same call.
                    DownloadRes d_resource = DownloadRes.PostDowloadRes(resInfo, string.Empty);
                    yield return new AsyncNetOp(d_resource);

                    // If the page was unloaded during the download, the coroutine exits without
                    // calling back into it. The id is still released so a later click can retry.
                    if (!this.m_Browser.IsLoaded)
                    {
                        m_lstDownResIDCatch.Remove(resId);
                        yield break;
                    }

                    bool bIsDownloadSuccess = d_resource.IsDownloadSuccess();
                    if (!bIsDownloadSuccess)
                    {
                        TSingleton<UIHelper>.Instance().LogMessage("下载资源失败 +1：" + d_resource.GetErrorMsg(), MessageColor.Black);
                    }

                    if (onEndDownCallback != null)
                    {
                        onEndDownCallback(resId, bIsDownloadSuccess);
                    }
                }

                m_lstDownResIDCatch.Remove(resId);
            }
        }

        /// <summary>
        /// The callback decides where results go, so the main page and the resource-info sub view
        /// share this routine. GetResDowloadProgress above -0.001 is taken to mean a download is
        /// already running: 0 and above return early, while -1 goes on to query the server.
        /// </summary>
        private IEnumerator UpdateResInfo(string resGuid, Action<string, int> callDownShedule)
        {
            //是否正在下载中
            if (TSingleton<DownloadProgressManager>.Instance().GetResDowloadProgress(resGuid) > -0.001f)
            {
                yield break;
            }

            DownloadResInfo downloader = DownloadResInfo.PostRequestDownloadResInfo(resGuid);
            yield return new AsyncNetOp(downloader);

            // Checked after the network wait so that no result is pushed into a page that has
            // since been unloaded.
            if (!this.m_Browser.IsLoaded)
            {
                yield break;//浏览器已经卸载则退出
            }

            if (!downloader.IsUploadSuccess())
            {
                callDownShedule(resGuid, -1);
                yield break;
            }

            Resource resourceFromDb = TSingleton<ResourceManager>.Instance().GetResourcesByGuid(resGuid);//与Database相同资源比对是否需要更新

            // Three outcomes. No local record or no file reports 0. A local copy that TrySetUpdate
            // does not flag reports 100. A flagged copy reports 0, so the page offers a download.
            if (resourceFromDb == null || !File.Exists(resourceFromDb.GetAssetPathByLevel()))
            {
                callDownShedule(resGuid, 0);
            }
            else if (!downloader.TrySetUpdate(resourceFromDb))
            {
                callDownShedule(resGuid, 100);
            }
            else
            {
                callDownShedule(resGuid, 0);
            }
        }

        /// <summary>
        /// Looks the resource up by goods id. The local check uses the returned resource's own
        /// Guid, and the drag starts with that Guid. The download result, however, is reported to
        /// the page under goodsId.
        /// </summary>
        private IEnumerator DownloadResByGoodsId(string goodsId, string imgUrl)
        {
            DownloadGoodsInfo downloaderGoodsInfo = DownloadGoodsInfo.PostRequestDownloadResInfoByGoodsId(goodsId);

            yield return new AsyncNetOp(downloaderGoodsInfo);

            if (downloaderGoodsInfo.IsUploadSuccess())
            {
                Resource resInfo = downloaderGoodsInfo.GetResource();

                Resource localResourceInfo = TSingleton<ResourceManager>.Instance().GetResourcesByGuid(resInfo.Guid);

                if(localResourceInfo != null && File.Exists(localResourceInfo.GetAssetPathByLevel()) && !downloaderGoodsInfo.TrySetUpdate(localResourceInfo))
                {
                    BeginDragGoodsItem(localResourceInfo.Guid, imgUrl);
                }
                else
                {
                    DownloadRes downloader = DownloadRes.PostDowloadRes(resInfo, goodsId);
                    yield return new AsyncNetOp(downloader);

                    bool bIsDownloadSuccess = downloader.IsDownloadSuccess();

                    if (!bIsDownloadSuccess)
                    {
                        TSingleton<UIHelper>.Instance().LogMessage("下载资源失败 +1：" + downloader.GetErrorMsg(), MessageColor.Black);
                    }
                    OnEndDownload(goodsId, bIsDownloadSuccess);
                }
            }
            else
            {
                TSingleton<UIHelper>.Instance().LogMessage("资源信息请求失败 +1：" + downloaderGoodsInfo.GetErrorMsg(), MessageColor.Black);
            }
        }

        /// <summary>
        /// Same three-way check as UpdateResInfo, but keyed by goods id for both the progress
        /// lookup and the database lookup. This path has no browser-loaded check.
        /// </summary>
        private IEnumerator UpdateGoodsInfo(string goodsId)
        {
            //是否正在下载中
            if (TSingleton<DownloadProgressManager>.Instance().GetResDowloadProgress(goodsId) > -0.001f)
            {
                yield break;
            }

            DownloadGoodsInfo downloader = DownloadGoodsInfo.PostRequestDownloadResInfoByGoodsId(goodsId);
            yield return new AsyncNetOp(downloader);

            if (!downloader.IsUploadSuccess())
            {
                CallDownloadSchedule(goodsId, -1);
                yield break;
            }

            Resource resourceFromDb = TSingleton<ResourceManager>.Instance().GetResourcesByGuid(goodsId);//与Database相同资源比对是否需要更新

            if (resourceFromDb == null || !File.Exists(resourceFromDb.GetAssetPathByLevel()))
            {
                CallDownloadSchedule(goodsId, 0);
            }
            else if (!downloader.TrySetUpdate(resourceFromDb))
            {
                CallDownloadSchedule(goodsId, 100);
            }
            else
            {
                CallDownloadSchedule(goodsId, 0);
            }
        }

        /// <summary>
        /// Placement callback given to ProcessDrag. An ObjGroupResource creates a whole group.
        /// Other resources branch on bIsMaterial: furniture is spawned or replaced according to
        /// PlaceType, and materials are applied to a wall polygon or to a material slot. Each
        /// change is wrapped in ActionManager Begin/End so it is recorded for undo and redo.
        /// </summary>
        private void OnDragResource(Resource dragRes, bool bIsMaterial, object objOwner, Vector3 vPos = new Vector3(), Quaternion qRot = new Quaternion(), Spawn3D obj = null)
        {
            //处理打组家具
            ObjGroupResource mergeRes = dragRes as ObjGroupResource;
            if (mergeRes != null)
            {
                try
                {
                    ActionManager actionmanager = ActionManager.Get(ActionType.AMT_3D);
                    ObjGroupCreateAction resAct = actionmanager.Begin<ObjGroupCreateAction>(objOwner, mergeRes, vPos, qRot);

                    actionmanager.End(resAct, (TSingleton<UIController>.Instance().StateMainView as Edit3DView).UpdateUndoRedo);

                    // A null instance is turned into an exception so that it takes the same catch
                    // path as a failure inside the action. The user gets a message that the group
                    // data is too old, and the exception is rethrown to the caller.
                    if (resAct.Inst == null)
                    {
                        throw new Exception();
                    }
                }
                catch (Exception)
                {
                    TSingleton<UIHelper>.Instance().LogMessage("家具打组数据结构太陈旧，请重新制作", MessageColor.Black);
                    throw;
                }
            }

            // Execution continues here after the group branch. Without an asset file at the
            // current level path, nothing more is placed.
            if (!File.Exists(dragRes.GetAssetPathByLevel()))
            {
                return;
            }

            if (bIsMaterial == false)
            {
                Spawn3D resultGO = null;
                // Position is read as a PlaceType. Values below DropCeiling spawn Furniture, which
                // may attach to the hit object. DropCeiling spawns DropCeilingFurniture. Pillar
                // replaces the pillar. DoorAndWindow replaces a door or window only when the hit
                // object is a WinDoorBase.
                PlaceType placeType = (PlaceType)dragRes.Position;

                Spawn3DCreateAction resAct = null;
                if (placeType < PlaceType.DropCeiling)
                {
                    resAct = ActionManager.Get(ActionType.AMT_3D).Begin<Spawn3DCreateAction>(objOwner);
                    // DeepCopy gives the spawned object its own Resource instance rather than the
                    // one held by the database record.
                    resultGO = resAct.Spawn<Furniture>(dragRes.GetAssetPathByLevel(), dragRes.GetSize(), vPos, qRot, Vector3.one, dragRes.DeepCopy(), (PlaceType)dragRes.Position);

                    if (obj != null)
                    {
                        resultGO.TryAttach(obj);
                    }
                }
                else if (PlaceType.DropCeiling == placeType)
                {
                    resAct = ActionManager.Get(ActionType.AMT_3D).Begin<Spawn3DCreateAction>(objOwner);
                    resultGO = resAct.Spawn<DropCeilingFurniture>(dragRes.GetAssetPathByLevel(), dragRes.GetSize(), vPos, qRot, Vector3.one, dragRes.DeepCopy(), PlaceType.DropCeiling);
                }
                else if (PlaceType.Pillar == placeType)
                {
                    //对墙饰柱子
                    ActionManager.Get(ActionType.AMT_3D).Begin<Spawn3DReplacePillarAction>(obj, dragRes);
                    // The pillar and door/window branches end their own actions here and leave
                    // resAct null, so the End below runs only for the two spawn branches.
                    ActionManager.Get(ActionType.AMT_3D).End(TSingleton<UIController>.Instance().GetView<Edit3DView>().UpdateUndoRedo);
                }
                else if (PlaceType.DoorAndWindow == placeType && obj is WinDoorBase)
                {
                    //对门窗进行替换
                    OnReplaceBeginAction(obj as WinDoorBase, dragRes);
                    OnReplaceEndAction(obj as WinDoorBase);
                }

                if (resultGO != null && resAct != null)
                {
                    ActionManager.Get(ActionType.AMT_3D).End(resAct, (TSingleton<UIController>.Instance().StateMainView as Edit3DView).UpdateUndoRedo);
                }
            }
            else
            {
                //如果是贴图
                if (objOwner is HitPolygonInfo)
                {
                    HitPolygonInfo resPoly = objOwner as HitPolygonInfo;

                    //不能拖动到地板和天花板上,踢脚线
                    if (resPoly.PolyFlag != PolygonFlags.Area_Top
                        && resPoly.PolyFlag != PolygonFlags.Area_Side
                        && resPoly.PolyFlag != PolygonFlags.WallCover
                        )
                    {
                        ActionManager actmgr = ActionManager.Get(ActionType.AMT_3D);
                        actmgr.Begin<BspMatChangeAction>(resPoly, dragRes);
                        actmgr.End((TSingleton<UIController>.Instance().StateMainView as Edit3DView).UpdateUndoRedo);
                    }
                }
                else if (objOwner is Spawn3DMaterialChange)
                {
                    ActionManager actionMgr = ActionManager.Get(ActionType.AMT_3D);
                    Spawn3DMaterialChange changeMat = objOwner as Spawn3DMaterialChange;

                    if (changeMat.Owner is SkirtingLine)
                    {
                        //如果是踢脚线改变
                        List<SkirtingLine> skirtingList = ((changeMat.Owner as SkirtingLine).GetTopOwner() as MinoLix.Game.HouseManager.Floor).GetAllSkirtingLine();

                        List<Spawn3DMaterialChange> changeList = new List<Spawn3DMaterialChange>();
                        for (int i = 0; i < skirtingList.Count; i++)
                        {
                            changeList.AddRange(skirtingList[i].GetDefaultMaterial());
                        }

                        List<Resource> resList = new List<Resource>();
                        for (int i = 0; i < changeList.Count; i++)
                        {
                            resList.Add(dragRes);
                        }

                        actionMgr.Begin<Spawn3DMatChangeAction>(changeList, resList);
                        actionMgr.End((TSingleton<UIController>.Instance().StateMainView as Edit3DView).UpdateUndoRedo);
                    }
                    else
                    {
                        actionMgr.Begin<Spawn3DMatChangeAction>(new List<Spawn3DMaterialChange>() { changeMat }, new List<Resource>() { dragRes });

                        actionMgr.End((TSingleton<UIController>.Instance().StateMainView as Edit3DView).UpdateUndoRedo);
                    }
                }
            }
        }

        /// <summary>
        /// Begin and End both run only in ThreeDState. Since they check the same condition, they
        /// stay paired as long as the state does not change between the two calls.
        /// </summary>
        private void OnReplaceBeginAction(WinDoorBase windoor, Resource res)
        {
            if (TSingleton<StateManager>.Instance().GetCurState() is ThreeDState)
            {
                ActionManager.Get(ActionType.AMT_3D).Begin<Obj3DWinDoorReplaceAction>(windoor, res);
            }
        }

        private void OnReplaceEndAction(WinDoorBase windoor)
        {
            if (TSingleton<StateManager>.Instance().GetCurState() is ThreeDState)
            {
                ActionManager.Get(ActionType.AMT_3D).End(TSingleton<UIController>.Instance().GetView<Edit3DView>().UpdateUndoRedo);
            }
        }

        /// <summary>
        /// Called every UI frame from OnRenderUI, so the drag image follows the mouse.
        /// </summary>
        private void UpdateDragObjPos()
        {
            if (m_IsDragMove && m_dragImgObj != null)
            {
                m_dragImgObj.transform.position = Input.mousePosition;
            }
        }

        /// <summary>
        /// Undoes BeginDragGoodsItem step by step: the big-image hover comes back, the drag state
        /// is cleared, the drag image is hidden and capture is restored, and UI raycasting is
        /// re-enabled. ProcessDrag receives this method as its cleanup callback, and right-click or
        /// Escape call it to cancel a drag.
        /// </summary>
        private void ClearDragData()
        {
            m_bigImgWebPanel.SetIsShowBigImg(true);

            m_IsDragMove               = false;
            m_DragResId                = null;
            HideDragImg();

            TSingleton<UIController>.Instance().EnableUIRaycast();
        }

        /// <summary>
        /// Turns off UI raycasting and the big-image hover, so UI elements do not react while a
        /// drag is under way. The drag image object is placed at the mouse and activated. The
        /// RawImage is switched on only once the URL has loaded, in ShowDragImg.
        /// </summary>
        private void BeginDragGoodsItem(string guid, string imgUrl)
        {
            TSingleton<UIController>.Instance().DisableUIRaycast();
            HideGoodsDetail();
            m_bigImgWebPanel.HideBigImg();
            m_bigImgWebPanel.SetIsShowBigImg(false);
            m_IsDragMove            = true;

            m_DragResId             = guid;

            m_dragImgObj.transform.position = Input.mousePosition;
            
            m_dragImgObj.SetActive(true);
            m_dragImgBrowser.Url        = imgUrl;
            m_dragImgBrowser.WhenLoaded(ShowDragImg);
        }

        /// <summary>
        /// Capture on the main bar and the 3D view stays disabled from the moment the image appears
        /// until HideDragImg.
        /// </summary>
        private void ShowDragImg()
        {
            m_dragImgObj.GetComponent<RawImage>().enabled = true;
            TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(false);
            TSingleton<UIController>.Instance().GetView<Edit3DView>().EnableCapture(false);
        }

        private void HideDragImg()
        {
            m_dragImgObj.GetComponent<RawImage>().enabled = false;
            m_dragImgObj.SetActive(false);
            TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(true);
            TSingleton<UIController>.Instance().GetView<Edit3DView>().EnableCapture(true);
        }

        /// <summary>
        /// Casts a ray from the camera through the mouse position. Only hits on a polygon, a 3D
        /// object or a custom mesh go on. A Resource row with an existing asset file takes priority
        /// over an ObjGroupResource row with the same guid. If the ray misses, the drag state is
        /// left as it is, so the drag goes on until another left release, a right release or
        /// Escape.
        /// </summary>
        private void EndDragGoodItem(string guid)
        {
            if (string.IsNullOrEmpty(guid))
            {
                Debug.LogWarning("Guid is empty!");
                return;
            }

            Debug.Log("[EndDragGoodItem] " + guid);
            Ray ray = TSingleton<CameraManager>.Instance().GetCamera().ScreenPointToRay(Input.mousePosition);
            HitResult result;
            if (HitCheck.HSRaycast(ray, out result, HitCheck.DefaultCheckedLayers))
            {
                if (result.HitPolygon != null || result.HitObject3D != null || result.HitCustomMesh != null)
                {
                    //step1 进行格式转化并检查数据合法性
                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    dic.Add("Guid", guid);
                    //检测resource便格
                    Resource resourceFromDb = TSingleton<DatabaseHelper>.Instance().SelectDataOne<Resource>("Resource", dic);
                    //检测objgroupresource便格
                    ObjGroupResource mergeRes = TSingleton<DatabaseHelper>.Instance().SelectDataOne<ObjGroupResource>("ObjGroupResource", dic);
                    if (resourceFromDb != null && !string.IsNullOrEmpty(resourceFromDb.GetAssetPathByLevel()) && File.Exists(resourceFromDb.GetAssetPathByLevel()))
                    {
                        MainGameLoop.Get().ProcessDrag(result, resourceFromDb, OnDragResource, ClearDragData);
                    }
                    else if (mergeRes != null)
                    {
                        MainGameLoop.Get().ProcessDrag(result, mergeRes, OnDragResource, ClearDragData);
                    }
                    else
                    {
                        // Neither table has a usable row, so the user is asked to click the image
                        // first to download the resource.
                        TSingleton<UIHelper>.Instance().LogMessage("请先点击图片下载资源。", MessageColor.Black);
                    }
                }
            }
        }

        /// <summary>
        /// The load callback is registered before the URL is set, so a fast load still clears the
        /// wait panel that is shown straight after.
        /// </summary>
        private void ShowGoodsDetail(string url)
        {
            m_goodsDetailImgPanel.SetActive(true);
            m_goodsDetailBrowser.WhenLoaded(OnGoodsDetailBrowserLoad);
            m_goodsDetailBrowser.Url = url;
            ShowGoodsDetailWaitPanel();
        }

        private void OnGoodsDetailBrowserLoad()
        {
            HideGoodsDetailWaitPanel();
        }

        private void OnClickCloseGoodsDetailBtn(GameObject obj)
        {
            HideGoodsDetail();
        }

        private void HideGoodsDetail()
        {
            m_goodsDetailImgPanel.SetActive(false);
        }

        private void ShowGoodsDetailWaitPanel()
        {
            m_goodsDetailBrowser.ShowWaitPanel();
        }

        private void HideGoodsDetailWaitPanel()
        {
            m_goodsDetailBrowser.HideWaitPanel();
        }

        #region Input Event

        /// <summary>
        /// Escape is always reported as handled. It cancels a drag only when no mouse button is
        /// held. Every other key is passed on by returning false.
        /// </summary>
        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            if (key == KeyCode.Escape)
            {
                if (eKeyStat == PressedKey.NoPress)
                {
                    ClearDragData();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// While dragging, button-down and move events are swallowed so the scene does not react to
        /// the gestures that belong to the drag.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            if (m_IsDragMove)
            {
                return true;
            }

            return false;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            // The base view gets the release first. Only a release it does not handle can end the
            // drag.
            if (base.OnLButtonUp(pos))
            {
                return true;
            }

            if (m_IsDragMove)
            {
                EndDragGoodItem(m_DragResId);

                return true;
            }

            return false;
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            if (m_IsDragMove)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A right-button release cancels the drag without placing anything.
        /// </summary>
        public override bool OnRButtonUp(Vector3 pos)
        {
            if (m_IsDragMove)
            {
                ClearDragData();

                return true;
            }

            return false;
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if (m_IsDragMove)
            {
                return true;
            }

            return false;
        }

        public override void OnRenderUI()
        {
            UpdateDragObjPos();
        }

        #endregion

        //画布切换操作
        public void SetMapId(string mapId)
        {
            HideResourceInfoPanel();
            StartCoroutine(MapIdUrlRequest(mapId));
        }

        private IEnumerator MapIdUrlRequest(string mapId)
        {
            MinoLix.Impl.MapIdUrlRequest req = MinoLix.Impl.MapIdUrlRequest.PostRequest(mapId);
            yield return new AsyncNetOp(req);

            UploadState state = req.GetState();
            switch (state)
            {
                case UploadState.Success:
                    string url = req.GetRefreshUrl();
                    LoadUrl(url);
                    break;
                case UploadState.Failure:
                    TSingleton<UIHelper>.Instance().LogMessage("请求失败", MessageColor.Black);
                    break;
                default:
                    TSingleton<UIHelper>.Instance().LogMessage("请求失败", MessageColor.Black);
                    break;
            }
        }

        private void OnClickRetract(GameObject obj)
        {
            Retract();
        }

        /// <summary>
        /// Ignored while a mouse button is held. The tween moves the panel left by its own width
        /// plus the base x: a width of 300 and a base x of 40 give a target of (-340, height) over
        /// 0.5. The y target is the panel's sizeDelta height.
        /// </summary>
        public void Retract()
        {
            MouseKeyState m = TSingleton<InputController>.Instance().GetMouseKeyState();
            if (m == MouseKeyState.LeftDown || m == MouseKeyState.RightDown)
            {
                return;
            }
            m_UnfoldBtn.SetActive(true);
            m_PackUpBtn.SetActive(false);

            Vector2 goodsBackSize = m_BrowserImgPanel.GetComponent<RectTransform>().sizeDelta;
            Vector2 movePos = new Vector2(-(goodsBackSize.x + m_BrowserPanelPos.x), goodsBackSize.y);
            UITweenPos.MoveTo(m_BrowserImgPanel, movePos, 0.5f, null);
        }

        private void OnClickUnfold(GameObject obj)
        {
            Unfold();
        }

        /// <summary>
        /// Same button guard as Retract. The target x is -m_BrowserPanelPos.x, so a base x of 40
        /// gives (-40, height).
        /// </summary>
        public void Unfold()
        {
            MouseKeyState m = TSingleton<InputController>.Instance().GetMouseKeyState();
            if (m == MouseKeyState.LeftDown || m == MouseKeyState.RightDown)
            {
                return;
            }
            m_PackUpBtn.SetActive(true);
            m_UnfoldBtn.SetActive(false);

            Vector2 goodsBackSize = m_BrowserImgPanel.GetComponent<RectTransform>().sizeDelta;
            Vector2 movePos = new Vector2(-m_BrowserPanelPos.x, goodsBackSize.y);
            UITweenPos.MoveTo(m_BrowserImgPanel, movePos, 0.5f, null);
        }

        /// <summary>
        /// Returns true exactly when the unfold button is active. Retract turns that button on and
        /// Unfold turns it off.
        /// </summary>
        public bool IsUnFoldState()
        {
            if (m_UnfoldBtn.activeSelf == true)
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// The guid is set before the panel is activated, so the sub view already has it when it
        /// becomes active.
        /// </summary>
        public void ShowResourceInfoPanel(string guid)
        {
            m_subViewOfResourceInfoPanle.ResourceGuid = guid;
            m_resourceInfoPanel.SetActive(true);
        }

        public void UpdateSubViewResInfo(JSONNode node)
        {
            string id = node[0].Value.ToString();
            StartCoroutine(UpdateResInfo(id, m_subViewOfResourceInfoPanle.CallDownloadSchedule));
        }

        /// <summary>
        /// Same 100/0 mapping as OnEndDownload, sent to the sub view instead of the main page.
        /// </summary>
        private void OnEndSubViewDownload(string guid, bool bDownloadSuccess)
        {
            int progress = bDownloadSuccess ? 100 : 0;
            m_subViewOfResourceInfoPanle.CallDownloadSchedule(guid, progress);
        }

        /// <summary>
        /// Shares m_lstDownResIDCatch with ClickResItem, so the same id cannot be downloading from
        /// both panels at once.
        /// </summary>
        public void ClickSubViewResItem(JSONNode node)
        {
            if (node.Count >= 2)
            {
                string id = node[0].Value.ToString();
                string imgUrl = node[1].Value.ToString();

                //【问题】家具database table id有可能相同（DownloadGoods二次确认时防止重复下载）
                if (m_lstDownResIDCatch.Contains(id))
                {
                    return;
                }

                StartCoroutine(DownloadResource(id, imgUrl, OnEndSubViewDownload, BeginDragGoodsItem));
                m_lstDownResIDCatch.Add(id);
            }
            else
            {
                TSingleton<UIHelper>.Instance().LogMessage("数据解析出错！", MessageColor.Black);
            }
        }

        public void HideResourceInfoPanel()
        {
            m_resourceInfoPanel.SetActive(false);
        }
    }
}
