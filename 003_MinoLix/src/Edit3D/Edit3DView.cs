/*
 * Drives the 3D editing screen's toolbar and overlays. PostInit binds hover and click handlers to
 * serialized buttons, and those handlers open web views and dialogs through the UIHelper
 * singleton, switch game states through StateManager, or record undoable edits on the 3D
 * ActionManager. Actions that need the plan on disk (export, render, new combos, opening another
 * plan) first check House.IsDirty and save through SaveState, passing the follow-up work as a
 * callback. Visibility toggles write both the scene and House's flags. Mouse and key overrides
 * claim input over the top menu or during a drag, and a slider tracks resource loading through
 * callbacks registered in OnInit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MinoLix.Core.IO;
using MinoLix.Game;
using MinoLix.Game.Main;
using MinoLix.Game.States;
using MinoLix.Tool;
using MinoLix.UIMgr;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MinoLix.Game.HouseManager;
using PritaDex.Utility;
using MinoLix.Core;
using MinoLix.Main;
using MinoLix.Win32;
using MinoLix.Utility;
using System.IO;
using MinoLix.AutoSaveMgr;
using MinoLix.HSAction;
using MinoLix.HUD;
using MinoLix.MessageBox;
using MinoLix.WebPage;
using MinoLix.Game.State;
using MinoLix.Setting;


namespace MinoLix.Edit3D
{
    /// <summary>
    /// Derives from ViewPresenter; m_Model and ScreenPointTest are not declared here and so are
    /// inherited, and most serialized references below are used without null checks, so they must
    /// be assigned in the scene.
    /// </summary>
    public class Edit3DView : MinoLix.UIMgr.ViewPresenter
    {
        #region 声明组件
        //new button
        [SerializeField]
        private GameObject m_HouseModelBtn;
        [SerializeField]
        private GameObject m_ToolBtn;
        [SerializeField]
        private GameObject ToolPanel;
        [SerializeField]
        private GameObject m_PlanInfoBtn;
        [SerializeField]
        private GameObject m_CloseChangeHouseBtn;
        [SerializeField]
        private GameObject m_ChangeHousePanel;
        [SerializeField]
        private GameObject m_ChangeHouseBtn;
        [SerializeField]
        private GameObject m_ReplaceHouseBtn;
        [SerializeField]
        private GameObject m_ChangeHouseModelBtn;
        [SerializeField]
        private GameObject m_HouseBtnSubpanel;
        [SerializeField]
        private GameObject m_OpenHouseBtn;
        [SerializeField]
        private GameObject m_SaveBtn;
        [SerializeField]
        private GameObject m_SaveAsBtn;
        [SerializeField]
        private GameObject m_ClearBtn;
        [SerializeField]
        private GameObject m_ClearSubpanel;
        [SerializeField]
        private GameObject m_ClearFurnituresBtn;
        [SerializeField]
        private GameObject m_ClearObjGroupBtn;
        [SerializeField]
        private GameObject m_ClearLightsBtn;
        [SerializeField]
        private GameObject m_NewCombosBtn;
        [SerializeField]
        private GameObject m_CombosMgrBtn;

        [SerializeField]
        private GameObject m_UndoBtn;
        [SerializeField]
        private GameObject m_RecoverBtn;
        [SerializeField]
        private GameObject m_ExportBtn;
        [SerializeField]
        private GameObject m_ExportSubPanel;
        [SerializeField]
        private GameObject m_ExportQuotationBtn;
        [SerializeField]
        private GameObject m_Export3DmaxBtn;
        [SerializeField]
        private GameObject m_RenderBtn;
        [SerializeField]
        private GameObject m_RenderSubBtn;
        [SerializeField]
        private GameObject m_HRayRender;
        [SerializeField]
        private GameObject m_VRayRender;

        [SerializeField]
        private GameObject m_2DDraw;
        [SerializeField]
        private GameObject m_ShowOrder;
        [SerializeField]
        private GameObject m_ShowGoodsBtn;
        [SerializeField]
        private GameObject m_ShowGoodsSubPanel;
        [SerializeField]
        private Toggle m_ShowFurniture;
        [SerializeField]
        private Toggle m_ShowDecorativeLighting;
        [SerializeField]
        private Toggle m_ShowDropCelling;
        [SerializeField]
        private GameObject m_ShowPanoramaList;
        [SerializeField]
        private GameObject m_ComboBtn;
        [SerializeField]
        private GameObject m_ComboSubBtn;
        /// <summary>
        /// m_ListPanelItems, m_ListPanelItemsPos and m_ListPanelItemsWPos are parallel arrays:
        /// ChangeMenuSpacing copies the anchored position of entry i of one position array onto
        /// item i, so both position arrays need at least as many entries as m_ListPanelItems.
        /// </summary>
        [SerializeField]
        private GameObject[] m_ListPanelItems;
        [SerializeField]
        private GameObject[] m_ListPanelItemsPos;
        [SerializeField]
        private GameObject[] m_ListPanelItemsWPos;
        /// <summary>
        /// Screen region the mouse-button overrides test against; a press or release inside it
        /// makes them return true, claiming the event for this view.
        /// </summary>
        [SerializeField]
        private RectTransform m_TopMenuPanel;

        [SerializeField]
        private GameObject LeftLightsPanel;
        [SerializeField]
        private GameObject m_CondoletopBtn;
        [SerializeField]
        private GameObject m_AmbryBtn;
        [SerializeField]
        private GameObject m_FlootBtn;
        [SerializeField]
        private GameObject m_WallFaceToolBtn;

        /// <summary>
        /// Resource-loading bar, shown by ShowResInit and hidden by RefreshProgressValue once the
        /// counted total is reached, or by OnHide.
        /// </summary>
        [SerializeField]
        private Slider m_ResProgressSlider;
        [SerializeField]
        private Text m_ResProgressText;

        #endregion
        
        /// <summary>
        /// Last mouse position in screen pixels, refreshed on every OnMouseMove and used as the
        /// centre of the drag preview quad.
        /// </summary>
        private Vector2 m_MousePos;
        /// <summary>
        /// Cleared by ExitLights when leaving light mode.
        /// </summary>
        [HideInInspector]
        public bool m_IsLightModel = false;
        /// <summary>
        /// While true, DrawGoodsItem draws the drag preview on each UI render and all four
        /// mouse-button overrides return true; OnRButtonUp clears it directly, while OnLButtonUp
        /// clears it through EndClickUIItem only when m_ObjUserData and m_lightItem are both set.
        /// </summary>
        [HideInInspector]
        public bool m_IsDragMove = false;
        private GameObject m_lightItem = null;
        private object m_ObjUserData = null;
        private Texture2D m_Texture = null;
        /// <summary>
        /// Path picked in the open dialog, kept until OpenHouse hands it to House after the save
        /// prompt is settled.
        /// </summary>
        private string m_loadHpackPath = null;
        /// <summary>
        /// Deferred action run by ConfirmSaveHouseFile or OnConfirmHasDirty, either at once or
        /// after saving; it must be assigned before ConfirmSaveHouseFile is called, as
        /// ClickOpenHouseBtn does with OpenHouse.
        /// </summary>
        private StateCallBackFunc m_funRequestHouseFile = null;
        /// <summary>
        /// Callback handed to SaveIn3DState by ClickNewCombosBtn; it opens the combos web view from
        /// the save's completion path.
        /// </summary>
        private MinoLix.Game.States.StateCallBackFunc m_saveSuccess = null;

        public delegate void OnClickGoodsItem(GameObject obj, object userObj);

        protected override void OnInit()
        {
            base.OnInit();
            // ShowResInit is registered as the init action; RefreshProgressValue is hooked both as
            // the finish action and as InitModelProcess's failure callback, so completed and
            // failed loads both redraw the bar.
            TSingleton<ResourceLoadStatisticalMgr>.Instance().SetInitAction(ShowResInit);

            TSingleton<ResourceLoadStatisticalMgr>.Instance().SetFinishAction(RefreshProgressValue);
            TSingleton<MinoLix.Game.InitModelProcess>.Instance().TaskFailedCallBack = RefreshProgressValue;
        }

        protected override void PostInit()
        {
            base.PostInit();

            // Initialised before any handler is bound; RefreshProgressValue later reads its speed
            // text through GetSpeedStringOnInit.
            MinoLix.Core.TSingleton<MinoLix.Game.SpawnsLoadProgress>.Instance().Init();

            // The house submenu shows on enter and hides on exit, whereas the export, render,
            // goods and combo panels below bind one toggle method to both enter and exit, so each
            // flips visible on entering and flips back on leaving.
            UIEventListener.Get(m_HouseModelBtn).onEnter = EnterHouseModelBtn;
            UIEventListener.Get(m_HouseModelBtn).onExit = ExitHouseModelBtn;
            UIEventListener.Get(m_ChangeHouseBtn).onClick = ClickChangeHouseBtn;
            UIEventListener.Get(m_OpenHouseBtn).onClick = ClickOpenHouseBtn;
            UIEventListener.Get(m_PlanInfoBtn).onClick = ClickPlanInfoBtn;

            UIEventListener.Get(m_ToolBtn).onEnter = EnterToolBtn;
            UIEventListener.Get(m_ToolBtn).onExit = ExitToolBtn;
            UIEventListener.Get(m_CondoletopBtn).onClick = ClickCondoletopBtn;
            UIEventListener.Get(m_AmbryBtn).onClick = ClickAmbryBtn;
            UIEventListener.Get(m_FlootBtn).onClick = ClickFloorBtn;
            UIEventListener.Get(m_WallFaceToolBtn).onClick = ClickWallFaceToolBtn;

            UIEventListener.Get(m_SaveBtn).onClick = ClickSaveBtn;
            UIEventListener.Get(m_SaveAsBtn).onClick = ClickSaveAsBtn;
            // Save, save-as, undo and redo show an alert image while hovered and clear it on exit.
            UIEventListener.Get(m_SaveBtn).onEnter = OnEnterAlert;
            UIEventListener.Get(m_SaveBtn).onExit = OnExitAlert;
            UIEventListener.Get(m_SaveAsBtn).onEnter = OnEnterAlert;
            UIEventListener.Get(m_SaveAsBtn).onExit = OnExitAlert;

            UIEventListener.Get(m_ClearBtn).onEnter = EnterClearBtn;
            UIEventListener.Get(m_ClearFurnituresBtn).onClick = ClickClearFurnituresBtn;
            UIEventListener.Get(m_ClearObjGroupBtn).onClick = ClickClearObjGroupBtn;
            UIEventListener.Get(m_ClearLightsBtn).onClick = ClickClearLightsBtn;

            UIEventListener.Get(m_ChangeHouseModelBtn).onClick = ClickChangeHouseModelBtn;


            UIEventListener.Get(m_NewCombosBtn).onClick = ClickNewCombosBtn;
            UIEventListener.Get(m_CombosMgrBtn).onClick = ClickCombosMgrBtn;

            UIEventListener.Get(m_ExportBtn).onEnter = OnEnterExportBtn;
            UIEventListener.Get(m_ExportBtn).onExit = OnEnterExportBtn;
            UIEventListener.Get(m_ExportQuotationBtn).onClick = OnClickExportQuotationBtn;
            UIEventListener.Get(m_Export3DmaxBtn).onClick = OnClickExport3DmaxBtn;
            UIEventListener.Get(m_RenderBtn).onEnter = OnEnterRender;
            UIEventListener.Get(m_RenderBtn).onExit = OnEnterRender;
            UIEventListener.Get(m_HRayRender).onClick = OnClickHrayRender;
            UIEventListener.Get(m_VRayRender).onClick = OnClickVrayRender;

            UIEventListener.Get(m_UndoBtn).onClick = OnClickUndo;
            UIEventListener.Get(m_RecoverBtn).onClick = OnClickRecover;
            UIEventListener.Get(m_UndoBtn).onEnter = OnEnterAlert;
            UIEventListener.Get(m_UndoBtn).onExit = OnExitAlert;
            UIEventListener.Get(m_RecoverBtn).onEnter = OnEnterAlert;
            UIEventListener.Get(m_RecoverBtn).onExit = OnExitAlert;
            UIEventListener.Get(m_ShowOrder).onClick = ClickShowOrder;

            UIEventListener.Get(m_ShowGoodsBtn).onEnter = EnterShowGoods;
            UIEventListener.Get(m_ShowGoodsBtn).onExit = EnterShowGoods;

            UIEventListener.Get(m_ComboBtn).onEnter = EnterComboBtn;
            UIEventListener.Get(m_ComboBtn).onExit = EnterComboBtn;

            // Each toggle's click handler passes the toggle's current isOn into the matching Show
            // method, which updates both the scene objects and House's flag.
            UIEventListener.Get(m_ShowFurniture.gameObject).onClick = ClickShowFurniture;
            UIEventListener.Get(m_ShowDecorativeLighting.gameObject).onClick = ClickShowDecorativeLighting;
            UIEventListener.Get(m_ShowDropCelling.gameObject).onClick = ClickShowDropCelling;

            UIEventListener.Get(m_2DDraw).onClick = Click2DDraw;

            UIEventListener.Get(m_ReplaceHouseBtn).onClick = ClickReplaceHouseBtn;
            UIEventListener.Get(m_CloseChangeHouseBtn).onClick = ClickCloseChangeHouseBtn;

            UIEventListener.Get(m_ShowPanoramaList).onClick = ClickPanoramaList;


        }

        private void ClickCombosMgrBtn(GameObject go)
        {
            // The change-house panel is closed before the combos management web view opens.
            m_ChangeHousePanel.SetActive(false);
            TSingleton<UIHelper>.Instance().ShowModelCombosManageWebView(true);
        }

        private void ClickNewCombosBtn(GameObject go)
        {
            m_saveSuccess = CombosSaveSuccessCB;
            GlobalJSFunctions.CombosGuid = "";
            // Without a file GUID the plan is saved first and the combos view opens from
            // CombosSaveSuccessCB; SaveIn3DState starts that save only when House is dirty and a
            // cache path is produced, and otherwise neither the save nor the view happens.
            if (string.IsNullOrEmpty(TSingleton<House>.Instance().HouseInfos.m_strFileGuid))
            {
                SaveIn3DState(m_saveSuccess);
                return;
            }
            m_ChangeHousePanel.SetActive(false);
            TSingleton<UIHelper>.Instance().ShowModelCombosWebView(true);
        }

        void CombosSaveSuccessCB()
        {
             TSingleton<UIHelper>.Instance().ShowModelCombosWebView(true);
        }

        private void ClickReplaceHouseBtn(GameObject go)
        {
            m_ChangeHousePanel.SetActive(false);
            // The change-house panel is closed first; null is passed as the second argument of the
            // replace view.
            TSingleton<UIHelper>.Instance().ShowReplaceHouseModelView(true, null);
        }

        private void ClickChangeHouseModelBtn(GameObject go)
        {
            TSingleton<UIHelper>.Instance().ShowHouseModifyView(true);
        }

        private void ClickCloseChangeHouseBtn(GameObject go)
        {
            m_ChangeHousePanel.SetActive(false);
        }

        private void ClickPanoramaList(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().ShowPanoramaListWebView(true);

        }

        void OnEnterAlert(GameObject obj)
        {
            // The hovered button must have a direct child named Image carrying an Image component;
            // that child's sprite and world position are handed to the alert view.
            Transform btn = obj.transform.Find("Image");
            TSingleton<UIHelper>.Instance().ShowAlertImgView(true, btn.GetComponent<Image>().sprite, btn.position);
        }

        void OnExitAlert(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().ShowAlertImgView(false, null, Vector2.zero);
        }

        public void UpdateUndoRedo()
        {
            // UpdateUndoRedo is the callback for every End, Undo and Redo call on the 3D
            // ActionManager in this view, so the buttons follow the stack sizes; Undo and Redo
            // read these interactable flags, so the keyboard shortcuts are gated the same way.
            ActionManager actionMgr3D = ActionManager.Get(ActionType.AMT_3D);
            // Example: one recorded deletion with nothing undone gives UndoCount 1 and RedoCount
            // 0, enabling undo and disabling redo.
            m_UndoBtn.GetComponent<Button>().interactable = actionMgr3D.UndoCount > 0 ;
            m_RecoverBtn.GetComponent<Button>().interactable = actionMgr3D.RedoCount > 0 ;
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Showing the view calls ResetAutoSaveTime and opens the goods web view before laying
            // out the menu.
            TSingleton<SettingOperation>.Instance().ResetAutoSaveTime();
            TSingleton<UIHelper>.Instance().ShowGoodsWebView(true);

            // Widths above 1680 pixels use the wide item positions: 1920 picks
            // m_ListPanelItemsWPos, while exactly 1680 still picks m_ListPanelItemsPos.
            if (Screen.width > 1680)
            {
                ChangeMenuSpacing(true);
            }
            else
            {
                ChangeMenuSpacing(false);
            }
            // Run last so the buttons match the current 3D stacks when the view appears.
            UpdateUndoRedo();
        }

        protected override void OnHide()
        {
            base.OnHide();
            TSingleton<UIHelper>.Instance().ShowGoodsWebView(false);
            TSingleton<UIHelper>.Instance().ShowReplaceHouseModelView(false, null);

            // The bar is hidden whatever the load state; ShowResInit shows it again only when a
            // load reports a nonzero ResourceCount.
            m_ResProgressSlider.gameObject.SetActive(false);
        }

        public override void Show(bool active, ViewType eType = ViewType.Normal)
        {
            base.Show(active, eType);
            // The selection is cleared on every Show call, for hiding (active false) as well as
            // showing.
            TSingleton<SelectionManager>.Instance().Clear();
        }

        private void ClickPlanInfoBtn(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().ShowBluePrintInfo(true);
        }
        private void OnEnterExportBtn(GameObject obj)
        {
            // Toggling reads activeInHierarchy, so a panel under an inactive parent counts as
            // hidden and is activated.
            m_ExportSubPanel.SetActive(!m_ExportSubPanel.activeInHierarchy);
        }
        private void OnClickExportQuotationBtn(GameObject obj)
        {
            // A dirty plan is saved before the quotation opens: the user is asked, and the view
            // opens from the save callback. A clean plan opens it at once.
            if (TSingleton<House>.Instance().IsDirty())
            {
                TSingleton<UIHelper>.Instance().ShowMessageBox("提示", "导出清单会保存当前方案,是否继续?", MessageBoxStyle.MB_YESNO, OnClickExportQuotationBtnCallBack, true);
            }
            else
            {
                TSingleton<UIHelper>.Instance().ShowHouseQuotationWebView(true);
            }
        }
        private void OnClickExportQuotationBtnCallBack(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().HideMessageBox();
            string name = obj.name;
            // Only the button named YesBtn continues; any other button just closes the box,
            // leaving the plan unsaved and the quotation view closed.
            if (name == "YesBtn")
            {
                SaveIn3DState(() => { TSingleton<UIHelper>.Instance().ShowHouseQuotationWebView(true); });
            }
        }

        private void OnClickExport3DmaxBtn(GameObject obj)
        {
            if (TSingleton<House>.Instance().IsDirty())
            {
                TSingleton<UIHelper>.Instance().ShowMessageBox("提示", "导出场景会保存当前方案,是否继续?", MessageBoxStyle.MB_YESNO, OnClickExport3DmaxBtnCallBack, true);
            }
            else
            {
                TSingleton<UIHelper>.Instance().ShowExport3DmaxView(true);
            }
        }
        private void OnClickExport3DmaxBtnCallBack(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().HideMessageBox();
            string name = obj.name;
            // Same rule as the quotation export: YesBtn saves and then opens the Export3DmaxView
            // from the save callback, any other button cancels.
            if (name == "YesBtn")
            {
                SaveIn3DState(() => { TSingleton<UIHelper>.Instance().ShowExport3DmaxView(true); });
            }
        }

        private void OnEnterRender(GameObject obj)
        {
            m_RenderSubBtn.SetActive(!m_RenderSubBtn.activeInHierarchy);
        }
        private void OnClickHrayRender(GameObject obj)
        {
            GotoHrayRender();
        }
        private void OnClickVrayRender(GameObject obj)
        {
            GotoVrayRender();
        }
        public void GotoVrayRender()
        {
            List<Floor> floors = TSingleton<House>.Instance().GetFloors();
            for (int i = 0; i < floors.Count; i++)
            {
                var floor = floors[i];
                // Each floor's applied light type is set before GotoRender, because LightsProsses
                // reads floor.CurrentLightAppliedType to choose which light group it inspects and
                // refreshes.
                floor.CurrentLightAppliedType = LightAppliedType.Applied3dMaxVary;
                floor.CurrentHSLightGroupMgr.ApplideVrayLightGroup(floor);
            }

            GotoRender();
        }
        public void GotoHrayRender()
        {
            List<Floor> floors = TSingleton<House>.Instance().GetFloors();
            for (int i = 0; i < floors.Count; i++)
            {
                var floor = floors[i];
                // Same sequence as GotoVrayRender, with the render-server type and the H-ray light
                // group.
                floor.CurrentLightAppliedType = LightAppliedType.AppliedRenderServer;
                floor.CurrentHSLightGroupMgr.ApplideHrayLightGroup(floor);
            }

            GotoRender();
        }

        public void GotoRender()
        {
            // Runs first so the dirty check and any save below see the lights after the automatic
            // layout.
            LightsProsses();
            
            // Dirty: the cached file at the generated path is deleted and SaveState.DoSave is
            // called with Render_RoamState as the SavingOptions state and the current state kept
            // in preStateType. Clean: the render state is entered directly, without saving.
            if (TSingleton<House>.Instance().IsDirty())
            {
                string metadata = TSingleton<UserHelper>.Instance().GenerateCacheFilePath();
                if (!string.IsNullOrEmpty(metadata))
                {
                    FileHelper.DeleteFile(metadata);
                }
                SavingOptions options = new SavingOptions(typeof(Render_RoamState), HouseType.e_3DType, metadata, false, null);
                BaseState curState = TSingleton<StateManager>.Instance().GetCurState();
                options.preStateType = curState.GetType();
                SaveState.DoSave(options);
            }
            else
            {
                TSingleton<StateManager>.Instance().GotoStateAsync(typeof(Render_RoamState));
            }
        }

        public void ExitLights()
        {
            // Leaving light mode turns off the settings panel's light-model state, slides the
            // goods browser back in, slides the lights panel out and clears m_IsLightModel.
            TSingleton<UIController>.Instance().GetView<Edit3DSettingView>().Get3DSettingPanleInstance().UpdateLightModelState(false);
            SetLeftPanel(ThreeDLeftPanel.GoodsPanel, true);
            SetLeftPanel(ThreeDLeftPanel.LightsPanel, false);
            m_IsLightModel = false;
        }

        private void EnterClearBtn(GameObject obj)
        {
            // The clear submenu is handed to AlertSubPanelView on hover.
            TSingleton<UIHelper>.Instance().ShowAlertSubPanelView(true, AlertSubPanelView.SubPanelType.Edit3DClear, m_ClearSubpanel);
        }
        private void ExitClearBtn(GameObject obj)
        {
        }

        public void ClickClearFurnituresBtn(GameObject obj)
        {
            // An empty furniture list logs a notice and shows no confirmation; the deletion itself
            // happens in ClearFurnitures after YesBtn.
            if (TSingleton<House>.Instance().GetAllFurnitures().Count <= 0)
            {
                TSingleton<UIHelper>.Instance().LogMessage("当前无单独家具！",MessageColor.Black);
                return;
            }
            TSingleton<UIHelper>.Instance().ShowMessageBox("提示", "确定要清空家具吗？", MessageBoxStyle.MB_YESNO, ClearFurnitures, true);
        }

        public void ClickClearObjGroupBtn(GameObject obj)
        {
            // Same rule for grouped furniture: an empty list only logs a notice.
            if (TSingleton<House>.Instance().GetAllObjGroup().Count <= 0)
            {
                TSingleton<UIHelper>.Instance().LogMessage("当前无打组家具！", MessageColor.Black);
                return;
            }
            TSingleton<UIHelper>.Instance().ShowMessageBox("提示", "确定要清空家具打组吗？", MessageBoxStyle.MB_YESNO, ClearObjGroup, true);
        }

        private void ClickClearLightsBtn(GameObject obj)
        {
            // Lights are not checked for emptiness here, so this confirmation always appears.
            TSingleton<UIHelper>.Instance().ShowMessageBox("提示", "确定要清空灯光吗？", MessageBoxStyle.MB_YESNO, ClearLights, true);
        }

        private void ClearFurnitures(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().HideMessageBox();
            string name = obj.name;
            if (name == "YesBtn")
            {
                List<Furniture> listFurniture = TSingleton<House>.Instance().GetAllFurnitures();
                // Each Furniture is copied into a List<Spawn3D> for the delete action; a
                // List<Furniture> is a different type because generic lists are invariant.
                List<Spawn3D> listSpawn = new List<Spawn3D>();
                for (int i = 0; i < listFurniture.Count; i++)
                {
                    listSpawn.Add(listFurniture[i]);
                }

                ActionManager am3D = ActionManager.Get(ActionType.AMT_3D);
                // Begin records the whole list under one Spawn3DDeleteAction and End closes it
                // with UpdateUndoRedo as its callback.
                am3D.Begin<Spawn3DDeleteAction>(listSpawn);
                am3D.End(UpdateUndoRedo);
                (TSingleton<StateManager>.Instance().GetCurState() as ThreeDState).RightMenuSwitch(View3DFlag.None);
                // The cast above assumes the current state is a ThreeDState; after the deletion
                // the right menu, the axis and the right-menu implementation are hidden.
                TSingleton<Axis3D>.Instance().HideAxis();
                TSingleton<MinoLix.Game.RightMenu.RightMenuImplement>.Instance().HideMenu();
            }
        }

        private void ClearObjGroup(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().HideMessageBox();
            string name = obj.name;
            if (name == "YesBtn")
            {
                (TSingleton<StateManager>.Instance().GetCurState() as ThreeDState).RightMenuSwitch(View3DFlag.None);
                // Unlike ClearFurnitures, the right menu and axis are hidden before the group
                // deletion is recorded, and the group list is passed directly.
                TSingleton<Axis3D>.Instance().HideAxis();
                List<ObjectGroup> listObjGroup = TSingleton<House>.Instance().GetAllObjGroup();
                ActionManager.Get(ActionType.AMT_3D).Begin<ObjGroupDeleteAction>(listObjGroup);
                ActionManager.Get(ActionType.AMT_3D).End(UpdateUndoRedo);
                TSingleton<MinoLix.Game.RightMenu.RightMenuImplement>.Instance().HideMenu();
            }
        }

        private void ClearLights(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().HideMessageBox();
            string name = obj.name;
            if (name == "YesBtn")
            {
                // GetAllLights(true) supplies the list; as with furniture, each EmLight is copied
                // into a List<Spawn3D> for one Spawn3DDeleteAction.
                List<EmLight> listLight = TSingleton<House>.Instance().GetAllLights(true);
                List<Spawn3D> listSpawn = new List<Spawn3D>();
                for (int i = 0; i < listLight.Count; i++)
                {
                    listSpawn.Add(listLight[i]);
                }
                ActionManager am3D = ActionManager.Get(ActionType.AMT_3D);
                am3D.Begin<Spawn3DDeleteAction>(listSpawn);
                am3D.End(UpdateUndoRedo);
                (TSingleton<StateManager>.Instance().GetCurState() as ThreeDState).RightMenuSwitch(View3DFlag.None);
                TSingleton<Axis3D>.Instance().HideAxis();
            }
        }

        private void EnterHouseModelBtn(GameObject obj)
        {
            m_HouseBtnSubpanel.SetActive(true);

        }
        private void ExitHouseModelBtn(GameObject obj)
        {
            m_HouseBtnSubpanel.SetActive(false);
        }
        private void Click2DDraw(GameObject obj)
        {
            DoEnter2D();
        }

        private void DoEnter2D()
        {
            // The house submenu, goods and lights panels and change-house panel are reset before
            // the asynchronous switch to DimensionSwitchState is requested.
            ExitHouseModelBtn(null);
            SetLeftPanel(ThreeDLeftPanel.GoodsPanel, true);
            SetLeftPanel(ThreeDLeftPanel.LightsPanel, false);
            m_ChangeHousePanel.SetActive(false);
            TSingleton<StateManager>.Instance().GotoStateAsync(typeof(DimensionSwitchState));
        }

        private void ClickChangeHouseBtn(GameObject obj)
        {
            DoEnter2D();
            // Besides entering 2D, House is flagged with ClearCanvas and the current floor's
            // lights are deleted; other floors keep theirs.
            TSingleton<House>.Instance().ClearCanvas = true;
            TSingleton<House>.Instance().GetCurrentFloor().DeleteAllLights();
        }

        private void ClickOpenHouseBtn(GameObject obj)
        {
            ExitHouseModelBtn(null);
            string sFilePath = null;
            // A zero result returns at once, leaving the submenu as it is; a nonzero result with
            // an empty path skips loading but still hides the submenu.
            int result = StaticFuncs.DisplayFileSelect(PcWindowsSetting.ParentHandle, "打开方案", "hpack文件(*.hpack)|*.hpack||", ref sFilePath);
            if (result == 0)
            {
                return;
            }

            if (!string.IsNullOrEmpty(sFilePath))
            {
                TSingleton<House>.Instance().IsLocalOpen = true;

                //open anothor house init camera
                TSingleton<House>.Instance().InitCamera = true;

                // The 3D undo history is cleared here, before the save prompt, so it is already
                // empty whichever answer is given.
                ActionManager.Get(ActionType.AMT_3D).Clear(null);
                m_loadHpackPath = sFilePath;

                // OpenHouse becomes the deferred action; ConfirmSaveHouseFile runs it at once for
                // a clean house or after the prompt for a dirty one.
                m_funRequestHouseFile = OpenHouse;
                ConfirmSaveHouseFile();
            }
            m_HouseBtnSubpanel.SetActive(false);
        }

        private void OpenHouse()
        {
            // The path is set on House before the load state is requested.
            TSingleton<House>.Instance().SetLoadingPath(m_loadHpackPath);
            TSingleton<StateManager>.Instance().GotoStateAsync(typeof(LoadHpackState));
        }

        protected void ConfirmSaveHouseFile()
        {
            if (TSingleton<House>.Instance().IsDirty())
            {
                TSingleton<UIHelper>.Instance().ShowMessageBox("提示", "是否保存?", 
                    MessageBoxStyle.MB_YESNO, OnConfirmHasDirty, true);
            }
            else
            {
                m_funRequestHouseFile();
            }
        }

        protected void OnConfirmHasDirty(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().HideMessageBox();
            string name = obj.name;
            // YesBtn starts the SaveState.DoSaveOffState coroutine on the SystemManager component
            // with m_funRequestHouseFile in the options; NoBtn deletes the autosave file and runs
            // the action at once; any other button does neither.
            if (name == "YesBtn")
            {
                BaseState curState = TSingleton<StateManager>.Instance().GetCurState();
                // string.Empty is passed as the path here, whereas the other saves in this view
                // pass a generated cache path or a chosen file.
                SavingOptions options = new SavingOptions(curState.GetType(), HouseType.e_3DType, string.Empty, false, m_funRequestHouseFile);
                TSingletonComponent<SystemManager>.Instance().StartCoroutine(SaveState.DoSaveOffState(options));
            }
            else if (name == "NoBtn")
            {
                TSingleton<AutoSaveManager>.Instance().DeleteAutoSaveFile(false);
                m_funRequestHouseFile();
            }
        }


        private void ClickShowOrder(GameObject obj)
        {
            // OpenOrder is set on the model before saving; the save runs as a DoSaveState
            // coroutine with no follow-up callback and runs even when House is clean.
            m_Model.Cast<Edit3DModel>().OpenOrder = true;
            string metadata = TSingleton<UserHelper>.Instance().GenerateCacheFilePath();
            FileHelper.DeleteFile(metadata);
            SavingOptions options = new SavingOptions(TSingleton<StateManager>.Instance().GetCurState().GetType(), HouseType.e_3DType, metadata, false, null);
            TSingletonComponent<SystemManager>.Instance().StartCoroutine(SaveState.DoSaveState(options));
        }

        private void EnterShowGoods(GameObject obj)
        {
            m_ShowGoodsSubPanel.SetActive(!m_ShowGoodsSubPanel.activeInHierarchy);
        }

        private void EnterComboBtn(GameObject obj)
        {
            m_ComboSubBtn.SetActive(!m_ComboSubBtn.activeInHierarchy);
        }

        private void ClickShowFurniture(GameObject obj)
        {
            ShowFurnitures(this.m_ShowFurniture.isOn);
        }
        private void ClickShowDecorativeLighting(GameObject obj)
        {
            ShowDecorativeLighting(this.m_ShowDecorativeLighting.isOn);
        }
        private void ClickShowDropCelling(GameObject obj)
        {
            ShowDropCelling(this.m_ShowDropCelling.isOn);
        }

        public void ShowFurnitures(bool bShow)
        {
            TSingleton<House>.Instance().ShowFurnitures(bShow);
            TSingleton<House>.Instance().ShowObjGroup(bShow);//打组家具状态切换
            TSingleton<House>.Instance().IsShowFurniture = bShow;
        }

        public void ShowDropCelling(bool bShow)
        {
            TSingleton<House>.Instance().ShowDropCellingFurnitures(bShow);
            TSingleton<House>.Instance().IsShowDropCeiling = bShow;
        }
        public void ShowDecorativeLighting(bool bShow)
        {
            TSingleton<House>.Instance().ShowCeilingFurnitures(bShow);
            TSingleton<House>.Instance().IsShowCeiling = bShow;
        }

        public void ShowInRoamState()
        {
            // These assignments set the toggles and House's flags only; the Show methods that
            // reveal or hide objects are not called here, UpdateByShowStates does that.
            TSingleton<House>.Instance().IsShowFurniture = m_ShowFurniture.isOn = true;
            TSingleton<House>.Instance().IsShowDropCeiling = m_ShowDecorativeLighting.isOn = true;
            TSingleton<House>.Instance().IsShowCeiling = m_ShowDropCelling.isOn = true;
        }

        public void ShowInOverlookState()
        {
            // Overlook and top view both keep furniture on and turn decorative lighting and drop
            // ceilings off.
            TSingleton<House>.Instance().IsShowFurniture = m_ShowFurniture.isOn = true;
            TSingleton<House>.Instance().IsShowCeiling = m_ShowDecorativeLighting.isOn = false;
            TSingleton<House>.Instance().IsShowDropCeiling = m_ShowDropCelling.isOn = false;
        }
        public void ShowInTopViewState()
        {
            TSingleton<House>.Instance().IsShowFurniture = m_ShowFurniture.isOn = true;
            TSingleton<House>.Instance().IsShowCeiling = m_ShowDecorativeLighting.isOn = false;
            TSingleton<House>.Instance().IsShowDropCeiling = m_ShowDropCelling.isOn = false;
        }
        public void UpdateByShowStates()
        {
            // Re-applies all three toggles to the scene, for example after one of the
            // ShowIn...State methods has changed them.
            ShowFurnitures(this.m_ShowFurniture.isOn);
            ShowDecorativeLighting(this.m_ShowDecorativeLighting.isOn);
            ShowDropCelling(this.m_ShowDropCelling.isOn);
        }

        private void EnterToolBtn(GameObject obj)
        {
            ToolPanel.SetActive(true);
        }
        private void ExitToolBtn(GameObject obj)
        {
            ToolPanel.SetActive(false);
        }

        private void ClickCondoletopBtn(GameObject obj)
        {
            ToolPanel.SetActive(false);
            // SaveIn3DState saves only when House is dirty; the switch to DropCeilingEditState is
            // requested either way, and false is then passed to the main bar's
            // DisableBtnOrActiveBtn.
            SaveIn3DState();
            TSingleton<StateManager>.Instance().GotoStateAsync(typeof(DropCeilingEditState));
            TSingleton<UIController>.Instance().GetView<MinoLix.MainBar.MainBarView>().DisableBtnOrActiveBtn(false);
        }

        private void ClickAmbryBtn(GameObject obj)
        {

        }

        private void ClickFloorBtn(GameObject obj)
        {
            ToolPanel.SetActive(false);
            // Unlike the drop-ceiling tool, the floor and wall-face tools enter their states
            // without saving first.
            TSingleton<StateManager>.Instance().GotoStateAsync(typeof(FloorToolEnterState));
            TSingleton<UIController>.Instance().GetView<MinoLix.MainBar.MainBarView>().DisableBtnOrActiveBtn(false);
        }
        private void ClickWallFaceToolBtn(GameObject obj)
        {
            ToolPanel.SetActive(false);
            TSingleton<StateManager>.Instance().GotoStateAsync(typeof(WallFaceToolEnterState));
            TSingleton<UIController>.Instance().GetView<MinoLix.MainBar.MainBarView>().DisableBtnOrActiveBtn(false);
        }

        private void ClickSaveBtn(GameObject obj)
        {
            SaveIn3DState();
        }

        void LightsProsses()
        {
            // Drop ceilings are made visible before the light pass, through ShowDropCelling so
            // both the scene and House's flag change.
            if (!TSingleton<House>.Instance().IsShowDropCeiling)
            {
                ShowDropCelling(true);
            }

            List<Floor> floors = TSingleton<House>.Instance().GetFloors();
            for (int i = 0; i < floors.Count; i++)
            {
                var floor = floors[i];
                LightsAutoLayout.LightsLayoutType lightsLayoutType = floor.CurrentHSLightGroupMgr.CurrentLightOperationType;
                LightLogicGroup lightGroup = floor.CurrentHSLightGroupMgr.GetCurrenterLightLogicGroup(floor.CurrentLightAppliedType);
                // Default lights are generated only for floors in an automatic layout whose light
                // group for the floor's applied type holds no lights and no light object groups; a
                // Custom layout is never filled.
                if (lightsLayoutType != LightsAutoLayout.LightsLayoutType.Custom && lightGroup.HSLights.Count == 0 && lightGroup.HSLightObjectGroup.Count == 0)
                {
                    TSingleton<LightsAutoLayout>.Instance().AutoLightsDefault(floor);
                }

                // Every non-Custom floor then has its drop-ceiling lights updated and positions
                // reset, including a floor just filled above; ResetLightsPos takes no floor and
                // runs once per such floor.
                if (lightsLayoutType != LightsAutoLayout.LightsLayoutType.Custom)
                {
                    TSingleton<LightsAutoLayout>.Instance().UpdateDropCellingLight(floor, lightsLayoutType, floor.CurrentLightAppliedType);
                    TSingleton<LightsPositionDetection>.Instance().ResetLightsPos();
                }
            }
        }

        public void SaveIn3DState(MinoLix.Game.States.StateCallBackFunc stateCbFun = null)
        {
            // A clean house or an empty cache path does nothing, and stateCbFun is then never
            // invoked; the export handlers check IsDirty themselves and open their view directly
            // when clean.
            if (TSingleton<House>.Instance().IsDirty())
            {
                string metadata = TSingleton<UserHelper>.Instance().GenerateCacheFilePath();
                if (!string.IsNullOrEmpty(metadata))
                {
                    FileHelper.DeleteFile(metadata);
                    TSingleton<SettingOperation>.Instance().ResetAutoSaveTime();
                    // The old cache file is deleted and the autosave timer reset before SaveState
                    // is entered with the current state's type and the callback in SavingOptions.
                    TSingleton<StateManager>.Instance().GotoStateAsync(typeof(SaveState), new SavingOptions(TSingleton<StateManager>.Instance().GetCurState().GetType(), HouseType.e_3DType, metadata, false, stateCbFun));
                }
            }
        }

        private void ClickSaveAsBtn(GameObject obj)
        {
            string sFilePath = null;
            
            int result = StaticFuncs.DisplaySaveDialog(PcWindowsSetting.ParentHandle, "保存为", "", "", "hpack",
                "hpack文件(*.hpack)|*.hpack||", ref sFilePath);
            
            // A zero result returns without saving; unlike SaveIn3DState, a chosen path is saved
            // whether or not House is dirty.
            if (result == 0)
            {
                return;
            }

            if (!string.IsNullOrEmpty(sFilePath))
            {
                // An existing file at the chosen path is deleted first; SaveState then gets that
                // path with true as the fourth SavingOptions argument, where the cache-file saves
                // pass false.
                if (File.Exists(sFilePath))
                {
                    FileHelper.DeleteFile(sFilePath);
                }

                TSingleton<StateManager>.Instance().GotoStateAsync(typeof(SaveState), new SavingOptions(
                TSingleton<StateManager>.Instance().GetCurState().GetType(), HouseType.e_3DType, sFilePath, true));
            }
        }

        public void UpdateMousePos()
        {
            m_MousePos = Input.mousePosition;
        }

        void DrawGoodsItem()
        {
            if (m_IsDragMove)
            {
                DrawUIImg();
            }
        }

        void DrawUIImg()
        {
            // The preview is a 30×30 pixel quad centred on m_MousePos: with the mouse at (100,
            // 200) its corners run from (85, 185) to (115, 215), listed bottom-left, top-left,
            // top-right, bottom-right.
            float half = 15.0f;
            Vector2[] vertices = new Vector2[]
            {
                new Vector2(m_MousePos.x - half, m_MousePos.y - half),
                new Vector2(m_MousePos.x - half, m_MousePos.y + half),
                new Vector2(m_MousePos.x + half, m_MousePos.y + half),
                new Vector2(m_MousePos.x + half, m_MousePos.y - half),
            };
            // UVs follow the same corner order, so the texture maps upright across the quad.
            Vector2[] uvs = new Vector2[]
            {
                        Vector2.zero,
                        Vector2.up,
                        Vector2.one,
                        Vector2.right,
            };
            Material _material = TSingleton<MaterialPool>.Instance().GetMaterial(DefaultProperty.DRAGUI_MATERIAL);
            // Nothing is drawn unless both the pooled drag material and m_Texture exist; alpha 170
            // of 255 draws the texture at about two-thirds opacity.
            if (_material != null && m_Texture != null)
            {
                _material.SetTexture("_MainTex", m_Texture);
                _material.SetColor("_Color", new Color32(255, 255, 255, 170));
                GLDraw.DrawQuad2D(vertices.ToList(), uvs.ToList(), _material, 1);
            }
        }

        public override void OnRenderUI()
        {
            DrawGoodsItem();
        }

        public void EndClickUIItem()
        {
            // All three drag fields are reset only when both the user data and the item object are
            // set; otherwise m_IsDragMove keeps its value.
            if (m_ObjUserData != null && m_lightItem != null)
            {
                m_IsDragMove = false;
                m_ObjUserData = null;
                m_lightItem = null;
            }
        }

        /// <summary>
        /// Y and Z with either Ctrl key held (PressedKey's Released and Pressed) redo and undo once a
        /// keystroke: key-down comes once a press.
        /// </summary>
        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            // Y and Z return true for any key state, so the key counts as handled even when
            // neither state matches and nothing runs; all other keys return false.
            switch (key)
            {
                case KeyCode.Y:
                    {
                        if (eKeyStat == PressedKey.Released || eKeyStat == PressedKey.Pressed)
                        {
                            Redo();
                        }
                        return true;
                    }
                case KeyCode.Z:
                    {
                        if (eKeyStat == PressedKey.Released || eKeyStat == PressedKey.Pressed)
                        {
                            Undo();
                        }
                        return true;
                    }
                default:
                    {
                        break;
                    }
            }

            return false;
        }

        private void OnClickUndo(GameObject obj)
        {
            Undo();
        }

        private void OnClickRecover(GameObject obj)
        {
            Redo();
        }


        private void Undo()
        {
            // The interactable flag set by UpdateUndoRedo guards both the button and the Z
            // shortcut, so an undo on an empty stack is never requested; Redo applies the same
            // rule to Y.
            Button btn = m_UndoBtn.GetComponent<Button>();
            if (btn != null && btn.interactable)
            {
                ActionManager.Get(ActionType.AMT_3D).Undo(UpdateUndoRedo);
            }
        }

        private void Redo()
        {
            Button btn = m_RecoverBtn.GetComponent<Button>();
            if (btn != null && btn.interactable)
            {
                ActionManager.Get(ActionType.AMT_3D).Redo(UpdateUndoRedo);
            }
        }

        public void ChangeMenuSpacing(bool isWide)
        {
            for (int i = 0; i < m_ListPanelItems.Length; i++)
            {
                // The chosen position array is indexed with the same i as m_ListPanelItems.
                RectTransform rectTrans = m_ListPanelItems[i].GetComponent<RectTransform>();
                if (isWide)
                {
                    rectTrans.anchoredPosition = m_ListPanelItemsWPos[i].GetComponent<RectTransform>().anchoredPosition;
                }
                else
                {
                    rectTrans.anchoredPosition = m_ListPanelItemsPos[i].GetComponent<RectTransform>().anchoredPosition;
                }
            }
        }

        public override void ApplyModelChanged()
        {
            // IsCameraSwitch is not cleared here, so each ApplyModelChanged refreshes the minimap
            // while it stays true; IsChangeMenuList is cleared after one respacing, using the same
            // 1680-pixel rule as OnShow.
            if(m_Model.Cast<Edit3DModel>().IsCameraSwitch)
            {
                TSingleton<UIController>.Instance().GetView<MiniMapView>().ApplyModelChange();
            }
            if (m_Model.Cast<Edit3DModel>().IsChangeMenuList)
            {
                if (Screen.width > 1680)
                {
                    ChangeMenuSpacing(true);
                }
                else
                {
                    ChangeMenuSpacing(false);
                }
                m_Model.Cast<Edit3DModel>().IsChangeMenuList = false;
            }
        }

        public override void OnResolutionChanged(float width, float height)
        {
            base.OnResolutionChanged(width, height);

            //切换分辨率调整小地图显示大小
            MainGameLoop.Get().UpdateMapTexture();
            //切换分辨率重设俯视的边界限制
            BaseState state = TSingleton<StateManager>.Instance().GetCurState();
            // Only TopViewState is re-fitted to the house; other states are left as they are.
            if (state is TopViewState)
            {
                (state as TopViewState).AdjustToHouse();
            }
        }

        public override bool OnLButtonDown(Vector3 pos)
        {
            // During a drag every left press is claimed; otherwise presses inside m_TopMenuPanel
            // are claimed and the rest return false.
            if (m_IsDragMove)
            {
                return true;
            }
            if (ScreenPointTest(m_TopMenuPanel, pos))
            {
                return true;
            }

            if (ScreenPointTest(m_TopMenuPanel, pos))
            {
                return true;
            }
            return false;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            if (m_IsDragMove)
            {
                // Releasing the left button ends the drag through EndClickUIItem and reports the
                // event handled whatever that call resets.
                EndClickUIItem();
                return true;
            }

            if (ScreenPointTest(m_TopMenuPanel, pos))
            {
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
            if (ScreenPointTest(m_TopMenuPanel, pos))
            {
                return true;
            }

            return false;
        }

        public override bool OnRButtonUp(Vector3 pos)
        {
            if (m_IsDragMove)
            {
                // A right-button release cancels the drag by clearing the flag alone;
                // m_ObjUserData and m_lightItem keep their values.
                m_IsDragMove = false;
                return true;
            }
            if (ScreenPointTest(m_TopMenuPanel, pos))
            {
                return true;
            }

            return false;
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            // Only records the position for the drag preview and never claims the move.
            UpdateMousePos();

            return false;
        }

        private void SetLeftPanel(ThreeDLeftPanel panel, bool bShow)
        {
            if(panel == ThreeDLeftPanel.GoodsPanel)
            {
                GoodsWebView goodsWebView = TSingleton<UIController>.Instance().GetView<GoodsWebView>();
                GameObject goGoodsWebView = goodsWebView.GetBrowserPanel();
                // The goods browser moves only when its panel exists and it is not unfolded; an
                // unfolded browser stays put for both show and hide.
                if (goGoodsWebView != null && !goodsWebView.IsUnFoldState())
                {
                    RectTransform goodsRect = goGoodsWebView.GetComponent<RectTransform>();
                    Vector2 v2Original = goodsRect.anchoredPosition;
                    if (bShow)
                    {
                        // Shown slides to x = 0; hidden slides left by the panel width plus 32
                        // units, so a 300-wide panel ends at x = -332. The y position is kept.
                        UITweenPos.MoveTo(goGoodsWebView, new Vector2(0, v2Original.y), 1, null);
                    }
                    else
                    {
                        UITweenPos.MoveTo(TSingleton<UIController>.Instance().GetView<GoodsWebView>().GetBrowserPanel(), new Vector2(-goodsRect.rect.width - 32, v2Original.y), 1, null);
                    }
                }
            }
            else if(panel == ThreeDLeftPanel.LightsPanel)
            {
                RectTransform lightsRect = LeftLightsPanel.GetComponent<RectTransform>();
                Vector2 v2Original = lightsRect.anchoredPosition;
                if(bShow)
                {
                    UITweenPos.MoveTo(LeftLightsPanel, new Vector2(0, v2Original.y), 1);
                }
                else
                {
                    // The lights panel hides at exactly minus its width, with no extra margin.
                    UITweenPos.MoveTo(LeftLightsPanel, new Vector2(-lightsRect.rect.width, v2Original.y), 1);
                }
            }
        }

        /// <summary>
        /// 控制近景三维光照是否显示
        /// </summary>
        [ConsoleAttribute]
        public static void Show3DLights()
        {
            // Console command that sets SpawnManager.GlobalShowLight to true.
            SpawnManager.GlobalShowLight = true;
        }

        /// <summary>
        /// 检测门窗方向
        /// </summary>
        [ConsoleAttribute]
        public static void CheckWindoor()
        {
            // Console command acting on Selected0; the message picks its wording from
            // IsFacingOuter's return value and appends the returned direction.
            Game.WinDoor.WinDoorBase winDoor = TSingleton<SelectionManager>.Instance().Selected0 as Game.WinDoor.WinDoorBase;
            if (winDoor != null)
            {
                Vector3 dir;
                bool bFacingOuter = false;
                bool bOk = false; 
                bool bFront = false; 
                bOk = winDoor.IsFacingOuter(out dir, out bFacingOuter, out bFront);
                TSingleton<UIHelper>.Instance().LogMessage("选中门窗是 " + (bOk ? "户外 的，方向是" : "户内 的, 方向是" ) + dir, MessageColor.Black);
            }
            else
            {
                TSingleton<UIHelper>.Instance().LogMessage("选中门窗是空的~", MessageColor.Black);
            }
        }


        private void ShowResInit()
        {
            // The bar is reset and shown only when not already visible and at least one resource
            // is counted; a zero count leaves it hidden and keeps the division in
            // RefreshProgressValue off that path.
            if (!m_ResProgressSlider.gameObject.activeInHierarchy
                && TSingleton<ResourceLoadStatisticalMgr>.Instance().ResStatistical.ResourceCount > 0
                )
            {
                m_ResProgressSlider.value = 0;
                // Placeholder text, replaced by RefreshProgressValue right after.
                m_ResProgressText.text = "加载进度：0/0";
                m_ResProgressSlider.gameObject.SetActive(true);

                RefreshProgressValue();
            }
        }

        private void RefreshProgressValue()
        {
            var res = TSingleton<ResourceLoadStatisticalMgr>.Instance().ResStatistical;

            int nowLoadFinish = res.GetFinshedLoad();
            int nowLoading = res.GetUnfinished();
            int nowLoadNoSuccess = TSingleton<MinoLix.Game.InitModelProcess>.Instance().GetUnSuccessCount();
            // The numerator adds finished, still-loading and failed counts: 40 resources with 12
            // finished, 5 loading and 3 failed give 20, so the slider reads 0.5.
            int curPercent = nowLoadFinish + nowLoading + nowLoadNoSuccess;

            // The casts make this a float division; integer division would give 0 for every
            // partial count.
            float progressValue = (float)curPercent / (float)res.ResourceCount;

            m_ResProgressSlider.value = progressValue;
            string resStatisticalData = res.GetResourceStatisticalData();
            string resSpeedData = TSingleton<MinoLix.Game.SpawnsLoadProgress>.Instance().GetSpeedStringOnInit();

            m_ResProgressText.text = resStatisticalData + resSpeedData;


            // Reaching or passing the total pins the slider to 1 and hides it; ShowResInit can
            // show it again for the next load.
            if (curPercent >= res.ResourceCount)
            {
                m_ResProgressSlider.value = 1.0f;
                m_ResProgressSlider.gameObject.SetActive(false);
            }
        }
    }
}
