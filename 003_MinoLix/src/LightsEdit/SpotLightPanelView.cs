/*
 * Edits one spot light's color, intensity, height, tilt angle, range and IES profile, and keeps
 * the panel's sliders and input fields in step with that light in both directions. SelectLight
 * registers this panel and two other observers on the light, then fills the controls through
 * InitPanelData. Edits made in the panel reach the light through setters that detach this panel as
 * an observer while they run. Changes made elsewhere come back through OnNotify into UpdateUIData,
 * with the value-change listeners swapped out so those writes are not applied to the light again.
 * Pressing a slider begins an undoable action on the AMT_Light2D manager and releasing it ends
 * that action, while mouse overrides let the arrow drawn in OnRenderUI be dragged to rotate the
 * light.
 */
using System;
using System.Collections.Generic;
using MinoLix.UIMgr;
using MinoLix.Game.HouseManager;
using MinoLix.Tool;
using MinoLix.Game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MinoLix.Utility;
using MinoLix.Network;
using MinoLix.LightsEdit;
using Newtonsoft.Json;
using MinoLix.HSAction;
using MinoLix.Game.HSLights2D;
using MinoLix.SidePanel;
using Lights2DOperation = MinoLix.Game.HSLights2D.Lights2DOperation;
using MinoLix.WebPage;
using MinoLix.Core;

namespace MinoLix.LightsEdit
{
    /// <summary>
    /// Implements IObserver so the selected light can push its change and delete events to
    /// OnNotify.
    /// </summary>
    class SpotLightPanelView : AbstractSidePanelViewPresenter, IObserver
    {
        [SerializeField]
        GameObject m_SpotColorImg;
        [SerializeField]
        Slider m_SpotIntensitySlider;
        [SerializeField]
        InputField m_SpotIntensityInputField;
        [SerializeField]
        Slider m_SpotHeightSlider;
        [SerializeField]
        Slider m_SpotHeightShowSlider;
        [SerializeField]
        Slider m_SpotAngleSlider;
        [SerializeField]
        Slider m_SpotRangeSlider;
        [SerializeField]
        InputField m_SpotHeightInputField;
        [SerializeField]
        InputField m_SpotAngleInputField;
        [SerializeField]
        InputField m_SpotRangeInputField;

        [SerializeField]
        GameObject m_CloseBtn;

        [SerializeField]
        GameObject m_ColorCopyBtn;

        [SerializeField]
        GameObject m_ColorPasteBtn;

        [SerializeField]
        GameObject m_HandleHead;


        [SerializeField]
        GameObject m_MainContentPanel;
        [SerializeField]
        GameObject m_ShowLightTypePanelBtn;
        [SerializeField]
        GameObject m_LightTypePanel;
        [SerializeField]
        GameObject m_HideLighTypePanelBtn;

        /// <summary>
        /// Each entry carries a Toggle, and its GameObject name is used as an IES file name prefix
        /// in both OnClickIESItemBtn and InitIESData.
        /// </summary>
        [SerializeField]
        GameObject[] m_IESBtns;

        [SerializeField]
        GameObject m_VrayParameterBtn;

        /// <summary>
        /// The light being edited, or null before SelectLight is called; most handlers return early
        /// while it is null.
        /// </summary>
        private EmLight m_SelectedLight = null;

        /// <summary>
        /// Cached in PostInit so OnMouseScroll can hit-test the light type panel without fetching
        /// the component on every scroll.
        /// </summary>
        private RectTransform m_rectLightTypePanel;

        /// <summary>
        /// Set by IsDrawLightHandel from the side panel's scale state; OnRenderUI draws no arrow
        /// while it is false.
        /// </summary>
        private bool m_bIsDrawHandel = true;

        /// <summary>
        /// The VRay button's normal sprite, captured in PostInit so ChangeBtnSprite can restore it
        /// after swapping in the disabled sprite.
        /// </summary>
        private Sprite m_CommonSprite;

        /// <summary>
        /// Wires the click and press/release handlers once; value-change and end-edit handlers are
        /// attached separately by AddListenerEvent so they can be switched off around programmatic
        /// updates.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();
            // Must run before any ChangeBtnSprite call, otherwise there is no normal sprite to
            // restore.
            m_CommonSprite = m_VrayParameterBtn.GetComponent<Image>().sprite;
            UIEventListener.Get(m_CloseBtn).onClick = ClickCloseBtn;
            UIEventListener.Get(m_SpotColorImg).onClick = ClickColorImg;

            UIEventListener.Get(m_ColorCopyBtn).onClick = OnClickCopyColorBtn;
            UIEventListener.Get(m_ColorPasteBtn).onClick = OnClickPasteColorBtn;

            // Intensity and range presses begin an attribute action, height presses a move action
            // and angle presses a rotate action; every slider release ends the open action through
            // OnActionUp.
            UIEventListener.Get(m_SpotIntensitySlider.gameObject).onDown = OnAttributeSliderDown;
            UIEventListener.Get(m_SpotIntensitySlider.gameObject).onUp = OnActionUp;
            UIEventListener.Get(m_SpotHeightSlider.gameObject).onDown = OnMoveSliderDown;
            UIEventListener.Get(m_SpotHeightSlider.gameObject).onUp = OnActionUp;
            UIEventListener.Get(m_SpotHeightShowSlider.gameObject).onDown = OnMoveSliderDown;
            UIEventListener.Get(m_SpotHeightShowSlider.gameObject).onUp = OnActionUp;
            UIEventListener.Get(m_SpotAngleSlider.gameObject).onDown = OnActionDown;
            UIEventListener.Get(m_SpotAngleSlider.gameObject).onUp = OnActionUp;
            UIEventListener.Get(m_SpotRangeSlider.gameObject).onDown = OnAttributeSliderDown;
            UIEventListener.Get(m_SpotRangeSlider.gameObject).onUp = OnActionUp;
            // This button reacts on release (onUp) rather than onClick.
            UIEventListener.Get(m_VrayParameterBtn).onUp = OnClickVaryParameterBtn;

            UIEventListener.Get(m_ShowLightTypePanelBtn).onClick = OnClickShowLightTypePanelBtn;
            UIEventListener.Get(m_HideLighTypePanelBtn).onClick = OnClickHideLightTypePanelBtn;

            for (int i = 0; i < m_IESBtns.Length; i++)
            {
                UIEventListener.Get(m_IESBtns[i]).onClick = OnClickIESItemBtn;
            }

            m_rectLightTypePanel = m_LightTypePanel.GetComponent<RectTransform>();
        }

        /// <summary>
        /// Attaches the handlers that push slider and field edits into the light; it is paired with
        /// ClearListenerEvent around every programmatic refresh of the controls.
        /// </summary>
        private void AddListenerEvent()
        {
            UIEventListener.AddSliderOnValueChanged(m_SpotIntensitySlider.gameObject, OnSpotIntensitySliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_SpotHeightSlider.gameObject, OnSpotHeightSliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_SpotHeightShowSlider.gameObject, OnSpotShowHeightSliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_SpotAngleSlider.gameObject, SpotAngleSliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_SpotRangeSlider.gameObject, OnSpotRangeSliderValueChanged);
            UIEventListener.AddInputOnEndEdit(m_SpotIntensityInputField.gameObject, OnSpotIntensityInputField);
            UIEventListener.AddInputOnEndEdit(m_SpotHeightInputField.gameObject, OnSpotHeightInputField);
            UIEventListener.AddInputOnEndEdit(m_SpotAngleInputField.gameObject, OnSpotAngleInputField);
            UIEventListener.AddInputOnEndEdit(m_SpotRangeInputField.gameObject, OnSpotRangeInputField);
        }
        /// <summary>
        /// Passes null in place of each value-change and end-edit handler, so controls written by
        /// InitPanelData or UpdateUIData do not call back into the light. The show-height slider
        /// keeps its handler, which only copies its value onto the height slider.
        /// </summary>
        private void ClearListenerEvent()
        {
            UIEventListener.AddSliderOnValueChanged(m_SpotIntensitySlider.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_SpotHeightSlider.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_SpotAngleSlider.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_SpotRangeSlider.gameObject, null);

            UIEventListener.AddInputOnEndEdit(m_SpotIntensityInputField.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_SpotHeightInputField.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_SpotAngleInputField.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_SpotRangeInputField.gameObject, null);
        }
        /// <summary>
        /// Detaches from the previous light first, so the old light stops notifying this panel.
        /// Passing null leaves no selection and does not touch the controls.
        /// </summary>
        public void SelectLight(EmLight light)
        {
            RemoveObserver();
            m_SelectedLight = light;
            if (m_SelectedLight != null)
            {
                m_SelectedLight.AddObserver(this);
                // The floor's associated-light set and the LightsEditView are also registered, and
                // RemoveObserver removes the same three observers.
                m_SelectedLight.AddObserver(TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight);
                m_SelectedLight.AddObserver(UIController.Instance().GetView<LightsEditView>());

                ClearListenerEvent();
                InitPanelData();
                AddListenerEvent();
            }

        }
        /// <summary>
        /// Switches the panel between the two render modes. AppliedRenderServer shows the intensity
        /// row and hides the VRay button. Applied3dMaxVary does the reverse and sets the button
        /// sprite to match whether the VRay web view is already open. Any other value leaves both
        /// as they were.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();

            LightAppliedType lightAppliedType = TSingleton<House>.Instance().GetCurrentFloor().CurrentLightAppliedType;
            switch (lightAppliedType)
            {
                case LightAppliedType.AppliedRenderServer:
                    {
                        m_VrayParameterBtn.SetActive(false);
                        m_SpotIntensitySlider.transform.parent.gameObject.SetActive(true);
                    }
                    break;
                case LightAppliedType.Applied3dMaxVary:
                    {
                        m_VrayParameterBtn.SetActive(true);
                        m_SpotIntensitySlider.transform.parent.gameObject.SetActive(false);
                        ChangeBtnSprite(UIController.Instance().GetView<VrayLightSettingWebView>().IsVisible());
                    }
                    break;
            }
        }
        /// <summary>
        /// Consumes the scroll only while the light type panel is open and the mouse is over it;
        /// otherwise it returns false.
        /// </summary>
        public override bool OnMouseScroll(float delta)
        {
            if (m_LightTypePanel.activeSelf && RectTransformUtility.RectangleContainsScreenPoint(m_rectLightTypePanel, Input.mousePosition))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Stops notifications but keeps m_SelectedLight, so the same light is still referenced
        /// when the panel is shown again.
        /// </summary>
        protected override void OnHide()
        {
            base.OnHide();
            RemoveObserver();
        }
        /// <summary>
        /// Returns a new four-element array of the handle head's world corners, in Unity's order:
        /// bottom-left, top-left, top-right, bottom-right.
        /// </summary>
        Vector3[] GetHandleCorners()
        {
            RectTransform rect = m_HandleHead.GetComponent<RectTransform>();
            Vector3[] corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            return corners;
        }
        /// <summary>
        /// Mirrors the three AddObserver calls in SelectLight. The group manager is looked up again
        /// from whichever floor is current at call time.
        /// </summary>
        private void RemoveObserver()
        {
            if (m_SelectedLight != null)
            {
                m_SelectedLight.RemoveObserver(this);
                m_SelectedLight.RemoveObserver(TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight);
                m_SelectedLight.RemoveObserver(UIController.Instance().GetView<LightsEditView>());
            }
        }

        /// <summary>
        /// Events from senders that are not EmLight are ignored. A delete event also removes the
        /// light from its association group before the controls are refreshed.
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

        /// <summary>
        /// Copies the swatch image's color, which InitPanelData and UpdateUIData keep equal to the
        /// light's color.
        /// </summary>
        private void OnClickCopyColorBtn(GameObject obj)
        {
            Color color = m_SpotColorImg.GetComponent<Image>().color;
            TSingleton<LightsEditOperation>.Instance().CopyColor(color);
        }

        /// <summary>
        /// Applies the color only when the clipboard operation reports a stored color and a light
        /// is selected. ChangePanelColor then also ends the current Light2D action.
        /// </summary>
        private void OnClickPasteColorBtn(GameObject obj)
        {
            if (TSingleton<LightsEditOperation>.Instance().PasteColor(out Color32 col) && m_SelectedLight != null)
            {
                SetLightColor(col);
                ChangePanelColor(col);
            }
        }


        /// <summary>
        /// The light type list and the main controls share the panel space, so exactly one of them
        /// is shown. OnRenderUI skips the arrow while the list is open.
        /// </summary>
        private void OnClickShowLightTypePanelBtn(GameObject obj)
        {
            m_LightTypePanel.SetActive(true);
            m_MainContentPanel.SetActive(false);
        }

        private void OnClickHideLightTypePanelBtn(GameObject obj)
        {
            m_LightTypePanel.SetActive(false);
            m_MainContentPanel.SetActive(true);
        }

        /// <summary>
        /// The IES file name is the button's name with ".IES" appended, so a button named "A" sets
        /// "A.IES". The toggle is forced on even when no light is selected.
        /// </summary>
        private void OnClickIESItemBtn(GameObject obj)
        {
            string ies = obj.name + ".IES";
            if (m_SelectedLight != null)
            {
                UnityEngine.Debug.Log("SetIES : " + ies);
                m_SelectedLight.SetIES(ies);
            }

            obj.GetComponent<Toggle>().isOn = true;
        }

        private void ClickCloseBtn(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().ShowSpotLightEditPanelView(false, null);
        }

        private void ClickColorImg(GameObject obj)
        {
            // The color dialog is modal, so the attribute action is opened before the dialog and
            // closed by ChangePanelColor, or by OnPanelColorClick if the dialog is cancelled.
            OnAttributeSliderDown(obj);
            Image image = obj.GetComponent<Image>();
            OnPanelColorClick(image.color);
        }
        /// <summary>
        /// Slider changes are ignored while no light is selected.
        /// </summary>
        private void OnSpotIntensitySliderValueChanged(float value)
        {
            if (m_SelectedLight == null)
            {
                return;
            }

            LightIntensityChange(value);
        }
        /// <summary>
        /// Skips changes within 0.001 of the current intensity; for example, 1.0004 against 1.0 is
        /// not applied. An applied value is echoed to the field with two decimals.
        /// </summary>
        void LightIntensityChange(float fNewValue)
        {
            float fOldValue = m_SelectedLight.GetIntensity();
            if (!CGMath.IsZeroFloat(fNewValue - fOldValue, 0.001f))
            {
                SetLightIntensity(fNewValue);
                m_SpotIntensityInputField.text = fNewValue.ToString("f2");
            }
        }

        /// <summary>
        /// The show slider only drives the main height slider, whose handler moves the light.
        /// </summary>
        private void OnSpotShowHeightSliderValueChanged(float fValue)
        {
            m_SpotHeightSlider.value = fValue;
        }

        /// <summary>
        /// The slider holds height above the floor's start height. For example, with a start height
        /// of 300 and a slider value of 120, the light's y becomes 420. SetGroundLevel runs after
        /// the move, and the field and show slider are then synced.
        /// </summary>
        private void OnSpotHeightSliderValueChanged(float fValue)
        {
            if (m_SelectedLight != null)
            {
                Floor floor = TSingleton<House>.Instance().GetCurrentFloor();
                Vector3 vPos = m_SelectedLight.GetPosition();
                vPos.y = fValue + floor.GetStartHeight();
                SetLightPosition(vPos);
                m_SelectedLight.SetGroundLevel();
                m_SpotHeightInputField.GetComponent<EmInputField>().SetText(fValue);
                m_SpotHeightShowSlider.value = fValue;
            }
        }
        /// <summary>
        /// Ignores changes while no light is selected.
        /// </summary>
        private void SpotAngleSliderValueChanged(float value)
        {
            if (m_SelectedLight == null)
            {
                return;
            }

            LightSpotAngleChange(value);
        }
        /// <summary>
        /// Applied with no change threshold, unlike intensity and range. The arrow turns to 360
        /// minus the angle, so 30 gives a z rotation of 330. The field shows whole degrees.
        /// </summary>
        void LightSpotAngleChange(float fNewValue)
        {
            SetLightAngle(fNewValue);
            m_SelectedLight.SetHSLightAngle();
            UpdateArrowRotation(360 - fNewValue);
            m_SpotAngleInputField.text = fNewValue.ToString("f0");
        }
        /// <summary>
        /// Sets the absolute world rotation of the handle, so earlier rotations do not accumulate.
        /// </summary>
        private void UpdateArrowRotation(float value)
        {
            m_HandleHead.transform.rotation = Quaternion.Euler(0, 0, value);
        }
        private void OnSpotRangeSliderValueChanged(float value)
        {
            if (m_SelectedLight == null)
            {
                return;
            }
            LightRangeChange(value);
        }
        /// <summary>
        /// Same 0.001 threshold as intensity, with the field written through EmInputField.SetText.
        /// </summary>
        void LightRangeChange(float fNewValue)
        {
            float fOldValue = m_SelectedLight.GetRange();
            if (!CGMath.IsZeroFloat(fNewValue - fOldValue, 0.001f))
            {
                SetLightRange(fNewValue);
                m_SpotRangeInputField.GetComponent<EmInputField>().SetText(fNewValue);
            }
        }

        /// <summary>
        /// Rejects text that does not parse or lies outside the slider's range by restoring the
        /// current intensity. A valid value is applied by moving the slider, whose handler updates
        /// the light.
        /// </summary>
        private void OnSpotIntensityInputField(string value)
        {
            if (m_SelectedLight == null)
            {
                return;
            }

            float fOldValue = m_SelectedLight.GetIntensity();
            float fNewValue = 0f;
            if (!float.TryParse(value.ToString(), out fNewValue) || fNewValue > m_SpotIntensitySlider.maxValue || fNewValue < m_SpotIntensitySlider.minValue)
            {
                m_SpotIntensityInputField.GetComponent<InputField>().text = fOldValue.ToString("f2");
                return;
            }
            if (CGMath.IsZeroFloat(fNewValue - fOldValue, 0.001f))
            {
                return;
            }
            m_SpotIntensitySlider.value = fNewValue;
        }
        /// <summary>
        /// The field is in display units, equal to slider units times UNIT_RATIO, so its bounds are
        /// the slider bounds scaled by that ratio. Invalid text is replaced with the slider's
        /// current value, and valid text is divided back into slider units.
        /// </summary>
        private void OnSpotHeightInputField(string strValue)
        {
            if (m_SelectedLight != null)
            {
                float value = 0f;
                if (!float.TryParse(strValue, out value) || value > m_SpotHeightSlider.maxValue * DefaultProperty.UNIT_RATIO ||
                    value < m_SpotHeightSlider.minValue * DefaultProperty.UNIT_RATIO)
                {
                    m_SpotHeightInputField.GetComponent<EmInputField>().SetText(m_SpotHeightSlider.value);
                    return;
                }
                m_SpotHeightSlider.value = value / DefaultProperty.UNIT_RATIO;
                m_SpotHeightShowSlider.value = m_SpotHeightSlider.value;
            }
        }
        /// <summary>
        /// Invalid or out-of-range text is replaced with the light's raw Euler x angle in whole
        /// degrees. A valid value moves the slider, which applies it.
        /// </summary>
        private void OnSpotAngleInputField(string value)
        {
            if (m_SelectedLight == null)
            {
                return;
            }

            float fNewValue = 0f;
            if (!float.TryParse(value.ToString(), out fNewValue) || fNewValue > m_SpotAngleSlider.maxValue || fNewValue < m_SpotAngleSlider.minValue)
            {
                m_SpotAngleInputField.text = m_SelectedLight.GetRotation().eulerAngles.x.ToString("f0");
                return;
            }
            m_SpotAngleSlider.value = fNewValue;
        }
        /// <summary>
        /// The bounds allow 0.001 of slack for rounding in the displayed value. The value is
        /// converted to slider units before it is compared with the current range, and invalid text
        /// restores the current range.
        /// </summary>
        private void OnSpotRangeInputField(string value)
        {
            if (m_SelectedLight == null)
            {
                return;
            }

            float fOldValue = m_SelectedLight.GetRange();
            float fNewValue = 0f;
            if (!float.TryParse(value.ToString(), out fNewValue) || fNewValue > m_SpotRangeSlider.maxValue * DefaultProperty.UNIT_RATIO + 0.001f || fNewValue < m_SpotRangeSlider.minValue * DefaultProperty.UNIT_RATIO - 0.001f)
            {
                m_SpotRangeInputField.GetComponent<EmInputField>().SetText(fOldValue);
                return;
            }
            fNewValue = fNewValue / DefaultProperty.UNIT_RATIO;
            if (CGMath.IsZeroFloat(fNewValue - fOldValue, 0.001f))
            {
                return;
            }
            m_SpotRangeSlider.value = fNewValue;
        }
        /// <summary>
        /// Keeps the light's yaw (y), sets the tilt (x) and zeroes z. This panel is detached during
        /// the set so the light's change event reaches only the other observers. The same
        /// detach-and-reattach pattern is used by the four setters below.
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

        private void SetLightRange(float fNewRange)
        {
            m_SelectedLight.RemoveObserver(this);
            m_SelectedLight.SetRange(fNewRange);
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
        /// Packs the color as a Windows COLORREF, with red in the low byte and blue in the third
        /// byte. For example, r=255, g=128, b=0 gives 0x000080FF. The result is unpacked the same
        /// way with alpha forced to 255. Cancelling only ends the action that ClickColorImg began.
        /// </summary>
        private void OnPanelColorClick(Color initColor)
        {
            IntPtr hwnd = PcWindowsSetting.ParentHandle;
            Color32 col32 = initColor;
            uint c = (uint)col32.r + ((uint)col32.g << 8) + ((uint)col32.b << 16);
            uint color = 0;
            bool result = Win32Wrapper.ColorDialog(hwnd, c, ref color);
            if (result)
            {
                Color32 curCol = new Color32((byte)(color & 0x000000FF), (byte)((color & 0x0000FF00) >> 8), (byte)((color & 0x00FF0000) >> 16), 255);

                if (m_SelectedLight != null)
                {
                    SetLightColor(curCol);
                }
                ChangePanelColor(curCol);
            }
            else
            {
                OnActionUp(m_SpotColorImg);
            }
        }
        /// <summary>
        /// Updates the swatch and ends the Light2D action begun when the swatch was clicked.
        /// </summary>
        private void ChangePanelColor(Color32 col)
        {
            Image image = m_SpotColorImg.GetComponent<Image>();
            image.color = col;
            OnActionUp(image.gameObject);
        }

        /// <summary>
        /// Only spot lights fill the panel; other types leave the controls unchanged. Each slider's
        /// min and max are set before its value because Unity's Slider clamps its value to the
        /// current range.
        /// </summary>
        public void InitPanelData()
        {
            if (m_SelectedLight != null && m_SelectedLight.LightType == LightType.Spot)
            {
                m_SpotColorImg.GetComponent<Image>().color = m_SelectedLight.GetColor();
                float fIntensity = m_SelectedLight.GetIntensity();
                m_SpotIntensitySlider.minValue = DefaultProperty.MIN_LIGHT_INTENSITY;
                m_SpotIntensitySlider.maxValue = DefaultProperty.MAX_LIGHT_INTENSITY;
                m_SpotIntensitySlider.value = fIntensity;
                m_SpotIntensityInputField.text = fIntensity.ToString("f2");

                // Height is measured from the floor's start height, so the slider runs from 0 to
                // the floor's height.
                Floor floor = TSingleton<House>.Instance().GetCurrentFloor();
                float fMaxValue = floor.GetHeight();
                float fMinValue = 0;
                float fHeight = m_SelectedLight.GetPosition().y - floor.GetStartHeight();
                m_SpotHeightInputField.GetComponent<EmInputField>().SetText(fHeight);

                m_SpotHeightSlider.maxValue = fMaxValue;
                m_SpotHeightSlider.minValue = fMinValue;
                m_SpotHeightSlider.value = fHeight;

                m_SpotHeightShowSlider.maxValue = fMaxValue;
                m_SpotHeightShowSlider.minValue = fMinValue;
                m_SpotHeightShowSlider.value = fHeight;

                float fAngle = m_SelectedLight.GetRotation().eulerAngles.x;
                // Converts Unity's Euler reading into a single tilt value before it reaches the
                // slider, field and arrow.
                fAngle = CalculateAngle(fAngle);
                m_SpotAngleSlider.value = fAngle;
                m_SpotAngleInputField.text = fAngle.ToString("f0");
                UpdateArrowRotation(360 - fAngle);

                float fRange = m_SelectedLight.GetRange();
                m_SpotRangeSlider.minValue = DefaultProperty.MIN_LIGHT_RANGE;
                m_SpotRangeSlider.maxValue = DefaultProperty.MAX_LIGHT_RANGE;
                m_SpotRangeSlider.value = fRange;
                m_SpotRangeInputField.GetComponent<EmInputField>().SetText(fRange);

                InitIESData();
            }
        }
        /// <summary>
        /// Unity reads back a tilt past 90 degrees as an x below 90, with y and z turned by 180.
        /// For example, Euler(120, 0, 0) reads as (60, 180, 180). When z is 180, the true tilt is
        /// 180 minus x, so 60 gives 120. For an x above 180, such as 300, the result is 360 minus
        /// 300 plus 180, which is 240.
        /// </summary>
        private float CalculateAngle(float fAngle)
        {
            if (!CGMath.IsZeroFloat(m_SelectedLight.GetRotation().eulerAngles.z - 180f, 0.001f))
            {
                return fAngle;
            }
            if (180 - fAngle >= 0)
            {
                return 180 - fAngle;
            }
            else
            {
                return 360 - fAngle + 180f;
            }
        }

        /// <summary>
        /// Matches the light's IES name against each button name by case-insensitive prefix. Every
        /// matching toggle is turned on and the others off, and when none matches the first button
        /// is forced on.
        /// </summary>
        private void InitIESData()
        {
            if (m_SelectedLight != null && m_IESBtns.Length > 0)
            {
                string ies = m_SelectedLight.GetIES();
                bool hasInitBtn = false;
                for (int i = 0; i < m_IESBtns.Length; i++)
                {
                    GameObject btn = m_IESBtns[i];
                    if (ies.StartsWith(btn.name, StringComparison.OrdinalIgnoreCase))
                    {
                        btn.GetComponent<Toggle>().isOn = true;
                        hasInitBtn = true;
                    }
                    else
                    {
                        btn.GetComponent<Toggle>().isOn = false;
                    }
                }
                if (!hasInitBtn)
                {
                    m_IESBtns[0].GetComponent<Toggle>().isOn = true;
                }
            }
        }

        /// <summary>
        /// If the light belongs to an association group, the attribute action covers every light in
        /// that group, so the change can be undone together. Otherwise the action covers this light
        /// only.
        /// </summary>
        void OnAttributeSliderDown(GameObject obj)
        {
            if (m_SelectedLight != null)
            {
                string groupName;
                if (TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.IsAssociated(m_SelectedLight, out groupName))
                {
                    ActionManager.Get(ActionType.AMT_Light2D).Begin<LightAttributeSetAction>(TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.AssociatedLights[groupName]);
                }
                else
                {
                    List<EmLight> selected = new List<EmLight>();
                    selected.Add(m_SelectedLight);
                    ActionManager.Get(ActionType.AMT_Light2D).Begin<LightAttributeSetAction>(selected);
                }
            }
        }

        /// <summary>
        /// For a group, its lights are cast to Spawn3D and moved together. Otherwise the global
        /// selection is moved rather than m_SelectedLight, and no action begins when the selection
        /// is empty.
        /// </summary>
        void OnMoveSliderDown(GameObject obj)
        {
            if (m_SelectedLight != null)
            {
                List<Spawn3D> selected = TSingleton<SelectionManager>.Instance().Selected;
                string groupName;
                if (TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.IsAssociated(m_SelectedLight, out groupName))
                {
                    List<Spawn3D> associated = new List<Spawn3D>();
                    for (int i = 0; i < TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.AssociatedLights[groupName].Count; i++)
                    {
                        associated.Add((Spawn3D)TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.AssociatedLights[groupName][i]);
                    }
                    ActionManager.Get(ActionType.AMT_Light2D).Begin<Spawn3DMoveAction>(associated);
                }
                else if (selected != null && selected.Count > 0)
                {
                    ActionManager.Get(ActionType.AMT_Light2D).Begin<Spawn3DMoveAction>(selected);
                }
            }
        }
        /// <summary>
        /// Same group rule as the move handler, but outside a group only m_SelectedLight is
        /// rotated, and only while the global selection is non-empty.
        /// </summary>
        void OnActionDown(GameObject obj)
        {
            if (m_SelectedLight != null)
            {
                string groupName;
                if (TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.IsAssociated(m_SelectedLight, out groupName))
                {
                    List<Spawn3D> associated = new List<Spawn3D>();
                    for (int i = 0; i < TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.AssociatedLights[groupName].Count; i++)
                    {
                        associated.Add((Spawn3D)TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.AssociatedLights[groupName][i]);
                    }
                    ActionManager.Get(ActionType.AMT_Light2D).Begin<Spawn3DRotateAction>(associated);
                }
                else
                {
                    List<Spawn3D> selected = TSingleton<SelectionManager>.Instance().Selected;
                    if (selected != null && selected.Count > 0)
                    {
                        ActionManager.Get(ActionType.AMT_Light2D).Begin<Spawn3DRotateAction>(m_SelectedLight);
                    }
                }
            }
        }


        /// <summary>
        /// Ends whichever Light2D action is open and passes LightsEditView's UpdateRedoUndo as the
        /// callback.
        /// </summary>
        void OnActionUp(GameObject obj)
        {
            ActionManager.Get(ActionType.AMT_Light2D).End(UIController.Instance().GetView<LightsEditView>().UpdateRedoUndo);
        }

        /// <summary>
        /// Flips the VRay web view's visibility for the selected light and sets the button sprite
        /// to match.
        /// </summary>
        void OnClickVaryParameterBtn(GameObject obj)
        {
            bool isVisible = UIController.Instance().GetView<VrayLightSettingWebView>().IsVisible();
            ChangeBtnSprite(!isVisible);
            TSingleton<UIHelper>.Instance().ShowVrayLightSettingWebView(!isVisible, m_SelectedLight);
        }

        /// <summary>
        /// While the web view is shown, the button uses its SpriteState disabled sprite as its
        /// active look; otherwise it uses the sprite captured in PostInit.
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
        /// Ignores events for any light other than the selected one. Each event type refreshes only
        /// its own controls; note that intensity text is written with one decimal here.
        /// </summary>
        public void UpdateUIData(EmLight light, ObservedEvent e)
        {
            if (m_SelectedLight == light)
            {
                if (e is LightIntensity)
                {
                    m_SpotIntensitySlider.value = light.GetIntensity();
                    m_SpotIntensityInputField.text = m_SelectedLight.GetIntensity().ToString("f1");
                }
                else if (e is LightColor)
                {
                    m_SpotColorImg.GetComponent<Image>().color = light.GetColor();
                }
                else if (e is LightRange)
                {
                    m_SpotRangeSlider.value = light.GetRange();
                    m_SpotRangeInputField.GetComponent<EmInputField>().SetText(light.GetRange());

                }
                else if (e is Spawn3DRotated)
                {
                    float fAngle = CalculateAngle(light.GetRotation().eulerAngles.x);
                    m_SpotAngleSlider.value = fAngle;
                    m_SpotAngleInputField.text = fAngle.ToString("f0");
                    UpdateArrowRotation(360 - fAngle);
                }
                else if(e is Spawn3DMoved)
                {
                    Floor floor = TSingleton<House>.Instance().GetCurrentFloor();
                    float fHeight = light.GetPosition().y - floor.GetStartHeight();
                    m_SpotHeightSlider.value = fHeight;
                    m_SpotHeightShowSlider.value = m_SpotHeightSlider.value;
                    m_SpotHeightInputField.GetComponent<EmInputField>().SetText(fHeight);
                }
            }
        }
        /// <summary>
        /// Only the closed and open states change the flag; any other state leaves it as it was.
        /// </summary>
        public void IsDrawLightHandel(SidePanelScaleState state)
        {
            switch (state)
            {
                case SidePanelScaleState.eClose:
                    m_bIsDrawHandel = false;
                    break;
                case SidePanelScaleState.eOpen:
                    m_bIsDrawHandel = true;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Skipped while the type list is open or drawing is off. The arrow angle is the light's
        /// raw Euler x truncated to an int.
        /// </summary>
        public override void OnRenderUI()
        {
            base.OnRenderUI();
            if (m_LightTypePanel.activeSelf || !m_bIsDrawHandel)
            {
                return;
            }
            Lights2DOperation.Instance().DrawArrow(m_HandleHead.transform.position, (int)(m_SelectedLight.GetRotation().eulerAngles.x), GetHandleCorners());
        }
        /// <summary>
        /// While a handle drag is active, each move updates the rotation and is consumed; otherwise
        /// the event passes on.
        /// </summary>
        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if (Lights2DOperation.Instance().IsUIHandleOperation)
            {
                Lights2DOperation.Instance().UpdateUIHandleRotation(pos, GetHandleCorners(), m_HandleHead);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Hit-tests the side panel item's rect when there is one, and the panel's own transform
        /// otherwise. Any click inside is consumed, but a drag begins only when the click is over
        /// the handle.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            if (ViewPresenter.ScreenPointTest(base.SidePanelItem != null ? base.SidePanelItem.GetComponent<RectTransform>() : m_objTransform, pos))
            {
                if (Lights2DOperation.Instance().IsHoverUIHandle(pos, m_HandleHead.transform.position, GetHandleCorners()))
                {
                    Lights2DOperation.Instance().BeginUIHandleOperation(pos, m_HandleHead.transform.position, GetHandleCorners(), m_SelectedLight);
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// An active handle drag is ended on release wherever the pointer is. Otherwise only
        /// releases inside the panel are consumed.
        /// </summary>
        public override bool OnLButtonUp(Vector3 pos)
        {
            if (Lights2DOperation.Instance().IsUIHandleOperation)
            {
                Lights2DOperation.Instance().EndUIHandleOperatoin();
                return true;
            }


            if (ViewPresenter.ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Right presses inside the panel are consumed; others pass on.
        /// </summary>
        public override bool OnRButtonDown(Vector3 pos)
        {
            if (ViewPresenter.ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Right releases inside the panel are consumed; others pass on.
        /// </summary>
        public override bool OnRButtonUp(Vector3 pos)
        {
            if (ViewPresenter.ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// World position of the show-height slider's handle.
        /// </summary>
        private Vector3 GetHeightHandlePos()
        {
            return m_SpotHeightShowSlider.handleRect.transform.position;
        }
    }
}
