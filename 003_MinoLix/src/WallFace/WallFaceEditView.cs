/*
 * Runs the Unity view for editing tiled areas and waistlines laid on one wall face. The selection,
 * drag state, creation state and undo steps live in the WallFaceOperation singleton; canvas scale
 * and center live in WallFaceEditModel. Mouse and key handlers turn input into creating,
 * selecting, dragging and deleting areas, using the hover class that Tick works out each frame.
 * Panel widgets write gap, angle, offset, alignment, tile size and thickness into the selected
 * waistline or area, and each write is followed by RefreshTileZone. OnRender then draws the wall,
 * its areas and the overlays in screen pixels through GLDraw, with MeterToScreen and ScreenToMeter
 * converting between pixels and meters.
 */
using MinoLix.Core;
using MinoLix.UIMgr;
using MinoLix.Utility;
using MinoLix.Game.HouseManager;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
namespace MinoLix.WallFace
{
    /// <summary>
    /// Presenter for wall face edit mode. Its own state is the panel widgets, the mouse-press
    /// bookkeeping and a cache of draw materials; everything about areas and waistlines is read
    /// from or written to WallFaceOperation on each call, never cached here.
    /// </summary>
    public class WallFaceEditView : ViewPresenter
    {
        #region Top Panel
        /// <summary>
        /// The menu bar, area edit, raise and style panels are hit-tested in IsPointHoverOnUI, so a
        /// left click over any of them never reaches the canvas logic.
        /// </summary>
        [SerializeField] GameObject m_MenuBarPanel;
        [SerializeField] GameObject m_BtnExit;
        [SerializeField] GameObject m_BtnClear;
        [SerializeField] GameObject m_BtnSave;
        [SerializeField] GameObject m_BtnRecover;
        [SerializeField] GameObject m_BtnUndo;
        [SerializeField] GameObject m_BtnSelectArea;
        [SerializeField] GameObject m_ShowBtn;
        [SerializeField] GameObject m_ShowPanel;

        /// <summary>
        /// These four toggles are read on demand (render, selection, snapping), and SetShow can
        /// swap them at runtime in the order side length, side distance, raise, absorb.
        /// </summary>
        [SerializeField] Toggle m_SideLengthToggle;
        [SerializeField] Toggle m_SideDisToggle;
        [SerializeField] Toggle m_RaiseToggle;
        [SerializeField] Toggle m_AbsorbToggle;
        #endregion

        #region Area Setting Panel
        /// <summary>
        /// The area edit panel is shown on selection by OnSelectArea and hidden with its dropdown
        /// and style sub-panel by HideAreaSettingPanel.
        /// </summary>
        [SerializeField] GameObject m_AreaEditPanel;

        [SerializeField] GameObject m_BtnAreaSettingClose;
        [SerializeField] GameObject m_BtnAreaNormalPave;
        [SerializeField] GameObject m_BtnAreaGradientPave;
        [SerializeField] GameObject m_GapColorBtn;
        [SerializeField] GameObject m_AlignStyleBtn;
        [SerializeField] GameObject m_AlignStylePanel;
        /// <summary>
        /// Marker image that is re-parented under whichever alignment item is current and centred
        /// on it with a zero anchored position.
        /// </summary>
        [SerializeField] RectTransform m_AlignSelectedImg;

        /// <summary>
        /// X and Y offset sliders work in the same units as the tile size: their maxValue is set to
        /// the tile length UScale and tile width VScale, so an offset ranges over one tile.
        /// </summary>
        [SerializeField] Slider m_XAxisSlider;
        [SerializeField] Slider m_YAxisSlider;
        [SerializeField] Slider m_AngleSlider;
        /// <summary>
        /// The gap width slider and its text work in millimetres; area.GapWidth is in meters and is
        /// multiplied or divided by 1000 at the boundary.
        /// </summary>
        [SerializeField] Slider m_GapWidthSlider;

        [SerializeField] GameObject m_txtXAxis;
        [SerializeField] GameObject m_txtYAxis;
        [SerializeField] GameObject m_txtAngle;
        [SerializeField] GameObject m_txtGapWidth;

        /// <summary>
        /// Each up/down trim button only nudges its slider; the slider's change callback then does
        /// the real update, and the slider clamps the result to its range.
        /// </summary>
        [SerializeField] GameObject m_XAxisUpBtn;
        [SerializeField] GameObject m_XAxisDnBtn;
        [SerializeField] GameObject m_YAxisUpBtn;
        [SerializeField] GameObject m_YAxisDnBtn;
        [SerializeField] GameObject m_AngleUpBtn;
        [SerializeField] GameObject m_AngleDnBtn;
        [SerializeField] GameObject m_GapWidthUpBtn;
        [SerializeField] GameObject m_GapWidthDnBtn;
        #endregion

        #region Style Setting Panel
        [SerializeField] GameObject m_StyleSettingBtn;
        [SerializeField] GameObject m_StyleSettingPanel;
        [SerializeField] GameObject m_CloseStyleSettingBtn;
        /// <summary>
        /// Rect of the tile preview drawn by DrawTileImgUI; its position and width size the preview
        /// and it is also the hit area for IsHoverOnTileStyleImg.
        /// </summary>
        [SerializeField] RectTransform m_StyleSettingImgTrans;
        [SerializeField] GameObject m_txtStyleLength;
        [SerializeField] GameObject m_txtStyleWidth;
        [SerializeField] Text m_TextStyleName;
        /// <summary>
        /// Both spec toggle panels hold toggles whose GameObject names are "length*width" in
        /// millimetres; InitSpecTogglesState shows only one of the two panels depending on whether
        /// a waistline is selected.
        /// </summary>
        [SerializeField] GameObject m_TileSpecTogglesPanel;
        [SerializeField] GameObject m_WaistlineSpecSpecTogglesPanel;
        [SerializeField] GameObject m_ConfirmStyleSettingBtn;

        #endregion

        #region Raise Panel
        /// <summary>
        /// Thickness ("raise") panel; it follows the selection on screen through
        /// ResetRaisePanelPosition, which runs on every render while the panel is active.
        /// </summary>
        [SerializeField] GameObject m_AreaRaisePanel;
        [SerializeField] GameObject m_txtAreaRaise;

        #endregion

        protected override void PostInit()
        {
            // Handlers are bound once here rather than on each show; UIEventListener callbacks are
            // assigned with "=", so registering again would replace them rather than add
            // duplicates.
            base.PostInit();
            // The left web panel is asked during mouse handling whether it is dragging an item
            // image; while it is, canvas clicks and moves are left to that panel.
            m_LeftPanelWebView = TSingleton<UIController>.Instance().GetView<MinoLix.WebPage.WallFaceLeftPanelWebView>();
            m_EditModel = m_Model.Cast<WallFaceEditModel>();
            RegisterTopPanelEvent();
            RegisterAreaSettingPanelEvent();
            RegisterStyleSettingPanelEvent();
        }

        protected override void OnShow()
        {
            base.OnShow();
            // The conversion delegates are installed before the distance manager is initialised,
            // because that manager is also handed MeterToScreen and the edit operations convert
            // through these two methods.
            TSingleton<WallFaceOperation>.Instance().InitCoordinateChangeDel(ScreenToMeter, MeterToScreen);
            TSingleton<WallFaceDistanceManager>.Instance().Init(TSingleton<WallFaceOperation>.Instance().WallFaceData, MeterToScreen);
            // A fresh cache drops draw materials keyed by hash codes of materials from a previous
            // session.
            m_dicDrawMats = new Dictionary<int, Material>();
            // Defers fitting the wall to the screen until the first OnRender, where Screen size
            // and wall data are read.
            m_bAdjustToCenter = true;
            // Resets the temp save state, the same call the save button makes; HasDirty is what
            // the exit and select buttons later query.
            TSingleton<WallFaceOperation>.Instance().TempSaveReset();
        }

        protected override void OnHide()
        {
            base.OnHide();
            // Panels are closed and the temp save cleared so that the next OnShow starts with no
            // open panels and a fresh temp save state.
            HideAreaRaisePanel();
            HideAreaSettingPanel();
            TSingleton<WallFaceOperation>.Instance().ClearTempSave();
        }

        public override void Tick(float deltaTime)
        {
            // Hover is classified once per frame here and stored in m_HoverState; OnLButtonDown
            // acts on that stored value instead of testing again.
            Vector2 vMousePos = Input.mousePosition;
            // While a new area is being created, no hover target applies; the return comes before
            // ClearHoverData, so hover data from before creation mode is not cleared here.
            if (TSingleton<WallFaceOperation>.Instance().IsNewAreaMode())
            {
                m_HoverState = HoverState.None;
                return;
            }
            // Hover data is cleared first because IsHoverOnAreaCorner and IsHoverOnAreaLine store
            // the hit point or line in the model as a side effect, and a stale hit must not
            // survive a miss.
            m_EditModel.ClearHoverData();
            Vector2 vMeterPos = ScreenToMeter(vMousePos);
            // Corners win over lines, so a click near a vertex drags the vertex rather than an
            // edge; corners are only tested with an area selected.
            if (IsHoverOnAreaCorner(vMeterPos) && HasSelectedArea())
            {
                m_HoverState = HoverState.Corner;
                return;
            }
            // Line hover is skipped while a waistline is being dragged, so the drag keeps its
            // state instead of turning into a line hover.
            if (!TSingleton<WallFaceOperation>.Instance().IsDragWaistline() && IsHoverOnAreaLine(vMeterPos))
            {
                m_HoverState = HoverState.Line;
                return;
            }
            // Any other active drag leaves the state at None; only free movement with no drag
            // counts as hovering the canvas.
            if (TSingleton<WallFaceOperation>.Instance().IsDragMode())
            {
                m_HoverState = HoverState.None;
                return;
            }
            m_HoverState = HoverState.Canvas;
        }

        #region Top Panel Event
        private void RegisterTopPanelEvent()
        {
            // onEnter only is bound for the show button; hovering opens the show panel as an alert
            // sub-panel.
            UIEventListener.Get(m_BtnClear).onClick = OnClickClearBtn;
            UIEventListener.Get(m_BtnExit).onClick = OnClickExitBtn;
            UIEventListener.Get(m_BtnSave).onClick = OnClickSaveBtn;
            UIEventListener.Get(m_ShowBtn).onEnter = OnEnterShowBtn;

            // Toggles use the click listener, and each handler reads isOn at the moment of the
            // click.
            UIEventListener.Get(m_SideDisToggle.gameObject).onClick = OnClickSideDisToggle;
            UIEventListener.Get(m_SideLengthToggle.gameObject).onClick = OnClickSideLengthToggle;
            UIEventListener.Get(m_RaiseToggle.gameObject).onClick = OnClickRaiseToggle;

            UIEventListener.Get(m_BtnUndo).onClick = OnClickUnDoBtn;
            UIEventListener.Get(m_BtnRecover).onClick = OnClickRecoverBtn;

            // Hover
            UIEventListener.Get(m_BtnRecover).onEnter = OnEnterRecoverBtn;
            UIEventListener.Get(m_BtnRecover).onExit = OnExitRecoverBtn;
            UIEventListener.Get(m_BtnClear).onEnter = OnEnterDoClear;
            UIEventListener.Get(m_BtnClear).onExit = OnExitDoClear;
            UIEventListener.Get(m_BtnSave).onEnter = OnEnterDoSave;
            UIEventListener.Get(m_BtnSave).onExit = OnExitDoSave;
            UIEventListener.Get(m_BtnUndo).onEnter = OnEnterUndo;
            UIEventListener.Get(m_BtnUndo).onExit = OnExitUndo;

            // Leaving to area selection goes through the same dirty check as Exit but lands in
            // WallFaceToolEnterState.
            UIEventListener.Get(m_BtnSelectArea).onClick = OnClickSelectAreaBtn;
        }

        private void OnClearCallBack(GameObject obj)
        {
            // The message box is closed first whichever button was pressed; only a GameObject
            // named "YesBtn" clears, anything else just dismisses.
            TSingleton<Tool.UIHelper>.Instance().HideMessageBox();
            string btnName = obj.name;
            if (btnName == "YesBtn")
            {
                // After all areas are cleared the result is recorded with TempSave, the
                // right-click menu is hidden and the selection with its panels is dropped.
                TSingleton<WallFaceOperation>.Instance().ClearAllWallFaceArea();
                TSingleton<WallFaceOperation>.Instance().TempSave();
                TSingleton<Tool.UIHelper>.Instance().ShowRightMenuView(false);
                OnClearSelectedArea();
            }
        }

        private void OnClickClearBtn(GameObject obj)
        {
            // When AreaGroup.IsVaild is false the button does nothing and no confirmation is
            // shown.
            if (TSingleton<WallFaceOperation>.Instance().WallFaceData.AreaGroup.IsVaild)
            {
                TSingleton<Tool.UIHelper>.Instance().ShowMessageBox("提示", "确定要清空?", MessageBox.MessageBoxStyle.MB_YESNO, OnClearCallBack, true);
            }
        }

        private void OnClickExitBtn(GameObject obj)
        {
            // With unsaved changes a yes/no/cancel box decides in OnConfirmExit; with none the
            // view exits at once.
            if (TSingleton<WallFaceOperation>.Instance().HasDirty())
            {
                TSingleton<Tool.UIHelper>.Instance().ShowMessageBox("提示", "数据存在更新，是否保存?", MessageBox.MessageBoxStyle.MB_YESNOCANCEL, OnConfirmExit, true);
            }
            else
            {
                Exit();
            }
        }

        //此方法中保存或恢复数据，放回房间，只是WallFaceArea而已
        private void OnConfirmExit(GameObject obj)
        {
            // Yes keeps the edits and marks the house dirty; No rolls the wall face back with
            // RecoverToOrigin before leaving; Cancel or any other button only closes the box and
            // stays in the editor.
            TSingleton<Tool.UIHelper>.Instance().HideMessageBox();
            string btnName = obj.name;
            if (btnName == "YesBtn")
            {
                TSingleton<Game.HouseManager.House>.Instance().MarkDirty(true);
                Exit();
            }
            else if (btnName == "NoBtn")
            {
                TSingleton<WallFaceOperation>.Instance().RecoverToOrigin();
                Exit();
            }
        }

        private void OnConfirmExitToSelect(GameObject obj)
        {
            // Mirrors OnConfirmExit but continues to ExitToSelect, so both paths leave the data in
            // the same kept or restored state.
            TSingleton<Tool.UIHelper>.Instance().HideMessageBox();
            string btnName = obj.name;
            if (btnName == "YesBtn")
            {
                TSingleton<Game.HouseManager.House>.Instance().MarkDirty(true);
                ExitToSelect();
            }
            else if (btnName == "NoBtn")
            {
                TSingleton<WallFaceOperation>.Instance().RecoverToOrigin();
                ExitToSelect();
            }
        }

        private void Exit()
        {
            // Requests the overview state, lets the operation finish its exit and turns the main
            // bar buttons back on.
            TSingleton<Game.State.StateManager>.Instance().GotoStateAsync(typeof(Game.States.OverlookState));
            TSingleton<WallFaceOperation>.Instance().OnExit();
            TSingleton<UIController>.Instance().GetView<MainBar.MainBarView>().DisableBtnOrActiveBtn(true);
        }

        private void ExitToSelect()
        {
            // Returns to the wall face area pick state and lets the operation finish leaving the
            // selected area.
            TSingleton<Game.State.StateManager>.Instance().GotoStateAsync(typeof(Game.States.WallFaceToolEnterState));
            TSingleton<WallFaceOperation>.Instance().OnExitSelectArea();
        }

        private void OnClickUnDoBtn(GameObject obj)
        {
            Undo();
        }

        private void OnClickRecoverBtn(GameObject obj)
        {
            Redo();
        }

        private void Undo()
        {
            // Undo is gated by the button's interactable flag, which outside code sets through
            // SetUnDoBtnInteractable, so the Ctrl/Shift+Z shortcut obeys the same enable state as
            // the button.
            if (m_BtnUndo.GetComponent<Button>().interactable)
            {
                TSingleton<WallFaceOperation>.Instance().Undo();
                // The selection and its panels are cleared after each undo, so no panel keeps
                // showing values of the previous state.
                OnClearSelectedArea();
            }
        }

        private void Redo()
        {
            // Redo uses the recover button's interactable flag as its gate, like Undo, and also
            // drops the selection afterwards.
            if (m_BtnRecover.GetComponent<Button>().interactable)
            {
                TSingleton<WallFaceOperation>.Instance().Recover();
                OnClearSelectedArea();
            }
        }

        private void OnClickSelectAreaBtn(GameObject obj)
        {
            // Same dirty check as the exit button; the answer is handled by OnConfirmExitToSelect.
            if (TSingleton<WallFaceOperation>.Instance().HasDirty())
            {
                TSingleton<Tool.UIHelper>.Instance().ShowMessageBox("提示", "数据存在更新，是否保存?", MessageBox.MessageBoxStyle.MB_YESNOCANCEL, OnConfirmExitToSelect, true);
            }
            else
            {
                ExitToSelect();
            }
        }

        public void SetUnDoBtnInteractable(bool isInteractable)
        {
            // Public so the undo history owner can enable or disable the button; Undo reads this
            // flag back.
            m_BtnUndo.GetComponent<Button>().interactable = isInteractable;
        }

        public void SetRecoverBtnInteractable(bool isInteractable)
        {
            m_BtnRecover.GetComponent<Button>().interactable = isInteractable;
        }

        private void OnClickSaveBtn(GameObject obj)
        {
            // Saving marks the house dirty and resets the temp save state, which clears what
            // HasDirty reports, without leaving the editor.
            TSingleton<Game.HouseManager.House>.Instance().MarkDirty(true);
            TSingleton<WallFaceOperation>.Instance().TempSaveReset();
            TSingleton<Tool.UIHelper>.Instance().LogMessage("保存成功！", HUD.MessageColor.Black);
        }

        private void OnEnterShowBtn(GameObject obj)
        {
            // Shows m_ShowPanel inside the shared alert sub-panel of type WallFaceShow while the
            // pointer enters the show button.
            TSingleton<Tool.UIHelper>.Instance().ShowAlertSubPanelView(true, AlertSubPanelView.SubPanelType.WallFaceShow, m_ShowPanel);
        }

        private void OnExitShowBtn(GameObject obj)
        {

        }

        public void OnClickSideDisToggle(GameObject obj)
        {
            // Only acts when an area or waistline is selected; while the toggle stays on,
            // OnDrawSelectedArea also calls OnShowOtherSeg every frame, so turning it off is the
            // case this handler decides.
            if (HasSelectedArea() || HasSelectedWaistline())
            {
                if (m_SideDisToggle.isOn)
                {
                    TSingleton<WallFaceDistanceManager>.Instance().OnShowOtherSeg();
                }
                else
                {
                    TSingleton<WallFaceDistanceManager>.Instance().OnHideOtherSeg();
                }
            }
        }

        public void OnClickSideLengthToggle(GameObject obj)
        {
            // Same rule as the distance toggle but for the selected shape's own side lengths;
            // OnDrawSelectedArea repeats OnShowSelfSeg each frame while on.
            if (HasSelectedArea() || HasSelectedWaistline())
            {
                if (m_SideLengthToggle.isOn)
                {
                    TSingleton<WallFaceDistanceManager>.Instance().OnShowSelfSeg();
                }
                else
                {
                    TSingleton<WallFaceDistanceManager>.Instance().OnHideSelfSeg();
                }
            }
        }

        public void OnClickRaiseToggle(GameObject obj)
        {
            // The raise panel is offered for a selected area, or for a waistline only when it has
            // a tile zone, the same case GetSelectedDefaultAreaWithTileZone covers.
            if (HasSelectedArea() || HasSelectedWaistlineWithTileZone())
            {
                if (m_RaiseToggle.isOn)
                {
                    ShowAreaRaisePanel();
                }
                else
                {
                    HideAreaRaisePanel();
                }
            }
        }

        /// <summary>
        /// These read the toggles live, so the render code always follows the current toggle state.
        /// </summary>
        private bool ShowSideLength
        {
            get { return m_SideLengthToggle.isOn; }
        }

        private bool ShowSideDis
        {
            get { return m_SideDisToggle.isOn; }
        }

        private bool ShowRaise
        {
            get { return m_RaiseToggle.isOn; }
        }

        void OnEnterDoSave(GameObject obj)
        {
            // Each of the four hover-in handlers shows the sprite of the button's child named
            // "Image" at that child's position; the button must have such a child with an Image
            // component.
            Transform tran = obj.transform.Find("Image");
            TSingleton<Tool.UIHelper>.Instance().ShowAlertImgView(true, tran.GetComponent<Image>().sprite, tran.position);
        }

        void OnExitDoSave(GameObject obj)
        {
            // The matching hover-out handlers hide the alert image by passing false with a null
            // sprite.
            TSingleton<Tool.UIHelper>.Instance().ShowAlertImgView(false, null, Vector2.zero);
        }

        void OnEnterUndo(GameObject obj)
        {
            Transform tran = obj.transform.Find("Image");
            TSingleton<Tool.UIHelper>.Instance().ShowAlertImgView(true, tran.GetComponent<Image>().sprite, tran.position);
        }

        void OnExitUndo(GameObject obj)
        {
            TSingleton<Tool.UIHelper>.Instance().ShowAlertImgView(false, null, Vector2.zero);
        }

        void OnEnterDoClear(GameObject obj)
        {
            Transform tran = obj.transform.Find("Image");
            TSingleton<Tool.UIHelper>.Instance().ShowAlertImgView(true, tran.GetComponent<Image>().sprite, tran.position);
        }

        void OnExitDoClear(GameObject obj)
        {
            TSingleton<Tool.UIHelper>.Instance().ShowAlertImgView(false, null, Vector2.zero);
        }

        void OnEnterRecoverBtn(GameObject obj)
        {
            Transform tran = obj.transform.Find("Image");
            TSingleton<Tool.UIHelper>.Instance().ShowAlertImgView(true, tran.GetComponent<Image>().sprite, tran.position);
        }

        void OnExitRecoverBtn(GameObject obj)
        {
            TSingleton<Tool.UIHelper>.Instance().ShowAlertImgView(false, null, Vector2.zero);
        }
        #endregion

        #region Area Menu Event

        #region Setting Panel

        private void RegisterAreaSettingPanelEvent()
        {
            UIEventListener.Get(m_BtnAreaSettingClose).onClick = OnClickAreaSettingCloseBtn;
            // The lambda passes the button's current colour as the dialog's starting colour, so
            // the picker opens on the colour shown.
            UIEventListener.Get(m_GapColorBtn).onClick = (obj) =>
            {
                Image colBtn = m_GapColorBtn.GetComponent<Image>();
                OnClickGapColorBtn(colBtn.color);
            };
            UIEventListener.Get(m_BtnAreaNormalPave).onClick = OnClickAreaNormalPaveBtn;
            UIEventListener.Get(m_BtnAreaGradientPave).onClick = OnClickAreaGradientPaveBtn;

            // Align
            UIEventListener.Get(m_AlignStyleBtn).onClick = OnClickAlignStyleBtn;
            // Alignment menu items are the children of the panel's first child; each item's name
            // must parse as an int, which int.Parse enforces by throwing, and is stored as user
            // data to be cast to AreaAlignment on click.
            Transform AlignMenu = m_AlignStylePanel.transform.GetChild(0);
            for (int i = 0; i < AlignMenu.childCount; i++)
            {
                UIEventListener listener = UIEventListener.Get(AlignMenu.GetChild(i).gameObject);
                listener.m_UserData = int.Parse(AlignMenu.GetChild(i).name);
                listener.onClick = OnClickAlignBtn;
            }

            // XAxis YAxis angle
            UIEventListener.Get(m_XAxisUpBtn).onClick = (obj) => { OnClickXAxisTrimBtn(0.01f); };
            UIEventListener.Get(m_XAxisDnBtn).onClick = (obj) => { OnClickXAxisTrimBtn(-0.01f); };
            UIEventListener.Get(m_YAxisUpBtn).onClick = (obj) => { OnClickYAxisTrimBtn(0.01f); };
            UIEventListener.Get(m_YAxisDnBtn).onClick = (obj) => { OnClickYAxisTrimBtn(-0.01f); };
            // Angle trims step one degree and gap width trims one millimetre, matching the units
            // of those sliders.
            UIEventListener.Get(m_AngleUpBtn).onClick = (obj) => { OnClickAngleTrimBtn(1); };
            UIEventListener.Get(m_AngleDnBtn).onClick = (obj) => { OnClickAngleTrimBtn(-1); };
            UIEventListener.Get(m_GapWidthUpBtn).onClick = (obj) => { OnClickGapWidthTrimBtn(1); };
            UIEventListener.Get(m_GapWidthDnBtn).onClick = (obj) => { OnClickGapWidthTrimBtn(-1); };
        }

        private void OnClickAreaSettingCloseBtn(GameObject obj)
        {
            // Closing the area panel hides the whole panel group; see HideAreaSettingPanel.
            HideAreaSettingPanel();
        }

        private void ShowAreaSettingPanel()
        {
            m_AreaEditPanel.SetActive(true);

        }

        private void HideAreaSettingPanel()
        {
            // Besides the panel, the alignment dropdown is closed with its arrow reset, and the
            // style panel is closed with its snapshot dropped without restoring it, so style edits
            // made before closing stay applied.
            m_AreaEditPanel.SetActive(false);
            m_AlignStyleBtn.transform.Find("Arrow").localScale = Vector3.one;
            m_AlignStylePanel.SetActive(false);

            m_StyleSettingPanel.SetActive(false);
            m_StyleSettingTileDataTemp = null;
        }

        private void ClearAreaSettingUIEventListener()
        {
            // Passing null removes the slider and end-edit handlers, so the programmatic writes in
            // InitSelectedAreaSettingUI do not flow back into the selected area.
            UIEventListener.AddSliderOnValueChanged(m_XAxisSlider.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_YAxisSlider.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_AngleSlider.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_GapWidthSlider.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_txtXAxis, null);
            UIEventListener.AddInputOnEndEdit(m_txtYAxis, null);
            UIEventListener.AddInputOnEndEdit(m_txtAngle, null);
            UIEventListener.AddInputOnEndEdit(m_txtGapWidth, null);
        }

        private void AddAreaSettingUIEventListener()
        {
            // Re-attaches the handlers after the widgets show the new selection; from here on user
            // changes are written to the selection.
            UIEventListener.AddSliderOnValueChanged(m_XAxisSlider.gameObject, OnXAxisSliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_YAxisSlider.gameObject, OnYAxisSliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_AngleSlider.gameObject, OnAngleSliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_GapWidthSlider.gameObject, OnGapWidthSliderValueChanged);
            UIEventListener.AddInputOnEndEdit(m_txtXAxis, OnSetXAxisValue);
            UIEventListener.AddInputOnEndEdit(m_txtYAxis, OnSetYAxisValue);
            UIEventListener.AddInputOnEndEdit(m_txtAngle, OnSetAngleValue);
            UIEventListener.AddInputOnEndEdit(m_txtGapWidth, OnSetGapWidth);
        }

        private void UpdateAreaSettingPanel(WallFaceArea area)
        {
            // Detach, fill, reattach: Unity sliders raise onValueChanged when value is assigned,
            // and without the detach each fill would write the values back and rebuild the tile
            // zone.
            ClearAreaSettingUIEventListener();
            InitSelectedAreaSettingUI(area);
            AddAreaSettingUIEventListener();
            // When the style panel is already open while the selection changes, a new snapshot is
            // taken so a later "No" on close reverts to this area's data, not the previous one's.
            if (m_StyleSettingPanel.activeInHierarchy)
            {
                m_StyleSettingTileDataTemp = area.TileData.Copy();
                UpdateStyleSettingPanel(area);
            }
        }

        private void InitSelectedAreaSettingUI(WallFaceArea area)
        {
            // Loads the area's alignment, gap colour, rotation, offsets and gap width into the
            // widgets; offsets go with their slider maximum set to the tile size UScale or VScale.
            InitAlignmentPanel(area.Alignment);
            m_GapColorBtn.GetComponent<Image>().color = area.GapColor;
            m_AngleSlider.value = area.RotateAngle;
            m_XAxisSlider.value = area.Offset.x;
            m_XAxisSlider.maxValue = area.UScale;
            m_YAxisSlider.value = area.Offset.y;
            m_YAxisSlider.maxValue = area.VScale;
            // GapWidth is stored in meters and shown in millimetres: 0.002 becomes slider value 2
            // and text "2".
            m_GapWidthSlider.value = area.GapWidth * 1000;

            // The angle text is taken from the slider after assignment, so it shows the value the
            // slider actually holds.
            m_txtAngle.GetComponent<InputField>().text = m_AngleSlider.value.ToString();
            m_txtXAxis.GetComponent<EmInputField>().SetText(area.Offset.x);
            m_txtYAxis.GetComponent<EmInputField>().SetText(area.Offset.y);
            m_txtGapWidth.GetComponent<InputField>().text = (area.GapWidth * 1000).ToString("f0");
        }

        private void OnClickGapColorBtn(Color initColor)
        {
            // Opens the native Windows colour dialog owned by the application window handle.
            var hparent = PcWindowsSetting.ParentHandle;
            Color32 col = (Color32)initColor;
            // Packs the colour as a Win32 COLORREF with red in the low byte: (255, 128, 0) becomes
            // 0x000080FF.
            uint initParam = ((uint)col.r) | ((uint)col.g << 8) | ((uint)col.b << 16);
            uint color = 0;
            // Only a confirmed dialog (true) changes anything; the result is unpacked from the
            // same byte layout with alpha forced to 255.
            if (Win32Wrapper.ColorDialog(hparent, initParam, ref color))
            {
                Color32 col32 = new Color32((byte)(color & 0x000000FF), (byte)((color & 0x0000FF00) >> 8), (byte)((color & 0x00FF0000) >> 16), (byte)255);
                ChangeGapPanelColor(col32);
            }
        }

        private void ChangeGapPanelColor(Color32 col)
        {
            // Updates the button swatch first, then the model, so the panel and the selection show
            // the same colour.
            m_GapColorBtn.GetComponent<Image>().color = col;
            SetSelectedAreaGapColor(col);
        }

        private void SetSelectedAreaGapColor(Color colGap)
        {
            // Every SetSelectedArea* setter follows this rule: a selected waistline takes
            // precedence over a selected area, each write is followed by RefreshTileZone to
            // rebuild the tiles, and with nothing selected the call does nothing.
            if (HasSelectedWaistline())
            {
                WallFaceWaistLine waistline = TSingleton<WallFaceOperation>.Instance().SelectedWaistLine;
                waistline.GapColor = colGap;
                waistline.RefreshTileZone();
            }
            else if (HasSelectedArea())
            {
                WallFaceArea area = TSingleton<WallFaceOperation>.Instance().SelectedArea;
                area.GapColor = colGap;
                area.RefreshTileZone();
            }
        }

        //宽度Panel
        private void OnClickGapWidthTrimBtn(float delta)
        {
            // The slider clamps to its range, and its change callback applies the new width.
            m_GapWidthSlider.value += delta;
        }

        private void OnSetGapWidth(string strValue)
        {
            float inputValue = 0;
            // Input is in millimetres and must lie within the slider range; anything unparsable or
            // out of range puts the current slider value back into the text.
            if (!float.TryParse(strValue, out inputValue) || inputValue > m_GapWidthSlider.maxValue || inputValue < m_GapWidthSlider.minValue)
            {
                m_txtGapWidth.GetComponent<InputField>().text = m_GapWidthSlider.value.ToString("f0");
                return;
            }
            // Fractions are truncated, so "2.7" becomes 2; the slider callback then applies it
            // only if the value changed.
            int num = (int)inputValue;
            m_txtGapWidth.GetComponent<InputField>().text = num.ToString();
            m_GapWidthSlider.value = num;
        }

        private void OnGapWidthSliderValueChanged(float value)
        {
            //设置缝隙宽度输入框显示
            int num = (int)value;
            m_txtGapWidth.GetComponent<InputField>().text = num.ToString();
            // Converts millimetres to meters for the model: slider 3 becomes a gap width of 0.003.
            SetSelectedAreaGapWidth(num * 0.001f);
        }

        private void SetSelectedAreaGapWidth(float fGapWidth)
        {
            // Same waistline-first rule as SetSelectedAreaGapColor.
            if (HasSelectedWaistline())
            {
                WallFaceWaistLine waistline = TSingleton<WallFaceOperation>.Instance().SelectedWaistLine;
                waistline.GapWidth = fGapWidth;
                waistline.RefreshTileZone();
            }
            else if (HasSelectedArea())
            {
                WallFaceArea area = TSingleton<WallFaceOperation>.Instance().SelectedArea;
                area.GapWidth = fGapWidth;
                area.RefreshTileZone();
            }
        }

        #region Angle Panel
        //角度Panel
        private void OnClickAreaNormalPaveBtn(GameObject obj)
        {
            // Normal paving is angle 0; assigning the slider fires OnAngleSliderValueChanged,
            // which writes the angle to the selection.
            m_AngleSlider.value = 0.0f;
        }

        private void OnClickAreaGradientPaveBtn(GameObject obj)
        {
            // Diagonal paving is angle 45 and goes through the same slider callback.
            m_AngleSlider.value = 45.0f;
        }

        private void OnAngleSliderValueChanged(float value)
        {
            // Mirrors the slider into the text box, then writes the angle into the selection.
            m_txtAngle.GetComponent<InputField>().text = value.ToString();
            SetSelectedAreaAngle(value);
        }

        private void OnClickAngleTrimBtn(float delta)
        {
            m_AngleSlider.value += delta;
        }

        private void OnSetAngleValue(string strValue)
        {
            float inputValue = 0;
            // Typed angles must be 0 to 359 regardless of the slider's own range, which then
            // clamps again; rejected input puts the slider value back into the text rounded to
            // whole degrees.
            if (!float.TryParse(strValue, out inputValue) || inputValue > 359 || inputValue < 0)
            {
                m_txtAngle.GetComponent<InputField>().text = m_AngleSlider.value.ToString("f0");
                return;
            }
            m_AngleSlider.value = inputValue;
        }

        private void SetSelectedAreaAngle(float fAngle)
        {
            // Waistline first, then area, each followed by RefreshTileZone.
            if (HasSelectedWaistline())
            {
                WallFaceWaistLine waistline = TSingleton<WallFaceOperation>.Instance().SelectedWaistLine;
                waistline.RotateAngle = fAngle;
                waistline.RefreshTileZone();
            }
            else if (HasSelectedArea())
            {
                WallFaceArea area = TSingleton<WallFaceOperation>.Instance().SelectedArea;
                area.RotateAngle = fAngle;
                area.RefreshTileZone();
            }
        }
        #endregion

        #region Alignment Panel
        private void OnClickAlignStyleBtn(GameObject obj)
        {
            // Toggles the dropdown and flips the arrow vertically with a y scale of -1 while it is
            // open.
            bool isShow = !m_AlignStylePanel.activeSelf;
            m_AlignStylePanel.SetActive(isShow);
            if (isShow)
            {
                m_AlignStyleBtn.transform.Find("Arrow").localScale = new Vector3(1, -1, 1);
            }
            else
            {
                m_AlignStyleBtn.transform.Find("Arrow").localScale = Vector3.one;
            }
        }

        private void OnClickAlignBtn(GameObject obj)
        {
            // The alignment comes from the int stored in user data by
            // RegisterAreaSettingPanelEvent, so menu item names and enum values must agree.
            AreaAlignment alignment = (AreaAlignment)(int)obj.GetComponent<UIEventListener>().m_UserData;
            m_AlignStyleBtn.GetComponentInChildren<UnityEngine.UI.Text>().text = " " + GetAlignmentName(alignment);
            // Re-parents the selection marker under the clicked item and centres it, then applies
            // the alignment to the selection.
            m_AlignSelectedImg.SetParent(obj.transform);
            m_AlignSelectedImg.anchoredPosition = Vector2.zero;
            SetSelectedAreaAlignment(alignment);
        }

        private void SetSelectedAreaAlignment(AreaAlignment alignment)
        {
            // Waistline first, then area, each followed by RefreshTileZone.
            if (HasSelectedWaistline())
            {
                WallFaceWaistLine waistline = TSingleton<WallFaceOperation>.Instance().SelectedWaistLine;
                waistline.Alignment = alignment;
                waistline.RefreshTileZone();
            }
            else if (HasSelectedArea())
            {
                WallFaceArea area = TSingleton<WallFaceOperation>.Instance().SelectedArea;
                area.Alignment = alignment;
                area.RefreshTileZone();
            }
        }

        private void InitAlignmentPanel(AreaAlignment alignment)
        {
            m_AlignStyleBtn.GetComponentInChildren<UnityEngine.UI.Text>().text = " " + GetAlignmentName(alignment);
            Transform panelTran = m_AlignStylePanel.transform.GetChild(0);
            // Item index is the enum value minus one, so the enum starts at 1 and the menu
            // children must be in enum order.
            m_AlignSelectedImg.SetParent(panelTran.GetChild(((int)alignment) - 1));
            m_AlignSelectedImg.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }

        private string GetAlignmentName(AreaAlignment alignment)
        {
            // Maps each of the nine alignments to its Chinese display label; an unknown value
            // gives an empty label.
            switch (alignment)
            {
                case AreaAlignment.UpLeft:
                    {
                        return "左上对齐";
                    }
                case AreaAlignment.Up:
                    {
                        return "上对齐";
                    }
                case AreaAlignment.UpRight:
                    {
                        return "右上对齐";
                    }
                case AreaAlignment.Left:
                    {
                        return "左对齐";
                    }
                case AreaAlignment.Center:
                    {
                        return "居中对齐";
                    }
                case AreaAlignment.Right:
                    {
                        return "右对齐";
                    }
                case AreaAlignment.DownLeft:
                    {
                        return "左下对齐";
                    }
                case AreaAlignment.Down:
                    {
                        return "下对齐";
                    }
                case AreaAlignment.DownRight:
                    {
                        return "右下对齐";
                    }
                default:
                    break;
            }
            return "";
        }
        #endregion

        #region XAxis YAxis Panel

        private void OnXAxisSliderValueChanged(float value)
        {
            // The X offset is written into a copy of the current Offset taken from
            // GetSelectedDefaultAreaWithTileZone (a waistline's base area or the selected area),
            // so Y is kept and only X changes.
            m_txtXAxis.GetComponent<EmInputField>().SetText(value);
            Vector2 vOffset = GetSelectedDefaultAreaWithTileZone().Offset;
            vOffset.x = value;
            SetSelectedAreaOffset(vOffset);
        }

        private void OnClickXAxisTrimBtn(float delta)
        {
            // The slider clamps the nudged value to 0..tile length, and the change callback
            // applies it.
            m_XAxisSlider.value += delta;
        }


        private void OnSetXAxisValue(string strValue)
        {
            float inputValue;
            // Typed values are in display units, which are slider units times UNIT_RATIO; the
            // range check and the division back both use that ratio.
            if (!float.TryParse(strValue, out inputValue) || inputValue > m_XAxisSlider.maxValue * Game.DefaultProperty.UNIT_RATIO
                || inputValue < m_XAxisSlider.minValue * Game.DefaultProperty.UNIT_RATIO)
            {
                // Rejected input shows the current slider value again instead of the text that was
                // typed.
                m_txtXAxis.GetComponent<EmInputField>().SetText(m_XAxisSlider.value);
                return;
            }
            m_XAxisSlider.value =inputValue / Game.DefaultProperty.UNIT_RATIO;
        }

        private void OnYAxisSliderValueChanged(float value)
        {
            // Same as the X handler for the Y component of the offset.
            m_txtYAxis.GetComponent<EmInputField>().SetText(value);
            Vector2 vOffset = GetSelectedDefaultAreaWithTileZone().Offset;
            vOffset.y = value;
            SetSelectedAreaOffset(vOffset);
        }

        private void OnClickYAxisTrimBtn(float delta)
        {
            m_YAxisSlider.value += delta;
        }

        private void OnSetYAxisValue(string strValue)
        {
            float inputValue;
            // Same UNIT_RATIO scaling and range rule as OnSetXAxisValue, against the Y slider.
            if (!float.TryParse(strValue, out inputValue) || inputValue > m_YAxisSlider.maxValue * Game.DefaultProperty.UNIT_RATIO
                || inputValue < m_YAxisSlider.minValue * Game.DefaultProperty.UNIT_RATIO)
            {
                m_txtYAxis.GetComponent<EmInputField>().SetText(m_YAxisSlider.value);
                return;
            }
            m_YAxisSlider.value = inputValue / Game.DefaultProperty.UNIT_RATIO;
        }

        private void SetSelectedAreaOffset(Vector2 vOffset)
        {
            // Waistline first, then area, each followed by RefreshTileZone.
            if (HasSelectedWaistline())
            {
                WallFaceWaistLine waistline = TSingleton<WallFaceOperation>.Instance().SelectedWaistLine;
                waistline.Offset = vOffset;
                waistline.RefreshTileZone();
            }
            else if (HasSelectedArea())
            {
                WallFaceArea area = TSingleton<WallFaceOperation>.Instance().SelectedArea;
                area.Offset = vOffset;
                area.RefreshTileZone();
            }
        }
        #endregion

        #region Style Setting Panel

        private void RegisterStyleSettingPanelEvent()
        {
            UIEventListener.Get(m_StyleSettingBtn).onClick = OnClickStyleSettingBtn;
            UIEventListener.Get(m_CloseStyleSettingBtn).onClick = OnClickCloseStyleSettingBtn;
            UIEventListener.Get(m_ConfirmStyleSettingBtn).onClick = OnClickConfirmStyleSettingBtn;
            // Both spec panels get the same click handler; only one of them is visible at a time.
            RegistSpecToggles(m_TileSpecTogglesPanel);
            RegistSpecToggles(m_WaistlineSpecSpecTogglesPanel);
        }

        private void RegistSpecToggles(GameObject tglsPanel)
        {
            foreach (Toggle tgl in tglsPanel.GetComponentsInChildren<Toggle>())
            {
                UIEventListener.Get(tgl.gameObject).onClick = OnClickSpecToggle;
            }
        }

        private void OnClickSpecToggle(GameObject obj)
        {
            // The toggle's name holds the size in millimetres as "length*width"; "600*300" becomes
            // a length of 0.6 m and a width of 0.3 m. float.Parse throws if the name does not have
            // that form.
            string[] spec = obj.name.Split('*');
            Toggle tgl = obj.GetComponent<Toggle>();
            // Only a toggle being switched on applies a size; switching one off leaves the tiles
            // as they are.
            if (tgl != null && tgl.isOn)
            {
                float fLength = float.Parse(spec[0]) * 0.001f;
                float fWidth = float.Parse(spec[1]) * 0.001f;
                SetSelectedAreaStyleLength(fLength);
                SetSelectedAreaStyleWidth(fWidth);
                // The setters also reset the offset slider maxima; the millimetre text boxes are
                // refreshed from the new tile data afterwards.
                InitStyleSizeInputText();
            }
        }

        private void OnClickStyleSettingBtn(GameObject obj)
        {
            // The snapshot is taken only when the panel opens, so pressing the button again while
            // it is open does not overwrite the state a later "No" would revert to.
            if (!m_StyleSettingPanel.activeInHierarchy)
            {
                WallFaceArea area = GetSelectedDefaultAreaWithTileZone();
                UpdateStyleSettingPanel(area);
                m_StyleSettingTileDataTemp = area.TileData.Copy();
                m_StyleSettingPanel.SetActive(true);
            }
        }

        private void OnClickCloseStyleSettingBtn(GameObject obj)
        {
            // Closing with changes asks whether to keep them; the confirm button, by contrast,
            // closes without asking and keeps them.
            if (IsStyleSettingChanged())
            {
                TSingleton<Tool.UIHelper>.Instance().ShowMessageBox("提示", "当前样式发生改变，是否保存？", MessageBox.MessageBoxStyle.MB_YESNO, OnConfirmStyleSettingSave, false);
            }
            else
            {
                HideStyleSettingPanel();
            }
        }

        private void OnConfirmStyleSettingSave(GameObject obj)
        {
            TSingleton<Tool.UIHelper>.Instance().HideMessageBox();
            string btnName = obj.name;
            // "NoBtn" restores the snapshot; any other button keeps the current style; the panel
            // is hidden either way.
            if (btnName == "NoBtn")
            {
                RecoverTileAreaSettingData();
            }
            HideStyleSettingPanel();
        }

        private void RecoverTileAreaSettingData()
        {
            WallFaceWaistLine waistline = null;
            WallFaceArea area = null;

            // Restores the snapshot's XScale/YScale into UScale/VScale of the waistline or,
            // failing that, the area; with neither selected nothing is restored.
            if (HasSelectedWaistline())
            {
                waistline = TSingleton<WallFaceOperation>.Instance().SelectedWaistLine;
                waistline.UScale = m_StyleSettingTileDataTemp.XScale;
                waistline.VScale = m_StyleSettingTileDataTemp.YScale;
            }
            else if (HasSelectedArea())
            {
                area = TSingleton<WallFaceOperation>.Instance().SelectedArea;
                area.UScale = m_StyleSettingTileDataTemp.XScale;
                area.VScale = m_StyleSettingTileDataTemp.YScale;
            }

            // Materials are reapplied by slot index from the snapshot's Guids, so slot i gets back
            // the material that slot i had when the panel opened.
            List<TileSpace.MatData.MatInfo> infos = m_StyleSettingTileDataTemp.MatData.MatInfos;
            for (int i = 0; i < infos.Count; i++)
            {
                if (waistline != null)
                {
                    waistline.ChangeTileMaterial(new Game.EmMaterial(infos[i].Guid), i);
                }
                else if (area != null)
                {
                    area.ChangeTileMaterial(new Game.EmMaterial(infos[i].Guid), i);
                }
            }
        }

        #region Size Panel
        private void OnSetStyleWidthValue(string strValue)
        {
            float inputValue = 0;
            // Width is typed in millimetres and must be 50 to 10000; invalid input shows the
            // current YScale in millimetres again (0.3 shows "300") and logs the allowed range.
            if (!float.TryParse(strValue, out inputValue) || inputValue > m_nStyleWidthMax || inputValue < m_nStyleWidthMin)
            {
                WallFaceArea area = GetSelectedDefaultAreaWithTileZone();
                m_txtStyleWidth.GetComponent<InputField>().text = (area.TileData.YScale * 1000).ToString("f0");
                TSingleton<Tool.UIHelper>.Instance().LogMessage($"输入数值范围为{m_nStyleWidthMin}-{m_nStyleWidthMax}mm！", HUD.MessageColor.Black);
            }
            else
            {
                // Valid input is converted to meters, then the spec toggles are re-evaluated so a
                // preset matching the new size lights up.
                SetSelectedAreaStyleWidth(inputValue * 0.001f);
                InitSpecTogglesState();
            }
        }

        private void OnSetStyleLengthValue(string strValue)
        {
            float inputValue = 0;
            // Same rules as the width input, against XScale and the length limits.
            if (!float.TryParse(strValue, out inputValue) || inputValue > m_nStyleLengthMax || inputValue < m_nStyleLengthMin)
            {
                WallFaceArea area = GetSelectedDefaultAreaWithTileZone();
                m_txtStyleLength.GetComponent<InputField>().text = (area.TileData.XScale * 1000).ToString("f0");
                TSingleton<Tool.UIHelper>.Instance().LogMessage($"输入数值范围为{m_nStyleLengthMin}-{m_nStyleLengthMax}mm！", HUD.MessageColor.Black);
            }
            else
            {
                SetSelectedAreaStyleLength(inputValue * 0.001f);
                InitSpecTogglesState();
            }
        }

        private void InitStyleSizeInputText()
        {
            // Handlers are removed while the texts are rewritten and attached again afterwards,
            // the same detach-fill-attach pattern as UpdateAreaSettingPanel.
            UIEventListener.AddInputOnEndEdit(m_txtStyleWidth, null);
            UIEventListener.AddInputOnEndEdit(m_txtStyleLength, null);

            WallFaceArea area = GetSelectedDefaultAreaWithTileZone();
            // Tile sizes in meters shown as whole millimetres: an XScale of 0.6 shows "600".
            m_txtStyleWidth.GetComponent<InputField>().text = (area.TileData.YScale * 1000).ToString("f0");
            m_txtStyleLength.GetComponent<InputField>().text = (area.TileData.XScale * 1000).ToString("f0");

            UIEventListener.AddInputOnEndEdit(m_txtStyleWidth, OnSetStyleWidthValue);
            UIEventListener.AddInputOnEndEdit(m_txtStyleLength, OnSetStyleLengthValue);
        }

        private void SetSelectedAreaStyleLength(float fLength)
        {
            // Waistline first, then area; the tile zone is rebuilt after the length changes.
            if (HasSelectedWaistline())
            {
                WallFaceWaistLine waistline = TSingleton<WallFaceOperation>.Instance().SelectedWaistLine;
                waistline.UScale = fLength;
                waistline.RefreshTileZone();
            }
            else if (HasSelectedArea())
            {
                WallFaceArea area = TSingleton<WallFaceOperation>.Instance().SelectedArea;
                area.UScale = fLength;
                area.RefreshTileZone();
            }
            // Keeps the X offset range equal to the tile length, as InitSelectedAreaSettingUI sets
            // it; this runs even with nothing selected.
            m_XAxisSlider.maxValue = fLength;
        }

        private void SetSelectedAreaStyleWidth(float fWidth)
        {
            // Waistline first, then area; the tile zone is rebuilt after the width changes.
            if (HasSelectedWaistline())
            {
                WallFaceWaistLine waistline = TSingleton<WallFaceOperation>.Instance().SelectedWaistLine;
                waistline.VScale = fWidth;
                waistline.RefreshTileZone();
            }
            else if (HasSelectedArea())
            {
                WallFaceArea area = TSingleton<WallFaceOperation>.Instance().SelectedArea;
                area.VScale = fWidth;
                area.RefreshTileZone();
            }
            // Keeps the Y offset range equal to the tile width.
            m_YAxisSlider.maxValue = fWidth;
        }
        #endregion

        public bool IsHoverOnTileStyleImg(Vector2 vPos)
        {
            // True only while the style panel is open and the point falls inside the preview rect.
            return m_StyleSettingPanel.activeInHierarchy && ScreenPointTest(m_StyleSettingImgTrans, vPos);
        }

        public Vector2 GetStyleImgRelativePos(Vector2 vPos)
        {
            Vector2 relativePos = Vector2.zero;
            // Each coordinate is the distance from the rect's transform position divided by the
            // rect size: with width 200 and a point 100 px to the right, x is 0.5. The result is
            // not clamped.
            relativePos.x = (vPos.x - m_StyleSettingImgTrans.position.x) / m_StyleSettingImgTrans.rect.width;
            relativePos.y = (vPos.y - m_StyleSettingImgTrans.position.y) / m_StyleSettingImgTrans.rect.height;
            return relativePos;
        }

        private void UpdateStyleSettingPanel(WallFaceArea area)
        {
            // The style name label is fixed text; the spec toggles and the size inputs are then
            // synced with the current tile data.
            m_TextStyleName.text = "连续直铺";
            InitSpecTogglesState();
            InitStyleSizeInputText();
        }

        private void HideStyleSettingPanel()
        {
            // Dropping the snapshot on hide means IsStyleSettingChanged must only be called while
            // the panel is open.
            m_StyleSettingPanel.SetActive(false);
            m_StyleSettingTileDataTemp = null;
        }

        private void DrawStyleSettingTileImg()
        {
            // Drawn from OnRenderUI, and only while the style panel is visible.
            if (m_StyleSettingPanel.activeInHierarchy)
            {
                DrawTileImgUI(m_StyleSettingImgTrans);
            }
        }

        private void InitSpecTogglesState()
        {
            // Tile sizes are turned into millimetre strings to compare with the toggle names; the
            // comparison is exact text, so a toggle matches only when the formatted scale equals
            // its name part character for character.
            WallFaceArea area = GetSelectedDefaultAreaWithTileZone();
            string x = (area.TileData.XScale * 1000).ToString();
            string y = (area.TileData.YScale * 1000).ToString();

            GameObject btnsGO = null;
            // A selected waistline shows the waistline presets, anything else the tile presets;
            // the other panel is hidden.
            if (HasSelectedWaistline())
            {
                btnsGO = m_WaistlineSpecSpecTogglesPanel;
                m_WaistlineSpecSpecTogglesPanel.SetActive(true);
                m_TileSpecTogglesPanel.SetActive(false);
            }
            else
            {
                btnsGO = m_TileSpecTogglesPanel;
                m_TileSpecTogglesPanel.SetActive(true);
                m_WaistlineSpecSpecTogglesPanel.SetActive(false);
            }
            // The chosen panel is activated before the toggles are collected because
            // GetComponentsInChildren skips inactive objects by default.
            Toggle[] btns = btnsGO.GetComponentsInChildren<Toggle>();
            string[] temp;
            foreach (Toggle tgl in btns)
            {
                temp = tgl.gameObject.name.Split('*');
                // Every toggle in the panel is written, so at most the matching preset ends up on
                // and all others off.
                tgl.isOn = x.Equals(temp[0]) && y.Equals(temp[1]);
            }
        }

        private void OnClickConfirmStyleSettingBtn(GameObject obj)
        {
            // Confirming keeps whatever the user set and only drops the snapshot.
            HideStyleSettingPanel();
        }

        private bool IsStyleSettingChanged()
        {
            WallFaceArea area = GetSelectedDefaultAreaWithTileZone();

            // The style counts as unchanged only when both scales match the snapshot within
            // CGMath.IsZeroFloat tolerance and the material lists have the same length with
            // identical Guids in the same order.
            if (CGMath.IsZeroFloat(area.TileData.XScale - m_StyleSettingTileDataTemp.XScale)
                && CGMath.IsZeroFloat(area.TileData.YScale - m_StyleSettingTileDataTemp.YScale))
            {
                List<TileSpace.MatData.MatInfo> oriInfos = m_StyleSettingTileDataTemp.MatData.MatInfos;
                List<TileSpace.MatData.MatInfo> currInfos = area.TileData.MatData.MatInfos;
                // A different material count is reported as a change through the final return
                // true.
                if (oriInfos.Count == currInfos.Count)
                {
                    for (int i = 0; i < oriInfos.Count; i++)
                    {
                        if (!oriInfos[i].Guid.Equals(currInfos[i].Guid))
                        {
                            return true; //样式发生变化
                        }
                    }
                    return false; //样式没有变化
                }
            }
            return true;
        }
        #endregion

        #region Thinkness Panel
        private void ShowAndInitAreaRaiseText(WallFaceArea area)
        {
            // Same detach-fill-attach pattern; thickness in meters is shown in whole millimetres,
            // so 0.02 shows "20".
            UIEventListener.AddInputOnEndEdit(m_txtAreaRaise, null);
            m_txtAreaRaise.GetComponent<InputField>().text = (area.Thickness * 1000).ToString("f0");
            UIEventListener.AddInputOnEndEdit(m_txtAreaRaise, OnSetAreaRaiseValue);
            ShowAreaRaisePanel();
        }

        private void OnSetAreaRaiseValue(string strValue)
        {
            float inputValue = 0.001f;
            // Accepted input lies between 0.001 and 1000 millimetres; anything else shows the
            // current thickness again and logs the range message.
            if (!float.TryParse(strValue, out inputValue) || inputValue > 1000 || inputValue < 0.001f)
            {
                WallFaceArea area = GetSelectedDefaultAreaWithTileZone();
                m_txtAreaRaise.GetComponent<InputField>().text = (area.Thickness * 1000).ToString("f0");
                TSingleton<Tool.UIHelper>.Instance().LogMessage("范围为1mm-1000mm", HUD.MessageColor.Black);
            }
            else
            {
                // Millimetres to meters: 15 becomes 0.015.
                inputValue /= 1000;
                SetSelectedAreaThinkness(inputValue);
            }
        }

        private void SetSelectedAreaThinkness(float fThinkness)
        {
            // Waistline first, then area, each followed by RefreshTileZone.
            if (HasSelectedWaistline())
            {
                WallFaceWaistLine waistline = TSingleton<WallFaceOperation>.Instance().SelectedWaistLine;
                waistline.Thinkness = fThinkness;
                waistline.RefreshTileZone();
            }
            else if (HasSelectedArea())
            {
                WallFaceArea area = TSingleton<WallFaceOperation>.Instance().SelectedArea;
                area.Thickness = fThinkness;
                area.RefreshTileZone();
            }
        }

        private void ShowAreaRaisePanel()
        {
            m_AreaRaisePanel.SetActive(true);
        }

        private void HideAreaRaisePanel()
        {
            m_AreaRaisePanel.SetActive(false);
        }

        private void ResetRaisePanelPosition()
        {
            // Runs on every render of a selection, so the panel tracks panning and zooming;
            // nothing happens while the panel is hidden.
            if (m_AreaRaisePanel.activeInHierarchy)
            {
                List<Vector2> lstVer = new List<Vector2>();
                // A waistline is placed by its outer points, an area by its inner points.
                if (HasSelectedWaistline())
                {
                     lstVer = TSingleton<WallFaceOperation>.Instance().SelectedWaistLine.GetOuterPoints();
                }
                else if (HasSelectedArea())
                {
                    lstVer = TSingleton<WallFaceOperation>.Instance().SelectedArea.GetInnerPoints();
                }
                Vector2 startPos = CalculatePosition(lstVer);
                // The panel sits 25 px right and 25 px lower in y than the corner; MeterToScreen
                // gives pixels, so dividing by the canvas scaleFactor turns them into canvas
                // units: with factor 2, (400, 300) becomes (200, 150).
                Vector2 pos = MeterToScreen(startPos) + new Vector2(25, -25);
                float invScale = 1 / GetComponentInParent<Canvas>().scaleFactor;
                (m_AreaRaisePanel.transform as RectTransform).anchoredPosition = pos * invScale;
            }
        }

        private Vector2 CalculatePosition(List<Vector2> lstVer) {
            // Finds the vertex with the highest y, breaking ties within 0.01 by the largest x; an
            // empty list returns (-1e8, -1e8).
            Vector2 res = new Vector2(-1e8f, -1e8f);
            List<Vector2> lst = new List<Vector2>();
            double max = -1e8;
            double maxx;
            int i;
            for (i = 0; i < lstVer.Count; i++) {
                if (lstVer[i].y > max) {
                    max = lstVer[i].y;
                }
            }
            // Second pass keeps every vertex within 0.01 of the top y: for (0,2), (3,2.005), (5,1)
            // the top is 2.005, both of the first two qualify and (3,2.005) wins on x.
            for (i = 0; i < lstVer.Count; i++) {
                if (Mathf.Abs((float)(lstVer[i].y - max)) < 0.01f) {
                    lst.Add(lstVer[i]);
                }
            } 
            maxx = -1e8;
            for (i = 0; i < lst.Count; i++) {
                if (maxx < lst[i].x) {
                    res = lst[i];
                    maxx = lst[i].x;
                }
            }
            return res;
        } 
        #endregion
        #endregion
        #endregion
         
        #region WallFaceEditLayer Method

        public override bool OnLButtonDown(Vector3 pos)
        {
            // Clicks over any edit panel are claimed here before any canvas logic or press
            // bookkeeping runs.
            if (IsPointHoverOnUI(pos))
            {
                return true;
            }

            // Records the press position and the canvas center at the moment of the press;
            // OnMouseMove compares against this position to tell a click from a drag.
            m_bLPress = true;
            m_bMouseMoveOnLPress = false;
            m_vLClick = pos;
            m_vCanvasCenter = m_EditModel.CanvasCenter;

            Vector2 vMeterPos = ScreenToMeter(pos);
            // The branch order sets priority: web item drag, then a creation step, then corner
            // drag, line drag, and finally selection. Only the web item drag returns false.
            if (m_LeftPanelWebView.IsDragMoveItemImg)
            {
                return false;
            }
            else if (TSingleton<WallFaceOperation>.Instance().IsNewAreaMode())
            {
                TSingleton<WallFaceOperation>.Instance().FinishCreatingStep();
            }
            else if (m_HoverState == HoverState.Corner)
            {
                // Corner and line hover come from the last Tick, which also stored the hovered
                // point or line in the model.
                TSingleton<WallFaceOperation>.Instance().BeginDragAreaPoint(m_EditModel.HoveredDragPoint);
            }
            else if (m_HoverState == HoverState.Line)
            {
                TSingleton<WallFaceOperation>.Instance().BeginDragAreaLine(m_EditModel.HoveredDragLine);
            }
            else if (TryToSelectWallFaceArea(vMeterPos))
            {
                OnSelectArea();
                if (HasSelectedWaistline())
                {
                    // Pressing on a waistline also starts dragging it at once; OnLButtonUp ends
                    // that drag if the mouse did not move.
                    TSingleton<WallFaceOperation>.Instance().BeginDragWaistline(vMeterPos);
                }
            }
            return true;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            m_bLPress = false;

            // Releasing over the canvas while the left panel drags an item image finishes that
            // drop and skips everything else.
            if (m_LeftPanelWebView.IsDragMoveItemImg)
            {
                m_LeftPanelWebView.EndDragGoodsItem();
                return true;
            }

            if (TSingleton<WallFaceOperation>.Instance().IsDragMode())
            {
                // Only a press that moved more than 5 px counts as a drag; with a selection the
                // drag is committed through EndDrag, otherwise panels are hidden and the snap flag
                // cleared.
                if (m_bMouseMoveOnLPress)
                {
                    if (HasSelectedArea() || HasSelectedWaistline())
                    {
                        TSingleton<WallFaceOperation>.Instance().EndDrag();
                    }
                    else
                    {
                        HideAreaRaisePanel();
                        HideAreaSettingPanel();
                        m_bAbsorbPoint = false;
                    }
                }
                else if (HasSelectedWaistline() && TSingleton<WallFaceOperation>.Instance().IsDragWaistline())
                {
                    TSingleton<WallFaceOperation>.Instance().ExitDragState();
                }
            }
            return true;
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            // The right button does nothing on press; all right-click behaviour happens on
            // release.
            return true;
        }

        public override bool OnRButtonUp(Vector3 pos)
        {
            if (m_LeftPanelWebView.IsDragMoveItemImg)
            {
                // A right click cancels an item image being dragged from the left panel.
                m_LeftPanelWebView.ClearDragItemImgData();
                return true;
            }

            Vector2 vMeterPos = ScreenToMeter(pos);
            if (TSingleton<WallFaceOperation>.Instance().IsNewAreaMode())
            {
                // In creation mode the first right click discards the points placed so far (not
                // for waistlines), and one with nothing in progress leaves creation mode and turns
                // capture back on.
                if (TSingleton<WallFaceOperation>.Instance().InProgressOfCreate() && !TSingleton<WallFaceOperation>.Instance().IsNewWaistlineMode())
                {
                    TSingleton<WallFaceOperation>.Instance().ResetCreteStep();
                }
                else
                {
                    TSingleton<WallFaceOperation>.Instance().ExitCreateState();
                    EnableCapture(true);
                }
            }
            else if (TSingleton<WallFaceOperation>.Instance().IsDragMode())
            {
                TSingleton<WallFaceOperation>.Instance().ExitDragState();
            }
            else if (TryToSelectWallFaceArea(vMeterPos))
            {
                // Right-clicking a shape selects it and opens the wall face context menu, labelled
                // "腰线" for a waistline or "区域" for an area.
                if (HasSelectedWaistline())
                {
                    TSingleton<Game.RightMenu.RightMenuImplement>.Instance().ShowMenu(Game.RightMenu.ERightContentType.WallFaceArea, default(Game.RightMenu.RightMenuParamter), "腰线");
                }
                else if (HasSelectedArea())
                {
                    TSingleton<Game.RightMenu.RightMenuImplement>.Instance().ShowMenu(Game.RightMenu.ERightContentType.WallFaceArea, default(Game.RightMenu.RightMenuParamter), "区域");
                }
            }
            return true;
        }

        public override bool OnMButtonDown(Vector3 pos)
        {
            // Panning starts from the middle press: position and canvas center are stored for
            // DragCanvas.
            m_bMiddlePressed = true;
            m_vMClick = pos;
            m_vCanvasCenter = m_EditModel.CanvasCenter;
            return true;
        }

        public override bool OnMButtonUp(Vector3 pos)
        {
            m_bMiddlePressed = false;
            return true;
        }

        public override bool OnMouseScroll(float delta)
        {
            // Zooming is ignored while panning, and false is returned in that case.
            if (m_bMiddlePressed)
            {
                return false;
            }
            const float MAXSCALE = 300;
            const float MINSCALE = 50;
            // The pixel scale as a percentage; zooming out stops at 50 and zooming in at 300,
            // while the other direction is still allowed at either limit.
            float fScale = m_EditModel.GetPixelScale() * 100;
            if ((fScale <= MINSCALE && delta < -0.001f) || (fScale >= MAXSCALE && delta > 0.001f))
            {
                return true;
            }
            // SetScaleSize subtracts the current scale before calling SetScalePixel, which shows
            // that it takes an increment; here each wheel unit adds 0.8 to the pixel scale, and
            // length labels are refreshed for the new scale.
            m_EditModel.SetScalePixel(delta * 0.8f);
            TSingleton<WallFaceOperation>.Instance().RefreshLengthView();
            return true;
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            Vector2 vPos = pos;
            if (m_LeftPanelWebView.IsDragMoveItemImg)
            {
                return true;
            }
            // The snap flag is reset on each move, so the adsorption line only shows when this
            // move snapped.
            m_bAbsorbPoint = false;
            m_vMeterPosOnMouseMove = ScreenToMeter(vPos);
            m_bIsHoverOnWallFaceOnNewWaistline = false;
            if (m_bLPress)
            {
                // The left press counts as a drag once the mouse is more than 5 px from the press
                // point; moving back within 5 px makes it a click again.
                m_bMouseMoveOnLPress = !CGMath.IsZeroVector2(m_vLClick - vPos, 5.0f);
            }

            // Panning takes priority over creation and dragging.
            if (m_bMiddlePressed)
            {
                DragCanvas(vPos);
            }
            else if (TSingleton<WallFaceOperation>.Instance().IsNewAreaMode())
            {
                // While placing a waistline only hovering inside the wall outline is tracked;
                // other creation modes snap the point first when snapping is on.
                if (TSingleton<WallFaceOperation>.Instance().IsNewWaistlineMode())
                {
                    m_bIsHoverOnWallFaceOnNewWaistline = IsHoverOnWallFace(m_vMeterPosOnMouseMove);
                }
                else
                {
                    AbsorbPoint(ref m_vMeterPosOnMouseMove);
                }
                TSingleton<WallFaceOperation>.Instance().UpdateNewPoint(m_vMeterPosOnMouseMove);
            }
            else if (m_bMouseMoveOnLPress)
            {
                // Point and line drags snap the position first; a waistline drag passes the raw
                // position on.
                if (TSingleton<WallFaceOperation>.Instance().IsDragPoint())
                {
                    AbsorbPoint(ref m_vMeterPosOnMouseMove);
                    TSingleton<WallFaceOperation>.Instance().UpdateDraggingPoint(m_vMeterPosOnMouseMove);
                }
                else if (TSingleton<WallFaceOperation>.Instance().IsDragLine())
                {
                    AbsorbPoint(ref m_vMeterPosOnMouseMove);
                    TSingleton<WallFaceOperation>.Instance().UpdateDraggingLine(m_vMeterPosOnMouseMove);
                }
                else if (TSingleton<WallFaceOperation>.Instance().IsDragWaistline())
                {
                    TSingleton<WallFaceOperation>.Instance().UpdateDraggingWaistline(m_vMeterPosOnMouseMove);
                }
            }
            return true;
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            // Delete removes the selected area or waistline; with nothing selected it does
            // nothing.
            if (KeyCode.Delete == key)
            {
                if (HasSelectedArea() || HasSelectedWaistline())
                {
                    TSingleton<WallFaceOperation>.Instance().DeleteSelectedArea();
                }
            }
            else if (eKeyStat == PressedKey.Control || eKeyStat == PressedKey.Shift)
            {
                // 撤销和重做
                if (KeyCode.Z == key)
                {
                    Undo();
                }
                else if (KeyCode.Y == key)
                {
                    Redo();
                }
            }
            return true;
        }

        public void AbsorbPoint(ref Vector2 vMeterPos)
        {
            // Snapping changes vMeterPos in place and records whether it snapped;
            // DrawAdsorptionLine reads that record.
            if (AllowAbsorb())
            {
                m_bAbsorbPoint = TSingleton<WallFaceOperation>.Instance().AbsorbPoint(ref vMeterPos);
            }
            else
            {
                m_bAbsorbPoint = false;
            }
        }

        public bool AllowAbsorb()
        {
            // The absorb toggle is the only switch for snapping.
            return m_AbsorbToggle.isOn;
        }

        #region Canvas Drag
        private void DragCanvas(Vector2 vPos)
        {
            // The new center is the center at press time plus the mouse offset since the press, so
            // panning does not build up rounding from frame to frame.
            Vector2 vStart = m_bMiddlePressed ? m_vMClick : m_vLClick;
            Vector2 vOffset = vPos - vStart;
            // An offset larger than the screen width or height is ignored for that move and the
            // canvas stays put.
            if (Mathf.Abs(vOffset.x) > Screen.width)
            {
                return;
            }
            if (Mathf.Abs(vOffset.y) > Screen.height)
            {
                return;
            }
            m_EditModel.CanvasCenter = m_vCanvasCenter + vOffset;
            TSingleton<WallFaceOperation>.Instance().RefreshLengthView();
        }
        #endregion

        #region Hover
        private bool IsPointHoverOnUI(Vector2 pos)
        {
            // A point over the area edit, raise, menu bar or style panel counts as UI; the area
            // edit panel is tested with activeSelf, the rest with activeInHierarchy.
            if (IsHoverOnAreaEditPanel(pos))
            {
                return true;
            }
            if (IsHoverOnAreaRaisePanel(pos))
            {
                return true;
            }
            if (IsHoverOnMenuBarPanel(pos))
            {
                return true;
            }
            if (IsHoverOnStyleSettingPanel(pos))
            {
                return true;
            }
            return false;
        }

        public bool IsHoverOnAreaEditPanel(Vector2 vPos)
        {
            return m_AreaEditPanel.activeSelf && ScreenPointTest(m_AreaEditPanel.GetComponent<RectTransform>(), vPos);
        }

        public bool IsHoverOnAreaRaisePanel(Vector2 vPos)
        {
            return m_AreaRaisePanel.activeInHierarchy && ScreenPointTest(m_AreaRaisePanel.GetComponent<RectTransform>(), vPos);
        }

        public bool IsHoverOnMenuBarPanel(Vector2 vPos)
        {
            return m_MenuBarPanel.activeInHierarchy && ScreenPointTest(m_MenuBarPanel.GetComponent<RectTransform>(), vPos);
        }

        public bool IsHoverOnStyleSettingPanel(Vector2 vPos)
        {
            return m_StyleSettingPanel.activeInHierarchy && ScreenPointTest(m_StyleSettingPanel.GetComponent<RectTransform>(), vPos);
        }

        #endregion

        #region Rendering

        public override void OnRender()
        {
            base.OnRender();

            // Fitting the wall runs once, on the first render after OnShow, before anything is
            // drawn with the new scale.
            if (m_bAdjustToCenter)
            {
                AdjustToScreenCenter();
                m_bAdjustToCenter = false;
            }

            // Drawing order is back to front: outline, textured blocks, areas, then holes in black
            // over them, then selection highlights, the snap line and the preview of a shape being
            // created.
            if (TSingleton<WallFaceOperation>.Instance().WallFaceData != null)
            {
                DrawWallFaceOutline();
                DrawWallFaceBlocks();
                DrawAllWallFaceAreas();
                DrawWallFaceHoles();

                DrawSelectedWallFaceArea();
                DrawSelectedWallFaceWaistLine();

                DrawAdsorptionLine();

                DrawNewWallFaceArea();
            }
        }

        public override void OnRenderUI()
        {
            base.OnRenderUI();
            DrawStyleSettingTileImg();
        }

        private void DrawWallFaceBlocks()
        {
            // Each block is drawn with its face material, with UVs measured from the block's
            // UvBase.
            WallFaceData data = TSingleton<WallFaceOperation>.Instance().WallFaceData;
            if (data != null)
            {
                List<WallFaceBlockData> blockDatas = data.BlockDatas;
                for (int i = 0; i < blockDatas.Count; i++)
                {
                    WallFaceBlockData blockData = blockDatas[i];
                    MinoLix.GPCWrapper.Tristrip tristripBlock = blockData.Polygon.ToTristrip();
                    Material material = blockData.FaceInfo.m_Material.material;
                    DrawMeterTristri(tristripBlock, blockData.UvBase, material);
                }
            }
        }

        private void DrawWallFaceHoles()
        {
            WallFaceData data = TSingleton<WallFaceOperation>.Instance().WallFaceData;
            if (data != null)
            {
                List<WallFaceHoleData> holeDatas = data.HoleDatas;
                for (int i = 0; i < holeDatas.Count; i++)
                {
                    // Holes are filled in solid black over whatever was drawn beneath them.
                    MinoLix.GPCWrapper.Tristrip tristripHole = holeDatas[i].Polygon.ToTristrip();
                    DrawMeterTristri(tristripHole, Color.black);
                }
            }
        }

        private void DrawWallFaceOutline()
        {
            WallFaceData data = TSingleton<WallFaceOperation>.Instance().WallFaceData;
            if (data != null)
            {
                // Only contour 0 of the outer polygon is drawn; the modulo closes the loop, so
                // with 4 points index 3 connects back to 0.
                Vector2[] points = data.OuterPolygon.GetContour(0);
                for (int i = 0; i < points.Length; i++)
                {
                    int j = (i + 1) % points.Length;
                    GLDraw.DrawLine2D(MeterToScreen(points[i]), MeterToScreen(points[j]), m_cWallFaceOutlintColor);
                }
            }
        }

        private void DrawSelectedWallFaceArea()
        {
            // An area selection draws only the overlays; the area's own fill comes from
            // DrawAllWallFaceAreas.
            if (TSingleton<WallFaceOperation>.Instance().SelectedArea != null)
            {
                OnDrawSelectedArea();
            }
        }

        private void DrawSelectedWallFaceWaistLine()
        {
            WallFaceWaistLine waistline = TSingleton<WallFaceOperation>.Instance().SelectedWaistLine;
            if (waistline != null)
            {
                // Each area of the selected waistline gets a translucent blue tint, then the usual
                // selection overlays follow.
                List<WallFaceArea> lstTempArea = waistline.GetWaistLineAreas();
                for (int i = lstTempArea.Count - 1; i >= 0; i--)
                {
                    MinoLix.GPCWrapper.Tristrip tristrip = lstTempArea[i].GetDrawData();
                    if (tristrip != null)
                    {
                        DrawMeterTristri(tristrip, m_cSeletedAreaColor);
                    }
                }
                OnDrawSelectedArea();
            }
        }

        private void OnDrawSelectedArea()
        {
            // Drag lines are drawn for any selection, vertex circles only for an area; side-length
            // and distance segments follow their toggles; the raise panel is repositioned last.
            DrawAreaDragLines();
            if (HasSelectedArea())
            {
                DrawAreaDraggedPoints(); //画圈以及滑线
            }
            if (ShowSideLength)
            {
                DrawSelectedAreaSelfColSeg2D();
            }
            if (ShowSideDis)
            {
                DrawSelectedAreaOtherColSeg2D();
            }
            ResetRaisePanelPosition();
        }

        private void DrawSelectedAreaSelfColSeg2D()
        {
            // The self segments are enabled each frame before being read, so they are shown while
            // the toggle is on.
            TSingleton<WallFaceDistanceManager>.Instance().OnShowSelfSeg();
            List<ColorSegment2D> lstSeg = TSingleton<WallFaceDistanceManager>.Instance().GetSelfColSeg2DList();
            DrawColorSegment2DList(lstSeg);
        }

        private void DrawSelectedAreaOtherColSeg2D()
        {
            // Same for the distance segments to neighbouring shapes.
            TSingleton<WallFaceDistanceManager>.Instance().OnShowOtherSeg();
            List<ColorSegment2D> lstSeg = TSingleton<WallFaceDistanceManager>.Instance().GetOtherColSeg2DList();
            DrawColorSegment2DList(lstSeg);
        }

        private void DrawColorSegment2DList(List<ColorSegment2D> lines)
        {
            if (lines != null)
            {
                // New segments are built and converted to screen space, so the manager's list
                // keeps its meter coordinates; all segments go out in one GLDraw call.
                List<ColorSegment2D> tempSegs = new List<ColorSegment2D>();
                for (int i = 0; i < lines.Count; i++)
                {
                    ColorSegment2D seg = lines[i];
                    ColorSegment2D m_seg = new ColorSegment2D(new Segment2D(seg.Start, seg.End), seg.m_Color);
                    m_seg.Start = MeterToScreen(m_seg.Start);
                    m_seg.End = MeterToScreen(m_seg.End);
                    tempSegs.Add(m_seg);
                }
                GLDraw.DrawLine2Ds(tempSegs.ToArray());
            }
        }

        private void DrawAreaDragLines()
        {
            List<WallFaceAreaDragLine> lines = TSingleton<WallFaceOperation>.Instance().GetDragLines();
            for (int i = 0; i < lines.Count; i++)
            {
                WallFaceAreaDragLine line = lines[i];
                // The hovered line is skipped in this loop and drawn once below in the hover
                // colour.
                if (line != m_EditModel.HoveredDragLine)
                {
                    DrawWallFaceAreaDragLine(line, m_cNormalLineColor);
                }
            }
            //直线的变化 (拖拽画圈即将释放那条线)
            WallFaceAreaDragLine draggingLine = TSingleton<WallFaceOperation>.Instance().DraggingLine;
            // The line being dragged is drawn highlighted; the hovered line is drawn too unless it
            // is the same one, so no line is drawn twice.
            DrawWallFaceAreaDragLine(draggingLine, m_cHoveredLineColor);
            if (m_EditModel.HoveredDragLine != draggingLine)
            {
                DrawWallFaceAreaDragLine(m_EditModel.HoveredDragLine, m_cHoveredLineColor);
            }
        }

        private void DrawWallFaceAreaDragLine(WallFaceAreaDragLine line, Color col)
        {
            if (line != null)
            {
                MinoLix.GPCWrapper.Tristrip tristrip = line.GetDrawData();
                DrawMeterTristri(tristrip, col);
            }
        }

        private void DrawAreaDraggedPoints()
        {
            MinoLix.OM.OperationVertex ov = m_EditModel.HoveredDragPoint;
            if (ov != null)
            {
                // The corner radius is stored in meters; multiplied by pixels per meter it matches
                // the radius IsHoverOnAreaCorner tests against.
                float fRadius = m_EditModel.fAreaCornerRadius * m_EditModel.GetPixelPerMeter();
                GLDraw.DrawRoundFace2D(MeterToScreen(ov.GetVector()), fRadius, m_cHoveredLineColor);
            }
        }

        private void DrawAllWallFaceAreas()
        {
            // Areas are drawn in list order, so later ones are drawn over earlier ones;
            // GetHoveredArea searches in reverse to match.
            List<WallFaceArea> lstArea = TSingleton<WallFaceOperation>.Instance().GetAllWallFaceArea();
            for (int i = 0; i < lstArea.Count; i++)
            {
                DrawWallFaceArea(lstArea[i]);
            }
        }

        private void DrawWallFaceArea(WallFaceArea area)
        {
            if (area != null)
            {
                // Areas with a tile zone draw their tiles; others get a flat light grey fill.
                if (area.TileZone != null)
                {
                    DrawWallFaceAreaWithTiles(area);
                }
                else
                {
                    MinoLix.GPCWrapper.Tristrip tristrip = area.GetDrawData();
                    if (tristrip != null)
                    {
                        DrawMeterTristri(tristrip, m_cAreaDefaultColor);
                    }
                }
            }
        }

        private void DrawWallFaceAreaWithTiles(WallFaceArea area)
        {
            TileSpace.TileZone tileZone = area.TileZone;
            List<TileSpace.Tile> tiles = tileZone.Tiles;
            List<MinoLix.Game.EmMaterial> mats = tileZone.TileData.MatData.GetMaterials();

            #region Check Material
            bool bWillReturn = false;
            // Any material that is empty and not yet processing gets an async load request, and
            // the area is skipped for this frame; it appears on a later frame once loaded.
            for (int i = 0; i < mats.Count; i++)
            {
                MinoLix.Game.EmMaterial mat = mats[i];
                if (mat.IsEmpty() && (int)mat.CurrentState < (int)MinoLix.Game.MaterialState.Processing)
                {
                    TSingleton<MinoLix.Game.MaterialManager>.Instance().AsyncLoadMaterial(mat, MinoLix.Game.TSingletonComponent<MinoLix.Game.SystemManager>.Instance());
                    bWillReturn = true;
                }
            }
            if (bWillReturn)
            {
                return;
            }
            #endregion

            // Gaps use the tile data's gap colour, or the default colour when there is no gap
            // data.
            Color gapColor = default(Color);
            if (tileZone.TileData.GapData != null)
            {
                gapColor = tileZone.TileData.GapData.Color;
            }
            if (tiles != null)
            {
                for (int i = 0; i < tiles.Count; i++)
                {
                    List<TileSpace.TileCompose> tileComposes = tiles[i].TileComposes;
                    for (int j = 0; j < tileComposes.Count; j++)
                    {
                        MinoLix.GPCWrapper.Tristrip tristrip = tileComposes[j].GetDrawData();
                        int nMatIdx = tileComposes[j].MatIdx;
                        // A tile part is drawn only when its material index is within the list and
                        // the material has loaded; each strip uses the part's own 2D UVs.
                        if (nMatIdx <= mats.Count - 1)
                        {
                            Material composeMat = mats[nMatIdx].material;
                            if (composeMat != null)
                            {
                                for (int s = 0; s < tristrip.NofStrips; s++)
                                {
                                    DrawMeterTristriNoBSP(tristrip.Strip[s], composeMat, tileComposes[j].TwoDUVs[s], false);
                                }
                            }
                        }
                    }
                    List<TileSpace.TileGap> tileGaps = tiles[i].TileGaps;
                    for (int k = 0; k < tileGaps.Count; k++)
                    {
                        MinoLix.GPCWrapper.Tristrip tristrip = tileGaps[k].GetDrawData();
                        int nMatIdx = tileGaps[k].MatIdx;
                        // Gaps are drawn in solid gap colour, but only when the material in their
                        // slot has loaded.
                        if (nMatIdx <= mats.Count - 1)
                        {
                            Material matGap = mats[nMatIdx].material;
                            if (matGap != null)
                            {
                                DrawMeterTristri(tristrip, gapColor);
                            }
                        }
                    }
                }
            }
        }

        private void DrawTileImgUI(RectTransform tran)
        {
            WallFaceArea area = GetSelectedDefaultAreaWithTileZone();
            Vector2 pos = tran.position;
            // The preview is laid out at the rect's screen position and width, so its draw data is
            // already in screen space.
            TSingleton<TileSpace.TilePreviewOpe>.Instance().InitData(area.TileData, pos, tran.rect.width);
            var drawDatas = TSingleton<TileSpace.TilePreviewOpe>.Instance().GetDrawDatas();
            if (drawDatas == null)
            {
                return;
            }

            #region Check Material
            // Same async load gate as the canvas tiles: while any material is still loading the
            // preview is not drawn.
            List<MinoLix.Game.EmMaterial> matComps = area.TileData.MatData.GetMaterials();
            bool bWillReturn = false;
            for (int i = 0; i < matComps.Count; i++)
            {
                MinoLix.Game.EmMaterial matComp = matComps[i];
                if (matComp.IsEmpty() && (int)matComp.CurrentState < (int)MinoLix.Game.MaterialState.Processing)
                {
                    TSingleton<MinoLix.Game.MaterialManager>.Instance().AsyncLoadMaterial(matComp, MinoLix.Game.TSingletonComponent<MinoLix.Game.SystemManager>.Instance());
                    bWillReturn = true;
                }
            }
            if (bWillReturn)
            {
                return;
            }
            #endregion

            for (int i = 0; i < drawDatas.Length; i++)
            {
                int nMatIdx = drawDatas[i].MatIdx;
                if (matComps.Count > nMatIdx)
                {
                    Material matComp = matComps[nMatIdx].material;
                    if (matComp != null && drawDatas[i].Tristrip.Strip.Length > 0)
                    {
                        // Only the first strip of each draw item is drawn; passing true skips the
                        // meter conversion and only flips y.
                        DrawMeterTristriNoBSP(drawDatas[i].Tristrip.Strip[0], matComp, drawDatas[i].UVs, true);
                    }
                }
            }
        }

        private void DrawNewWallFaceArea()
        {
            // Line and rectangle modes always show the crosshair cursor, and the shape preview
            // once creation has begun; waistline mode has no crosshair.
            if (TSingleton<WallFaceOperation>.Instance().IsNewLineMode())
            {
                DrawCrossHair();
                if (TSingleton<WallFaceOperation>.Instance().InProgressOfCreate())
                {
                    DrawNewWallFaceAreaByLine();
                }
            }
            else if (TSingleton<WallFaceOperation>.Instance().IsNewRectMode())
            {
                DrawCrossHair();
                if (TSingleton<WallFaceOperation>.Instance().InProgressOfCreate())
                {
                    DrawNewWallFaceAreaByRect();
                }
            }
            else if (TSingleton<WallFaceOperation>.Instance().IsNewWaistlineMode())
            {
                DrawNewWallFaceAreaByWaistline();
            }
        }

        private void DrawNewWallFaceAreaByLine()
        {
            Vector2 firstPoint = TSingleton<WallFaceOperation>.Instance().FirstPoint;
            Vector2 secondPoint = TSingleton<WallFaceOperation>.Instance().SecondPoint;
            firstPoint = MeterToScreen(firstPoint);
            secondPoint = MeterToScreen(secondPoint);

            // Points already placed are joined with solid lines, and a dashed line runs from
            // FirstPoint to SecondPoint.
            List<Vector2> newPoints = TSingleton<WallFaceOperation>.Instance().NewAreaPoints;
            for (int i = 0; i < newPoints.Count - 1; i++)
            {
                GLDraw.DrawLine2D(MeterToScreen(newPoints[i]), MeterToScreen(newPoints[i + 1]), m_cDrawAreaDashColor);
            }
            GLDraw.DrawDashLine2D(firstPoint, secondPoint, m_cDrawAreaDashColor);
        }

        private void DrawNewWallFaceAreaByRect()
        {
            Vector2 firstPoint = TSingleton<WallFaceOperation>.Instance().FirstPoint;
            Vector2 secondPoint = TSingleton<WallFaceOperation>.Instance().SecondPoint;
            firstPoint = MeterToScreen(firstPoint);
            secondPoint = MeterToScreen(secondPoint);

            // The other two corners are built from the first and second point: (10,20) and (50,80)
            // give (10,80) and (50,20).
            Vector2 anotherPoint1 = new Vector2(firstPoint.x, secondPoint.y);
            Vector2 anotherPoint2 = new Vector2(secondPoint.x, firstPoint.y);

            GLDraw.DrawDashLine2D(new Vector3(firstPoint.x, firstPoint.y, 0), new Vector3(anotherPoint1.x, anotherPoint1.y, 0), m_cDrawAreaDashColor);
            GLDraw.DrawDashLine2D(new Vector3(anotherPoint1.x, anotherPoint1.y, 0), new Vector3(secondPoint.x, secondPoint.y, 0), m_cDrawAreaDashColor);
            GLDraw.DrawDashLine2D(new Vector3(secondPoint.x, secondPoint.y, 0), new Vector3(anotherPoint2.x, anotherPoint2.y, 0), m_cDrawAreaDashColor);
            GLDraw.DrawDashLine2D(new Vector3(anotherPoint2.x, anotherPoint2.y, 0), new Vector3(firstPoint.x, firstPoint.y, 0), m_cDrawAreaDashColor);
        }

        private void DrawNewWallFaceAreaByWaistline()
        {
            List<Vector2> newPoints = TSingleton<WallFaceOperation>.Instance().NewAreaPoints;
            // A waistline preview is drawn only when the operation holds exactly four points,
            // filled as a polygon with the selection tint.
            if (newPoints.Count == 4)
            {
                MinoLix.GPCWrapper.Polygon polygon = new MinoLix.GPCWrapper.Polygon();
                polygon.AddContour(new MinoLix.GPCWrapper.VertexList(newPoints.ToArray()), false);
                MinoLix.GPCWrapper.Tristrip res = polygon.ToTristrip();
                if (res != null)
                {
                    DrawMeterTristri(res, m_cSeletedAreaColor);
                }
            }
        }

        private void DrawAdsorptionLine()
        {
            if (m_bAbsorbPoint)
            {
                Vector2 ptInScreen = Vector2.zero;
                // When working on waistlines only the height snaps, so a horizontal line is drawn
                // at AbsorbHeightOnOperateWaistline and x is irrelevant.
                if (TSingleton<WallFaceOperation>.Instance().IsDragWaistline() || TSingleton<WallFaceOperation>.Instance().IsNewWaistlineMode())
                {
                    Vector2 adsorptionPoint = new Vector2(0, TSingleton<WallFaceOperation>.Instance().AbsorbHeightOnOperateWaistline);
                    ptInScreen = MeterToScreen(adsorptionPoint);
                    DrawAdsorptionHorizontalLine(ptInScreen.y);
                }
                else
                {
                    ptInScreen = MeterToScreen(m_vMeterPosOnMouseMove);
                    DrawAdsorptionHorizontalLine(ptInScreen.y);
                    // Other snaps draw a horizontal line through the snapped point and also a
                    // vertical one unless a waistline is selected.
                    if (!HasSelectedWaistline())
                    {
                        DrawAdsorptionVerticalLine(ptInScreen.x);
                    }
                }
            }
        }

        private void DrawAdsorptionHorizontalLine(float y)
        {
            Vector2 end = new Vector2(0, y);
            Vector2 start = new Vector2(Screen.width, y);
            GLDraw.DrawLine2D(end, start, m_cAdsorptionCrossLineColor);
        }

        private void DrawAdsorptionVerticalLine(float x)
        {
            Vector2 start = new Vector2(x, 0);
            Vector2 end = new Vector2(x, Screen.height);
            GLDraw.DrawLine2D(start, end, m_cAdsorptionCrossLineColor);
        }

        private void AdjustToScreenCenter()
        {
            float fContainerWidth = Screen.width;
            float fContainerHeight = Screen.height;
            // The target point is the screen size divided by 1.85 and 2.1, truncated: 1920 x 1080
            // gives (1037, 514).
            Vector2 vRealCenter = new Vector2((int)(fContainerWidth / 1.85), (int)(fContainerHeight / 2.1));
            float fExtent = 3;

            WallFaceData baseWallData = TSingleton<WallFaceOperation>.Instance().WallFaceData;
            // The scale is set first because MeterToScreen depends on it; the wall center is then
            // converted and the canvas moved so that it lands on the target point.
            SetScaleSize(baseWallData.Length, baseWallData.Height, fContainerWidth, fContainerHeight, fExtent);

            Vector2 vCenterScreen = MeterToScreen(baseWallData.GetCenter());
            Vector2 vOffset = vRealCenter - vCenterScreen;

            m_EditModel.CanvasCenter += vOffset;
        }

        // 设置比例
        private void SetScaleSize(float width, float height, float fContainerWidth, float fContainerHeight, float fExtent)
        {
            const float picWH = 1;            //不需要缩放1:1

            // scaleW reduces to container width over wall length plus margin: for 1920 x 1080, a 5
            // m x 3 m wall and a 3 m margin, scaleW = 240 and scaleH = 180, so 180 px/m wins.
            float sceneWHRatio = fContainerWidth / fContainerHeight;
            float scaleW = (fContainerHeight * sceneWHRatio) / (width + fExtent);
            float scaleH = fContainerHeight / (height + fExtent);

            // The smaller fit is divided by PIXEL_PER_METER to give the pixel scale; the current
            // scale is subtracted because SetScalePixel takes an increment.
            float scale = (scaleW < scaleH ? scaleW / picWH : scaleH / picWH) / Game.DefaultProperty.PIXEL_PER_METER;
            scale -= m_EditModel.GetPixelScale();

            m_EditModel.SetScalePixel(scale);
        }

        #region Coordinate Converter
        public Vector2 MeterToScreen(Vector2 ptInOpLayer)
        {
            // Meters to pixels: negate y, scale, add the canvas center. With 100 px/m and center
            // (500,400), (2,1) becomes (200,-100) and then (700,300).
            ptInOpLayer.y = -ptInOpLayer.y;
            ptInOpLayer *= m_EditModel.GetPixelPerMeter();
            return ptInOpLayer + m_EditModel.CanvasCenter;
        }

        public Vector2 ScreenToMeter(Vector2 ptInScreen)
        {
            // Exact inverse of MeterToScreen: (700,300) gives (200,-100), then (200,100), then
            // (2,1) with the same scale and center.
            Vector2 ptInOpLayer = ptInScreen - m_EditModel.CanvasCenter;
            ptInOpLayer.y = -ptInOpLayer.y;
            ptInOpLayer /= m_EditModel.GetPixelPerMeter();
            return ptInOpLayer;
        }
        #endregion

        #region Draw2D
        /// <summary>
        /// Cache of pooled draw materials keyed by the source material's hash code; OnShow replaces
        /// it, and entries that have become null are fetched again from the pool.
        /// </summary>
        private Dictionary<int, Material> m_dicDrawMats = new Dictionary<int, Material>();
        private void DrawMeterTristri(MinoLix.GPCWrapper.Tristrip tristrip, Color clor)
        {
            // Flat-colour fill: each strip of the triangle strip set is converted to screen points
            // and drawn in one colour.
            for (int i = 0; i < tristrip.NofStrips; i++)
            {
                Vector2[] pts = tristrip.Strip[i].ToPoints();
                for (int j = 0; j < pts.Length; j++)
                {
                    pts[j] = MeterToScreen(pts[j]);
                }
                GLDraw.DrawTritrip2D(pts, clor);
            }
        }

        private void DrawMeterTristri(MinoLix.GPCWrapper.Tristrip tristrip, Vector2 uvBase, Material mat, int pass = 1, Quaternion quaternion = new Quaternion(), Vector2 uvScale = new Vector2())
        {
            // A null material draws nothing.
            if (null == mat)
            {
                return;
            }

            Material drawMat = null;
            int nHashCode = mat.GetHashCode();
            if (m_dicDrawMats.ContainsKey(nHashCode) && m_dicDrawMats[nHashCode] != null)
            {
                drawMat = m_dicDrawMats[nHashCode];
            }
            else
            {
                drawMat = TSingleton<Main.MaterialPool>.Instance().GetMaterial(Game.DefaultProperty.DRAGUI_MATERIAL);
                m_dicDrawMats[nHashCode] = drawMat;
            }

            // The pooled draw material takes the source material's texture, colour and texture
            // scale before every draw, because the same cached draw material is reused for that
            // source each time.
            drawMat.SetTexture("_MainTex", mat.mainTexture);
            drawMat.SetColor("_Color", mat.color);
            drawMat.mainTextureScale = mat.mainTextureScale;
            for (int i = 0; i < tristrip.NofStrips; i++)
            {
                Vector2[] pts = tristrip.Strip[i].ToPoints();
                Vector2[] uvs = new Vector2[pts.Length];
                Vector3[] vertices = new Vector3[pts.Length];
                Vector3 basePoint = new Vector3(uvBase.x, uvBase.y, 0);
                for (int j = 0; j < pts.Length; j++)
                {
                    // UVs are computed from the meter positions before they are converted to
                    // pixels, so the texture stays fixed to the wall whatever the zoom.
                    uvs[j] = CalculateUV(basePoint, pts[j], quaternion);
                    // The default zero uvScale means no scaling; any other value multiplies each
                    // UV component.
                    if (!uvScale.Equals(new Vector2()))
                    {
                        uvs[j].x *= uvScale.x;
                        uvs[j].y *= uvScale.y;
                    }
                    pts[j] = MeterToScreen(pts[j]);
                    vertices[j] = pts[j];
                }
                // Pass 0 is used when the source has no texture and pass 1 when it has one.
                if (null == mat.mainTexture)
                {
                    GLDraw.DrawTexture2D(vertices, uvs, drawMat, 0);
                }
                else
                {
                    GLDraw.DrawTexture2D(vertices, uvs, drawMat, 1);
                }
            }
        }

        /// <summary>
        /// Draws one vertex list with precomputed UVs; with bIgnoreScale the points are already in
        /// screen space and only y is flipped, otherwise they go through MeterToScreen.
        /// </summary>
        private void DrawMeterTristriNoBSP(MinoLix.GPCWrapper.VertexList vertexList, Material mat, Vector2[] uvs, bool bIgnoreScale = false)
        {
            if (null == mat)
            {
                return;
            }
            Material drawMat = null;
            int nHashCode = mat.GetHashCode();
            if (m_dicDrawMats.ContainsKey(nHashCode) && m_dicDrawMats[nHashCode] != null)
            {
                drawMat = m_dicDrawMats[nHashCode];
            }
            else
            {
                drawMat = TSingleton<Main.MaterialPool>.Instance().GetMaterial(Game.DefaultProperty.DRAGUI_MATERIAL);
                m_dicDrawMats[nHashCode] = drawMat;
            }
            // Same texture, colour and scale copy as the other textured draw, and the same pass
            // choice at the end.
            drawMat.SetTexture("_MainTex", mat.mainTexture);
            drawMat.SetColor("_Color", mat.color);
            Vector2[] pts = vertexList.ToPoints();
            Vector3[] vertices = new Vector3[pts.Length];
            drawMat.mainTextureScale = mat.mainTextureScale;
            for (int j = 0; j < pts.Length; j++)
            {
                if (!bIgnoreScale)
                {
                    pts[j] = MeterToScreen(pts[j]);
                }
                else
                {
                    pts[j] = new Vector2(pts[j].x, -pts[j].y);
                }
                vertices[j] = pts[j];
            }
            if (null == mat.mainTexture)
            {
                GLDraw.DrawTexture2D(vertices, uvs, drawMat, 0);
            }
            else
            {
                GLDraw.DrawTexture2D(vertices, uvs, drawMat, 1);
            }
        }

        private Vector2 CalculateUV(Vector2 basePoint, Vector2 to, Quaternion quaternion = new Quaternion())
        {
            // The u axis is Vector3.right rotated by the quaternion; Unity's rotation formula
            // leaves a vector unchanged for the all-zero default quaternion, so u is +x then. v is
            // the cross product of u and up.
            Vector3 u = (quaternion * Vector3.right).normalized;
            Vector2 uDirection = CGMath.Vector3ToVector2(u);
            Vector3 up = Vector3.up;
            Vector2 vDirection = CGMath.Vector3ToVector2(Vector3.Cross(u, up));

            // Each UV component is the projection of to - basePoint onto that axis: base (1,1), to
            // (3,1) and u along +x give res.x = 2. When to equals basePoint the result is (0,0).
            float fdistance = Vector3.Distance(to, basePoint);
            Vector3 normlizeVector = (to - basePoint).normalized;
            Vector2 res = new Vector2();
            res.x = fdistance * Vector3.Dot(normlizeVector, uDirection);
            res.y = fdistance * Vector3.Dot(normlizeVector, vDirection);
            return res;
        }

        private void DrawCrossHair()
        {
            /* 鼠标位置      左上角          右上角
             *                     +--------+
             *                     |        |
             *           ().       |        |
             *                     |        |
             *               +-----+--------+
             *             左下角          右下角
             * ().指鼠标开启时指向的位置
             */
            Vector2 vCenter = Input.mousePosition;
            // Half the side of the crosshair quad, so the cursor texture covers 32 x 32 px centred
            // on the mouse.
            const int nRadius = 16;

            Vector2 vCenterDownLeft = new Vector2(vCenter.x - nRadius, vCenter.y + nRadius);
            Vector2 vCenterDownRight = new Vector2(vCenter.x + nRadius, vCenter.y + nRadius);
            Vector2 vCenterUpLeft = new Vector2(vCenter.x - nRadius, vCenter.y - nRadius);
            Vector2 vCenterUpRight = new Vector2(vCenter.x + nRadius, vCenter.y - nRadius);

            Vector2 vTexUpLeft = new Vector2(0, 0);
            Vector2 vTexDownLeft = new Vector2(0, 1);
            Vector2 vTexDownRight = new Vector2(1, 1);
            Vector2 vTexUpRight = new Vector2(1, 0);

            // The four corners are paired in order with texture corners from (0,0) to (1,0), so
            // the whole cursor texture is mapped onto the quad.
            Texture2D crosshairTexture = TSingleton<CursorMgr.CursorManager>.Instance().GetCursorTexture(CursorMgr.CursorType.Crosshair);
            List<Vector2> vertexs = new List<Vector2>();
            vertexs.Add(vCenterUpLeft);
            vertexs.Add(vCenterDownLeft);
            vertexs.Add(vCenterDownRight);
            vertexs.Add(vCenterUpRight);
            List<Vector2> uvs = new List<Vector2>();
            uvs.Add(vTexUpLeft);
            uvs.Add(vTexDownLeft);
            uvs.Add(vTexDownRight);
            uvs.Add(vTexUpRight);

            GLDraw.DrawQuad2D(vertexs, uvs, crosshairTexture);
        }
        #endregion

        #region Area Hover
        private bool IsHoverOnWallFace(Vector2 vMeterPos)
        {
            // Only the outer contour 0 is tested; holes in the wall do not make this false.
            List<Vector2> contourOut = TSingleton<WallFaceOperation>.Instance().WallFaceData.OuterPolygon.GetContour(0).ToList();
            if (CGMath.IsPointInPolygonByScanline(vMeterPos, contourOut))
            {
                return true;
            }
            return false;
        }

        private WallFaceWaistLine GetHoveredWaistline(Vector2 vMeterPos)
        {
            // Returns the waistline that owns the hovered area, or null if the area is
            // free-standing or nothing is hovered.
            WallFaceArea area = GetHoveredArea(vMeterPos);
            if (area != null)
            {
                WallFaceWaistLine waistline = area.GetOwner<WallFaceWaistLine>();
                if (waistline != null)
                {
                    return waistline;
                }
            }
            return null;
        }

        public WallFaceArea GetHoveredArea(Vector2 vMeterPos)
        {
            List<WallFaceArea> lstArea = TSingleton<WallFaceOperation>.Instance().GetAllWallFaceArea();
            // Searches from the end so that, where areas overlap, the one drawn last (on top) is
            // picked.
            for (int i = lstArea.Count - 1; i > -1; i--)
            {
                WallFaceArea area = lstArea[i];
                if (IsHoverOnArea(area, vMeterPos))
                {
                    return area;
                }
            }
            return null;
        }

        private bool IsHoverOnArea(WallFaceArea area, Vector2 vMeterPos)
        {
            bool bHover = false;
            //包围检测
            MinoLix.GPCWrapper.Polygon areaPolygon = area.GetPolygonCopy();
            List<Vector2> contour = areaPolygon.GetContourNotHole(0).ToList();
            if (CGMath.IsPointInPolygonByScanline(vMeterPos, contour))
            {
                bHover = true;
            }
            if (bHover && areaPolygon.NofContours > 1)
            {//处理镂空
                for (int i = 0; i < areaPolygon.NofContours; i++)
                {
                    if (areaPolygon.ContourIsHole[i])
                    {
                        contour = areaPolygon.GetContour(i).ToList();
                        if (CGMath.IsPointInPolygonByScanline(vMeterPos, contour))
                        {
                            bHover = false;
                            break;
                        }
                    }
                }
            }
            return bHover;
        }

        private bool IsHoverOnAreaLine(Vector2 vMeterPos)
        {
            // Drag lines are hit-tested as thin polygons; the first containing one is stored as
            // the hovered line for drawing and for OnLButtonDown.
            List<WallFaceAreaDragLine> lstLine = TSingleton<WallFaceOperation>.Instance().GetDragLines();
            for (int i = 0; i < lstLine.Count; i++)
            {
                WallFaceAreaDragLine line = lstLine[i];
                List<Vector2> points = line.GetPoints();
                if (CGMath.IsPointInPolygonByScanline(vMeterPos, points))
                {
                    m_EditModel.HoveredDragLine = line;
                    return true;
                }
            }
            return false;
        }

        private bool IsHoverOnAreaCorner(Vector2 vMeterPos)
        {
            // Corners are only hot when an area is selected; the first vertex within
            // fAreaCornerRadius meters is stored as the hovered point.
            if (HasSelectedArea())
            {
                List<MinoLix.OM.OperationVertex> lstOperateVertex = TSingleton<WallFaceOperation>.Instance().GetDragOpeVertexList();
                for (int i = 0; i < lstOperateVertex.Count; i++)
                {
                    MinoLix.OM.OperationVertex ov = lstOperateVertex[i];
                    if (CGMath.VectorSize(vMeterPos - ov.GetVector()) <= m_EditModel.fAreaCornerRadius)
                    {
                        m_EditModel.HoveredDragPoint = ov;
                        return true;
                    }
                }
            }
            return false;
        }

        private bool TryToSelectWallFaceArea(Vector2 vMeterPos)
        {
            WallFaceArea area = GetHoveredArea(vMeterPos);
            if (area != null)
            {
                // An area owned by a waistline selects the whole waistline; choosing what is
                // already selected is skipped so the selection is not reset.
                WallFaceWaistLine waistline = area.GetOwner<WallFaceWaistLine>();
                if (waistline != null)
                {
                    if (TSingleton<WallFaceOperation>.Instance().SelectedWaistLine != waistline)
                    {
                        TSingleton<WallFaceOperation>.Instance().SelectWaistLine(waistline);
                    }
                }
                else
                {
                    if (TSingleton<WallFaceOperation>.Instance().SelectedArea != area)
                    {
                        TSingleton<WallFaceOperation>.Instance().SelectWallFaceArea(area);
                    }
                }
                return true;
            }
            else
            {
                // Missing every area clears the selection and its panels, and the caller is told
                // that nothing was selected.
                OnClearSelectedArea();
                return false;
            }
        }

        private void OnSelectArea()
        {
            // A waistline without a tile zone yields no area here, so the setting and raise panels
            // are hidden for it.
            WallFaceArea area = GetSelectedDefaultAreaWithTileZone();
            if (area != null)
            {
                // The thickness panel opens on selection only when the raise toggle is on.
                if (ShowRaise)
                {
                    ShowAndInitAreaRaiseText(area);
                }
                UpdateAreaSettingPanel(area);
                ShowAreaSettingPanel();
            }
            else
            {
                HideAreaRaisePanel();
                HideAreaSettingPanel();
            }
        }

        public WallFaceArea GetSelectedDefaultAreaWithTileZone()
        {
            WallFaceArea area = null;
            // A waistline with a tile zone answers with its base area; otherwise the selected
            // area, or null when neither applies.
            if (HasSelectedWaistlineWithTileZone())
            {
                area = TSingleton<WallFaceOperation>.Instance().SelectedWaistLine.GetBaseArea();
            }
            else if (HasSelectedArea())
            {
                area = TSingleton<WallFaceOperation>.Instance().SelectedArea;
            }
            return area;
        }

        public void OnClearSelectedArea()
        {
            // Leaves the selection in the operation and hides both panels that depend on it.
            TSingleton<WallFaceOperation>.Instance().ExitSelectedState();
            HideAreaRaisePanel();
            HideAreaSettingPanel();
        }

        public bool HasSelectedArea()
        {
            return TSingleton<WallFaceOperation>.Instance().SelectedArea != null;
        }

        public bool HasSelectedWaistline()
        {
            return TSingleton<WallFaceOperation>.Instance().SelectedWaistLine != null;
        }

        public bool HasSelectedWaistlineWithTileZone()
        {
            WallFaceWaistLine waistline = TSingleton<WallFaceOperation>.Instance().SelectedWaistLine;
            // True only for a selected waistline whose HasTileZone reports true.
            return waistline != null && waistline.HasTileZone();
        }

        public void UpdateStyleSettingUI()
        {
            // Public refresh for outside callers; it only acts while the style panel is open and
            // the selection is a waistline with tiles.
            if (m_StyleSettingPanel.activeInHierarchy && HasSelectedWaistlineWithTileZone())
            {
                WallFaceArea area = GetSelectedDefaultAreaWithTileZone();
                UpdateStyleSettingPanel(area);
            }
        }
        #endregion
        #endregion

        public void SetShow(Toggle[] tgl)
        {
            // The array must hold at least four toggles in the order side length, side distance,
            // raise, absorb.
            m_SideLengthToggle = tgl[0];
            m_SideDisToggle = tgl[1];
            m_RaiseToggle = tgl[2];
            m_AbsorbToggle = tgl[3];
        }

        #endregion

        #region WallFaceEditLayer member
        /// <summary>
        /// Screen positions of the last left and middle presses; DragCanvas measures the pan offset
        /// from the middle one.
        /// </summary>
        private Vector2 m_vLClick = Vector2.zero;
        private Vector2 m_vMClick = Vector2.zero;

        /// <summary>
        /// Canvas center captured on press, so a pan adds its offset to this fixed start.
        /// </summary>
        private Vector2 m_vCanvasCenter = Vector2.zero;

        /// <summary>
        /// The selection tint is translucent (alpha 0.3), so tiles stay visible under it.
        /// </summary>
        private Color m_cSeletedAreaColor = new Color(0.0f, 0.5f, 1f, 0.3f);
        private Color m_cDrawAreaDashColor = Color.black;
        private Color m_cAreaDefaultColor = new Color(0.91f, 0.91f, 0.91f);
        private Color m_cWallFaceOutlintColor = Color.gray;
        private Color32 m_cNormalLineColor = new Color32(68, 136, 225, 255);
        private Color m_cHoveredLineColor = new Color(0.71f, 1.0f, 1.0f);
        private Color m_cAdsorptionCrossLineColor = Color.green;

        /// <summary>
        /// Last mouse position in meters after any snapping; DrawAdsorptionLine uses it to place
        /// the snap lines.
        /// </summary>
        private Vector2 m_vMeterPosOnMouseMove = Vector2.zero;

        private bool m_bLPress;
        private bool m_bMiddlePressed;
        /// <summary>
        /// True while the left button is down and the mouse is more than 5 px from the press point.
        /// </summary>
        private bool m_bMouseMoveOnLPress;

        /// <summary>
        /// Set by OnShow, cleared by the first OnRender after fitting the wall.
        /// </summary>
        private bool m_bAdjustToCenter = false;

        /// <summary>
        /// Whether the last snap moved the point; public through IsAbsorbPoint for outside code.
        /// </summary>
        private bool m_bAbsorbPoint;
        private bool m_bIsHoverOnWallFaceOnNewWaistline;
        public bool IsAbsorbPoint
        {
            get { return m_bAbsorbPoint; }
            set { m_bAbsorbPoint = value; }
        }
        public bool IsHoverOnWallFaceOnNewWaistline
        {
            get { return m_bIsHoverOnWallFaceOnNewWaistline; }
            set { m_bIsHoverOnWallFaceOnNewWaistline = value; }
        }

        /// <summary>
        /// Result of Tick's hover classification, read by OnLButtonDown.
        /// </summary>
        private HoverState m_HoverState = HoverState.None;
        private WallFaceEditModel m_EditModel = null;
        #endregion

        #region Panel Setting
        private WebPage.WallFaceLeftPanelWebView m_LeftPanelWebView = null;
        #endregion

        /// <summary>
        /// Copy of the tile data taken when the style panel opens; null while the panel is closed.
        /// Used to detect and revert style changes.
        /// </summary>
        private MinoLix.TileSpace.TileData m_StyleSettingTileDataTemp;

        /// <summary>
        /// Allowed tile width and length in millimetres for typed input; the same values appear in
        /// the range message.
        /// </summary>
        private int m_nStyleWidthMin = 50;
        private int m_nStyleWidthMax = 10000;
        private int m_nStyleLengthMin = 50;
        private int m_nStyleLengthMax = 10000;
    }
}
