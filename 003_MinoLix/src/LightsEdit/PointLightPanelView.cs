/*
 * Side panel that edits one point light's colour, intensity, height and range, and keeps the UI
 * and the light in step in both directions. SelectLight registers the panel, the floor's
 * associated-light manager and the LightsEditView as observers of the light, then fills the
 * controls. Slider changes write to the light, and typed values are routed through the sliders.
 * Pressing a slider begins an undoable action on the light or its associated group, and releasing
 * it ends the action. Changes made elsewhere come back through OnNotify, which rewrites the
 * controls while the change handlers are detached.
 */
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Core;
using UnityEngine.UI;
using MinoLix.Game;
using MinoLix.HSAction;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.Game.HouseManager;
using MinoLix.Utility;
using MinoLix.WebPage;

namespace MinoLix.LightsEdit
{
    internal class PointLightPanelView : AbstractSidePanelViewPresenter, IObserver
    {
        [SerializeField] GameObject m_PointColorImg;

        [SerializeField] Slider m_PointIntensitySlider;
        [SerializeField] InputField m_PointIntensityInputField;
        [SerializeField] Slider m_PointHeightSlider;
        /// <summary>
        /// Second height slider mirrored with m_PointHeightSlider; its changes are forwarded to
        /// that slider rather than applied to the light directly.
        /// </summary>
        [SerializeField] Slider m_PointHeightShowSlider;
        [SerializeField] Slider m_PointRangeSlider;
        [SerializeField] InputField m_PointHeightInputField;
        [SerializeField] InputField m_PointRangeInputField;
        [SerializeField] GameObject m_CloseBtn;
        [SerializeField] GameObject m_ColorCopyBtn;
        [SerializeField] GameObject m_ColorPasteBtn;
        [SerializeField] GameObject m_VrayParameterBtn;

        /// <summary>
        /// Light being edited; null until SelectLight receives a light, and every handler that
        /// touches the light checks it first.
        /// </summary>
        MinoLix.Game.EmLight m_SelectedLight = null;
        /// <summary>
        /// Normal sprite of the V-Ray parameter button, captured in PostInit so ChangeBtnSprite can
        /// restore it after showing the disabled sprite.
        /// </summary>
        Sprite m_CommonSprite = null;
        protected override void PostInit()
        {
            base.PostInit();

            // Must be read before any ChangeBtnSprite(false) call, otherwise the button would be
            // given a null sprite.
            m_CommonSprite = m_VrayParameterBtn.GetComponent<Image>().sprite;

            UIEventListener.Get(m_CloseBtn).onClick = ClickCloseBtn;
            UIEventListener.Get(m_PointColorImg).onClick = ClickColorImg;
            UIEventListener.Get(m_ColorCopyBtn).onClick = OnClickCopyColorBtn;
            UIEventListener.Get(m_ColorPasteBtn).onClick = OnClickPasteColorBtn;

            // Press handlers start an undoable action and release handlers end it, so a whole drag
            // is recorded as one step; intensity and range use an attribute action, the two height
            // sliders a move action.
            UIEventListener.Get(m_PointIntensitySlider.gameObject).onDown = OnAttributeSliderDown;
            UIEventListener.Get(m_PointIntensitySlider.gameObject).onUp = OnActionUp;

            UIEventListener.Get(m_PointHeightSlider.gameObject).onDown = OnMoveSliderDown;
            UIEventListener.Get(m_PointHeightSlider.gameObject).onUp = OnActionUp;

            UIEventListener.Get(m_PointHeightShowSlider.gameObject).onDown = OnMoveSliderDown;
            UIEventListener.Get(m_PointHeightShowSlider.gameObject).onUp = OnActionUp;

            UIEventListener.Get(m_PointRangeSlider.gameObject).onDown = OnAttributeSliderDown;
            UIEventListener.Get(m_PointRangeSlider.gameObject).onUp = OnActionUp;


            UIEventListener.Get(m_VrayParameterBtn).onClick = OnClickVaryParameterBtn;
        }

        void AddListenerEvent() 
        {
            UIEventListener.AddSliderOnValueChanged(m_PointIntensitySlider.gameObject, OnPointIntensitySliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_PointHeightSlider.gameObject, OnPointHeightSliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_PointHeightShowSlider.gameObject, OnPointShowHeightSliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_PointRangeSlider.gameObject, OnPointRangeSliderValueChanged);
            UIEventListener.AddInputOnEndEdit(m_PointIntensityInputField.gameObject, OnPointIntensityInputField);
            UIEventListener.AddInputOnEndEdit(m_PointHeightInputField.gameObject, OnPointHeightInputField);
            UIEventListener.AddInputOnEndEdit(m_PointRangeInputField.gameObject, OnPointRangeInputField);
        }

        void ClearListenerEvent()
        {
            // Registering null in place of each handler detaches it while the controls are
            // rewritten, so programmatic value changes are not echoed back to the light.
            UIEventListener.AddSliderOnValueChanged(m_PointIntensitySlider.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_PointHeightSlider.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_PointRangeSlider.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_PointIntensityInputField.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_PointHeightInputField.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_PointRangeInputField.gameObject, null);
        }

        /// <summary>
        /// Detaches the three observers from the previous light before the field is reassigned,
        /// because RemoveObserver reads m_SelectedLight. Passing null only detaches; the controls
        /// keep their old values.
        /// </summary>
        public void SelectLight(MinoLix.Game.EmLight light)
        {
            RemoveObserver();

            m_SelectedLight = light;
            if (m_SelectedLight != null)
            {
                m_SelectedLight.AddObserver(this);
                m_SelectedLight.AddObserver(TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight);
                m_SelectedLight.AddObserver(TSingleton<UIController>.Instance().GetView<LightsEditView>());

                // Controls are filled with handlers detached so that setting slider values does
                // not call SetIntensity, SetPosition or SetRange on the light just selected.
                ClearListenerEvent();
                InitPanelData();
                AddListenerEvent();
            }
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Render-server mode shows the intensity row and hides the V-Ray button; V-Ray mode
            // does the reverse and syncs the button sprite with the web view. Any other applied
            // type leaves both as they were.
            switch (TSingleton<House>.Instance().GetCurrentFloor().CurrentLightAppliedType)
            {
                case LightAppliedType.AppliedRenderServer:
                    {
                        m_VrayParameterBtn.SetActive(false);
                        m_PointIntensitySlider.transform.parent.gameObject.SetActive(true);
                        break;
                    }
                case LightAppliedType.Applied3dMaxVary:
                    {
                        m_VrayParameterBtn.SetActive(true);
                        m_PointIntensitySlider.transform.parent.gameObject.SetActive(false);
                        ChangeBtnSprite(TSingleton<UIController>.Instance().GetView<VrayLightSettingWebView>().IsVisible());
                        break;
                    }
            }
        }

        protected override void OnHide()
        {
            base.OnHide();
            // Only detaches the observers; m_SelectedLight stays set, so a later SelectLight call
            // removes nothing twice and re-adds cleanly.
            RemoveObserver();
        }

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
        /// Called by the light for changes made outside this panel, such as undo/redo or moves in
        /// the scene; edits made here are not delivered because the SetLight* wrappers detach the
        /// panel during the change.
        /// </summary>
        public void OnNotify(object sender, ObservedEvent e)
        {
            var light = sender as MinoLix.Game.EmLight;
            if (light != null)
            {
                // A deleted light is dropped from its associated group; the UI update still runs
                // afterwards.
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
            // Copies the swatch colour, which InitPanelData, UpdateUIData and the colour setters
            // keep equal to the light's colour.
            Color col = m_PointColorImg.GetComponent<Image>().color;
            TSingleton<LightsEditOperation>.Instance().CopyColor(col);
        }

        private void OnClickPasteColorBtn(GameObject obj)
        {
            Color32 newColor;
            // Nothing changes when the clipboard has no colour or no light is selected; otherwise
            // both the light and the swatch get the pasted colour.
            if (TSingleton<LightsEditOperation>.Instance().PasteColor(out newColor))
            {
                if (m_SelectedLight != null)
                {
                    SetLightColor(newColor);
                    ChangePanelColor(newColor);
                }
            }
        }

        private void ClickCloseBtn(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().ShowPointLightEditPanelView(false, null);
        }

        private void OnClickVaryParameterBtn(GameObject obj)
        {
            // Toggles by the web view's current visibility: the sprite is switched first, then the
            // view is shown or hidden for the selected light.
            bool bShow = TSingleton<UIController>.Instance().GetView<VrayLightSettingWebView>().IsVisible();
            ChangeBtnSprite(!bShow);
            TSingleton<UIHelper>.Instance().ShowVrayLightSettingWebView(!bShow, m_SelectedLight);
        }

        public void ChangeBtnSprite(bool bShow)
        {
            if (bShow)
            {
                // The button's disabled sprite from its sprite state marks the open web view; it
                // is only swapped on the Image, and the button remains clickable.
                m_VrayParameterBtn.GetComponent<Image>().sprite = m_VrayParameterBtn.GetComponent<Button>().spriteState.disabledSprite;
            }
            else
            {
                m_VrayParameterBtn.GetComponent<Image>().sprite = m_CommonSprite;
            }
        }
        private void ClickColorImg(GameObject obj)
        {
            // Wraps the modal colour dialog in a begin/end pair so the colour change is recorded
            // as one undoable action, or as an empty one if the dialog is cancelled.
            OnAttributeSliderDown(obj);

            Image img = obj.GetComponent<Image>();
            OnPanelColorClick(img.color);
            OnActionUp(obj);
        }

        private void OnPointIntensitySliderValueChanged(float value)
        {
            if (m_SelectedLight == null)
            {
                return;
            }
            LightIntensityChange(value);
        }

        void LightIntensityChange(float fNewValue)
        {
            float fOldValue = m_SelectedLight.GetIntensity();
            // Values that differ by no more than CGMath's zero tolerance are ignored, so redundant
            // writes do not reach the light or its observers.
            if (CGMath.IsZeroFloat(fNewValue - fOldValue))
            {
                return;
            }

            SetLightIntensity(fNewValue);
            m_PointIntensityInputField.text = fNewValue.ToString("f2");
        }

        private void OnPointShowHeightSliderValueChanged(float fValue)
        {
            // Assigning the value fires the main slider's value-changed handler when the value
            // differs, and that handler moves the light and writes back here; writing back the
            // same value raises no further event.
            m_PointHeightSlider.value = fValue;
        }

        private void OnPointHeightSliderValueChanged(float fValue)
        {
            if (m_SelectedLight != null)
            {
                Floor floor = TSingleton<House>.Instance().GetCurrentFloor();
                Vector3 pos = m_SelectedLight.GetPosition();
                // Slider values are heights above the current floor's start height. For example,
                // with a start height of 3.0 and a slider value of 1.2, the light is placed at y =
                // 4.2.
                pos.y = fValue + floor.GetStartHeight();
                SetLightPosition(pos);

                // Runs after the new position is set, so ground-level data is derived from the
                // updated height.
                m_SelectedLight.SetGroundLevel();
                m_PointHeightInputField.GetComponent<EmInputField>().SetText(fValue);
                m_PointHeightShowSlider.value = fValue;
            }
        }

        private void OnPointRangeSliderValueChanged(float value)
        {
            if (m_SelectedLight == null)
            {
                return;
            }
            LightRangeChange(value);
        }

        void LightRangeChange(float fNewValue)
        {
            float fOldValue = m_SelectedLight.GetRange();
            if (CGMath.IsZeroFloat(fNewValue - fOldValue))
            {
                return;
            }

            SetLightRange(fNewValue);
            m_PointRangeInputField.GetComponent<EmInputField>().SetText(fNewValue);
        }

        private void OnPointIntensityInputField(string value)
        {
            if (m_SelectedLight == null)
            {
                return;
            }
            float oldValue = m_SelectedLight.GetIntensity();
            float newValue = 0.0f;
            // Unparsable or out-of-range text is replaced with the light's current intensity, so
            // the field never shows a value that was not applied.
            if (!float.TryParse(value, out newValue))
            {
                m_PointIntensityInputField.GetComponent<InputField>().text = oldValue.ToString("f2");
                return;
            }
            if (newValue > m_PointIntensitySlider.maxValue || newValue < m_PointIntensitySlider.minValue)
            {
                m_PointIntensityInputField.GetComponent<InputField>().text = oldValue.ToString("f2");
                return;
            }
            if (CGMath.IsZeroFloat(newValue - oldValue))
            {
                return;
            }
            // The value is applied through the slider, whose change handler then sets the light's
            // intensity and reformats the text.
            m_PointIntensitySlider.value = newValue;
        }

        private void OnPointHeightInputField(string strValue)
        {
            if (m_SelectedLight != null)
            {
                float newValue = 0.0f;
                if (!float.TryParse(strValue, out newValue))
                {
                    // On bad input the field is reset from the slider value, which holds the
                    // height actually applied.
                    m_PointHeightInputField.GetComponent<EmInputField>().SetText(m_PointHeightSlider.value);
                    return;
                }
                // The field uses units scaled by DefaultProperty.UNIT_RATIO relative to the
                // slider, so the bounds are scaled up for the check and the value is divided down
                // before it is assigned.
                if (newValue > m_PointHeightSlider.maxValue * DefaultProperty.UNIT_RATIO 
                    || newValue < m_PointHeightSlider.minValue * DefaultProperty.UNIT_RATIO)
                {
                    m_PointHeightInputField.GetComponent<EmInputField>().SetText(m_PointHeightSlider.value);
                    return;
                }
                m_PointHeightSlider.value = newValue / DefaultProperty.UNIT_RATIO;
                // The main slider's change handler moves the light; the show slider is then set to
                // the same value, which fires no second move.
                m_PointHeightShowSlider.value = m_PointHeightSlider.value;
            }
        }

        private void OnPointRangeInputField(string value)
        {
            if (m_SelectedLight == null)
            {
                return;
            }
            float oldValue = m_SelectedLight.GetRange();
            float newValue = 0.0f;
            //将厘米转换成米
            if (!float.TryParse(value, out newValue))
            {
                m_PointRangeInputField.GetComponent<EmInputField>().SetText(oldValue);
                return;
            }
            // The 0.001 tolerance accepts typed values that round just outside the slider bounds
            // once they are scaled by UNIT_RATIO.
            if (newValue > m_PointRangeSlider.maxValue * DefaultProperty.UNIT_RATIO + 0.001f 
                || newValue < m_PointRangeSlider.minValue * DefaultProperty.UNIT_RATIO - 0.001f)
            {
                m_PointRangeInputField.GetComponent<EmInputField>().SetText(oldValue);
                return;
            }
            newValue = newValue / DefaultProperty.UNIT_RATIO;
            // The comparison is made after conversion because GetRange returns slider units.
            if (CGMath.IsZeroFloat(newValue - oldValue))
            {
                return;
            }
            m_PointRangeSlider.value = newValue;
        }

        void SetLightIntensity(float fNewIntensity)
        {
            // Each setter detaches this panel while the light changes, so OnNotify does not
            // rewrite the controls mid-edit; the other two observers are still notified.
            m_SelectedLight.RemoveObserver(this);
            m_SelectedLight.SetIntensity(fNewIntensity);
            m_SelectedLight.AddObserver(this);
        }

        void SetLightRange(float fNewRange)
        {
            m_SelectedLight.RemoveObserver(this);
            m_SelectedLight.SetRange(fNewRange);
            m_SelectedLight.AddObserver(this);
        }

        void SetLightPosition(Vector3 fNewPos)
        {
            m_SelectedLight.RemoveObserver(this);
            m_SelectedLight.SetPosition(fNewPos);
            m_SelectedLight.AddObserver(this);
        }

        void SetLightColor(Color col)
        {
            m_SelectedLight.RemoveObserver(this);
            m_SelectedLight.SetColor(col);
            m_SelectedLight.AddObserver(this);
        }

        private void OnPanelColorClick(Color initColor)
        {
            var parent = PcWindowsSetting.ParentHandle;
            Color32 col = initColor;
            // Packs the colour with red in the low byte, green in the next and blue in the third,
            // as the dialog expects. For example, r=255, g=128, b=0 gives 0x0080FF; the result is
            // unpacked with the same masks and shifts.
            uint initColVal = (uint)col.r | ((uint)col.g << 8) | ((uint)col.b << 16);
            uint color = 0;
            if (Win32Wrapper.ColorDialog(parent, initColVal, ref color))
            {
                uint colR = (color & 0x0000ff);
                uint colG = (color & 0x00ff00) >> 8;
                uint colB = (color & 0xff0000) >> 16;
                Color32 newColor = new Color32((byte)colR, (byte)colG, (byte)colB, 255);

                if (m_SelectedLight != null)
                {
                    SetLightColor(newColor);
                }
                // The swatch is updated even when no light is selected, but the light's colour is
                // only set when one is.
                ChangePanelColor(newColor);
            }
        }

        private void ChangePanelColor(Color32 col)
        {
            m_PointColorImg.GetComponent<Image>().color = col;
        }

        public void InitPanelData()
        {
            if (m_SelectedLight == null)
            {
                return;
            }

            // Non-point lights leave every control untouched.
            if (m_SelectedLight.LightType != LightType.Point)
            {
                return;
            }
            m_PointColorImg.GetComponent<Image>().color = m_SelectedLight.GetColor();

            #region 初始化光强度
            float fIntensity = m_SelectedLight.GetIntensity();
            // Bounds are set before the value because a slider clamps its value into the current
            // min/max range; reversing the order could clamp the light's value against stale
            // limits.
            m_PointIntensitySlider.minValue = DefaultProperty.MIN_LIGHT_INTENSITY;
            m_PointIntensitySlider.maxValue = DefaultProperty.MAX_LIGHT_INTENSITY;
            m_PointIntensitySlider.value = fIntensity;
            m_PointIntensityInputField.text = fIntensity.ToString("f2");
            #endregion

            #region 初始化光源放置高度
            Floor floor = TSingleton<House>.Instance().GetCurrentFloor();
            float maxHeight = floor.GetHeight();
            float minHeight = 0f;
            // The height is shown relative to the floor and limited to 0 up to the floor's height;
            // this is the inverse of the placement in OnPointHeightSliderValueChanged.
            float curHeight = m_SelectedLight.GetPosition().y - floor.GetStartHeight();
            m_PointHeightInputField.GetComponent<EmInputField>().SetText(curHeight);
            m_PointHeightSlider.maxValue = maxHeight;
            m_PointHeightSlider.minValue = minHeight;
            m_PointHeightSlider.value = curHeight;
            m_PointHeightShowSlider.maxValue = maxHeight;
            m_PointHeightShowSlider.minValue = minHeight;
            m_PointHeightShowSlider.value = curHeight;
            #endregion

            #region 初始化光源半径
            float fRange = m_SelectedLight.GetRange();
            m_PointRangeSlider.minValue = DefaultProperty.MIN_LIGHT_RANGE;
            m_PointRangeSlider.maxValue = DefaultProperty.MAX_LIGHT_RANGE;
            m_PointRangeSlider.value = fRange;
            m_PointRangeInputField.GetComponent<EmInputField>().SetText(fRange);
            #endregion
        }

        private void OnAttributeSliderDown(GameObject obj)
        {
            if (m_SelectedLight == null)
            {
                return;
            }

            string name = "";
            // If the light belongs to an associated group, the whole group is recorded in the
            // action so that the changes and the undo apply to every light in it; otherwise a
            // one-element list is used.
            if (TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.IsAssociated(m_SelectedLight, out name))
            {
                ActionManager.Get(ActionType.AMT_Light2D).Begin<LightAttributeSetAction>(TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.AssociatedLights[name]);
            }
            else
            {
                List<MinoLix.Game.EmLight> lights = new List<Game.EmLight>
                {
                    m_SelectedLight,
                };
                ActionManager.Get(ActionType.AMT_Light2D).Begin<LightAttributeSetAction>(lights);
            }
        }

        private void OnMoveSliderDown(GameObject obj)
        {
            if (m_SelectedLight == null)
            {
                return;
            }

            var selectedObjs = TSingleton<SelectionManager>.Instance().Selected;
            string name = "";
            if (TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.IsAssociated(m_SelectedLight, out name))
            {
                var list = new List<Spawn3D>();
                // The group's lights are copied into a List<Spawn3D> because the move action takes
                // that element type.
                for (int i = 0; i < TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.AssociatedLights[name].Count; ++i)
                {
                    list.Add(TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.AssociatedLights[name][i]);
                }
                ActionManager.Get(ActionType.AMT_Light2D).Begin<Spawn3DMoveAction>(list);
            }
            else if (selectedObjs != null && selectedObjs.Count > 0)
            {
                // If the light is not in a group, the move covers the current selection; with
                // neither, no action is begun, although release still calls End.
                ActionManager.Get(ActionType.AMT_Light2D).Begin<Spawn3DMoveAction>(selectedObjs);
            }
        }

        private void OnActionUp(GameObject obj)
        {
            // Ends whichever action the press began, passing LightsEditView.UpdateRedoUndo as the
            // completion callback so the undo/redo state reflects the new step.
            ActionManager.Get(ActionType.AMT_Light2D).End(TSingleton<UIController>.Instance().GetView<LightsEditView>().UpdateRedoUndo);
        }

        public void UpdateUIData(MinoLix.Game.EmLight light, ObservedEvent e)
        {
            // Events for other lights, and event types not listed below, leave the controls
            // unchanged.
            if (m_SelectedLight == light)
            {
                if (e is LightIntensity)
                {
                    m_PointIntensitySlider.value = m_SelectedLight.GetIntensity();
                    m_PointIntensityInputField.text = m_SelectedLight.GetIntensity().ToString("f1");
                }
                else if (e is LightColor)
                {
                    m_PointColorImg.GetComponent<Image>().color = m_SelectedLight.GetColor();
                }
                else if (e is LightRange)
                {
                    m_PointRangeSlider.value = m_SelectedLight.GetRange();
                    m_PointRangeInputField.GetComponent<EmInputField>().SetText(m_SelectedLight.GetRange());
                }
                else if (e is Spawn3DMoved)
                {
                    Floor floor = TSingleton<House>.Instance().GetCurrentFloor();
                    float height = m_SelectedLight.GetPosition().y - floor.GetStartHeight();
                    m_PointHeightSlider.value = height;
                    m_PointHeightShowSlider.value = m_PointHeightSlider.value;
                    m_PointHeightInputField.GetComponent<EmInputField>().SetText(height);
                }
            }
        }

        public override bool OnLButtonDown(Vector3 pos)
        {
            // Hit-tests the SidePanelItem rectangle when one exists, otherwise this panel's own
            // transform; returning true reports the click as inside the panel.
            if (ViewPresenter.ScreenPointTest(SidePanelItem != null ? SidePanelItem.GetComponent<RectTransform>() : m_objTransform, pos))
            {
                return true;
            }
            return false;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            // The other three button handlers test only the panel's own transform.
            if (ViewPresenter.ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return false;
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            if (ViewPresenter.ScreenPointTest(m_objTransform, pos))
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
    }
}
