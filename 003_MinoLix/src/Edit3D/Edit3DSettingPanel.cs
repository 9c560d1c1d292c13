/*
 * Wires the 3D editor's settings controls to the roam camera, the render settings and House. The
 * controls are the time and sky-brightness sliders, the light and half-wall toggles, and camera
 * height and speed given by slider or text field. The UI fields are assigned from outside before
 * PostInit, which attaches listeners; InitUI then loads the roam camera's current values. For each
 * camera value the text field and the slider feed each other: a typed value moves the slider, and
 * a slider change applies to the camera and rewrites the text. The camera handlers act only while
 * the current camera is a RoamCamera.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Game.HouseManager;
using MinoLix.Game;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.Core;
using MinoLix.Game.Event;
using MinoLix.CameraMgr;

namespace MinoLix.Edit3D
{
    internal class Edit3DSettingPanel
    {
        private Color32 colUsedText = new Color32(51, 51, 51, 255);
        /// <summary>
        /// Disabled text keeps its colour but drops alpha to 76 of 255, about 30 percent.
        /// </summary>
        private Color32 colUnUsedText = new Color32(51, 51, 51, 76);

        private Color32 colUsedImage = new Color32(251, 207, 132, 255);
        /// <summary>
        /// Disabled slider images drop alpha to 141 of 255, about 55 percent.
        /// </summary>
        private Color32 colUnUsedImage = new Color32(251, 207, 132, 141);

        //开始灯光维度赋值
        public Slider m_TimeSlider;

        public Text m_txtTime;

        public Slider m_SkyBrightnessSlider;

        //相机面板文本
        public GameObject m_imageCameraHeightPanel;

        public GameObject m_imageMoveSpeedPanel;

        public GameObject m_txtCameraHeight;

        public GameObject m_txtMoveSpeed;

        public Toggle m_ShowLightModelToggle;

        public Toggle m_ShowHalfWallToggle;

        public Slider m_CameraSpeedSlide;

        public Slider m_CameraHeightSlide;

        public GameObject[] m_StateBtn;

        public Text m_textCameraHeightLable;
        public Text m_textMoveSpeedLable;
        public Text m_textChangeAlphaLable1;
        public Text m_textChangeAlphaLable2;

        public Image m_sliderChangeAlphaCamera;
        public Image m_sliderChangeAlphaSpeed;




        public void PostInit()
        {

            UIEventListener.AddInputOnEndEdit(m_txtCameraHeight, OnSetCameraHeightText);
            UIEventListener.AddInputOnEndEdit(m_txtMoveSpeed, OnSetMoveSpeedText);

            m_TimeSlider.onValueChanged.AddListener((float a) =>
            {
                TimeValueChangeCheck();
            });

            // The range is set before the value, so the starting ambient red channel is clamped
            // into 0.3 to 1.0. The listener is added afterwards, so this first assignment doesn't
            // rewrite the ambient light.
            m_SkyBrightnessSlider.wholeNumbers = false;
            m_SkyBrightnessSlider.minValue = 0.3f;
            m_SkyBrightnessSlider.maxValue = 1.0f;
            m_SkyBrightnessSlider.value = RenderSettings.ambientLight.r;

            m_SkyBrightnessSlider.onValueChanged.AddListener((float a) =>
            {
                SkyBrightnessValueChangeCheck();
            });

            //影调面板
            UIEventListener.Get(m_ShowLightModelToggle.gameObject).onClick = ShowLightModel;

            //半墙显示
            UIEventListener.Get(m_ShowHalfWallToggle.gameObject).onClick = ShowHalfWall;

            //Camera Speed
            m_CameraSpeedSlide.onValueChanged.AddListener(OnCameraSpeedSliderValueChanged);

            //Camera Height
            m_CameraHeightSlide.onValueChanged.AddListener(OnCameraHeightSliderValueChanged);

        }

        /// <summary>
        /// Sets the toggle and the global light flag together from code rather than from a click.
        /// </summary>
        public void UpdateLightModelState(bool isShow)
        {
            m_ShowLightModelToggle.isOn = isShow;
            SpawnManager.GlobalShowLight = isShow;
        }
        public void InitUI()
        {
            // Reads the ROAM controller directly rather than the current camera.
            RoamCamera rc = TSingleton<CameraManager>.Instance().GetCtrl(CameraState.ROAM) as RoamCamera;
            if (rc != null)
            {
                SetCameraHeightText(rc.GetCameraHeight());
                SetMoveSpeedText(rc.m_MoveSpeed);
                Floor floor = TSingleton<House>.Instance().GetCurrentFloor();
                // The height slider is bounded by the current floor's height. The maximum is set
                // before the value, so a height above the old maximum isn't clamped.
                m_CameraHeightSlide.maxValue = floor.GetHeight();
                m_CameraHeightSlide.value = rc.GetCameraHeight();
            }


        }


        public void SetCameraHeightText(float fHeight)
        {
            m_txtCameraHeight.GetComponent<EmInputField>().SetText(fHeight);

        }

        public void SetMoveSpeedText(float fSpeed)
        {
            m_txtMoveSpeed.GetComponent<EmInputField>().SetText(fSpeed);
        }

        /// <summary>
        /// Turns the camera height and speed panels, input fields and sliders on or off together.
        /// It also switches the labels, the slider images and each field's child named Text to the
        /// used or faded colours; Find returns null if that child is named differently.
        /// </summary>
        public void EnableCameraInput(bool bEnable)
        {
            m_imageCameraHeightPanel.GetComponent<Image>().enabled = bEnable;
            m_imageMoveSpeedPanel.GetComponent<Image>().enabled = bEnable;

            m_txtCameraHeight.GetComponent<InputField>().enabled = bEnable;
            m_txtMoveSpeed.GetComponent<InputField>().enabled = bEnable;

            m_CameraSpeedSlide.interactable = bEnable;
            m_CameraHeightSlide.interactable = bEnable;

            if (bEnable)
            {
                m_textMoveSpeedLable.color = colUsedText;
                m_textCameraHeightLable.color = colUsedText;
                m_textChangeAlphaLable1.color = colUsedText;
                m_textChangeAlphaLable2.color = colUsedText;
                m_sliderChangeAlphaCamera.color = colUsedImage;
                m_sliderChangeAlphaSpeed.color = colUsedImage;
                m_txtCameraHeight.transform.Find("Text").GetComponent<Text>().color = colUsedText;
                m_txtMoveSpeed.transform.Find("Text").GetComponent<Text>().color = colUsedText;

            }
            else
            {
                m_textMoveSpeedLable.color = colUnUsedText;
                m_textCameraHeightLable.color = colUnUsedText;
                m_textChangeAlphaLable1.color = colUnUsedText;
                m_textChangeAlphaLable2.color = colUnUsedText;
                m_sliderChangeAlphaCamera.color = colUnUsedImage;
                m_sliderChangeAlphaSpeed.color = colUnUsedImage;
                m_txtCameraHeight.transform.Find("Text").GetComponent<Text>().color = colUnUsedText;
                m_txtMoveSpeed.transform.Find("Text").GetComponent<Text>().color = colUnUsedText;
            }

        }

        void TimeValueChangeCheck()
        {
            // Only mirrors the slider value into the label.
            m_txtTime.GetComponent<Text>().text = m_TimeSlider.value.ToString();
        }

        void SkyBrightnessValueChangeCheck()
        {
            float value = m_SkyBrightnessSlider.value;
            // Brightness is applied as a grey ambient colour, so 0.6 gives RGB 0.6, 0.6, 0.6 with
            // full alpha.
            RenderSettings.ambientLight = new Color(value, value, value, 1f);
        }


        //将文本输入框输入的值作用到相机
        void OnSetCameraHeightText(string strValue)
        {
            RoamCamera rc = TSingleton<CameraManager>.Instance().Current as RoamCamera;
            if (rc != null)
            {
                float fValue = 0;
                float cameraHeightTemp = TSingleton<House>.Instance().GetCurrentFloor().GetHeight();
                // Typed heights are in display units, whose limit is the floor height times
                // UNIT_RATIO. Unparsable text, or a value more than 0.001 above that limit, is
                // refused with a message quoting the floor height, and the field is reset to the
                // camera's height.
                if (!float.TryParse(strValue.ToString(), out fValue) || fValue - (cameraHeightTemp * DefaultProperty.UNIT_RATIO) > 0.001f)
                {
                    TSingleton<UIHelper>.Instance().LogMessage("相机高度范围为 0m - " + cameraHeightTemp + "m", HUD.MessageColor.Black);
                    //还原文本内容是为了能居中
                    SetCameraHeightText(rc.GetCameraHeight());
                    return;
                }

                // Dividing by UNIT_RATIO converts back to camera units. When the slider value
                // changes, OnCameraHeightSliderValueChanged fires, applies the height again and
                // rewrites the text.
                float fTempValue = fValue / DefaultProperty.UNIT_RATIO;
                rc.SetCameraHeight(fTempValue);
                m_CameraHeightSlide.value = fTempValue;
            }
        }

        void OnSetMoveSpeedText(string strValue)
        {
            RoamCamera rc = TSingleton<CameraManager>.Instance().Current as RoamCamera;
            if (rc != null)
            {
                float fValue = 0;
                // Speed text must parse and lie within the slider's min and max scaled by
                // UNIT_RATIO; otherwise the field is reset to the camera's current speed.
                if (!float.TryParse(strValue.ToString(), out fValue) || fValue > m_CameraSpeedSlide.maxValue * DefaultProperty.UNIT_RATIO || fValue < m_CameraSpeedSlide.minValue * DefaultProperty.UNIT_RATIO)
                {
                    //还原文本内容是为了能居中
                    SetMoveSpeedText(rc.m_MoveSpeed);
                    return;
                }
                float fTempValue = fValue / DefaultProperty.UNIT_RATIO;
                rc.m_MoveSpeed = fTempValue;
                // As with height, a change in the slider value raises
                // OnCameraSpeedSliderValueChanged, which sets the same speed and rewrites the
                // text.
                m_CameraSpeedSlide.value = fTempValue;
            }
        }

        void ShowLightModel(GameObject obj)
        {
            SpawnManager.GlobalShowLight = m_ShowLightModelToggle.isOn;
        }

        /// <summary>
        /// Same effect as the toggle's click handler, but callable without a click.
        /// </summary>
        public void ShowLights()
        {
            SpawnManager.GlobalShowLight = m_ShowLightModelToggle.isOn;
        }


        void ShowHalfWall(GameObject obj)
        {
            // Clicks are ignored while the toggle isn't interactable; Edit3DSettingView switches
            // that through OpenToggleState and CloseToggleState.
            if (m_ShowHalfWallToggle.interactable)
            {
                TSingleton<House>.Instance().ShowHalfWall(m_ShowHalfWallToggle.isOn);
            }
        }



        void OnCameraSpeedSliderValueChanged(float value)
        {
            RoamCamera rc = TSingleton<CameraManager>.Instance().Current as RoamCamera;
            if (rc != null)
            {
                rc.m_MoveSpeed = value;
                SetMoveSpeedText(rc.m_MoveSpeed);
            }
        }


        void OnCameraHeightSliderValueChanged(float value)
        {
            RoamCamera rc = TSingleton<CameraManager>.Instance().Current as RoamCamera;
            if (rc != null)
            {
                rc.SetCameraHeight(value);
                // Slider values go to the camera directly, and the text is refreshed from
                // GetCameraHeight rather than from the slider value, so it shows what the camera
                // actually holds.
                SetCameraHeightText(rc.GetCameraHeight());
            }
        }
    }
}
