/*
 * Edits one area light through a side panel: a colour swatch, sliders paired with input fields for
 * intensity, height, angle, length and width, and an on-screen rotation handle. SelectLight
 * registers the panel and two other listeners as observers of the light, then fills every control
 * while the change handlers are detached. A slider change writes to the light through a Set*
 * wrapper that takes the panel off the observer list for the write. An input field only checks and
 * converts the typed text, then moves its slider, so the slider handler does the actual write.
 * Pressing a slider begins an action on the AMT_Light2D action manager and releasing it ends the
 * action, which also refreshes undo/redo. Changes made elsewhere, such as undo, handle drags or
 * deletion, come back through OnNotify and refresh only the controls for the event that changed.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using MinoLix.Core;
using MinoLix.UIMgr;
using MinoLix.Game;
using MinoLix.HSAction;
using MinoLix.Game.HouseManager;
using MinoLix.Game.HSLights2D;
using MinoLix.Utility;
using MinoLix.Tool;
using MinoLix.SidePanel;
using MinoLix.WebPage;

namespace MinoLix.LightsEdit
{
    /// <summary>
    /// Presenter for the area-light panel. It also observes the selected light so the controls
    /// follow changes the panel did not make itself.
    /// </summary>
    class AreaLightPanelView : AbstractSidePanelViewPresenter, IObserver
    {
        /// <summary>
        /// Swatch whose Image colour mirrors the light colour. Copy reads the colour from here
        /// rather than from the light.
        /// </summary>
        [SerializeField] GameObject m_AreaColorImg;//灯光颜色

        [SerializeField] Slider m_AreaIntensitySlider;//灯光强度
        [SerializeField] InputField m_AreaIntensityInputField;

        /// <summary>
        /// Holds height above the current floor's start height, not world Y. Its range is 0 up to
        /// the floor height.
        /// </summary>
        [SerializeField] Slider m_AreaHeightSlider;//高度数值Y
        /// <summary>
        /// Second slider kept equal to m_AreaHeightSlider. Moving either one moves the other.
        /// </summary>
        [SerializeField] Slider m_AreaHeightShowSlider;//显示滑条数值Y
        [SerializeField] Slider m_AreaAngleSlider;//角度
        [SerializeField] Slider m_AreaLengthSlider;//长
        [SerializeField] Slider m_AreaWidthSlider;//宽（半径）
        [SerializeField] InputField m_AreaHeightInputField;// 高度InputField
        [SerializeField] InputField m_AreaAngleInputField;//角度InputField
        [SerializeField] InputField m_AreaLengthInputField;//长InputField
        [SerializeField] InputField m_AreaWidthInputField;//宽（半径）InputField
        [SerializeField] GameObject m_CloseBtn;

        [SerializeField] GameObject m_ColorCopyBtn;
        [SerializeField] GameObject m_ColorPasteBtn;

        /// <summary>
        /// Rotatable handle graphic. Its z rotation is 360 minus the angle, and its world corners
        /// bound the handle hit tests and drawing.
        /// </summary>
        [SerializeField] GameObject m_HandleHead;

        [SerializeField] GameObject m_VrayParameterBtn;

        /// <summary>
        /// Light being edited, or null. Observers are added to it in SelectLight and removed in
        /// RemoveObserver, and the two must stay in step.
        /// </summary>
        EmLight m_SelectedLight;

        #region PanelInitAttribute
        /// <summary>
        /// Whether OnRenderUI draws the handle arrow. IsDrawLightHandel clears it while the side
        /// panel is expanded.
        /// </summary>
        private	bool m_bIsDrawHandel = true;
        #endregion
        /// <summary>
        /// The V-Ray button's normal sprite, captured in PostInit. ChangeBtnSprite needs it to swap
        /// back from the disabled sprite.
        /// </summary>
        private Sprite m_CommonSprite;
        /// <summary>
        /// Wires clicks and press/release events. Value-changed handlers are attached separately by
        /// AddListenerEvent. Height and angle presses begin move and rotate actions, the other
        /// sliders begin attribute actions, and every release goes to OnActionUp.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();
            m_CommonSprite = m_VrayParameterBtn.GetComponent<Image>().sprite;
            UIEventListener.Get(m_CloseBtn).onClick = this.ClickCloseBtn;
            UIEventListener.Get(m_AreaColorImg).onClick = this.ClickColorImg;

            UIEventListener.Get(m_ColorCopyBtn).onClick = this.OnClickCopyColorBtn;
            UIEventListener.Get(m_ColorPasteBtn).onClick = this.OnClickPasteColorBtn;


            UIEventListener.Get(m_AreaIntensitySlider.gameObject).onDown = this.OnAttributeSliderDown;
            UIEventListener.Get(m_AreaIntensitySlider.gameObject).onUp = this.OnActionUp;

            UIEventListener.Get(m_AreaHeightSlider.gameObject).onDown = this.OnMoveDown;
            UIEventListener.Get(m_AreaHeightSlider.gameObject).onUp = this.OnActionUp;

            UIEventListener.Get(m_AreaHeightShowSlider.gameObject).onDown = this.OnMoveDown;
            UIEventListener.Get(m_AreaHeightShowSlider.gameObject).onUp = this.OnActionUp;

            UIEventListener.Get(m_AreaAngleSlider.gameObject).onDown = this.OnRotateActionDown;
            UIEventListener.Get(m_AreaAngleSlider.gameObject).onUp = this.OnActionUp;

            UIEventListener.Get(m_AreaLengthSlider.gameObject).onDown = this.OnAttributeSliderDown;
            UIEventListener.Get(m_AreaLengthSlider.gameObject).onUp = this.OnActionUp;

            UIEventListener.Get(m_AreaWidthSlider.gameObject).onDown = this.OnAttributeSliderDown;
            UIEventListener.Get(m_AreaWidthSlider.gameObject).onUp = this.OnActionUp;
            UIEventListener.Get(m_HandleHead).onClick=this.ClickHandle;
            UIEventListener.Get(m_VrayParameterBtn).onClick = this.ClickVrayParameterBtn;

        }
        /// <summary>
        /// Attaches value-changed and end-edit handlers. Always paired after ClearListenerEvent so
        /// controls are filled from the light without echoing values back into it.
        /// </summary>
        private void AddListenerEvent()
        {
            UIEventListener.AddSliderOnValueChanged(m_AreaIntensitySlider.gameObject, this.OnAreaIntensitySliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_AreaHeightSlider.gameObject, this.OnAreaHeightSliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_AreaHeightShowSlider.gameObject, this.OnAreaShowHeightSliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_AreaAngleSlider.gameObject, this.AreaAngleSliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_AreaLengthSlider.gameObject, this.OnAreaLenghSliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_AreaWidthSlider.gameObject, this.OnAreaWidthSliderValueChanged);

            UIEventListener.AddInputOnEndEdit(m_AreaIntensityInputField.gameObject, this.OnAreaIntensityInputField);
            UIEventListener.AddInputOnEndEdit(m_AreaHeightInputField.gameObject, this.OnAreaHeightInputField);
            UIEventListener.AddInputOnEndEdit(m_AreaAngleInputField.gameObject, this.OnAreaAngleInputField);
            UIEventListener.AddInputOnEndEdit(m_AreaLengthInputField.gameObject, this.OnAreaLenghInputField);
            UIEventListener.AddInputOnEndEdit(m_AreaWidthInputField.gameObject, this.OnAreaWidthInputField);
        }
        /// <summary>
        /// Passes null as the handler for each slider and input field, so assigning control values
        /// in between does not call back into the light-writing handlers.
        /// </summary>
        private void ClearListenerEvent()
        {
            UIEventListener.AddSliderOnValueChanged(m_AreaIntensitySlider.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_AreaHeightSlider.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_AreaAngleSlider.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_AreaLengthSlider.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_AreaWidthSlider.gameObject, null);

            UIEventListener.AddInputOnEndEdit(m_AreaIntensityInputField.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_AreaHeightInputField.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_AreaAngleInputField.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_AreaLengthInputField.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_AreaWidthInputField.gameObject, null);
        }
        /// <summary>
        /// Switching lights first detaches observers from the previous light. A null light leaves
        /// the panel with no selection and its controls unchanged.
        /// </summary>
        public void SelectLight(EmLight light)
        {
            RemoveObserver();
            m_SelectedLight = light;
            if (m_SelectedLight != null)
            {
                m_SelectedLight.AddObserver(this);
                // The association manager and LightsEditView are registered here too, so
                // RemoveObserver must remove the same three objects.
                m_SelectedLight.AddObserver(TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight);
                m_SelectedLight.AddObserver(TSingleton<UIController>.Instance().GetView<LightsEditView>());
                ClearListenerEvent();
                InitPanelData();
                AddListenerEvent();
            }
        }

		protected override void OnShow()
		{
			base.OnShow();
            SetPanelParameter(TSingleton<House>.Instance().GetCurrentFloor().CurrentLightAppliedType);
		}

		protected override void OnHide()
		{
			base.OnHide();
			RemoveObserver();
		}
        /// <summary>
        /// Switches on the current floor's applied type. Render-server mode shows the intensity row
        /// and hides the V-Ray button. 3ds Max V-Ray mode does the reverse and syncs the button
        /// sprite with the web view. Any other type leaves both as they are.
        /// </summary>
        private void SetPanelParameter(LightAppliedType type)
        {
            switch (TSingleton<House>.Instance().GetCurrentFloor().CurrentLightAppliedType)
            {
                case LightAppliedType.AppliedRenderServer:
                    m_VrayParameterBtn.SetActive(false);
                    m_AreaIntensitySlider.transform.parent.gameObject.SetActive(true);
                    break;
                case LightAppliedType.Applied3dMaxVary:
                    m_VrayParameterBtn.SetActive(true);
                    // Hides the slider's parent so the whole intensity row, input field included,
                    // disappears.
                    m_AreaIntensitySlider.transform.parent.gameObject.SetActive(false);
                    ChangeBtnSprite(TSingleton<UIController>.Instance().GetView<VrayLightSettingWebView>().IsVisible());
                    break;
            }
        }
        /// <summary>
        /// Returns the handle's four world-space corners in Unity's order: bottom-left, top-left,
        /// top-right, bottom-right.
        /// </summary>
        private Vector3[] GetHandleCorners()
        {
            RectTransform rt = m_HandleHead.GetComponent<RectTransform>();
            Vector3[] corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            return corners;
        }
        private void ClickHandle(GameObject obj)
        {
            
        }
        /// <summary>
        /// Toggles the V-Ray settings web view. The sprite is set to the state the view is about to
        /// take.
        /// </summary>
        private void ClickVrayParameterBtn(GameObject obj)
        {
            var bIsVisible = TSingleton<UIController>.Instance().GetView<VrayLightSettingWebView>().IsVisible();
            ChangeBtnSprite(!bIsVisible);
            TSingleton<UIHelper>.Instance().ShowVrayLightSettingWebView(!bIsVisible,m_SelectedLight);
        }
        /// <summary>
        /// Uses the button's disabled sprite as the "view open" look, and the sprite captured in
        /// PostInit otherwise.
        /// </summary>
        public void ChangeBtnSprite(bool bShow)
        {
            if (bShow)
            {
                m_VrayParameterBtn.GetComponent<Image>().sprite = m_VrayParameterBtn.GetComponent<Button>().spriteState.disabledSprite;
            }
            else
            {
                m_VrayParameterBtn.GetComponent<Image>().sprite = m_CommonSprite;
            }
        }


        /// <summary>
        /// Must detach exactly the three observers SelectLight attached. Does nothing if no light
        /// is selected.
        /// </summary>
        private void RemoveObserver()
        {
            if (m_SelectedLight != null)
            {
                m_SelectedLight.RemoveObserver(this);
                m_SelectedLight.RemoveObserver(TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight);
                m_SelectedLight.RemoveObserver(TSingleton<UIController>.Instance().GetView<LightsEditView>());
            }
        }
        /// <summary>
        /// Ignores senders that are not EmLight. On deletion the light is first removed from its
        /// association group, then the matching controls are refreshed with handlers detached so
        /// the refresh does not write back to the light.
        /// </summary>
        public void OnNotify(object sender, ObservedEvent e)
        {
            EmLight light = sender as EmLight;
            if (light != null)
            {
                if (e is ObjDeleteEvent)
                {
                    TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.RemoveAssociatedLights(light);
                }
                ClearListenerEvent();
                UpdateUIData(light, e);
                AddListenerEvent();
            }
        }

        private void OnClickCopyColorBtn(GameObject obj)
        {
            Color col = m_AreaColorImg.GetComponent<Image>().color;
            TSingleton<LightsEditOperation>.Instance().CopyColor(col);
        }

        /// <summary>
        /// Applies only when the clipboard holds a colour and a light is selected. ChangePanelColor
        /// then syncs the swatch and ends the current action.
        /// </summary>
        private void OnClickPasteColorBtn(GameObject obj)
        {
            Color32 color;
            if (TSingleton<LightsEditOperation>.Instance().PasteColor(out color))
            {
                if (null != m_SelectedLight)
                {
                    SetLightColor(color);
                    ChangePanelColor(color);
                }
            }
        }

        #region UIEvent
        /// <summary>
        /// Closing goes through UIHelper with a null light rather than hiding the panel directly.
        /// </summary>
        private void ClickCloseBtn(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().ShowAreaLightEditPanelView(false, null);
        }
        private void ClickColorImg(GameObject obj)
        {
            // Opens an attribute action before the modal colour dialog. ChangePanelColor closes
            // it when OK is pressed, and a cancel closes it directly.
            OnAttributeSliderDown(obj);
            Image img = obj.GetComponent<Image>();
            OnPanelColorClick(img.color);
        }

        private void OnAreaIntensitySliderValueChanged(float value)
        {
            if (m_SelectedLight == null) return;
            LightIntensityChange(value);
        }
        /// <summary>
        /// Skips the write when the value matches the light's current intensity within
        /// IsZeroFloat's tolerance. This is also how an echoed or unchanged slider value is
        /// absorbed.
        /// </summary>
        private void LightIntensityChange(float fNewValue)
        {
            float fOldIntensity = m_SelectedLight.GetIntensity();
            if (CGMath.IsZeroFloat(fNewValue-fOldIntensity))
            {
                return;
            }
            SetLightIntensity(fNewValue);
            m_AreaIntensityInputField.text = fNewValue.ToString("f2");
        }

        /// <summary>
        /// Copies into the main height slider, whose handler moves the light and sets this slider
        /// back. Unity's Slider only raises value-changed when the value actually changes, so that
        /// echo stops there.
        /// </summary>
        private void OnAreaShowHeightSliderValueChanged(float fValue)
        {
            m_AreaHeightSlider.value = fValue;
        }
        /// <summary>
        /// The slider value is relative to the floor. For example, with a floor start height of 3
        /// and a slider value of 1.2, the light moves to world y 4.2, keeping its x and z.
        /// </summary>
        private void OnAreaHeightSliderValueChanged(float fValue)
        {
            if (null != m_SelectedLight)
            {
                Floor floor = TSingleton<House>.Instance().GetCurrentFloor();
                Vector3 v3NewPos = m_SelectedLight.GetPosition();
                v3NewPos.y = fValue + floor.GetStartHeight();
                SetLightPosition(v3NewPos);

                // Called after the move, so the light's ground level is recomputed from the new
                // position.
                m_SelectedLight.SetGroundLevel();
                //设置inputfield
                m_AreaHeightInputField.GetComponent<EmInputField>().SetText(fValue);
                //设置滑条数值
                m_AreaHeightShowSlider.value = fValue;
            }
        }

        private void AreaAngleSliderValueChanged(float value)
        {
            if (m_SelectedLight == null) return;
            // SetHSLightAngle is called on the light before the new angle is written.
            m_SelectedLight.SetHSLightAngle();
            LightAreaAngleChange(value);
        }

        /// <summary>
        /// Writes the tilt as the Euler x angle. The light's current Euler y is kept and z is
        /// forced to 0, and the input field shows the angle with no decimals.
        /// </summary>
        private void LightAreaAngleChange(float fNewValue)
        {
            SetLightAngle(fNewValue);
            UpdateArrowRotation(360 - fNewValue);
            //再设置它的输入框
            m_AreaAngleInputField.text = fNewValue.ToString("f0");
        }

        /// <summary>
        /// Sets z to 360 minus the angle. For example, an angle of 30 gives z 330, which turns the
        /// handle clockwise by the angle.
        /// </summary>
        private void UpdateArrowRotation(float value)
        {
            m_HandleHead.transform.rotation = Quaternion.Euler(0, 0, value);
        }

        private void OnAreaLenghSliderValueChanged(float value)
        {
            if (null == m_SelectedLight)
            {
                return;
            }
            LightLenghChange(value);
        }
        /// <summary>
        /// The length control maps to the light's Height property (GetHeight/SetHeight), not to its
        /// position.
        /// </summary>
        private void LightLenghChange(float fNewValue)
        {
            float fOldHeight = m_SelectedLight.GetHeight();
            if (CGMath.IsZeroFloat(fNewValue- fOldHeight))
            {
                return;
            }
            SetLightLength(fNewValue);
            m_AreaLengthInputField.GetComponent<EmInputField>().SetText(fNewValue);
        }

        private void OnAreaWidthSliderValueChanged(float value)
        {
            if (m_SelectedLight == null) return;
            LightWidthChange(value);
        }

        /// <summary>
        /// Same pattern as length: skip when unchanged within tolerance, otherwise write the light
        /// and mirror the value into the input field.
        /// </summary>
        private void LightWidthChange(float fNewValue)
        {
            float fOldWidth = m_SelectedLight.GetWidth();
            if (CGMath.IsZeroFloat(fNewValue - fOldWidth))
            {
                return;
            }
            SetLightWidth(fNewValue);
            m_AreaWidthInputField.GetComponent<EmInputField>().SetText(fNewValue);
        }

        /// <summary>
        /// Rejects text that does not parse or falls outside the slider range, restoring the
        /// light's current intensity with two decimals. A valid new value only moves the slider,
        /// and the slider handler writes the light.
        /// </summary>
        private void OnAreaIntensityInputField(string value)
        {
            if (m_SelectedLight == null) return;
            float fOldValue = m_SelectedLight.GetIntensity();
            float fValue = 0;
            if (!float.TryParse(value.ToString(), out fValue) || fValue > m_AreaIntensitySlider.maxValue || fValue < m_AreaIntensitySlider.minValue)
            {
                m_AreaIntensityInputField.GetComponent<InputField>().text = fOldValue.ToString("f2");
                return;
            }
            if (CGMath.IsZeroFloat(fValue- fOldValue))
            {
                return;
            }
            m_AreaIntensitySlider.value = fValue;
        }
       
        /// <summary>
        /// Typed heights are in units scaled by UNIT_RATIO relative to the slider. The bounds are
        /// the slider range times the ratio, and an accepted value is divided by it. For example,
        /// if the ratio were 1000 and the range 0 to 3, typing 2500 would give a slider value of
        /// 2.5.
        /// </summary>
        private void OnAreaHeightInputField(string strValue)
        {
            if (m_SelectedLight != null)
            {
                float fValue = 0;
                if (!float.TryParse(strValue, out fValue) || fValue > m_AreaHeightSlider.maxValue* DefaultProperty.UNIT_RATIO || fValue < m_AreaHeightSlider.minValue* DefaultProperty.UNIT_RATIO)
                {
                    // On bad input the field is reset from the slider's current value, not from
                    // the light.
                    m_AreaHeightInputField.GetComponent<EmInputField>().SetText(m_AreaHeightSlider.value);
                    return;
                }
                m_AreaHeightSlider.value = fValue/ DefaultProperty.UNIT_RATIO;
                // Set explicitly so both height sliders agree even when the main slider's handler
                // is detached.
                m_AreaHeightShowSlider.value = m_AreaHeightSlider.value;
            }
        }

        /// <summary>
        /// No unit conversion here: the angle is typed in the slider's own range.
        /// </summary>
        private void OnAreaAngleInputField(string value)
        {
            if (m_SelectedLight == null) return;
            float fValue = 0;
            if (!float.TryParse(value.ToString(), out fValue) || fValue > m_AreaAngleSlider.maxValue || fValue < m_AreaAngleSlider.minValue)
            {
                // The reset text comes straight from the light's Euler x, without the
                // CalculateAngle mapping.
                m_AreaAngleInputField.text = m_SelectedLight.GetRotation().eulerAngles.x.ToString("f0");
                return;
            }
            m_AreaAngleSlider.value = fValue;
        }

        /// <summary>
        /// Bounds use the slider range times UNIT_RATIO. After dividing by the ratio, a value equal
        /// to the light's height within tolerance causes no slider change.
        /// </summary>
        private void OnAreaLenghInputField(string value)
        {
            if (m_SelectedLight == null) return;
            float fOldValue = m_SelectedLight.GetHeight();
            float fNewValue = 0f;
            if (!float.TryParse(value.ToString(), out fNewValue) || fNewValue > m_AreaLengthSlider.maxValue * DefaultProperty.UNIT_RATIO || fNewValue < m_AreaLengthSlider.minValue * DefaultProperty.UNIT_RATIO)
            {
                //如果输入框中输入的值不符合范围则恢复成最初的值
                m_AreaLengthInputField.GetComponent<EmInputField>().SetText(fOldValue);
                return;
            }
            fNewValue = fNewValue / DefaultProperty.UNIT_RATIO;
            if (CGMath.IsZeroFloat(fNewValue - fOldValue))
            {
                return;
            }
            m_AreaLengthSlider.value = fNewValue;
        }

        /// <summary>
        /// Like length, but the equality check uses an explicit tolerance of 0.001.
        /// </summary>
        private void OnAreaWidthInputField(string value)
        {
            if (m_SelectedLight == null) return;
            float fOldValue = m_SelectedLight.GetWidth();
            float fNewValue = 0f;
            if (!float.TryParse(value.ToString(), out fNewValue) || fNewValue > m_AreaWidthSlider.maxValue * DefaultProperty.UNIT_RATIO || fNewValue < m_AreaWidthSlider.minValue * DefaultProperty.UNIT_RATIO)
            {
                //如果输入框中输入的值不符合范围则恢复成最初的值
                m_AreaWidthInputField.GetComponent<EmInputField>().SetText(fOldValue);
                return;
            }
            fNewValue = fNewValue / DefaultProperty.UNIT_RATIO;
            if (CGMath.IsZeroFloat(fNewValue - fOldValue,0.001f))
            {
                return;
            }
            m_AreaWidthSlider.value = fNewValue;
        }


        /// <summary>
        /// Each Set* wrapper removes the panel as an observer, writes, then re-adds it. This keeps
        /// the panel out of the light's observer list while its own edit is applied, so other
        /// observers still get the change but this panel does not handle it.
        /// </summary>
        private void SetLightAngle(float fNewValue)
        {
            m_SelectedLight.RemoveObserver(this);
            m_SelectedLight.SetRotation(Quaternion.Euler(fNewValue, m_SelectedLight.GetRotation().eulerAngles.y, 0));
            m_SelectedLight.AddObserver(this);
        }
        private void SetLightIntensity(float fNewIntensity)
        {
            m_SelectedLight.RemoveObserver(this);
            m_SelectedLight.SetIntensity(fNewIntensity);
            m_SelectedLight.AddObserver(this);

        }
        private void SetLightLength(float fNewHeight)
        {
            m_SelectedLight.RemoveObserver(this);
            m_SelectedLight.SetHeight(fNewHeight);
            m_SelectedLight.AddObserver(this);
        }
        private void SetLightWidth(float fNewWidth)
        {
            m_SelectedLight.RemoveObserver(this);
            m_SelectedLight.SetWidth(fNewWidth);
            m_SelectedLight.AddObserver(this);
        }
        private void SetLightPosition(Vector3 fNewPos)
        {
            m_SelectedLight.RemoveObserver(this);
            m_SelectedLight.SetPosition(fNewPos);
            m_SelectedLight.AddObserver(this);
        }

        private void SetLightColor(Color col)
        {
            m_SelectedLight.RemoveObserver(this);
            m_SelectedLight.SetColor(col);
            m_SelectedLight.AddObserver(this);
        }


        /// <summary>
        /// Opens the native colour dialog, owned by the window handle from PcWindowsSetting. The
        /// colour is packed as red + green*256 + blue*65536. For example, r 255, g 128, b 0 packs
        /// to 33023.
        /// </summary>
        private void OnPanelColorClick(Color initColor)
        {
            IntPtr hwnd = MinoLix.Utility.PcWindowsSetting.ParentHandle;
            Color32 initColor32 = initColor;
            uint color = initColor32.r + (uint)(initColor32.g) * (uint)(256) + (uint)(initColor32.b) * (uint)(65536);
            uint newcolor = 0;
            bool bClickOK = Win32Wrapper.ColorDialog(hwnd, color, ref newcolor);
            if (bClickOK)
            {
                // Unpacks the same layout by masking and shifting. 33023 gives r 255, g 128, b 0,
                // and alpha is always set to 255.
                Color32 newcol = new Color32((byte)(newcolor & 255), (byte)((newcolor & 65280) >> 8), (byte)((newcolor & 16711680) >> 16), 255);

                if (null != m_SelectedLight)
                {
                    SetLightColor(newcol);
                }
                ChangePanelColor(newcol);
            }
            else
            {
                // On cancel, the action begun in ClickColorImg is ended here, because
                // ChangePanelColor is not reached.
                OnActionUp(m_AreaColorImg);
            }
        }
        /// <summary>
        /// Updates the swatch and ends the current action through OnActionUp. Used after the
        /// dialog's OK and after a paste.
        /// </summary>
        private void ChangePanelColor(Color32 col)
        {
            Image img = m_AreaColorImg.GetComponent<Image>();
            img.color = col;
            OnActionUp(img.gameObject);
        }

        #endregion


        #region UpdateData

        /// <summary>
        /// Fills every control from the light. It does nothing unless a light is selected and it is
        /// of the Area type. Slider ranges are set from DefaultProperty constants and the floor
        /// height.
        /// </summary>
        public void InitPanelData()
        {
            
            if (m_SelectedLight!=null&&m_SelectedLight.LightType==LightType.Area)
            {
                //初始化灯光颜色
                m_AreaColorImg.GetComponent<Image>().color = m_SelectedLight.GetColor();
                //初始化强度
                float fIntensity = m_SelectedLight.GetIntensity();
                m_AreaIntensitySlider.minValue = DefaultProperty.MIN_LIGHT_INTENSITY;
                m_AreaIntensitySlider.maxValue = DefaultProperty.MAX_LIGHT_INTENSITY;
                m_AreaIntensitySlider.value = fIntensity;
                m_AreaIntensityInputField.text = fIntensity.ToString("f2");

                //初始化位置y,地面层（地面层高度）需要覆盖的灯 
                Floor floor = TSingleton<House>.Instance().GetCurrentFloor();
                float fHeight = floor.GetHeight();
                float fMinHeight = 0f;
                // World Y minus the floor's start height, the same floor-relative value the height
                // slider writes back.
                float fPosY = m_SelectedLight.GetPosition().y - floor.GetStartHeight();

                m_AreaHeightInputField.GetComponent<EmInputField>().SetText(fPosY);
                // The maximum is set before the minimum and the value, so the value is clamped
                // against the new range.
                m_AreaHeightSlider.maxValue = fHeight;
                m_AreaHeightSlider.minValue = fMinHeight;
                m_AreaHeightSlider.value = fPosY;

                m_AreaHeightShowSlider.maxValue = fHeight;
                m_AreaHeightShowSlider.minValue = fMinHeight;
                m_AreaHeightShowSlider.value = fPosY;

                //初始化角度
                float fAngle = m_SelectedLight.GetRotation().eulerAngles.x;
                fAngle = CalculateAngle(fAngle);
                m_AreaAngleSlider.value = fAngle;
                m_AreaAngleInputField.text = fAngle.ToString("f0");
                UpdateArrowRotation(360 - m_AreaAngleSlider.value);

                //初始化长
                float fLength = m_SelectedLight.GetHeight();
				m_AreaLengthSlider.minValue = DefaultProperty.MIN_LIGHT_HEIGHT;
				m_AreaLengthSlider.maxValue = DefaultProperty.MAX_LIGHT_HEIGHT;
                m_AreaLengthSlider.value = fLength;
				m_AreaLengthInputField.GetComponent<EmInputField>().SetText(fLength);

                //初始化宽
                float fWidth = m_SelectedLight.GetWidth();
				m_AreaWidthSlider.minValue = DefaultProperty.MIN_LIGHT_WIDTH;
				m_AreaWidthSlider.maxValue = DefaultProperty.MAX_LIGHT_WIDTH;
                m_AreaWidthSlider.value = fWidth;
				m_AreaWidthInputField.GetComponent<EmInputField>().SetText(fWidth);
            }
        }

        /// <summary>
        /// When the light's Euler z is 180 (within tolerance), the x angle is mirrored. For
        /// example, x 30 gives 150, and x 350 gives 540 - 350 = 190. Any other z returns x
        /// unchanged.
        /// </summary>
        float CalculateAngle(float fAngle)
        {
            if (!CGMath.IsZeroFloat(m_SelectedLight.GetRotation().eulerAngles.z-180))
            {
                return fAngle;
            }
            if (180 - fAngle >= 0)
            {
                return 180 - fAngle;
            }
            else
            {
                return 360 - fAngle + 180;
            }
        }

        #region UIEvent

        /// <summary>
        /// Begins a LightAttributeSetAction over the whole association group when the light belongs
        /// to one, otherwise over a one-element list of the light. Nothing begins when no light is
        /// selected.
        /// </summary>
        private void OnAttributeSliderDown(GameObject obj)
        {
            if (m_SelectedLight != null)
            {
                string strName = "";
                if (TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.IsAssociated(m_SelectedLight, out strName))
                {

                    ActionManager.Get(ActionType.AMT_Light2D).Begin<LightAttributeSetAction>(TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.AssociatedLights[strName]);

                }
                else
                {
                    List<EmLight> list = new List<EmLight>();
                    list.Add(m_SelectedLight);
                    ActionManager.Get(ActionType.AMT_Light2D).Begin<LightAttributeSetAction>(list);
                }
            }
        }

        #region MoveAction
        /// <summary>
        /// A grouped light moves its whole association group. Otherwise the current selection is
        /// moved. With no group and an empty selection, no action begins.
        /// </summary>
        private void OnMoveDown(GameObject obj)
        {
            if (m_SelectedLight != null)
            {
                List<Spawn3D> listSelect = TSingleton<SelectionManager>.Instance().Selected;
                string strName = "";
                if (TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.IsAssociated(m_SelectedLight, out strName))
                {
                    List<Spawn3D> list = new List<Spawn3D>();
                    // Copies the group into a new List<Spawn3D> because Begin is given Spawn3D
                    // items here.
                    for (int i = 0; i < TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.AssociatedLights[strName].Count; i++)
                    {
                        list.Add(TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.AssociatedLights[strName][i]);
                    }
                    ActionManager.Get(ActionType.AMT_Light2D).Begin<Spawn3DMoveAction>(list);
                }
                else  if (listSelect != null&&listSelect.Count > 0)
                {
                    
                    ActionManager.Get(ActionType.AMT_Light2D).Begin<Spawn3DMoveAction>(listSelect);
                }
            }
        }


        #endregion

        #region RotateAction

        /// <summary>
        /// Same group check as OnMoveDown. Without a group, the rotate action begins on the
        /// selected light alone, and only if the selection is non-empty.
        /// </summary>
        private void OnRotateActionDown(GameObject obj)
        {
            if (m_SelectedLight != null)
            {
                string strName = "";
                if (TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.IsAssociated(m_SelectedLight, out strName))
                {
                    List<Spawn3D> list = new List<Spawn3D>();
                    for (int i = 0; i < TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.AssociatedLights[strName].Count; i++)
                    {
                        list.Add(TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.AssociatedLights[strName][i]);
                    }
                    ActionManager.Get(ActionType.AMT_Light2D).Begin<Spawn3DRotateAction>(list);
                }
                else
                {
                    List<Spawn3D> listSelect = TSingleton<SelectionManager>.Instance().Selected;
                    if (listSelect != null && listSelect.Count > 0)
                    {
                        ActionManager.Get(ActionType.AMT_Light2D).Begin<Spawn3DRotateAction>(m_SelectedLight);
                    }
                }

            }
        }

        #endregion

        /// <summary>
        /// Ends whichever action is open and passes LightsEditView.UpdateRedoUndo to End.
        /// </summary>
        private void OnActionUp(GameObject obj)
        {
            ActionManager.Get(ActionType.AMT_Light2D).End(TSingleton<UIController>.Instance().GetView<LightsEditView>().UpdateRedoUndo);
        }

        #endregion
        /// <summary>
        /// Refreshes only the controls for the event type, and only when the event's light is the
        /// selected one. Each branch returns after the first match.
        /// </summary>
        public void UpdateUIData(EmLight light, ObservedEvent e)
        {
            if (m_SelectedLight == light)
            {
                if (e is LightIntensity)
                {
                    m_AreaIntensitySlider.value = light.GetIntensity();
                    // Intensity here is shown with one decimal, while the other paths show two.
                    m_AreaIntensityInputField.text = m_SelectedLight.GetIntensity().ToString("f1");
                    return;
                }
                if (e is LightColor)
                {
                    m_AreaColorImg.GetComponent<Image>().color = light.GetColor();
                    return;
                }
                if (e is LightWidth)
                {
                    m_AreaWidthSlider.value = light.GetWidth();
                    m_AreaWidthInputField.GetComponent<EmInputField>().SetText(light.GetWidth());
                    return;
                }
                if (e is LightLength)
                {
                    m_AreaLengthSlider.value = light.GetHeight();
                    m_AreaLengthInputField.GetComponent<EmInputField>().SetText(light.GetHeight());
                    return;
                }
                if (e is Spawn3DRotated)
                {
                    // Like InitPanelData, this path passes the angle through
                    // CalculateAngle.
                    float fAngle = CalculateAngle(light.GetRotation().eulerAngles.x);
                    m_AreaAngleSlider.value = fAngle;
                    m_AreaAngleInputField.text = fAngle.ToString("f0");
                    UpdateArrowRotation(360 - fAngle);
                    return;
                }
                // Converts world Y back to a floor-relative height, as InitPanelData does, and
                // updates both sliders and the input field.
                if (e is Spawn3DMoved)
                {
                    Floor floor = TSingleton<House>.Instance().GetCurrentFloor();
                    float posy = light.GetPosition().y - floor.GetStartHeight();
                    m_AreaHeightSlider.value = posy;
                    m_AreaHeightShowSlider.value = m_AreaHeightSlider.value;
                    m_AreaHeightInputField.GetComponent<EmInputField>().SetText(posy);
                    return;
                }
            }
        }
        #endregion

        #region 处理画面板
        /// <summary>
        /// Expand turns off handle drawing and Shrink turns it on. Any other state leaves it
        /// unchanged.
        /// </summary>
        public void IsDrawLightHandel(SidePanelScaleState state)
        {
            switch (state)
            {
                case SidePanelScaleState.Expand:
                    m_bIsDrawHandel = false;
                    break;
                case SidePanelScaleState.Shrink:
                    m_bIsDrawHandel = true;
                    break;
                default:
                    break;
            }
        }
		public override void OnRenderUI()
		{
			base.OnRenderUI();
			if (m_bIsDrawHandel)
			{
                // The Euler x angle is truncated to an int for the arrow drawing.
                TSingleton<Lights2DOperation>.Instance().DrawArrow(m_HandleHead.transform.position, (int)m_SelectedLight.GetRotation().eulerAngles.x, GetHandleCorners());
			}
		}
		/// <summary>
		/// While a handle drag is active, each move rotates the handle and the event is consumed.
		/// </summary>
		public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
		{
            if (TSingleton<Lights2DOperation>.Instance().IsUIHandleOperation)
            {
                TSingleton<Lights2DOperation>.Instance().UpdateUIHandleRotation(pos, GetHandleCorners(), m_HandleHead);
                return true;
            }
			return false;
		}
		/// <summary>
		/// The hit test uses the side-panel item's rect when one exists, else the panel transform.
		/// A handle drag starts only if the press is over the handle, but any press inside the
		/// panel is consumed.
		/// </summary>
		public override bool OnLButtonDown(Vector3 pos)
		{
			if (ViewPresenter.ScreenPointTest(SidePanelItem!=null? SidePanelItem.GetComponent<RectTransform>():m_objTransform,pos))
			{
                if (TSingleton<Lights2DOperation>.Instance().IsHoverUIHandle(pos,m_HandleHead.transform.position,GetHandleCorners()))
                {
                    TSingleton<Lights2DOperation>.Instance().BeginUIHandleOperation(pos, m_HandleHead.transform.position, GetHandleCorners(), m_SelectedLight);
                }
                return true;
            }
			return false;
		}
		/// <summary>
		/// Ending an active handle drag takes priority over the hit test, so a release outside the
		/// panel still finishes the drag.
		/// </summary>
		public override bool OnLButtonUp(Vector3 pos)
        {
            if (TSingleton<Lights2DOperation>.Instance().IsUIHandleOperation)
            {
                TSingleton<Lights2DOperation>.Instance().EndUIHandleOperatoin();
                return true;
            }
            if (ViewPresenter.ScreenPointTest(m_objTransform, pos))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Right-button presses and releases inside the panel are consumed so they do not reach the
		/// view behind it.
		/// </summary>
		public override bool OnRButtonDown(Vector3 pos)
		{
			if (ViewPresenter.ScreenPointTest(m_objTransform,pos))
            {
                return true;
            }
			return false;
		}
		public override bool OnRButtonUp(Vector3 pos)
		{
			if (ViewPresenter.ScreenPointTest(m_objTransform, pos))
			{
				return true;
			}
			return false;
		}
        #endregion
    }

}
