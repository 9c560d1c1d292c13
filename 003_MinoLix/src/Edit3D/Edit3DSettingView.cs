/*
 * Side-panel view for the 3D editor's settings. It holds the serialized UI references, hands them
 * to an Edit3DSettingPanel in PostInit, and refreshes that panel from the roam camera on every
 * show. It also owns the half-wall toggle's enabled state and faded label, and maps the held keys
 * Q and E to the camera height slider.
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
	internal class Edit3DSettingView : AbstractSidePanelViewPresenter
	{


		/// <summary>
		/// Created with the view; its fields stay null until PostInit copies the references in, and
		/// it is exposed through Get3DSettingPanleInstance.
		/// </summary>
		Edit3DSettingPanel m_Edit3DSettingPanel = new Edit3DSettingPanel();



		//开始对UI界面文件取值赋值
		//开始灯光维度赋值
		[SerializeField]
		private Slider m_TimeSlider;

		[SerializeField]
		private Text m_txtTime;
		//开始灯光维度赋值
		[SerializeField]
		private Slider m_SkyBrightnessSlider;

		//相机面板文本
		[SerializeField]
		public GameObject m_imageCameraHeightPanel;

		[SerializeField]
		public GameObject m_imageMoveSpeedPanel;

		[SerializeField]
		private GameObject m_txtCameraHeight;

		[SerializeField]
		private GameObject m_txtMoveSpeed;

		//影调Toggle
		[SerializeField]
		private Toggle m_ShowLightModelToggle;

		//显示半墙
		[SerializeField]
		private Toggle m_ShowHalfWallToggle;

		//半墙toggle文字
		[SerializeField]
		private Text m_ToggleLable;

		//相机移动速度
		[SerializeField]
		private Slider m_CameraSpeedSlider;

		//相机移动高度
		[SerializeField]
		private Slider m_CameraHeightSlider;

		//相机
		[SerializeField]
		private Text m_textCameraHeightLable;
		[SerializeField]
		private Text m_textMoveSpeedLable;

		//显示半墙文字
		[SerializeField]
		private Text m_textChangeAlphaLable1;
		[SerializeField]
		private Text m_textChangeAlphaLable2;

		[SerializeField]
		private Image m_sliderChangeAlphaCamera;
		[SerializeField]
		private Image m_sliderChangeAlphaSpeed;





		protected override void PostInit()
		{
			base.PostInit();
			// Every reference must be copied before the panel's PostInit below, which attaches
			// listeners to these controls and would fail on null fields.
			m_Edit3DSettingPanel.m_TimeSlider = m_TimeSlider;
			m_Edit3DSettingPanel.m_txtTime = m_txtTime;
			m_Edit3DSettingPanel.m_SkyBrightnessSlider = m_SkyBrightnessSlider;
			m_Edit3DSettingPanel.m_txtCameraHeight = m_txtCameraHeight;
			m_Edit3DSettingPanel.m_txtMoveSpeed = m_txtMoveSpeed;
			m_Edit3DSettingPanel.m_ShowLightModelToggle = m_ShowLightModelToggle;
			m_Edit3DSettingPanel.m_ShowHalfWallToggle = m_ShowHalfWallToggle;
			m_Edit3DSettingPanel.m_CameraSpeedSlide = m_CameraSpeedSlider;
			m_Edit3DSettingPanel.m_CameraHeightSlide = m_CameraHeightSlider;
			
			m_Edit3DSettingPanel.m_imageCameraHeightPanel = m_imageCameraHeightPanel;
			m_Edit3DSettingPanel.m_imageMoveSpeedPanel = m_imageMoveSpeedPanel;

			m_Edit3DSettingPanel.m_textCameraHeightLable = m_textCameraHeightLable;
			m_Edit3DSettingPanel.m_textMoveSpeedLable = m_textMoveSpeedLable;
			m_Edit3DSettingPanel.m_textChangeAlphaLable1 = m_textChangeAlphaLable1;
			m_Edit3DSettingPanel.m_textChangeAlphaLable2 = m_textChangeAlphaLable2;
			m_Edit3DSettingPanel.m_sliderChangeAlphaCamera = m_sliderChangeAlphaCamera;
			m_Edit3DSettingPanel.m_sliderChangeAlphaSpeed = m_sliderChangeAlphaSpeed;
			m_Edit3DSettingPanel.PostInit();
		}
		protected override void OnShow()
		{
			base.OnShow();
			m_Edit3DSettingPanel.InitUI();
		}

		public Edit3DSettingPanel Get3DSettingPanleInstance()
		{
			return m_Edit3DSettingPanel;
		}

		//加载模型，加载完毕显示搬面
		public void LoadHalfWall()
		{
			// The toggle is made usable first; the half wall is shown only if the toggle was
			// already on.
			OpenToggleState();
			if (m_ShowHalfWallToggle.isOn)
			{
				TSingleton<House>.Instance().ShowHalfWall(true);
			}
		}

		public void ReloadHalfWall()
		{
			// The half wall is hidden before CloseToggleState clears the toggle, since isOn would
			// already be false afterwards.
			if (m_ShowHalfWallToggle.isOn)
			{
				TSingleton<House>.Instance().ShowHalfWall(false);
			}
			CloseToggleState();

		}

		public void OpenToggleState()
		{
			m_ShowHalfWallToggle.interactable = true;
			Color HalfAlpha = m_ToggleLable.color;
			HalfAlpha.a = 1f;
			m_ToggleLable.color = HalfAlpha;
		}

		public void CloseToggleState()
		{
			// isOn is cleared before interactable is turned off, and the label fades to 30 percent
			// alpha; OpenToggleState restores it to full.
			m_ShowHalfWallToggle.isOn = false;
			m_ShowHalfWallToggle.interactable = false;
			Color HalfAlpha = m_ToggleLable.color;
			HalfAlpha.a = 0.3f;
			m_ToggleLable.color = HalfAlpha;
		}

		//控制改变移动镜头高度
		public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
		{

			if (key == KeyCode.Q)
			{
				// Each call moves the height by 0.5 percent of the slider's maximum, so with a
				// maximum of 3 one call moves 0.015 and 200 calls cross the full range. Q raises
				// and E lowers, the slider clamps at its ends, and the change reaches the camera
				// through the panel's slider listener.
				m_CameraHeightSlider.value += m_CameraHeightSlider.maxValue * 0.005f;
			}
			else if (key == KeyCode.E)
			{
				m_CameraHeightSlider.value -= m_CameraHeightSlider.maxValue * 0.005f;
			}
			// Every key, including Q and E, also goes to the base handler, and its result is
			// returned.
			return base.OnKeyHold(key, eKeyStat);
		}

	}
}
