/*
 * Shows a web page listing light groups and lets the user drag one from it into the scene. When
 * the page reports a click, the item's image URL and light-group JSON are stored, UI raycasts are
 * turned off, and a second small browser shows the image, which follows the mouse on every render
 * frame. While the drag is active, the mouse handlers report the event as theirs. A left release
 * raycasts from the mouse into the scene and, on a suitable hit, creates the group through an
 * undoable action. A right release cancels the drag.
 */
using UnityEngine;
using ZenFulcrum.EmbeddedBrowser;
using MinoLix.Core;
using MinoLix.Tool;
using MinoLix.ResManager;
using MinoLix.UIMgr;
using MinoLix.Game;
using Random = UnityEngine.Random;
using Newtonsoft.Json;
using UnityEngine.UI;
using MinoLix.Game.HouseManager;
using MinoLix.Network;
using MinoLix.DownloadMgr;
using MinoLix.DatabaseTableObj;
using MinoLix.Impl;
using MinoLix.CameraMgr;
using System;
using MinoLix.LightsEdit;
using MinoLix.HSAction;

namespace MinoLix.WebPage
{
    class EmLightGroupListWebView : WebView
    {
        [SerializeField] private GameObject m_CloseBtn;
        [SerializeField] private GameObject m_dragImgObj;

        /// <summary>
        /// Set only by BeginDragGoodsItem and cleared only by ClearDragData. While it is true,
        /// every mouse handler below returns true.
        /// </summary>
        private bool m_IsDragMove = false;              //正在拖拽
        private Browser m_dragImgBrowser;               //拖拽栏浏览器
        /// <summary>
        /// Taken from the page's click payload and passed unchanged to the create action on drop.
        /// It is not cleared after a drop or a cancel.
        /// </summary>
        private string m_HSLightGroupJson;              //光组json
        protected override void PostInit()
        {
            base.PostInit();

            m_dragImgBrowser = m_dragImgObj.GetComponent<Browser>();
            // The drag browser only shows an item image, so a failed load should not put the
            // browser's error page inside the drag icon.
            m_dragImgBrowser.IsShowErrorPage = false;
            UIEventListener.Get(m_CloseBtn).onClick = ClickCloseBtn;
        }

        public override string WebName
        {
            get { return "light_list_url"; }
        }

        protected override void PreShow()
        {
            base.PreShow();
            UpdateURL();
            SetPanelWidthAndHeight(PageInfo.PageSize);
        }

        public override void OnRenderUI()
        {
            // Runs every render frame. UpdateDragObjPos does nothing unless a drag is active.
            UpdateDragObjPos();   //拖拽图片跟随鼠标移动
        }
        
        //跳转灯光界面
        private void UpdateURL()
        {
            // AppliedRenderServer maps to 1 and Applied3dMaxVary to 2. Any other applied type
            // keeps the default of 1. For example, with 3dMax the URL becomes Url + "&type=2". The
            // '&' means the configured URL is expected to already carry a query string.
            int iType = 1;
            switch (TSingleton<House>.Instance().GetCurrentFloor().CurrentLightAppliedType)
            {
                case LightAppliedType.AppliedRenderServer:
                    iType = 1;
                    break;
                case LightAppliedType.Applied3dMaxVary:
                    iType = 2;
                    break;
            }
            PageInfo.CurrentUrl = PageInfo.Url + "&type=" + iType;
            LoadUrl(PageInfo.CurrentUrl);
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if (m_IsDragMove)
            {
                return true;
            }
            return false;
        }
       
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
                // A drop is tried here, but the drag state is cleared only when the raycast hits a
                // usable target. After a miss the image keeps following the mouse until a later
                // release hits or a right release cancels.
                EndDragGoodItem();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 右键按下
        /// </summary>
        public override bool OnRButtonDown(Vector3 pos)
        {
            if (m_IsDragMove)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 右键放开
        /// </summary>
        public override bool OnRButtonUp(Vector3 pos)
        {
            if (m_IsDragMove)
            {
                // A right release cancels the drag without creating anything.
                ClearDragData();
                return true;
            }
            return false;
        }

        private void SetPanelWidthAndHeight(Vector2 size)
        {
            //浏览器移动区域
            RectTransform rect = m_BrowserImgPanel.transform.parent.GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(size.x, size.y);
        }

        protected override void OnBrowserLoad(JSONNode obj)
        {
            base.OnBrowserLoad(obj);
        }

        /// <summary>
        /// 直接放置光组
        /// </summary>
        public void ClickLightGroupItem(JSONNode obj)
        {
            // Payload layout: index 1 is the image URL and index 2 is the light-group JSON. Index
            // 0 is not read here.
            string imgUrl = obj[1].Value.ToString();
            m_HSLightGroupJson = obj[2].Value.ToString();
            BeginDragGoodsItem(imgUrl);
        }
        
        private void ClickCloseBtn(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().ShowHSLightGroupListWebView(false);
        }

        /// <summary>
        /// 开始拖拽
        /// </summary>
        /// <param name="imgUrl"></param>
        private void BeginDragGoodsItem(string imgUrl)
        {
            // UI raycasting stays off for the whole drag and is turned back on only in
            // ClearDragData.
            TSingleton<UIController>.Instance().DisableUIRaycast();

            m_IsDragMove = true;

            // The image is positioned at the mouse before it is activated, so it never appears at
            // its old spot.
            m_dragImgObj.transform.position = Input.mousePosition;
            m_dragImgObj.SetActive(true);

            // The RawImage is enabled only in ShowDragImg, once the image URL has finished
            // loading.
            m_dragImgBrowser.Url = imgUrl;
            m_dragImgBrowser.WhenLoaded(ShowDragImg);
        }

        /// <summary>
        /// 结束拖动
        /// </summary>
        private void EndDragGoodItem()
        {
            HitResult rHitResult;
            Ray ray = TSingleton<CameraManager>.Instance().GetCamera().ScreenPointToRay(Input.mousePosition);
            if (HitCheck.HSRaycast(ray, out rHitResult, HitCheck.DefaultCheckedLayers))
            {
                // && binds tighter than ||, so this reads: (a polygon with a related object) or a
                // 3D object or a custom mesh.
                if (rHitResult.HitPolygon != null && rHitResult.HitPolygon.ObjRelated != null ||
                   rHitResult.HitObject3D != null || rHitResult.HitCustomMesh != null)
                {
                    LogicObject hitObject;
                    Vector3 offset;
                    Quaternion rotOffset;
                    // Works out the object that was hit and the position and rotation offsets. The
                    // create action needs all three.
                    MainGameLoop.Get().PressDragLightObjGroup(rHitResult, Vector3.one, out hitObject, out offset, out rotOffset);
                    var amt = ActionManager.Get(ActionType.AMT_Light2D);
                    // Begin and End bracket one undoable step on the AMT_Light2D manager. The
                    // argument order is offset, rotation offset, then group JSON, and End
                    // refreshes the lights edit view's undo/redo state.
                    LightObjGroupCreateAction act = amt.Begin<LightObjGroupCreateAction>(hitObject, new object[] { offset, rotOffset, m_HSLightGroupJson });
                    amt.End(TSingleton<UIController>.Instance().GetView<LightsEditView>().UpdateRedoUndo);
                    if (act != null)
                    {
                        // Once the action runs, the light layer list in LightsEditTopView is
                        // rebuilt.
                        act.m_ActionCall += InitHSLightLayer;
                    }
                    ClearDragData();
                }
            }
        }
        private void ClearDragData()
        {
            m_IsDragMove = false;   //关闭拖动
            HideDragImg();          //影藏拖拽栏
            TSingleton<UIController>.Instance().EnableUIRaycast();  //开启射线
        }

        //显示拖拽物品图片
        private void ShowDragImg()
        {
            m_dragImgObj.GetComponent<RawImage>().enabled = true;
        }
        //影藏拖拽栏
        private void HideDragImg()
        {
            // Both the RawImage and the object are turned off, so the next drag starts hidden
            // until its image loads.
            m_dragImgObj.GetComponent<RawImage>().enabled = false;
            m_dragImgObj.SetActive(false);
        }
        //拖拽控件移动
        private void UpdateDragObjPos()
        {
            if (m_IsDragMove && m_dragImgObj != null)
            {
                m_dragImgObj.transform.position = Input.mousePosition;
            }
        }

        private void InitHSLightLayer()
        {
           LightsEditTopView hSLightLayerView = TSingleton<UIController>.Instance().GetView<LightsEditTopView>();
            hSLightLayerView.InitLightLayer();
        }

        /// <summary>
        /// Forwards a page event to OnBrowserLoad, which here only runs the base handling.
        /// </summary>
        public void WebViewEvent(JSONNode obj)
        {
            OnBrowserLoad(obj);
        }
    }
}
