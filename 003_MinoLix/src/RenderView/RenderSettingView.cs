/*
 * Side panel for render quality. The high and low toggles apply the matching VrayRenderSetting
 * preset when switched on, and a custom toggle enables the button that opens the Vray settings web
 * view. On each show, the panel adapts to the current floor's light type. For AppliedRenderServer,
 * custom is turned off with low as the fallback, custom is disabled and the panel loses 75 units
 * of height. For Applied3dMaxVary, custom is available and the settings button follows it.
 */
using MinoLix.Core;
using MinoLix.Network;
using MinoLix.UIMgr;
using MinoLix.CameraMgr;
using MinoLix.Tool;
using MinoLix.Game;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.Game.RightMenu;
using MinoLix.Game.HouseManager;

using MinoLix.HSAction;
using UnityEngine.UI;
using UnityEngine;
using MinoLix.Edit3D;
using MinoLix.Exporter;

namespace MinoLix.RenderView
{
    class RenderSettingView : AbstractSidePanelViewPresenter
    {
        [SerializeField]
        private Button m_vraySettingBtn = null;
        [SerializeField]
        private Toggle m_vraySettingCustomBtn = null;


        [SerializeField]
        private Toggle m_HighSettingBtn = null;
        [SerializeField]
        private Toggle m_LowSettingBtn = null;

        //出图尺寸
        [SerializeField]
        private Toggle[] m_resolutionTgls = null;
        public Toggle[] ResolutionTgls
        {
            get {
                return m_resolutionTgls;
            }
        }

        /// <summary>
        /// Captured once in PostInit as the full size. Each show sizes from it rather than from the
        /// current size, so repeated shows do not shrink the panel further.
        /// </summary>
        private Vector2 m_panelSize = Vector2.zero;



        protected override void PostInit()
        {
			base.PostInit();
            UIEventListener.Get(m_vraySettingBtn.gameObject).onClick = ClickVraySetting;
            UIEventListener.Get(m_vraySettingCustomBtn.gameObject).onClick = ClickCustomBtn;
            // The custom toggle is handled both on click and on value change, and both paths only
            // sync the settings button.
            m_vraySettingCustomBtn.onValueChanged.AddListener(CustomVarySettingChange);
            m_HighSettingBtn.onValueChanged.AddListener(HighSettingChange);
            m_LowSettingBtn.onValueChanged.AddListener(LowSettingChange);

            m_panelSize = GetSize();
        }

        protected override void OnShow()
        {
            base.OnShow();

            // Light types other than these two match no case and leave the panel as it was last
            // set.
            switch (House.Instance().GetCurrentFloor().CurrentLightAppliedType)
            {
                case LightAppliedType.AppliedRenderServer:
                    if (m_vraySettingCustomBtn.isOn)
                    {
                        m_vraySettingCustomBtn.isOn = false;
                        // Turning low on fires LowSettingChange, so the low preset is applied as
                        // part of the fallback.
                        m_LowSettingBtn.isOn = true;
                    }
                    m_vraySettingCustomBtn.interactable = false;
                    SetSize(new Vector2(m_panelSize.x, m_panelSize.y - 75));
                    break;
                case LightAppliedType.Applied3dMaxVary:
                    m_vraySettingCustomBtn.interactable = true;
                    if (m_vraySettingCustomBtn.isOn)
                    {
                        m_vraySettingBtn.interactable = true;
                    }
                    else
                    {
                        m_vraySettingBtn.interactable = false;
                    }
                    SetSize(m_panelSize); // 自定义的高度
                    break;

            }
        }

        

        private void ClickCustomBtn(GameObject obj)
        {
            CustomVarySettingChange(m_vraySettingCustomBtn.isOn);
        }

        /// <summary>
        /// Reads the toggle's isOn rather than the argument, so the click path and the value-change
        /// path give the same result.
        /// </summary>
        private void CustomVarySettingChange(bool isSelected)
        {
            if (m_vraySettingCustomBtn.isOn)
            {
                m_vraySettingBtn.interactable = true;
            }else
            {
                m_vraySettingBtn.interactable = false;
            }

        }

        /// <summary>
        /// Acts only when switched on. Switching a preset off does nothing, and the preset that
        /// turns on applies its own settings.
        /// </summary>
        private void HighSettingChange(bool isOn)
        {
            if (isOn)
            {
                TSingleton <VrayRenderSetting>.Instance().HighVrayRenderSetting();
            }
        }
        private void LowSettingChange(bool isOn)
        {
            if (isOn)
            {
                TSingleton<VrayRenderSetting>.Instance().LowVrayRenderSetting();
            }
        }




        private void ClickVraySetting(GameObject obj)
        {
            // Guards the click path, which UIEventListener can fire even when the button is not
            // interactable.
            if (!m_vraySettingBtn.interactable)
            {
                return;
            }
            TSingleton<UIHelper>.Instance().ShowVrayRendingSettingWebView(true);
        }

    }
}
