// Engine stand-in: a dropdown keeping its options and value, showing the chosen option in its caption; a click
// shows its list, "Dropdown List", made from its template with an item (a toggle) for each option.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        public class DropdownEvent : UnityEvent<int>
        {
        }

        public class OptionData
        {
            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        public class OptionDataList
        {
            private readonly List<OptionData> m_Options = new List<OptionData>();

            public List<OptionData> options
            {
                get { return m_Options; }
            }
        }

        [SerializeField]
        private Text m_CaptionText = null;
        [SerializeField]
        private RectTransform m_Template = null;
        [SerializeField]
        private Text m_ItemText = null;
        private GameObject m_Dropdown;
        private List<OptionData> m_Options = new List<OptionData>();
        private int m_Value;
        private readonly DropdownEvent m_OnValueChanged = new DropdownEvent();

        public Text captionText
        {
            get { return m_CaptionText; }
        }

        public List<OptionData> options
        {
            get { return m_Options; }
            set
            {
                m_Options = value;
                RefreshShownValue();
            }
        }

        public DropdownEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || m_Options.Count == 0)
                {
                    return;
                }
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                RefreshShownValue();
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        protected override void Start()
        {
            base.Start();
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            if (m_CaptionText != null)
            {
                m_CaptionText.text = m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value].text ?? string.Empty : string.Empty;
            }
        }

        public void AddOptions(List<OptionData> options)
        {
            m_Options.AddRange(options);
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options)
            {
                m_Options.Add(new OptionData(option));
            }
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        // The list is a copy of the template beside it; each item a copy of the template's toggle, named
        // "Item N: text", its label (where m_ItemText is in the template's item) showing the option.
        public void Show()
        {
            if (!IsActive() || !IsInteractable() || m_Dropdown != null || m_Template == null)
            {
                return;
            }
            m_Dropdown = (GameObject)Instantiate(m_Template.gameObject, m_Template.parent, false);
            m_Dropdown.name = "Dropdown List";
            m_Dropdown.SetActive(true);
            Toggle itemTemplate = m_Dropdown.GetComponentInChildren<Toggle>(true);
            if (itemTemplate == null)
            {
                return;
            }
            string label = null;
            for (Transform t = m_ItemText == null ? null : m_ItemText.transform; t != null && t != m_Template.transform; t = t.parent)
            {
                if (t.GetComponents<Toggle>().Length > 0)
                {
                    break;
                }
                label = label == null ? t.name : t.name + "/" + label;
            }
            for (int i = 0; i < m_Options.Count; ++i)
            {
                GameObject item = (GameObject)Instantiate(itemTemplate.gameObject, itemTemplate.transform.parent, false);
                item.name = "Item " + i + ": " + m_Options[i].text;
                item.SetActive(true);
                Transform text = label == null ? null : item.transform.Find(label);
                if (text != null)
                {
                    text.GetComponent<Text>().text = m_Options[i].text;
                }
                Toggle toggle = item.GetComponent<Toggle>();
                toggle.isOn = i == m_Value;
                int index = i;
                toggle.onValueChanged.AddListener(on => OnSelectItem(index));
            }
            itemTemplate.gameObject.SetActive(false);
        }

        private void OnSelectItem(int index)
        {
            value = index;
            Hide();
        }

        /// <summary>
        /// Destroys the list at once; Unity fades it out and destroys it after a short delay.
        /// </summary>
        public void Hide()
        {
            if (m_Dropdown != null)
            {
                Destroy(m_Dropdown);
            }
            m_Dropdown = null;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            Show();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            Show();
        }

        public virtual void OnCancel(BaseEventData eventData)
        {
            Hide();
        }
    }
}
