/*
 * Keeps a numeric input field and its unit label in step with the current length unit. Start
 * subscribes to the settings' unit-change event, and each event rescales the typed number and
 * rewrites the label. SetText converts a raw value by a separate ratio, and all numbers are
 * formatted with the shared decimal-digit format string.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.Setting;

namespace MinoLix
{
    public class EmInputField : MonoBehaviour
    {
        [SerializeField]
        private Text m_UnitText = null;

        private InputField m_InputField = null;
        /// <summary>
        /// Looks up the InputField lazily and caches it; if the object has none, the lookup repeats
        /// on every access and callers skip their work.
        /// </summary>
        private InputField mInputField
        {
            get
            {
                if (m_InputField == null)
                {
                    m_InputField = GetComponent<InputField>();
                }
                return m_InputField;
            }
        }

        [SerializeField]
        private bool m_UseChinese = false;
        /// <summary>
        /// Refreshes the label text before handing it out, so callers see the current unit.
        /// </summary>
        public Text UnitText
        {
            get
            {
                UpdateUnitText();
                return m_UnitText;
            }
        }

        void Start()
        {
            // Unsubscribed in OnDestroy, so the settings object does not keep a reference to
            // this component.
            TSingleton<SettingOperation>.Instance().UpdateUnitEvent += UpdateUnit;
            UpdateUnitText();
        }

        void OnDestroy()
        {
            TSingleton<SettingOperation>.Instance().UpdateUnitEvent -= UpdateUnit;
        }

        private void UpdateUnit()
        {
            if (mInputField != null)
            {
                float value = 0;
                // Text that does not parse as a float is left untouched, and only the label is
                // refreshed.
                if (float.TryParse(mInputField.text, out value))
                {
                    mInputField.text = (value * DefaultProperty.UNIT_CHANGE_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
                }

                UpdateUnitText();
            }
        }

        private void UpdateUnitText()
        {
            if (m_UnitText != null)
            {
                string unit = DefaultProperty.UNIT.ToString();
                // Only "m" and "mm" get Chinese names; any other unit text is shown as it is.
                if (m_UseChinese)
                {
                    if (unit.Equals("m"))
                    {
                        unit = "米";
                    }
                    else if (unit.Equals("mm"))
                    {
                        unit = "毫米";
                    }
                }
                m_UnitText.text = unit;
            }
        }

        public void SetText(float value)
        {
            if (mInputField != null)
            {
                // Uses UNIT_RATIO, not the UNIT_CHANGE_RATIO applied when the unit switches.
                mInputField.text = (value * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
            }
        }
    }
}
