/*
 * Side-panel presenter for the 2D drawing mode's global settings: house name and area, wall
 * colour, three transparency sliders, pixel scale, storey height, floor thickness, the backup
 * floor-plan edit mode, and adding, switching and deleting floors. PostInit binds the button
 * handlers once. OnShow detaches the input and slider handlers, fills the controls from the House
 * singleton and the Draw2DModel, then reattaches them, so filling the storey, thickness, scale and
 * transparency controls does not run their handlers. User edits are written to the House
 * singleton, to the Draw2DView obtained from UIController, or to the floor actions. Each floor
 * add, delete or switch that goes ahead ends in OnFloorChanged, which rebuilds the height field,
 * dropdown, area text, descriptions and vertex manager for the new current floor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Core;
using UnityEngine.UI;
using MinoLix.DescribeMgr;
using MinoLix.Game.HouseManager;
using MinoLix.ImportImage;
using MinoLix.Game;
using MinoLix.OM;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.MainBar;
using MinoLix.Draw2D;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.Utility;
using MinoLix.HSAction;

namespace MinoLix.Draw2D
{
    class Draw2DGlobalView : AbstractSidePanelViewPresenter
    {
        /// <summary>
        /// True only between BeginCopyingEdit and EndCopyingEdit or CloseCopyingEdit; those three
        /// methods are where this panel sets it.
        /// </summary>
        public bool IsCopyingEdit
        {
            get;
            set;
        }

        [SerializeField]
        UnityEngine.UI.InputField m_inputHouseModelName;

        [SerializeField]
        UnityEngine.UI.Text m_textArea;

        [SerializeField]
        UnityEngine.UI.Image m_imgColorPanel;

        [SerializeField]
        UnityEngine.UI.Slider m_sliderWallTransParent;

        [SerializeField]
        UnityEngine.UI.Slider m_sliderBgImgTransParent;

        [SerializeField]
        UnityEngine.UI.Slider m_sliderHmImgTransParent;

        [SerializeField]
        UnityEngine.UI.Slider m_sliderScale;
        [SerializeField]
        UnityEngine.UI.Text m_textScale;
        [SerializeField]
        GameObject m_DefaultBtn;
        [SerializeField]
        UnityEngine.UI.Text m_textWallTransParent;
        [SerializeField]
        UnityEngine.UI.Text m_textBgImgTransParent;
        [SerializeField]
        UnityEngine.UI.Text m_textHmImgTransParent;
        [SerializeField]
        UnityEngine.UI.InputField m_inputStoreyHeight;
        [SerializeField]
        UnityEngine.UI.InputField m_inputFloorThickness;
        [SerializeField]
        RectTransform m_GlobalPanel;//整个GlobalView节点

        [SerializeField]
        GameObject m_CopyingEditBtn;//编辑备份户型图按钮节点

        [SerializeField]
        GameObject m_ResizeBtn;//修改户型按钮节点

        [SerializeField]
        UnityEngine.UI.Text m_LableCopyingText;//编辑备份户型图按钮文字

        [SerializeField]
        UnityEngine.UI.Text m_LableResizeText;//修改户型按钮文字

        [SerializeField]
        Sprite m_EditCopyingSpriteClose;//关闭编辑备份户型图的图片

        [SerializeField]
        Sprite m_EditCopyingSpriteOpen;//打开编辑备份户型图的图片

        [SerializeField]
        GameObject m_AddExtendBtn;//楼层添加启动按钮节点

        [SerializeField]
        GameObject m_AddStoreyBtn;//添加楼上层按钮节点

        [SerializeField]
        GameObject m_AddBasementBtn;//添加地下室按钮节点

        [SerializeField]
        GameObject m_AddRoofBtn;//添加屋顶节点（应该暂时不做）

        [SerializeField]
        GameObject m_AddPanel;//添加楼层面板

        /// <summary>
        /// Lists floors top to bottom, the reverse of the order GetFloors returns; see
        /// UpdateFloorDropdownList.
        /// </summary>
        [SerializeField]
        Dropdown m_FloorDropdown;

        /// <summary>
        /// Floor picked by a delete button and waiting for the Yes in the confirmation tip; cleared
        /// on each new delete click and on hide.
        /// </summary>
        private Floor m_FloorWillDeleted = null;

        /// <summary>
        /// Flipped on each click of the backup-plan edit button; it decides whether the next click
        /// begins or ends the edit mode.
        /// </summary>
        private bool m_bIsEditting;

        protected override void PostInit()
        {
            base.PostInit();
            //wall 
            UIEventListener.Get(m_imgColorPanel.gameObject).onClick = ClickWallColorPanel;
            UIEventListener.Get(m_DefaultBtn).onClick = OnClickDefaultBtn;

            //floor add  & delete
            UIEventListener.Get(m_AddExtendBtn).onEnter = OnEnterAddFloorBtn;
            UIEventListener.Get(m_AddExtendBtn).onExit = OnExitAddFloorBtn;
            UIEventListener.Get(m_AddStoreyBtn).onClick = OnClickAddStoreyBtn;
            UIEventListener.Get(m_AddBasementBtn).onClick = OnClickAddBasementBtn;
            UIEventListener.Get(m_AddRoofBtn).onClick = OnClickAddRoofBtn;
            // Uses += rather than =, so any click handler already on the dropdown keeps running
            // alongside this one.
            UIEventListener.Get(m_FloorDropdown.gameObject).onClick += InitFloorDropdownContent;
            
            //copying edit
            UIEventListener.Get(m_CopyingEditBtn).onClick = null;
            m_ResizeBtn.GetComponent<UnityEngine.UI.Button>().interactable = false;
            m_CopyingEditBtn.GetComponent<UnityEngine.UI.Button>().interactable = false;

            //hosue map
            m_sliderHmImgTransParent.value = DefaultProperty.NORMAL_FLOOR_TRANS * 100;
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Detach handlers before the controls are filled below, so writing their values does
            // not push changes back into the house or view.
            UIEventListener.AddInputOnEndEdit(m_inputHouseModelName.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_sliderHmImgTransParent.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_sliderBgImgTransParent.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_sliderWallTransParent.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_inputStoreyHeight.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_inputFloorThickness.gameObject, null);

            // Reattached at once, before the name text is filled in.
            UIEventListener.AddInputOnEndEdit(m_inputHouseModelName.gameObject, HouseModelNameChanged);
            UIEventListener.AddSliderOnValueChanged(m_sliderScale.gameObject, null);
            m_inputHouseModelName.text = TSingleton<House>.Instance().GetHouseInfoCopy().m_strName;
        
         
            // The model stores scale as a fraction; a pixel scale of 1.25 puts the slider at 125
            // and the label at "125 %".
            m_sliderScale.value = m_Model.Cast<Draw2DModel>().GetPixelScale() * 100f;
            m_textScale.text = ( m_sliderScale.value) + " %";
            m_textWallTransParent.text = (m_sliderWallTransParent.value) + " %";
            m_textBgImgTransParent.text = (m_sliderBgImgTransParent.value) + " %";
            m_textHmImgTransParent.text = (m_sliderHmImgTransParent.value) + " %";
            m_inputStoreyHeight.GetComponent<EmInputField>().SetText(TSingleton<House>.Instance().GetCurrentFloor().GetHeight());
            m_inputFloorThickness.GetComponent<EmInputField>().SetText(TSingleton<House>.Instance().FloorSpecing);

            // Reattached only after every value above has been written.
            UIEventListener.AddInputOnEndEdit(m_inputStoreyHeight.gameObject, OnInputStoreyHeightEnd);
            UIEventListener.AddInputOnEndEdit(m_inputFloorThickness.gameObject, OnInputFloorThicknessEnd);
            UIEventListener.AddSliderOnValueChanged(m_sliderHmImgTransParent.gameObject, OnHouseMapSliderValueChange);
            UIEventListener.AddSliderOnValueChanged(m_sliderBgImgTransParent.gameObject, OnCopyMapSliderValueChange);
            UIEventListener.AddSliderOnValueChanged(m_sliderWallTransParent.gameObject, OnWallSliderValueChange);
            UIEventListener.AddSliderOnValueChanged(m_sliderScale.gameObject, OnScaleSliderValueChange);

            // Runs before UpdateFloorDropdownList; that method reads GetCurrentFloor().Name and
            // options[value], so it needs a current floor and at least one floor in the list.
            UpdateImgEdit();
            UpdateUI();
            UpdateFloorDropdownList();
        }

        protected override void OnHide()
        {
            base.OnHide();

            // Drops a pending deletion so a confirmation left over from an earlier showing finds
            // null and does nothing.
            m_FloorWillDeleted = null;
        }

        public void UpdateUI()
        {
            // Area is read from a copy of the house info and shown with two decimals, e.g. 85.456
            // becomes "85.46".
            HouseInfo info = TSingleton<House>.Instance().GetHouseInfoCopy();
            m_textArea.text = info.m_fArea.ToString("0.00");
        }

        //编辑备份户型图
        private void UpdateImgEdit()
        {
            // With an image present, the edit button is only enabled; the edit mode itself starts
            // on a click.
            if (IsFloorBgImageExist())
            {
                OpenCopyingEdit();
            }
            else
            {
                // If edit mode is on when the image is gone, it is ended first so the view, masks
                // and wall slider are restored before the buttons are disabled.
                if (m_bIsEditting)
                {
                    EndCopyingEdit();
                }
                
                CloseCopyingEdit();
            }
         
        }

        /// <summary>
        /// False when there is no current floor or that floor has no background image.
        /// </summary>
        private bool IsFloorBgImageExist()
        {
            Floor info = TSingleton<House>.Instance().GetCurrentFloor();
            if (info == null)
            {
                return false;
            }
            if (info.GetBackground() == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Lets other code resync the slider from the model; the handler is removed while the value
        /// is written so SetPixelScale is not called back with the same value.
        /// </summary>
        public void InitScaleSlider()
        {   
            UIEventListener.AddSliderOnValueChanged(m_sliderScale.gameObject, null);
            m_sliderScale.value = m_Model.Cast<Draw2DModel>().GetPixelScale() * 100f;
            m_textScale.text = (m_sliderScale.value) + " %";
            UIEventListener.AddSliderOnValueChanged(m_sliderScale.gameObject, OnScaleSliderValueChange);
        }

        private void OnScaleSliderValueChange(float value)
        {
            // Percent back to fraction, e.g. 150 becomes 1.5; length labels are refreshed after it
            // because their on-screen form depends on the scale.
            m_Model.Cast<Draw2DModel>().SetPixelScale(value/100f);
            m_textScale.text = (m_sliderScale.value) + " %";
            TSingleton<OpVertexManager>.Instance().RefreshLengthView();
        }

        //透明墙体
        private void OnWallSliderValueChange(float value)
        {
            // The raw 0–100 slider value goes to the view unchanged; the label repeats it with a
            // percent sign.
            TSingleton<UIController>.Instance().GetView<Draw2DView>().OnTransparentsWall(value);
            m_textWallTransParent.text = (m_sliderWallTransParent.value) + " %";
        }

        //透明备份户型图
        private void OnCopyMapSliderValueChange(float value)
        {
            TSingleton<UIController>.Instance().GetView<Draw2DView>().OnTransparencyChangeValue(value);
            m_textBgImgTransParent.text = (m_sliderBgImgTransParent.value) + " %";
        }
        //透明户型图
        private void OnHouseMapSliderValueChange(float value)
        {

            TSingleton<UIController>.Instance().GetView<Draw2DView>().OnFloorTransparencyChangeValue(value);
            m_textHmImgTransParent.text = (m_sliderHmImgTransParent.value) + " %";
        }

        void HouseModelNameChanged(string name)
        {
            // Works on a copy: the edited copy must be passed back through SetHouseInfo, or the
            // change is lost. A null name is stored as an empty string.
            HouseInfo info = TSingleton<House>.Instance().GetHouseInfoCopy();
            if(name == null)
                name = "";
            info.m_strName = name;
            TSingleton<House>.Instance().SetHouseInfo(info, true);
        }

        void ClickWallColorPanel(GameObject obj)
        {
            // The panel's current colour becomes the dialog's starting colour.
            UnityEngine.UI.Image image = obj.GetComponent<UnityEngine.UI.Image>();
            OnPanelColorClick(image.color);
        }


        void OnInputStoreyHeightEnd(String height)
        {
            // The field shows height as meters times UNIT_RATIO, so the bounds are scaled the same
            // way, while the message states them in meters.
            float fHeight = 0;
            var floor = TSingleton<House>.Instance().GetCurrentFloor();
            // A parse failure and an out-of-range value are handled the same way: a message, then
            // the field reset to the floor's stored height, with no change made.
            if (!float.TryParse(height, out fHeight) || fHeight > DefaultProperty.MAX_FLOOR_HEIGHT * DefaultProperty.UNIT_RATIO || fHeight < DefaultProperty.MIN_FLOOR_HEIGHT * DefaultProperty.UNIT_RATIO)
            {
                string messageH = string.Format("楼层高度不能超过{0}米或者矮于{1}米", DefaultProperty.MAX_FLOOR_HEIGHT, DefaultProperty.MIN_FLOOR_HEIGHT);
                TSingleton<UIHelper>.Instance().LogMessage(messageH, HUD.MessageColor.Black);
                m_inputStoreyHeight.GetComponent<EmInputField>().SetText(floor.GetHeight());
                return;
            }

            // Converted back to meters before storing; UpdateFloorStartHeight then recomputes the
            // floors' start heights from the new height.
            fHeight = fHeight / DefaultProperty.UNIT_RATIO;
            floor.SetHeight(fHeight);

            TSingleton<House>.Instance().UpdateFloorStartHeight();
        }

        void OnInputFloorThicknessEnd(String height)
        {
            // Previous spacing, used to restore the field on bad input and to skip a write when
            // the value is unchanged.
            var pre = TSingleton<House>.Instance().FloorSpecing;

            float fHeight = 0;
            // The bounds 0.109 and 0.241 are a little wider than the 0.11 and 0.24 in the message,
            // so the two endpoint values are accepted.
            if (!float.TryParse(height, out fHeight) || fHeight < 0.109f * DefaultProperty.UNIT_RATIO || fHeight > 0.241f * DefaultProperty.UNIT_RATIO)
            {
                m_inputFloorThickness.GetComponent<EmInputField>().SetText(pre);
                TSingleton<UIHelper>.Instance().LogMessage("楼层厚度不能小于0.11、超过0.24米！", HUD.MessageColor.Black);
                return;
            }

            // A difference below 0.001 counts as no change, so nothing is written back.
            if (CGMath.IsZeroFloat(pre - fHeight, 0.001f))
            {
                return;
            }

            // Stored in meters, and the field is refilled from the converted value before
            // ChangeFloorSpecing applies it.
            fHeight = fHeight / DefaultProperty.UNIT_RATIO;
            m_inputFloorThickness.GetComponent<EmInputField>().SetText(fHeight);
            TSingleton<House>.Instance().ChangeFloorSpecing(fHeight);
        }
    
        void OnClickDefaultBtn(GameObject go)
        {
            // Default wall grey, 188 in each channel and fully opaque; it is set on the panel, on
            // the view and in the house info.
            Color32 color = new Color32(188, 188, 188, 255);
            m_imgColorPanel.color = color;
            TSingleton<UIController>.Instance().GetView<Draw2DView>().SetWallColor(color);
            // Reset values are slider percentages: house map at 50, backup plan and walls at 0,
            // and scale at 100, which is a pixel scale of 1.0 once the scale handler converts it.
            m_sliderHmImgTransParent.value = 50f;//默认半透明
            m_sliderBgImgTransParent.value = 0;
            m_sliderWallTransParent.value = 0;
            m_sliderScale.value = 100f;
            HouseInfo info = TSingleton<House>.Instance().GetHouseInfoCopy();
            info.m_cWall2DColor = color;
            // The colour is saved through a copy of the house info, and PostChanged then notifies
            // the Draw2DModel.
            TSingleton<House>.Instance().SetHouseInfo(info, true);
            m_Model.Cast<Draw2DModel>().PostChanged();
        }

        void OnPanelColorClick(Color initColor)
        {
            IntPtr parentHandle = PcWindowsSetting.ParentHandle;
            Color32 color = initColor;
            // Packs the colour in Win32 COLORREF order, red in the low byte and blue in the third;
            // RGB(10, 20, 30) gives 10 + 20·256 + 30·65536 = 1971210.
            uint initcolor = (uint)(color.r | (color.g << 8) | (color.b << 16));
            uint midcolor = 0;
            // Only a true return from the dialog changes anything; a cancelled dialog leaves the
            // panel, view and house colour as they were.
            if (Win32Wrapper.ColorDialog(parentHandle, initcolor, ref midcolor))
            {
                // Unpacks the chosen COLORREF the same way, byte 0 to red, byte 1 to green and
                // byte 2 to blue, with alpha forced to 255.
                Color32 srcColor = new Color32((byte)(midcolor & 0xff), (byte)((midcolor & 0xff00) >> 8), (byte)((midcolor & 0xff0000) >> 16), 255);
                m_imgColorPanel.color = srcColor;
                TSingleton<UIController>.Instance().GetView<Draw2DView>().SetWallColor(srcColor);
                HouseInfo info = TSingleton<House>.Instance().GetHouseInfoCopy();
                info.m_cWall2DColor = srcColor;
                TSingleton<House>.Instance().SetHouseInfo(info, true);
            }
        }

        /// <summary>
        /// Updates only the swatch; unlike OnPanelColorClick it does not touch the view or the
        /// house info.
        /// </summary>
        public void SetColorPanel(UnityEngine.Color col)
        {
            this.m_imgColorPanel.color = col;
        }

        public void ApplyHouseNameChange()
        {
            // Refills the name field from the stored house info.
            m_inputHouseModelName.text = TSingleton<House>.Instance().GetHouseInfoCopy().m_strName;
        }

        //显示可编辑备份户型图
        private void OpenCopyingEdit()
        {
            // Only enables the edit button; the Resize button stays disabled until
            // BeginCopyingEdit.
            UIEventListener.Get(m_CopyingEditBtn).onClick = OnClickCopyingEditBtn;
            m_CopyingEditBtn.GetComponent<UnityEngine.UI.Button>().interactable = true;
            ChangeCopyingTextAlpha(1);
        }

        //不能编辑备份户型图
        private void CloseCopyingEdit()
        {
            // Turns both backup-plan buttons off and dims both labels to 30% alpha, but does not
            // change m_bIsEditting.
            IsCopyingEdit = false;
            //改变文字透明度
            ChangeCopyingTextAlpha(0.3f);
            ChangeResizeTextAlpha(0.3f);
            //解除绑定时间
            UIEventListener.Get(m_ResizeBtn).onClick = null;
            m_ResizeBtn.GetComponent<UnityEngine.UI.Button>().interactable = false;
            UIEventListener.Get(m_CopyingEditBtn).onClick = null;
            m_CopyingEditBtn.GetComponent<UnityEngine.UI.Button>().interactable = false;
        }

        //开始或者结束编辑备份户型图
        private void OnClickCopyingEditBtn(GameObject go)
        {
            // The flag is flipped first, so the same click chooses the branch below.
            m_bIsEditting = !m_bIsEditting;
            // A begin request is also sent to EndCopyingEdit when the image has disappeared since
            // the button was enabled.
            if (m_bIsEditting && IsFloorBgImageExist())//开始编辑备份户型图
            {       
                BeginCopyingEdit();
            }
            else//结束编辑备份户型图
            {        
                EndCopyingEdit();
            }
        }

        //开始编辑户型图
        private void BeginCopyingEdit()
        {
            //刷新被关闭的修改户型按钮
            UIEventListener.Get(m_ResizeBtn).onClick = OnClickResizeBtn;
            m_ResizeBtn.GetComponent<UnityEngine.UI.Button>().interactable = true;
            //改变文字透明度
            ChangeResizeTextAlpha(1);
            //改变墙体透明度
            ChangeWallAlpha(100);
            //更改按钮图片
            m_CopyingEditBtn.GetComponent<UnityEngine.UI.Image>().sprite = m_EditCopyingSpriteOpen;
            // The panel and masks are opened on both Draw2DView and MainBarView; EndCopyingEdit
            // closes the same three.
            TSingleton<UIController>.Instance().GetView<Draw2DView>().SetEditCopyingPanelOpen();
            TSingleton<UIController>.Instance().GetView<Draw2DView>().OpenMask();
            TSingleton<UIController>.Instance().GetView<MainBarView>().OpenMask();
            IsCopyingEdit = true;
        }

        //结束编辑户型图
        private void EndCopyingEdit()
        {
            //关闭修改户型按钮
            UIEventListener.Get(m_ResizeBtn).onClick = null;
            m_ResizeBtn.GetComponent<UnityEngine.UI.Button>().interactable = false;
            //改变文字透明度
            ChangeResizeTextAlpha(0.3f);
            //墙体透明度归零
            ChangeWallAlpha(0);
            //更改按钮图片
            m_CopyingEditBtn.GetComponent<UnityEngine.UI.Image>().sprite = m_EditCopyingSpriteClose;
            TSingleton<UIController>.Instance().GetView<Draw2DView>().SetEditCopyingPanelClose();
            TSingleton<UIController>.Instance().GetView<Draw2DView>().CloseMask();         
            TSingleton<UIController>.Instance().GetView<MainBarView>().CloseMask();
            IsCopyingEdit = false;
        }

        //墙体透明度
        private void ChangeWallAlpha(float alphaValue)
        {
            // Goes through the slider rather than the view, so the value reaches the walls through
            // the slider's handler and the label stays in step.
            m_sliderWallTransParent.value = alphaValue;
        }

        //重绘备份户型图
        private void OnClickResizeBtn(GameObject go)
        {     
            string path = null;
            // Requires a current floor; its stored background path is loaded again.
            Floor info = TSingleton<House>.Instance().GetCurrentFloor();
            path = info.GetBackgroundImgPath();

            // The callback uses the captured path rather than filePath; on success the texture
            // goes to the import model before the async switch to ImportImageState.
            TSingleton<LoadImg>.Instance().LoadTexture(path, delegate(string filePath, Texture2D texture, object objt)
            {
                if (texture != null)
                {
                    TSingleton<UIController>.Instance().GetModel<ImportImageView, ImportImageModel>().SetTexture(path, texture);           
                    TSingleton<StateManager>.Instance().GotoStateAsync(typeof(ImportImageState));
                }
                else
                {
                    // A null texture means the image could not be loaded from the stored path.
                    TSingleton<UIHelper>.Instance().LogMessage("户型图不存在", HUD.MessageColor.Black);
                }
            });
        }

        //改变备份户型图编辑按钮文字透明度
        private void ChangeCopyingTextAlpha(float alphaValue)
        {
            // Only alpha changes; the label's RGB is kept.
            var color = m_LableCopyingText.color;
            color.a = alphaValue;
            m_LableCopyingText.color = color;
        }

        //改变修改户型按钮文字透明度
        private void ChangeResizeTextAlpha(float alphaValue)
        {
            // Takes its base colour from the copy-edit label and gives it the new alpha.
            var color = m_LableCopyingText.color;
            color.a = alphaValue;
            m_LableResizeText.color = color;
        }

        public RectTransform GetGlobalPanelRect()
        {
            return m_GlobalPanel;
        }

        /// <summary>
        /// Hovering the add button shows the add panel and leaving it hides it; each add button
        /// below also hides it after a click.
        /// </summary>
        private void OnEnterAddFloorBtn(GameObject go)
        {
            m_AddPanel.SetActive(true);
        }

        private void OnExitAddFloorBtn(GameObject go)
        {
            m_AddPanel.SetActive(false);
        }

        private void OnClickAddStoreyBtn(GameObject go)
        {
            AddFloor(true);
            m_AddPanel.SetActive(false);
        }

        private void OnClickAddBasementBtn(GameObject go)
        {
            AddFloor(false);
            m_AddPanel.SetActive(false);
        }

        private void OnClickAddRoofBtn(GameObject go)
        {
            m_AddPanel.SetActive(false);
        }

        private void AddFloor(bool isAddUp)
        {
            // A new floor is refused while the current floor is empty.
            if(TSingleton<House>.Instance().GetCurrentFloor().IsEmpty()){
                TSingleton<UIHelper>.Instance().LogMessage("当前楼层为空，不能添加新楼层！", HUD.MessageColor.Black);
                return;
            }

            // FloorCreatAction adds a floor above when true and a basement when false;
            // OnFloorChanged then refreshes for whatever floor is current afterwards.
            FloorCreatAction.DoAction(isAddUp);
            OnFloorChanged();
        }

        public void OnFloorChanged()
        {
            // Shared by add, delete and switch. Describes are cleared before the new floor's are
            // added, and the vertex manager is rebuilt with the view's screen and meter conversion
            // delegates.
            Floor floor = TSingleton<House>.Instance().GetCurrentFloor();
            m_inputStoreyHeight.GetComponent<EmInputField>().SetText(floor.GetHeight());
            UpdateFloorDropdownList();
            UpdateUI();

            TSingleton<DescribeManager>.Instance().Clear();

            var draw2dView = TSingleton<UIController>.Instance().GetView<Draw2DView>();
            draw2dView.ClearSelectState();
            draw2dView.AddDescribes(floor);
            TSingleton<OpVertexManager>.Instance().Init(floor, draw2dView.ScreenToMeter, draw2dView.MeterToScreen);
        }

        private void UpdateFloorDropdownList()
        {
            // Options are built from the last floor back to the first: floors [B1, F1, F2] give
            // F2, F1, B1, and a current floor F1 selects index 1.
            var floors = TSingleton<House>.Instance().GetFloors();

            var options = new List<Dropdown.OptionData>();
            for (int i = floors.Count - 1; i >= 0; i--)
            {
                options.Add(new Dropdown.OptionData(floors[i].Name));
            }

            var currentFloorName = TSingleton<House>.Instance().GetCurrentFloor().Name;
            m_FloorDropdown.options.Clear();
            m_FloorDropdown.options.AddRange(options);
            // The first option whose text matches is chosen, so floors with the same name resolve
            // to the upper one. If none match, value keeps its previous index.
            for (int i = 0; i < m_FloorDropdown.options.Count; i++)
            {
                if (m_FloorDropdown.options[i].text == currentFloorName)
                {
                    m_FloorDropdown.value = i;
                    break;
                }
            }
            //update the text alone for the default text shoing up error
            m_FloorDropdown.captionText.text = m_FloorDropdown.options[m_FloorDropdown.value].text;
        }

        private void InitFloorDropdownContent(GameObject obj)
        {
            // This path exists only under Unity's generated list, which is why the lookup runs on
            // click rather than at init; if the list is missing an error is logged and nothing is
            // bound.
            Transform listContent = m_FloorDropdown.transform.Find("Dropdown List/Viewport/Content");
            if (listContent == null)
            {
                UnityEngine.Debug.LogError("InitFloorDropdownContent can't find Content");
                return;
            }

            // The item whose label equals the base floor's name has its delete button hidden, so
            // the base floor is not offered for deletion here.
            var baseFloorName = TSingleton<House>.Instance().GetBaseFloor().Name;
            foreach (var toggle in listContent.GetComponentsInChildren<Toggle>())
            {
                UIEventListener.Get(toggle.gameObject).onClick = OnClickSelectFloorItem;

                Transform itemTF = toggle.transform;
                GameObject delLabel = itemTF.Find("DeleteBtn").gameObject;
                if (itemTF.Find("Item Label").GetComponent<Text>().text == baseFloorName)
                {
                    delLabel.SetActive(false);
                }
            }
        }

        public void OnClickDeleteFloorBtn(GameObject obj)
        {
            m_FloorWillDeleted = null;

            // The clicked object's own Text is read as the floor name, and the first floor with
            // that name is chosen.
            var floorName = obj.GetComponent<Text>().text;
            var floors = TSingleton<House>.Instance().GetFloors();
            for (int i = 0; i < floors.Count; i++)
            {
                Floor floor = floors[i];

                if (floor.Name == floorName)
                {
                    m_FloorWillDeleted = floor;
                    break;
                }
            }

            // The dropdown is closed before the confirmation tip opens; no tip is shown when no
            // floor matches the name.
            m_FloorDropdown.Hide();
            if (m_FloorWillDeleted != null)
            {
                TipsInfo info = new TipsInfo("提示", "是否删除该层数据？", "将导致该户型信息、硬软装信息丢失！");
                info.AddButton(new TipsButtonInfo("是", OnConfirmDeleteFloor));
                info.AddButton(new TipsButtonInfo("否", null));
                TSingleton<UIHelper>.Instance().ShowTipsCavas(info);
            }
        }

        private void OnConfirmDeleteFloor()
        {
            if (m_FloorWillDeleted != null)
            {
                // Runs only after Yes; No has a null callback, so the pending floor stays set
                // until the next delete click or OnHide.
                FloorDeleteAction.DoAction(m_FloorWillDeleted);
                OnFloorChanged();
            }
        }

        private void OnClickSelectFloorItem(GameObject obj)
        {
            // Picking the floor that is already current returns at once, with no action and no
            // refresh.
            var floorName = obj.transform.Find("Item Label").GetComponent<Text>().text;
            var currentFloorName = TSingleton<House>.Instance().GetCurrentFloor().Name;
            if (floorName == currentFloorName)
            {
                return;
            }

            // The name is matched against every floor; each match switches to that floor and
            // refreshes the panel.
            var floors = TSingleton<House>.Instance().GetFloors();
            for (int i = 0; i < floors.Count; i++)
            {
                Floor floor = floors[i];

                if (floor.Name == floorName)
                {
                    FloorSwitchAction.DoAction(floor);

                    OnFloorChanged();
                }
            }
            // Runs after any pick that is not the current floor, whether or not a name matched.
            TSingleton<UIHelper>.Instance().ShowRightMenuView(false);
            
        }
    }
}
