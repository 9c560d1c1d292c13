/*
 * Joins an InputField and a Dropdown into an editable combo box. Picking an option copies its text
 * into the field, and finishing an edit selects the option with exactly that text or keeps the
 * typed text as a free value. m_disSelect marks that the text matches no option; Value then
 * reports -1 and Refresh hides the item's selection mark. onValueChanged fires on a new pick or
 * changed free text, and onValueUpdated fires when a value is committed. Options stays null until
 * Start, so AddOptions and ClearOptions need Start to have run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extention
{

    public class InputDropDown : MonoBehaviour
    {
        [Serializable]
        public class InputDropDownEvent:UnityEvent<GameObject>
        {
            
        }
        
        
        //dropdown组件
        [SerializeField]
        private InputField m_inputField;
        
        [SerializeField]
        private Dropdown m_dropDown;

        /// <summary>
        /// When true, the mask object is shown; the IsOnlyRead setter keeps the two in step.
        /// </summary>
        [SerializeField] private bool m_onlyRead;
        
        /// <summary>
        /// Starts true, so Value reads -1 until an option is picked or matched.
        /// </summary>
        [SerializeField]
        private bool m_disSelect = true;
        
        [Space]
        [SerializeField]
        private InputDropDownEvent m_OnValueChanged = new InputDropDownEvent();

        [SerializeField]
        private InputDropDownEvent m_OnValueUpdated = new InputDropDownEvent();

        [SerializeField] private GameObject m_mask;

        private DropDownExt m_dropDownExt;
        
        private Transform m_bgTrans;

        /// <summary>
        /// Last committed text; free-text edits compare against it to decide whether onValueChanged
        /// fires.
        /// </summary>
        private string m_shownText;
        
        public InputDropDownEvent onValueChanged
        {
            get
            {
                return m_OnValueChanged;
            }
            set
            {
                m_OnValueChanged = value;
            }
        }

        public InputDropDownEvent onValueUpdated
        {
            get
            {
                return m_OnValueUpdated;
            }
            set
            {
                m_OnValueUpdated = value;
            }
        }
        
        public List<Dropdown.OptionData> Options
        {
            get;
            set;
        }
        

        public object UserData
        {
            get;set;
        }

        public int Value
        {
            get
            {
                if(m_disSelect)
                {
                    return -1;
                }
                else
                {
                    return this.m_dropDown.value;
                }
            }
            set
            {
                // A value of -1 or less only marks the text as free; the field and the dropdown
                // keep their contents.
                value = Mathf.Clamp(value, -1, m_dropDown.options.Count);
                if(value != -1)
                {
                    // Unity's Dropdown ignores assigning its current value. So when free text sits
                    // over an unchanged index, OnValueChange is called directly to copy the option
                    // text back.
                    if(m_disSelect && value < m_dropDown.options.Count && this.m_dropDown.value == value)
                    {
                        OnValueChange(value);
                    }
                    else
                    {
                        this.m_dropDown.value = value;
                    }
                }
                else
                {
                    m_disSelect = true;
                }
            }
        }

        public bool IsOnlyRead
        {
            get
            {
                return m_onlyRead;
            }

            set
            {
                m_onlyRead = value;
                m_mask.SetActive(value);
            }
        }
        public string Text
        {
            get
            {
                lock(m_inputField)
                {
                    return m_inputField.text;
                }
            }
            set
            {
                lock(m_dropDown)
                {
                    m_inputField.text = value;
                    // Runs the same matching as finishing an edit, so setting Text can raise both
                    // events.
                    InputFieldUpdateValue(value);
                }
            }
        }

        void Start()
        {
            m_inputField.onEndEdit.AddListener(OnEndEdit);
            m_dropDown.onValueChanged.AddListener(OnValueChange);
            m_dropDownExt = m_dropDown.GetComponent<DropDownExt>();
            m_dropDownExt.onValueUpdate.AddListener(OnValueUpdated);
            // The selection mark in the template item; if this path is missing, Refresh does
            // nothing.
            m_bgTrans = transform.Find("Dropdown/Template/Viewport/Content/Item/Selectmark");
            Options = m_dropDown.options;
            m_shownText = m_inputField.text;
            m_mask.SetActive(m_onlyRead);
        }
        
        public void AddOptions(List<string> options)
        {
            lock(Options)
            {
               m_dropDown.AddOptions(options);
               // Re-read after adding so Options reflects the dropdown's list.
               Options = m_dropDown.options;
            }
        }
        
        public void AddOptions(List<Dropdown.OptionData> options)
        {
            lock(Options)
            {
                m_dropDown.AddOptions(options);
                Options = m_dropDown.options;
            }
        }
        
        public void ClearOptions()
        {
            lock(Options)
            {
               Options.Clear();
            }
        }
        
        void OnValueChange(int index)
        {
            // Reached only when the dropdown's value actually changes.
            Dropdown.OptionData selectOption = m_dropDown.options[index];
            m_inputField.text = selectOption.text;
            m_shownText = selectOption.text;
            m_disSelect = false;
            onValueChanged.Invoke(gameObject);
            Refresh();
        }

        void OnValueUpdated(int index)
        {
            Dropdown.OptionData selectOption = m_dropDown.options[index];
            m_inputField.text = selectOption.text;
            m_shownText = selectOption.text;
            m_OnValueUpdated.Invoke(gameObject);
            m_disSelect = false;
            Refresh();
        }

        void OnEndEdit(string value)
        {
            InputFieldUpdateValue(value);
        }

        private void InputFieldUpdateValue(string value)
        {
            // Assumes free text until an option matches. The comparison is ordinal, so it is
            // case-sensitive, and the first match wins.
            m_disSelect = true;
            for(int i = 0;i < m_dropDown.options.Count; ++i)
            {
                if(string.CompareOrdinal(value, m_dropDown.options[i].text) == 0)
                {
                    // Example: options ["A", "B"] with index 0 and typed "B". Setting 1 fires
                    // OnValueChange and onValueChanged, then onValueUpdate(1) leads to
                    // OnValueUpdated and onValueUpdated. Typing "b" matches nothing and stays free
                    // text.
                    m_dropDown.value = i;
                    m_disSelect = false;
                    m_inputField.text = value;
                    m_dropDownExt.onValueUpdate.Invoke(i);
                    return;
                }
            }
            //non exist
            string oldTxt = m_shownText;
            m_inputField.text = value;
            m_shownText = value;
            // Free text always raises onValueUpdated, but raises onValueChanged only when it
            // differs from the text shown before.
            m_OnValueUpdated.Invoke(gameObject);

            if(string.CompareOrdinal(oldTxt, value) != 0)
            {
                onValueChanged.Invoke(gameObject);
            }
            Refresh();
        }

        private void Refresh()
        {
            if (m_bgTrans == null)
            {
                return;
            }
            
            // The mark is switched only when its state differs from what m_disSelect requires.
            if (m_disSelect && m_bgTrans.gameObject.activeSelf)
            {
                m_bgTrans.gameObject.SetActive(false);
            }
            else if (!m_disSelect && !m_bgTrans.gameObject.activeSelf)
            {
                m_bgTrans.gameObject.SetActive(true);
            }
        }
    }
}
