/*
 * Builds and drives the two side-panel columns of the editor, one for the 2D drawing mode and one
 * for the 3D editing mode. InitLoadSidePanelCtrlView fetches each view from UIController and wraps
 * the 2D and 3D containers in SidePanelCtrl instances. It registers the panel views under titles,
 * hides the 3D container and attaches the fast-material view inside the house-setting view. After
 * that, the state-entry methods resize the shared WindoorWebView and append it to the matching
 * column. The remaining methods forward show, title, size and state requests, keyed by view type,
 * to the 2D or 3D controller.
 */
using MinoLix.Core;
using MinoLix.Draw2D;
using MinoLix.Edit3D;
using MinoLix.Game;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.GoodsContextMenu;
using MinoLix.LightsEdit;
using MinoLix.RenderView;
using MinoLix.Setting;
using MinoLix.UIMgr;
using MinoLix.WebPage;
using LitJson;
using UnityEngine;

namespace MinoLix.SidePanel
{
    /// <summary>
    /// A single instance reached through TSingleton. InitLoadSidePanelCtrlView has to run before
    /// the other methods, because the controller fields stay null until then.
    /// </summary>
    class SidePanelMgr : TSingleton<SidePanelMgr>
    {
        SidePanelCtrl m_Draw2DPanleCtrl;
        SidePanelCtrl m_Edit3DPanelCtrl;
        SidePanel2DCtrlView m_Draw2DPanleCtrlView;
        SidePanel3DCtrlView m_Edit3DPanelCtrlView;

        public void InitLoadSidePanelCtrlView()
        {
            m_Draw2DPanleCtrlView = UIController.Instance().GetView<SidePanel2DCtrlView>();
            m_Edit3DPanelCtrlView = UIController.Instance().GetView<SidePanel3DCtrlView>();

            // Both controllers get the same (0, -60) vector, and every panel registered below uses
            // (0, -40).
            m_Draw2DPanleCtrl = new SidePanelCtrl(new Vector2(0, -60), m_Draw2DPanleCtrlView);
            m_Edit3DPanelCtrl = new SidePanelCtrl(new Vector2(0, -60), m_Edit3DPanelCtrlView);
            // Only the 3D container is hidden here, so the 2D column is the one visible right
            // after initialization.
            m_Edit3DPanelCtrlView.gameObject.SetActive(false);

            // 2d                                                 
            Draw2DGlobalView pDraw2DGlobalView = UIController.Instance().GetView<Draw2DGlobalView>();
            // Each call registers one view under a visible title. SidePanelType.Single is used for
            // every panel except the render task panel, which is registered as Double.
            m_Draw2DPanleCtrl.InitLoadSidePanel("全局", new Vector2(0, -40), SidePanelType.Single, pDraw2DGlobalView);

            WallEditView pWallEditView = UIController.Instance().GetView<WallEditView>();
            m_Draw2DPanleCtrl.InitLoadSidePanel("墙体", new Vector2(0, -40), SidePanelType.Single, pWallEditView);

            WallHoleView pWallHoleView = UIController.Instance().GetView<WallHoleView>();
            m_Draw2DPanleCtrl.InitLoadSidePanel("墙洞", new Vector2(0, -40), SidePanelType.Single, pWallHoleView);

            WinDoorEditView pWinDoorEditView = UIController.Instance().GetView<WinDoorEditView>();
            m_Draw2DPanleCtrl.InitLoadSidePanel("门窗", new Vector2(0, -40), SidePanelType.Single, pWinDoorEditView);

            RailEditView pRailEditView = UIController.Instance().GetView<RailEditView>();
            m_Draw2DPanleCtrl.InitLoadSidePanel("栏杆", new Vector2(0, -40), SidePanelType.Single, pRailEditView);

            PillarEditView pPillarEditView = UIController.Instance().GetView<PillarEditView>();
            m_Draw2DPanleCtrl.InitLoadSidePanel("柱子", new Vector2(0, -40), SidePanelType.Single, pPillarEditView);

            FlueEditView pFlueEditView = UIController.Instance().GetView<FlueEditView>();
            m_Draw2DPanleCtrl.InitLoadSidePanel("烟道", new Vector2(0, -40), SidePanelType.Single, pFlueEditView);

            StairBaseEditView pStairBaseEditView = UIController.Instance().GetView<StairBaseEditView>();
            m_Draw2DPanleCtrl.InitLoadSidePanel("楼梯", new Vector2(0, -40), SidePanelType.Single, pStairBaseEditView);

            HouseSettingView view_houseSetting = UIController.Instance().GetView<HouseSettingView>();
            m_Draw2DPanleCtrl.InitLoadSidePanel("地面", new Vector2(0, -40), SidePanelType.Single, view_houseSetting);

            // fast material list
            AttachFastMaterialView();

            // 3d                                             
            Edit3DSettingView pEdit3DSettingView = UIController.Instance().GetView<Edit3DSettingView>();
            m_Edit3DPanelCtrl.InitLoadSidePanel("设置", new Vector2(0, -40), SidePanelType.Single, pEdit3DSettingView);

            MiniMapView pMiniMapView = UIController.Instance().GetView<MiniMapView>();
            // The mini map is registered with an empty title, and its title area is then sized to
            // (0, 32) through the same view type.
            m_Edit3DPanelCtrl.InitLoadSidePanel("", new Vector2(0, -40), SidePanelType.Single, pMiniMapView);
            m_Edit3DPanelCtrl.SetSidePanelTitleSize(pMiniMapView.GetType(), new Vector2(0, 32));
            // The view's IsDrawCamera member is registered as a scale listener for this panel
            // type; the area light and spot light panels are wired the same way below.
            m_Edit3DPanelCtrl.AddSidePanelItemScaleListener(pMiniMapView.GetType(),pMiniMapView.IsDrawCamera);

            GoodsContextMenuView pGoodContextMenuView = UIController.Instance().GetView<GoodsContextMenuView>();
            m_Edit3DPanelCtrl.InitLoadSidePanel("物品操作", new Vector2(0, -40), SidePanelType.Single, pGoodContextMenuView);

            GroupContextMenuView pGroupContextMenuView = UIController.Instance().GetView<GroupContextMenuView>();
            m_Edit3DPanelCtrl.InitLoadSidePanel("组操作", new Vector2(0, -40), SidePanelType.Single, pGroupContextMenuView);

            RenderSettingView pRenderSetting = UIController.Instance().GetView<RenderSettingView>();
            m_Edit3DPanelCtrl.InitLoadSidePanel("渲染设置", new Vector2(0, -40), SidePanelType.Single, pRenderSetting);

            RenderCameraSettingView pRenderCameraSettingView = UIController.Instance().GetView<RenderCameraSettingView>();
            m_Edit3DPanelCtrl.InitLoadSidePanel("相机设置", new Vector2(0, -40), SidePanelType.Single, pRenderCameraSettingView);

            RenderTaskPanelView pRenderTaskPanelView = UIController.Instance().GetView<RenderTaskPanelView>();
            m_Edit3DPanelCtrl.InitLoadSidePanel("渲染任务", new Vector2(0, -40), SidePanelType.Double, pRenderTaskPanelView);

            AreaLightPanelView pAreaLightPanelView = UIController.Instance().GetView<AreaLightPanelView>();
            m_Edit3DPanelCtrl.InitLoadSidePanel("面光", new Vector2(0, -40), SidePanelType.Single, pAreaLightPanelView);
            m_Edit3DPanelCtrl.AddSidePanelItemScaleListener(pAreaLightPanelView.GetType(), pAreaLightPanelView.IsDrawLightHandel);

            SpotLightPanelView pSpotLightPanelView = UIController.Instance().GetView<SpotLightPanelView>();
            m_Edit3DPanelCtrl.InitLoadSidePanel("聚光灯", new Vector2(0, -40), SidePanelType.Single, pSpotLightPanelView);
            m_Edit3DPanelCtrl.AddSidePanelItemScaleListener(pSpotLightPanelView.GetType(), pSpotLightPanelView.IsDrawLightHandel);

            PointLightPanelView pPointLightPanelView = UIController.Instance().GetView<PointLightPanelView>();
            m_Edit3DPanelCtrl.InitLoadSidePanel("点光", new Vector2(0, -40), SidePanelType.Single, pPointLightPanelView);

            SunLightPanelView pSunLightPanelView = UIController.Instance().GetView<SunLightPanelView>();
            m_Edit3DPanelCtrl.InitLoadSidePanel("太阳光", new Vector2(0, -40), SidePanelType.Single, pSunLightPanelView);

            LightsHeightPanelView pLightsHeightPanelView = UIController.Instance().GetView<LightsHeightPanelView>();
            m_Edit3DPanelCtrl.InitLoadSidePanel("高度", new Vector2(0, -40), SidePanelType.Single, pLightsHeightPanelView);

            // all use
            WindoorWebView view_Windoor = UIController.Instance().GetView<WindoorWebView>();
            // The same WindoorWebView instance is registered with both controllers, and the
            // state-entry methods later size it for each mode.
            m_Draw2DPanleCtrl.InitLoadSidePanel("门窗", new Vector2(0, -40), SidePanelType.Single, view_Windoor);
            m_Edit3DPanelCtrl.InitLoadSidePanel("门窗", new Vector2(0, -40), SidePanelType.Single, view_Windoor);
        }

        /// <summary>
        /// Moves the fast-material view under the house-setting view and stretches it to fill that
        /// parent: anchors span 0 to 1, offsets are zero and the pivot is centered.
        /// </summary>
        void AttachFastMaterialView()
        {
            HouseSettingView pHouseSettingView = UIController.Instance().GetView<HouseSettingView>();
            Component m_fastMatCom = UIController.Instance().GetView<FastMatWebView>();
            // SetParent with worldPositionStays true keeps the world transform, and the anchor and
            // offset settings below then override it.
            m_fastMatCom.transform.SetParent(pHouseSettingView.transform, true);
            RectTransform rT = m_fastMatCom.GetComponent<RectTransform>();
            rT.anchorMax = Vector2.one;
            rT.anchorMin = Vector2.zero;
            rT.pivot = new Vector2(0.5f, 0.5f);
            rT.anchoredPosition = Vector2.zero;
            rT.offsetMax = Vector2.zero;
            rT.offsetMin = Vector2.zero;
            // Keeping the world transform can leave a non-unit local scale, so the scale is reset
            // to one.
            m_fastMatCom.transform.localScale = Vector3.one;
        }

        public void OnEnterDraw2DState()
        {
            WindoorWebView view_windoorWeb = UIController.Instance().GetView<WindoorWebView>();
            // The size is set on the view first and read back after appending, and only its height
            // is reused: the panel item gets width 230 and whatever height the view then reports.
            view_windoorWeb.SetSize(new Vector2(230, 200));
            m_Draw2DPanleCtrl.AppendSidePanel(view_windoorWeb);
            Vector2 size = view_windoorWeb.GetSize();
            Set2DSidePanelItemSize(view_windoorWeb.GetType(), new Vector2(230, size.y));
        }

        public void OnEnterEdit3DState()
        {
            WindoorWebView view_windoorWeb = UIController.Instance().GetView<WindoorWebView>();
            // Same steps as the 2D entry, but with a view 320 high in the 3D column.
            view_windoorWeb.SetSize(new Vector2(230, 320));
            m_Edit3DPanelCtrl.AppendSidePanel(view_windoorWeb);
            Vector2 size = view_windoorWeb.GetSize();
            Set3DSidePanelItemSize(view_windoorWeb.GetType(), new Vector2(230, size.y));
        }

        /// <summary>
        /// Show或者隐藏2D侧边栏
        /// </summary>
        /// <param name="viewType"></param>
        /// <param name="isShow"></param>
        public void Show2DSidePanel(System.Type viewType, bool isShow)
        {
            // Panels are addressed by the view type they were registered with.
            m_Draw2DPanleCtrl.ShowSidePanel(viewType, isShow);
        }

        /// <summary>
        /// Show或者隐藏3D侧边栏
        /// </summary>
        /// <param name="viewType"></param>
        /// <param name="isShow"></param>
        public void Show3DSidePanel(System.Type viewType, bool isShow)
        {
            m_Edit3DPanelCtrl.ShowSidePanel(viewType, isShow);
        }

        /// <summary>
        /// 设置侧边栏显示的名字
        /// </summary>
        /// <param name="viewType"></param>
        /// <param name="name"></param>
        public void SetSidePanleTitieName(System.Type viewType, string name)
        {
            // Routes the call to the controller of the current editor state; in any state that is
            // neither Draw2DState nor ThreeDState, the title is left unchanged.
            if (TSingleton<StateManager>.Instance().GetCurState() is Draw2DState)
            {
                Set2DSidePanelTitleName(viewType, name);
            }
            else if (TSingleton<StateManager>.Instance().GetCurState() is ThreeDState)
            {
                Set3DSidePanelTitleName(viewType, name);
            }
        }

        public void Set2DSidePanelTitleName(System.Type viewType, string name)
        {
            m_Draw2DPanleCtrl.SetSidePanelItemTitleName(viewType, name);
        }

        public void Set3DSidePanelTitleName(System.Type viewType, string name)
        {
            m_Edit3DPanelCtrl.SetSidePanelItemTitleName(viewType, name);
        }

        /// <summary>
        /// 设置3D侧边栏显示的大小
        /// </summary>
        /// <param name="viewType"></param>
        /// <param name="size"></param>
        public void Set3DSidePanelItemSize(System.Type viewType, Vector2 size)
        {
            m_Edit3DPanelCtrl.SetSidePanelSize(viewType, size);
        }

        /// <summary>
        /// 设置2D侧边栏显示的大小
        /// </summary>
        /// <param name="viewType"></param>
        /// <param name="size"></param>
        public void Set2DSidePanelItemSize(System.Type viewType, Vector2 size)
        {
            m_Draw2DPanleCtrl.SetSidePanelSize(viewType, size);
        }

        /// <summary>
        /// 获取侧边栏显示状态
        /// </summary>
        /// <param name="viewType"></param>
        /// <returns></returns>
        public SidePanelScaleState Get2DSidePanelItemState(System.Type viewType)
        {
            // Only the 2D column can be queried; this class has no 3D counterpart.
            return m_Draw2DPanleCtrl.GetSidePanelState(viewType);
        }
    }
}
