/*
 * Dialog that edits a ceiling's lamp strip: overall width, lamp width and lamp height, with
 * thickness shown read-only. Init copies the CeilingData values multiplied by 1000 into the dialog
 * fields, and OnShow writes them to the input fields. End-edit handlers update a field and set the
 * dirty flag. OK saves when dirty, Close asks before saving, and Cancel closes without saving.
 * SaveData divides by 1000 again, replaces the ceiling's lamp strip data and marks DropCeilOpera
 * dirty.
 */
using MinoLix.Tool;
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.MessageBox;
using MinoLix.Game;
using MinoLix.Core;
using static UnityEngine.UI.InputField;

namespace MinoLix.DropCeilings
{
    using UI = MinoLix.Tool.UIHelper;
    class SimpleCeilingSettingView : MinoLix.UIMgr.ViewPresenter
    {
        [SerializeField]
        InputField m_widthField;
        [SerializeField]
        InputField m_thicknessField;
        [SerializeField]
        InputField m_lampWidthField;
        [SerializeField]
        InputField m_lampHeightField;
        [SerializeField]
        Button m_closeBtn;
        [SerializeField]
        Button m_okBtn;
        [SerializeField]
        Button m_cancelBtn;

        /// <summary>
        /// Defaults used until Init replaces them with the ceiling's values.
        /// </summary>
        float m_width = 200; //cm
        float m_thickness = 200;//cm
        float m_lampWidth = 160;//cm
        float m_lampHeight = 80;//cm

        CeilingData m_ceilingData = null;
        bool m_bDirty = false;

        public void Init(CeilingData data)
        {
            m_ceilingData = data;
            // Zero thickness is shown as 200; otherwise the value is scaled, e.g. 0.15 becomes
            // 150.
            m_thickness = data.Thickness == 0? 200: data.Thickness * 1000;

            // Init writes an empty lamp strip into the passed data when none exists, so the
            // ceiling gains one even if the dialog is later cancelled.
            if (!data.LampStripData.HasValue)
            {
                data.LampStripData = new CeilingLampStripData();
            }
            CeilingLampStripData lapdata = data.LampStripData.Value;
            m_width = lapdata.Width * 1000;
            m_lampHeight = lapdata.LampHeight * 1000;
            m_lampWidth = lapdata.LampWidth * 1000;
        }

        protected override void PostInit()
        {
            // The thickness field gets no listener, so edits to it are never read or saved.
            m_widthField.onEndEdit.AddListener(OnWidthEndEdit);
            m_lampWidthField.onEndEdit.AddListener(OnLampWidthEndEdit);
            m_lampHeightField.onEndEdit.AddListener(OnLampHeightEndEdit);

            m_closeBtn.onClick.AddListener(OnClose);
            m_okBtn.onClick.AddListener(OnOK);
            m_cancelBtn.onClick.AddListener(OnCancel);
        }

        protected override void OnShow()
        {
            m_widthField.text = m_width.ToString("f0");
            m_thicknessField.text = m_thickness.ToString("f0");
            m_lampWidthField.text = m_lampWidth.ToString("f0");
            m_lampHeightField.text = m_lampHeight.ToString("f0");
            // Each show starts clean, so only edits made after opening count as changes.
            m_bDirty = false;
        }

        void OnWidthEndEdit(string value)
        {
            float newValue;
            if(float.TryParse(value,out newValue))
            {
                // Text that fails to parse leaves the value unchanged. A parsed value counts as a
                // change only when it differs beyond CGMath's zero tolerance.
                if (!CGMath.IsZeroFloat(newValue - m_width))
                {
                    m_width = newValue;
                    m_bDirty = true;
                }
            }
        }

        void OnLampWidthEndEdit(string value)
        {
            float newValue;
            if (float.TryParse(value, out newValue))
            {
                if (!CGMath.IsZeroFloat(newValue - m_lampWidth))
                {
                    m_lampWidth = newValue;
                    m_bDirty = true;
                }
            }
        }

        void OnLampHeightEndEdit(string value)
        {
            float newValue;
            if (float.TryParse(value, out newValue))
            {
                if (!CGMath.IsZeroFloat(newValue - m_lampHeight))
                {
                    m_lampHeight = newValue;
                    m_bDirty = true;
                }
            }
        }

        void OnClose()
        {
            if(m_bDirty)
            {
                // Yes/No box whose callback receives the pressed button object.
                UI.Instance().ShowMessageBox("提示", "数据存在更新，是否保存?", MinoLix.MessageBox.MessageBoxStyle.MB_YESNO,OnConfirmExit,true);
            }
            else
            {
                UI.Instance().ShowCeilingLampEditView(false);
            }
        }

        void OnCancel()
        {
            UI.Instance().ShowCeilingLampEditView(false);
        }

        void OnOK()
        {
            if(m_bDirty)
            {
                SaveData();
            }
            UI.Instance().ShowCeilingLampEditView(false);
        }

        void OnConfirmExit(UnityEngine.GameObject obj)
        {
            UI.Instance().HideMessageBox();
            var name = obj.name;
            // Only the button named "YesBtn" saves; any other button closes without saving.
            if (name == "YesBtn")
            {
                SaveData();
            }
            UI.Instance().ShowCeilingLampEditView(false);
        }


        void SaveData()
        {
            TSingleton<DropCeilOpera>.Instance().MarkDirty(true);
            // A new lamp strip struct replaces the whole value, e.g. lamp width 160 is stored as
            // 0.16.
            CeilingLampStripData data = new CeilingLampStripData();
            data.Width = m_width / 1000f;
            data.LampWidth = m_lampWidth / 1000f;
            data.LampHeight = m_lampHeight / 1000f;
            m_ceilingData.LampStripData = data;
        }
    }
}
