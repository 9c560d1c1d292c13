/*
 * Wires every canvas of the program's interface to its view type and model, and gives the rest of
 * the code one place to show, hide and prime those views. DoBindWork registers each view with
 * UIController under a canvas name, handing several related panels the model already bound to a
 * parent view so they read and write the same object. The Show helpers then look views up by type
 * and either toggle them through UIController.ShowView with a ShowManner, or route them through
 * SidePanelMgr's 2D or 3D side panels, often filling a view's data first. The Log helpers push
 * text into the HUD model. SetResolution resizes the window and starts a coroutine that waits for
 * the new size before re-laying menus and reloading web views.
 */
using MinoLix.Core;
using MinoLix.CameraMgr;
using MinoLix.Draw2D;
using MinoLix.Game;
using MinoLix.Game.State;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.Utility;
using MinoLix.WebPage;
using MinoLix.WallFace;
using MinoLix.SidePanel;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MinoLix.LightsEdit;
using MinoLix.GoodsContextMenu;
using MinoLix.DropCeilings;
using MinoLix.RightMenu;
using MinoLix.MainBar;

namespace MinoLix.Tool {
    /// <summary>
    /// Held as a single shared instance through TSingleton, so callers reach it as
    /// TSingleton&lt;UIHelper&gt;.Instance() and every helper works against the same UIController
    /// and SidePanelMgr singletons.
    /// </summary>
    class UIHelper : TSingleton<UIHelper> {

        /// <summary>
        /// Must run before any Show helper, since those look views and models up by type through
        /// UIController. InitMainUI comes first, then each Bind pairs a view type with the canvas
        /// name it controls and a model, or null for views bound without one. The order inside
        /// matters: a call that passes GetModel&lt;X&gt;() must come after the Bind of X, or it
        /// would fetch before X has a model.
        /// </summary>
        public void DoBindWork() {
            TSingleton<UIController>.Instance().InitMainUI();
            TSingleton<UIController>.Instance().Bind<MinoLix.MessageBox.MessageBoxView>("MessageBoxCanvas", new MinoLix.MessageBox.MessageBoxModel());
            TSingleton<UIController>.Instance().Bind<TipsView>("TipsCanvas", new TipsModel());
            TSingleton<UIController>.Instance().Bind<MinoLix.LoginUI.LoginView>("LoginCanvas", new MinoLix.LoginUI.LoginModel());
            TSingleton<UIController>.Instance().Bind<MinoLix.MainBar.MainBarView>("MainBarCanvas", new MainBarModel());
            // Binds Draw2DView with a new Draw2DModel; the 2D editing panels bound on the
            // following lines, and later Draw2DMenuView and FastMatWebView, are handed whatever
            // GetModel<Draw2DView>() returns instead of a model of their own.
            TSingleton<UIController>.Instance().Bind<Draw2DView>("Draw2DCanvas", new Draw2DModel());
            TSingleton<UIController>.Instance().Bind<DrawRectModelView>("DrawRectModelCanvas", TSingleton<UIController>.Instance().GetModel<Draw2DView>());
            TSingleton<UIController>.Instance().Bind<WallEditView>("Wall2DPanel", TSingleton<UIController>.Instance().GetModel<Draw2DView>());
            TSingleton<UIController>.Instance().Bind<Draw2DGlobalView>("2DGlobalPanel", TSingleton<UIController>.Instance().GetModel<Draw2DView>());
            TSingleton<UIController>.Instance().Bind<WinDoorEditView>("WindoorPanel", TSingleton<UIController>.Instance().GetModel<Draw2DView>());
            TSingleton<UIController>.Instance().Bind<WallHoleView>("WallHolePanel", TSingleton<UIController>.Instance().GetModel<Draw2DView>());

            TSingleton<UIController>.Instance().Bind<RailEditView>("RailEditPanel", TSingleton<UIController>.Instance().GetModel<Draw2DView>());
            TSingleton<UIController>.Instance().Bind<PillarEditView>("PillarEditPanel", TSingleton<UIController>.Instance().GetModel<Draw2DView>());
            TSingleton<UIController>.Instance().Bind<FlueEditView>("FlueEditPanel", TSingleton<UIController>.Instance().GetModel<Draw2DView>());
            TSingleton<UIController>.Instance().Bind<StairBaseEditView>("StairBasePanel", TSingleton<UIController>.Instance().GetModel<Draw2DView>());
            TSingleton<UIController>.Instance().Bind<DrawLineModelView>("DrawLineModelCanvas", TSingleton<UIController>.Instance().GetModel<Draw2DView>());
            // Views bound with null, such as this one and many web pages below, are registered
            // without a model; their helpers pass data by calling methods on the view, as
            // ShowHouseImgAreaSelectView does with SetImgPath.
            TSingleton<UIController>.Instance().Bind<HouseInfoEditorView>("HouseInfoCanvas", null);
            TSingleton<UIController>.Instance().Bind<Draw2DMenuView>("Draw2DMenuCanvas", TSingleton<UIController>.Instance().GetModel<Draw2DView>());
            TSingleton<UIController>.Instance().Bind<MinoLix.ImportImage.ImportImageView>("ImportImageCanvas", new MinoLix.ImportImage.ImportImageModel());
            TSingleton<UIController>.Instance().Bind<MinoLix.ImportImage.HouseImgAreaSelectView>("HouseImgAreaSelectCanvas", null);

            // Edit3DView's model is bound here so that Edit3DSettingView and MiniMapView on the
            // next lines can be handed the same model through GetModel<Edit3DView>().
            TSingleton<UIController>.Instance().Bind<MinoLix.Edit3D.Edit3DView>("Edit3DCanvas", new MinoLix.Edit3D.Edit3DModel());
            TSingleton<UIController>.Instance().Bind<MinoLix.Edit3D.Export3DmaxWebView>("Export3DmaxWebView", null);
            TSingleton<UIController>.Instance().Bind<MinoLix.Edit3D.Edit3DSettingView>("3DSettingPanel", TSingleton<UIController>.Instance().GetModel<MinoLix.Edit3D.Edit3DView>());
            TSingleton<UIController>.Instance().Bind<MinoLix.Edit3D.MiniMapView>("MiniMapPanel", TSingleton<UIController>.Instance().GetModel<MinoLix.Edit3D.Edit3DView>());

            // RenderIn3DView is bound before its settings, camera settings and task panels, which
            // are handed the model it receives here.
            TSingleton<UIController>.Instance().Bind<MinoLix.RenderView.RenderIn3DView>("RenderIn3DCanvas", new MinoLix.RenderView.RenderIn3DModel());
            TSingleton<UIController>.Instance().Bind<MinoLix.RenderView.RenderSettingView>("RenderSettingPanel", TSingleton<UIController>.Instance().GetModel<MinoLix.RenderView.RenderIn3DView>());
            TSingleton<UIController>.Instance().Bind<MinoLix.RenderView.RenderCameraSettingView>("CameraRenderSettingPanel", TSingleton<UIController>.Instance().GetModel<MinoLix.RenderView.RenderIn3DView>());
            TSingleton<UIController>.Instance().Bind<MinoLix.RenderView.RenderTaskPanelView>("RenderTaskPanel", TSingleton<UIController>.Instance().GetModel<MinoLix.RenderView.RenderIn3DView>());

            TSingleton<UIController>.Instance().Bind<GoodsContextMenuView>("GoodsContextPanel", new GoodsContextMenuModel());
            TSingleton<UIController>.Instance().Bind<GroupContextMenuView>("GroupContextPanel", null);
            // The house settings panel gets a fresh HouseSettingModel rather than the Draw2D
            // model, and ShowHouseSettingPanel later opens it as a 2D side panel.
            TSingleton<UIController>.Instance().Bind<Setting.HouseSettingView>("2DSettingPanel", new Setting.HouseSettingModel());// 2d顶部菜单设置
            TSingleton<UIController>.Instance().Bind<MinoLix.Edit3D.BluePrintInfoView>("BluePrintInfoCanvas", new MinoLix.Edit3D.BluePrintInfoModel());

            TSingleton<UIController>.Instance().Bind<HUD.HUDView>("HUDCanvas", new HUD.HUDModel());
            TSingleton<UIController>.Instance().Bind<DropCeilingEditView>("DropCeilingCanvas", new DropCeilingEditModel());
            TSingleton<UIController>.Instance().Bind<SimpleCeilingSettingView>("SimpleCeilingSettingCanvas", null);
            TSingleton<UIController>.Instance().Bind<RightMenuView>("RightMenuCanvas", null);
            TSingleton<UIController>.Instance().Bind<MinoLix.RenderView.RenderPictureView>("RenderPictureCanvas", null);
            TSingleton<UIController>.Instance().Bind<MinoLix.FloorTile.FloorToolEnterView>("FloorToolEnterCanvas", null);
            // FloorTileEditView receives its own FloorTileEditModel; FloorTileWebView further down
            // is bound with a separate new FloorTileEditModel, so the two views do not reach each
            // other through a shared model instance.
            TSingleton<UIController>.Instance().Bind<MinoLix.FloorTile.FloorTileEditView>("FloorTileEditCanvas", new MinoLix.FloorTile.FloorTileEditModel());
            TSingleton<UIController>.Instance().Bind<MinoLix.Draw2D.LengthInputView>("LengthInputCanvas", null);
            TSingleton<UIController>.Instance().Bind<MinoLix.Draw2D.LengthLabelView>("LengthLabelCanvas", null);
            TSingleton<UIController>.Instance().Bind<MinoLix.Setting.SettingView>("SettingViewCanvas", null);
            TSingleton<UIController>.Instance().Bind<WindoorWebView>("3DWindoorPanel", new MinoLix.Edit3D.WindoorListModel());

            TSingleton<UIController>.Instance().Bind<MinoLix.Edit3D.GoodItemDetailView>("GoodItemDetailCanvas", null);
            // A new Edit3DModel is created here, a different instance from the one bound to
            // Edit3DView above.
            TSingleton<UIController>.Instance().Bind<GoodsWebView>("GoodsWebCanvas", new MinoLix.Edit3D.Edit3DModel());
            TSingleton<UIController>.Instance().Bind<MinoLix.WebPage.UserCenterWebView>("UserCenterWebCanvas", null);
            TSingleton<UIController>.Instance().Bind<DesignNavWebView>("DesignNavWebCanvas", null);
            TSingleton<UIController>.Instance().Bind<MinoLix.LightsEdit.LightsEditView>("LightsEditCanvas", new LightsEditModel());
            TSingleton<UIController>.Instance().Bind<MinoLix.LightsEdit.LightsEditTopView>("LightsEditTopViewCanvas", new LightsEditTopViewModel());
            TSingleton<UIController>.Instance().Bind<AreaLightPanelView>("AreaLightPanel", null);
            TSingleton<UIController>.Instance().Bind<SpotLightPanelView>("SpotLightPanel", null);
            TSingleton<UIController>.Instance().Bind<PointLightPanelView>("PointLightPanel", null);
            TSingleton<UIController>.Instance().Bind<SunLightPanelView>("SunLightPanel", null);
            TSingleton<UIController>.Instance().Bind<LightsHeightPanelView>("LightsHeightPanel", null);
            TSingleton<UIController>.Instance().Bind<FloorTileWebView>("FloorTileWebCanvas", new MinoLix.FloorTile.FloorTileEditModel());
            TSingleton<UIController>.Instance().Bind<MinoLix.WebPage.RenderPicWebView>("RenderPicWebCanvas", null);
            TSingleton<UIController>.Instance().Bind<HouseModelWebView>("ReplaceHouseModelCanvas", null);
            TSingleton<UIController>.Instance().Bind<FastMatWebView>("FastMatPanel", TSingleton<UIController>.Instance().GetModel<Draw2DView>());
            TSingleton<UIController>.Instance().Bind<MinoLix.RenderView.CameraVisualView>("CameraAngleCanvas", null);
            TSingleton<UIController>.Instance().Bind<MinoLix.WebPage.CustomUrlWebView>("CustomUrlWebCanvas", null);
            TSingleton<UIController>.Instance().Bind<VrayLightSettingWebView>("VrayLightSettingWebCanvas", null);
            TSingleton<UIController>.Instance().Bind<VrayRendingSettingWebView>("VrayRendingSettingWebCanvas", null);
            TSingleton<UIController>.Instance().Bind<WallFaceToolEnterView>("WallFaceToolEnterCanvas", null);
            // WallFaceEditView and WallFaceLeftPanelWebView on the next line each get their own
            // new WallFaceEditModel instance.
            TSingleton<UIController>.Instance().Bind<WallFaceEditView>("WallFaceEditCanvas", new WallFaceEditModel());
            TSingleton<UIController>.Instance().Bind<MinoLix.WebPage.WallFaceLeftPanelWebView>("WallFaceLeftPanelWebCanvas", new WallFaceEditModel());
            TSingleton<UIController>.Instance().Bind<MinoLix.WebPage.HouseQuotationWebView>("HouseQuotationWebCanvas", null);
            TSingleton<UIController>.Instance().Bind<MinoLix.WebPage.WxLoginWebView>("WxLoginCanvas", null);
            TSingleton<UIController>.Instance().Bind<MinoLix.RenderView.FullScreenImgCheckView>("FullScreenImgCheckCanvas", null);
            TSingleton<UIController>.Instance().Bind<SystemOperationView>("SystemOperationCanvas", null);
            TSingleton<UIController>.Instance().Bind<MinoLix.SidePanel.SidePanel2DCtrlView>("SidePanel2DCanvas", null);
            TSingleton<UIController>.Instance().Bind<MinoLix.SidePanel.SidePanel3DCtrlView>("SidePanel3DCanvas", null);
            TSingleton<UIController>.Instance().Bind<MinoLix.MainBar.AlertImgView>("MainBarAlertImgCanvas", null);
            TSingleton<UIController>.Instance().Bind<AlertSubPanelView>("AlertSubPanelCanvas", null);
            TSingleton<UIController>.Instance().Bind<MinoLix.Mask.MaskView>("MaskCanvas", null);
            TSingleton<UIController>.Instance().Bind<MinoLix.Edit3D.DropCeilingPreview3DView>("DropCeilingPreviewCanvas", null);
            TSingleton<UIController>.Instance().Bind<MinoLix.WebPage.DropCeilWebView>("DropCeilWebCanvas", null);
            TSingleton<UIController>.Instance().Bind<MinoLix.WebPage.DropCeilPreviewWebView>("DropCeilPreviewWebCanvas", null);
            TSingleton<UIController>.Instance().Bind<MinoLix.WebPage.AutoSaveWebView>("AutoSaveWebCanvas", null);
            TSingleton<UIController>.Instance().Bind<MinoLix.WebPage.RenderPriceWebView>("RenderPriceWebCanvas", null);
            TSingleton<UIController>.Instance().Bind<MinoLix.Edit3D.HouseModifyView>("HouseModifyCanvas", null);
            TSingleton<UIController>.Instance().Bind<MinoLix.WebPage.ObjectGroupUploadWebView>("ObjectGroupUploadWebCanvas", null);
            TSingleton<UIController>.Instance().Bind<MinoLix.WebPage.EmLightObjGroupUploadWebView>("HSLightObjGroupUploadWebCanvas", null);
            TSingleton<UIController>.Instance().Bind<MinoLix.WebPage.EmLightGroupListWebView>("HSLightGroupListWebViewCanvas", null);
            TSingleton<UIController>.Instance().Bind<GeneralWebView>("GeneralWebCanvas", null);

            // Runs last, after every view, including SidePanel2DCtrlView and SidePanel3DCtrlView,
            // has been bound, so the side panel manager's load step finds them registered.
            TSingleton<SidePanelMgr>.Instance().InitLoadSidePanelCtrlView();
        }
        //Show and Hide for canvas begin
        public void SetViewPosition<T>(Vector2 vPos) where T : ViewPresenter {
            // Thin pass-through to UIController; T is limited to ViewPresenter types, and
            // ShowDraw2DMenuView uses it to place the context menu.
            TSingleton<UIController>.Instance().SetViewPosition<T>(vPos);
        }

        /// <summary>
        /// 显示或隐藏登录界面
        /// </summary>
        public void ShowLogin(bool bShow) {
            // Together with ShowMainBar, the only helpers here that use ShowManner.Old.
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.LoginUI.LoginView), bShow, ShowManner.Old);
        }

        /// <summary>
        /// 显示或隐藏以2d方式绘制界面
        /// </summary>
        /// <param name="bShow"></param>
        public void ShowDraw2D(bool bShow) {
            // Uses ShowManner.Module, the same manner used by the other full mode views such as
            // Edit3DView, RenderIn3DView, LightsEditView, DropCeilingEditView and
            // FloorTileEditView.
            TSingleton<UIController>.Instance().ShowView(typeof(Draw2DView), bShow, ShowManner.Module);
        }
        public void ShowHouseInfoEditorView(bool bShow) {
            TSingleton<UIController>.Instance().ShowView(typeof(HouseInfoEditorView), bShow, ShowManner.New);
        }

        public void ShowGoodItemDetailView(bool bShow) {
            // Shown with ShowManner.Leave, like most of the small overlay panels and web pages in
            // this class.
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.Edit3D.GoodItemDetailView), bShow, ShowManner.Leave);
        }

        public void ShowDrawRectModelBox(bool bShow) {
            TSingleton<UIController>.Instance().ShowView(typeof(DrawRectModelView), bShow, ShowManner.Leave);
        }
        public void ShowSuspendCelling(bool bShow) {
            // Despite the name, it toggles DropCeilingEditView, the view that AdjustMenuSpacing
            // resizes while in DropCeilingEditState.
            TSingleton<UIController>.Instance().ShowView(typeof(DropCeilingEditView), bShow, ShowManner.Module);
        }

        public void ShowCeilingLampEditView(bool bShow) {
            TSingleton<UIController>.Instance().ShowView(typeof(SimpleCeilingSettingView), bShow, ShowManner.Leave);
        }
        /// <summary>
        /// 显示或隐藏编辑地砖界面
        /// </summary>
        public void ShowFloorTileEditView(bool bShow) {
            // Module manner, matching the floor tool entry view opened by ShowFloorToolEnterView.
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.FloorTile.FloorTileEditView), bShow, ShowManner.Module);
        }

        /// <summary>
        /// 显示或隐藏地砖网页界面
        /// </summary>
        public void ShowFloorTileWebView(bool bShow) {
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.WebPage.FloorTileWebView), bShow, ShowManner.Leave);
        }

        /// <summary>
        /// 显示或隐藏地面工具选择界面
        /// </summary>
        public void ShowFloorToolEnterView(bool bShow) {
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.FloorTile.FloorToolEnterView), bShow, ShowManner.Module);
        }

        /// <summary>
        /// 显示或隐藏墙面工具选择界面
        /// </summary>
        public void ShowWallFaceToolEnterView(bool bShow) {
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.WallFace.WallFaceToolEnterView), bShow, ShowManner.Module);
        }

        /// <summary>
        /// 显示或隐藏原始墙面样式设置界面
        /// </summary>
        public void ShowWallFaceEditView(bool bShow) {
            // The wall face tools follow the floor tile pattern: the entry view and the edit view
            // use Module, while the side web page uses Leave.
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.WallFace.WallFaceEditView), bShow, ShowManner.Module);
        }

        /// <summary>
        /// 原始墙面左边窗口
        /// </summary>
        /// <param name="bShow"></param>
        public void ShowWallFaceLeftPanelWebView(bool bShow) {
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.WebPage.WallFaceLeftPanelWebView), bShow, ShowManner.Leave);
        }
        public void ShowHouseQuotationWebView(bool bShow) {
            // Shows or hides the quotation page, then sets minimap camera drawing to the inverse
            // of bShow: showing the page stops the minimap camera and hiding it restores drawing.
            // ShowUserCenterWebView, ShowPanoramaListWebView and ShowFullScreenImgCheckView repeat
            // this pairing.
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.WebPage.HouseQuotationWebView), bShow, ShowManner.New);
            TSingleton<UIController>.Instance().GetView<MinoLix.Edit3D.MiniMapView>().SetDrawCamera(bShow==false);
        }

        /// <summary>
        /// 显示或隐藏主工具栏界面
        /// </summary>
        public void ShowMainBar(bool bShow) {
            // The main toolbar; SetResolution's coroutine later asks this view to rebuild its
            // toolbar after a window resize.
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.MainBar.MainBarView), bShow, ShowManner.Old);
        }
        public void ShowRenderIn3DView(bool bShow) {
            // Shows the render module, then applies the same flag to the render task panel,
            // minimap, render settings and camera settings side panels, so a single call opens or
            // closes the whole render layout together.
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.RenderView.RenderIn3DView), bShow, ShowManner.Module);
            RenderTaskPanelView(bShow);
            ShowMiniMapView(bShow);
            ShowRenderSettingView(bShow); ShowRenderCameraSettingView(bShow);
        }
        public void ShowDropCeilingPreview3DView(bool bShow) {
            // The ceiling preview reuses the minimap side panel; hiding the preview also hides the
            // minimap.
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.Edit3D.DropCeilingPreview3DView), bShow, ShowManner.Module);
            ShowMiniMapView(bShow);
        }
        public void ShowRenderSettingView(bool bShow) {
            // Render settings live in the 3D side panel, so they go through
            // SidePanelMgr.Show3DSidePanel by type instead of UIController.ShowView.
            TSingleton<MinoLix.SidePanel.SidePanelMgr>.Instance().Show3DSidePanel(typeof(MinoLix.RenderView.RenderSettingView), bShow);
        }
        public void ShowRenderCameraSettingView(bool bShow) {
            TSingleton<MinoLix.SidePanel.SidePanelMgr>.Instance().Show3DSidePanel(typeof(MinoLix.RenderView.RenderCameraSettingView), bShow);
        }

        public void RenderTaskPanelView(bool bShow) {
            TSingleton<MinoLix.SidePanel.SidePanelMgr>.Instance().Show3DSidePanel(typeof(MinoLix.RenderView.RenderTaskPanelView), bShow);
        }

        /// <summary>
        /// 显示或隐藏渲染图片界面
        /// </summary>
        public void ShowRenderPictureView(bool bShow) {
            // Shown with ShowManner.New, like the message box, tips and other popups.
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.RenderView.RenderPictureView), bShow, ShowManner.New);
        }

        /// <summary>
        /// 显示普通报价图片界面
        /// </summary>
        public void ShowNormalPicView(bool bShow, string url = null, string title = null, int width = 0, int height = 0) {
            TSingleton<UIController>.Instance().GetView<RenderPicWebView>();
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.WebPage.RenderPicWebView), bShow, ShowManner.Leave);
        }

        /// <summary>
        /// 渲染报价网页界面
        /// </summary>
        public void ShowRenderPriceWebView(bool bShow, RenderTask task = null, int num = 0, System.Action<bool> callback = null)
        {
            // When showing, the page is given the render task, count and callback before it
            // becomes visible; when hiding, Init is skipped, so the page keeps whatever it was
            // last given until the next show.
            var pricePage = TSingleton<UIController>.Instance().GetView<RenderPriceWebView>();
            if (bShow == true)
            { pricePage.Init(task, num, callback); }
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.WebPage.RenderPriceWebView), bShow, ShowManner.Leave);
        }

        /// <summary>
        /// 显示机位视角界面
        /// </summary>
        public void ShowCameraVisualView(bool bShow) {
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.RenderView.CameraVisualView), bShow, ShowManner.Leave);
        }

        /// <summary>
        /// 显示3D模式界面
        /// </summary>
        public void ShowEdit3D(bool bShow) {
            // Entering 3D mode toggles the Edit3D module together with the minimap and 3D settings
            // side panels, all with the same flag.
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.Edit3D.Edit3DView), bShow, ShowManner.Module);
            ShowMiniMapView(bShow);
            ShowEdit3DSeting(bShow);

        }
        public void ShowExport3DmaxView(bool bShow) {
            // The 3ds Max export page is bound under the Edit3D namespace but opened with the New
            // manner.
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.Edit3D.Export3DmaxWebView), bShow, ShowManner.New);
        }

        /// <summary>
        /// 显示3D设置界面
        /// </summary>
        public void ShowEdit3DSeting(bool bShow) {
            // Used both on its own and from ShowEdit3D; it routes to the 3D side panel like the
            // other 3D settings panels.
            TSingleton<MinoLix.SidePanel.SidePanelMgr>.Instance().Show3DSidePanel(typeof(MinoLix.Edit3D.Edit3DSettingView), bShow);
        }
        public void ShowMiniMapView(bool bShow) {
            TSingleton<MinoLix.SidePanel.SidePanelMgr>.Instance().Show3DSidePanel(typeof(MinoLix.Edit3D.MiniMapView), bShow);
        }

        /// <summary>
        /// 显示灯光编辑界面
        /// </summary>
        public void ShowLightsEdit(bool bShow) {
            // Lighting edit mode also shows or hides the minimap, like the 3D and render modes.
            TSingleton<UIController>.Instance().ShowView(typeof(LightsEditView), bShow,ShowManner.Module);
            ShowMiniMapView(bShow);
        }

        /// <summary>
        /// 显示灯光编辑的俯视界面
        /// </summary>
        public void ShowLightsEditTopView(bool bShow) {
            // The top-down lighting view is a Leave overlay and is toggled separately from
            // ShowLightsEdit.
            TSingleton<UIController>.Instance().ShowView(typeof(LightsEditTopView), bShow,ShowManner.Leave);
        }

       

        public void ShowRightMenuView(bool bShow) {
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.RightMenu.RightMenuView), bShow,ShowManner.Leave);
        }

        public void ShowSettingView(bool bShow)
        {
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.Setting.SettingView), bShow,ShowManner.New);
        }

        public void ShowHouseSettingPanel(bool bShow)
        {
            // House settings open in the 2D side panel, the same container as the wall, door,
            // rail, pillar, flue, stair and hole editors.
            TSingleton<SidePanelMgr>.Instance().Show2DSidePanel(typeof(Setting.HouseSettingView), bShow);
        }
        public void ShowFastMatWebView(bool bShow)
        {
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.WebPage.FastMatWebView), bShow,ShowManner.Leave);
        }
        public void ShowAutoSaveWebView(bool bShow) {
            // The auto save page is the only web page here opened through a dedicated helper with
            // ShowManner.New besides the quotation, upload and group upload pages.
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.WebPage.AutoSaveWebView), bShow,ShowManner.New);
        }
        /// <summary>
        /// 显示消息盒子
        /// </summary>
        public void ShowMessageBox(string title, string content, MinoLix.MessageBox.MessageBoxStyle eStyle, UIEventListener.VoidDelegate onSubmit, bool bShowCloseBtn = true) {
            // Convenience overload that forwards a null state object to the full overload below.
            ShowMessageBox(title, content, eStyle, onSubmit, null, bShowCloseBtn);
        }
        
        public void ShowMessageBox(string title, string content, MinoLix.MessageBox.MessageBoxStyle eStyle, UIEventListener.VoidDelegate onSubmit, object state, bool bShowCloseBtn = true) {
            // The box is made visible first, then the close button is set and the model is filled,
            // with the type always forced to MB_TYPE_CUSTOM. PostChanged is called last so the
            // view picks up all six fields at once. If the model is not a MessageBoxModel, the as
            // cast yields null and the box is shown without new text.
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.MessageBox.MessageBoxView), true, ShowManner.New); //强制弹出MessageBox
            TSingleton<UIController>.Instance().GetView<MinoLix.MessageBox.MessageBoxView>().ShowCloseBtn(bShowCloseBtn);
            var model = TSingleton<UIController>.Instance().GetModel<MinoLix.MessageBox.MessageBoxView>() as MinoLix.MessageBox.MessageBoxModel;
            if (model != null) {
                model.MgbStyle = eStyle;
                model.MgbType = MinoLix.MessageBox.MessageBoxType.MB_TYPE_CUSTOM;
                model.Title = title;
                model.Content = content;
                model.Submit = onSubmit;
                model.State = state;
                model.PostChanged();
            }
        }
        public void ShowMessageBox(bool bShow) {
            // Uses ShowManner.New for both showing and hiding, while HideMessageBox below hides
            // the same view with ShowManner.Leave.
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.MessageBox.MessageBoxView), bShow, ShowManner.New); //强制弹出MessageBox
        }
        public void ShowTipsCavas(TipsInfo tips) {
            // Stores the tips on the TipsView model before the canvas is shown. When Unity reports
            // no main camera, the camera of the NormalLook controller is enabled first, and only
            // then is the tips canvas made visible.
            TipsModel model = TSingleton<UIController>.Instance().GetModel<TipsView>() as TipsModel;
            model.TipsInfo = tips;
            if (Camera.main == null) {
                TSingleton<CameraManager>.Instance().GetCtrl(CameraState.NormalLook).CameraEnabled(true);
            }
            ShowTipsCavas(true);
        }
        public void ShowTipsCavas(bool bShow) {
            TSingleton<UIController>.Instance().ShowView(typeof(TipsView), bShow, ShowManner.New);
        }
        public void HideMessageBox() {
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.MessageBox.MessageBoxView), false, ShowManner.Leave);
        }

        public void ShowMainBarBackground(bool isShow) {
            // Sets the background flag on the main bar model and calls PostChanged so the bound
            // view is notified; without the post the flag would change without the view being
            // told.
            var model = TSingleton<UIController>.Instance().GetModel<MainBarView>().Cast<MainBarModel>();
            model.isShowBackground = isShow;
            model.PostChanged();
        }

        /// <summary>
        /// 显示墙面编辑
        /// </summary>
        public void ShowWallEditBox(bool bShow) {
            // The wall editor's data is reset only when opening, before the side panel is shown;
            // closing leaves the view's data as it was.
            if (bShow) {
                TSingleton<UIController>.Instance().GetView<WallEditView>().ResetData();
            }
            TSingleton<SidePanelMgr>.Instance().Show2DSidePanel(typeof(WallEditView), bShow);
        }

        /// <summary>
        /// 墙体编辑的全局UI显示
        /// </summary>
        public void ShowDraw2DGlobalView(bool bShow) {
            // The global 2D panel has no data step and just follows bShow.
            TSingleton<SidePanelMgr>.Instance().Show2DSidePanel(typeof(Draw2DGlobalView), bShow);
        }

        /// <summary>
        /// 显示输入长度信息
        /// </summary>
        public void ShowLengthInputView(bool bShow, DelMeterToScreen delMeterToScreen = null, DelSetLength delSetLength = null)
        {
            // On show, the view is given the meter-to-screen and set-length delegates before it
            // appears; on hide, Init is not called, so the delegates from the last show stay on
            // the view.
            if (bShow)
            {
                TSingleton<UIController>.Instance().GetView<LengthInputView>().Init(delMeterToScreen, delSetLength);
                TSingleton<UIController>.Instance().ShowView(typeof(LengthInputView), true, ShowManner.Leave); 
            }
            else
            {
                TSingleton<UIController>.Instance().ShowView(typeof(LengthInputView), false, ShowManner.Leave);
            }
        }

        /// <summary>
        /// Same pattern as ShowLengthInputView, but the second argument is a prefab path,
        /// defaulting to an empty string when omitted.
        /// </summary>
        public void ShowLengthLabelView(bool bShow, DelMeterToScreen delMeterToScreen = null, string prefabPath = "")
        {
            if (bShow)
            {
                TSingleton<UIController>.Instance().GetView<LengthLabelView>().Init(delMeterToScreen, prefabPath);
                TSingleton<UIController>.Instance().ShowView(typeof(LengthLabelView), true, ShowManner.Leave);
            }
            else
            {
                TSingleton<UIController>.Instance().ShowView(typeof(LengthLabelView), false, ShowManner.Leave);
            }
        }
        public void ShowDraw2DMenuView(bool bShow, Vector2 vPos = default(Vector2), LogicObject obj = null) {
            // On show, the menu view is fetched, placed at the screen position it computes for
            // obj, given obj as Obj3d and then has InitUI called, in that order; the view is shown
            // or hidden at the end in both cases.
            if (bShow) {
                var view = TSingleton<UIController>.Instance().GetView<Draw2DMenuView>();
                SetViewPosition<Draw2DMenuView>(view.GetLogicObjectPos(obj));
                view.Obj3d = obj;
                TSingleton<UIController>.Instance().GetView<Draw2DMenuView>().InitUI();
            }

            TSingleton<UIController>.Instance().ShowView(typeof(Draw2DMenuView), bShow, ShowManner.Leave); 
        }
        public void ShowHouseModifyView(bool bShow) {
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.Edit3D.HouseModifyView), bShow, ShowManner.New);
        }
        public void ShowWinDoorEditBox(bool bShow) {
            // InitData runs only when opening and before the side panel is shown; the rail, flue
            // and stair base editors below follow the same order, while the pillar editor has no
            // data step.
            if (bShow) {
                TSingleton<UIController>.Instance().GetView<WinDoorEditView>().InitData();
            }
            TSingleton<SidePanelMgr>.Instance().Show2DSidePanel(typeof(WinDoorEditView), bShow);
        }

        /// <summary>
        /// Routes through ShowWindoorList, so the state checks there decide which side panel is
        /// used, then asks the web view to show its list.
        /// </summary>
        private void ShowWindoorReplacePanel(bool isShow) { // 当前已屏蔽此方法
            ShowWindoorList(isShow);
            TSingleton<UIController>.Instance().GetView<MinoLix.WebPage.WindoorWebView>().ShowWindoorList();
        }
        public void ShowRailEditBox(bool bShow) {
            if (bShow) {
                TSingleton<UIController>.Instance().GetView<RailEditView>().InitData();
            }
            TSingleton<SidePanelMgr>.Instance().Show2DSidePanel(typeof(RailEditView), bShow);
        }
        public void ShowPillarEditBox(bool bShow) {
            TSingleton<SidePanelMgr>.Instance().Show2DSidePanel(typeof(PillarEditView), bShow);
        }
        public void ShowFlueEditBox(bool bShow) {
            if (bShow) {
                TSingleton<UIController>.Instance().GetView<FlueEditView>().InitData();
            }
            TSingleton<SidePanelMgr>.Instance().Show2DSidePanel(typeof(FlueEditView), bShow);
        }

        public void ShowStairBaseEditBox(bool bShow) {
            if (bShow) {
                TSingleton<UIController>.Instance().GetView<StairBaseEditView>().InitData();
            }
            TSingleton<SidePanelMgr>.Instance().Show2DSidePanel(typeof(StairBaseEditView), bShow);
        }

        public void ShowWallHoleBox(bool bShow) {
            if (bShow) {
                // The wall hole panel uses RefreshData rather than InitData, still called only on
                // show and before display.
                TSingleton<UIController>.Instance().GetView<WallHoleView>().RefreshData();
            }
            TSingleton<SidePanelMgr>.Instance().Show2DSidePanel(typeof(WallHoleView), bShow);
        }

        public void ShowDrawLineModelBox(bool bShow) {
            // Unlike the other 2D editors, the line model box is a plain Leave view rather than a
            // 2D side panel.
            TSingleton<UIController>.Instance().ShowView(typeof(DrawLineModelView), bShow, ShowManner.Leave);
        }

        /// <summary>
        /// 显示物品右键菜单
        /// </summary>
        /// <param name="bShow"></param>
        /// <param name="SelectedFur"></param>
        public void ShowGoodsContextMenu(bool bShow, Game.Furniture SelectedFur = null)
        {
            // Showing requires a furniture object: a call with true and null becomes a hide. When
            // it shows, the new selection is stored on the view's model, and PostChanged is sent
            // only if the view is already visible, so an open menu refreshes for the new item
            // before Show3DSidePanel runs.
            bShow = bShow && (SelectedFur != null);
            GoodsContextMenuView view = TSingleton<UIController>.Instance().GetView<GoodsContextMenuView>();
            if (bShow)
            {
                view.Model.Selected = SelectedFur;
                if (view.IsVisible())
                    view.Model.PostChanged();
            }
            TSingleton<SidePanelMgr>.Instance().Show3DSidePanel(typeof(GoodsContextMenuView), bShow);
        }

        public void ShowGroupContextMenu(bool bShow)
        {
            // The group menu has no selection argument and only follows bShow.
            TSingleton<SidePanelMgr>.Instance().Show3DSidePanel(typeof(GroupContextMenuView), bShow);
        }


        /// <summary>
        /// 加载时显示图片
        /// </summary>
        /// <param name="bShow"></param>
        public void ShowMaskView(bool bShow) {
            // A Leave overlay toggled by bShow alone.
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.Mask.MaskView), bShow,ShowManner.Leave);
        }

        /// <summary>
        /// 开启窗口
        /// </summary>
        /// <param name="bShow">是否显示</param>
        /// <param name="obj3d"></param>
        public void ShowWindoorList(bool bShow, Spawn3D obj3d = null) {
            // The container depends on the current state: in Draw2DState or ImportImageState the
            // list goes in the 2D side panel and the method returns; in ThreeDState it goes in the
            // 3D side panel; in any other state nothing happens.
            if (TSingleton<StateManager>.Instance().GetCurState() is MinoLix.Game.States.Draw2DState ||
                TSingleton<StateManager>.Instance().GetCurState() is MinoLix.Game.States.ImportImageState) {
                TSingleton<SidePanelMgr>.Instance().Show2DSidePanel(typeof(WindoorWebView), bShow);
                return;
            }
            if (TSingleton<StateManager>.Instance().GetCurState() is MinoLix.Game.States.ThreeDState) {
                TSingleton<SidePanelMgr>.Instance().Show3DSidePanel(typeof(WindoorWebView), bShow);
            }
        }

        /// <summary>
        /// 显示替换整屋模型界面
        /// </summary>
        public void ShowReplaceHouseModelView(bool bShow, Spawn3D obj3d = null) {
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.WebPage.HouseModelWebView), bShow,ShowManner.Leave);
        }

        public void ShowBluePrintInfo(bool bShow) {
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.Edit3D.BluePrintInfoView), bShow, ShowManner.New);
        }

        public void ShowImportImageView(bool bShow) {
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.ImportImage.ImportImageView), bShow,ShowManner.Leave);
        }
        public void ShowHouseImgAreaSelectView(bool bShow, string imgPath = "") {
            if (bShow) {
                // The image path is handed to the view only when opening, before the view is made
                // visible.
                TSingleton<UIController>.Instance().GetView<MinoLix.ImportImage.HouseImgAreaSelectView>().SetImgPath(imgPath);
            }
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.ImportImage.HouseImgAreaSelectView), bShow, ShowManner.Leave);
        }
        public void ShowGoodsWebView(bool bShow) {
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.WebPage.GoodsWebView), bShow, ShowManner.Leave);
        }
        public void ShowUserCenterWebView(bool bShow) {
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.WebPage.UserCenterWebView), bShow, ShowManner.Leave);
            // Hides or restores minimap camera drawing opposite to bShow, as
            // ShowHouseQuotationWebView does.
            TSingleton<UIController>.Instance().GetView<MinoLix.Edit3D.MiniMapView>().SetDrawCamera(bShow == false);
        }

        public void ShowCustomUrlWebView(bool bShow) {
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.WebPage.CustomUrlWebView), bShow, ShowManner.Leave);
        }

        public void ShowVrayLightSettingWebView(bool bShow, EmLight light = null) {
            if (bShow) {
                // Selects the light on the settings page before showing it;
                // ShowVraySunSettingWebView below opens the same page but selects a sun instead.
                TSingleton<UIController>.Instance().GetView<MinoLix.WebPage.VrayLightSettingWebView>().SelectLight(light);
            }
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.WebPage.VrayLightSettingWebView), bShow, ShowManner.Leave);
        }
        public void ShowVraySunSettingWebView(bool bShow, UnrealSun sun = null) {
            if (bShow) {
                TSingleton<UIController>.Instance().GetView<MinoLix.WebPage.VrayLightSettingWebView>().SelectSun(sun);
            }
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.WebPage.VrayLightSettingWebView), bShow, ShowManner.Leave);
        }
        public void ShowVrayRendingSettingWebView(bool bShow) {
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.WebPage.VrayRendingSettingWebView), bShow, ShowManner.Leave);
        }

        public void ShowDesignNavWebView(bool bShow) {
            // Among the web pages in this class, the design navigation page is the only one opened
            // with ShowManner.Module.
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.WebPage.DesignNavWebView), bShow, ShowManner.Module);
        }
        public void ShowPanoramaListWebView(bool bShow) {
            // Opens the general web view with the page registered as "home_panorama_url" plus a
            // query fragment holding the current house's file GUID. For a registered URL U and
            // GUID G the shown address is U&home_guid=G. GetHouseInfoCopy is called even when
            // hiding, though ShowGeneralWebView ignores the URL then.
            ShowGeneralWebView(bShow, "home_panorama_url", "&home_guid=" + TSingleton<MinoLix.Game.HouseManager.House>.Instance().GetHouseInfoCopy().m_strFileGuid);
            TSingleton<UIController>.Instance().GetView<MinoLix.Edit3D.MiniMapView>().SetDrawCamera(bShow == false);
        }
        
        public void ShowWxLoginWebView(bool bShow) {
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.WebPage.WxLoginWebView), bShow, ShowManner.Leave);
        }
        public void ShowDropCeilWebView(bool bShow) {
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.WebPage.DropCeilWebView), bShow,ShowManner.Leave);
        }
        public void ShowDropCeilPreviewWebView(bool bShow) {
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.WebPage.DropCeilPreviewWebView), bShow, ShowManner.Leave);
        }
        public void ShowAreaLightEditPanelView(bool bShow, EmLight light = null) {
            // Unlike the Vray helpers, the side panel is shown first and the light is selected
            // afterwards; the spot and point light helpers below use the same order.
            TSingleton<SidePanelMgr>.Instance().Show3DSidePanel(typeof(MinoLix.LightsEdit.AreaLightPanelView), bShow);
            if (bShow) {
                TSingleton<UIController>.Instance().GetView<MinoLix.LightsEdit.AreaLightPanelView>().SelectLight(light);
            }
        }
        public void ShowSpotLightEditPanelView(bool bShow, EmLight light = null) {
            TSingleton<SidePanelMgr>.Instance().Show3DSidePanel(typeof(MinoLix.LightsEdit.SpotLightPanelView), bShow);
            if (bShow) {
                TSingleton<UIController>.Instance().GetView<MinoLix.LightsEdit.SpotLightPanelView>().SelectLight(light);
            }
        }
        public void ShowPointLightEditPanelView(bool bShow, EmLight light = null) {
            TSingleton<SidePanelMgr>.Instance().Show3DSidePanel(typeof(MinoLix.LightsEdit.PointLightPanelView), bShow);
            if (bShow) {
                TSingleton<UIController>.Instance().GetView<MinoLix.LightsEdit.PointLightPanelView>().SelectLight(light);
            }
        }
        public void ShowSunLightEditPanelView(bool bShow) {
            // The sun and height panels take no light argument and only follow bShow.
            TSingleton<SidePanelMgr>.Instance().Show3DSidePanel(typeof(MinoLix.LightsEdit.SunLightPanelView), bShow);
        }
        public void ShowLightsHeightPanelView(bool bShow) {
            TSingleton<SidePanelMgr>.Instance().Show3DSidePanel(typeof(MinoLix.LightsEdit.LightsHeightPanelView), bShow);
        }

        public void ShowModelCombosWebView(bool bShow) {
            // Both combo pages are entries looked up by name in WebPageManager and shown in the
            // shared GeneralWebView.
            ShowGeneralWebView(bShow, "combo_save_url");
        }
        public void ShowModelCombosManageWebView(bool bShow) {
            ShowGeneralWebView(bShow, "combo_manage_url");
        }
        public void ShowFullScreenImgCheckView(bool bShow) {
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.RenderView.FullScreenImgCheckView), bShow, ShowManner.Leave);
            // Full-screen image checking also stops the minimap camera while open.
            TSingleton<UIController>.Instance().GetView<MinoLix.Edit3D.MiniMapView>().SetDrawCamera(bShow == false);
        }

        public void ShowSystemOperationView(bool bShow) {
            TSingleton<UIController>.Instance().ShowView(typeof(SystemOperationView), bShow, ShowManner.New);
        }

        public void Show2DSidePanelCtrlView(bool bShow) {
            // The 2D and 3D side panel controller views are plain Leave views; the panels inside
            // them are toggled through SidePanelMgr.
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.SidePanel.SidePanel2DCtrlView), bShow, ShowManner.Leave);
        }
        
        public void Show3DSidePanelCtrlView(bool bShow) {
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.SidePanel.SidePanel3DCtrlView), bShow, ShowManner.Leave);
        }

        public void ShowAlertImgView(bool bShow, Sprite sprite = null, Vector2 pos = default) {
            // The sprite and position are written on every call, including when hiding, so a hide
            // with the default arguments leaves the view holding a null sprite and a zero
            // position.
            TSingleton<UIController>.Instance().GetView<MinoLix.MainBar.AlertImgView>().Sprite = sprite;
            TSingleton<UIController>.Instance().GetView<MinoLix.MainBar.AlertImgView>().ImgPos = pos;
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.MainBar.AlertImgView), bShow, ShowManner.Leave);
        }

        public void ShowAlertSubPanelView(bool bShow, AlertSubPanelView.SubPanelType type, GameObject go = null) {
            // On show, go must be non-null and have a parent: the parent's position becomes the
            // panel position and the parent object is handed to SetClonedPanel. Hiding skips all
            // three steps.
            if (bShow) {
                TSingleton<UIController>.Instance().GetView<AlertSubPanelView>().Type = type;
                TSingleton<UIController>.Instance().GetView<AlertSubPanelView>().PanelPos = go.transform.parent.position;
                TSingleton<UIController>.Instance().GetView<AlertSubPanelView>().SetClonedPanel(go.transform.parent.gameObject);
            }
            
            TSingleton<UIController>.Instance().ShowView(typeof(AlertSubPanelView), bShow, ShowManner.Leave);
        }

        public void ShowObjectGroupUploadWebView(bool bShow) {
            TSingleton<UIController>.Instance().ShowView(typeof(MinoLix.WebPage.ObjectGroupUploadWebView), bShow, ShowManner.New);
        }

        public void ShowHSLightObjGroupUploadWebView(bool bShow,int upload = 0, ObjectGroup objGroup = null) {
            // The group and URL parameter are set on every call, even when hiding, then the upload
            // page is shown with ShowManner.New.
            TSingleton<UIController>.Instance().GetView<EmLightObjGroupUploadWebView>().SetObjGroup(objGroup);
            TSingleton<UIController>.Instance().GetView<EmLightObjGroupUploadWebView>().SetURLParameter(upload);
            TSingleton<UIController>.Instance().ShowView(typeof(EmLightObjGroupUploadWebView), bShow, ShowManner.New);
        }

		public void ShowHSLightGroupListWebView(bool bShow)
		{
			// A Leave page toggled by bShow alone.
			TSingleton<UIController>.Instance().ShowView(typeof(EmLightGroupListWebView), bShow,ShowManner.Leave);
		}

        public void ShowGeneralWebView(bool bShow, string webName = "", string specialUrl = "") {
            // Looks the page up by name in WebPageManager's table; TryGetValue leaves webInfo null
            // when the name is missing. When showing, a missing name logs an error and returns
            // without touching visibility. Otherwise the URL is the entry's Url with specialUrl
            // appended, and the size and title come from the entry. Hiding ignores the name and
            // closes the shared GeneralWebView whatever page it shows.
            Dictionary<string, WebPageInfo> allWebInfo = TSingleton<WebPageManager>.Instance().GetAllPageInfo();
            WebPageInfo webInfo = null;
            allWebInfo.TryGetValue(webName, out webInfo);
            if (bShow == true) {
                if (webInfo == null) {
                    Debug.LogError("the web is not exist");
                    return;
                }
                string showUrl = webInfo.Url + specialUrl;
                ShowGeneralWebViewDetail(bShow, webInfo.PageSize.x, webInfo.PageSize.y, showUrl, webInfo.TitleName);
                return;
            }
            ShowGeneralWebViewDetail(bShow);
        }

        public void ShowGeneralWebViewDetail(bool bShow, float x = 0.0f, float y = 0.0f, string url = "", string titleName = "") {
            if (bShow == true) {
                // A new WebPageInfo is built on each show from the given URL, size and title and
                // handed to the view; hiding only changes visibility.
                WebPageInfo pageInfo = new WebPageInfo(url);
                pageInfo.PageSize = new Vector2(x, y);
                pageInfo.TitleName = titleName;
                TSingleton<UIController>.Instance().GetView<GeneralWebView>().SetPageInfo(pageInfo);
            }
            TSingleton<UIController>.Instance().ShowView(typeof(GeneralWebView), bShow, ShowManner.Leave);
        }

        /// <summary>
        /// 显示信息
        /// </summary>
        /// <param name="strMsg"></param>
        /// <param name="mesColor"></param>
        public void LogMessage(string strMsg, HUD.MessageColor mesColor = HUD.MessageColor.Black) {
            // Null or empty text is ignored. Otherwise the message and its color are added to the
            // HUD model; when the HUD model cannot be cast, nothing happens.
            if (string.IsNullOrEmpty(strMsg)) {
                return;
            }
            var model = TSingleton<UIController>.Instance().GetModel<HUD.HUDView>().Cast<HUD.HUDModel>();
            if (model != null) {
                model.AddMessage(strMsg, mesColor);
            }
        }

        /// <summary>
        /// 显示资源加载信息
        /// </summary>
        public void LogResLoadingMsg(string strMsg = "", float holdTime = 3.0f, HUD.MessageColor mesColor = HUD.MessageColor.Black) {
            // Same checks as LogMessage, but it sets the resource loading line with a hold time,
            // three seconds by default.
            if (string.IsNullOrEmpty(strMsg)) {
                return;
            }
            var model = TSingleton<UIController>.Instance().GetModel<HUD.HUDView>().Cast<HUD.HUDModel>();
            if (model != null) {
                model.SetResLoadingMsg(strMsg, mesColor, holdTime);
            }
        }

        /// <summary>
        /// 显示统计信息
        /// </summary>
        public void LogStatisticalMsg(string strMsg = "", float holdTime = 3.0f, HUD.MessageColor mesColor = HUD.MessageColor.Black) {
            // Same checks again, feeding the statistics line of the HUD model.
            if (string.IsNullOrEmpty(strMsg)) {
                return;
            }
            var model = TSingleton<UIController>.Instance().GetModel<HUD.HUDView>().Cast<HUD.HUDModel>();
            if (model != null) {
                model.SetResStatisticalMsg(strMsg, mesColor, holdTime);
            }
        }

        /// <summary>
        /// 设置分辨率
        /// </summary>
        /// <param name="vSize"></param>
        public void SetResolution(Vector2 vSize) {
            // The requested size is stored before any clamping, so a negative width meant as
            // maximize is what InitResolution reapplies later. Usable height is screen height
            // minus taskbar and caption: with 1920x1080, a 40 taskbar and a 30 caption, that is
            // 1010. A negative width sets 1920x1010 windowed and recenters. Otherwise height is
            // clamped: 1600x1200 becomes 1600x1010 and recenters since it fills the height;
            // 1280x720 is kept and not recentered.
            DefaultProperty.VCURRENT_RESOLUTION = vSize;
            Vector2 originScreensize = PcWindowsSetting.GetScreenSize();
            int taskMenuHeight = PcWindowsSetting.GetTaskMenuHeight();
            int captionHeight = PcWindowsSetting.GetCaptionHeight();
            int fullSizeHeight = (int)originScreensize.y - taskMenuHeight - captionHeight;
            if (vSize.x < 0) { // 最大化
                Screen.SetResolution((int)originScreensize.x, fullSizeHeight, FullScreenMode.Windowed);
                vSize = new Vector2(originScreensize.x, fullSizeHeight);
                // StartCoroutine is borrowed from the SystemManager component so the resize
                // follow-up can run across frames; the maximize path returns here and skips the
                // clamping below.
                TSingletonComponent<SystemManager>.Instance().StartCoroutine(OnPostSetResolution(vSize, true));
                return;
            }
            if (vSize.y > fullSizeHeight) {
                vSize.y = fullSizeHeight;
            }
            Screen.SetResolution((int)vSize.x, (int)vSize.y, FullScreenMode.Windowed);
            TSingletonComponent<SystemManager>.Instance().StartCoroutine(OnPostSetResolution(vSize, vSize.y >= fullSizeHeight));
        }

        void AdjustMenuSpacing(Vector2 vSize) {
            // The width must be strictly greater than 1680 to count as roomy: 1920 gives true,
            // 1680 gives false. Only the view matching the current state is told; in any state
            // other than 3D, 2D drawing or drop ceiling editing, no menu is changed.
            bool isRoomy = vSize.x > 1680;
            var curState = TSingleton<StateManager>.Instance().GetCurState();
            if (curState is MinoLix.Game.States.ThreeDState) {
                TSingleton<UIController>.Instance().GetView<MinoLix.Edit3D.Edit3DView>().ChangeMenuSpacing(isRoomy);
            } else if (curState is MinoLix.Game.States.Draw2DState) {
                TSingleton<UIController>.Instance().GetView<MinoLix.Draw2D.Draw2DView>().ChangeMenuSpacing(isRoomy);
            } else if (curState is MinoLix.Game.States.DropCeilingEditState) {
                TSingleton<UIController>.Instance().GetView<DropCeilingEditView>().ChangeMenuSpacing(isRoomy);
            }
        }
        /// <summary>
        /// 初始化分辨率
        /// </summary>
        public void InitResolution() {
            // Leaves fullscreen first, then reapplies the stored resolution, which may be the
            // negative-width maximize request.
            Screen.fullScreen = false;
            SetResolution(MinoLix.Game.DefaultProperty.VCURRENT_RESOLUTION);
        }

        /// <summary>
        /// Screen.SetResolution may not take effect at once, so this polls once a frame for up to
        /// 30 seconds of summed frame time. On the first frame where the screen matches the
        /// requested size exactly, it recenters if asked, adjusts menu spacing, rebuilds the
        /// toolbar and reloads all web views, then stops. If the size never matches within the
        /// limit, none of these steps run.
        /// </summary>
        IEnumerator OnPostSetResolution(Vector2 size, bool bAdjustToTopCenter) {
            float limitTime = 30;
            float timer = 0;
            while (timer < limitTime) {
                timer += Time.deltaTime;
                if (Screen.width == size.x && Screen.height == size.y) {
                    if (bAdjustToTopCenter) {
                        PcWindowsSetting.SetWindowsTopCenter();
                    }
                    AdjustMenuSpacing(size);
                    // Unity's object truth test is false when the view is null or destroyed, so
                    // the toolbar is rebuilt only when a main bar view is present.
                    if (TSingleton<UIController>.Instance().GetView<MinoLix.MainBar.MainBarView>()) {
                        TSingleton<UIController>.Instance().GetView<MinoLix.MainBar.MainBarView>().UpdateToolBar();
                    }
                    TSingleton<WebPageManager>.Instance().ReloadAllWebView();
                    yield break;
                }
                yield return null;
            }
        }

        /// <summary>
        /// True only when the EventSystem's selected object carries a UnityEngine.UI InputField; no
        /// selection, or a selected object without that component, gives false.
        /// </summary>
        public bool IsSelectedInputFiled()
        {
            if (EventSystem.current.currentSelectedGameObject == null)
                return false;
            if (EventSystem.current.currentSelectedGameObject.GetComponent<InputField>() != null)
                return true;
            return false;
        }
    }
}
