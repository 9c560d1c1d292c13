/*
 * Drives the wall-face editor's left panel page in an embedded browser. The page calls the public
 * JSONNode methods to start drawing lines, rectangles or waistlines, to show or hide enlarged
 * images, to query a resource's download state, and to pick a resource item. Picking an item loads
 * its thumbnail into a second browser that serves as the drag image, then fetches resource info
 * and downloads the resource if needed before dragging starts. While IsDragMoveItemImg is set,
 * each OnRenderUI call moves the drag object to the mouse and may draw its texture as a quad.
 * EndDragGoodsItem then applies the resource to whatever lies under the mouse and clears the drag
 * state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using ZenFulcrum.EmbeddedBrowser;
using MinoLix.Network;
using MinoLix.ResManager;
using MinoLix.Tool;
using MinoLix.Core;
using MinoLix.Impl;
using MinoLix.Game;
using System.Collections.Generic;
using MinoLix.Main;
using MinoLix.UIMgr;
using UnityEngine.EventSystems;
using MinoLix.WallFace;
using MinoLix.DownloadMgr;
using MinoLix.TileSpace;
using MinoLix.HUD;
using System.IO;
using System.Linq;

namespace MinoLix.WebPage
{
    public class WallFaceLeftPanelWebView : WebView
    {
        [SerializeField]
        private GameObject m_dragImgObj = null;

        /// <summary>
        /// Set when a drag begins and read by EndDragGoodsItem. Clearing the drag flag leaves it as
        /// it is, so it keeps the last dragged GUID.
        /// </summary>
        private string m_DragItemGuid = "";//拖拽item资源GUID

        /// <summary>
        /// Fetched from UIController in PostInit; the hover tests, coordinate conversion and area
        /// lookups used while dragging all go through it.
        /// </summary>
        private WallFaceEditView m_WallFaceEditView = null;
        
        //拖拽对象的浏览器
        private Browser m_dragImgBrowser = null;

        //一组格子的高度
        private float m_fHeightOfOneCell = 85.0f;
        //第一个格子距离面板起始位置的高度
        private float m_fFirstCellToPanelTop = 55.0f;
        //面板距离屏幕顶部的高度
        private float m_fPanelToScreenTop = 92.0f;

        /// <summary>
        /// Receives the layout values and the detection rectangle from InitSize, and shows the
        /// enlarged images the page asks for.
        /// </summary>
        [SerializeField]
        private BigImageWebPanel m_bigImgWebPanel;

        /// <summary>
        /// Set only by BeginDragGoodsItem and cleared by ClearDragItemImgData; it controls both
        /// moving and drawing the drag image.
        /// </summary>
        public bool IsDragMoveItemImg { get; set; }//是否拖拽移动物品图片

        public override string WebName { get { return "wall_url"; } }

        #region 

        protected override void PostInit()
        {
            base.PostInit();
            // Both lookups happen here, before InitSize, so PostInit must have run before any page
            // callback or render call.
            m_WallFaceEditView = TSingleton<UIController>.Instance().GetView<WallFaceEditView>();
            m_dragImgBrowser = m_dragImgObj.GetComponent<Browser>();
            InitSize();
        }

        void InitSize()
        {
            RectTransform webRectTrans = m_BrowserImgPanel.GetComponent<RectTransform>();
            // The distance from the panel to the screen top is taken from the browser panel's
            // anchored y with the sign dropped, replacing the 92 default; an anchored y of -92,
            // for instance, gives 92.
            m_fPanelToScreenTop = Mathf.Abs(webRectTrans.anchoredPosition.y);
            // The other two values keep their field defaults of 55 and 85.
            m_bigImgWebPanel.SetData(m_fPanelToScreenTop, m_fFirstCellToPanelTop, m_fHeightOfOneCell);
            m_bigImgWebPanel.SetDetectedTrans(webRectTrans);
        }

        public override void OnRenderUI()
        {
            // The position is updated before drawing, so the quad drawn this frame is centred on
            // the current mouse position.
            UpdateDragObjPos();
            DrawDragImg();
        }

        protected override void OnHide()
        {
            base.OnHide();
            // Hiding the view also hides the drag image and any enlarged image; IsDragMoveItemImg
            // is left as it was.
            HideDragImg();
            HideBigImg();
        }

        public override bool OnMButtonUp(Vector3 pos)
        {
            return false;
        }

        protected override void OnBrowserLoad(JSONNode obj)
        {
            base.OnBrowserLoad(obj);
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            return base.OnKeyUp(key, eKeyStat);
        }

        #endregion

        #region big images
        public void ShowBigImg(JSONNode node)
        {
            m_bigImgWebPanel.ShowBigImg(node);
        }
        public void HideBigImg(JSONNode node)
        {
            m_bigImgWebPanel.HideBigImg(node);
        }
        #endregion

        #region web js

        public void OnClickDrawLineBtn(JSONNode args)
        {
            // Each drawing button clears the editor's selected area, drops an EventSystem
            // selection held by a browser, and then puts WallFaceOperation into the matching
            // create mode.
            m_WallFaceEditView.OnClearSelectedArea();
            ClearSelectedEventSysObject();
            TSingleton<WallFaceOperation>.Instance().BeginCreateArea(WallFaceOperation.OpMode.OM_NewLine);
        }

        public void OnClickDrawRectBtn(JSONNode args)
        {
            m_WallFaceEditView.OnClearSelectedArea();
            ClearSelectedEventSysObject();
            TSingleton<WallFaceOperation>.Instance().BeginCreateArea(WallFaceOperation.OpMode.OM_NewRect);
        }

        public void OnClickDrawWaistLineBtn(JSONNode args)
        {
            m_WallFaceEditView.OnClearSelectedArea();
            ClearSelectedEventSysObject();
            TSingleton<WallFaceOperation>.Instance().BeginCreateArea(WallFaceOperation.OpMode.OM_NewWaistLine);

        }

        public void UpdateResInfo(JSONNode node)
        {
            // Only the first element is read, as the resource GUID, so the page must send at least
            // one.
            string resGuid = node[0].Value.ToString();
            StartCoroutine(UpdateResInfo(resGuid));
        }

        IEnumerator UpdateResInfo(string resGuid)
        {
            // Only a negative download progress lets the check go on. A progress of 0 or more ends
            // it without notifying the page, and the -0.001 bound lets exactly 0 count despite
            // float error.
            if (TSingleton<DownloadProgressManager>.Instance().GetResDowloadProgress(resGuid) > -0.001f)
                yield break;
            var downloader = DownloadResInfo.PostRequestDownloadResInfo(resGuid);
            yield return new AsyncNetOp(downloader);
            // The page may have unloaded during the network wait, so the coroutine stops without
            // calling into it.
            if (!m_Browser.IsLoaded)
                yield break;

            if (!downloader.IsUploadSuccess())
            {
                // The page receives -1 when the info request fails, 0 when the resource is missing
                // locally or TrySetUpdate reports an update, and 100 when the local copy is
                // current.
                CallDownloadSchedule(resGuid, -1);
                yield break;
            }

            //检查资源版本更新
            var res = TSingleton<ResourceManager>.Instance().GetResourcesByGuid(resGuid);
            if ((res == null)||(!System.IO.File.Exists(res.GetAssetPathByLevel())))
            {
                CallDownloadSchedule(resGuid, 0);
                yield break;
            }

            if (downloader.TrySetUpdate(res))
            {
                CallDownloadSchedule(resGuid, 0);
            }
            else
            {
                CallDownloadSchedule(resGuid, 100);
            }
        }

        private void CallDownloadSchedule(string guid,int progress)
        {
            this.CallFunction("downloadSchedule",new JSONNode[] { guid, progress});
        }

        public void OnClickResItem(JSONNode node)
        {
            // Needs the resource GUID and a thumbnail image URL; with fewer elements, only an
            // error message is shown.
            if (node.Count >= 2)
            {
                string resId = node[0].Value.ToString();
                string strImageUrl = node[1].Value.ToString();
                // The thumbnail becomes visible only after the drag browser finishes loading it,
                // through ShowDragImg; until then the drag object may be active while its RawImage
                // is still disabled.
                m_dragImgBrowser.Url = strImageUrl;
                m_dragImgBrowser.WhenLoaded(ShowDragImg);
                // The download runs in its own coroutine, apart from the thumbnail load, and
                // dragging begins only once the resource is available locally.
                StartCoroutine(DownloadResource(resId));
                return;
            }
            TSingleton<UIHelper>.Instance().LogMessage("数据解析出错！", MessageColor.Black);
        }
        
        private IEnumerator DownloadResource(string resId)
        {
            var downloadResInfo = DownloadResInfo.PostRequestDownloadResInfo(resId);
            yield return new AsyncNetOp(downloadResInfo);
            if(!downloadResInfo.IsUploadSuccess())
            {
                TSingleton<UIHelper>.Instance().LogMessage("请求资源信息失败 +1：" + downloadResInfo.GetErrorMsg(), MessageColor.Black);
                yield break;
            }
            
            var curRes = TSingleton<ResourceManager>.Instance().GetResourcesByGuid(resId);
            // An existing local file that needs no update is used at once. A missing record, a
            // missing file or an available update all lead to a fresh download.
            if(curRes!= null && System.IO.File.Exists(curRes.GetAssetPathByLevel()) && !downloadResInfo.TrySetUpdate(curRes))
            {
                BeginDragGoodsItem(resId);
            }
            else
            {
                var newRes = downloadResInfo.GetResource();
                var downloader = DownloadRes.PostDowloadRes(newRes, "");
                yield return new AsyncNetOp(downloader);
                if (!m_Browser.IsLoaded)
                    yield break;

                int nRet = downloader.GetDownloadResult();
                // A result of 0 or less counts as failure, and either way the result is sent to
                // the page as its progress value.
                if (nRet <= 0)
                {
                    TSingleton<UIHelper>.Instance().LogMessage("下载资源失败 +1：" + downloader.GetErrorMsg(), MessageColor.Black);
                }
                else
                {
                    BeginDragGoodsItem(resId);
                }
                CallDownloadSchedule(resId, nRet);
            }
            
        }

        private void BeginDragGoodsItem(string guid)
        {
            m_DragItemGuid = guid;
            IsDragMoveItemImg = true;
            // The drag object is moved to the cursor before being activated, so its first frame
            // starts at the mouse.
            m_dragImgObj.transform.position = Input.mousePosition;
            m_dragImgObj.SetActive(true);
        }

        private void ClearSelectedEventSysObject()
        {
            GameObject curObj = EventSystem.current.currentSelectedGameObject;
            // Only a selected Browser is deselected; any other selected UI object keeps its
            // selection.
            if (curObj != null && curObj.GetComponent<Browser>() != null)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }

        private void ShowDragImg()
        {
            var imgComp = m_dragImgObj.GetComponent<RawImage>();
            imgComp.enabled = true;
        }

        private void HideDragImg()
        {
            var imgComp = m_dragImgObj.GetComponent<RawImage>();
            imgComp.enabled = false;
            m_dragImgObj.SetActive(false);
        }

        #endregion

        #region 玩家交互
        /// <summary>
        /// 结束物品拖拽移动
        /// </summary>
        public void EndDragGoodsItem()
        {
            // Looks up the resource saved when the drag began. If it has no local file, a message
            // asks the user to click the image to download it first, and nothing is applied.
            var resItem = TSingleton<ResourceManager>.Instance().GetResourcesByGuid(m_DragItemGuid);
            if ((resItem != null)&&(System.IO.File.Exists(resItem.GetAssetPathByLevel())))
            {
                string resGuid = resItem.Guid;
                //如果鼠标拖拽到地砖样式图片上
                if (m_WallFaceEditView.IsHoverOnTileStyleImg(Input.mousePosition))
                {
                    ChangeAreaMatByTileImg(resGuid);
                }
                else
                {
                    Vector2 hoverPoint = m_WallFaceEditView.ScreenToMeter(Input.mousePosition);
                    WallFaceArea faceArea = m_WallFaceEditView.GetHoveredArea(hoverPoint);
                    if (faceArea != null)
                    {
                        //直接改
                        ChangeAreaMatByClickArea(faceArea, resGuid);
                        TSingleton<WallFaceOperation>.Instance().TempSave();
                    }
                    else
                    {
                        var createdWaistLine = TSingleton<WallFaceOperation>.Instance().CreateWaistlineOnBlankSpace(hoverPoint,resGuid);
                        if (createdWaistLine != null)
                        {
                            TSingleton<WallFaceOperation>.Instance().TempSave();
                        }
                    }
                    
                }
            }
            else
            {
                TSingleton<UIHelper>.Instance().LogMessage("请先点击图片下载资源。", MessageColor.Black);
            }
            // Runs on every path, so a drop always ends the drag, even when nothing was applied.
            ClearDragItemImgData();
        }

        void ChangeAreaMatByTileImg(string resGuid)
        {
            WallFaceArea tileZoneArea = m_WallFaceEditView.GetSelectedDefaultAreaWithTileZone();
            // The tile zone is loaded before GetMatIdx, so the index is computed against this
            // area's tile layout.
            TSingleton<TileMgr>.Instance().SetTileZone(tileZoneArea.TileZone);//reload Tile 配置文件
            
            //瓷砖样式的图片内部坐标
            Vector2 relativePos = m_WallFaceEditView.GetStyleImgRelativePos(Input.mousePosition);
            int materialIdx = TSingleton<TileMgr>.Instance().GetMatIdx(relativePos, null, null);
            // A negative index means the point maps to no tile slot, so nothing is changed.
            if (materialIdx < 0)//应用不了地砖
            {
                return;
            }

            // An area owned by a waistline is changed through that waistline rather than directly.
            WallFaceWaistLine waistLine = tileZoneArea.GetOwner<WallFaceWaistLine>();
            if (waistLine != null)
            {
                waistLine.ChangeTileMaterial(new EmMaterial(resGuid), materialIdx);
            }
            else
            {
                tileZoneArea.ChangeTileMaterial(new EmMaterial(resGuid), materialIdx);
            }
            
        }

        /// <summary>
        /// 通过鼠标直接点击方式更改材质,注意此时idx无意义/
        /// </summary>
        /// <param name="area"></param>
        /// <param name="resGuid"></param>
        void ChangeAreaMatByClickArea(WallFaceArea area, string resGuid)
        {
            WallFaceWaistLine waistLine = area.GetOwner<WallFaceWaistLine>();
            if (waistLine != null)
            {
                waistLine.ChangeTileMaterial(new EmMaterial(resGuid),0);
            }
            else
            {
                area.ChangeTileMaterial(new EmMaterial(resGuid), 0);
            }
        }
        /// <summary>
        /// 更新拖拽的物品图片的位置，让其跟鼠标位置一样
        /// </summary>
        void UpdateDragObjPos()
        {
            if (IsDragMoveItemImg)
            {
                m_dragImgObj.transform.position = Input.mousePosition;
            }
        }

        public void ClearDragItemImgData()
        {
            HideDragImg();
            IsDragMoveItemImg = false;
        }

        void DrawDragImg()
        {
            // Drawing happens only while a drag is active and the mouse is over the style settings
            // panel.
            if (IsDragMoveItemImg && m_WallFaceEditView.IsHoverOnStyleSettingPanel(Input.mousePosition))
            {
                Vector2 pos = Input.mousePosition;
                var renderTex = m_dragImgObj.GetComponent<RawImage>().texture;
                // A 100 by 100 pixel square centred on the mouse, with its corners listed
                // bottom-left, top-left, top-right, bottom-right. At (400, 300) the corners are
                // (350, 250), (350, 350), (450, 350) and (450, 250). The uv array lists the
                // texture corners in the same order.
                Vector2[] vertices =
                {
                    new Vector2(pos.x - 50.0f, pos.y - 50.0f),
                    new Vector2(pos.x - 50.0f, pos.y + 50.0f),
                    new Vector2(pos.x + 50.0f, pos.y + 50.0f),
                    new Vector2(pos.x + 50.0f, pos.y - 50.0f),
                };
                Vector2[] uv =
                {
                    new Vector2(0, 0),
                    new Vector2(0, 1),
                    new Vector2(1, 1),
                    new Vector2(1, 0),
                };

                Material mat = TSingleton<MaterialPool>.Instance().GetMaterial(DefaultProperty.DRAGUI_MATERIAL);
                // Nothing is drawn if either the pooled material or the drag image's texture is
                // missing.
                if ((mat != null) && (renderTex != null))
                {
                    mat.SetTexture("_MainTex", renderTex);
                    // Opaque white leaves the texture's colours untinted.
                    mat.SetColor("_Color", new Color32(255, 255, 255, 255));
                    GLDraw.DrawQuad2D(vertices.ToList(), uv.ToList(), mat, 1);
                }
            }
        }

        /// <summary>
        /// This parameterless overload is the one OnHide uses; the JSONNode overload serves calls
        /// from the page.
        /// </summary>
        public void HideBigImg()
        {
            m_bigImgWebPanel.HideBigImg();
        }
        #endregion
    }
}
