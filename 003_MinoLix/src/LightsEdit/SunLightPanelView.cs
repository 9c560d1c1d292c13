/*
 * Side panel that edits the House's UnrealSun: colour, intensity and elevation angle, plus a
 * toggle for the Vray sun settings web view. Sliders, input fields and the Win32 colour dialog
 * write into the sun, while the panel, registered as an observer while shown, copies sun changes
 * back into the widgets. Widget handlers are detached around every programmatic refresh and
 * attached again after it. Pressing and releasing a slider brackets the edit with Begin and End on
 * the AMT_Light2D action manager, and the mouse overrides claim clicks that land on the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Core;
using MinoLix.UIMgr;
using MinoLix.Utility;
using MinoLix.Game;
using MinoLix.WebPage;
using MinoLix.Game.HouseManager;
using MinoLix.Impl;
using MinoLix.Tool;

namespace MinoLix.LightsEdit
{
    class SunLightPanelView : AbstractSidePanelViewPresenter, IObserver
    {
        [SerializeField] private Slider m_SunIntensitySlider;
        [SerializeField] private InputField m_SunIntensityInputField;
        [SerializeField] private Slider m_SunAngleSlider;
        [SerializeField] private InputField m_SunAngleInputField;
        [SerializeField] private GameObject m_CloseBtn;
        [SerializeField] private GameObject m_SunColorImg;
        [SerializeField] private GameObject m_ColorCopyBtn;
        [SerializeField] private GameObject m_ColorPasteBtn;
        [SerializeField] private GameObject m_VrayParameterBtn;


        Sprite m_CommonSprite = null;
        protected override void PostInit()
        {
            base.PostInit();
            // The button's own sprite, kept so ChangeBtnSprite(false) can restore it; PostInit
            // must run before any call to ChangeBtnSprite.
            m_CommonSprite = m_VrayParameterBtn.GetComponent<Image>().sprite;
            UIEventListener.Get(m_CloseBtn).onClick = ClickCloseBtn;
            UIEventListener.Get(m_SunColorImg).onClick = ClickColorImg;
            UIEventListener.Get(m_ColorCopyBtn).onClick = OnClickCopyColorBtn;
            UIEventListener.Get(m_ColorPasteBtn).onClick = OnClickPasteColorBtn;
            // Press and release on both sliders open and close one action around a drag; see
            // OnAttributeDown and OnAttributeUp.
            UIEventListener.Get(m_SunAngleSlider.gameObject).onDown = OnAttributeDown;
            UIEventListener.Get(m_SunAngleSlider.gameObject).onUp = OnAttributeUp;
            UIEventListener.Get(m_SunIntensitySlider.gameObject).onDown = OnAttributeDown;
            UIEventListener.Get(m_SunIntensitySlider.gameObject).onUp = OnAttributeUp;
            UIEventListener.Get(m_VrayParameterBtn).onClick = ClickVrayParameterBtn;
        }

        protected override void OnShow()
        {
            base.OnShow();
            SetPanelParameter(TSingleton<House>.Instance().GetCurrentFloor().CurrentLightAppliedType);
            // Handlers are cleared before InitPanelData writes slider values, so those writes do
            // not run the value-changed handlers that set AngleX, call SetSun or set Intensity;
            // AddListenerEvent restores them afterwards.
            ClearListenerEvent();
            InitPanelData();
            AddListenerEvent();
            // LightsEditView is registered alongside this panel, and OnHide removes the same two
            // observers.
            TSingleton<House>.Instance().UnrealSun.AddObserver(UIController.Instance().GetView<LightsEditView>());
            TSingleton<House>.Instance().UnrealSun.AddObserver(this);
        }

        protected override void OnHide()
        {
            base.OnHide();
            TSingleton<House>.Instance().UnrealSun.RemoveObserver(UIController.Instance().GetView<LightsEditView>());
            TSingleton<House>.Instance().UnrealSun.RemoveObserver(this);
        }

        void AddListenerEvent()
        {
            UIEventListener.AddSliderOnValueChanged(m_SunAngleSlider.gameObject, OnSunAngleSliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_SunIntensitySlider.gameObject, OnSunIntensitySliderValueChanged);
            UIEventListener.AddInputOnEndEdit(m_SunAngleInputField.gameObject, OnSunAngleInputInputField);
            UIEventListener.AddInputOnEndEdit(m_SunIntensityInputField.gameObject, OnSunIntensityInputField);
        }

        void ClearListenerEvent()
        {
            // Called with null before each programmatic widget update and always paired with
            // AddListenerEvent afterwards.
            UIEventListener.AddSliderOnValueChanged(m_SunAngleSlider.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_SunIntensitySlider.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_SunAngleInputField.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_SunIntensityInputField.gameObject, null);
        }

        void ClickColorImg(GameObject obj)
        {
            Image img = obj.GetComponent<Image>();
            OnPanelColorClick(img.color);
        }

        void OnClickCopyColorBtn(GameObject obj)
        {
            // Copies the swatch colour, which InitPanelData, OnNotify and ChangePanelColor keep in
            // step with the sun colour.
            Color col = m_SunColorImg.GetComponent<Image>().color;
            TSingleton<LightsEditOperation>.Instance().CopyColor(col);
        }

        void OnClickPasteColorBtn(GameObject obj)
        {
            Color32 copyCol;
            // When PasteColor reports no stored colour, the sun and the swatch stay as they are.
            if (TSingleton<LightsEditOperation>.Instance().PasteColor(out copyCol))
            {
                TSingleton<House>.Instance().UnrealSun.SunColor = copyCol;
                ChangePanelColor(copyCol);
            }
        }

        void ClickVrayParameterBtn(GameObject obj)
        {
            // Toggle: reads whether the web view is visible now and applies the opposite state to
            // both the button sprite and the view.
            bool bShow = UIController.Instance().GetView<VrayLightSettingWebView>().IsVisible();
            ChangeBtnSprite(!bShow);
            TSingleton<UIHelper>.Instance().ShowVraySunSettingWebView(!bShow, TSingleton<House>.Instance().UnrealSun);
        }

        public void ChangeBtnSprite(bool bShow)
        {
            if(bShow)
            {
                // While the web view is shown, the button displays the disabled sprite from its
                // Button SpriteState.
                m_VrayParameterBtn.GetComponent<Image>().sprite = m_VrayParameterBtn.GetComponent<Button>().spriteState.disabledSprite;
            }
            else
            {
                m_VrayParameterBtn.GetComponent<Image>().sprite = m_CommonSprite;
            }
        }

        void InitPanelData()
        {
            // sun color
            m_SunColorImg.GetComponent<Image>().color = TSingleton<House>.Instance().UnrealSun.SunColor;
            // sun intensity
            m_SunIntensitySlider.minValue = DefaultProperty.MIN_LIGHT_INTENSITY;
            m_SunIntensitySlider.maxValue = DefaultProperty.MAX_LIGHT_INTENSITY;
            // Slider clamps the assigned value, so an intensity outside the DefaultProperty range
            // shows as the nearest bound.
            m_SunIntensitySlider.value = TSingleton<House>.Instance().UnrealSun.Intensity;
            // Intensity text uses one decimal, e.g. 3 shows as "3.0"; the angle below uses whole
            // degrees, e.g. 45.6 shows as "46".
            m_SunIntensityInputField.text = TSingleton<House>.Instance().UnrealSun.Intensity.ToString("f1");
            // sun Angle
            // sun angle max value = 90
            m_SunAngleSlider.maxValue = 90;
            // sun angle min value = 0
            m_SunAngleSlider.minValue = 0;
            m_SunAngleSlider.value = TSingleton<House>.Instance().UnrealSun.AngleX;
            m_SunAngleInputField.text = TSingleton<House>.Instance().UnrealSun.AngleX.ToString("f0");
        }

        void ClickCloseBtn(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().ShowSunLightEditPanelView(false);
        }

        void OnPanelColorClick(Color initColor)
        {
            // The parent handle owns the colour dialog.
            IntPtr hWnd = PcWindowsSetting.ParentHandle;
            Color32 col32 = initColor;
            // Packed with red in the low byte as 0x00BBGGRR; e.g. (255,128,0) gives 0x000080FF.
            uint color = (uint)((col32.r) | (col32.g << 8) | (col32.b << 16));

            uint nRGBResult = 0;
            if (Win32Wrapper.ColorDialog(hWnd, color, ref nRGBResult))
            {
                // Unpacks the dialog result in the same byte order, with alpha forced to 255.
                Color32 newColor = new Color32((byte)(nRGBResult & 0xFF), (byte)((nRGBResult & 0xFF00) >> 8), (byte)((nRGBResult & 0xFF0000) >> 16), 255);
                TSingleton<House>.Instance().UnrealSun.SunColor = newColor;
                ChangePanelColor(newColor);
            }
        }

        void ChangePanelColor(Color32 col)
        {
            m_SunColorImg.GetComponent<Image>().color = col;
        }

        void OnSunAngleSliderValueChanged(float value)
        {
            Floor floor = TSingleton<House>.Instance().GetCurrentFloor();
            TSingleton<House>.Instance().UnrealSun.AngleX = value;
            // The sun is placed from the new angle and the current floor's bound centre, converted
            // by CGMath.Vector2ToVector3 with 0.
            TSingleton<House>.Instance().UnrealSun.SetSun(value, CGMath.Vector2ToVector3(floor.GetBound().center, 0));
            m_SunAngleInputField.text = value.ToString("f0");
        }

        void OnSunAngleInputInputField(string value)
        {
            float val = 0;

            // Text that does not parse, or that lies outside the slider's 0..90 range, is replaced
            // by the sun's current angle; e.g. "120" reverts. An accepted value goes through the
            // slider, whose handler updates the sun and rewrites the text.
            if (!float.TryParse(value.ToString(), out val) || val > m_SunAngleSlider.maxValue || val < m_SunAngleSlider.minValue)
            {
                this.m_SunAngleInputField.text = TSingleton<House>.Instance().UnrealSun.AngleX.ToString("f0");
            }
            else
            {
                m_SunAngleSlider.value = val;
            }
        }

        void OnSunIntensitySliderValueChanged(float value)
        {
            TSingleton<House>.Instance().UnrealSun.Intensity = value;
            m_SunIntensityInputField.text = value.ToString("f1");
        }

        void OnSunIntensityInputField(string value)
        {
            float val = 0;

            // Same rule as the angle field, against the intensity slider's range; the restored
            // text here uses two decimals.
            if (!float.TryParse(value.ToString(), out val) || val > m_SunIntensitySlider.maxValue || val < m_SunIntensitySlider.minValue)
            {
                this.m_SunIntensityInputField.GetComponent<InputField>().text = TSingleton<House>.Instance().UnrealSun.Intensity.ToString("f2");
            }
            else
            {
                m_SunIntensitySlider.value = val;
            }
        }

        void SetPanelParameter(LightAppliedType type)
        {
            // The switch reads the floor's type directly rather than the type argument; any type
            // other than the two listed leaves the button as it is.
            switch(TSingleton<House>.Instance().GetCurrentFloor().CurrentLightAppliedType)
            {
                case LightAppliedType.AppliedRenderServer:
                    m_VrayParameterBtn.SetActive(false);
                    break;
                case LightAppliedType.Applied3dMaxVary:
                    m_VrayParameterBtn.SetActive(true);
                    // The sprite follows whatever state the web view already has.
                    ChangeBtnSprite(UIController.Instance().GetView<VrayLightSettingWebView>().IsVisible());
                    break;
                default:
                    break;
            }
        }

        #region IObserver

        public void OnNotify(object sender, ObservedEvent e)
        {
            // Notifications from senders other than an UnrealSun are ignored.
            UnrealSun sun = sender as UnrealSun;
            if(sun != null)
            {
                // Handlers are cleared so the widget writes below do not feed the values back into
                // the sun. Event types other than colour, intensity and angle change nothing.
                ClearListenerEvent();
                if(e as UnrealSunColorEvent != null)
                {
                    m_SunColorImg.GetComponent<Image>().color = sun.SunColor;
                }
                else if(e as UnrealSunIntensityEvent != null)
                {
                    this.m_SunIntensitySlider.value = sun.Intensity;
                    this.m_SunIntensityInputField.text = sun.Intensity.ToString("f1");
                }
                else if(e as UnrealSunAngleXEvent != null)
                {
                    this.m_SunAngleSlider.value = sun.AngleX;
                    this.m_SunAngleInputField.text = sun.AngleX.ToString("f0");
                }
                AddListenerEvent();
            }
        }
        #endregion

        void OnAttributeDown(GameObject obj)
        {
            if(TSingleton<House>.Instance().UnrealSun != null)
            {
                // Skipped when House has no sun.
                HSAction.ActionManager.Get(ActionType.AMT_Light2D).Begin<HSAction.UnSunAttributAction>(TSingleton<House>.Instance().UnrealSun);
            }
        }

        void OnAttributeUp(GameObject obj)
        {
            // End passes LightsEditView.UpdateRedoUndo as its callback.
            HSAction.ActionManager.Get(ActionType.AMT_Light2D).End(TSingleton<UIController>.Instance().GetView<LightsEditView>().UpdateRedoUndo);
        }

        public override bool OnLButtonDown(Vector3 pos)
        {
            // Left press tests the SidePanelItem's rect when one exists, else the panel's own
            // transform; returning true claims the click for the panel.
            if (ScreenPointTest(this.SidePanelItem != null ? this.SidePanelItem.GetComponent<RectTransform>() : m_objTransform, pos))
                return true;
            return false;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            // The other button handlers test only m_objTransform.
            if (ScreenPointTest(m_objTransform, pos))
                return true;
            return false;
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            if (ScreenPointTest(m_objTransform, pos))
                return true;
            return false;
        }

        public override bool OnRButtonUp(Vector3 pos)
        {
            if (ScreenPointTest(m_objTransform, pos))
                return true;
            return false;
        }
    }
}
