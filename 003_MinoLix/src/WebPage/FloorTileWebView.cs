/*
 * Hosts the floor-tile web page ("tool_floor_index") and turns its clicks into drag-and-drop
 * placement of floor materials and tile styles in the floor editing view. A page click calls a
 * public handler, which parses the arguments, makes sure the needed resources are downloaded, and
 * records the item in m_clickItem. It then starts a drag in both this panel and FloorTileEditView.
 * While m_IsDragMove is set, the mouse handlers take all button and move input and a translucent
 * copy of the item image follows the cursor. Left release drops the item on the selected area, the
 * hovered area or the current room; right release cancels. Download progress goes back to the page
 * through the JavaScript function "downloadSchedule".
 */
using UnityEngine;
using System.Collections;
using ZenFulcrum.EmbeddedBrowser;
using UnityEngine.UI;
using MinoLix.UIMgr;
using MinoLix.Main;
using MinoLix.Tool;
using MinoLix.FloorTile;
using MinoLix.Game.HouseManager;
using MinoLix.Game.AreaOpe;
using System.Collections.Generic;
using System.Linq;
using MinoLix.DatabaseTableObj;
using MinoLix.ResManager;
using MinoLix.TileSpace;
using MinoLix.Impl;
using MinoLix.DownloadMgr;
using MinoLix.Network;
using LitJson;
using JsonData = LitJson.JsonData;
using MinoLix.Game;
using MinoLix.Core;
using MinoLix.HUD;
using MinoLix.Win32;

using IOPath = System.IO.Path;
using Debug = UnityEngine.Debug;
using UnityEngine.EventSystems;

namespace MinoLix.WebPage
{
    public class FloorTileWebView : WebView
    {
        /// <summary>
        /// Object that shows the dragged image; it needs both a Browser, which loads the image URL,
        /// and a RawImage, whose texture DrawDragImg paints at the cursor.
        /// </summary>
        [SerializeField] GameObject m_dragImgObj;
        FloorTileEditModel m_floorModel = null;
        /// <summary>
        /// Last cursor position in screen pixels; the drop tests read it, so it is refreshed on
        /// mouse move, each UI render and again at drop time.
        /// </summary>
        Vector3 m_MousePos = Vector3.zero;
        /// <summary>
        /// True from BeginDragGoodsItem until ClearDragData; every mouse override checks it to
        /// decide whether to take the input.
        /// </summary>
        bool m_IsDragMove;
        Browser m_dragImgBrowser;
        FloorTileEditView m_fView = null;

        /// <summary>
        /// Item waiting to be dropped: a TileStyleInfo set by ClickFloorItems, or a FloorMatItem
        /// set by OnDownloadSuccess. EndClickItem reads it when the left button is released.
        /// </summary>
        object m_clickItem;
        [SerializeField] BigImageWebPanel m_bigImgWebPanel;
        /// <summary>
        /// These three pixel values go to the big image panel in InitSize. The panel-to-top value
        /// is replaced there by the browser panel's actual offset, so 92 holds only until InitSize
        /// runs.
        /// </summary>
        float m_fHeightOfOneCell = 85f;
        float m_fFirstCellToPanelTop = 55f;
        float m_fPanelToScreenTop = 92f;
        public override string WebName
        {
            get
            {
                return "tool_floor_index";
            }
        }
        protected  override void PostInit()
        {
            // The base initialisation runs first, and only then are the view, model and drag
            // browser fetched and the panel resized.
            base.PostInit();
            m_fView = TSingleton<UIController>.Instance().GetView<FloorTileEditView>();
            m_floorModel = TSingleton<UIController>.Instance().GetModel<FloorTileEditView>() as FloorTileEditModel;
            m_dragImgBrowser = m_dragImgObj.GetComponent<Browser>();
            InitSize();
        }
        /// <summary>
        /// Keeps the page's configured width but the panel's current height. Example: PageSize
        /// (300, 600) with sizeDelta (200, 800) gives (300, 800). An anchoredPosition.y of -92
        /// becomes a top offset of 92.
        /// </summary>
        void InitSize()
        {
            var size = m_pageInfo.PageSize;
            var rect = m_BrowserImgPanel.GetComponent<RectTransform>();
            size.y = rect.sizeDelta.y;
            rect.sizeDelta = size;
            m_fPanelToScreenTop = Mathf.Abs(rect.anchoredPosition.y);
            m_bigImgWebPanel.SetData(m_fPanelToScreenTop, m_fFirstCellToPanelTop, m_fHeightOfOneCell);
            m_bigImgWebPanel.SetDetectedTrans(rect);
        }
        protected override void OnHide()
        {
            base.OnHide();
            HideBigImg();
        }
        /// <summary>
        /// Paints an 80 by 80 pixel quad centred on the cursor. Corners run bottom-left, top-left,
        /// top-right, bottom-right, matching the UVs (0,0), (0,1), (1,1), (1,0), so the texture is
        /// drawn upright. Alpha 170 of 255 makes the copy semi-transparent. Nothing is drawn until
        /// both the pooled material and the RawImage texture exist.
        /// </summary>
        void DrawDragImg()
        {
            if (m_IsDragMove)
            {
                Texture tex = m_dragImgObj.GetComponent<RawImage>().texture;
                Vector2[] scale = new Vector2[]
                {
                    new Vector2(m_MousePos.x- 40, m_MousePos.y- 40),
                    new Vector2(m_MousePos.x - 40, m_MousePos.y+ 40),
                    new Vector2(m_MousePos.x + 40, m_MousePos.y+ 40),
                    new Vector2(m_MousePos.x + 40, m_MousePos.y - 40)
                };
                Vector2[] uv = new Vector2[]
                {
                    Vector2.zero,
                    Vector2.up,
                    Vector2.one,
                    Vector2.right,
                };
                Material mat = TSingleton<MaterialPool>.Instance().GetMaterial(DefaultProperty.DRAGUI_MATERIAL);
                if (mat != null && tex != null)
                {
                    mat.SetTexture("_MainTex", tex);
                    mat.SetColor("_Color",new Color32(255,255,255,170));
                    GLDraw.DrawQuad2D(scale.ToList(), uv.ToList(), mat, 1);
                }
            }
        }
        /// <summary>
        /// Both overrides only forward to WebView.
        /// </summary>
        protected  override void OnBrowserLoad(JSONNode obj)
        {
            base.OnBrowserLoad(obj);
        }
        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            return base.OnKeyUp(key, eKeyStat);
        }

        //----------------------
        #region BigImg Data
        //-------------------------
        public void ShowBigImg(JSONNode node)
        {
            // Page callbacks that forward the page's node to the big image panel.
            m_bigImgWebPanel.ShowBigImg(node);
        }
        public void HideBigImg(JSONNode node)
        {
            m_bigImgWebPanel.HideBigImg(node);
        }

        #endregion
        //----------------------
        #region 按钮 点击
        //----------------------
        public void ClickDrawRect(JSONNode args)
        {
            // Each tool button first clears any Browser selection, then switches the matching
            // drawing toggle on the edit view.
            ClearSelectedEventSysObject();
            m_fView.OnClickDrawRectTgl();
        }
        public void ClickCustomDesign(JSONNode args)
        {
            ClearSelectedEventSysObject();
            m_fView.OnClickDrawLineTgl();
        }
        public void ClickDrawHoleLine(JSONNode args)
        {
            ClearSelectedEventSysObject();
            m_fView.OnClickDrawHoleLineTgl();
        }
        public void ClickDrawHoleRect(JSONNode args)
        {
            ClearSelectedEventSysObject();
            m_fView.OnClickDrawHoleRectTgl();
        }
        public void ClickDrawHoleCircle(JSONNode args)
        {
            ClearSelectedEventSysObject();
            m_fView.OnClickDrawHoleCircleTgl();
        }
        /// <summary>
        /// Clears the EventSystem selection only when the selected object carries a Browser; a
        /// selected object of any other kind is kept.
        /// </summary>
        void ClearSelectedEventSysObject()
        {
            var selObj = EventSystem.current.currentSelectedGameObject;
            if (selObj != null && selObj.GetComponent<Browser>() != null)
            {
                EventSystem.current.SetSelectedGameObject(null);
            } 
        }
        #endregion
        void UpdateMousePos()
        {
            m_MousePos = Input.mousePosition;
        }
        /// <summary>
        /// Re-reads the cursor, then dispatches by runtime type: a tile style goes to
        /// EndDragTileStyleItem and a floor material goes to EndDragGoodsItem. A null or any other
        /// object does nothing.
        /// </summary>
        void EndClickItem(object obj)
        {
            m_MousePos = Input.mousePosition;
            if (obj is TileStyleInfo)
            {
                TileStyleInfo item = obj as TileStyleInfo;
                if (item != null)
                {//磁贴
                    EndDragTileStyleItem(item);
                }
                else
                {
                    m_fView.EndDragMoveImg();
                }
            }
            else if (obj is FloorMatItem)
            {
                FloorMatItem item = obj as FloorMatItem;
                if (item != null)
                {
                    EndDragGoodsItem(item);
                }
                else
                {
                    m_fView.EndDragMoveImg();
                }
            }
        }
        /// <summary>
        /// Converts the screen point to meters and tests it against only the first contour of a
        /// copy of the selected area's polygon. With no selected area it returns false.
        /// </summary>
        bool IsHoverOnSelectedArea(Vector2 vPos)
        {
            if (m_floorModel.SelectedArea == null)
            {
                return false;
            }
            List<Vector2> pos = m_floorModel.SelectedArea.GetPolygonCopy().Contour[0].ToPoints().ToList();
            if (CGMath.IsPointInPolygonByScanline(m_fView.ScreenToMeter(vPos), pos))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Needs a selected room. A point inside the room counts only when it is not over a floor
        /// hole, so drops into holes fall through to no action.
        /// </summary>
        bool IsHoverOnCurrentRoom(Vector2 vPos)
        {
            Vector2 pos = m_fView.ScreenToMeter(vPos);
            Room room = m_floorModel.SelectedRoom;
            if (room.IsPointInRoomByScanLine(pos, false))
            {
                if (m_fView.IsHoverOnFloorHoleArea(pos))
                {
                    return false;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Scans areas from last to first, so a later area in GetAllArea wins where areas overlap.
        /// On a hit it stores that area in HoverArea, which ChangeTileMaterial reads when no
        /// specific area is passed. With bJudgeEdit set, it reports false while AreaOperation is
        /// editing.
        /// </summary>
        bool IsHoverOnArea(Vector2 vPos, bool bJudgeEdit = true)
        {
            if (bJudgeEdit && TSingleton<AreaOperation>.Instance().IsEdit()) return false;
            List<Area> areas = m_floorModel.SelectedRoom.GetAllArea();
            for (int i = areas.Count - 1; i > -1; i--)
            {
                Vector2 pos = m_fView.ScreenToMeter(vPos);
                Area area = areas[i];
                List<Vector2> pos1 = area.GetPolygonCopy().Contour[0].ToPoints().ToList();
                if (CGMath.IsPointInPolygonByScanline(pos, pos1))
                {
                    m_floorModel.HoverArea = area;
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Applies a material id to the room's main tile when isRoom is set, creating that tile if
        /// the room has none. Otherwise it applies the id to the given area or HoverArea, and only
        /// when AreaOperation has a tile for it. Areas owned by another Area belong to the wave
        /// lines, which recolour their corner or non-corner group. Plain areas change their tile
        /// zone's material at index 0 when they have a zone, or their whole material when they do
        /// not.
        /// </summary>
        void ChangeTileMaterial(bool isRoom, string matId, Area specificArea = null)
        {
            TileArea tileArea = null;
            Area area = null;
            
            if (isRoom)
            {
                TileArea ptileArea = m_floorModel.SelectedRoom.MainTile;
                if (ptileArea == null)
                {
                    ptileArea = m_floorModel.SelectedRoom.CreateRoomTile();
                }
                tileArea = ptileArea;
                area = tileArea.InnerArea;
            }
            else
            {
                area = specificArea == null ? m_floorModel.HoverArea : specificArea;
                TileArea ptileArea = TSingleton<AreaOperation>.Instance().GetTile(area);
                if (ptileArea != null)
                    tileArea = ptileArea;
            }
            if (tileArea != null)
            {
                if (area.GetOwner<Area>() != null)
                {
                    if (area.IsCorner)
                    {
                        tileArea.WaveLines.ChangeCornerAreasMaterial(matId);
                    }
                    else
                    {
                        tileArea.WaveLines.ChangeNoCornerAreasMaterial(matId);
                    }
                }
                else
                {
                    if (area.TileZone != null)
                    {
                        area.ChangeTileMaterial(new EmMaterial(matId), 0);
                    }
                    else
                    {
                        area.ChangeMaterial(new EmMaterial(matId),null);
                    }
                }
            }
        }
        /// <summary>
        /// Drops a tile style. An empty title shows a message and returns before the edit view's
        /// drag is ended and before any save. A drop on the style preview image does nothing.
        /// Otherwise the first match applies: the selected area, then any area under the cursor,
        /// then the room floor. A temporary save follows.
        /// </summary>
        void EndDragTileStyleItem(TileStyleInfo item)
        {
            if (string.IsNullOrEmpty(item.Title))
            {
                TSingleton<UIHelper>.Instance().LogMessage(item.Title + ": 未加载成功，请重试！", MessageColor.Black);
                return;
            }
            else
            {
                if (m_fView.IsHoverOnTileStyleImg(m_MousePos))
                {
                    return;
                }
                // On success the style and setting panels are refreshed for the area that received
                // the style.
                if (IsHoverOnSelectedArea(m_MousePos))
                {
                    if (TSingleton<AreaOperation>.Instance().CreateCustomModel(m_floorModel.SelectedArea, item))
                    {
                        m_fView.UpdateStyleEditPanel(m_floorModel.SelectedArea);
                        m_fView.UpdateStyleSettingPanel(m_floorModel.SelectedArea);
                        //如果在房间贴砖，只弹出房间贴砖的升降设置面板，屏蔽墙面贴砖弹出的升降设置面板
                        m_fView.ShowAndUpdateAreaRaisePanel();
                        //要同时选中线边框和线边框内部区域
                        TileArea lpTile = TSingleton<AreaOperation>.Instance().GetTile(m_floorModel.SelectedArea);
                        if (lpTile.WaveLines.Exist)
                        {
                            TSingleton<AreaOperation>.Instance().SelectedArea(lpTile.InnerArea);
                        }
                    }
                }
                else if (m_fView.IsHoverOnAreaByScreenPos(m_MousePos))
                {
                    TSingleton<AreaOperation>.Instance().CreateCustomModel(m_floorModel.HoverArea,item);
                }
                else if (IsHoverOnCurrentRoom(m_MousePos))
                {
                    TileArea tileArea = m_floorModel.SelectedRoom.MainTile;
                    if (tileArea == null)
                    {
                        tileArea = m_floorModel.SelectedRoom.CreateRoomTile();
                    }
                    // Side height is set to 0.004 before a style is laid on the whole room floor.
                    // When creation fails, the room tile is deleted again.
                    if (item.TileData.SideData != null)
                    {
                        item.TileData.SideData.Height = 0.004f;
                    }
                    if (!TSingleton<AreaOperation>.Instance().CreateCustomModel(tileArea.InnerArea, item))
                    {
                        m_floorModel.SelectedRoom.DeleteTile(tileArea);
                    }
                }
            }
            m_fView.EndDragMoveImg();
            TSingleton<AreaOperation>.Instance().TempSave();
        }
        /// <summary>
        /// Drops a floor material, but only when its resource file is already on disk; otherwise
        /// the user is asked to download it first. A drop on the style preview replaces the
        /// material under the cursor. Otherwise the first match applies: the selected area, then
        /// any hovered area whatever the edit state, then the room floor. The edit view's drag is
        /// always ended.
        /// </summary>
        void EndDragGoodsItem(FloorMatItem item)
        {
            var res = TSingleton<ResourceManager>.Instance().GetResourcesByGuid(item.Guid);
            if (res != null && System.IO.File.Exists(res.GetAssetPathByLevel()))
            {
                Area currArea = m_floorModel.SelectedArea;
                if (m_fView.IsHoverOnTileStyleImg(m_MousePos))
                {
                    // Maps the cursor into the preview image to find which material slot of the
                    // style was hit.
                    Vector2 pos = m_fView.GetStyleImgRelativePos(m_MousePos);
                    int idx = -1;
                    // An area with an owning Area is a wave-line part, so the slot index comes
                    // from the wave line's tile data and pave style rather than from the area's
                    // own zone.
                    if (currArea.GetOwner<Area>() != null)
                    {
                        TileArea tileArea = TSingleton<AreaOperation>.Instance().GetTile(currArea);
                        WaveLines waveline = tileArea.WaveLines;
                        List<string> matlist = waveline.GetMatIdList();
                        idx = TSingleton<TileMgr>.Instance().GetMatIdx(pos, waveline.TileData,waveline.PaveStyle.ToString());
                        if (idx >= 0&&matlist.Count>=idx)
                        {

                            // Only slot 1 of a youjiaozhuan style writes the second id. Every
                            // other hit writes the first. Example: youjiaozhuan with idx 1 sets
                            // matlist[1], and wujiaozhuan with idx 1 sets matlist[0].
                            if (idx == 1 && waveline.PaveStyle == PaveStyle.youjiaozhuan)
                                matlist[1] = item.Guid;
                            else
                                matlist[0] = item.Guid;
                            waveline.ChangeMaterial(matlist);
                            // Wave-line items rebuild the lines except for slot 0 of youjiaozhuan.
                            // Normal items rebuild them only for slot 1 of youjiaozhuan or for any
                            // wujiaozhuan slot. In that case the item is given length 1 and width
                            // equal to the wave line's YScale first.
                            if (item.Type == FloorMatType.Waveline)
                            {
                                if (idx == 0 && waveline.PaveStyle == PaveStyle.youjiaozhuan)
                                { }
                                else
                                {
                                    m_fView.RecreateWavelines(tileArea, item);
                                }
                            }
                            else
                            {
                                if ((idx == 1 && waveline.PaveStyle == PaveStyle.youjiaozhuan) ||
                                    waveline.PaveStyle == PaveStyle.wujiaozhuan)
                                {
                                    item.Length = 1;
                                    item.Width = waveline.YScale;
                                    m_fView.RecreateWavelines(tileArea, item);
                                }
                            }
                            TSingleton<AreaOperation>.Instance().TempSave();
                        }
                        else
                        {
                            Debug.LogError("替换地板材质出错：idx = " + idx + "  lstMatId.Count = " +matlist.Count);
                            TSingleton<UIHelper>.Instance().LogMessage("替换材质出错~", MessageColor.Black);
                        }
                    }
                    else
                    {
                        // The area's zone is handed to TileMgr before the one-argument index
                        // lookup, and a negative index leaves the area unchanged.
                        TSingleton<TileMgr>.Instance().SetTileZone(currArea.TileZone);
                        idx = TSingleton<TileMgr>.Instance().GetMatIdx(pos);
                        if (idx >= 0)
                        {
                            currArea.ChangeTileMaterial(new EmMaterial(res.Guid), idx);
                            TSingleton<AreaOperation>.Instance().TempSave();
                        }
                    }
                }
                else if (IsHoverOnSelectedArea(m_MousePos))
                {
                    // The selected area is passed explicitly, so HoverArea is not used here.
                    ChangeTileMaterial(false, res.Guid, currArea);
                    m_fView.UpdateStyleEditPanel(currArea);
                    m_fView.UpdateStyleSettingPanel(currArea);
                    //如果在房间贴砖，只弹出房间贴砖的升降设置面板，屏蔽墙面贴砖弹出的升降设置面板
                    m_fView.ShowAndUpdateAreaRaisePanel();
                    TSingleton<AreaOperation>.Instance().TempSave();
                }
                else if (IsHoverOnArea(m_MousePos, false))
                {
                    ChangeTileMaterial(false, res.Guid);

                    TSingleton<AreaOperation>.Instance().TempSave();
                }
                else if (IsHoverOnCurrentRoom(m_MousePos))
                {
                    ChangeTileMaterial(true, res.Guid);

                    TSingleton<AreaOperation>.Instance().TempSave();
                }
            }
            else
            {
                TSingleton<UIHelper>.Instance().LogMessage("请先点击图片下载资源。", MessageColor.Black);
            }
            m_fView.EndDragMoveImg();
        }
        //----------------------
        #region UI Input
        //----------------------
        public override void OnRenderUI()
        {
            // Runs on each UI render: the drag object follows the cursor first, so the quad is
            // drawn at the current position.
            UpdateDragObjPos();
            DrawDragImg();
        }
        /// <summary>
        /// While a drag is active, all button-down, move and up events return true. Left release
        /// completes the drop, right release cancels it, and the middle button is never taken.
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
            if (m_IsDragMove)
            {
                EndDragFloorItem();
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
                ClearDragData();
                return true;
            }
            return false;
        }
        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if (m_IsDragMove)
            {
                UpdateMousePos();
                return true;
            }
            return false;
        }
        public override bool OnMButtonUp(Vector3 pos)
        {
            return false;
        }
        void UpdateDragObjPos()
        {
            if (m_IsDragMove && m_dragImgObj != null)
            {
                m_dragImgObj.transform.position = Input.mousePosition;
                m_MousePos = Input.mousePosition;
            }
        }
        /// <summary>
        /// Starts the panel side of a drag. The image only becomes visible, and the edit view only
        /// stops capturing input, once the drag browser has loaded imgUrl.
        /// </summary>
        public void BeginDragGoodsItem(string imgUrl)
        {
            m_IsDragMove = true;
            m_dragImgObj.transform.position = Input.mousePosition;
            m_dragImgObj.SetActive(true);
            m_dragImgBrowser.Url = imgUrl;
            m_dragImgBrowser.WhenLoaded(ShowDragImg);
        }
        void ShowDragImg()
        {
            m_dragImgObj.GetComponent<RawImage>().enabled = true;
            TSingleton<UIController>.Instance().GetView<FloorTileEditView>().EnableCapture(false);
        }
        /// <summary>
        /// Reverses ShowDragImg, handing input capture back to the edit view.
        /// </summary>
        void HideDragImg()
        {
            m_dragImgObj.GetComponent<RawImage>().enabled = false;
            m_dragImgObj.SetActive(false);
            TSingleton<UIController>.Instance().GetView<FloorTileEditView>().EnableCapture(true);
        }
        /// <summary>
        /// Resets the drag flag, hides the image and ends the edit view's drag. No drop is applied,
        /// which is why right release uses it alone.
        /// </summary>
        void ClearDragData()
        {
            m_IsDragMove = false;
            HideDragImg();
            m_fView.EndDragMoveImg();
        }
        /// <summary>
        /// State is cleared before the drop is processed, so EndClickItem runs with the flag off
        /// and capture already handed back. EndDragMoveImg is then also called by the drop methods
        /// on most of their paths.
        /// </summary>
        void EndDragFloorItem()
        {
            ClearDragData();
            EndClickItem(m_clickItem);
        }
        #endregion
        //----------------------
        #region 下载资源
        //----------------------
        public void UpdateFloorResInfo(JSONNode args
            )
        {
            // args[0] is the resource guid. A single argument starts a server check. Otherwise
            // args[1] is tile-style JSON, and the page gets 100 when every material file is local
            // and 0 when any file is missing or the JSON fails to parse.
            string guid = args[0].Value.ToString();
            if (args.Count == 1)
            {
                StartCoroutine(UpdateResInfo(guid));
            }
            else
            {
                var info = GetTileStyleInfo(args[1].Value.ToString());
                if (info != null && CheckLocalExits(info))
                {
                    CallDownloadSchedule(guid,100);
                }
                else
                {
                    CallDownloadSchedule(guid, 0);
                }
            }
        }
        public void ClickWavelineMatItem(JSONNode args)
        {
            // Arguments are guid, image URL, width and length, with sizes as integers divided by
            // 1000; for example "600" becomes 0.6. int.Parse throws on a non-integer value. Fewer
            // than four arguments are ignored.
            if (args.Count >= 4)
            {
                var guid = args[0].Value.ToString();
                var url = args[1].Value.ToString();
                FloorMatItem item = new FloorMatItem(FloorMatType.Waveline, guid, url);
                item.Width = int.Parse(args[2].Value.ToString()) / 1000.0f;
                item.Length = int.Parse(args[3].Value.ToString()) / 1000.0f;
                StartCoroutine(DownloadResource(item));
            }
        }
        public void ClickFloorItems(JSONNode args)
        {
            // Two arguments name a plain material. Three add tile-style JSON whose materials must
            // be present. The style is stored in m_clickItem before its detail request, so a later
            // drop uses it. Any other count shows a parse error.
            if (args.Count == 2)
            {
                var guid = args[0].Value.ToString();
                var url = args[1].Value.ToString();
                FloorMatItem item = new FloorMatItem(FloorMatType.Normal, guid, url);
                StartCoroutine(DownloadResource(item));
            }
            else if (args.Count == 3)
            {
                var info = GetTileStyleInfo(args[2].Value.ToString());
                if (info == null || !info.TileData.MatData.HasMat)
                {
                    TSingleton<UIHelper>.Instance().LogMessage("数据解析出错！", MessageColor.Black);
                    return;
                }
                m_clickItem = info;
                var guid = args[0].Value.ToString();
                var url = args[1].Value.ToString();
                StartCoroutine(RequestTileStyleDateilInfo(guid, info, url));
            }else
            {
                TSingleton<UIHelper>.Instance().LogMessage("数据解析出错！", MessageColor.Black);
                return;
            }
        }
        /// <summary>
        /// Begins the drag in both the edit view and the web view found through UIController, edit
        /// view first.
        /// </summary>
        void OnClickFloorItemOprations(string imgUrl)
        {
            FloorTileEditView view = TSingleton<UIController>.Instance().GetView<FloorTileEditView>();
            FloorTileWebView iView = TSingleton<UIController>.Instance().GetView<FloorTileWebView>();
            view.BeginDragMoveImg();
            iView.BeginDragGoodsItem(imgUrl);
        }
        /// <summary>
        /// Fetches download info for the material. If that request fails, the coroutine stops
        /// without telling the page.
        /// </summary>
        IEnumerator DownloadResource(FloorMatItem item)
        {
            DownloadResInfo downloadResInfo = DownloadResInfo.PostRequestDownloadResInfo(item.Guid);
            yield return new MinoLix.Network.AsyncNetOp(downloadResInfo);
            if (!downloadResInfo.IsUploadSuccess())
                yield break;
            MinoLix.DatabaseTableObj.Resource lpRes = TSingleton<ResourceManager>.Instance().GetResourcesByGuid(item.Guid);
            // A local file with no pending update starts the drag at once and sends no progress.
            // Otherwise the file is downloaded, a result of 0 or less shows an error, and the raw
            // result is reported to the page either way.
            if (lpRes != null && System.IO.File.Exists(lpRes.GetAssetPathByLevel()) && !downloadResInfo.TrySetUpdate(lpRes))
            {
                OnDownloadSuccess(item);
            }
            else
            {
                DownloadRes downloader = DownloadRes.PostDowloadRes(downloadResInfo.GetResource(), "");
                yield return new MinoLix.Network.AsyncNetOp(downloader);
                int downloaderPro = downloader.GetDownloadResult();
                if (downloaderPro <= 0)
                {
                    TSingleton<UIHelper>.Instance().LogMessage("下载资源失败 +1：" + downloader.GetErrorMsg(), MessageColor.Black);
                }
                else
                {
                    OnDownloadSuccess(item);
                }
                CallDownloadSchedule(item.Guid, downloaderPro);
            }
        }
        void OnDownloadSuccess(FloorMatItem item)
        {
            // Only Normal and Waveline items become the pending drop item and start a drag.
            if (item.Type== FloorMatType.Normal||item.Type==FloorMatType.Waveline)
            {
                m_clickItem = item;
                OnClickFloorItemOprations(item.ImgUrl);
            }
        }

        /// <summary>
        /// After a successful detail request, material guids of length 5 or more are collected
        /// without duplicates. Example: three entries where two share an 8-character guid and one
        /// is 3 characters long give one guid to download. The drag starts alongside the download
        /// coroutine rather than after it. With no qualifying guid, nothing starts and no message
        /// appears.
        /// </summary>
        IEnumerator RequestTileStyleDateilInfo(string guid,TileStyleInfo info,string imgUrl)
        {
            TileStyleDetailRequest m_TileStyleDetailReq=TileStyleDetailRequest.PostRequest(info);
            yield return new AsyncNetOp(m_TileStyleDetailReq);
            UploadState state = m_TileStyleDetailReq.GetState();
            if (state == UploadState.Success)
            {
                List<string> guids=new List<string>();
                var matinfos = info.TileData.MatData.MatInfos;
                for (int i = 0; i < matinfos.Count; i++)
                {
                    if (matinfos[i].Guid.Length >= 5)
                    {
                        bool isSameGuid = false;
                        //筛掉guid重复的，再去下载
                        for (int j = 0; j < guids.Count; j++)
                        {
                            if (guids[j].Equals(matinfos[i].Guid))
                            {
                                isSameGuid = true;
                                break;
                            }
                        }
                        if (!isSameGuid)
                        {
                            guids.Add(matinfos[i].Guid);
                        }
                    }
                }
                if (guids.Count > 0)
                {
                    StartCoroutine(DownloadTileMatResource(guid, guids));
                    OnClickFloorItemOprations(imgUrl);
                }
            }
            else
            {
                TSingleton<UIHelper>.Instance().LogMessage(info.Title + ": 详情请求失败！", MessageColor.Black);
            }
        }
        /// <summary>
        /// Downloads each material in turn, skipping files that are already local and not flagged
        /// for update. A failed download reports -1 and stops. A failed info request stops without
        /// a report. Otherwise 100 is sent exactly once: right after the last file downloads, or
        /// after the loop when the last file was skipped.
        /// </summary>
        IEnumerator DownloadTileMatResource(string tileGuid,List<string> guids)
        {
            for (int i = 0; i < guids.Count; ++i)
            {
                DownloadResInfo downloadResInfo = DownloadResInfo.PostRequestDownloadResInfo(guids[i]);
                yield return new AsyncNetOp(downloadResInfo);
                if (!downloadResInfo.IsUploadSuccess())
                    yield break;
                MinoLix.DatabaseTableObj.Resource lpRes = TSingleton<ResourceManager>.Instance().GetResourcesByGuid(guids[i]);
                if (lpRes == null || !System.IO.File.Exists(lpRes.GetAssetPathByLevel()) || downloadResInfo.TrySetUpdate(lpRes))
                {
                    DownloadRes downloader = DownloadRes.PostDowloadRes(downloadResInfo.GetResource(), "");
                    yield return new AsyncNetOp(downloader);
                    if (!downloader.IsDownloadSuccess())
                    {
                        CallDownloadSchedule(tileGuid, -1);
                        yield break;
                    }
                    if (i == guids.Count - 1)
                    {
                        CallDownloadSchedule(tileGuid, 100);
                        yield break;
                    }
                }
            }
            CallDownloadSchedule(tileGuid, 100);
        }
        /// <summary>
        /// Calls the page's JavaScript downloadSchedule with the guid and a progress value. This
        /// file sends -1 for an error, 0 when the file is missing or needs an update, 100 when
        /// ready, and the raw downloader result on one path.
        /// </summary>
        public void CallDownloadSchedule(string guid, int progress)
        {
            CallFunction("downloadSchedule",guid,progress);
        }
        /// <summary>
        /// A style with no materials counts as not local. Every material needs a resource record
        /// and a file on disk.
        /// </summary>
        bool CheckLocalExits(TileStyleInfo info)
        {
            if (!info.TileData.MatData.HasMat)
            {
                return false;
            }
            for (int i = 0; i < info.TileData.MatData.MatInfos.Count; i++)
            {
                var matinfo = info.TileData.MatData.MatInfos[i];
                var res= TSingleton<ResourceManager>.Instance().GetResourcesByGuid(matinfo.Guid);
                if (res == null || !System.IO.File.Exists(res.GetAssetPathByLevel()))
                {
                    return false;
                }
            }
            return true;
        }
        IEnumerator UpdateResInfo(string resGuid)
        {
            // Skips the check when the progress manager reports a value above -0.001 for the guid;
            // only a value below that, such as -1, lets the request run.
            float f=TSingleton<DownloadProgressManager>.Instance().GetResDowloadProgress(resGuid);
            if (f > -0.001f)
            {
                yield break;
            }
            DownloadResInfo downloader = DownloadResInfo.PostRequestDownloadResInfo(resGuid);
            yield return new AsyncNetOp(downloader);
            // The page is not called when the browser has not finished loading by the time the
            // response arrives.
            if (!m_Browser.IsLoaded)
            {
                yield break;
            }
            
            if (!downloader.IsUploadSuccess())//request error
            {
                CallDownloadSchedule(resGuid, -1);
                yield break;
            }
            
            var resource = TSingleton<ResourceManager>.Instance().GetResourcesByGuid(resGuid);
            if (resource==null|| !System.IO.File.Exists(resource.GetAssetPathByLevel()))
            {
                CallDownloadSchedule(resGuid,0);
                yield break;
            }
            // A local file that TrySetUpdate flags is reported as 0, the same as a missing file,
            // so the page offers a download again.
            if (downloader.TrySetUpdate(resource))
            {
                CallDownloadSchedule(resGuid ,0);
            }else
            {
                CallDownloadSchedule(resGuid, 100);
            }
        }
        /// <summary>
        /// Builds a TileStyleInfo from the page's JSON, with a local image path made from the URL's
        /// file name. Example: ".../pic.jpg?v=1" gives last segment "pic.jpg?v=1", split on '.'
        /// into "pic" and "jpg?v=1", then "jpg" before the '?', so the path is the style image
        /// folder plus "pic.jpg". Any exception, such as a bad field or a name without '.', is
        /// logged and gives null.
        /// </summary>
        public TileStyleInfo GetTileStyleInfo(string strRecieve)
        {
            try
            {
                JsonData valueJd = LitJson.JsonMapper.ToObject(strRecieve);
                TileStyleInfo infoItem = new TileStyleInfo();
                infoItem.Guid = valueJd["guid"].ToString();
                infoItem.Title = valueJd["title"].ToString();
                infoItem.ImgUrl = valueJd["img"].ToString();
                infoItem.BrandId = valueJd["brand"].ToString();
                infoItem.StyleId = valueJd["style"].ToString();
                infoItem.Ext = valueJd["ext"].ToString();
                string[] splits = infoItem.ImgUrl.Split('/');
                string[] split = splits[splits.Length - 1].Split('.');
                string[] sp = split[1].Split('?');
                    string imgPath = IOPath.Combine(TSingleton<UserHelper>.Instance().GetTileStyleImagePath(), split[0] + "." + sp[0]);
                infoItem.ImgPath = imgPath;
                return infoItem;
            }
            catch(System.Exception e)
            {
                Debug.LogError("GetTileStyleInfo::  " + e.Message);
            }
            return null;
        }
        #endregion
        /// <summary>
        /// Called from OnHide so the big image panel is closed whenever this page is hidden.
        /// </summary>
        public void HideBigImg()
        {
            m_bigImgWebPanel.HideBigImg();
        }
    }
}
