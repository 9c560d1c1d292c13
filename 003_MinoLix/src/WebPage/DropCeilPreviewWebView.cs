/*
 * Two embedded-browser panels for the drop-ceiling editor. DropCeilPreviewWebView takes resource
 * clicks from its page and requests the resource info. It downloads the resource if needed and
 * reports progress back through editorClient_downloadSchedule. When the local copy is current, it
 * starts a drag instead. During a drag, an image follows the mouse and mouse input is swallowed.
 * Releasing the left button raycasts the scene and passes the resource to
 * MainGameLoop.ProcessDrag, with OnDragResource as the spawn callback and ClearDragData as
 * cleanup. Escape or a right-button release cancels the drag. DropCeilWebView forwards the page's
 * drawing-tool clicks to DropCeilingEditView. Both views size their browser panel from the page
 * size and configure a BigImageWebPanel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MinoLix.Core;
using MinoLix.MainBar;
using MinoLix.UIMgr;
using MinoLix.DatabaseTableObj;
using MinoLix.DatabaseOption;
using MinoLix.Game;
using MinoLix.HSAction;
using MinoLix.Network;
using MinoLix.ResManager;
using MinoLix.DownloadMgr;
using MinoLix.Edit3D;
using MinoLix.Impl;
using MinoLix.CameraMgr;
using MinoLix.DropCeilings;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ZenFulcrum.EmbeddedBrowser;
using MinoLix.Tool;

namespace MinoLix.WebPage
{
    public class DropCeilPreviewWebView : WebView
    {
        [SerializeField]
        private GameObject m_dragImgObj;
        /// <summary>
        /// Set by BeginDragGoodsItem and cleared only by ClearDragData; while it is true, every
        /// mouse handler below consumes its event and OnRenderUI keeps the drag image under the
        /// cursor.
        /// </summary>
        private bool m_IsDragMove = false;
        /// <summary>
        /// Guid of the resource being dragged; EndDragGoodItem reads it on left-button release, and
        /// it is null outside a drag.
        /// </summary>
        private string m_DragResId;
        private Browser m_dragImgBrowser;
        /// <summary>
        /// The three metrics are handed to the big-image panel in InitSize; the panel-to-screen-top
        /// default is replaced there by the panel's actual offset.
        /// </summary>
        private float m_fHeightOfOneCell = 85.0f;
        private float m_fFirstCellToPanelTop = 55.0f;
        private float m_fPanelToScreenTop = 92.0f;
        /// <summary>
        /// Guids whose DownloadResource coroutine is still running, so repeated clicks on the same
        /// item do not start a second request.
        /// </summary>
        private List<string> m_lstDownResIDCatch = new List<string>();
        private JSONNode m_Jsonnode;
        [SerializeField]
        private BigImageWebPanel m_bigImgWebPanel;

        public override string WebName
        {
            get { return "ceiling_preview_url"; }
        }

        protected override void PostInit()
        {
            base.PostInit();
            m_dragImgBrowser = m_dragImgObj.GetComponent<Browser>();
            InitSize();
        }

        private void InitSize()
        {
            // Width comes from the configured page size, but the panel keeps its own height.
            Vector2 size = m_pageInfo.PageSize;
            RectTransform panel = m_BrowserImgPanel.GetComponent<RectTransform>();
            size.y = panel.sizeDelta.y;
            panel.sizeDelta = size;
            // Absolute value of the anchored y, so an anchoredPosition.y of -120 gives a distance
            // of 120.
            m_fPanelToScreenTop = Mathf.Abs(panel.anchoredPosition.y);

            m_bigImgWebPanel.SetData(m_fPanelToScreenTop, m_fFirstCellToPanelTop, m_fHeightOfOneCell);
            m_bigImgWebPanel.SetDetectedTrans(panel);
        }

        protected override void OnHide()
        {
            base.OnHide();
            // The enlarged image belongs to this page, so it is hidden whenever the page is.
            m_bigImgWebPanel.HideBigImg();
        }

        protected override void OnBrowserLoad(JSONNode obj)
        {
            base.OnBrowserLoad(obj);
            m_Jsonnode = obj;
        }
        
        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            return base.OnKeyUp(key, eKeyStat);
        }

        public void ShowBigImg(JSONNode node)
        {
            m_bigImgWebPanel.ShowBigImg(node);
        }

        public void HideBigImg(JSONNode node)
        {
            m_bigImgWebPanel.HideBigImg(node);
        }
        
        private void OnDragResource(Resource dragRes, bool bIsMaterial, object objOwner, Vector3 vPos = default(Vector3), Quaternion qRot = default(Quaternion), Spawn3D deft = null)
        {
            // Drag callback passed to MainGameLoop.ProcessDrag; it does nothing unless the asset
            // file is on disk and the owner is a LogicObject.
            if (!File.Exists(dragRes.GetAssetPathByLevel()))
            {
                return;
            }
            if (!(objOwner is LogicObject))
            {
                return;
            }
            // Materials are not applied here; only non-material resources can spawn an object.
            if (!bIsMaterial)
            {
                Spawn3D spawned = null;
                PlaceType placeType = (PlaceType)dragRes.Position;
                Spawn3DCreateAction sp3dAction = null;
                // The resource's Position field picks the spawn type; any place type other than
                // Ceiling or DropCeiling begins no action and spawns nothing.
                if (placeType == PlaceType.Ceiling)
                {
                    sp3dAction = (Spawn3DCreateAction)ActionManager.Get(ActionType.AMT_3D).Begin<Spawn3DCreateAction>(objOwner);
                    spawned = sp3dAction.Spawn<Furniture>(dragRes.GetAssetPathByLevel(), dragRes.GetSize(), vPos, qRot, Vector3.one, dragRes.DeepCopy(), (PlaceType)dragRes.Position);
                    // When the drag supplies an existing object, the new ceiling furniture tries
                    // to attach to it.
                    if (deft != null)
                    {
                        spawned.TryAttach(deft);
                    }
                }
                else if (PlaceType.DropCeiling == placeType)
                {
                    sp3dAction = (Spawn3DCreateAction)ActionManager.Get(ActionType.AMT_3D).Begin<Spawn3DCreateAction>(objOwner);
                    spawned = sp3dAction.Spawn<DropCeilingFurniture>(dragRes.GetAssetPathByLevel(), dragRes.GetSize(), vPos, qRot, Vector3.one, dragRes.DeepCopy(), PlaceType.DropCeiling);
                }

                // The action is ended only when both the action and the spawned object exist; the
                // undo/redo refresh of the current main view is passed as the end callback.
                if (spawned != null && sp3dAction != null)
                {
                    ActionManager.Get(ActionType.AMT_3D).End(sp3dAction, (TSingleton<UIController>.Instance().StateMainView as DropCeilingPreview3DView).UpdateUndoRedo);
                }
            }
        }

        public void UpdateResInfo(JSONNode node)
        {
            // The page passes the resource guid as the first argument.
            string resGuid = node[0].Value.ToString();

            StartCoroutine(UpdateResInfo(resGuid));
        }

        private IEnumerator UpdateResInfo(string resGuid)
        {
            // Any progress value above -0.001 (for example 0 or 50) ends the coroutine without a
            // report; only values such as -1 go on to query the server.
            if (TSingleton<DownloadProgressManager>.Instance().GetResDowloadProgress(resGuid) > -0.001f)
            {
                yield break;
            }
            DownloadResInfo downloader = DownloadResInfo.PostRequestDownloadResInfo(resGuid);
            yield return new AsyncNetOp(downloader);
            // If the page unloaded while the request was pending, there is nobody to notify.
            if (!m_Browser.IsLoaded)
            {
                yield break;
            }
            // The page receives -1 when the info request failed.
            if (!downloader.IsUploadSuccess())
            {
                CallDownloadSchedule(resGuid, -1);
                yield break;
            }
            Resource res = TSingleton<ResourceManager>.Instance().GetResourcesByGuid(resGuid);
            // The page receives 0 when the resource is unknown locally or its asset file is
            // missing.
            if (res == null || !File.Exists(res.GetAssetPathByLevel()))
            {
                CallDownloadSchedule(resGuid, 0);
                yield break;
            }

            // A true result from TrySetUpdate is reported as 0, like a missing resource; false
            // means the local copy is current and is reported as 100.
            if (downloader.TrySetUpdate(res))
            {
                CallDownloadSchedule(resGuid, 0);
            }
            else
            {
                CallDownloadSchedule(resGuid, 100);
            }
        }

        public void ClickResItem(JSONNode node)
        {
            // The page must send at least the guid and the drag image URL; otherwise an error
            // message is shown.
            if (node.Count >= 2)
            {
                string guid = node[0].Value.ToString();
                string imgUrl = node[1].Value.ToString();
                if(m_lstDownResIDCatch.Contains(guid))
                {
                    return;
                }
                // Adding after StartCoroutine is safe: the coroutine runs only up to its first
                // yield, before it can remove the guid.
                StartCoroutine(DownloadResource(guid, imgUrl));
                m_lstDownResIDCatch.Add(guid);
            }
            else
            {
                TSingleton<UIHelper>.Instance().LogMessage("数据解析出错！", HUD.MessageColor.Black);
            }
        }

        private IEnumerator DownloadResource(string resId, string imgUrl)
        {
            // The info request always happens first, and a failure both logs and releases the
            // guid.
            DownloadResInfo downloaderResInfo = DownloadResInfo.PostRequestDownloadResInfo(resId);
            yield return new AsyncNetOp(downloaderResInfo);
            if (!downloaderResInfo.IsUploadSuccess())
            {
                TSingleton<UIHelper>.Instance().LogMessage("资源信息请求失败 +1：" + downloaderResInfo.GetErrorMsg(), HUD.MessageColor.Black);
                m_lstDownResIDCatch.Remove(resId);
                yield break;
            }

            Resource oldResource = TSingleton<ResourceManager>.Instance().GetResourcesByGuid(resId);
            // A local copy with an existing file that TrySetUpdate reports as current starts a
            // drag straight away; a missing or outdated copy is downloaded instead and does not
            // start a drag.
            if (oldResource != null && File.Exists(oldResource.GetAssetPathByLevel()) && !downloaderResInfo.TrySetUpdate(oldResource))
            {
                BeginDragGoodsItem(resId, imgUrl);
            }
            else
            {
                Resource res = downloaderResInfo.GetResource();
                // Downloads the resource described by the fresh info, not the stale local record.
                DownloadRes downloader = DownloadRes.PostDowloadRes(res, string.Empty);
                yield return new AsyncNetOp(downloader);
                if (!m_Browser.IsLoaded)
                {
                    // The page is gone, so nothing is notified; the guid is released so later
                    // clicks on it still work.
                    m_lstDownResIDCatch.Remove(resId);
                    yield break;
                }
                bool downloadRet = downloader.IsDownloadSuccess();
                if (!downloadRet)
                {
                    TSingleton<UIHelper>.Instance().LogMessage("下载资源失败 +1：" + downloader.GetErrorMsg(), HUD.MessageColor.Black);
                }
                OnEndDownload(resId, downloadRet);
            }
            // Releases the guid after both the drag and the completed-download paths.
            m_lstDownResIDCatch.Remove(resId);
        }

        private void BeginDragGoodsItem(string guid, string imgUrl)
        {
            // UI raycasts and the big-image popup are switched off for the whole drag;
            // ClearDragData restores both.
            TSingleton<UIController>.Instance().DisableUIRaycast();
            m_bigImgWebPanel.HideBigImg();
            m_bigImgWebPanel.SetIsShowBigImg(false);

            m_IsDragMove = true;
            m_DragResId = guid;
            m_dragImgObj.transform.position = Input.mousePosition;
            m_dragImgObj.SetActive(true);
            m_dragImgBrowser.Url = imgUrl;
            // The drag image becomes visible only after its URL has loaded, in ShowDragImg.
            m_dragImgBrowser.WhenLoaded(ShowDragImg);
        }

        private void EndDragGoodItem(string guid)
        {
            if (string.IsNullOrEmpty(guid))
            {
                Debug.LogWarning("Guid is empty!");
                return;
            }
            Debug.Log("[EndDragGoodItem] " + guid);
            HitResult hit;
            // Casts a ray from the main camera through the cursor; a miss returns without ending
            // the drag, so the user can release again or cancel.
            if (HitCheck.HSRaycast(TSingleton<CameraManager>.Instance().GetCamera().ScreenPointToRay(Input.mousePosition), out hit, HitCheck.DefaultCheckedLayers))
            {
                // A target is needed: a polygon with a related object, a 3D object, or a custom
                // mesh.
                if (!(hit.HitPolygon != null && hit.HitPolygon.ObjRelated != null || hit.HitObject3D != null || hit.HitCustomMesh != null))
                {
                    return;
                }
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                dictionary.Add("Guid", guid);
                Resource resource = TSingleton<DatabaseHelper>.Instance().SelectDataOne<Resource>("Resource", dictionary);
                ObjGroupResource objGroupResource = TSingleton<DatabaseHelper>.Instance().SelectDataOne<ObjGroupResource>("ObjGroupResource", dictionary);
                // A single-resource record wins when its asset file exists; otherwise an
                // object-group record with the same guid is used; with neither, the user is told
                // to click the image to download first.
                if (resource != null && !string.IsNullOrEmpty(resource.GetAssetPathByLevel()) && System.IO.File.Exists(resource.GetAssetPathByLevel()))
                {
                    // ProcessDrag receives ClearDragData as its cleanup callback.
                    MainGameLoop.Get().ProcessDrag(hit, resource, OnDragResource, ClearDragData);
                }
                else if (objGroupResource != null)
                {
                    MainGameLoop.Get().ProcessDrag(hit, objGroupResource, OnDragResource, ClearDragData);
                }
                else
                {
                    TSingleton<UIHelper>.Instance().LogMessage("请先点击图片下载资源。", HUD.MessageColor.Black);
                }
            }
        }

        private void UpdateDragObjPos()
        {
            if (m_IsDragMove && m_dragImgObj != null)
            {
                m_dragImgObj.transform.position = Input.mousePosition;
            }
        }

        private void ShowDragImg()
        {
            m_dragImgObj.GetComponent<RawImage>().enabled = true;
            TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(false);
            TSingleton<UIController>.Instance().GetView<DropCeilingPreview3DView>().EnableCapture(false);
        }

        private void HideDragImg()
        {
            m_dragImgObj.GetComponent<RawImage>().enabled = false;
            m_dragImgObj.SetActive(false);
            TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(true);
            TSingleton<UIController>.Instance().GetView<DropCeilingPreview3DView>().EnableCapture(true);
        }

        private void OnEndDownload(string guid, bool bDownloadSuccess)
        {
            // Success maps to 100 and failure to 0, the same scale UpdateResInfo uses.
            int progress = bDownloadSuccess ? 100 : 0;
            CallDownloadSchedule(guid, progress);
        }

        private void CallDownloadSchedule(string guid, int progress)
        {
            // Sends the guid and progress value to the page's JavaScript function
            // editorClient_downloadSchedule.
            CallFunction("editorClient_downloadSchedule", guid, progress);
        }

        /// <summary>
        /// Undoes everything BeginDragGoodsItem and ShowDragImg set up, and is the single exit from
        /// a drag.
        /// </summary>
        private void ClearDragData()
        {
            m_bigImgWebPanel.SetIsShowBigImg(true);
            m_IsDragMove = false;
            m_DragResId = null;
            HideDragImg();
            TSingleton<UIController>.Instance().EnableUIRaycast();
        }

        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            // Escape cancels a drag only when no modifier is held.
            if (key == KeyCode.Escape && m_IsDragMove && eKeyStat == PressedKey.None)
            {
                ClearDragData();
                return true;
            }
            return false;
        }

        public override bool OnLButtonDown(Vector3 pos)
        {
            // Button presses during a drag are consumed so they reach no other handler.
            if (m_IsDragMove)
            {
                return true;
            }
            return false;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            if (m_IsDragMove)
            {
                // The drop happens on left-button release, using the guid stored at drag start.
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

        public override bool OnRButtonUp(Vector3 pos)
        {
            if (m_IsDragMove)
            {
                // A right-button release cancels the drag without placing anything.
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
            // Runs each UI frame and moves the drag image to the cursor while a drag is active.
            UpdateDragObjPos();
        }
    }
    /// <summary>
    /// Hosts the drop-ceiling tool page; each Click handler ignores its page arguments and starts
    /// the matching drawing mode on DropCeilingEditView.
    /// </summary>
    public class DropCeilWebView : WebView
    {
        private DropCeilingEditView m_DropCeilView;
        private Vector3 m_MousePos = Vector3.zero;
        private float m_fHeightOfOneCell = 85.0f;
        private float m_fFirstCellToPanelTop = 55.0f;
        private float m_fPanelToScreenTop = 92.0f;
        [SerializeField]
        private BigImageWebPanel m_bigImgWebPanel;

        public override string WebName
        {
            get { return "ceiling_url"; }
        }

        protected override void PostInit()
        {
            base.PostInit();
            // Looked up once after init; the Click handlers depend on it.
            m_DropCeilView = TSingleton<UIController>.Instance().GetView<DropCeilingEditView>();
            InitSize();
        }
        private void InitSize()
        {
            Vector2 size = m_pageInfo.PageSize;
            RectTransform panel = m_BrowserImgPanel.GetComponent<RectTransform>();
            size.y = panel.sizeDelta.y;
            panel.sizeDelta = size;
            m_fPanelToScreenTop = Mathf.Abs(panel.anchoredPosition.y);

            m_bigImgWebPanel.SetData(m_fPanelToScreenTop, m_fFirstCellToPanelTop, m_fHeightOfOneCell);
            m_bigImgWebPanel.SetDetectedTrans(panel);
        }
        protected override void OnHide()
        {
            base.OnHide();
            m_bigImgWebPanel.HideBigImg();
        }

        protected override void OnBrowserLoad(JSONNode obj)
        {
            base.OnBrowserLoad(obj);
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            return base.OnKeyUp(key, eKeyStat);
        }

        public void ClickDrawLine(JSONNode args)
        {

            // Each tool first clears the selection and any selected drop-ceiling info, then starts
            // its mode.
            ClearSelectedEventSysObject();
            m_DropCeilView.ClearSelectDropInfo();
            m_DropCeilView.OnClickDrawLine(null);
        }

        public void ClickDrawLineLamp(JSONNode args)
        {

            ClearSelectedEventSysObject();
            m_DropCeilView.ClearSelectDropInfo();
            m_DropCeilView.OnClickDrawLineLamp(null);
        }

        public void ClickDrawRect(JSONNode args)
        {
            ClearSelectedEventSysObject();
            m_DropCeilView.ClearSelectDropInfo();
            m_DropCeilView.OnClickDrawRect(null);
        }

        public void ClickDrawRectLamp(JSONNode args)
        {
            ClearSelectedEventSysObject();
            m_DropCeilView.ClearSelectDropInfo();
            m_DropCeilView.OnClickDrawRectLamp(null);
        }

        public void ClickDrawCircle(JSONNode args)
        {
            ClearSelectedEventSysObject();
            m_DropCeilView.ClearSelectDropInfo();
            m_DropCeilView.OnClickDrawCircle(null);
        }

        public void ClickDrawCircleLamp(JSONNode args)
        {
            ClearSelectedEventSysObject();
            m_DropCeilView.ClearSelectDropInfo();
            m_DropCeilView.OnClickDrawCircleLamp(null);
        }

        private void ClearSelectedEventSysObject()
        {
            // The EventSystem selection is cleared only when a Browser holds it, so the embedded
            // page no longer keeps the UI selection once a drawing mode starts.
            GameObject oGo = EventSystem.current.currentSelectedGameObject;
            if (oGo != null)
            {
                if (oGo.GetComponent<Browser>() != null)
                {
                    EventSystem.current.SetSelectedGameObject(null);
                }
            }
        }
    }
}
