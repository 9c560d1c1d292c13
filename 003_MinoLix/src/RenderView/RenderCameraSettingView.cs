/*
 * A side panel for render camera settings. It keeps two height sliders, a height input field and
 * an FOV slider in step. Each height change goes to the roam camera or to the selected camera
 * flag. Switching between roam, overlook and top-view rendering sets which sub-panels are shown,
 * records the camera type and requests an async state change. The views it works with are fetched
 * in OnShow, so handlers that use them depend on the panel having been shown. The current roam
 * camera pose can be saved into the house's list of camera visuals.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.UIMgr;
using MinoLix.CameraMgr;
using MinoLix.Tool;
using MinoLix.Game.HouseManager;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.Core;
using System.Linq;
using MinoLix.Exporter;
using MinoLix.WebPage;

namespace MinoLix.RenderView
{
    internal class RenderCameraSettingView : AbstractSidePanelViewPresenter
    {
        [SerializeField]
        Slider m_camrHeightSimpleSlider;

        [SerializeField]
        Slider m_camrHeightSlider;

        [SerializeField]
        Slider m_SliderCameraFov;

        [SerializeField]
        InputField m_camrHeightInput;

        [SerializeField]
        Text m_topMaxTxt;

        [SerializeField]
        GameObject m_cameraSettingPanel;
        [SerializeField]
        GameObject m_CameraFovPanel;

        [SerializeField]
        GameObject m_cameraPanel;

        [SerializeField]
        GameObject[] m_panoramaButtons;

        [SerializeField]
        Button m_loadCamrAngleBtn;

        [SerializeField]
        Button m_saveCamrAngleBtn;

        [SerializeField]
        GameObject m_EyesViewBtn;

        [SerializeField]
        GameObject m_StandardViewBtn;

        [SerializeField]
        GameObject m_WideViewBtn;

        [SerializeField]
        GameObject m_cameraAnglePanel;

        [SerializeField]
        GameObject m_cameraPanoramaPanel;

        [SerializeField]
        GameObject m_standRulerObj;

        public GameObject[] PanoramaButtons
        {
            get { return m_panoramaButtons; }
        }

        public Slider SliderCameraFov
        {
            get
            {
                return m_SliderCameraFov;
                    
            }
        }
        Vector3 m_cameraSettingPos;

        RenderTaskPanelView m_renderTaskView;
        RenderIn3DView m_renderIn3DView;
        VrayRendingSettingWebView m_VrayRenderSettingWebView;
        protected override void PostInit()
        {
            base.PostInit();
            // Registers the three panorama buttons with ButtonSelected, which later highlights one
            // and reports which are selected.
            TSingleton<ButtonSelected>.Instance().AddButtonGroupSpriteCatch(m_panoramaButtons);          
            UIEventListener.AddSliderOnValueChanged(m_camrHeightSimpleSlider.gameObject, OnSimpleHeightSliderChange);
            UIEventListener.AddSliderOnValueChanged(m_camrHeightSlider.gameObject, OnHeightSliderChanged);
            UIEventListener.AddInputOnEndEdit(m_camrHeightInput.gameObject, OnInputCamrHeight);
            UIEventListener.AddSliderOnValueChanged(m_SliderCameraFov.gameObject, OnWideFileValueChange);

            // All three buttons share one handler, which finds the index by comparing the clicked
            // object.
            UIEventListener.Get(m_panoramaButtons[0]).onClick = OnClickPanoramaButton;
            UIEventListener.Get(m_panoramaButtons[1]).onClick = OnClickPanoramaButton;
            UIEventListener.Get(m_panoramaButtons[2]).onClick = OnClickPanoramaButton;

            UIEventListener.Get(m_loadCamrAngleBtn.gameObject).onClick = OnClickLoadCamrAngle;
            UIEventListener.Get(m_saveCamrAngleBtn.gameObject).onClick = OnClickSaveCamrAngle;

            UIEventListener.Get(m_EyesViewBtn).onClick = OnClickEyesView;
            UIEventListener.Get(m_StandardViewBtn).onClick = OnClickStandardView;
            UIEventListener.Get(m_WideViewBtn).onClick = OnClickWideView;
        }
        protected override void OnShow()
        {
            base.OnShow();

            // Fetched on every show; InitRoamView, InitTopView and SwitchCameraSettingPanel depend
            // on these references.
            m_renderTaskView = MinoLix.Core.TSingleton<UIController>.Instance().GetView<RenderTaskPanelView>();
            m_renderIn3DView = MinoLix.Core.TSingleton<UIController>.Instance().GetView<RenderIn3DView>();
            m_VrayRenderSettingWebView = MinoLix.Core.TSingleton<UIController>.Instance().GetView<VrayRendingSettingWebView>();
            TSingleton<ButtonSelected>.Instance().SetButtonImgHighLight(m_panoramaButtons, 0, true);

            // Runs before the mode setup so the sliders' maxValue matches the floor height before
            // InitRoamView or InitTopView assigns a height, since a slider clamps to its maximum.
            InitCameraHeightUI();

            var ctrl = CameraManager.Instance().Current;
            if (ctrl is RoamCamera)
            {
                InitRoamView();
            }
            else if (ctrl is TopViewCamera)
            {
                InitTopView();
            }
            else if (ctrl is OverlookCamera)
            {
                InitOverlookView();
            }
        }



        /// <summary>
        /// Returns true only when the panel is visible and the screen point falls inside its
        /// rectangle.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            if (m_cameraSettingPanel.gameObject.activeSelf)
            {
                if (ScreenPointTest(m_cameraSettingPanel.GetComponent<RectTransform>(), pos))
                {
                    return true;
                }
            }
            return false;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            if (m_cameraSettingPanel.gameObject.activeSelf)
            {
                if (ScreenPointTest(m_cameraSettingPanel.GetComponent<RectTransform>(), pos))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Index 0 is roam, 1 is overlook and 2 is top view; any other index changes no panel but
        /// still copies the current camera type below.
        /// </summary>
        public void SwitchCameraSettingPanel(int index)
        {
            switch (index)
            {
                case 0:
                    InitRoamView();
                    break;
                case 1:
                    InitOverlookView();
                    break;
                case 2:
                    InitTopView();
                    break;
                default:
                    break;
            }

            // Copies the camera type that the Init call just set on the task view, then reloads
            // the settings web view so it shows the new type.
            TSingleton<VrayRenderSetting>.Instance().CameraType = m_renderTaskView.CameraType;
            if (m_VrayRenderSettingWebView.IsVisible())
            {
                m_VrayRenderSettingWebView.ReloadUrl();
            }
        }


        void InitRoamView()
        {
            m_renderIn3DView.InTopView = false;
            m_renderTaskView.CameraType = ECameraType.Roam;
            var renderCamCtrl = CameraManager.Instance().GetCtrl(CameraState.ePerspectiveView) as RoamCamera;
            // The slider is loaded from the perspective camera controller's current height, so the
            // panel opens at the camera's real height.
            float camerHeight = renderCamCtrl.GetCameraHeight();
            m_cameraSettingPanel.SetActive(true);
            m_camrHeightSimpleSlider.value = camerHeight;

            m_cameraPanel.SetActive(true);
            m_cameraAnglePanel.SetActive(true);
            m_cameraPanoramaPanel.SetActive(false);
            m_CameraFovPanel.SetActive(true);
            // Roam mode shows the angle and FOV panels, so it uses a taller panel than top view.
            SetSize(new Vector2(230, 401));
        }

        void InitTopView()
        {
            m_renderIn3DView.InTopView = true;
            m_renderTaskView.CameraType = ECameraType.TopView;
            var flag = RenderCameraFlagMgr.Instance().GetSelectedFlag();
            // With no flag selected, the slider keeps its previous value.
            if (flag != null) m_camrHeightSimpleSlider.value = flag.CameraHeight;
            m_cameraPanel.SetActive(true);
            m_cameraSettingPanel.SetActive(true);
            m_cameraAnglePanel.SetActive(false);
            m_cameraPanoramaPanel.SetActive(true);
            m_CameraFovPanel.SetActive(false);
            m_cameraPanoramaPanel.SetActive(true);
            SetSize(new Vector2(230, 329));
        }

        /// <summary>
        /// Overlook mode only records the mode; the panels are left as they were.
        /// </summary>
        void InitOverlookView()
        {
            m_renderIn3DView.InTopView = false;
            m_renderTaskView.CameraType = ECameraType.OverLook;
        }

        public void InitCameraHeightUI()
        {
            InitUIMaxValue();
            // 1.4 is the same standing height that InitUIMaxValue places the ruler marker at.
            m_camrHeightSlider.value = 1.4f;
            m_camrHeightInput.text = m_camrHeightSimpleSlider.value.ToString("f3");
        }

        public void InitUIMaxValue()
        {
            float h = TSingleton<House>.Instance().GetCurrentFloor().GetHeight();
            m_topMaxTxt.text = h.ToString("f1");

            // The marker sits at 1.4 as a share of the floor height, scaled to the ruler's parent
            // height: for a floor 2.8 high and a 200 unit tall layout, standH is 100.
            float fLayoutH = m_standRulerObj.transform.parent.GetComponent<RectTransform>().rect.height;
            float standH = ((1.4f) / h) * fLayoutH;
            var stand = m_standRulerObj.transform.localPosition;
            m_standRulerObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(stand.x, standH);
            m_camrHeightSimpleSlider.maxValue = h;
            m_camrHeightSlider.maxValue = h;
        }

        void OnClickEyesView(GameObject obj)
        {
            // Preset FOV values; setting the slider fires OnWideFileValueChange, which applies the
            // value.
            m_SliderCameraFov.value = 60;
        }

        void OnClickStandardView(GameObject obj)
        {
            m_SliderCameraFov.value = 75;
        }

        void OnClickWideView(GameObject obj)
        {
            m_SliderCameraFov.value = 88;
        }

        public void OnClickRenderRoam()
        {
            // Roam and overlook hide the flags, while panorama keeps them because top view edits
            // them.
            RenderCameraFlagMgr.Instance().HideAllCameraFlag();
            SwitchCameraSettingPanel(0);

            SwitchToPerspective();
            TSingleton<UIHelper>.Instance().ShowRenderCameraSettingView(true);
        }

        public void OnClickRenderOverLook()
        {
            RenderCameraFlagMgr.Instance().HideAllCameraFlag();
            SwitchCameraSettingPanel(1);

            SwitchToOverLook();
            TSingleton<UIHelper>.Instance().ShowRenderCameraSettingView(false);
        }

        public void OnClickRenderPanorama()
        {
            SwitchCameraSettingPanel(2);
            SwitchToTopView();
            TSingleton<UIHelper>.Instance().ShowRenderCameraSettingView(true);
        }

        void SwitchToOverLook()
        {
            TSingleton<MinoLix.Game.State.StateManager>.Instance().GotoStateAsync(typeof(Render_OverlookState), null);
        }

        void SwitchToPerspective(bool IsCalculatePos = false)
        {
            TSingleton<MinoLix.Game.State.StateManager>.Instance().GotoStateAsync(typeof(Render_RoamState), null);
        }

        void SwitchToTopView()
        {
            TSingleton<MinoLix.Game.State.StateManager>.Instance().GotoStateAsync(typeof(Render_TopView), null);
        }

        void OnClickSaveCamrAngle(GameObject obj)
        {
            var curState = TSingleton<MinoLix.Game.State.StateManager>.Instance().GetCurState();
            if (!(curState is Render_RoamState))
                return;

            RoamCamera cmctrl = CameraManager.Instance().GetCtrl(CameraState.ePerspectiveView) as RoamCamera;
            var cam = cmctrl.GetCamera();
            CameraVisualStruct visual = new CameraVisualStruct();
            visual.Rotation = cam.transform.rotation;
            visual.Fov = cam.fieldOfView;
            visual.CamrPosition = cam.transform.position;
            visual.CharaterPosition = cmctrl.Character.transform.position;
            visual.ViewPort = cam.rect;
            visual.CameraType = ECameraType.Roam;
            visual.Level = m_renderTaskView.GetRenderLevel();

            TSingleton<House>.Instance().CameraVisualDatas.Add(visual);
            m_renderIn3DView.SaveVisual = true;
            TSingleton<UIHelper>.Instance().LogMessage("视角保存成功！", MinoLix.HUD.MessageColor.Black);
        }

        void OnClickLoadCamrAngle(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().ShowCameraVisualView(true);
        }

        void OnClickPanoramaButton(GameObject obj)
        {
            int index = 0;
            // An object that matches no button leaves index at 0.
            for (int i = 0; i < m_panoramaButtons.Length; ++i)
            {
                if (obj == m_panoramaButtons[i])
                {
                    index = i;
                    break;
                }
            }
            var selects = TSingleton<ButtonSelected>.Instance().GetCurrentSelecteds(m_panoramaButtons);
            // Buttons for inactive flags do nothing; for an active flag the highlight toggles and
            // the flag is selected.
            if (RenderCameraFlagMgr.Instance().GetCameraFlags()[index].IsAvtive)
            {
                if (selects.Contains(index))
                {
                    TSingleton<ButtonSelected>.Instance().SetButtonImgNormal(m_panoramaButtons, index);
                }
                else
                {
                    TSingleton<ButtonSelected>.Instance().SetButtonImgHighLight(m_panoramaButtons, index, true);
                }
                RenderCameraFlagMgr.Instance().SelectFlag(index);
            }
        }
        void OnWideFileValueChange(float fValue)
        {
            // Applies the FOV to the roam camera and mirrors it into the settings view's own FOV
            // slider.
            TSingleton<CameraManager>.Instance().UpdateRoamCameraFOV(fValue);

            TSingleton<UIController>.Instance().GetView<MinoLix.Setting.SettingView>().UpdateCameraSliderFov(fValue);
        }
        void OnSimpleHeightSliderChange(float fValue)
        {
            float height = fValue;
            OnCameraHeightUpdate(height);
            // Listeners are taken off the other slider while its value is set and then put back,
            // so OnHeightSliderChanged doesn't run again and apply the same height twice.
            m_camrHeightSlider.onValueChanged.RemoveAllListeners();
            m_camrHeightSlider.value = fValue;
            UIEventListener.AddSliderOnValueChanged(m_camrHeightSlider.gameObject, OnHeightSliderChanged);
        }

        void OnHeightSliderChanged(float fValue)
        {
            float height = fValue;
            OnCameraHeightUpdate(height);
            // Same guard in the other direction, so the two sliders don't keep updating each
            // other.
            m_camrHeightSimpleSlider.onValueChanged.RemoveAllListeners();
            m_camrHeightSimpleSlider.value = fValue;
            UIEventListener.AddSliderOnValueChanged(m_camrHeightSimpleSlider.gameObject, OnSimpleHeightSliderChange);
        }

        /// <summary>
        /// Writes the height to the input with three decimals, then applies it to the roam camera,
        /// and also to the selected flag if the view is in top view; both checks are done by the
        /// methods called.
        /// </summary>
        void OnCameraHeightUpdate(float height)
        {
            m_camrHeightInput.text = (height).ToString("f3");
            var floor = TSingleton<House>.Instance().GetCurrentFloor();
            OnCameraObjHeightUpdate(height);
            OnCameraFlagHeightUpdate(height);
        }

        void OnCameraObjHeightUpdate(float height)
        {
            if (CameraManager.Instance().Current is RoamCamera)
                SetRoamCameraHeight(height);
        }

        void OnCameraFlagHeightUpdate(float height)
        {
            if (m_renderIn3DView.InTopView)
            {
                if (RenderCameraFlagMgr.Instance().GetSelectedFlag() != null)
                    RenderCameraFlagMgr.Instance().GetSelectedFlag().CameraHeight = height;
            }
        }

        void OnInputCamrHeight(string value)
        {
            float height;
            if (!float.TryParse(value, out height))
                return;
            float maxHeight = TSingleton<House>.Instance().GetCurrentFloor().GetHeight();
            // Clamped to the range from 0 to the floor height: with a floor 2.8 high, an input of
            // 5 becomes 2.8 and one of -1 becomes 0.
            if (height < 0)
            {
                height = 0;
            }
            else if (height > maxHeight)
            {
                height = maxHeight;
            }
            // Setting the slider runs OnSimpleHeightSliderChange, which applies the height and
            // rewrites the input with three decimals.
            m_camrHeightSimpleSlider.value = height;
        }

        void SetRoamCameraHeight(float fValue)
        {
            RoamCamera cmctrl = CameraManager.Instance().GetCtrl(CameraState.ePerspectiveView) as RoamCamera;
            // Returns without effect when the perspective controller isn't a RoamCamera.
            if (cmctrl == null)
                return;
            cmctrl.SetCameraHeight(fValue);
        }

        public void UpdateRoamCamera(float height, float fov)
        {
            // The absolute height becomes a height above the floor that contains it, before it is
            // shown.
            float releatedHeight = GetReleatedFloorHeight(height);
            m_camrHeightInput.text = releatedHeight.ToString("f2");
            m_camrHeightSimpleSlider.value = releatedHeight;
            var camerCtrl = CameraManager.Instance().GetCtrl(CameraState.ePerspectiveView) as RoamCamera;
            // The value becomes the angle that spans tan(fov/2)·aspect, the horizontal angle for a
            // vertical fov. With fov 60 and aspect 16/9, tan 30° × 1.778 is about 1.026, giving
            // about 91.5 degrees.
            var newFov = Mathf.Atan(Mathf.Tan(fov * Mathf.Deg2Rad * 0.5f) * camerCtrl.GetCamera().aspect) * 2 * Mathf.Rad2Deg;
            m_SliderCameraFov.value = newFov;
        }

        public void UpdateRoamCameraFov(float fov)
        {
            // The handler is swapped out while the value is set, so an FOV coming from outside
            // isn't pushed back to the camera manager and settings view.
            UIEventListener.AddSliderOnValueChanged(m_SliderCameraFov.gameObject, null);
            m_SliderCameraFov.value = fov;
            UIEventListener.AddSliderOnValueChanged(m_SliderCameraFov.gameObject, OnWideFileValueChange);
        }

        public void OnSelectCameraFlag(CameraFlag flag)
        {
            m_cameraPanel.SetActive(true);
            // Called by RenderCameraFlagMgr when a flag is selected. Setting the slider also runs
            // the height handlers, which write this height back to the selected flag in top view.
            m_camrHeightSimpleSlider.value = flag.CameraHeight;
        }

        /// <summary>
        /// Floors 0 to 2.8 and 2.8 to 5.8: a height of 4.0 matches the second floor and returns
        /// 1.2. A height of 2.8 matches the first floor within the 0.001 tolerance and stays 2.8. A
        /// height outside every floor is returned unchanged.
        /// </summary>
        float GetReleatedFloorHeight(float fHeight)
        {
            var floors = MinoLix.Core.TSingleton<MinoLix.Game.HouseManager.House>.Instance().GetFloors();
            for (int i = 0; i < floors.Count; i++)
            {
                Floor floor = floors[i];
                float from = floor.GetStartHeight();
                float height = floor.GetHeight();
                if (fHeight > from - 0.001f && fHeight < from + height + 0.001f)
                    return fHeight - from;
            }
            return fHeight;
        }

        public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
        {
            if (key == KeyCode.Q)
            {
                // Each held Q or E step moves 0.5% of the slider's range, so 0.014 for a floor 2.8
                // high. The slider clamps the result and its change handler applies it.
                m_camrHeightSlider.value += m_camrHeightSlider.maxValue * 0.005f;
            }
            else if (key == KeyCode.E)
            {
                m_camrHeightSlider.value -= m_camrHeightSlider.maxValue * 0.005f;
            }
            return base.OnKeyHold(key, eKeyStat);
        }
    }
}
